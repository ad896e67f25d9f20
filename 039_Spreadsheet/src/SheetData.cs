/*
 * Holds one sheet's cached values as RowData objects, built either from a RecordSet of
 * ArrayValuesRecords or from a "rowList" XML element. A record whose row already exists is
 * appended to that row, so several records can feed one RowData. WriteBlocks adds a sheet info
 * record to the SupBookRecord and then has each row add its blocks to the record set that is last
 * there.
 */
using System;
using System.Xml;
using Bytescout.Spreadsheet;
using Bytescout.Spreadsheet.BaseClasses;

internal class SheetData
{
	public SheetData(RecordSet recordSet)
	{
		rowList = new RowDataList();
		bHasRow = true;
		iRowIndex = -1;

		// RowCount, the XML count attribute and the sheet info record all use this value, taken
		// from the record set's PayloadSize.
		iRowIndex = recordSet.Record.PayloadSize;

		for (int i = 0; i < recordSet.Count; i++)
		{
			ArrayValuesRecord valuesRecord = recordSet[i];
			// Rows are keyed 1-based, as in RowData; e.g. RowIndex 4 looks up row 5.
			if(rowList.ContainsRow(valuesRecord.RowIndex + 1))
				rowList[valuesRecord.RowIndex + 1].Append(valuesRecord);
			else
				rowList.Add(new RowData(valuesRecord));
		}  // for(i...)
	} // SheetData(...)

	/// <summary>
	/// Field initializers run before either constructor body, so the XML constructor also starts
	/// with an empty list, true and -1.
	/// </summary>
	private RowDataList rowList = new RowDataList();
	private bool bHasRow = true;
	private int iRowIndex = -1;


	public SheetData(XmlReader xmlRdr)
	{
		if (xmlRdr == null) return;
		ReadXml(xmlRdr);
	} // SheetData(...)

	public bool ShowGridlines
	{
		get
		{
			return bHasRow;
		}
	}

	public int RowCount
	{
		get
		{
			return iRowIndex;
		}
	}

	/// <summary>
	/// The sheet info record is added before the loop, and each row then writes into whichever
	/// record set is last in supBook at that moment.
	/// </summary>
	public void WriteBlocks(SupBookRecord supBook)
	{
		supBook.AddSheet(new SheetInfoRecord2(0, (ushort)iRowIndex));
		for (int iCnt = 0; iCnt < rowList.Count; iCnt++)
		{
			RowData row = rowList.GetItem(iCnt);
			RecordSet recordSet = supBook.RecordSets.GetItem(supBook.RecordSets.Count - 1);
			row.CollectBlocks(recordSet);
		} // for(iCnt...)
	} // WriteBlocks(...)

	public void WriteXml(XmlWriter xmlWrt)
	{
		xmlWrt.WriteStartElement("rowList");
		xmlWrt.WriteAttributeString(StringTable3.GetString("", 62638), iRowIndex.ToString());
		// The flag attribute is written only when false; ReadXml keeps the true default when it is
		// absent.
		if (!bHasRow)
			xmlWrt.WriteAttributeString(StringTable3.GetString("", 59615), StyleConverter.BoolToXmlFlag(bHasRow));
		for(int iCnt=0;iCnt<rowList.Count;iCnt++)
		{
			RowData row = rowList.GetItem(iCnt);
			row.WriteXml(xmlWrt);
		} // for(iCnt...)
		xmlWrt.WriteEndElement();
	} // WriteXml(...)

	public void ReadXml(XmlReader xmlRdr)
	{
		// The count attribute is required: a missing or empty value throws OpenXMLParserException,
		// and non-integer text throws from Int32.Parse.
		string strTemp = xmlRdr.GetAttribute(StringTable3.GetString("", 59128));
		if (strTemp != null && strTemp.Length > 0) iRowIndex = Int32.Parse(strTemp); else throw new Bytescout.Spreadsheet.OpenXMLParserException(string.Format(ResourceStrings.MISSING_ATTRIBUTE, StringTable3.GetString("", 59128)));
		strTemp = xmlRdr.GetAttribute(StringTable3.GetString("", 61275));
		if (strTemp != null) bHasRow = StyleConverter.ParseFlag(strTemp);

		if (xmlRdr.IsEmptyElement)
		{
			return;
		}
		int depth = xmlRdr.Depth;
		// Only "r" children become rows; other elements are skipped.
		while (xmlRdr.Read() && xmlRdr.Depth > depth)
		{
			if (xmlRdr.IsStartElement())
			{
				switch (xmlRdr.LocalName)
				{
					case "r":
						rowList.Add(new RowData(xmlRdr));
						break;
				}
			}
		}
	} // ReadXml(...)
}
