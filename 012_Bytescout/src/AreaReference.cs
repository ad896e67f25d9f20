/*
 * Holds a seven-byte formula token for one sheet index and one row/column position, either parsed
 * from a shared buffer or built fresh from a CellAddress. Row and column are cached in fields that
 * each setter mirrors into the bytes, while the sheet index and both relative flags are read
 * straight from the bytes. The value is not computed here: callers store it with SetCachedValue
 * and GetValue hands it back. Sheets is only carried along for other code to set and read.
 */
using System;
using System.Text;

using Bytescout.Spreadsheet;
using Bytescout.Spreadsheet.BaseClasses;

internal class AreaReference : ValueRecord
{
	private Worksheet[] sheets;

	private uint firstRow;

	private uint firstColumn;

	private object cachedValue;

	internal AreaReference(byte[] buffer, ushort position) : base(buffer, position)
	{
		base.size = 7;
		this.firstRow = this.ReadUInt16(3);
		// Only the low byte of bytes 5-6 is the column; the high byte holds bit 15 for a relative
		// row and bit 14 for a relative column.
		this.firstColumn = (this.ReadUInt16(5) & 255u);
	}

	internal AreaReference() : base(58)
	{
		base.size = 7;
		this.data = new byte[size];
		this.data[0] = 58;
	}

	internal AreaReference(ushort sheetIndex, CellAddress address) : base(58)
	{
		base.size = 7;
		this.data = new byte[size];
		this.data[0] = 58;
		BitConverter.GetBytes(sheetIndex).CopyTo(this.data, 1);
		this.FirstRow = (uint)address.Row;
		this.FirstColumn = (uint)address.Column;
		this.IsFirstRowRelative = address.RowRelative;
		this.IsFirstColumnRelative = address.ColumnRelative;
	}

	public ushort SheetIndex
	{
		get
		{
			return (ushort)this.ReadUInt16(1);
		}
		set
		{
			BitConverter.GetBytes(value).CopyTo(this.data, 1);
		}
	}

	public uint FirstRow
	{
		get
		{
			return this.firstRow;
		}
		set
		{
			this.firstRow = value;
			BitConverter.GetBytes((ushort)value).CopyTo(this.data, this.offset + 3);
		}
	}

	public uint FirstColumn
	{
		get
		{
			return this.firstColumn;
		}
		set
		{
			this.firstColumn = value;
			// Keeps the flag byte and adds the column into the low byte, so the column must be
			// below 256 or it carries into the flags; column 3 with both flags set gives 49155.
			uint firstColumnField = (this.ReadUInt16(5) & 65280u) + value;
			BitConverter.GetBytes((ushort)firstColumnField).CopyTo(this.data, this.offset + 5);
		}
	}

	public bool IsFirstRowRelative
	{
		get
		{
			return (this.ReadUInt16(5) & 32768u) == 32768u;
		}
		set
		{
			uint firstColumnField = (this.ReadUInt16(5) & 32767u) + (value ? 32768u : 0u);
			BitConverter.GetBytes((ushort)firstColumnField).CopyTo(this.data, this.offset + 5);
		}
	}

	public bool IsFirstColumnRelative
	{
		get
		{
			return (this.ReadUInt16(5) & 16384u) == 16384u;
		}
		set
		{
			uint firstColumnField = (this.ReadUInt16(5) & 49151u) + (value ? 16384u : 0u);
			BitConverter.GetBytes((ushort)firstColumnField).CopyTo(this.data, this.offset + 5);
		}
	}

	public Worksheet[] Sheets
	{
		get
		{
			return this.sheets;
		}
		set
		{
			this.sheets = value;
		}
	}

	internal override object GetValue()
	{
		return this.cachedValue;
	}

	internal void SetCachedValue(object value)
	{
		this.cachedValue = value;
	}

	public override string ToString()
	{
		StringBuilder stringBuilder = new StringBuilder();
		if (!this.IsFirstColumnRelative)
		{
			stringBuilder.Append(StringDecoder.Decode(XorHelper.XorString("ૉ", 59794), 58239));
		}
		stringBuilder.Append(CellConversionHelper.ToColumnName((int)this.FirstColumn));
		if (!this.IsFirstRowRelative)
		{
			stringBuilder.Append(StringDecoder.Decode(XorHelper.XorString("ૉ", 59794), 58239));
		}
		// Rows are zero-based internally, so FirstRow 0 prints as 1.
		stringBuilder.Append((this.FirstRow + 1u).ToString());
		return stringBuilder.ToString();
	}
}
