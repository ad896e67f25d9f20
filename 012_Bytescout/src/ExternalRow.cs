/*
 * Holds the cells of one row of an external sheet in a NamedEntryCollection keyed by cell name. A
 * row is filled either from binary CellBlockRecords, where AddCells walks the record's byte
 * payload one cell at a time, or from XML through ReadXml. It is written back either as XML or,
 * through ToBlocks, as CellBlockRecords that group runs of adjacent columns. Row numbers here are
 * 1-based, while a record's Format holds the 0-based row.
 */
using System;
using System.Text;
using System.Xml;
using System.Globalization;
using Bytescout.Spreadsheet.BaseClasses;
using Bytescout.Spreadsheet;

internal class ExternalRow
{
    private NamedEntryCollection cells = new NamedEntryCollection();
    private int rowNumber = -1;
    public ExternalRow(CellBlockRecord record)
    {
        // Example: a record with Format 4 gives row 5.
        rowNumber = record.Format + 1;
        AddCells(record);
    }
    public ExternalRow(XmlReader reader)
    {
        if (reader != null)
        {
            ReadXml(reader);
        }
    }
    public void AddCellsFrom(CellBlockRecord record)
    {
        // Only records for this same row are merged; a record for any other row raises
        // SpreadsheetException.
        if (rowNumber == record.Format + 1)
        {
            AddCells(record);
            return;
        }
        throw new SpreadsheetException(StringDecoder.Decode(XorHelper.XorString(":\t3\x0005\"\u001e\x001f/%(\x0015", 59223), 63569));
    }
    private void AddCells(CellBlockRecord record)
    {
        // Cell data begins 4 bytes past DataOffset. Every cell starts with a type byte, fixed-size
        // types take 9 bytes in total, and strings take their TotalSize plus the type byte.
        ushort offset = (ushort)(record.DataOffset + 4);
        // The column range is inclusive. Example: ColumnFlags 2 and RowFlags 4 walk columns 2, 3
        // and 4.
        for (int column = 0; column <= record.RowFlags - record.ColumnFlags; column++)
        {
            byte valueType = record.Bytes[offset];
            string text;
            CellState state;
            switch (valueType)
            {
                // Type 0 becomes an empty STRING cell, which GetBytes then encodes as blank.
                case 0:
                text = string.Empty;
                state = CellState.STRING;
                offset += 9;
                break;
                case 1:
                // The 8-byte double that follows the type byte is formatted with the invariant
                // culture, so the invariant double.Parse in GetBytes reads it back.
                double number = System.BitConverter.ToDouble(record.Bytes, offset + 1);
                text = number.ToString(CultureInfo.InvariantCulture);
                state = CellState.NUMERIC;
                offset += 9;
                break;
                case 2:
                StringRecord stringRecord = new StringRecord(record.Bytes, offset + 1u);
                text = stringRecord.Text;
                state = CellState.STRING;
                offset += (ushort)(stringRecord.TotalSize + 1u);
                break;
                case 4:
                // A zero byte after the type selects the first text and any other value selects
                // the second.
                text = record.Bytes[offset + 1] == 0 ? StringDecoder.Decode(XorHelper.XorString("(&+&", 60330), 62568) : StringDecoder.Decode(XorHelper.XorString("\u001e'#\u001e\t\u0018)\x0006", 62768), 59224);
                state = CellState.BOOL;
                offset += 9;
                break;
                case 16:
                text = ErrorText.GetText(record.Bytes[offset + 1]);
                state = CellState.ERROR;
                offset += 9;
                break;
                // Unknown type bytes still advance 9 bytes; they give null text with state NONE,
                // which encodes as blank.
                default:
                text = null;
                state = CellState.NONE;
                offset += 9;
                break;
            }
            string name = XlsxStyleConverter.FormatCellAddress(record.ColumnFlags + column, rowNumber);
            ExternalCell cell = new ExternalCell(name, text, state);
            // When a cell with the same name already exists, the new one is dropped, so the first
            // occurrence wins.
            if (!cells.ContainsKey(cell.Name))
            {
                cells.Add(cell);
            }
        }
    }
    public int RowNumber
    {
        get
        {
            return rowNumber;
        }
    }
    /// <summary>
    /// Cells are taken in collection index order, and each run of consecutive columns becomes one
    /// CellBlockRecord for row rowNumber - 1. Example: columns 1, 2, 3 and 5 produce blocks [1..3]
    /// and [5..5].
    /// </summary>
    public void ToBlocks(RecordList records)
    {
        // An empty row adds no records.
        if (cells == null || cells.Count <= 0)
        {
            return;
        }
        ChunkList chunks = new ChunkList();
        ExternalCell cell = cells.GetByIndex(0);
        Bytescout.Spreadsheet.BaseClasses.CellAddress address = CellAddress.GetCellAddress(cell.Name);
        int firstColumn = address.Column;
        int lastColumn = firstColumn;
        chunks.Add(cell.GetBytes());
        for (int j = 1; j < cells.Count; j++)
        {
            cell = cells.GetByIndex(j);
            address = CellAddress.GetCellAddress(cell.Name);
            // Only the column exactly one past the current run extends it; any other column
            // flushes the run and starts a new one.
            if (lastColumn == address.Column - 1)
            {
                lastColumn++;
                chunks.Add(cell.GetBytes());
            }
            else
            {
                records.AddEntry(new CellBlockRecord((byte)firstColumn, (byte)lastColumn, (ushort)(rowNumber - 1), chunks));
                firstColumn = address.Column;
                lastColumn = firstColumn;
                chunks = new ChunkList();
                chunks.Add(cell.GetBytes());
            }
        }
        // The last run is flushed after the loop, so every cell ends up in exactly one block.
        records.AddEntry(new CellBlockRecord((byte)firstColumn, (byte)lastColumn, (ushort)(rowNumber - 1), chunks));
    }
    public void WriteXml(XmlWriter writer)
    {
        writer.WriteStartElement(StringDecoder.Decode(XorHelper.XorString("<3<;8;oF46D", 61480), 63384));
        writer.WriteAttributeString(StringDecoder.Decode(XorHelper.XorString("$(\x000b\x001b\u001d\x004D", 58553), 62553), rowNumber.ToString());
        for (int i = 0; i < cells.Count; i++)
        {
            cells.GetByIndex(i).WriteXml(writer);
        }
        writer.WriteEndElement();
    }
    public void ReadXml(XmlReader reader)
    {
        string text = reader.GetAttribute(StringDecoder.Decode(XorHelper.XorString("R?;=0<<?", 58553), 62553));
        if (text == null || text.Length == 0)
        {
            throw new OpenXMLParserException(string.Format(ErrorMessages.cjg, StringDecoder.Decode(XorHelper.XorString("\u000b\x001a\x0017\x0019\x001d-\x0003-\x0011,\u0001%1\x0010\b", 63088), 62028)));
        }
        // The required row number is parsed with int.Parse in the current culture; non-numeric
        // text throws a FormatException.
        rowNumber = int.Parse(text);
        if (!reader.IsEmptyElement)
        {
            int depth = reader.Depth;
            while (reader.Read())
            {
                if (reader.Depth <= depth)
                {
                    break;
                }
                if (reader.IsStartElement())
                {
                    if (reader.LocalName == StringDecoder.Decode(XorHelper.XorString("EB~}\x007f*\u007f~\u0010", 61622), 58833))
                    {
                        // ExternalCell leaves the reader on its own end tag, so the loop continues
                        // with the next sibling.
                        cells.Add(new ExternalCell(reader));
                    }
                }
            }
        }
    }
}
