/*
 * Wraps the chart title's text in a title element, letting TitleTextWriter write the content
 * before closing it.
 */
using System.Xml;

using System.Data.SqlTypes;

class TitleBodyWriter
{

public static void
WriteTitleBody(XmlWriter t, Bytescout.Spreadsheet.Charts.AbstractTitle y)
{
t.WriteStartElement("title");
TitleTextWriter.WriteTitleText(t,y);
t.WriteEndElement();
}

}
