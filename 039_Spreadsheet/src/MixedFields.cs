/*
 * Reads an 8-byte group in place: an unsigned 16-bit id, a signed 16-bit delta, then an unsigned
 * 32-bit checksum, in the platform's byte order.
 */
using System;

class MixedFields
{
	byte[] data;
	UInt32 offset;
	internal MixedFields(byte[] data, UInt32 offset)
	{
		this.data = data;
		this.offset = offset;
	}
	public UInt16 Id => System.BitConverter.ToUInt16(this.data, (int)this.offset);
	public Int16 Delta => System.BitConverter.ToInt16(this.data, (int)this.offset + 2);
	public UInt32 Checksum => System.BitConverter.ToUInt32(this.data, (int)this.offset + 4);
}
