/*
 * Reads and writes a worksheet's validation list as one XML element. Attributes carry the list's
 * IsActive, Offset and Length, and each child holds one entry. Entries are parsed by
 * ChildElementSerializer.ajiv, which receives the whole worksheet, and are written by ajiw once
 * per entry.
 */
using System.Globalization;
using System.Xml;
using Bytescout.Spreadsheet;

internal class SheetPropertiesSerializer
{
    public static void ReadFromXml(XmlReader xmlReader, Worksheet sheet)
    {
        // An empty element is ignored, so sheet.validations keeps its old value; otherwise it is
        // replaced before any attribute is read.
        if (xmlReader.IsEmptyElement == false)
        {
            int startDepth = xmlReader.Depth;

            sheet.validations = new ValidationList();

            while (xmlReader.MoveToNextAttribute())
            {
                string name = xmlReader.Name;

                // Offset and Length go through uint.Parse, which throws on negative, non-numeric
                // or over-large text.
                if (name == StringTable3.GetString("", 61591))
                    sheet.validations.IsActive = StyleConverter.ParseFlag(xmlReader.Value);
                else if (name == StringTable3.GetString("", 61839))
                    sheet.validations.Offset = uint.Parse(xmlReader.Value, NumberStyles.Integer);
                else if (name == StringTable3.GetString("", 63708))
                    sheet.validations.Length = uint.Parse(xmlReader.Value, NumberStyles.Integer);
            }

            // Depth was captured on the element before the attribute loop moved the reader, so the
            // loop ends when the reader returns to that level.
            while (xmlReader.Read() && xmlReader.Depth > startDepth)
            {
                if (xmlReader.IsStartElement())
                {
                    if (xmlReader.LocalName == StringTable3.GetString("", 62385))
                    {
                        ChildElementSerializer.ajiv(xmlReader, sheet);
                    }
                }
            }
        }
    }

    public static void WriteToXml(WorkbookExporter exporter, XmlWriter xmlWriter, ValidationList validations)
    {
        // A null or empty list writes nothing. Otherwise the element always carries the entry
        // count, plus IsActive only when true and Offset and Length only when non-zero.
        if (validations != null && validations.Count != 0)
        {
            xmlWriter.WriteStartElement(StringTable3.GetString("", 62951));

            xmlWriter.WriteAttributeString(StringTable3.GetString("", 57379), validations.Count.ToString(CultureInfo.InvariantCulture));

            if (validations.IsActive)
                xmlWriter.WriteAttributeString(StringTable3.GetString("", 58406), StringTable3.GetString("", 58558));

            if (validations.Offset != 0)
                xmlWriter.WriteAttributeString(StringTable3.GetString("", 60042), validations.Offset.ToString(CultureInfo.InvariantCulture));

            if (validations.Length != 0)
                xmlWriter.WriteAttributeString(StringTable3.GetString("", 60110), validations.Length.ToString(CultureInfo.InvariantCulture));

            for (int i = 0; i < validations.Count; i++)
            {
                ChildElementSerializer.ajiw(exporter, xmlWriter, validations[i]);
            }

            xmlWriter.WriteEndElement();
        }
    }
}
