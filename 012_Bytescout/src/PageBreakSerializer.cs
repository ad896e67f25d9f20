/*
 * Converts single page-break elements to and from XML, for both horizontal and vertical breaks.
 * The two read methods share one attribute parser, which fills five locals by reference; each
 * method then passes those values to the matching break constructor. WritePageBreak writes either
 * kind through the common PageBreak base and leaves out some attributes when they hold their
 * default values.
 */
using System;
using System.Xml;
using System.Globalization;
using Bytescout.Spreadsheet.Structures;
using Bytescout.Spreadsheet.Constants;

internal class PageBreakSerializer
{
	public PageBreakSerializer()
	{
	
	}

	public static Bytescout.Spreadsheet.Structures.HPageBreak ReadHorizontalPageBreak(System.Xml.XmlReader reader)
	{
		uint position = 0;
		short kind = 0;
		uint end = 0;
		uint start = 0;
		bool isManual = false;

		// Each value keeps its zero or false default when its attribute is absent. An element with
		// only a position attribute therefore yields start 0, end 0, kind 0 and not manual.
		ReadPageBreakAttributes(reader, ref position, ref kind, ref end, ref start, ref isManual);

		return new Bytescout.Spreadsheet.Structures.HPageBreak(position, start, end, kind, isManual);
	}

	public static Bytescout.Spreadsheet.Structures.VPageBreak ReadVerticalPageBreak(System.Xml.XmlReader reader)
	{
		uint position = 0;
		short kind = 0;
		uint end = 0;
		uint start = 0;
		bool isManual = false;

		ReadPageBreakAttributes(reader, ref position, ref kind, ref end, ref start, ref isManual);

		return new Bytescout.Spreadsheet.Structures.VPageBreak(position, start, end, kind, isManual);
	}

	private static void ReadPageBreakAttributes(System.Xml.XmlReader reader, ref uint position, ref short kind, ref uint end, ref uint start, ref bool isManual)
	{
		while (reader.MoveToNextAttribute())
		{
			string name = reader.Name;
			if (name == null)
				continue;

			// Each attribute name is tested against a fixed chain of names, and an attribute that
			// matches none of them is skipped. NumberStyles.Integer allows surrounding whitespace
			// and a leading sign, but a negative value in an unsigned field, such as "-5", throws
			// OverflowException.
			if (name == StringDecoder.Decode(XorHelper.XorString("", 63525), 58314))
				position = UInt32.Parse(reader.Value, NumberStyles.Integer);
			else if (name == StringDecoder.Decode(XorHelper.XorString("", 60076), 60730))
				kind = Int16.Parse(reader.Value, NumberStyles.Integer);
			else if (name == StringDecoder.Decode(XorHelper.XorString("", 60282), 59244))
				end = UInt32.Parse(reader.Value, NumberStyles.Integer);
			else if (name == StringDecoder.Decode(XorHelper.XorString("", 57727), 63108))
				start = UInt32.Parse(reader.Value, NumberStyles.Integer);
			else if (name == StringDecoder.Decode(XorHelper.XorString("", 59997), 63266))
				isManual = XlsxStyleConverter.ParseBooleanValue(reader.Value);
		}
		// Moves back from the last attribute to the element, so the caller continues reading from
		// there.
		reader.MoveToElement();
	}

	public static void WritePageBreak(System.Xml.XmlWriter writer, Bytescout.Spreadsheet.Structures.PageBreak pageBreak)
	{
		writer.WriteStartElement(StringDecoder.Decode(XorHelper.XorString("", 63272), 58893));
		writer.WriteAttributeString(StringDecoder.Decode(XorHelper.XorString("", 63525), 58314), pageBreak.Position.ToString());

		// Start is written only when it is nonzero, which matches the reader's default of zero.
		if (pageBreak.Start != 0)
			writer.WriteAttributeString(StringDecoder.Decode(XorHelper.XorString("", 57727), 63108), pageBreak.Start.ToString());

		// The end values 255 and 65535 are written as fixed strings; every other value is written
		// as digits.
		if (pageBreak.End == 255)
			writer.WriteAttributeString(StringDecoder.Decode(XorHelper.XorString("", 60282), 59244), StringDecoder.Decode(XorHelper.XorString("", 63464), 63305));
		else if (pageBreak.End == 65535)
			writer.WriteAttributeString(StringDecoder.Decode(XorHelper.XorString("", 60282), 59244), StringDecoder.Decode(XorHelper.XorString("", 60184), 62718));
		else
			writer.WriteAttributeString(StringDecoder.Decode(XorHelper.XorString("", 60282), 59244), pageBreak.End.ToString());

		// Kind is written only when it equals 1. Any other kind, such as 2, is dropped and reads
		// back as 0.
		if (pageBreak.Kind == 1)
			writer.WriteAttributeString(StringDecoder.Decode(XorHelper.XorString("", 60076), 60730), pageBreak.Kind.ToString());

		// The attribute is written only when the break is manual, with bool.ToString producing
		// "True"; when it is left out, the reader defaults to false.
		if (pageBreak.IsManual)
			writer.WriteAttributeString(StringDecoder.Decode(XorHelper.XorString("", 59997), 63266), pageBreak.IsManual.ToString());

		writer.WriteEndElement();
	}

}
