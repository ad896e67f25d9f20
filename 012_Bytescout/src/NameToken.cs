/*
 * Reads a seven-byte token exposing a name index, and derives a data offset from a count stored
 * elsewhere in the buffer.
 */
using System;

using Bytescout.Spreadsheet.Constants;

internal class NameToken : ValueRecord
{
	private ushort indexOffset;

	private ushort dataOffset;

	internal NameToken(byte[] buffer, ushort position) : base(buffer, position)
	{
		base.size = 7;
	}

	public uint NameIndex
	{
		get
		{
			return (ushort)this.ReadUInt32(5);
		}
	}

	public ushort IndexOffset
	{
		set
		{
			this.indexOffset = value;
			ushort b = BitConverter.ToUInt16(this.data, indexOffset);
			// The 16-bit count at indexOffset becomes 8 times the count plus 2, so a count of 3
			// gives DataOffset 26.
			this.dataOffset = (ushort)(8u * b + 2u);
		}
	}

	public ushort DataOffset
	{
		get
		{
			return this.dataOffset;
		}
	}

	internal override object GetValue()
	{
		return null;
	}

	public override string ToString()
	{
		return "";
	}
}
