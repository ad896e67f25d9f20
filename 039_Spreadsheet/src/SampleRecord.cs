/*
 * Reads a 22-byte table entry in place: a 16-bit code, a 32-bit size, and start and end doubles at
 * +6 and +14, which fill the RecordTable stride exactly.
 */
using System;
using System.Drawing;

class SampleRecord
{
	byte[] data;
	UInt32 offset;
	internal SampleRecord(byte[] data, UInt32 offset)
	{
		this.data = data;
		this.offset = offset;
	}
	public UInt16 Code => System.BitConverter.ToUInt16(this.data, (int)this.offset);
	public UInt32 Size => System.BitConverter.ToUInt32(this.data, (int)this.offset + 2);
	public double Start => System.BitConverter.ToDouble(this.data, (int)this.offset + 6);
	public double End => System.BitConverter.ToDouble(this.data, (int)this.offset + 14);
}
