/*
 * Converts one named range between a NamedRange object and a definedName XML element.
 * ReadNamedRange copies recognized attributes into fields and takes text from one child element.
 * WriteNamedRange emits the same element and skips empty values. NamedRangesSerializer calls each
 * method once per list entry.
 */
using System.Globalization;
using System.Text;
using System.Xml;
using Bytescout.Spreadsheet.Structures;

internal class NamedRangeSerializer
{
    /// <summary>
    /// Expects the reader on the element's start tag; for any other local name nothing is read and
    /// a freshly constructed NamedRange is returned.
    /// </summary>
    public static NamedRange ReadNamedRange(XmlReader xmlReader)
    {
        NamedRange namedRange = new NamedRange();

        if ("definedName" == xmlReader.LocalName)
        {
            while (xmlReader.MoveToNextAttribute())
            {
                string name = xmlReader.Name;

                // Attributes are matched on the qualified name and unmatched ones are skipped; the
                // numeric field uses uint.Parse, which throws on non-numeric, negative or
                // over-large text.
                if (name == StringTable3.GetString("", 63301))
                    namedRange.atgu = xmlReader.Value;
                else if (name == StringTable3.GetString("", 60722))
                    namedRange.atgv = xmlReader.Value;
                else if (name == "name")
                    namedRange.Name = xmlReader.Value;
                else if (name == StringTable3.GetString("", 60736))
                    namedRange.atgw = xmlReader.Value;
                else if (name == StringTable3.GetString("", 61969))
                    namedRange.atgx = uint.Parse(xmlReader.Value, NumberStyles.Integer, CultureInfo.InvariantCulture);
                else if (name == StringTable3.GetString("", 60739))
                {
                    // The value is split on spaces into range references, e.g. "A1:B2 D4" gives
                    // two CellsRange entries.
                    string[] parts = xmlReader.Value.Split(new char[] { ' ' });
                    CellsRangeList ranges = new CellsRangeList();

                    for (int i = 0; i < parts.Length; i++)
                    {
                        ranges.Add(new CellsRange(parts[i]));
                    }

                    namedRange.atgy = ranges;
                }
            }

            // Moves the reader from the last attribute back to the element, so IsEmptyElement and
            // Depth describe the element itself.
            xmlReader.MoveToElement();

            if (xmlReader.IsEmptyElement == false)
            {
                int startDepth = xmlReader.Depth;

                // Ends on the first node back at the element's own depth, normally its end tag; if
                // the child occurs twice, the last text wins.
                while (xmlReader.Read() && xmlReader.Depth > startDepth)
                {
                    if (xmlReader.IsStartElement() && xmlReader.LocalName == StringTable3.GetString("", 63154))
                    {
                        namedRange.atgz = xmlReader.ReadString();
                    }
                }
            }
        }

        return namedRange;
    }

    public static void WriteNamedRange(XmlWriter xmlWriter, NamedRange namedRange)
    {
        xmlWriter.WriteStartElement("definedName");

        if (namedRange.atgy != null && namedRange.atgy.Count > 0)
        {
            StringBuilder builder = new StringBuilder();

            // The separator goes only between items, so three ranges get two separators and none
            // trailing.
            for (int i = 0; i < namedRange.atgy.Count; i++)
            {
                builder.Append(namedRange.atgy[i].aidx());

                if (i + 1 < namedRange.atgy.Count)
                    builder.Append(StringTable3.GetString("", 58884));
            }

            xmlWriter.WriteAttributeString(StringTable3.GetString("", 61859), builder.ToString());
        }

        // Null or empty strings and a zero number write no attribute, so reading the output back
        // leaves those fields as constructed.
        if (namedRange.atgu != null && namedRange.atgu != string.Empty)
            xmlWriter.WriteAttributeString(StringTable3.GetString("", 58361), namedRange.atgu);

        if (namedRange.atgv != null && namedRange.atgv != string.Empty)
            xmlWriter.WriteAttributeString(StringTable3.GetString("", 58326), namedRange.atgv);

        if (namedRange.Name != null && namedRange.Name != string.Empty)
            xmlWriter.WriteAttributeString("name", namedRange.Name);

        if (namedRange.atgw != null && namedRange.atgw != string.Empty)
            xmlWriter.WriteAttributeString(StringTable3.GetString("", 58965), namedRange.atgw);

        if (namedRange.atgx != 0)
            xmlWriter.WriteAttributeString(StringTable3.GetString("", 57882), namedRange.atgx.ToString());

        if (namedRange.atgz != null && namedRange.atgz != string.Empty)
        {
            xmlWriter.WriteStartElement(StringTable3.GetString("", 59886));
            xmlWriter.WriteString(namedRange.atgz);
            xmlWriter.WriteEndElement();
        }

        xmlWriter.WriteEndElement();
    }
}
