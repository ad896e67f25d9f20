/*
 * Holds the run-level font properties of a cell (bold, italic, strike, size, color, name, family,
 * charset, underline and vertical alignment) as a value that can be compared and hashed. A
 * CellFont is built either from a SpreadsheetFont or by reading an element whose children are b,
 * i, strike, sz, color, rFont, family, charset, u and vertAlign. WriteXml writes the same children
 * back inside an rPr element. GetFormatString builds a text key from the properties and
 * GetCombinedFormat joins its two variants, so fonts with equal fields give equal keys.
 */
using Bytescout.Spreadsheet;
using Bytescout.Spreadsheet.Constants;
using Bytescout.Spreadsheet.OpenXML.Types;
using System;
using System.Drawing;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Text;
using System.Xml;

internal class CellFont
{

	private bool bold;

	private int characterSet;

	private Color fontColor;

	private int fontFamily;

	private bool italic;

	private string fontName;

	private bool struckOut;

	/// <summary>
	/// Font size; it is written as the sz val in the invariant culture and appears before "px" in
	/// the text-only key.
	/// </summary>
	private double height;

	private FontUnderlineStyle underline;

	/// <summary>
	/// The SpreadsheetFont constructor only ever sets subscript, superscript or baseline here;
	/// ReadXml stores whatever ParseVerticalAlignRun returns.
	/// </summary>
	private VerticalAlignRun vertAlign;

	/// <summary>
	/// Copies each property from the source font; escapement becomes vertical alignment, and any
	/// value other than Subscript or Superscript is treated as baseline.
	/// </summary>
	public CellFont(SpreadsheetFont font)
	{
		bold = font.Bold;
		characterSet = font.CharacterSet;
		fontColor = font.FontColor;
		fontFamily = font.FontFamily;
		italic = font.Italic;
		fontName = font.FontName;
		struckOut = font.StruckOut;
		height = font.Height;
		underline = font.Underline;
		if (font.Escapement == FontEscapementType.Subscript)
		{
			vertAlign = VerticalAlignRun.subscript;
		}
		else if (font.Escapement == FontEscapementType.Superscript)
		{
			vertAlign = VerticalAlignRun.superscript;
		}
		else
		{
			vertAlign = VerticalAlignRun.baseline;
		}
	}

	/// <summary>
	/// Properties with no matching child element keep their field defaults.
	/// </summary>
	public CellFont(XmlReader reader)
	{
		ReadXml(reader);
	}

	/// <summary>
	/// XORs the hashes of the same ten fields that == compares, so two fonts that compare equal get
	/// the same hash.
	/// </summary>
	public override int GetHashCode()
	{
		return ((((bold.GetHashCode() ^ characterSet.GetHashCode()) ^ fontColor.GetHashCode()) ^ fontFamily.GetHashCode()) ^ italic.GetHashCode()) ^ fontName.GetHashCode() ^ struckOut.GetHashCode() ^ height.GetHashCode() ^ underline.GetHashCode() ^ vertAlign.GetHashCode();
	}

	/// <summary>
	/// The same reference (including both null) is equal and exactly one null is unequal; otherwise
	/// every field must match, and height uses exact double equality.
	/// </summary>
	public static bool operator ==(CellFont left, CellFont right)
	{
		if (object.ReferenceEquals(left, right))
		{
			return true;
		}
		if (object.ReferenceEquals(left, null))
		{
			return false;
		}
		if (object.ReferenceEquals(right, null))
		{
			return false;
		}
		if (left.bold != right.bold)
		{
			return false;
		}
		if (left.characterSet != right.characterSet)
		{
			return false;
		}
		if (left.fontColor != right.fontColor)
		{
			return false;
		}
		if (left.fontFamily != right.fontFamily)
		{
			return false;
		}
		if (left.italic != right.italic)
		{
			return false;
		}
		if (!(left.fontName == right.fontName))
		{
			return false;
		}
		if (left.struckOut != right.struckOut)
		{
			return false;
		}
		if (left.height != right.height)
		{
			return false;
		}
		if (left.underline != right.underline)
		{
			return false;
		}
		if (left.vertAlign != right.vertAlign)
		{
			return false;
		}
		return true;
	}

	public static bool operator !=(CellFont left, CellFont right)
	{
		return !(left == right);
	}

	public override bool Equals(object obj)
	{
		if (obj == null)
		{
			return false;
		}
		CellFont cellFont = obj as CellFont;
		// The cast to object makes this a reference null check instead of a call into the
		// overloaded ==.
		if ((object)cellFont == null)
		{
			return false;
		}
		return this == cellFont;
	}

	/// <summary>
	/// The text-only key and the full key are joined with a hyphen between them.
	/// </summary>
	public string GetCombinedFormat()
	{
		return GetFormatString(justTextProps: true) + "-" + GetFormatString(justTextProps: false);
	}

	/// <summary>
	/// b, i and strike are written as empty elements only when set; sz, color, rFont, family and
	/// charset are always written; u and vertAlign are written only when they differ from their
	/// enum's zero value.
	/// </summary>
	public void WriteXml(XmlWriter writer)
	{
		writer.WriteStartElement("rPr");
		if (bold)
		{
			writer.WriteStartElement("b");
			writer.WriteEndElement();
		}
		if (italic)
		{
			writer.WriteStartElement("i");
			writer.WriteEndElement();
		}
		if (struckOut)
		{
			writer.WriteStartElement("strike");
			writer.WriteEndElement();
		}
		writer.WriteStartElement("sz");
		// The invariant culture keeps the decimal point as "." in every locale, so 10.5 is written
		// as "10.5".
		writer.WriteAttributeString("val", height.ToString(CultureInfo.InvariantCulture));
		writer.WriteEndElement();
		XlsxStyleConverter.WriteColorElement(fontColor, writer);
		writer.WriteStartElement("rFont");
		writer.WriteAttributeString("val", fontName);
		writer.WriteEndElement();
		writer.WriteStartElement("family");
		writer.WriteAttributeString("val", fontFamily.ToString());
		writer.WriteEndElement();
		writer.WriteStartElement("charset");
		writer.WriteAttributeString("val", characterSet.ToString());
		writer.WriteEndElement();
		if (underline != 0)
		{
			writer.WriteStartElement("u");
			// The underline style's enum name is passed through ToCamelCase before it is written
			// as val.
			writer.WriteAttributeString("val", XlsxStyleConverter.ToCamelCase(underline.ToString()));
			writer.WriteEndElement();
		}
		if (vertAlign != 0)
		{
			writer.WriteStartElement("vertAlign");
			writer.WriteAttributeString("val", vertAlign.ToString());
			writer.WriteEndElement();
		}
		writer.WriteEndElement();
	}

	/// <summary>
	/// Returns at once on a self-closed element; otherwise it reads descendants until the reader is
	/// back at the starting depth, switching on each start element's local name and skipping
	/// unknown names.
	/// </summary>
	private void ReadXml(XmlReader reader)
	{
		bool isEmptyElement = reader.IsEmptyElement;
		if (isEmptyElement)
		{
			return;
		}
		int depth = reader.Depth;
		while (reader.Read() && reader.Depth > depth)
		{
			if (!reader.IsStartElement())
			{
				continue;
			}
			string text;
			if ((text = reader.LocalName) == null)
			{
				continue;
			}
			string value;
			switch (text)
			{
			// A bare b means bold, and a val attribute overrides that; i and strike follow the
			// same rule.
			case "b":
				value = reader.GetAttribute("val");
				if (value != null)
				{
					bold = XlsxStyleConverter.ParseBoolean(value);
				}
				else
				{
					bold = true;
				}
				break;
			case "i":
				italic = true;
				value = reader.GetAttribute("val");
				if (value != null)
				{
					italic = XlsxStyleConverter.ParseBoolean(value);
				}
				break;
			case "strike":
				struckOut = true;
				value = reader.GetAttribute("val");
				if (value != null)
				{
					struckOut = XlsxStyleConverter.ParseBoolean(value);
				}
				break;
			case "sz":
				value = reader.GetAttribute("val");
				if (value != null)
				{
					// A val that is not a number makes double.Parse throw a FormatException.
					height = double.Parse(value, CultureInfo.InvariantCulture);
				}
				break;
			case "color":
				fontColor = XlsxStyleConverter.ReadColorElement(reader, null, null);
				break;
			case "rFont":
				value = reader.GetAttribute("val");
				if (value != null)
				{
					fontName = value;
				}
				break;
			case "family":
				value = reader.GetAttribute("val");
				if (value != null)
				{
					fontFamily = int.Parse(value);
				}
				break;
			case "charset":
				value = reader.GetAttribute("val");
				if (value != null)
				{
					characterSet = int.Parse(value);
				}
				break;
			case "u":
				// A u element without val means single underline.
				underline = FontUnderlineStyle.Single;
				value = reader.GetAttribute("val");
				if (value != null)
				{
					underline = XlsxStyleConverter.ParseUnderlineStyle(value);
				}
				break;
			case "vertAlign":
				{
					// A vertAlign element without val means baseline.
					vertAlign = VerticalAlignRun.baseline;
					value = reader.GetAttribute("val");
					if (value != null)
					{
						vertAlign = XlsxStyleConverter.ParseVerticalAlignRun(value);
					}
					break;
				}
			}
		}
	}

	/// <summary>
	/// With justTextProps, the first part holds color, quoted name and size; otherwise it is a
	/// fixed decoded part. Bold, italic, strike, underline and sub/superscript each add one more
	/// decoded part, and Single and SingleAccounting underline share one part while other styles
	/// share another.
	/// </summary>
	public string GetFormatString(bool justTextProps)
	{
		StringList parts = new StringList();
		if (justTextProps)
		{
			// {0:00} pads each channel to at least two digits: color (5,128,255), name Arial and
			// height 11 give "rgb(05.128.255) 'Arial'11px;'Arial'".
			parts.Add(string.Format(CultureInfo.InvariantCulture, "rgb({0:00}.{1:00}.{2:00}) {3}{4}px;{3}", new object[5]
			{
				fontColor.R,
				fontColor.G,
				fontColor.B,
				"'" + fontName + "'",
				(float)height
			}));
		}
		else
		{
			parts.Add(StringDecoder.Decode(XorHelper.XorString("", 58648), 60025));
		}
		if (bold)
		{
			parts.Add(StringDecoder.Decode(XorHelper.XorString("", 60274), 61410));
		}
		if (italic)
		{
			parts.Add(StringDecoder.Decode(XorHelper.XorString("", 57382), 61339));
		}
		if (struckOut)
		{
			parts.Add(StringDecoder.Decode(XorHelper.XorString("", 58963), 59324));
		}
		if (underline != 0)
		{
			if (underline == FontUnderlineStyle.Single || underline == FontUnderlineStyle.SingleAccounting)
			{
				parts.Add(StringDecoder.Decode(XorHelper.XorString("", 63289), 60247));
			}
			else
			{
				parts.Add(StringDecoder.Decode(XorHelper.XorString("", 61333), 58669));
			}
		}
		if (vertAlign != 0)
		{
			if (vertAlign == VerticalAlignRun.subscript)
			{
				parts.Add(StringDecoder.Decode(XorHelper.XorString("", 58929), 61650));
			}
			else if (vertAlign == VerticalAlignRun.superscript)
			{
				parts.Add(StringDecoder.Decode(XorHelper.XorString("", 60810), 60159));
			}
		}
		// Only the full key is sorted, so its part order comes from the sort and not from the
		// order the parts were added.
		if (!justTextProps)
		{
			parts.Sort();
		}
		StringBuilder stringBuilder = new StringBuilder();
		foreach (string part in parts)
		{
			stringBuilder.Append(part);
		}
		string format = stringBuilder.ToString();
		// The joined text goes through string.Format once more, with an empty string as argument 0
		// for the text-only key and a decoded string for the full key.
		if (justTextProps)
		{
			return string.Format(format, "");
		}
		return string.Format(format, StringDecoder.Decode(XorHelper.XorString("", 57444), 63265));
	}
}
