/*
 * Groups the cell values of one row under a 1-based row number and converts between binary
 * ArrayValuesRecord blocks and an "r" XML element holding "fp" cell elements. Records are decoded
 * entry by entry into CellValue objects, and CollectBlocks later re-encodes them, one record per
 * run of adjacent columns. The row number comes from the first record or from the "i" attribute,
 * and every record appended later must carry the same row.
 */
using System;
using System.Globalization;
using System.Xml;
using Bytescout.Spreadsheet;
using Bytescout.Spreadsheet.BaseClasses;

internal class RowData
{
	/// <summary>
	/// Kept in insertion order; CollectBlocks relies on that order to find runs of adjacent
	/// columns.
	/// </summary>
	private CellValueList cellList = new CellValueList();
	/// <summary>
	/// 1-based: RowIndex 0 in a record becomes row 1.
	/// </summary>
	private int iRowNumber = -1;

	public RowData(ArrayValuesRecord valuesRecord)
	{
		iRowNumber = valuesRecord.RowIndex + 1;
		AddCells(valuesRecord);
	} // RowData(...)

	public RowData(XmlReader xmlRdr)
	{
		if (xmlRdr == null) return;
		ReadXml(xmlRdr);
	} // RowData(...)

	/// <summary>
	/// Merges a further record for the same row; a record for another row throws
	/// SpreadsheetException.
	/// </summary>
	public void Append(ArrayValuesRecord valuesRecord)
	{
		if (iRowNumber == valuesRecord.RowIndex + 1)
			AddCells(valuesRecord);
		else
			throw new SpreadsheetException(StringTable3.GetString("", 59664));
	} // Append(...)

	private void AddCells(ArrayValuesRecord valuesRecord)
	{
		// Entries start four bytes past the body offset. Each entry is a one-byte tag followed by
		// its payload, and every kind except text takes nine bytes in all.
		ushort iPos = (ushort)(valuesRecord.BodyOffset + 4);
		for (int iCnt = 0; iCnt <= valuesRecord.FirstColumn - valuesRecord.LastColumn; iCnt++)
		{
			string sValue;
			ExcelDataType t;
			switch (valuesRecord.Bytes[iPos])
			{
				// Tag 0 is an empty string cell.
				case 0:
					sValue = "";
					t = ExcelDataType.String;
					iPos += 9;
					break;
				case 1:
					// Tag 1 carries an eight-byte double after the tag, formatted with the
					// invariant culture so EncodeValue can parse it back.
					sValue = BitConverter.ToDouble(valuesRecord.Bytes, iPos + 1).ToString(CultureInfo.InvariantCulture);
					t = ExcelDataType.Number;
					iPos += 9;
					break;
				case 2:
					// Tag 2 has variable length: the text record starts after the tag, and the
					// position moves past it by its TotalSize plus the tag byte.
					ReferenceRecord2 textRecord = new ReferenceRecord2(valuesRecord.Bytes, iPos + 1u);
					sValue = textRecord.Text;
					t = ExcelDataType.String;
					iPos += (ushort)(textRecord.TotalSize + 1u);
					break;
				case 4:
					// Tag 4 keeps its flag in the byte after the tag, and zero and non-zero map to
					// two different table strings.
					if (valuesRecord.Bytes[iPos + 1] == 0)
						sValue = StringTable3.GetString("", 58687);
					else
						sValue = StringTable3.GetString("", 59266);
					t = ExcelDataType.Bool;
					iPos += 9;
					break;
				case 16:
					// Tag 16 keeps an error code byte, which is converted to its text form.
					sValue = FormulaErrorConverter.FormulaErrorToText(valuesRecord.Bytes[iPos + 1]);
					t = ExcelDataType.Error;
					iPos += 9;
					break;
				// Unknown tags still advance nine bytes and give an Invalid cell with null data,
				// which EncodeValue turns into a blank record.
				default:
					sValue = null;
					t = ExcelDataType.Invalid;
					iPos += 9;
					break;
			}
			string sAddress = StyleConverter.CellReference(valuesRecord.LastColumn + iCnt, iRowNumber);
			CellValue cell = new CellValue(sAddress, sValue, t);
			// Only the first value for an address is kept; the same address arriving in a later
			// record is dropped.
			if (!cellList.ContainsAddress(cell.Address))
				cellList.Add(cell);
		} // for(iCnt...)
	} // AddCells(...)

	public int RowNumber
	{
		get
		{
			return iRowNumber;
		}
	}

	/// <summary>
	/// Splits the row into runs of consecutive columns and adds one ArrayValuesRecord per run; e.g.
	/// cells in columns 2, 3, 4 and 7 give two records, columns 2 to 4 and column 7. The row goes
	/// back to 0-based and the columns are narrowed to bytes. A null or empty list adds nothing.
	/// </summary>
	public void CollectBlocks(RecordSet recordSet)
	{
		if (cellList == null || cellList.Count <= 0)
			return;

		ByteArrayList values = new ByteArrayList();
		CellValue cell = cellList.GetItem(0);
		CellAddress address = CellAddress.GetCellAddress(cell.Address);
		int iFirst = address.Column;
		int iLast = iFirst;
		values.Add(cell.EncodeValue());
		for (int iCnt = 1; iCnt < cellList.Count; iCnt++)
		{
			cell = cellList.GetItem(iCnt);
			address = CellAddress.GetCellAddress(cell.Address);
			if (iLast == address.Column - 1)
			{
				iLast++;
				values.Add(cell.EncodeValue());
			}
			else
			{
				// A gap closes the current run, and this cell starts a new one.
				recordSet.AddItem(new ArrayValuesRecord((byte)iFirst, (byte)iLast, (ushort)(iRowNumber - 1), values));
				iFirst = address.Column;
				iLast = iFirst;
				values = new ByteArrayList();
				values.Add(cell.EncodeValue());
			}
		} // for(iCnt...)
		// The last run is never closed inside the loop, so it is flushed here.
		recordSet.AddItem(new ArrayValuesRecord((byte)iFirst, (byte)iLast, (ushort)(iRowNumber - 1), values));
	} // CollectBlocks(...)

	public void WriteXml(XmlWriter xmlWrt)
	{
		xmlWrt.WriteStartElement("r");
		xmlWrt.WriteAttributeString("i", iRowNumber.ToString());
		for (int iCnt = 0; iCnt < cellList.Count; iCnt++)
		{
			CellValue cell = cellList.GetItem(iCnt);
			cell.WriteXml(xmlWrt);
		} // for(iCnt...)
		xmlWrt.WriteEndElement();
	} // WriteXml(...)

	/// <summary>
	/// Each "fp" child becomes a CellValue and is added without the duplicate-address check that
	/// AddCells applies.
	/// </summary>
	public void ReadXml(XmlReader xmlRdr)
	{
		string strTemp = xmlRdr.GetAttribute("i");
		if (strTemp != null && strTemp.Length > 0) iRowNumber = Int32.Parse(strTemp); else throw new Bytescout.Spreadsheet.OpenXMLParserException(string.Format(ResourceStrings.MISSING_ATTRIBUTE, "i"));

		if (xmlRdr.IsEmptyElement)
		{
			return;
		}
		int depth = xmlRdr.Depth;
		while (xmlRdr.Read() && xmlRdr.Depth > depth)
		{
			if (xmlRdr.IsStartElement())
			{
				switch (xmlRdr.LocalName)
				{
					case "fp":
						cellList.Add(new CellValue(xmlRdr));
						break;
				}
			}
		}
	} // ReadXml(...)
}
