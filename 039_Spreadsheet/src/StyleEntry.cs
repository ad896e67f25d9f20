/*
 * Reads an 8-byte style block in place. The first byte packs the visible flag in bit 0 and the
 * level in bits 1 to 7, so 0x05 gives visible with level 2. Kind, a signed width and an RGBA tint
 * follow.
 */
using System;
using System.Drawing;

class StyleEntry
{
	byte[] data;
	UInt32 offset;
	internal StyleEntry(byte[] data, UInt32 offset)
	{
		this.data = data;
		this.offset = offset;
	}
	public bool IsVisible => (byte)(data[this.offset] & 1) == 1;
	public byte Level => (byte)(data[this.offset] >> 1);
	public byte Kind => (byte)(data[this.offset + 1]);
	public Int16 Width => System.BitConverter.ToInt16(this.data, (int)this.offset + 2);
	public Color Tint => ColorCodec2.ReadColor(this.data, (int)this.offset + 4);
}
