/// <summary>
/// Exposes the 16-bit value at offset 0 as Id and offers no builder or setter.
/// </summary>
internal class IdRecord : BiffRecord2
{
   internal IdRecord(byte[] data) : this(data, 0)
   {
   }

   internal IdRecord(byte[] data, uint pos) : base(data, pos)
   {
   }

   public ushort Id 
   {
      get 
      {
         return this.ReadUInt16(0);
      }
   }
}
