/*
 * Wraps the offset and position writers in one c:layout element. The offset layout is written
 * first and the position layout second, so the element ends up with two c:manualLayout children.
 */
using Bytescout.Spreadsheet.BaseClasses;
using Bytescout.Spreadsheet.Charts;
using System.Xml;

internal class LayoutWriter {
    private ChartPositionWriter chartPositionWriter;
    private ChartOffsetWriter chartOffsetWriter;

    public LayoutWriter(Chart chart) {
        chartPositionWriter = new ChartPositionWriter(chart);
        chartOffsetWriter = new ChartOffsetWriter(chart);
    }

    public void WriteLayout(XmlWriter writer) {
        writer.WriteStartElement("c:layout");

        chartOffsetWriter.WriteChartOffset(writer);
        chartPositionWriter.WriteChartPosition(writer);

        writer.WriteEndElement();
    }
}
