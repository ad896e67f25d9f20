/*
 * Holds the rows of one outline level, built either from a RecordList of cell block records or
 * from XML. From records, it gathers cells into ExternalRow objects keyed by Format + 1 and takes
 * the level from the list header. The group can write itself as XML with its level, an enabled
 * flag and its rows. It can also add a header record to a SheetRecord and emit each row as blocks.
 */
using System.Xml;
using Bytescout.Spreadsheet;

internal class RowLevelGroup
{
	private IndexedEntryCollection rows = new IndexedEntryCollection();

	private bool enabled = true;

	/// <summary>
	/// The level stays -1 until it is set from the record header or from the required XML
	/// attribute.
	/// </summary>
	private int level = -1;

	public RowLevelGroup(RecordList records)
	{
		level = records.Header.Offset2;
		for (int i = 0; i < records.Count; i++)
		{
			CellBlockRecord record = records[i];
			// A record whose key Format + 1 is already present adds its cells to that row;
			// otherwise the record starts a new ExternalRow.
			if (rows.ContainsKey(record.Format + 1))
			{
				rows[record.Format + 1].AddCellsFrom(record);
			}
			else
			{
				rows.Add(new ExternalRow(record));
			}
		}
	}

	/// <summary>
	/// A null reader leaves an empty, enabled group at level -1.
	/// </summary>
	public RowLevelGroup(XmlReader reader)
	{
		if (reader != null)
		{
			ReadXml(reader);
		}
	}

	public bool IsEnabled
	{
		get
		{
			return enabled;
		}
	}

	public int Level
	{
		get
		{
			return level;
		}
	}

	public void ApplyTo(SheetRecord sheet)
	{
		sheet.AddStyle(new ListHeaderRecord(0, (ushort)level));
		for (int i = 0; i < rows.Count; i++)
		{
			ExternalRow row = rows.GetByIndex(i);
			// Every row writes into whichever list is last in sheet.extras at the moment this
			// runs, after the header record has been added.
			RecordList list = sheet.extras.GetByIndex(sheet.extras.Count - 1);
			row.ToBlocks(list);
		}
	}

	public void WriteXml(XmlWriter writer)
	{
		writer.WriteStartElement(StringDecoder.Decode(XorHelper.XorString("", 61228), 61920));
		writer.WriteAttributeString(StringDecoder.Decode(XorHelper.XorString("", 63088), 62028), level.ToString());
		// The enabled attribute is written only when it is false, since a missing attribute leaves
		// the group enabled on read.
		if (!enabled)
		{
			writer.WriteAttributeString(StringDecoder.Decode(XorHelper.XorString("", 57461), 59619), XlsxStyleConverter.BooleanToXml(enabled));
		}
		for (int i = 0; i < rows.Count; i++)
		{
			rows.GetByIndex(i).WriteXml(writer);
		}
		writer.WriteEndElement();
	}

	public void ReadXml(XmlReader reader)
	{
		string levelValue = reader.GetAttribute(StringDecoder.Decode(XorHelper.XorString("", 63088), 62028));
		// A missing or empty level attribute throws, and int.Parse throws on a non-numeric value.
		if (levelValue == null || levelValue.Length <= 0)
		{
			throw new OpenXMLParserException(string.Format(ErrorMessages.cjg, (object)StringDecoder.Decode(XorHelper.XorString("", 63088), 62028)));
		}
		level = int.Parse(levelValue);
		string enabledValue = reader.GetAttribute(StringDecoder.Decode(XorHelper.XorString("", 57461), 59619));
		if (enabledValue != null)
		{
			enabled = XlsxStyleConverter.ParseBooleanValue(enabledValue);
		}
		if (reader.IsEmptyElement)
		{
			return;
		}
		int depth = reader.Depth;
		// Any start element below this one with the row name becomes a row, however deeply it is
		// nested.
		while (reader.Read() && reader.Depth > depth)
		{
			if (reader.IsStartElement() && reader.LocalName == StringDecoder.Decode(XorHelper.XorString("", 61480), 63384))
			{
				rows.Add(new ExternalRow(reader));
			}
		}
	}
}
