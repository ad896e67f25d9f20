internal class IdRecord : BiffRecord2
{
   internal IdRecord(byte[] b) : this(b, 0)
   {
   }

   internal IdRecord(byte[] b, uint pos) : base(b, pos)
   {
   }

   /// <summary>
   /// First word of the body.
   /// </summary>
   public ushort Id 
   {
      get 
      {
         return this.ReadUInt16(0);
      }
   }
}
