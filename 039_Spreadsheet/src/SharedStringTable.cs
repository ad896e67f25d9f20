/*
 * Holds the workbook's shared strings, loading them from the part named by the sharedStrings
 * override and writing them back as an sst element. When the package has no such entry the list
 * starts empty and PartName stays empty. WritePart emits nothing while the list is empty, and
 * items are reached by index or located through IndexOf.
 */
using System.IO;
using System.Xml;
using Bytescout.Spreadsheet.OpenXML.Types;

internal class SharedStringTable
{
	public const string SpreadsheetNamespace = "http://schemas.openxmlformats.org/spreadsheetml/2006/main";

	public const string SharedStringsRelationship = "http://schemas.openxmlformats.org/officeDocument/2006/relationships/sharedStrings";

	private string partName = "";

	private SharedStringList strings = null;

	public SharedStringTable()
	{
		strings = new SharedStringList();
	}

	public SharedStringTable(PackageContext a)
	{
		partName = "";
		strings = null;
		string text = a.Properties.GetOverride("http://schemas.openxmlformats.org/officeDocument/2006/relationships/sharedStrings");
		Stream stream = a.FindEntryStream(text);
		if (stream != null)
		{
			partName = text;
			Load(stream, a.auog.autc);
		}
		else
		{
			strings = new SharedStringList();
		}
	}

	public string PartName => partName;

	public void WritePart(ContentTypesFile a, ZipXmlWriter b)
	{
		// An empty list writes no entry and adds no override.
		if (strings.aury != 0)
		{
			b.StartEntry(PartName);
			WriteXml(b.TextWriter);
			a.AddOverride(PartName, "http://schemas.openxmlformats.org/officeDocument/2006/relationships/sharedStrings");
		}
	}

	private void WriteXml(XmlWriter a)
	{
		a.WriteStartDocument(true);
		a.WriteStartElement("sst", "http://schemas.openxmlformats.org/spreadsheetml/2006/main");
		// count and uniqueCount are both written from the list size.
		a.WriteAttributeString("count", strings.aury.ToString());
		a.WriteAttributeString("uniqueCount", strings.aury.ToString());
		for (int i = 0; i < strings.aury; i++)
		{
			SharedString sharedString = strings[i];
			sharedString.akke(a);
			// A line break follows items 0, 10, 20 and so on, so 25 strings get three breaks.
			if (i % 10 == 0)
			{
				a.WriteRaw("\r\n ");
			}
		}
		a.WriteEndElement();
		a.WriteEndDocument();
	}

	private void Load(Stream a, EntryList b)
	{
		strings = new SharedStringList();
		using (XmlTextReader xmlReader = new XmlTextReader(a))
		{
			xmlReader.XmlResolver = null;
			while (xmlReader.Read())
			{
				// Each si element becomes one SharedString, read from the reader together with
				// entry list b.
				if (xmlReader.IsStartElement() && xmlReader.LocalName == "si")
				{
					strings.Add(new SharedString(xmlReader, b));
				}
			}
		}
	}

	public SharedString this[int index] => strings[index];

	public int Count => strings.aury;

	public int IndexOf(SharedString a)
	{
		return strings.akrx(a);
	}
}
