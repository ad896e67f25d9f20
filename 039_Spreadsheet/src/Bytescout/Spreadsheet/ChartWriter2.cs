/*
 * Writes one XML attribute, with name and value from StringTable3 lookups, onto the element the
 * caller currently has open.
 */
using Bytescout.Spreadsheet.Charts;
using System.Xml;

namespace Bytescout.Spreadsheet
{
    internal class ChartWriter2
    {

        public ChartWriter2(Chart chart)
        {
        }

        public void WriteXml(XmlWriter xml_writer)
        {
            // An element start must already be open here, or XmlWriter rejects the attribute.
            xml_writer.WriteAttributeString(StringTable3.GetString("1#[x89;]z", 61828), StringTable3.GetString("1z7z<14z4z84z", 62698));
        }
    }

}
