/*
 * Emits a c:manualLayout element holding x and y positions. Both private fields are set to zero in
 * the constructor and never changed, so the output is always x="0" y="0".
 */
using Bytescout.Spreadsheet.Charts;
using System.Xml;

internal class ChartPositionWriter {
    private int positionX;

    private int positionY;

    public ChartPositionWriter(Chart chart) {
        this.positionX = 0;
        this.positionY = 0;
    }

    public void WriteChartPosition(XmlWriter writer) {
        writer.WriteStartElement("c:manualLayout");
        writer.WriteAttributeString("x", this.positionX.ToString());
        writer.WriteAttributeString("y", this.positionY.ToString());
        writer.WriteEndElement();
    }
}
