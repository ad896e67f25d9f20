/*
 * Reads and writes a workbook's external link parts. ReadExternalLink opens the named package
 * entry and hands each recognized start element to the matching reader, passing this part's
 * ResourceIndex to the external book and OLE readers. WriteExternalLink emits one part per
 * SheetRecord and picks the writer from the record's Kind and its first format's flags. It then
 * registers the part with the caller's RelationshipSet and writes a relationships entry only when
 * the chosen branch created a ResourceIndex.
 */
using System.IO;
using System.Xml;
using Bytescout.Spreadsheet;
using Bytescout.Spreadsheet.OpenXML;
using Bytescout.Spreadsheet.OpenXML.Types;
using Bytescout.Spreadsheet.Charts;

internal class ExternalLinkSerializer2
{
	#region Constants
	public const string ExternalLinkRelationshipType = "http://schemas.openxmlformats.org/officeDocument/2006/relationships/externalLink";
	#endregion

	public ExternalLinkSerializer2()
	{
	}

	/// <summary>
	/// Reads an external link part into the workbook.
	/// </summary>
	/// <param name="context"></param>
	/// <param name="extLinkFilePath"></param>
	/// <param name="workbook"></param>
	public static void ReadExternalLink(PackageContext context, string extLinkFilePath, Workbook workbook)
	{
		ResourceIndex rel = new ResourceIndex(context, extLinkFilePath);

		Stream workbookStream = context.FindEntryStream(extLinkFilePath);

		if (workbookStream == null)
		{
			throw new OpenXMLParserException(string.Format(
				Resources.ExtLinkPartNameIsMissingInPackage, extLinkFilePath));
		}

		using (XmlTextReader reader = new XmlTextReader(workbookStream))
		{
			// A null resolver stops the reader from fetching external entities or DTDs, so parsing
			// uses only this stream.
			reader.XmlResolver = null;

			// Elements are matched by local name at any depth, and the loop passes over elements
			// with unrecognized names.
			while (reader.Read())
			{
				bool isStartElement = reader.IsStartElement();

				if (isStartElement == true)
				{
					string elementName = reader.LocalName;

					switch (elementName)
					{
						case Resources.ElAutoUpdateExternalBooks:
							ExternalSheetReader.Read(reader, workbook);
							break;
						case Resources.ElExternalBook:
							ExternalLinkSerializer.ReadExternalLink(reader, rel, workbook);
							break;
						case Resources.ElOleLink:
							OleObjectXml.ReadOleObject(reader, rel, workbook);
							break;
					}
				}
			}
		}
	}

	public static string WriteExternalLink(RelationshipSet relations, ZipXmlWriter writer, int handle, SheetRecord record)
	{
		string workbookName = string.Format(Resources.ExtLinkNameFormat, handle);
		ResourceIndex rel = null;

		writer.StartEntry(workbookName);
		writer.WriteStartDocument(true);

		writer.WriteStartElement(Resources.ElExternalLinkWb, StringDecoder.Decode(XorHelper.XorString("", 60045), 62975));

		if (record.Kind == OptionFlags.ExternalWorkbook)
		{
			rel = new ResourceIndex(workbookName);
			ExternalLinkSerializer.WriteExternalLink(writer, record, rel);
		}
		else if (record.Kind == OptionFlags.OleOrDdeLink)
		{
			// Bit 16 in the first format's Flags selects the OLE object form; a record with no
			// formats, or without that bit, is written by ExternalSheetReader instead.
			if (record.formats.Count > 0 && (record.GetFormat(0).Flags & 16) == 16)
			{
				rel = new ResourceIndex(workbookName);
				OleObjectXml.WriteOleObject(writer, record, rel);
			}
			else
			{
				ExternalSheetReader.Write(writer, record);
			}
		}

		writer.WriteEndElement();
		writer.WriteEndDocument();

		// The relationship is added for every record, including one whose Kind matched neither
		// branch and left the root element empty.
		relations.AddTarget(workbookName, ExternalLinkRelationshipType);

		if (rel != null)
		{
			writer.StartEntry(rel.BasePath);
			rel.WriteXml(workbookName, writer.ActiveWriter);
		}

		return workbookName;
	}
}
