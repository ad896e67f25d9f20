/*
 * Mode reads a single byte at offset 0. BuildModeRecord writes a 16-bit value after the header of
 * a six-byte record with type code 4132, so on a little-endian machine the getter sees only its
 * low byte.
 */
using System;

internal class ModeRecord : BiffRecord2
{
   internal ModeRecord(byte[] data) : this(data, 0)
   {
   }

   internal ModeRecord(byte[] data, uint pos) : base(data, pos)
   {
   }

   public byte Mode 
   {
      get 
      {
         return this.ReadByte(0);
      }
   }

	public static byte[] BuildModeRecord(
		ushort urVal
		)
	{
		int recordContentSize = 2;
		byte[] bytes = new byte[recordContentSize + 4];
		BitConverter.GetBytes((ushort)4132).CopyTo(bytes, 0);
		BitConverter.GetBytes((ushort)recordContentSize).CopyTo(bytes, 2);
		BitConverter.GetBytes(urVal).CopyTo(bytes, 4);
		return bytes;
	}
}
