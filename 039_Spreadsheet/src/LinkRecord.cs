/*
 * Reads a link in place: a double ratio in bytes 2 to 9, then a style block starting at byte 10.
 */
using System;

class LinkRecord
{
	byte[] data;
	UInt32 offset;
	internal LinkRecord(byte[] data, UInt32 offset)
	{
		this.data = data;
		this.offset = offset;
	}
	public double Ratio => System.BitConverter.ToDouble(this.data, (int)this.offset + 2);
	public StyleEntry Style => new StyleEntry(this.data, this.offset + 10u);
}
