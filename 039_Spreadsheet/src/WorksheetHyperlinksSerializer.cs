/*
 * Reads and writes the element that holds a worksheet's hyperlinks, passing each child to
 * HyperlinkSerializer together with the same relationship collection.
 */
using ClassLibrary;
using System;
using System.Linq;
using System.Xml;
using System.Drawing.Imaging;
using Bytescout.Spreadsheet;
using Bytescout.Spreadsheet.Styling;
using Bytescout.Spreadsheet.Drawing.Charts;

internal class WorksheetHyperlinksSerializer
{
    public static void ReadHyperlinks(RelationshipCollection _relationships, XmlReader _reader, Worksheet _sheet)
    {
        if (!_reader.IsEmptyElement)
        {
            int _initialdepth = _reader.Depth;

            // Runs until the collection's end tag. ReadHyperlink only moves through attributes and
            // back to the element, so the loop continues from each child.
            while (_reader.Read() && _reader.Depth > _initialdepth)
            {
                if (_reader.IsStartElement() && _reader.LocalName == ObfuscatedStrings.vocalicHyperlink)
                {
                    HyperlinkSerializer.ReadHyperlink(_relationships, _reader, _sheet);
                }
            }
        }
    }

    public static void WriteHyperlinks(RelationshipCollection _relationships, XmlWriter _writer, Worksheet _sheet)
    {
        // A null or empty collection writes no wrapper element at all.
        if (_sheet.Hyperlinks == null || _sheet.Hyperlinks.Count <= 0)
            return;

        _writer.WriteStartElement(ObfuscatedStrings.psychTrueer);
        for (int i = 0; i < _sheet.Hyperlinks.Count; i++)
        {
            HyperlinkSerializer.WriteHyperlink(_relationships, _writer, _sheet.Hyperlinks[i]);
        }
        _writer.WriteEndElement();
    }
}
