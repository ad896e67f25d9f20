/*
 * Writes the graphic-frame markup that places a chart in a drawing, as three nested elements. The
 * middle element carries an attribute whose value is the namespace string set in the constructor.
 * The innermost element declares prefixes and carries the relationship id that links to the chart
 * part. The Chart argument is never read.
 */
using System.Xml;
using Bytescout.Spreadsheet.Charts;

internal class ChartDrawingWriter
{
	private string chartNamespace;

	public ChartDrawingWriter(Chart chart)
	{
		chartNamespace = StringDecoder.Decode(XorHelper.XorString("", 58458), 62400);
	}

	public void WriteGraphicFrame(XmlWriter writer, string relationshipId)
	{
		writer.WriteStartElement(StringDecoder.Decode(XorHelper.XorString("", 60959), 60337));
		writer.WriteStartElement(StringDecoder.Decode(XorHelper.XorString("", 59892), 59715));
		writer.WriteAttributeString(StringDecoder.Decode(XorHelper.XorString("", 57694), 62272), chartNamespace);
		writer.WriteStartElement(StringDecoder.Decode(XorHelper.XorString("", 62719), 63705));
		writer.WriteAttributeString(StringDecoder.Decode(XorHelper.XorString("", 62507), 62425), StringDecoder.Decode(XorHelper.XorString("", 57911), 63526), (string)null, StringDecoder.Decode(XorHelper.XorString("", 58458), 62400));
		writer.WriteAttributeString(StringDecoder.Decode(XorHelper.XorString("", 62507), 62425), StringDecoder.Decode(XorHelper.XorString("", 58553), 62553), (string)null, StringDecoder.Decode(XorHelper.XorString("", 63312), 62865));
		// The prefix used here is the local name declared on the line above, so this attribute
		// binds to the namespace given there.
		writer.WriteAttributeString(StringDecoder.Decode(XorHelper.XorString("", 58553), 62553), StringDecoder.Decode(XorHelper.XorString("", 63525), 58314), (string)null, relationshipId);
		// The three end calls close the elements innermost first, and their count must match the
		// three start calls.
		writer.WriteEndElement();
		writer.WriteEndElement();
		writer.WriteEndElement();
	}
}
