/*
 * Holds one cell fill as a pattern style plus a background and a foreground color, copied from a
 * cell, row, column or extended format, or read from a style XML element. The XML constructor
 * first applies the parameterless defaults and then lets ReadXml overwrite them from the reader's
 * current element. WriteXml emits a patternFill element wrapping a second element that carries the
 * patternType attribute and, only for fills that carry colors, fgColor and bgColor children.
 * Equality and hashing use all three values, so fills built from different sources match when
 * pattern and colors match.
 */
using System.Drawing;
using System.Xml;
using Bytescout.Spreadsheet;
using Constants = Bytescout.Spreadsheet.Constants;

internal class CellFill
{
	/// <summary>
	/// Pattern set by the parameterless constructor, and so kept by XML reading when no patternType
	/// attribute is present; WriteXml writes no colors for it.
	/// </summary>
	private const Constants.PatternStyle DefaultPatternStyle = (Constants.PatternStyle)(-4142);

	/// <summary>
	/// Together with the window and window-text colors this forms the one other fill that WriteXml
	/// writes without color children.
	/// </summary>
	private const Constants.PatternStyle EmptyPatternStyle = (Constants.PatternStyle)17;

	private Constants.PatternStyle pattern;

	private Color backColor;

	private Color foreColor;

	/// <summary>
	/// Default fill: DefaultPatternStyle with the system window color as background and the
	/// window-text color as foreground.
	/// </summary>
	public CellFill() : this(DefaultPatternStyle, SystemColors.Window, SystemColors.WindowText)
	{
	}

	public CellFill(Cell cell) : this(cell.FillPattern, cell.FillPatternBackColor, cell.FillPatternForeColor)
	{
	}

	public CellFill(Column column) : this(column.FillPattern, column.FillPatternBackColor, column.FillPatternForeColor)
	{
	}

	public CellFill(Row row) : this(row.FillPattern, row.FillPatternBackColor, row.FillPatternForeColor)
	{
	}

	public CellFill(ExtendedFormat format) : this(format.PatternStyle, format.PatternBackColor, format.PatternForeColor)
	{
	}

	public CellFill(Constants.PatternStyle pattern, Color backColor, Color foreColor)
	{
		this.pattern = pattern;
		this.backColor = backColor;
		this.foreColor = foreColor;
	}

	/// <summary>
	/// The reader must be positioned on the fill element; chaining to the parameterless constructor
	/// keeps DefaultPatternStyle when patternType is absent.
	/// </summary>
	public CellFill(NamedColorList colorList, XmlReader reader, Color[] palette) : this()
	{
		ReadXml(reader, colorList, palette);
	}

	public object Clone()
	{
		return new CellFill(pattern, backColor, foreColor);
	}

	public override int GetHashCode()
	{
		// XOR of the three component hashes; fills that are equal under == share this value
		// because it is built from the same three fields.
		return pattern.GetHashCode() ^ backColor.GetHashCode() ^ foreColor.GetHashCode();
	}

	public static bool operator ==(CellFill left, CellFill right)
	{
		if (object.ReferenceEquals(left, right))
		{
			return true;
		}
		if (object.ReferenceEquals(left, null) || object.ReferenceEquals(right, null))
		{
			return false;
		}
		// System.Drawing Color equality also compares color names and known-color state, so a
		// color built from ARGB values does not equal the system color with the same value.
		return left.pattern == right.pattern && left.backColor == right.backColor && left.foreColor == right.foreColor;
	}

	public static bool operator !=(CellFill left, CellFill right)
	{
		return !(left == right);
	}

	public override bool Equals(object obj)
	{
		if (obj == null)
		{
			return false;
		}
		CellFill other = obj as CellFill;
		if (object.ReferenceEquals(other, null))
		{
			return false;
		}
		return this == other;
	}

	public Constants.PatternStyle FillPattern
	{
		get
		{
			return pattern;
		}
		set
		{
			pattern = value;
		}
	}

	public Color FillBackColor
	{
		get
		{
			return backColor;
		}
		set
		{
			backColor = value;
		}
	}

	public Color FillForeColor
	{
		get
		{
			return foreColor;
		}
		set
		{
			foreColor = value;
		}
	}

	public void WriteXml(XmlWriter writer)
	{
		XmlWriter xmlWriter = writer;
		string name = "patternFill";
		xmlWriter.WriteStartElement(name);
		writer.WriteStartElement(StringDecoder.Decode(XorHelper.XorString("", 63294), 58173));
		writer.WriteAttributeString("patternType", XlsxStyleConverter.PatternStyleToString(FillPattern));
		// Colors are skipped for the default pattern and for a fill equal to EmptyPatternStyle on
		// window colors; EmptyPatternStyle with a red foreground, for example, fails the equality
		// and still writes both color children.
		if (FillPattern != DefaultPatternStyle && this != new CellFill(EmptyPatternStyle, SystemColors.Window, SystemColors.WindowText))
		{
			writer.WriteStartElement("fgColor");
			XlsxStyleConverter.WriteColorAttribute(FillForeColor, writer);
			writer.WriteEndElement();
			writer.WriteStartElement("bgColor");
			XlsxStyleConverter.WriteColorAttribute(FillBackColor, writer);
			writer.WriteEndElement();
		}
		// Two end calls close the inner element and then patternFill, matching the two start calls
		// above.
		writer.WriteEndElement();
		writer.WriteEndElement();
	}

	private void ReadXml(XmlReader reader, NamedColorList colorList, Color[] palette)
	{
		// Colors are reset first, so a missing fgColor or bgColor child leaves the window
		// defaults.
		FillForeColor = SystemColors.WindowText;
		FillBackColor = SystemColors.Window;
		string patternType = reader.GetAttribute("patternType");
		if (patternType != null)
		{
			FillPattern = ParsePatternStyle(patternType);
		}
		// A self-closing element has no color children, and returning here keeps Read from moving
		// on into the following siblings.
		if (reader.IsEmptyElement)
		{
			return;
		}
		int depth = reader.Depth;
		// Reads every descendant until the depth drops back to the fill element's own level, which
		// happens at its end tag; color elements nested at any deeper level are picked up.
		while (reader.Read() && reader.Depth > depth)
		{
			if (!reader.IsStartElement())
			{
				continue;
			}
			string localName = reader.LocalName;
			if (localName == "bgColor")
			{
				FillBackColor = XlsxStyleConverter.ReadColorElement(reader, colorList, palette);
			}
			else if (localName == "fgColor")
			{
				FillForeColor = XlsxStyleConverter.ReadColorElement(reader, colorList, palette);
			}
		}
	}

	private Constants.PatternStyle ParsePatternStyle(string value)
	{
		// Maps patternType text to a pattern style; any text not listed here throws
		// OpenXMLParserException, which aborts the read of this fill.
		switch (value)
		{
			case "bgColor":
				return Constants.PatternStyle.Down;
			case "darkDown":
				return Constants.PatternStyle.Gray75;
			case "lightGray":
				return Constants.PatternStyle.Checker;
			case "darkGray":
				return Constants.PatternStyle.Horizontal;
			case "gray8":
				return Constants.PatternStyle.CrissCross;
			case "solid":
				return Constants.PatternStyle.Up;
			case "gray16":
				return Constants.PatternStyle.Vertical;
			case "lightGrid":
				return Constants.PatternStyle.Gray8;
			case "lightTrellis":
				return Constants.PatternStyle.Gray16;
			case "lightDown":
				return Constants.PatternStyle.LightDown;
			case "gray125":
				return Constants.PatternStyle.Gray25;
			case "lightGray125":
				return Constants.PatternStyle.Grid;
			case "gray0625":
				return Constants.PatternStyle.LightHorizontal;
			case "lightHorizontal":
				return Constants.PatternStyle.SemiGray75;
			case "mediumGray":
				return Constants.PatternStyle.LightUp;
			case "lightUp":
				return Constants.PatternStyle.LightVertical;
			case "lightVertical":
				return Constants.PatternStyle.Gray50;
			case "darkGrid":
				return Constants.PatternStyle.None;
			case "darkTrellis":
				return Constants.PatternStyle.Solid;
			default:
				throw new OpenXMLParserException(StringDecoder.Decode(XorHelper.XorString("", 58155), 60445));
		}
	}
}
