/*
 * Writes one chart element by handing the same XmlWriter to three helpers, all built in the
 * constructor from the same Chart, with the index going only to ChartElements.
 */
using System.Xml;
using Bytescout.Spreadsheet.Charts;

internal class ChartXmlWriter2 {
	// Fields
	private ChartElements chartElements;
	private ChartXmlWriter3 chartWriter;
	private ChartDrawingWriter drawingWriter;

	// Methods
	public ChartXmlWriter2(Chart chart, int index) {
		this.chartElements = new ChartElements(chart, index);
		this.chartWriter = new ChartXmlWriter3(chart);
		this.drawingWriter = new ChartDrawingWriter(chart);
	}

	public void WriteChart(XmlWriter writer, string relationshipId) {
		writer.WriteStartElement("chart");
		// XmlWriter needs attributes before any child content, so this comes before the helpers
		// write their elements.
		writer.WriteAttributeString("dispBlanksAs", "");
		this.chartElements.Write(writer);
		this.chartWriter.WriteXml(writer);
		this.drawingWriter.WriteGraphicFrame(writer, relationshipId);
		writer.WriteEndElement();
	}
}
