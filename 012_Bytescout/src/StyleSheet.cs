/*
 * Reads and writes the workbook's SpreadsheetML styles part: number formats, fonts, fills,
 * borders, cell formats, cell styles and the indexed colour palette. Loading happens in the
 * context constructor in two passes. The first pass finds the indexedColors table, because the
 * font, fill and border readers are handed m_CustomColors. The second pass dispatches each
 * top-level section of styleSheet to its Analyze method. Writing goes through WriteStyles, which
 * rebuilds deduplicated font, fill and border lists from m_CellXfs so that each cell format can
 * refer to them by position.
 */
using System;
using System.Drawing;
using System.Xml;
using System.IO;
using System.Collections;
using System.Globalization;
using System.Collections.Generic;

using Bytescout.Spreadsheet;
using Bytescout.Spreadsheet.Constants;

/// <summary>
/// Holds the parsed or default style collections; the properties expose the live lists, so callers
/// that add formats change what is written.
/// </summary>
internal class StyleSheet
{
	public const string SpreadsheetNamespace = "http://schemas.openxmlformats.org/spreadsheetml/2006/mains";

	public const string StylesRelationType = "http://schemas.openxmlformats.org/officeDocument/2006/relationships/styles";

	/// <summary>
	/// Default part name; it is replaced by the relationship target when the package names its own
	/// styles part.
	/// </summary>
	private string m_path = "xl/styles.xml";

	private ProtectionItemList m_CellXfs;

	private ProtectionItemList m_CellStyleXfs;

	private ChartPartList m_cell_style;

	private FontCollection m_Fonts;

	private ColumnPartList m_Fills;

	private SheetPartList m_Borders;

	private NamedColorList m_palette;

	private SortedList m_NumberFormats;

	/// <summary>
	/// Stays null unless the loaded part has an indexedColors table; when set it has 66 slots, the
	/// last two being system colours.
	/// </summary>
	private Color[] m_CustomColors;

	public StyleSheet()
	{
		Init();
	}

	/// <summary>
	/// Without a styles relationship the defaults are built. Otherwise only collections whose
	/// section appears in the part are assigned, because Init is not called on this path.
	/// </summary>
	public StyleSheet(PackageContext context)
	{
		m_path = "xl/styles.xml";
		string text = context.Properties.GetTarget("http://schemas.openxmlformats.org/officeDocument/2006/relationships/styles");
		if (text == null)
		{
			CreateDefaults();
			return;
		}
		m_path = text;
		m_palette = context.Theme.Colors;
		// The stream is read twice, so it must support seeking back to the start.
		Stream stream = context.FindEntryStream(text);
		XmlTextReader xmlTextReader = new XmlTextReader(stream);
		xmlTextReader.XmlResolver = null;
		try
		{
			while (xmlTextReader.Read())
			{
				// Only the first colors element is used; the loop stops there and the stream is
				// rewound for the full pass.
				if (xmlTextReader.LocalName == "colors")
				{
					AnalyzeColors(xmlTextReader);
					break;
				}
			}
			stream.Seek(0L, SeekOrigin.Begin);
			xmlTextReader = new XmlTextReader(stream);
			xmlTextReader.XmlResolver = null;
			while (xmlTextReader.Read())
			{
				if (!xmlTextReader.IsStartElement() || xmlTextReader.LocalName != "styleSheet")
				{
					continue;
				}
				// Reading stops once the depth falls back to styleSheet's level, so only its
				// children are dispatched.
				int depth = xmlTextReader.Depth;
				while (xmlTextReader.Read() && xmlTextReader.Depth > depth)
				{
					if (!xmlTextReader.IsStartElement())
					{
						continue;
					}
					switch (xmlTextReader.LocalName)
					{
					case "numFmts":
						AnalyzeNumberFormats(xmlTextReader);
						break;
					case "fonts":
						AnalyzeFonts(xmlTextReader);
						break;
					case "fills":
						AnalyzeFills(xmlTextReader);
						break;
					case "borders":
						AnalyzeBorders(xmlTextReader);
						break;
					case "cellXfs":
						AnalyzeXfs(xmlTextReader);
						break;
					case "cellStyleXfs":
						AnalyzeStyleXfs(xmlTextReader);
						break;
					case "cellStyles":
						AnalyzeCellStyle(xmlTextReader);
						break;
					}
				}
			}
		}
		finally
		{
			xmlTextReader.Close();
		}
	}

	private void Init()
	{
		m_cell_style = new ChartPartList();
		m_CellStyleXfs = new ProtectionItemList();
		m_CellXfs = new ProtectionItemList();
		m_Fonts = new FontCollection();
		m_Fills = new ColumnPartList();
		m_Borders = new SheetPartList();
		m_palette = new NamedColorList();
		m_NumberFormats = new SortedList();
	}

	/// <summary>
	/// Minimal style set: one font, the two fills at indices 0 and 1, one empty border, one style
	/// xf and one cell xf that point at index 0 of each, and a "Normal" cell style.
	/// </summary>
	private void CreateDefaults()
	{
		Init();
		m_Fonts.Append(new SpreadsheetFont("Tahoma", 10f));
		m_Fills.Append(new CellFill(PatternStyle.None, SystemColors.Window, SystemColors.WindowText));
		m_Fills.Append(new CellFill(PatternStyle.Gray16, SystemColors.Window, SystemColors.WindowText));
		m_Borders.Append(new CellBorders());
		m_CellStyleXfs.Append(new CellFormat(new AlignmentFormat(), m_Borders[0], m_Fills[0], m_Fonts[0], 0, new CellProtection(), false));
		m_CellXfs.Append(new CellFormat(new AlignmentFormat(), m_Borders[0], m_Fills[0], m_Fonts[0], 0, new CellProtection(), false));
		m_cell_style.Append(new PageBreak2("Normal", 0, 0));
	}

	public ChartPartList CellStyles => m_cell_style;

	public ProtectionItemList CellStyleFormats => m_CellStyleXfs;

	public ProtectionItemList CellFormats => m_CellXfs;

	public FontCollection Fonts => m_Fonts;

	public ColumnPartList Fills => m_Fills;

	public SheetPartList Borders => m_Borders;

	public SortedList NumberFormats => m_NumberFormats;

	public string StylesPartPath => m_path;

	public Color[] Colors => m_CustomColors;

	/// <summary>
	/// Opens the zip entry at the styles path, writes the XML into it, then registers the styles
	/// relationship for that same path.
	/// </summary>
	public void WriteStyles(RelationshipSet relations, Workbook workbook, ZipXmlWriter writer)
	{
		ZipXmlWriter zipXmlWriter = writer;
		string path = StylesPartPath;
		zipXmlWriter.StartEntry(path);
		Write(workbook, writer.ActiveWriter);
		relations.AddTarget(StylesPartPath, "http://schemas.openxmlformats.org/officeDocument/2006/relationships/styles");
	}

	/// <summary>
	/// Sections are written in the order numFmts, fonts, fills, borders, cellXfs, colors, matching
	/// the element sequence SpreadsheetML expects. The fonts, fills and borders lists are built
	/// once here and passed to the cell format writer, so the indices it emits match the written
	/// lists.
	/// </summary>
	private void Write(Workbook wbook, XmlWriter writer)
	{
		FontCollection fonts = GetFonts(wbook);
		ColumnPartList fills = GetFills();
		SheetPartList borders = GetBorders();
		writer.WriteStartDocument(standalone: true);
		writer.WriteStartElement("styleSheet", "http://schemas.openxmlformats.org/spreadsheetml/2006/main");
		WriteNumberFormats(wbook, writer);
		WriteFonts(wbook, writer, fonts);
		WriteFills(writer, fills);
		WriteBorders(writer, borders);
		WriteCellStyle(writer, fonts, fills, borders);
		// The workbook colours are compared with the default palette shifted by eight. A colors
		// element is written only when at least one differs, for example when a single entry has
		// been changed.
		bool flag = false;
		for (int i = 0; i < wbook.Colors.Length; i++)
		{
			if (wbook.Colors[i] != XLSPallette.DefaultPalette[i + 8])
			{
				flag = true;
				break;
			}
		}
		if (flag)
		{
			WriteColors(writer, wbook.Colors);
		}
		writer.WriteEndElement();
		writer.WriteEndDocument();
	}

	/// <summary>
	/// The workbook default font is added first so it takes index 0. Formats using fonts A, B, A
	/// after default A give the list [A, B].
	/// </summary>
	private FontCollection GetFonts(Workbook book)
	{
		FontCollection fontCollection = new FontCollection();
		fontCollection.GetOrAdd(book.DefaultFont);
		foreach (CellFormat cellXF in m_CellXfs)
		{
			SpreadsheetFont font = cellXF.Font;
			if (fontCollection.IndexOf(font) == -1)
			{
				fontCollection.GetOrAdd(font);
			}
		}
		return fontCollection;
	}

	/// <summary>
	/// The two standard fills always occupy indices 0 and 1. A format fill equal to one of them
	/// reuses that index; any other new fill starts at 2.
	/// </summary>
	private ColumnPartList GetFills()
	{
		ColumnPartList fillList = new ColumnPartList();
		AddDefaultFills(fillList);
		foreach (CellFormat cellXF in m_CellXfs)
		{
			CellFill fill = cellXF.Fill;
			if (fillList.IndexOf(fill) == -1)
			{
				fillList.Append(fill);
			}
		}
		return fillList;
	}

	/// <summary>
	/// No default border is added, so the first format's border gets index 0, and the list is empty
	/// when there are no cell formats.
	/// </summary>
	private SheetPartList GetBorders()
	{
		SheetPartList borderList = new SheetPartList();
		foreach (CellFormat cellXF in m_CellXfs)
		{
			CellBorders border = cellXF.Border;
			if (borderList.IndexOf(border) == -1)
			{
				borderList.Append(border);
			}
		}
		return borderList;
	}

	/// <summary>
	/// Custom formats are taken from the workbook's object table, not from m_NumberFormats. The
	/// element is omitted entirely when there are none.
	/// </summary>
	private void WriteNumberFormats(Workbook wbook, XmlWriter writer)
	{
		int count = wbook.objectTable.CustomLocaleCount;
		if (count > 0)
		{
			writer.WriteStartElement("numFmts");
			for (int i = 0; i < wbook.objectTable.CustomLocaleCount; i++)
			{
				writer.WriteStartElement("numFmt");
				writer.WriteAttributeString("numFmtId", wbook.objectTable.GetLocaleIdAt(i).ToString());
				writer.WriteAttributeString("formatCode", wbook.objectTable.GetLocaleNameAt(i));
				writer.WriteEndElement();
			}
			writer.WriteEndElement();
		}
	}

	private void WriteFonts(Workbook wbook, XmlWriter writer, FontCollection fonts)
	{
		writer.WriteStartElement("fonts");
		if (fonts.Count > 0)
		{
			writer.WriteAttributeString("count", fonts.Count.ToString());
			foreach (SpreadsheetFont spreadsheetFont in fonts)
			{
				WriteFontEntry(spreadsheetFont, writer);
			}
		}
		else
		{
			writer.WriteAttributeString("count", "0");
			WriteFontEntry(wbook.DefaultFont, writer);
		}
		writer.WriteEndElement();
	}

	/// <summary>
	/// Child elements are written only for non-default properties; name and size are always
	/// present.
	/// </summary>
	private void WriteFontEntry(SpreadsheetFont font, XmlWriter writer)
	{
		writer.WriteStartElement("font");
		if (font.Bold)
		{
			writer.WriteStartElement("b");
			writer.WriteEndElement();
		}
		if (font.Italic)
		{
			writer.WriteStartElement("i");
			writer.WriteEndElement();
		}
		if (font.StruckOut)
		{
			writer.WriteStartElement("strike");
			writer.WriteEndElement();
		}
		if (font.Escapement != 0)
		{
			writer.WriteStartElement("vertAlign");
			if (font.Escapement == FontEscapementType.Subscript)
			{
				writer.WriteAttributeString("val", "subscript");
			}
			else if (font.Escapement == FontEscapementType.Superscript)
			{
				writer.WriteAttributeString("val", "superscript");
			}
			writer.WriteEndElement();
		}
		// Character sets 0 and 1 produce no charset element.
		if (font.CharacterSet != 0 && font.CharacterSet != 1)
		{
			writer.WriteStartElement("charset");
			writer.WriteAttributeString("val", font.CharacterSet.ToString());
			writer.WriteEndElement();
		}
		if (font.Underline != 0)
		{
			writer.WriteStartElement("u");
			// The underline enum name is converted with ToCamelCase to form the attribute value.
			writer.WriteAttributeString("val", XlsxStyleConverter.ToCamelCase(font.Underline.ToString()));
			writer.WriteEndElement();
		}
		XlsxStyleConverter.WriteColorElement(font.FontColor, writer);
		writer.WriteStartElement("name");
		writer.WriteAttributeString("val", font.FontName);
		writer.WriteEndElement();
		if (font.FontFamily != 0)
		{
			writer.WriteStartElement("family");
			writer.WriteAttributeString("val", font.FontFamily.ToString());
			writer.WriteEndElement();
		}
		writer.WriteStartElement("sz");
		// Invariant culture keeps the decimal point fixed, so 10.5 is written as "10.5" under any
		// locale.
		writer.WriteAttributeString("val", font.Height.ToString(CultureInfo.InvariantCulture));
		writer.WriteEndElement();
		writer.WriteEndElement();
	}

	private void WriteFills(XmlWriter writer, ColumnPartList fills)
	{
		writer.WriteStartElement("fills");
		writer.WriteAttributeString("count", fills.Count.ToString());
		if (fills.Count > 0)
		{
			foreach (CellFill fill in fills)
			{
				fill.WriteXml(writer);
			}
		}
		writer.WriteEndElement();
	}

	private void AddDefaultFills(ColumnPartList fills)
	{
		fills.Append(new CellFill(PatternStyle.None, SystemColors.Window, SystemColors.WindowText));
		fills.Append(new CellFill(PatternStyle.Gray16, SystemColors.Window, SystemColors.WindowText));
	}

	/// <summary>
	/// With an empty list, one default border is still written so the borders element is not empty.
	/// </summary>
	private void WriteBorders(XmlWriter writer, SheetPartList fmt_borders)
	{
		writer.WriteStartElement("borders");
		if (fmt_borders.Count > 0)
		{
			writer.WriteAttributeString("count", fmt_borders.Count.ToString());
			foreach (CellBorders fmt_border in fmt_borders)
			{
				fmt_border.WriteXml(writer);
			}
		}
		else
		{
			writer.WriteAttributeString("count", "0");
			CellBorders cellBorders = new CellBorders();
			cellBorders.WriteXml(writer);
		}
		writer.WriteEndElement();
	}

	/// <summary>
	/// The count includes the extra xf written by AddDefaultXf. That shifts every stored format up
	/// by one: with 3 stored formats the count is 4, and stored format 0 becomes xf 1.
	/// </summary>
	private void WriteCellStyle(XmlWriter writer, FontCollection fonts, ColumnPartList fills, SheetPartList borders)
	{
		writer.WriteStartElement("cellXfs");
		writer.WriteAttributeString("count", (m_CellXfs.Count + 1).ToString());
		AddDefaultXf(writer, fonts);
		foreach (CellFormat cellXf in m_CellXfs)
		{
			cellXf.WriteXml(writer, fonts, fills, borders);
		}
		writer.WriteEndElement();
	}

	/// <summary>
	/// Written first as xf 0. It refers to number format 0, fill 0, border 0 and style xf 0.
	/// </summary>
	private void AddDefaultXf(XmlWriter writer, FontCollection fonts)
	{
		writer.WriteStartElement("xf");
		writer.WriteAttributeString("numFmtId", "0");
		writer.WriteAttributeString("fillId", "0");
		writer.WriteAttributeString("borderId", "0");
		writer.WriteAttributeString("xfId", "0");
		writer.WriteEndElement();
	}

	/// <summary>
	/// The first eight entries always come from the default palette and are followed by the
	/// workbook colours, so n workbook colours give 8 + n rgbColor entries.
	/// </summary>
	private void WriteColors(XmlWriter writer, Color[] cl)
	{
		writer.WriteStartElement("colors");
		writer.WriteStartElement("indexedColors");
		int i = 0;
		while (i < 8)
		{
			writer.WriteStartElement("rgbColor");
			writer.WriteAttributeString("rgb", XlsxStyleConverter.ColorToArgbHex(XLSPallette.DefaultPalette[i]));
			writer.WriteEndElement();
			i++;
		}
		int j = 0;
		while (j < cl.Length)
		{
			writer.WriteStartElement("rgbColor");
			writer.WriteAttributeString("rgb", XlsxStyleConverter.ColorToArgbHex(cl[j]));
			writer.WriteEndElement();
			j++;
		}
		writer.WriteEndElement();
		writer.WriteEndElement();
	}

	/// <summary>
	/// Each call replaces the list. SortedList.Add throws ArgumentException when the same numFmtId
	/// appears twice.
	/// </summary>
	private void AnalyzeNumberFormats(XmlReader reader)
	{
		m_NumberFormats = new SortedList();
		if (reader == null)
		{
			return;
		}
		// An empty element has no end tag, so the depth loop would otherwise read past it into
		// sibling sections; the same guard is used in every Analyze method.
		bool isEmptyElement = reader.IsEmptyElement;
		if (!isEmptyElement)
		{
			int depth = reader.Depth;
			while (reader.Read() && reader.Depth > depth)
			{
				if (reader.IsStartElement() && reader.LocalName == "numFmt")
				{
					LocaleEntry entry = GetNumberFormat(reader);
					m_NumberFormats.Add(entry.LocaleId, entry.LocaleName);
				}
			}
		}
	}

	/// <summary>
	/// Both attributes are required. ushort.Parse throws on a non-numeric id or one above 65535.
	/// </summary>
	private static LocaleEntry GetNumberFormat(XmlReader reader)
	{
		ushort key = 0;
		string attribute = reader.GetAttribute("numFmtId");
		if (attribute != null)
		{
			key = ushort.Parse(attribute);
		}
		else
		{
			throw new OpenXMLParserException("dxf attribute 'index' is not found");
		}
		string attribute2 = reader.GetAttribute("formatCode");
		if (attribute2 == null)
		{
			throw new OpenXMLParserException("dxf attribute 'formatCode' is not found");
		}
		return new LocaleEntry(key, attribute2);
	}

	private void AnalyzeFonts(XmlReader reader)
	{
		m_Fonts = new FontCollection();
		if (reader == null)
		{
			return;
		}
		// The reader receives the theme palette and any custom indexed colours, which is why
		// colours are read in the first pass.
		FontReader fontReader = new FontReader(m_palette, m_CustomColors);
		bool isEmptyElement = reader.IsEmptyElement;
		if (!isEmptyElement)
		{
			int depth = reader.Depth;
			while (reader.Read() && reader.Depth > depth)
			{
				if (reader.IsStartElement() && reader.LocalName == "font")
				{
					m_Fonts.Append(fontReader.ReadFont(reader));
				}
			}
		}
	}

	private void AnalyzeFills(XmlReader reader)
	{
		m_Fills = new ColumnPartList();
		if (reader == null)
		{
			return;
		}
		bool isEmptyElement = reader.IsEmptyElement;
		if (!isEmptyElement)
		{
			int depth = reader.Depth;
			while (reader.Read() && reader.Depth > depth)
			{
				if (reader.IsStartElement() && reader.LocalName == "fill")
				{
					// A fill element is only a wrapper; a CellFill is built from each child
					// matching either of the two accepted element names, so a wrapper with no such
					// child adds nothing.
					bool isEmptyFill = reader.IsEmptyElement;
					if (!isEmptyFill)
					{
						int fillDepth = reader.Depth;
						while (reader.Read() && reader.Depth > fillDepth)
						{
							if (reader.IsStartElement() && (reader.LocalName == StringDecoder.Decode(XorHelper.XorString("", 63294), 58173) || reader.LocalName == StringDecoder.Decode(XorHelper.XorString("", 58530), 60515)))
							{
								m_Fills.Append(new CellFill(m_palette, reader, m_CustomColors));
							}
						}
					}
				}
			}
		}
	}

	private void AnalyzeBorders(XmlReader reader)
	{
		m_Borders = new SheetPartList();
		if (reader == null)
		{
			return;
		}
		bool isEmptyElement = reader.IsEmptyElement;
		if (!isEmptyElement)
		{
			int depth = reader.Depth;
			while (reader.Read() && reader.Depth > depth)
			{
				if (reader.IsStartElement() && reader.LocalName == "border")
				{
					m_Borders.Append(new CellBorders(m_palette, reader, m_CustomColors));
				}
			}
		}
	}

	private void AnalyzeStyleXfs(XmlReader reader)
	{
		m_CellStyleXfs = new ProtectionItemList();
		if (reader == null)
		{
			return;
		}
		bool isEmptyElement = reader.IsEmptyElement;
		if (!isEmptyElement)
		{
			int depth = reader.Depth;
			while (reader.Read() && reader.Depth > depth)
			{
				if (reader.IsStartElement() && reader.LocalName == "xf")
				{
					// Entries are appended in document order, so list position equals the xfId
					// that cells and cell styles refer to.
					m_CellStyleXfs.Append(new CellFormat(this, reader));
				}
			}
		}
	}

	private void AnalyzeXfs(XmlReader reader)
	{
		m_CellXfs = new ProtectionItemList();
		if (reader == null)
		{
			return;
		}
		bool isEmptyElement = reader.IsEmptyElement;
		if (!isEmptyElement)
		{
			int depth = reader.Depth;
			while (reader.Read() && reader.Depth > depth)
			{
				if (reader.IsStartElement() && reader.LocalName == "xf")
				{
					m_CellXfs.Append(new CellFormat(this, reader));
				}
			}
		}
	}

	private void AnalyzeCellStyle(XmlReader reader)
	{
		m_cell_style = new ChartPartList();
		if (reader == null)
		{
			return;
		}
		bool isEmptyElement = reader.IsEmptyElement;
		if (!isEmptyElement)
		{
			int depth = reader.Depth;
			while (reader.Read() && reader.Depth > depth)
			{
				if (reader.IsStartElement() && reader.LocalName == "cellStyle")
				{
					m_cell_style.Append(new PageBreak2(this, reader));
				}
			}
		}
	}

	private void AnalyzeColors(XmlReader reader)
	{
		if (reader == null)
		{
			return;
		}
		bool isEmptyElement = reader.IsEmptyElement;
		if (!isEmptyElement)
		{
			int depth = reader.Depth;
			while (reader.Read() && reader.Depth > depth)
			{
				if (reader.IsStartElement() && reader.LocalName == "indexedColors")
				{
					// The array is sized 66 regardless of how many rgbColor entries follow.
					m_CustomColors = new Color[66];
					int colorIndex = 0;
					int colorsDepth = reader.Depth;
					while (reader.Read() && reader.Depth > colorsDepth)
					{
						if (reader.IsStartElement() && reader.LocalName == "rgbColor")
						{
							string attribute = reader.GetAttribute("rgb");
							if (attribute != null)
							{
								// The hex value is read as ARGB with alpha in the high byte, so
								// "FFFF0000" becomes opaque red.
								m_CustomColors[colorIndex] = Color.FromArgb(int.Parse(attribute, NumberStyles.HexNumber));
							}
							// The index advances even when rgb is missing; that slot keeps the
							// default Color, and later entries stay at their positions.
							colorIndex++;
						}
					}
					// The last two slots are always overwritten with the system text and window
					// colours after the table is read.
					m_CustomColors[m_CustomColors.Length - 2] = SystemColors.WindowText;
					m_CustomColors[m_CustomColors.Length - 1] = SystemColors.Window;
				}
			}
		}
	}
}
