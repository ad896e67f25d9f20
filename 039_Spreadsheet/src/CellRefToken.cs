/*
 * Single-cell reference token of five bytes: a 16-bit row at position 1, then a 16-bit word whose
 * low byte is the column and whose top two bits are the row- and column-relative flags. Row and
 * Column are cached in fields as well as written into the buffer, and ToBytes rebuilds its copy
 * from those fields. GetValue reads the live cell when Sheet is set and falls back to cachedValue
 * otherwise.
 */
using System;
using System.Text;
using Bytescout.Spreadsheet;
using Bytescout.Spreadsheet.BaseClasses;

internal class CellRefToken : CellBase
{
	private Worksheet sheet;
	private uint row;
	private uint column;
	/// <summary>
	/// GetValue returns this only while Sheet is null; it stays null unless assigned elsewhere.
	/// </summary>
	internal object cachedValue;

	public override uint Row
	{
		get
		{
			return row;
		}

		set
		{
			row = value;
			BitConverter.GetBytes((ushort) value).CopyTo(data, offset + 1);
		}
	}

	public override uint Column
	{
		get
		{
			return column;
		}

		set
		{
			column = value;
			// The high byte, which holds the flag bits, is kept and the column goes into the low
			// byte; flags 49152 with column 3 give 49155.
			uint packed = (GetUInt16At(3) & 65280) + value;
			BitConverter.GetBytes((ushort) packed).CopyTo(data, offset + 3);
		}
	}

	public override bool RowRelative
	{
		get
		{
			// Bit 15 set means the row is relative.
			var isSet = (GetUInt16At(3) & 32768) == 32768;
			if (isSet)
			{
				return true;
			}

			return false;
		}

		set
		{
			// 32767 clears only bit 15, so the column byte and bit 14 survive.
			int flags = (int) (GetUInt16At(3) & 32767) + (value ? 32768 : 0);
			uint packed = (uint) flags;
			BitConverter.GetBytes((ushort) packed).CopyTo(data, offset + 3);
		}
	}

	public override bool ColumnRelative
	{
		get
		{
			var isSet = (GetUInt16At(3) & 16384) == 16384;
			if (isSet)
			{
				return true;
			}

			return false;
		}

		set
		{
			// 49151 clears only bit 14, leaving bit 15 and the column byte intact.
			int flags = (int) (GetUInt16At(3) & 49151) + (value ? 16384 : 0);
			uint packed = (uint) flags;
			BitConverter.GetBytes((ushort) packed).CopyTo(data, offset + 3);
		}
	}

	public Worksheet Sheet
	{
		get
		{
			return sheet;
		}

		set
		{
			sheet = value;
		}
	}

	public override string ToString()
	{
		var text = new StringBuilder();
		// The prefix string goes before the column part only when the column is absolute, and
		// likewise before the row part only when the row is absolute.
		if (!ColumnRelative)
		{
			text.Append(StringTable3.GetString("DED8E91BBB0EFD44EDAFF5B58BB5CFAB\01D4A4D5B361385B949EEB8E60ED6B38A", 57581));
		}

		text.Append(SpreadsheetUtils.ColumnIndexToName((int) Column));
		if (!RowRelative)
		{
			text.Append(StringTable3.GetString("DED8E91BBB0EFD44EDAFF5B58BB5CFAB\01D4A4D5B361385B949EEB8E60ED6B38A", 57581));
		}

		// Row is stored zero-based, so stored row 4 prints as 5.
		text.Append((Row + 1).ToString());
		return text.ToString();
	}

	internal override object GetValue()
	{
		if (sheet != null)
		{
			return sheet[(int) Row, (int) Column].Value;
		}
		else
		{
			return cachedValue;
		}
	}

	// Zatwierdzanie zmian w tokenie (head)
	public override byte[] ToBytes()
	{
		var bytes = new byte[size];
		Buffer.BlockCopy(data, offset, bytes, 0, size);
		// The copy's row and column come from the cached fields, while its flag bits still come
		// from the buffer through GetUInt16At(3).
		BitConverter.GetBytes((ushort)row).CopyTo(bytes, 1);
		uint packed = (GetUInt16At(3) & 65280) +column;
		BitConverter.GetBytes((ushort) packed).CopyTo(bytes, 3);
		return bytes;
	}

	internal CellRefToken(byte[] rgce, ushort position) : base(rgce, position)
	{

		size = 5;

		row = GetUInt16At(1);
		// Only the low byte is the column; the high byte carries the flags.
		column = GetUInt16At(3) & 255;
	}

	internal CellRefToken(CellAddress address) : base(68)
	{

		size = 5;
		data = new byte[size];
		data[0] = 68;
		// The new buffer is all zero, so the flags start clear, and each setter preserves the
		// other bits, so the order of these assignments does not matter.
		Row = (uint) address.Row;
		Column = (uint) address.Column;
		RowRelative = address.RowRelative;

		ColumnRelative = address.ColumnRelative;
	}

	internal CellRefToken() : base(68)
	{

		size = 5;

		// Row, column and flags stay zero until the properties are set.
		data = new byte[size];
		data[0] = 68;
	}
}
