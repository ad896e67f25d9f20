/*
 * Starting point for a chart title's XML; writes nothing when Text is null or empty, otherwise
 * calls through TitleBodyWriter, TitleTextWriter, TitleReferenceWriter and TitleValueWriter.
 */
using System.Xml;

using System.Data.SqlTypes;

class TitleSectionWriter
{

public static void
WriteTitleSection(XmlWriter t, Bytescout.Spreadsheet.Charts.AbstractTitle y)
{
if(y.Text != null && y.Text != "")
            {
                t.WriteStartElement("c:autoTitleDeleted");
TitleBodyWriter.WriteTitleBody(t,y);
// The final WriteEndElement closes c:autoTitleDeleted, so every element opened inside it must
// already be closed.
t.WriteElementString("c:overlay","");
t.WriteStartElement("c:txPr");
t.WriteAttributeString("rot","-60000000");
t.WriteEndElement();
t.WriteEndElement();
}
}
}
