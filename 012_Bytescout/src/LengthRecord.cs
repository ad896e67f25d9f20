/// <summary>
/// Length reads the 16-bit value at offset 2; the two bytes before it are not exposed.
/// </summary>
internal class LengthRecord : BiffRecord2
{
   internal LengthRecord(byte[] data) : this(data, 0)
   {
   }

   internal LengthRecord(byte[] data, uint pos) : base(data, pos)
   {
   }

   public ushort Length 
   {
      get 
      {
         return this.ReadUInt16(2);
      }
   }
}
