/*
 * Moves horizontal page breaks between a worksheet and XML: reading appends one break per brk
 * child element to the worksheet's HPageBreaks, and writing emits a rowBreaks element holding each
 * break.
 */
using Bytescout.Spreadsheet;
using Bytescout.Spreadsheet.Generic;
using System.Xml;

internal class PageBreakXml
{
	/// <summary>
	/// Descends until the reader leaves the element's depth; children other than brk are ignored.
	/// </summary>
	public static void ReadPageBreaks(XmlReader reader, Worksheet worksheet)
	{
		bool isEmptyElement = reader.IsEmptyElement;
		if (isEmptyElement)
		{
			return;
		}
		int depth = reader.Depth;
		while (reader.Read() && reader.Depth > depth)
		{
			if (reader.IsStartElement() && reader.LocalName == "brk")
			{
				worksheet.HPageBreaks.Append(PageBreakSerializer.ReadHorizontalPageBreak(reader));
			}
		}
	}

	/// <summary>
	/// Nothing is written for a null or empty list; count and manualBreakCount both get the full
	/// Count.
	/// </summary>
	public static void WritePageBreaks(XmlWriter writer, HPageBreaks pageBreaks)
	{
		if (pageBreaks == null || pageBreaks.Count <= 0)
		{
			return;
		}
		writer.WriteStartElement("rowBreaks");
		writer.WriteAttributeString("count", pageBreaks.Count.ToString());
		writer.WriteAttributeString("manualBreakCount", pageBreaks.Count.ToString());
		for (int i = 0; i < pageBreaks.Count; i++)
		{
			PageBreakSerializer.WritePageBreak(writer, pageBreaks[i]);
		}
		writer.WriteEndElement();
	}
}
