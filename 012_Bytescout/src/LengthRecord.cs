internal class LengthRecord : BiffRecord2
{
   internal LengthRecord(byte[] b) : this(b, 0)
   {
   }

   internal LengthRecord(byte[] b, uint pos) : base(b, pos)
   {
   }

   public ushort Length 
   {
      get 
      {
         // Reads the second word; the first is skipped.
         return this.ReadUInt16(2);
      }
   }
}
