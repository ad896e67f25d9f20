/*
 * Reads a record in place from a byte array at an offset: its style block at the start, and a
 * signed 16-bit priority eight bytes in.
 */
using System;

class ContainerRecord
{
	byte[] data;
	UInt32 offset;
	internal ContainerRecord(byte[] data, UInt32 offset)
	{
		this.data = data;
		this.offset = offset;
	}
	public StyleEntry Style => new StyleEntry(this.data, this.offset);
	public short Priority => System.BitConverter.ToInt16(this.data, (int)this.offset + 8);
}
