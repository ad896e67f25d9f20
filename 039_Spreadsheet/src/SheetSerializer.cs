/*
 * Moves link entries between XML and workbook.externalSheets. ReadSheet requires two attributes
 * and joins them with a \x0003 character into the path of a SupBookRecord. For each non-empty
 * items child it builds one such record, fills it through FieldSerializer.ReadField and appends it
 * to the workbook. WriteSheet splits the path back at the first \x0003 and writes the two parts as
 * attributes, followed by one field element per stored record.
 */
using System;
using System.Drawing.Imaging;
using System.Xml;

using Bytescout.Spreadsheet;
using Bytescout.Spreadsheet.Constants;

internal class SheetSerializer
{
    public static void ReadSheet(XmlReader reader, Bytescout.Spreadsheet.Workbook workbook)
    {
        string service = reader.GetAttribute(StringTable3.GetString("", 58457));
        // Both attributes are mandatory. If either is missing or empty, the read stops with
        // OpenXMLParserException before any record is created.
        if (service == null || service.Length == 0)
            throw new OpenXMLParserException(string.Format(ResourceStrings.ahit, StringTable3.GetString("", 58457)));

        string topic = reader.GetAttribute(StringTable3.GetString("", 58594));
        if (topic == null || topic.Length == 0)
            throw new OpenXMLParserException(string.Format(ResourceStrings.ahit, StringTable3.GetString("", 58594)));

        // A self-closing element adds nothing to the workbook.
        if (reader.IsEmptyElement)
        {
            return;
        }

        int depth = reader.Depth;
        while (reader.Read() && reader.Depth > depth)
        {
            if (reader.IsStartElement() && reader.LocalName == StringTable3.GetString("", 62620))
            {
                // An empty items child is skipped entirely, so no record is added for it.
                if (reader.IsEmptyElement) continue;

                int itemsDepth = reader.Depth;
                // A new record is made for each items child, so several such children yield
                // several external sheets with the same service and topic.
                SupBookRecord supBook = new SupBookRecord(service + "\x0003" + topic);

                // The inner loop consumes the items child up to its end tag, and the outer loop
                // then resumes with the next sibling.
                while (reader.Read() && reader.Depth > itemsDepth)
                {
                    if (reader.IsStartElement() && reader.LocalName == StringTable3.GetString("", 58219))
                    {
                        FieldSerializer.ReadField(reader, supBook);
                    }
                }
                workbook.externalSheets.Add(supBook);
            }
        }
    }
    public static void WriteSheet(XmlWriter writer, SupBookRecord supBook)
    {
        string workbookPath = supBook.WorkbookPath;

        // cutoff formstorage id
        int separator = workbookPath.IndexOf('\x0003');
        string service = "";
        string topic = "";

        // When the path has no \x0003, all of it is written as topic and service is empty. For
        // example, "S\x0003T" splits into service "S" and topic "T".
        if (separator > -1)
        {
            service = workbookPath.Substring(0, separator);
            topic = workbookPath.Substring(separator + 1);
        }
        else
            topic = workbookPath;

        writer.WriteStartElement(StringTable3.GetString("", 57798));
        writer.WriteAttributeString(StringTable3.GetString("", 58801), StringTable3.GetString("", 63645), null, StringTable3.GetString("", 62790));
        writer.WriteAttributeString(StringTable3.GetString("", 61324), service);
        writer.WriteAttributeString(StringTable3.GetString("", 63109), topic);

        writer.WriteStartElement(StringTable3.GetString("", 61110));

        // Fields are written in stored order, for indexes 0 to ajed.auvz - 1, each converted to
        // ushort for GetNameRecord.
        for (int i = 0; i < supBook.ajed.auvz; ++i)
        {
            FieldSerializer.WriteField(writer, supBook.GetNameRecord((ushort)i));
        }

        writer.WriteEndElement();

        writer.WriteEndElement();
    }
}
