/*
 * Writes one a:r text run: run properties carrying the title's Language, followed by the title
 * Text in a:t.
 */
using System.Xml;

using System.Data.SqlTypes;

class TitleValueWriter
{

public static void
WriteTitleValue(XmlWriter t, Bytescout.Spreadsheet.Charts.AbstractTitle y)
{
t.WriteStartElement("a:r");
t.WriteStartElement("a:rPr");
t.WriteAttributeString("lang",y.Language);
t.WriteEndElement();
// XmlWriter escapes markup characters in Text.
t.WriteElementString(
"a:t",
y.Text);
t.WriteEndElement();
}

}
