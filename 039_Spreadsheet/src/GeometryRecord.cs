/*
 * Reads a 44-byte block in place. The low bit of the first 32-bit word is the enabled flag, and
 * five doubles follow at 8-byte steps from +4 to +36. RecordTable keeps its entry count right
 * after this block, at +44.
 */
using System;

class GeometryRecord
{
	byte[] data;
	UInt32 offset;
	internal GeometryRecord(byte[] data, UInt32 offset)
	{
		this.data = data;
		this.offset = offset;
	}
	public bool IsEnabled => (BitConverter.ToInt32(this.data, (int)this.offset) & 1) == 1;
	public double OriginX => System.BitConverter.ToDouble(this.data, (int)this.offset + 4);
	public double OriginY => System.BitConverter.ToDouble(this.data, (int)this.offset + 12);
	public double ScaleX => System.BitConverter.ToDouble(this.data, (int)this.offset + 20);
	public double ScaleY => System.BitConverter.ToDouble(this.data, (int)this.offset + 28);
	public double Skew => System.BitConverter.ToDouble(this.data, (int)this.offset + 36);
}
