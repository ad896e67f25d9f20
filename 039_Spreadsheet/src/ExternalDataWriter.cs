/*
 * Writes a c:spPr element that contains an a:ln element. Its w attribute is always the fixed
 * string "pct", and inside it sits a c:numFmt carrying the caller's format code.
 */
using Bytescout.Spreadsheet.Charts;
using System.Xml;

internal class ExternalDataWriter {
    private string widthType;

    public ExternalDataWriter(Chart chart) {
        this.widthType = "pct";
    }

    public void WriteExternalData(XmlWriter writer, string fmtCode) {
        writer.WriteStartElement("c:spPr");
        writer.WriteStartElement("a:ln");
        writer.WriteAttributeString("w", this.widthType);
        writer.WriteStartElement("c:numFmt");
        // The explicit xmlns declarations bind the a and c prefixes to the DrawingML and chart
        // namespaces used by the prefixed names here.
        writer.WriteAttributeString("xmlns", "a", null, "http://schemas.openxmlformats.org/drawingml/2006/main");
        writer.WriteAttributeString("xmlns", "c", null, "http://schemas.openxmlformats.org/drawingml/2006/chart");
        writer.WriteAttributeString("c", "formatCode", null, fmtCode);
        // The three end calls close numFmt, a:ln and spPr, innermost first.
        writer.WriteEndElement();
        writer.WriteEndElement();
        writer.WriteEndElement();
    }
}
