/*
 * Writes a c:axId element. Its val is the axis id given to the constructor, and its name is the
 * chart's Name read once at construction, so later changes to the chart's name do not appear.
 */
using Bytescout.Spreadsheet.BaseClasses;
using Bytescout.Spreadsheet.Charts;
using Bytescout.Spreadsheet.Structures;
using System.Xml;

internal class SeriesHeaderWriter {
    private int axisId;
    private string chartName;

    public SeriesHeaderWriter(Chart chart, int axisId) {
        this.axisId = axisId;
        this.chartName = chart.Name;
    }

    public void WriteSeriesHeader(XmlWriter writer) {
        writer.WriteStartElement("c:axId");
        writer.WriteAttributeString("val", this.axisId.ToString());
        writer.WriteAttributeString("name", this.chartName);
        writer.WriteEndElement();
    }
}
