/*
 * Reads and writes one named item of an external link. ReadField collects three optional flags, a
 * required name and an optional nested group of values. It encodes the group with
 * CellBlock.EncodeCells and stores those bytes, with the flags, in a new DefinedNameRecord on the
 * SupBookRecord. WriteField does the reverse: it wraps the record's TrailingData in a CellBlock
 * and hands it to FormulaGroup.WriteFormulaGroup. SheetSerializer calls both for each item of a
 * link.
 */
using System.Drawing.Imaging;
using System.Xml;

using Bytescout.Spreadsheet;
using Bytescout.Spreadsheet.Constants;

internal class FieldSerializer
{
    public static void ReadField(XmlReader reader, SupBookRecord supBook)
    {
        bool firstFlag = false;
        bool secondFlag = false;
        bool thirdFlag = false;
        FormulaGroup values = null;

        string firstValue = reader.GetAttribute(StringTable3.GetString("", 58963));
        // Each flag stays false unless its attribute is present and non-empty.
        if (firstValue != null && firstValue.Length > 0) firstFlag = StyleConverter.ParseFlag(firstValue);

        string secondValue = reader.GetAttribute(StringTable3.GetString("", 61628));
        if (secondValue != null && secondValue.Length > 0) secondFlag = StyleConverter.ParseFlag(secondValue);

        string thirdValue = reader.GetAttribute(StringTable3.GetString("", 59080));
        if (thirdValue != null && thirdValue.Length > 0) thirdFlag = StyleConverter.ParseFlag(thirdValue);

        string name;
        string nameValue = reader.GetAttribute(StringTable3.GetString("", 61291));
        if (nameValue != null && nameValue.Length > 0) name = nameValue;
        else throw new OpenXMLParserException(string.Format(ResourceStrings.ahit, StringTable3.GetString("", 61291)));

        // Child elements are scanned only when the element is not self-closing. The loop stops
        // when Read reaches this element's depth again, which is its end tag. If the matching
        // child appears more than once, the last one wins; if it never appears, values stays null
        // and EncodeCells receives null.
        if (!reader.IsEmptyElement)
        {
            int depth = reader.Depth;
            while (reader.Read() && reader.Depth > depth)
            {
                if (reader.IsStartElement() && reader.LocalName == StringTable3.GetString("", 61186))
                {
                    values = new FormulaGroup(reader);
                }
            }
        }
        // Encoding comes after the scan, so the name is stored with whatever group was found,
        // including none.
        byte[] data = CellBlock.EncodeCells(values);

        DefinedNameRecord nameRecord = new DefinedNameRecord(name, firstFlag, secondFlag, thirdFlag, data);
        supBook.ajed.Add(nameRecord);
    }
    public static void WriteField(XmlWriter writer, DefinedNameRecord nameRecord)
    {
        writer.WriteStartElement(StringTable3.GetString("", 57866));
        writer.WriteAttributeString(StringTable3.GetString("", 61021), nameRecord.Name);

        if (nameRecord.IsProcedure) writer.WriteAttributeString(StringTable3.GetString("", 59445), StringTable3.GetString("", 61160));
        if (nameRecord.IsFunction) writer.WriteAttributeString(StringTable3.GetString("", 63247), StringTable3.GetString("", 61160));
        if (nameRecord.IsCommand)
        {
            writer.WriteAttributeString(StringTable3.GetString("", 61596), StringTable3.GetString("", 61160));
        }

        // The CellBlock is built from the stored bytes starting at offset 0, and this call is
        // unconditional, so every written field contains a group element.
        FormulaGroup.WriteFormulaGroup(writer, new CellBlock(nameRecord.TrailingData, 0));

        writer.WriteEndElement();
    }
}
