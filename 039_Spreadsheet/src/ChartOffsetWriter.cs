/*
 * Writes a c:manualLayout element with x and y attributes. The constructor sets both offsets to
 * zero and ignores the chart it is given.
 */
using Bytescout.Spreadsheet.Charts;
using System.Xml;

internal class ChartOffsetWriter {
    private int offsetX;

    private int offsetY;

    public ChartOffsetWriter(Chart chart) {
        this.offsetX = 0;
        this.offsetY = 0;
    }

    public void WriteChartOffset(XmlWriter writer) {
        writer.WriteStartElement("c:manualLayout");
        writer.WriteAttributeString("x", this.offsetX.ToString());
        writer.WriteAttributeString("y", this.offsetY.ToString());
        writer.WriteEndElement();
    }
}
