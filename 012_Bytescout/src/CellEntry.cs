/*
 * Holds one cell text entry that is read from an XML element's attributes and content and can be
 * written back. Read clears every field, takes kind, name and index from the attributes, then
 * reads the element's text. A Shared entry that has both a name and a non-negative index is also
 * registered in the LookupTable under that index, as an XmlNamespace built from name, text and
 * scope. ResolveOffset later looks up such an entry and turns the row and column distance from its
 * Prefix address into formula text.
 */
using System.Xml;
using Bytescout.Spreadsheet.BaseClasses;

internal class CellEntry
{
	private string name;

	private string scope;

	private string text;

	/// <summary>
	/// A value of -1 means no index attribute was read, and Read registers shared entries only when
	/// the index is above -1.
	/// </summary>
	private int index = -1;

	private AlignmentKind kind = AlignmentKind.Normal;

	public CellEntry()
	{
	}

	public CellEntry(LookupTable table, XmlReader reader)
	{
		Read(table, reader);
	}

	/// <summary>
	/// The scope is set before Read because Read passes it into the registered XmlNamespace.
	/// </summary>
	public CellEntry(LookupTable table, XmlReader reader, string scope)
	{
		this.scope = scope;
		Read(table, reader);
	}

	public string Name
	{
		get
		{
			return name;
		}
		set
		{
			name = value;
		}
	}

	public AlignmentKind Kind
	{
		get
		{
			return kind;
		}
		set
		{
			kind = value;
		}
	}

	public int Index
	{
		get
		{
			return index;
		}
		set
		{
			index = value;
		}
	}

	public string Text
	{
		get
		{
			return text;
		}
		set
		{
			text = value;
		}
	}

	public void WriteXml(XmlWriter writer)
	{
		writer.WriteStartElement(StringDecoder.Decode(XorHelper.XorString("", 61642), 58758));
		// Only the Array kind writes its kind and name attributes; every other kind, Shared
		// included, is written as bare text, and the index is never written.
		if (kind == AlignmentKind.Array)
		{
			writer.WriteAttributeString(StringDecoder.Decode(XorHelper.XorString("", 62007), 63637), StringDecoder.Decode(XorHelper.XorString("", 60389), 59425));
			writer.WriteAttributeString(StringDecoder.Decode(XorHelper.XorString("", 58228), 60936), name);
		}
		writer.WriteString(text);
		writer.WriteEndElement();
	}

	private void Read(LookupTable table, XmlReader reader)
	{
		// These fields are reset so that an entry's values never come from an earlier element.
		name = null;
		kind = AlignmentKind.Normal;
		text = null;
		index = -1;
		while (reader.MoveToNextAttribute())
		{
			string attributeName = reader.Name;
			if (attributeName == null)
			{
				continue;
			}
			if (attributeName == StringDecoder.Decode(XorHelper.XorString("", 62007), 63637))
			{
				kind = XlsxStyleConverter.ParseFormulaKind(reader.Value);
			}
			else if (attributeName == StringDecoder.Decode(XorHelper.XorString("", 58228), 60936))
			{
				name = reader.Value;
			}
			else if (attributeName == StringDecoder.Decode(XorHelper.XorString("", 60982), 59749))
			{
				// int.Parse throws on a non-numeric value.
				index = int.Parse(reader.Value);
			}
		}
		// This returns from the attributes to the element node, so that ReadString reads the
		// element's content.
		reader.MoveToElement();
		// A Shared entry without a name returns with its text left null and registers nothing.
		if (kind == AlignmentKind.Shared && index > -1)
		{
			if (name != null)
			{
				text = reader.ReadString();
				table.Add(index, new XmlNamespace(name, text, scope));
			}
			return;
		}
		text = reader.ReadString();
	}

	public static string ResolveOffset(LookupTable table, int index, string cellReference)
	{
		// It returns null when no shared entry was registered under this index.
		if (!table.ContainsKey(index))
		{
			return null;
		}
		CellAddress origin = CellAddress.GetCellAddress(table[index].Prefix);
		CellAddress target = CellAddress.GetCellAddress(cellReference);
		// For example, an origin at row 2, column 1 and a target at row 5, column 3 give offsets
		// of 3 and 2; a target above or to the left gives a negative difference, which the uint
		// cast turns into a large value.
		int rowOffset = target.Row - origin.Row;
		int columnOffset = target.Column - origin.Column;
		return FormulaCompiler.OffsetFormulaText(table[index].Uri, (uint)rowOffset, (uint)columnOffset);
	}
}
