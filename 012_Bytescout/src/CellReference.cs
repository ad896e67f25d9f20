/*
 * Represents a five-byte single-cell reference token: a row in bytes 1-2 and a column in the low
 * byte of bytes 3-4, whose high byte holds bit 15 for a relative row and bit 14 for a relative
 * column. Row and column are cached in fields that the setters mirror into the bytes and that
 * GetBytes writes over the copied bytes again, while the flags live only in the bytes. With a
 * Sheet attached, GetValue reads the cell live; otherwise it returns cachedValue.
 */
using System;
using System.Text;

using Bytescout.Spreadsheet;
using Bytescout.Spreadsheet.BaseClasses;

internal class CellReference : ValueRecord
{
	private Worksheet sheet;

	private uint row;

	private uint column;

	internal object cachedValue;
	internal const char CR = '$';

	internal CellReference(byte[] buffer, ushort position) : base(buffer, position)
	{
		base.size = 5;
		this.row = this.ReadUInt16(1);
		this.column = (this.ReadUInt16(3) & 255u);
	}

	internal CellReference() : base(68)
	{
		base.size = 5;
		this.data = new byte[size];
		this.data[0] = 68;
	}

	internal CellReference(CellAddress address) : base(68)
	{
		base.size = 5;
		this.data = new byte[size];
		this.data[0] = 68;
		this.Row = (uint)address.Row;
		this.Column = (uint)address.Column;
		this.IsRowRelative = address.RowRelative;
		this.IsColumnRelative = address.ColumnRelative;
	}

	public uint Row
	{
		get
		{
			return this.row;
		}
		set
		{
			this.row = value;
			BitConverter.GetBytes((ushort)value).CopyTo(this.data, this.offset + 1);
		}
	}

	public uint Column
	{
		get
		{
			return this.column;
		}
		set
		{
			this.column = value;
			// Keeps the high flag byte and adds the column, so the column must be under 256 or it
			// spills into the flag bits.
			uint columnField = (this.ReadUInt16(3) & 65280u) + value;
			BitConverter.GetBytes((ushort)columnField).CopyTo(this.data, this.offset + 3);
		}
	}

	public bool IsRowRelative
	{
		get
		{
			return (this.ReadUInt16(3) & 32768u) == 32768u;
		}
		set
		{
			// Masking with 32767 clears only bit 15, so the column and the column flag survive.
			uint columnField = (this.ReadUInt16(3) & 32767u) + (value ? 32768u : 0u);
			BitConverter.GetBytes((ushort)columnField).CopyTo(this.data, this.offset + 3);
		}
	}

	public bool IsColumnRelative
	{
		get
		{
			return (this.ReadUInt16(3) & 16384u) == 16384u;
		}
		set
		{
			uint columnField = (this.ReadUInt16(3) & 49151u) + (value ? 16384u : 0u);
			BitConverter.GetBytes((ushort)columnField).CopyTo(this.data, this.offset + 3);
		}
	}

	public Worksheet Sheet
	{
		get
		{
			return this.sheet;
		}
		set
		{
			this.sheet = value;
		}
	}

	internal override object GetValue()
	{
		if (this.sheet != null)
		{
			// Whenever a sheet is set, the worksheet's current cell value wins over cachedValue.
			return this.sheet[(int)this.Row, (int)this.Column].Value;
		}
		return this.cachedValue;
	}

	public override byte[] GetBytes()
	{
		byte[] bytes = new byte[this.size];
		byte[] source = this.data;
		ushort srcOffset = this.offset;
		byte[] dst = bytes;
		int dstOffset = 0;
		ushort count = this.size;
		Buffer.BlockCopy(source, srcOffset, dst, dstOffset, count);
		// The copied bytes are overwritten with the cached row and column, keeping only the flag
		// bits from the stored column field.
		BitConverter.GetBytes((ushort)this.row).CopyTo(bytes, 1);
		uint columnField = (this.ReadUInt16(3) & 65280u) + this.column;
		BitConverter.GetBytes((ushort)columnField).CopyTo(bytes, 3);
		return bytes;
	}

	public override string ToString()
	{
		StringBuilder stringBuilder = new StringBuilder();
		if (!this.IsColumnRelative)
		{
			stringBuilder.Append(StringDecoder.Decode(XorHelper.XorString("ૉ", 59794), 58239));
		}
		stringBuilder.Append(CellConversionHelper.ToColumnName((int)this.Column));
		if (!this.IsRowRelative)
		{
			stringBuilder.Append(StringDecoder.Decode(XorHelper.XorString("ૉ", 59794), 58239));
		}
		stringBuilder.Append((this.Row + 1u).ToString());
		return stringBuilder.ToString();
	}
}
