using System;
using Bytescout.Spreadsheet;
using Bytescout.Spreadsheet.Constants;

/// <summary>
/// Writes the BIFF8 substream of one worksheet: BOF, DIMENSIONS, one NUMBER, LABEL, BOOLERR or
/// BLANK record per stored cell (a formula cell is written with its calculated value), WINDOW2
/// and EOF. The cells' XF indexes are the ones BiffStream assigned before saving.
/// </summary>
internal class WorksheetBiffWriter : RecordWriter
{
	public WorksheetBiffWriter(Worksheet sheet, uint streamOffset, byte[] cachedData, BiffStream stream)
	{
		int firstRow = int.MaxValue, lastRow = -1, firstColumn = int.MaxValue, lastColumn = -1;
		RowCollection rows = sheet.Rows.rowStore;
		for (int r = 0; r < rows.Count && r <= 65535; r++)
		{
			CellCollection cells = rows[r].cells;
			for (int c = 0; c < cells.Count && c <= 255; c++)
			{
				Cell cell = cells[c];
				if (cell == null || (cell.Value == null && cell.styleIndex == 15))
					continue;
				firstRow = Math.Min(firstRow, r);
				lastRow = Math.Max(lastRow, r);
				firstColumn = Math.Min(firstColumn, c);
				lastColumn = Math.Max(lastColumn, c);
			}
		}
		byte[] dimensions = NewRecord(RecordType.Dimensions, 14);
		if (lastRow >= 0)
		{
			BitConverter.GetBytes((uint)firstRow).CopyTo(dimensions, 4);
			BitConverter.GetBytes((uint)(lastRow + 1)).CopyTo(dimensions, 8);
			BitConverter.GetBytes((ushort)firstColumn).CopyTo(dimensions, 12);
			BitConverter.GetBytes((ushort)(lastColumn + 1)).CopyTo(dimensions, 14);
		}
		Append(dimensions);
		for (int r = 0; r <= lastRow; r++)
		{
			CellCollection cells = rows[r].cells;
			for (int c = 0; c < cells.Count && c <= 255; c++)
			{
				Cell cell = cells[c];
				if (cell != null)
					WriteCell(cell, r, c);
			}
		}
		byte[] window = NewRecord(RecordType.Window2, 18);
		BitConverter.GetBytes((ushort)(sheet.Active ? 0x06B6 : 0x00B6)).CopyTo(window, 4);
		BitConverter.GetBytes((ushort)64).CopyTo(window, 10);
		Append(window);
		WriteFileHeader(FlagKind.Worksheet);
		WriteVersionRecord();
	}

	private void WriteCell(Cell cell, int row, int column)
	{
		object value = cell.Value;
		byte[] record;
		if (value == null)
		{
			if (cell.styleIndex == 15)
				return;
			record = NewRecord(RecordType.Blank, 6);
		}
		else if (value is string)
		{
			byte[] text = StringCodec.EncodeLongString((string)value);
			record = NewRecord(RecordType.Label, 6 + text.Length);
			text.CopyTo(record, 10);
		}
		else if (value is bool || value is FORMULAERROR)
		{
			record = NewRecord(RecordType.BoolErr, 8);
			record[10] = value is bool ? (byte)((bool)value ? 1 : 0) : (byte)(FORMULAERROR)value;
			record[11] = (byte)(value is bool ? 0 : 1);
		}
		else
		{
			double number;
			if (value is DateTime)
			{
				number = ((DateTime)value).ToOADate();
				if (number < 61)
					number -= 1;
			}
			else if (!CellConversionHelper.IsNumeric(value))
			{
				byte[] text = StringCodec.EncodeLongString(Convert.ToString(value));
				record = NewRecord(RecordType.Label, 6 + text.Length);
				text.CopyTo(record, 10);
				WriteCellHeader(record, cell, row, column);
				return;
			}
			else
			{
				number = Convert.ToDouble(value);
			}
			record = NewRecord(RecordType.Number, 14);
			BitConverter.GetBytes(number).CopyTo(record, 10);
		}
		WriteCellHeader(record, cell, row, column);
	}

	private void WriteCellHeader(byte[] record, Cell cell, int row, int column)
	{
		BitConverter.GetBytes((ushort)row).CopyTo(record, 4);
		BitConverter.GetBytes((ushort)column).CopyTo(record, 6);
		BitConverter.GetBytes(cell.styleIndex).CopyTo(record, 8);
		Append(record);
	}

	private static byte[] NewRecord(RecordType type, int dataLength)
	{
		byte[] record = new byte[dataLength + 4];
		BitConverter.GetBytes((ushort)type).CopyTo(record, 0);
		BitConverter.GetBytes((ushort)dataLength).CopyTo(record, 2);
		return record;
	}
}
