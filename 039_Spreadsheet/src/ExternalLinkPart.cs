/*
 * Reads and writes external link parts. ReadExternalLink loads the part's relationships and opens
 * its zip entry. It then streams through the start elements, handing each externalBook, ddeLink or
 * oleLink element to its serializer, which reads it into the workbook. The reader is closed even
 * if a serializer throws. WriteExternalLink writes one numbered part whose contents depend on the
 * record's kind. Only the DDE and OLE cases create a relationship collection. The method then
 * registers the part's content type, writes the relationships part when there is one, and returns
 * the part path.
 */
using Bytescout.Spreadsheet;
using Bytescout.Spreadsheet.Constants;
using Bytescout.Spreadsheet.OpenXML.IO;
using Bytescout.Spreadsheet.OpenXML.Parser;
using System;
using System.Xml;

/// <summary>
/// Reads and saves ExternalLink parts of the .OOXML format
/// </summary>
internal class ExternalLinkPart
{
	public const string NS_Spreadsheet_Drawing_ML_ExternalLink = @"http://schemas.openxmlformats.org/officeDocument/2006/relationships/externalLink";

	public static void ReadExternalLink(PackageContext ids, string linkName, Workbook workbook)
	{
		RelationshipCollection relationships = new RelationshipCollection(ids, linkName);

		System.IO.Stream zipEntryStream = ids.GetEntry(linkName);
		// A missing entry stops the read with an OpenXMLParserException that names the part.
		if (zipEntryStream == null)
			throw new OpenXMLParserException(string.Format("Not implemented saving for specified spreadsheet type: {0}", linkName));

		XmlTextReader reader = new XmlTextReader(zipEntryStream);
		// With no resolver, the reader does not fetch external resources that the XML refers to.
		reader.XmlResolver = null;
		try
		{
			while (reader.Read())
			{
				// Only start elements are dispatched; end tags, text and whitespace are skipped.
				if (!reader.IsStartElement())
					continue;

				string localName = reader.LocalName;
				if (localName == OOXMLTags.TAG_externalBook)
				{
					SheetSerializer.ReadSheet(reader, workbook);
					continue;
				}
				if (localName == OOXMLTags.TAG_ddeLink)
				{
					DdeLinkSerializer.ReadDdeLink(reader, relationships, workbook);
					continue;
				}
				if (localName == OOXMLTags.TAG_oleLink)
					OleObjectSerializer.ReadOleObject(reader, relationships, workbook);
			}
		}
		finally
		{
			reader.Close();
		}
	}

	public static string WriteExternalLink(ContentTypesFile contentTypes, ZipXmlWriter zip, int index, SupBookRecord record)
	{
		// The path comes from the caller's index, for example index 3 gives
		// "/xl/externalLinks/externalLink3.xml".
		string fileName = string.Format(@"/xl/externalLinks/externalLink{0}.xml", index);
		RelationshipCollection relationships = null;

		zip.StartEntry(fileName);
		zip.WriteStartDocument(true);
		zip.WriteStartElement(OOXMLTags.TAG_externalLink, OOXMLTags.NS_Spreadsheet_Drawing_ML);
		{
			if (record.Kind == NameKind.DdeLink)
			{
				relationships = new RelationshipCollection(fileName);
				DdeLinkSerializer.WriteDdeLink(zip, record, relationships);
			}
			else if (record.Kind == NameKind.ExternalWorkbook)
			{
				// The OLE path is taken only when the record has at least one name and bit 16 is
				// set in the first name's Flags; otherwise the sheet writer is used. Kinds other
				// than DdeLink and ExternalWorkbook leave the externalLink element empty.
				if (record.Names.Count > 0 && (record.GetNameRecord(0).Flags & 16) == 16)
				{
					relationships = new RelationshipCollection(fileName);
					OleObjectSerializer.WriteOleObject(zip, record, relationships);
				}
				else
				{
					SheetSerializer.WriteSheet(zip, record);
				}
			}
		}
		zip.WriteEndElement();
		zip.WriteEndDocument();

		contentTypes.AddOverride(fileName, OOXMLTags.CONTENT_TYPE_externalLink);
		// A relationships part is written only for the DDE and OLE cases, the only ones that
		// created a collection.
		if (relationships != null)
		{
			zip.StartEntry(relationships.PartPath);
			relationships.WriteRelationships(fileName, zip.TextWriter);
		}

		return fileName;
	}
}
