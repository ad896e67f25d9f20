/*
 * Builds one c:catAx element by handing it to three sub-writers made from the same chart. They
 * write series content first, then layout, then number-format data, all nested inside that
 * element.
 */
using Bytescout.Spreadsheet.BaseClasses;
using Bytescout.Spreadsheet.Charts;
using Bytescout.Spreadsheet.Structures;
using System.Xml;

internal class ChartWriter {
    private SeriesWriter seriesWriter;
    private LayoutWriter layoutWriter;
    private ExternalDataWriter externalDataWriter;

    public ChartWriter(Chart chart, int axisId) {
        seriesWriter = new SeriesWriter(chart, axisId);
        layoutWriter = new LayoutWriter(chart);
        externalDataWriter = new ExternalDataWriter(chart);
    }

    public void WriteChart(XmlWriter writer, string sNumberFormat) {
        writer.WriteStartElement("c:catAx");
        // The attribute has to be written before any child element starts, because XmlWriter
        // accepts attributes only while the start tag is still open.
        writer.WriteAttributeString("val", "");

        seriesWriter.WriteSeries(writer);
        layoutWriter.WriteLayout(writer);
        externalDataWriter.WriteExternalData(writer, sNumberFormat);

        writer.WriteEndElement();
    }
}
