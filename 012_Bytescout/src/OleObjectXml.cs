/*
 * Converts embedded OLE object elements to and from entries in the workbook's external sheet list.
 * Reading resolves the relationship id through the ResourceIndex, applies a substring replacement
 * to the target, and joins the required program id and the target into a new SheetRecord's text.
 * It reads optional property children and then appends the record to workbook.externalSheets.
 * Writing splits the record's text at its first U+0003 character, registers the target as a new
 * relationship, and writes one attribute group for each stored format.
 */
using System.Xml;
using Bytescout.Spreadsheet;

internal class OleObjectXml
{
	public const string OleObjectRelationshipType = "http://schemas.openxmlformats.org/officeDocument/2006/relationships/oleObject";

	public static void ReadOleObject(XmlReader reader, ResourceIndex resources, Workbook workbook)
	{
		string relationshipId = reader.GetAttribute(StringDecoder.Decode(XorHelper.XorString("", 62638), 60986));
		// Write applies the same Replace with its two arguments swapped.
		string target = resources[relationshipId].Third.Replace(StringDecoder.Decode(XorHelper.XorString("", 62611), 58984), StringDecoder.Decode(XorHelper.XorString("", 60007), 59670));
		string progId = reader.GetAttribute(StringDecoder.Decode(XorHelper.XorString("", 60447), 62437));
		// A missing or empty program id throws, and the attribute's name is put into the message.
		if (progId == null || progId.Length == 0)
		{
			throw new OpenXMLParserException(string.Format(ErrorMessages.cjg, (object)StringDecoder.Decode(XorHelper.XorString("", 60447), 62437)));
		}
		SheetRecord sheet = new SheetRecord(string.Concat(progId, target));
		string objectProperties = reader.GetAttribute(StringDecoder.Decode(XorHelper.XorString("", 63423), 60701));
		// Child elements are scanned only when the properties attribute is present; otherwise the
		// reader stays on this element.
		if (objectProperties != null && !reader.IsEmptyElement)
		{
			int depth = reader.Depth;
			while (reader.Read() && reader.Depth > depth)
			{
				if (reader.IsStartElement() && reader.LocalName == StringDecoder.Decode(XorHelper.XorString("", 60189), 57773))
				{
					ExternalAttributeSerializer.ReadAttributes(reader, sheet);
				}
			}
		}
		workbook.externalSheets.Add(sheet);
	}

	public static void WriteOleObject(XmlWriter writer, SheetRecord sheet, ResourceIndex resources)
	{
		string rawText = sheet.RawText;
		int separator = rawText.IndexOf('\u0003');
		string target = "";
		string progId = "";
		if (separator > -1)
		{
			progId = rawText.Substring(0, separator);
			target = rawText.Substring(separator + 1);
		}
		else
		{
			target = rawText;
		}
		writer.WriteStartElement(StringDecoder.Decode(XorHelper.XorString("", 60180), 59688));
		writer.WriteAttributeString(StringDecoder.Decode(XorHelper.XorString("", 62507), 62425), StringDecoder.Decode(XorHelper.XorString("", 58553), 62553), (string)null, StringDecoder.Decode(XorHelper.XorString("", 63312), 62865));
		// Each call adds a fresh relationship entry, and the id it returns is what links this
		// element to the target.
		string relationshipId = resources.AddEntryDetailed(StringDecoder.Decode(XorHelper.XorString("", 62236), 60429), target.Replace(StringDecoder.Decode(XorHelper.XorString("", 60007), 59670), StringDecoder.Decode(XorHelper.XorString("", 62611), 58984)), StringDecoder.Decode(XorHelper.XorString("", 63148), 59495));
		writer.WriteAttributeString(StringDecoder.Decode(XorHelper.XorString("", 62638), 60986), relationshipId);
		writer.WriteAttributeString(StringDecoder.Decode(XorHelper.XorString("", 60447), 62437), progId);
		writer.WriteStartElement(StringDecoder.Decode(XorHelper.XorString("", 63423), 60701));
		// Formats are written in index order, each one fetched with a ushort index.
		for (int i = 0; i < sheet.formats.Count; i++)
		{
			ExternalAttributeSerializer.WriteAttributes(writer, sheet.GetFormat((ushort)i));
		}
		writer.WriteEndElement();
		writer.WriteEndElement();
	}
}
