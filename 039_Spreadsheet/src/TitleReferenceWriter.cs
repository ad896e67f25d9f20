/*
 * Writes one a:p paragraph: empty default run properties, the title run from TitleValueWriter,
 * then end-paragraph properties tagged with the title's Language.
 */
using System.Xml;

using System.Data.SqlTypes;

class TitleReferenceWriter
{

public static void
WriteTitleReference(XmlWriter t, Bytescout.Spreadsheet.Charts.AbstractTitle y)
{
t.WriteStartElement("a:p");
t.WriteStartElement("a:pPr");
t.WriteElementString("a:defRPr","");
// Closes a:pPr before the run, so the run sits directly under a:p.
t.WriteEndElement();
TitleValueWriter.WriteTitleValue(t,y);
t.WriteStartElement("a:endParaRPr");
t.WriteAttributeString("lang",y.Language);
t.WriteEndElement();
t.WriteEndElement();
}

}
