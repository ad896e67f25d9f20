/*
 * Builds a SpreadsheetFont from the child elements of a font element. ReadFont starts from
 * defaults: size 10, regular style, window-text colour, and zero for family and character set. It
 * then visits each start element below the font element and maps its local name to a code through
 * a dictionary. That dictionary is built on first use and kept in LookupTables.LookupTable25. Some
 * codes are presence-only flags, and the others read one attribute or hand off to
 * XlsxStyleConverter or the two private helpers. The named colour list and palette are only passed
 * on for colour resolution.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Xml;
using Bytescout.Spreadsheet;
using Bytescout.Spreadsheet.Constants;

internal class FontReader
{
	private NamedColorList namedColors;

	private Color[] palette;

	public FontReader(NamedColorList namedColors, Color[] palette)
	{
		this.namedColors = namedColors;
		this.palette = palette;
	}

	public SpreadsheetFont ReadFont(XmlReader reader)
	{
		string name = StringDecoder.Decode(XorHelper.XorString("", 57510), 61368);
		float size = 10f;
		FontStyle style = FontStyle.Regular;
		Color color = SystemColors.WindowText;
		byte family = 0;
		byte charSet = 0;
		bool outline = false;
		bool shadow = false;
		bool condense = false;
		bool extend = false;
		FontUnderlineStyle underline = FontUnderlineStyle.None;
		FontEscapementType escapement = FontEscapementType.None;
		// An empty font element returns the defaults unchanged.
		if (!reader.IsEmptyElement)
		{
			int depth = reader.Depth;
			// The depth test stops the loop at the font element's end tag, and it also visits
			// start elements nested deeper than direct children.
			while (reader.Read() && reader.Depth > depth)
			{
				if (!reader.IsStartElement())
				{
					continue;
				}
				string localName = reader.LocalName;
				if (localName == null)
				{
					continue;
				}
				// The table is filled once and reused by later calls; a local name that is not in
				// it is skipped.
				if (LookupTables.LookupTable25 == null)
				{
					Dictionary<string, int> elements = new Dictionary<string, int>(14);
					elements.Add(StringDecoder.Decode(XorHelper.XorString("", 62803), 61302), 0);
					elements.Add(StringDecoder.Decode(XorHelper.XorString("", 60700), 59283), 1);
					elements.Add(StringDecoder.Decode(XorHelper.XorString("", 60801), 63496), 2);
					elements.Add(StringDecoder.Decode(XorHelper.XorString("", 63099), 63054), 3);
					elements.Add(StringDecoder.Decode(XorHelper.XorString("", 60076), 57879), 4);
					elements.Add(StringDecoder.Decode(XorHelper.XorString("", 59102), 61134), 5);
					elements.Add(StringDecoder.Decode(XorHelper.XorString("", 59183), 59119), 6);
					elements.Add(StringDecoder.Decode(XorHelper.XorString("", 59496), 60617), 7);
					elements.Add(StringDecoder.Decode(XorHelper.XorString("", 62763), 63230), 8);
					elements.Add(StringDecoder.Decode(XorHelper.XorString("", 60045), 60395), 9);
					elements.Add(StringDecoder.Decode(XorHelper.XorString("", 58925), 58377), 10);
					elements.Add(StringDecoder.Decode(XorHelper.XorString("", 59531), 62168), 11);
					elements.Add(StringDecoder.Decode(XorHelper.XorString("", 59934), 61923), 12);
					elements.Add(StringDecoder.Decode(XorHelper.XorString("", 60124), 58373), 13);
					LookupTables.LookupTable25 = elements;
				}
				int element;
				if (!LookupTables.LookupTable25.TryGetValue(localName, out element))
				{
					continue;
				}
				switch (element)
				{
				case 0:
					// Styles are OR-ed together, so a font with both the bold and the italic
					// element gets Bold | Italic.
					style |= FontStyle.Bold;
					break;
				case 1:
					style |= FontStyle.Italic;
					break;
				case 2:
					style |= FontStyle.Strikeout;
					break;
				case 3:
					underline = ReadUnderline(reader);
					break;
				case 4:
					color = XlsxStyleConverter.ReadColorElement(reader, namedColors, palette);
					break;
				case 5:
					// GetAttribute returns null when the attribute is absent, so the name becomes
					// null instead of keeping its default.
					name = reader.GetAttribute(StringDecoder.Decode(XorHelper.XorString("", 62357), 62726));
					break;
				case 6:
					// byte.Parse throws when the attribute is missing or its value lies outside
					// 0–255.
					charSet = byte.Parse(reader.GetAttribute(StringDecoder.Decode(XorHelper.XorString("", 62357), 62726)));
					break;
				case 7:
					// The invariant culture makes a value such as 10.5 parse with a dot whatever
					// the machine's locale.
					size = float.Parse(reader.GetAttribute(StringDecoder.Decode(XorHelper.XorString("", 62357), 62726)), (IFormatProvider)CultureInfo.InvariantCulture);
					break;
				case 8:
					escapement = ReadEscapement(reader);
					break;
				case 9:
					family = byte.Parse(reader.GetAttribute(StringDecoder.Decode(XorHelper.XorString("", 62357), 62726)));
					break;
				case 10:
					outline = true;
					break;
				case 11:
					shadow = true;
					break;
				case 12:
					condense = true;
					break;
				case 13:
					extend = true;
					break;
				}
			}
		}
		return new SpreadsheetFont(name, size, style, color, family, charSet, outline, shadow, condense, extend, escapement, underline);
	}

	private static FontUnderlineStyle ReadUnderline(XmlReader reader)
	{
		// An underline element without this attribute means a single underline.
		string value = reader.GetAttribute(StringDecoder.Decode(XorHelper.XorString("", 62357), 62726));
		if (value != null)
		{
			return XlsxStyleConverter.ParseUnderlineStyle(value);
		}
		return FontUnderlineStyle.Single;
	}

	private static FontEscapementType ReadEscapement(XmlReader reader)
	{
		string value = reader.GetAttribute(StringDecoder.Decode(XorHelper.XorString("", 62357), 62726));
		if (value == null)
		{
			// A missing attribute gives the enum's default value, while any unrecognised value
			// throws at the end.
			return default(FontEscapementType);
		}
		if (value == StringDecoder.Decode(XorHelper.XorString("", 61735), 61293))
		{
			return FontEscapementType.None;
		}
		if (value == StringDecoder.Decode(XorHelper.XorString("", 59287), 61790))
		{
			return FontEscapementType.Subscript;
		}
		if (value == StringDecoder.Decode(XorHelper.XorString("", 63219), 60070))
		{
			return FontEscapementType.Superscript;
		}
		throw new OpenXMLParserException(StringDecoder.Decode(XorHelper.XorString("", 63195), 58947));
	}
}
