/*
 * Reads and writes the named range list as a container element whose matching children are handed
 * one at a time to NamedRangeSerializer.
 */
using System.Xml;

internal class NamedRangesSerializer
{
    public static ElementList ReadNamedRanges(XmlReader xmlReader)
    {
        ElementList namedRanges = new ElementList();

        if (xmlReader.IsEmptyElement == false)
        {
            int startDepth = xmlReader.Depth;

            // Scans every descendant, not only direct children; each matching start element adds
            // one entry, in document order.
            while (xmlReader.Read() && xmlReader.Depth > startDepth)
            {
                if (xmlReader.IsStartElement() && xmlReader.LocalName == StringTable3.GetString("", 63225))
                {
                    namedRanges.Add(NamedRangeSerializer.ReadNamedRange(xmlReader));
                }
            }
        }

        return namedRanges;
    }

    public static void WriteNamedRanges(XmlWriter xmlWriter, ElementList namedRanges)
    {
        // A null or empty list writes nothing, not even an empty container.
        if (namedRanges != null && namedRanges.Count != 0)
        {
            xmlWriter.WriteStartElement(StringTable3.GetString("", 61304));

            for (int i = 0; i < namedRanges.Count; i++)
            {
                NamedRangeSerializer.WriteNamedRange(xmlWriter, namedRanges[i]);
            }

            xmlWriter.WriteEndElement();
        }
    }
}
