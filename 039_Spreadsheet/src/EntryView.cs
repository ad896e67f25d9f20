/*
 * Reads an entry in place from a byte array. Bit 0 of the first byte is the active flag, a 16-bit
 * identifier (widened to UInt32) sits at +4, and the label is decoded from +8.
 */
using System;
using System.Runtime.CompilerServices;

class EntryView
{
	protected byte[] Data;
	protected Int32 Offset;
	internal EntryView(byte[] data, Int32 offset)
	{
		this.Data = data;
		this.Offset = offset;
	}
	internal bool IsActive => (byte)(this.Data[this.Offset] & 1u) == 1u;
	internal UInt32 Identifier => BitConverter.ToUInt16(this.Data, this.Offset + 4);
	internal string Label => StringCodec.ReadOptionalString(this.Data, this.Offset + 8);
}
