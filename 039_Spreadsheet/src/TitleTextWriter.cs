/*
 * Opens c:tx, adds empty c:rich and a:lstStyle elements, writes the paragraph through
 * TitleReferenceWriter, then closes c:tx.
 */
using System.Xml;

using System.Data.SqlTypes;

class TitleTextWriter
{

public static void
WriteTitleText(XmlWriter t, Bytescout.Spreadsheet.Charts.AbstractTitle y)
{
t.WriteStartElement("c:tx");
t.WriteElementString("c:rich","");
t.WriteElementString("a:lstStyle","");
TitleReferenceWriter.WriteTitleReference(t,y);
t.WriteEndElement();
}

}
