/*
 * Writes a chart as a c:shape element. The offset and position writers are built once from the
 * chart in the constructor, and the offset is written before the position inside the element.
 */
using System.Xml;
using Bytescout.Spreadsheet.Charts;

internal class ChartXmlWriter3
{
    private ChartPositionWriter layout;

    private ChartOffset offset;

    /// <summary>Constructor with parameters.</summary>
    /// <param name="chart">The chart.</param>
    public ChartXmlWriter3(Chart chart)
    {
        layout = new ChartPositionWriter(chart);
        offset = new ChartOffset(chart);
    }

    public void WriteXml(XmlWriter xmlWriter)
    {
        xmlWriter.WriteStartElement("c:shape");
        offset.Write(xmlWriter);
        layout.WriteChartPosition(xmlWriter);
        xmlWriter.WriteEndElement();
    }
}
