/*
 * Moves embedded object entries between XML and the workbook's externalSheets list. ReadOleObject
 * resolves the element's relationship id to a target path and puts the required program id in
 * front of it. It then reads child items through ColumnSerializer2 into a new SupBookRecord and
 * appends that record to the workbook. WriteOleObject splits the record's WorkbookPath at the
 * first \x0003 character into prefix and target. It registers the target as a new relationship,
 * then writes the returned id, the prefix and one child per stored record.
 */
using System;
using System.Drawing.Imaging;
using System.Xml;

using Bytescout.Spreadsheet;
using Bytescout.Spreadsheet.Constants;

// main class to serialize oleObjects
internal class OleObjectSerializer
{
    public const string RelationshipType = "http://schemas.openxmlformats.org/officeDocument/2006/relationships/oleObject";

    /// <summary>
    /// Read concrete oleObject
    /// </summary>
    public static void ReadOleObject(XmlReader reader, RelationshipCollection relations, Bytescout.Spreadsheet.Workbook workbook)
    {
        // The path comes from the Third value of the relationship this id refers to, with one
        // substring replaced throughout.
        string relationId = reader.GetAttribute(StringTable3.GetString("", 63081));

        string path = relations[relationId].Third.Replace(StringTable3.GetString("", 60696), StringTable3.GetString("", 61920));

        string progId = reader.GetAttribute(StringTable3.GetString("", 62973));
        if (progId == null || progId.Length == 0)
            throw new OpenXMLParserException(string.Format(ResourceStrings.ahit, StringTable3.GetString("", 62973)));

        SupBookRecord supBook = new SupBookRecord(progId + path);

        //read attributes of oleObject tag
        string itemsValue = reader.GetAttribute(StringTable3.GetString("", 62577));
        // Child items are read only when the attribute fetched just above is present and the
        // element is not self-closing. Otherwise the record is added with no items.
        if (itemsValue != null)
        {
            if (!reader.IsEmptyElement)
            {
                int depth = reader.Depth;
                // The loop ends at this element's closing tag, when Read returns to its depth.
                while (reader.Read() && reader.Depth > depth)
                {
                    if (reader.IsStartElement() && reader.LocalName == StringTable3.GetString("", 60836))
                    {
                        ColumnSerializer2.ReadColumn(reader, supBook);
                    }
                }
            }
        }


        //save embedded object
        workbook.externalSheets.Add(supBook);
    }
    public static void WriteOleObject(XmlWriter writer, SupBookRecord supBook, RelationshipCollection relations)
    {
        string workbookPath = supBook.WorkbookPath;

        // cutoff formstorage id
        int separator = workbookPath.IndexOf('\x0003');
        string prefix = "";
        string target = "";

        // Without the separator, the whole path becomes the target and the prefix is written as an
        // empty attribute. For example, "A\x0003B" gives prefix "A" and target "B".
        if (separator > -1)
        {
            prefix = workbookPath.Substring(0, separator);
            target = workbookPath.Substring(separator + 1);
        }
        else
            target = workbookPath;

        writer.WriteStartElement(StringTable3.GetString("", 63275));
        writer.WriteAttributeString(StringTable3.GetString("", 59685), StringTable3.GetString("", 57395), null, StringTable3.GetString("", 62792));
        // relations.Add returns the id it assigns, and that id is written as an attribute of this
        // element.
        string relationId = relations.Add(StringTable3.GetString("", 62782), target.Replace(StringTable3.GetString("", 59627), StringTable3.GetString("", 59106)), StringTable3.GetString("", 57902));
        writer.WriteAttributeString(StringTable3.GetString("", 62477), relationId);
        writer.WriteAttributeString(StringTable3.GetString("", 60791), prefix);
        {
            writer.WriteStartElement(StringTable3.GetString("", 59157));
            // Each index below ajed.auvz is converted to ushort for GetNameRecord, so records are
            // written in stored order.
            for (int i = 0; i < supBook.ajed.auvz; ++i)
            {
                ColumnSerializer2.WriteColumn(writer, supBook.GetNameRecord((ushort)i));
            }
            writer.WriteEndElement();
        }
        writer.WriteEndElement();
    }
}
