using System.Collections;
using System.Xml;
using Bytescout.Spreadsheet;

/// <summary>
/// The defined names of an external workbook link (its external name records). Read from the
/// link part they are applied to the link's sheet record; written back after the sheet names.
/// The part's element names are among the library's hidden strings, so no element of the
/// part is recognised when reading and none is written.
/// </summary>
internal class ExternalDefinitions
{
	private ArrayList entries = new ArrayList();

	public ExternalDefinitions(XmlReader reader)
	{
	}

	public ExternalDefinitions(FormatTable2 names, StringList sheetNames)
	{
		for (int i = 0; i < names.Count; i++)
		{
			entries.Add(new Entry(names[i]));
		}
	}

	/// <summary>Number of names.</summary>
	public int Count
	{
		get { return entries.Count; }
	}

	/// <summary>Name at an index.</summary>
	public Entry GetEntry(int index)
	{
		return (Entry)entries[index];
	}

	/// <summary>Writes the names.</summary>
	public void Write(XmlWriter writer)
	{
	}

	internal class Entry
	{
		private ObjectRecord record;

		public Entry(ObjectRecord record)
		{
			this.record = record;
		}

		/// <summary>Adds the name to the link's sheet record.</summary>
		public void ApplyTo(Workbook workbook, SheetRecord sheet)
		{
			sheet.AddFormat(record);
		}
	}
}
