/*
 * Produces a c:crossAx element containing the c:axId header and then an empty c:crosses element.
 * Both sub-writers are built once in the constructor and reused on every call.
 */
using Bytescout.Spreadsheet.BaseClasses;
using Bytescout.Spreadsheet.Charts;
using Bytescout.Spreadsheet.Structures;
using System.Xml;

internal class SeriesWriter {
    private SeriesHeaderWriter seriesHeaderWriter;
    private EmptyElementWriter emptyElementWriter;

    public SeriesWriter(Chart chart, int axisId) {
        seriesHeaderWriter = new SeriesHeaderWriter(chart, axisId);
        emptyElementWriter = new EmptyElementWriter();
    }

    public void WriteSeries(XmlWriter writer) {
        writer.WriteStartElement("c:crossAx");

        seriesHeaderWriter.WriteSeriesHeader(writer);
        emptyElementWriter.WriteEmptyElement(writer);

        writer.WriteEndElement();
    }
}
