/*
 * Holds a cell style's alignment settings (horizontal and vertical alignment, indent, reading
 * order, rotation, shrink-to-fit and wrap) as a value-like object that can be copied, compared
 * field by field, and moved to and from XML. The non-XML constructors either take every field
 * directly or pull the fields from a cell, column, row or extended format, and all of them chain
 * into the seven-argument constructor. The XmlReader constructor and WriteXml use the same seven
 * attribute names, so a written element reads back into the same properties through the lookup
 * table, and the two lists must stay in step.
 */
using System;
using System.Xml;
using Bytescout.Spreadsheet.Constants;
using System.Collections.Generic;

internal class AlignmentFormat : ICloneable
{
	private AlignmentHorizontal horizontalAlignment;
	private byte indent;
	private ReadingOrder readingOrder;
	private byte rotation;
	private bool shrinkToFit;
	private bool wrapText;
	
	/// <summary>
	/// Defaults are General horizontal, Bottom vertical, no indent, context reading order, no
	/// rotation, and both flags off.
	/// </summary>
	public AlignmentFormat()
			:this(AlignmentHorizontal.General, AlignmentVertical.Bottom, 0, ReadingOrder.Context, 0, false, false)
		{
		
	}
	public AlignmentFormat(Bytescout.Spreadsheet.Cell cell)
		:this(cell.AlignmentHorizontal, cell.AlignmentVertical, cell.Indent, cell.TextDirection, cell.Rotation, cell.ShrinkToFit, cell.Wrap)
	{
	
	}
	public AlignmentFormat(Bytescout.Spreadsheet.Column column)
		:this(column.AlignmentHorizontal, column.AlignmentVertical, column.Indent, column.TextDirection, column.Rotation, column.ShrinkToFit, column.Wrap)
	{
	
	}
	public AlignmentFormat(Bytescout.Spreadsheet.Row row)
		:this(row.AlignmentHorizontal, row.AlignmentVertical, row.Indent, row.TextDirection, row.Rotation, row.ShrinkToFit, row.Wrap)
	{
	
	}
	public AlignmentFormat(Bytescout.Spreadsheet.ExtendedFormat format)
		:this(format.HorizontalAlignment, format.VerticalAlignment, format.TextRotation, format.ReadingOrder, format.IndentLevel, format.ShrinkToFit, format.WrapText)
	{
	
	}

	/// <summary>
	/// The field initializer runs before any constructor body, so every instance starts with Bottom
	/// rather than default(AlignmentVertical).
	/// </summary>
	private AlignmentVertical verticalAlignment = AlignmentVertical.Bottom;
	
	/// <summary>
	/// Every other non-XML constructor chains to this one. It only copies its arguments and does no
	/// range checks, so any byte value is accepted for indent and rotation.
	/// </summary>
	public AlignmentFormat(AlignmentHorizontal horizontalAlignment, AlignmentVertical verticalAlignment, byte indent, ReadingOrder readingOrder, byte rotation, bool shrinkToFit, bool wrapText)
	{
		this.horizontalAlignment = horizontalAlignment; this.verticalAlignment = verticalAlignment;
		this.indent = indent; this.readingOrder = readingOrder;
		this.rotation = rotation; this.shrinkToFit = shrinkToFit;
		this.wrapText = wrapText;
	}

	/// <summary>
	/// Reads the attributes of the element the reader is positioned on. Any field whose attribute
	/// is absent keeps its starting value: Bottom for vertical alignment and default(T) for the
	/// rest.
	/// </summary>
	public AlignmentFormat(System.Xml.XmlReader reader)
	{
		// A parsed element with no vertical attribute therefore matches the vertical setting of
		// the default constructor.
		verticalAlignment = AlignmentVertical.Bottom;

		while (reader.MoveToNextAttribute())
		{
			string name = reader.Name;
			if (name == null)
				continue;

			// The name-to-index table is built once, on first use, and cached in a shared static
			// slot, so later instances skip the seven decode calls. Its keys are the same
			// attribute names that WriteXml emits, in the same order from 0 to 6.
			if (LookupTables.LookupTable15 == null)
			{
				System.Collections.Generic.Dictionary<string, int> table = new System.Collections.Generic.Dictionary<string, int>(7);
				table.Add(StringDecoder.Decode(XorHelper.XorString("", 62271), 61779), 0);
				table.Add(StringDecoder.Decode(XorHelper.XorString("", 59991), 62861), 1);
				table.Add(StringDecoder.Decode(XorHelper.XorString("", 63079), 61232), 2);
				table.Add(StringDecoder.Decode(XorHelper.XorString("", 58897), 58701), 3);
				table.Add(StringDecoder.Decode(XorHelper.XorString("", 58595), 57350), 4);
				table.Add(StringDecoder.Decode(XorHelper.XorString("", 57633), 63012), 5);
				table.Add(StringDecoder.Decode(XorHelper.XorString("", 63035), 59737), 6);
				LookupTables.LookupTable15 = table;
			}

			int index;
			// Any attribute whose name is not a key in the table is ignored rather than rejected.
			if (!LookupTables.LookupTable15.TryGetValue(name, out index))
				continue;

			switch (index)
			{
				case 0:
					HorizontalAlignment = XlsxStyleConverter.ParseHorizontalAlignment(reader.Value);
					break;
				case 1:
					// Byte.Parse uses the current culture. It throws FormatException for
					// non-numeric text and OverflowException for values outside 0 to 255, such as
					// "300".
					Indent = Byte.Parse(reader.Value);
					break;
				case 2:
					ReadingOrder = XlsxStyleConverter.ParseReadingOrder(reader.Value);
					break;
				case 3:
					// The flag is true only when the value exactly matches one constant string
					// under case-sensitive equality. Any other value, including an empty one,
					// yields false.
					ShrinkToFit = reader.Value == StringDecoder.Decode(XorHelper.XorString("", 60330), 62568);
					break;
				case 4:
					Rotation = Byte.Parse(reader.Value);
					break;
				case 5:
					VerticalAlignment = XlsxStyleConverter.ParseVerticalAlignment(reader.Value);
					break;
				case 6:
					WrapText = reader.Value == StringDecoder.Decode(XorHelper.XorString("", 60330), 62568);
					break;
			}
		}

		// Moves the reader back from its last attribute to the owning element, so the caller can
		// go on to read the element's content or its siblings.
		reader.MoveToElement();
	}

	public override Int32 GetHashCode()
	{
		return (byte)horizontalAlignment + (byte)verticalAlignment << 8 + indent << 16 + (byte)readingOrder << 24 ^ rotation + shrinkToFit.GetHashCode() << 8 + wrapText.GetHashCode() << 9;
	}

	/// <summary>
	/// Two nulls, or the same reference, compare equal through ReferenceEquals, and a single null
	/// gives false. The casts to object stop the null checks from recursing into this operator.
	/// Otherwise all seven fields must match.
	/// </summary>
	public static bool operator==(AlignmentFormat left, AlignmentFormat right)
	{
		if (object.ReferenceEquals(left, right))
			return true;

		if ((object)left == null || (object)right == null)
			return false;

		return left.horizontalAlignment == right.horizontalAlignment
			&& left.verticalAlignment == right.verticalAlignment
			&& left.indent == right.indent
			&& left.readingOrder == right.readingOrder
			&& left.rotation == right.rotation
			&& left.shrinkToFit == right.shrinkToFit
			&& left.wrapText == right.wrapText;
	}

	public static bool operator!=(AlignmentFormat left, AlignmentFormat right)
	{
		
			// Defined in terms of ==, so both operators share the same null handling.
			return left == right ? false : true;
		
	}

	/// <summary>
	/// Delegates to the == operator after a type check, so Equals and == always agree, and an
	/// instance of a subclass is compared by the same seven fields.
	/// </summary>
	public override bool Equals(object obj)
	{
		if (obj == null)
			return false;

		AlignmentFormat other = obj as AlignmentFormat;
		if ((object)other == null)
			return false;

		return this == other;
	}

	/// <summary>
	/// All the fields are value types, so the copy shares no state with this instance and can be
	/// changed freely.
	/// </summary>
	public object Clone()
	{
		
			return new AlignmentFormat(horizontalAlignment, verticalAlignment, indent, readingOrder, rotation, shrinkToFit, wrapText);
		
	}
	public Bytescout.Spreadsheet.Constants.AlignmentHorizontal HorizontalAlignment
	{
		get { return  horizontalAlignment; }
		set { horizontalAlignment = value; }
	}
	public Bytescout.Spreadsheet.Constants.AlignmentVertical VerticalAlignment
	{
		get { return  verticalAlignment; }
		set { verticalAlignment = value; }
	}
	public byte Indent
	{
		get { return  indent; }
		set { indent = value; }
	}
	public Bytescout.Spreadsheet.Constants.ReadingOrder ReadingOrder
	{
		get { return  readingOrder; }
		set { readingOrder = value; }
	}
	public byte Rotation
	{
		get { return  rotation; }
		set { rotation = value; }
	}
	public bool ShrinkToFit
	{
		get { return  shrinkToFit; }
		set { shrinkToFit = value; }
	}
	public bool WrapText
	{
		get { return  wrapText; }
		set { wrapText = value; }
	}
	/// <summary>
	/// Writes one element that always carries six attributes and carries rotation only when it is
	/// nonzero. The reader leaves rotation at zero when that attribute is missing, so leaving it
	/// out still round-trips.
	/// </summary>
	public void WriteXml(System.Xml.XmlWriter writer)
	{
		writer.WriteStartElement(StringDecoder.Decode(XorHelper.XorString("", 58639), 57507));
		writer.WriteAttributeString(StringDecoder.Decode(XorHelper.XorString("", 62271), 61779), XlsxStyleConverter.HorizontalAlignmentToString(HorizontalAlignment));
		writer.WriteAttributeString(StringDecoder.Decode(XorHelper.XorString("", 59991), 62861), Indent.ToString());
		writer.WriteAttributeString(StringDecoder.Decode(XorHelper.XorString("", 63079), 61232), XlsxStyleConverter.ReadingOrderToString(ReadingOrder));
		writer.WriteAttributeString(StringDecoder.Decode(XorHelper.XorString("", 58897), 58701), XlsxStyleConverter.BooleanToXml(ShrinkToFit));

		if (Rotation != 0)
			writer.WriteAttributeString(StringDecoder.Decode(XorHelper.XorString("", 58595), 57350), Rotation.ToString());

		writer.WriteAttributeString(StringDecoder.Decode(XorHelper.XorString("", 57633), 63012), XlsxStyleConverter.VerticalAlignmentToString(VerticalAlignment));
		writer.WriteAttributeString(StringDecoder.Decode(XorHelper.XorString("", 63035), 59737), XlsxStyleConverter.BooleanToXml(WrapText));
		writer.WriteEndElement();
	}

}
