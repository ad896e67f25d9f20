/*
 * Reads two consecutive unsigned 16-bit words in place from the shared buffer, at the offset and
 * two bytes after it.
 */
using System;

class UShortPair2
{
	byte[] data;
	UInt32 offset;
	internal UShortPair2(byte[] data, UInt32 offset)
	{
		this.data = data;
		this.offset = offset;
	}
	public UInt16 FirstWord => System.BitConverter.ToUInt16(this.data, (int)this.offset);
	public UInt16 SecondWord => System.BitConverter.ToUInt16(this.data, (int)this.offset + 2);
}
