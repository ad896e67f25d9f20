/*
 * Reads two consecutive unsigned 16-bit values in place, major at the offset and minor two bytes
 * after it.
 */
using System;

class UShortCounts
{
	byte[] data;
	UInt32 offset;
	internal UShortCounts(byte[] data, UInt32 offset)
	{
		this.data = data;
		this.offset = offset;
	}
	public UInt16 Major => System.BitConverter.ToUInt16(this.data, (int)this.offset);
	public UInt16 Minor => System.BitConverter.ToUInt16(this.data, (int)this.offset + 2);
}
