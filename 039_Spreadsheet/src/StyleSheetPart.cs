using System;
using System.IO;
using System.Drawing;
using System.Xml;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

using Bytescout.Spreadsheet;
using Bytescout.Spreadsheet.Constants;

/// <summary>
/// Contents of the xl/style.xml. Keeps collections of fonts, formats and 
/// cell (XF) and style (CellStyleXF) records.
/// </summary>
internal class StyleSheetPart
{
	public const string MainNamespace = "http://schemas.openxmlformats.org/spreadsheetml/2006/mains";
	public const string StylesRelationshipType = "http://schemas.openxmlformats.org/officeDocument/2006/relationships/styles";
	#region Internal fields

	private EntryList entries;

	/// <summary>
	/// Number formats keyed by id
	/// </summary>
	private SortedList numberFormats;

	/// <summary>
	/// Indexed colors
	/// </summary>
	private Color[] indexedColors;

	/// <summary>
	/// Differential formats
	/// </summary>
	private List<CellFormat> differentialFormats;
	#endregion


	#region Public fields
	/// <summary>
	/// Styles file name.
	/// </summary>
	private string partName = StringTable3.Get(StaticContents.Body, 61156);

	/// <summary>
	/// Collection of the cell style format records 
	/// </summary>
	private CellFormatList cellStyleFormats = null;

	/// <summary>
	/// Collection of the cell format records
	/// </summary>
	private CellFormatList cellFormats = null;

	/// <summary>
	/// Named cell styles
	/// </summary>
	private NamedStyleList namedStyles = null;

	/// <summary>
	/// Collection of fonts
	/// </summary>
	private FontList fonts = null;

	/// <summary>
	/// Fill formats
	/// </summary>
	private FillList fills = null;

	/// <summary>
	/// Border formats
	/// </summary>
	private BorderList borders = null;

	#endregion


	#region Constructors
	public StyleSheetPart()
	{
		InitFields();
	}

	/// <summary>
	/// Initializes a new instance of Stylesheet
	/// </summary>
	/// <param name="package">Owner package object</param>
	public StyleSheetPart(PackageContext package)
	{
		partName = StringTable3.Get(StaticContents.Body, 57974);

		cellStyleFormats = null;
		cellFormats = null;
		namedStyles = null;
		fonts = null;
		fills = null;
		borders = null;

		string styleFilePath = package.ContentTypes.GetOverride(StringTable3.Get(StaticContents.Body, 60104));

		// If style file hasn't been found - will use defaults
		if (styleFilePath == null)
		{
			// Init empty stylesheet and exit
			InitDefaults();
			return;
		}

		partName = styleFilePath;
		entries = package.WorkbookPart.Entries;

		Stream styleFileStream = package.GetPartStream(styleFilePath);

		XmlTextReader rdr = new XmlTextReader (styleFileStream);
		rdr.XmlResolver = null;

		try
		{
			while (rdr.Read())
			{
				if (rdr.LocalName == StringTable3.Get(StaticContents.Body, 60857))
				{
					ReadIndexedColors(rdr);
					break;
				}
			}

			// Two pass parsing
			styleFileStream.Seek(0, SeekOrigin.Begin);
			rdr = new XmlTextReader (styleFileStream);
			rdr.XmlResolver = null;

			while (rdr.Read())
			{
				if (rdr.IsStartElement() && rdr.LocalName == StringTable3.Get(StaticContents.Body, 63515))
				{
					int styleSheetDepth = rdr.Depth;
					while (rdr.Read() && rdr.Depth > styleSheetDepth)
					{
						if (rdr.IsStartElement())
						{
							string localName = rdr.LocalName;
							if (localName == StringTable3.Get(StaticContents.Body, 61240))
								ReadNumberFormats(rdr);
							else if (localName == StringTable3.Get(StaticContents.Body, 59603))
								ReadFonts(rdr);
							else if (localName == StringTable3.Get(StaticContents.Body, 61791))
								ReadFills(rdr);
							else if (localName == StringTable3.Get(StaticContents.Body, 62142))
								ReadBorders(rdr);
							else if (localName == StringTable3.Get(StaticContents.Body, 57439))
								ReadCellStyleFormats(rdr);
							else if (localName == StringTable3.Get(StaticContents.Body, 60378))
								ReadCellFormats(rdr);
							else if (localName == StringTable3.Get(StaticContents.Body, 59340))
								ReadNamedStyles(rdr);
							else if (localName == StringTable3.Get(StaticContents.Body, 57624))
								ReadDifferentialFormats(rdr);
						} // if (r.IsStartElement())
					} // while
				}
			} // while
		}
		finally
		{
			rdr.Close();
		}
	}


	/// <summary>
	/// Initializes class fields
	/// </summary>
	private void InitFields()
	{
		namedStyles = new NamedStyleList();
		cellStyleFormats = new CellFormatList();
		cellFormats = new CellFormatList();
		fonts = new FontList();
		fills = new FillList();
		borders = new BorderList();
		entries = new EntryList();
		numberFormats = new SortedList();
	}


	/// <summary>
	/// Initializes an empty, default stylesheet which is a minimum required for Excel to open the file.
	/// </summary>
	private void InitDefaults()
	{
		InitFields();

		// Init fonts
		fonts.AddFont(new SpreadsheetFont(StringTable3.Get(StaticContents.Body, 58441), 10f));

		// Init Fills
		fills.Add(new Fill(PatternStyle.None, SystemColors.Window, SystemColors.WindowText));
		fills.Add(new Fill(PatternStyle.Gray125, SystemColors.Window, SystemColors.WindowText));

		// Init border formats
		borders.Add(new Border2());

		// Init xf records
		cellStyleFormats.Add(new CellFormat(new CellAlignment(), borders[0], fills[0], fonts[0], 0, new CellProtection(), false));
		cellFormats.Add(new CellFormat(new CellAlignment(), borders[0], fills[0], fonts[0], 0, new CellProtection(), false));

		// Add built-in named style
		namedStyles.Add(new SheetEntry(StringTable3.Get(StaticContents.Body, 57632), 0, 0));
	}

	#endregion


	#region Public properties
	/// <summary>
	/// Named cell styles
	/// </summary>
	public NamedStyleList NamedStyles
	{
		get
		{
			return namedStyles;
		}
	}

	/// <summary>
	/// Cell style format records
	/// </summary>
	public CellFormatList CellStyleFormats
	{
		get
		{
			return cellStyleFormats;
		}
	}

	/// <summary>
	/// Cell format records
	/// </summary>
	public CellFormatList CellFormats
	{
		get
		{
			return cellFormats;
		}
	}

	/// <summary>
	/// Fonts
	/// </summary>
	public FontList Fonts
	{
		get
		{
			return fonts;
		}
	}

	/// <summary>
	/// Fills
	/// </summary>
	public FillList Fills
	{
		get
		{
			return fills;
		}
	}

	/// <summary>
	/// Borders
	/// </summary>
	public BorderList Borders
	{
		get
		{
			return borders;
		}
	}

	/// <summary>
	/// Number formats read from the stylesheet
	/// </summary>
	public SortedList NumberFormats
	{
		get
		{
			return numberFormats;
		}
	}

	/// <summary>
	/// Part name of the stylesheet.
	/// </summary>
	public string PartName
	{
		get
		{
			return partName;
		}
	}

	/// <summary>
	/// Workbook colors array (66 items)
	/// </summary>
	public Color[] IndexedColors
	{
		get
		{
			return indexedColors;
		}
	}


	/// <summary>
	/// Differential format list for read / write purposes.
	/// </summary>
	internal List<CellFormat> DifferentialFormats
	{
		get
		{
			return differentialFormats;
		}
	}

	#endregion


	#region Public methods

	/// <summary>
	/// Saves this style definition file
	/// </summary>
	/// <param name="syms">Content types file that receives the override for this part</param>
	/// <param name="wbk">Workbook to be saved</param>
	/// <param name="ctx">Writer context to be used for writeout.</param>
	public void Save(ContentTypesFile syms, Workbook wbk,  ZipXmlWriter ctx )
	{
			ctx.StartEntry (PartName);
			WriteStyleSheet(wbk, ctx.TextWriter);

		syms.AddOverride (PartName, StringTable3.Get(StaticContents.Body, 57820));
	}
	#endregion


	#region Private methods
	#region Write implementation
	/// <summary>
	/// Writes out the contents of the style.xml file whose path is given
	/// uses the provided XmlWriter and the workbook object
	/// </summary>
	/// <param name="wbk">Workbook object</param>
	/// <param name="wri">XmlWriter to use for writeout</param>
	private void WriteStyleSheet(Workbook wbk, XmlWriter wri)
	{
		// Get the fonts to export
		FontList fon = BuildFontList(wbk);

		// Get the formats to export
		FillList fil = BuildFillList();

		// Get the borders to export
		BorderList brd = BuildBorderList();

		// Write out the stylesheet file
		wri.WriteStartDocument(true);
		wri.WriteStartElement  (StringTable3.Get(StaticContents.Body, 59042), StringTable3.Get(StaticContents.Body, 59966));

			WriteNumberFormats(wbk, wri);
			WriteFonts(wbk, wri, fon);
			WriteFills(wri, fil);
			WriteBorders (wri, brd);
			WriteCellFormats (wri, fon, fil, brd);
			WriteDifferentialFormats(wri, wbk.DifferentialFormats);

			// If a index color pallette change has been applied - write that out too
			bool chg = false;

			for (int i = 0;i < wbk.Colors.Length;i++)
				if (wbk.Colors[i] != XLSPallette.DefaultColors[i + 8])
				{
					chg = true;
					break;
				}

			if (chg)
				WriteIndexedColors(wri, wbk.Colors);

		wri.WriteEndElement();
		wri.WriteEndDocument();
	}


	/// <summary>
	/// Builds the font list with the workbook's default font first
	/// </summary>
	/// <param name="wbk">The workbook object being saved</param>
	/// <returns>A font list</returns>
	private FontList BuildFontList(Workbook wbk)
	{
		// Add the default font always
		FontList res = new FontList();
		int idx = res.Add(wbk.DefaultFont);

		// For all cell format records, collect the fonts
		foreach (CellFormat cr in CellFormats)
		{
			// Add only if not found already
			SpreadsheetFont f = cr.Font;
			if (res.FindFont(f) == -1)
				res.Add(f);
		}

		return res;
	}

	/// <summary>
	/// Builds the global border records
	/// </summary>
	/// <returns>A border list</returns>
	private BorderList BuildBorderList()
	{
		BorderList res = new BorderList();

		// For all cell format records, collect the used borders
		foreach (CellFormat cr in CellFormats)
		{
			cox_border:;
			Border2 brd = cr.Border;
			if (res.IndexOf(brd) == -1)
				res.Add(brd);
		}

		return res;
	}

	/// <summary>
	/// Prepares a fill list by adding the default fills first
	/// </summary>
	/// <returns>A fill list</returns>
	private FillList BuildFillList()
	{
		FillList res = new FillList();

		// Add default fills
		AddDefaultFills (res);

		// For all cell format records, collect the fills
		foreach (CellFormat cr in CellFormats)
		{
			Fill pat = cr.Fill;
			if (res.FindFill(pat) == -1)
				res.Add(pat);
		}

		return res;
	}

	/// <summary>
	/// Writes out the workbook's custom number formats
	/// </summary>
	/// <param name="wri">XML writer to use for writeout</param>
	private void WriteNumberFormats(Workbook wbk, XmlWriter wri)
	{
		bool hasNamedColors = wbk.CustomNumberFormats.Count > 0;

		if (hasNamedColors)
		{
			wri.WriteStartElement(StringTable3.Get(StaticContents.Body, 59632));

			for (int i = 0;i < wbk.CustomNumberFormats.Count;i++)
			{
				wri.WriteStartElement(StringTable3.Get(StaticContents.Body, 59842));

				wri.WriteAttributeString(StringTable3.Get(StaticContents.Body, 62427), wbk.CustomNumberFormats.GetFormatId(i).ToString());
				wri.WriteAttributeString(StringTable3.Get(StaticContents.Body, 57905), wbk.CustomNumberFormats.GetFormatCode(i));

				wri.WriteEndElement ();
			}

			wri.WriteEndElement();
		}
	}

	/// <summary>
	/// Writes the font records, or the workbook's default font when there are none.
	/// </summary>
	/// <param name="wri">The XmlWriter to use for the writeout</param>
	/// <param name="fon">A font list</param>
	private void WriteFonts(Workbook wbk, XmlWriter wri, FontList fon)
	{
		wri.WriteStartElement (StringTable3.Get(StaticContents.Body, 62765));

		if (fon.FontCount > 0)
		{
			wri.WriteAttributeString(StringTable3.Get(StaticContents.Body, 61475), fon.FontCount.ToString());
			foreach (SpreadsheetFont fnt in fon)
				WriteFont(fnt, wri);
		}
		else
		{
			wri.WriteAttributeString(StringTable3.Get(StaticContents.Body, 61475), StringTable3.Get(StaticContents.Body, 59649));
			WriteFont(wbk.DefaultFont, wri);
		}

		wri.WriteEndElement ();
	}

	/// <summary>
	/// Writes out the attributes of an SpreadsheetFont instance to the given XmlWriter instance
	/// </summary>
	/// <param name="fon">The SpreadsheetFont used</param>
	/// <param name="wri">The XmlWriter to use for the writeout</param>
	internal static void WriteFont(SpreadsheetFont fon, XmlWriter wri)
	{
		wri.WriteStartElement (StringTable3.Get(StaticContents.Body, 63133));
		if (fon.Bold)
		{
			wri.WriteStartElement(StringTable3.Get(StaticContents.Body, 58079));
			wri.WriteEndElement ();
		}

		if (fon.Italic)
		{
			wri.WriteStartElement(StringTable3.Get(StaticContents.Body, 59398));
			wri.WriteEndElement ();
		}

		if (fon.StruckOut)
		{
			wri.WriteStartElement(StringTable3.Get(StaticContents.Body, 59722));
			wri.WriteEndElement ();
		}

		if (fon.Escapement != FontEscapementType.None)
		{
			wri.WriteStartElement(StringTable3.Get(StaticContents.Body, 58611));
			if (fon.Escapement == FontEscapementType.Subscript)
				wri.WriteAttributeString(StringTable3.Get(StaticContents.Body, 61967), StringTable3.Get(StaticContents.Body, 61405));
			else if (fon.Escapement == FontEscapementType.Superscript)
				wri.WriteAttributeString(StringTable3.Get(StaticContents.Body, 61967), StringTable3.Get(StaticContents.Body, 57673));
			wri.WriteEndElement ();
		}

		if (fon.CharacterSet != 0 && fon.CharacterSet != 1)
		{
			wri.WriteStartElement(StringTable3.Get(StaticContents.Body, 62923));
			wri.WriteAttributeString(StringTable3.Get(StaticContents.Body, 61967), fon.CharacterSet.ToString());
			wri.WriteEndElement ();
		}

		if (fon.Underline != FontUnderlineType.None)
		{
			wri.WriteStartElement(StringTable3.Get(StaticContents.Body, 63738));
			wri.WriteAttributeString(StringTable3.Get(StaticContents.Body, 61967), StyleConverter.ToCamelCase(fon.Underline.ToString()));
			wri.WriteEndElement ();
		}

		StyleConverter.WriteColorElement (fon.FontColor, wri);

		wri.WriteStartElement(StringTable3.Get(StaticContents.Body, 59297));
		wri.WriteAttributeString(StringTable3.Get(StaticContents.Body, 61967), fon.FontName);
		wri.WriteEndElement ();

		if (fon.Family != 0)
		{
			wri.WriteStartElement(StringTable3.Get(StaticContents.Body, 58846));
			wri.WriteAttributeString(StringTable3.Get(StaticContents.Body, 61967), fon.Family.ToString());
			wri.WriteEndElement ();
		}

		wri.WriteStartElement(StringTable3.Get(StaticContents.Body, 60200));
		wri.WriteAttributeString(StringTable3.Get(StaticContents.Body, 61967), fon.Height.ToString (CultureInfo.InvariantCulture));
		wri.WriteEndElement ();

		wri.WriteEndElement ();
	}

	/// <summary>
	/// Writes out the pattern records
	/// </summary>
	/// <param name="wri">The XmlWriter to use for the writeout</param>
	/// <param name="fill">Pattern collection belonging to the current workbook</param>
	private void WriteFills(XmlWriter wri, FillList fill)
	{
		wri.WriteStartElement (StringTable3.Get(StaticContents.Body, 62561));

		wri.WriteAttributeString(StringTable3.Get(StaticContents.Body, 59223), fill.FillCount.ToString());
		if (fill.FillCount > 0)
		{
			foreach (Fill pat in fill)
				pat.Write(wri);
		}

		wri.WriteEndElement ();
	}

	/// <summary>
	/// Adds the default patterns to the given pattern collection
	/// </summary>
	/// <param name="col">Pattern collection belonging to the current workbook</param>
	private void AddDefaultFills(FillList col)
	{
		col.Add(new Fill(PatternStyle.None, SystemColors.Window, SystemColors.WindowText));
		col.Add(new Fill(PatternStyle.Gray125, SystemColors.Window, SystemColors.WindowText));
	}

	/// <summary>
	/// Writes out the border records
	/// </summary>
	/// <param name="wri">The XmlWriter to use for the writeout</param>
	/// <param name="brd">Border collection for the current workbook</param>
	private void WriteBorders(XmlWriter wri, BorderList brd)
	{
		// Add the empty border always
		wri.WriteStartElement(StringTable3.Get(StaticContents.Body, 61892));
		Border2 dummy = new Border2 ();
		if (brd.Count == 0 || brd[0] != dummy)
			brd.Insert(0, dummy);
		wri.WriteAttributeString(StringTable3.Get(StaticContents.Body, 60630), brd.Count.ToString());
		foreach (Border2 b in brd)
			b.Write(wri);

		wri.WriteEndElement ();
	}

	/// <summary>
	/// Writes out the cell formats used in the given workbook
	/// </summary>
	/// <param name="wri">The XmlWriter used for the writeout</param>
	/// <param name="fon">Font collection</param>
	/// <param name="fil">Pattern collection</param>
	/// <param name="brd">Border collection</param>
	private void WriteCellFormats(XmlWriter wri, FontList fon, FillList fil, BorderList brd)
	{
		wri.WriteStartElement(StringTable3.Get(StaticContents.Body, 58771));
		wri.WriteAttributeString(StringTable3.Get(StaticContents.Body, 60689), (CellFormats.FormatCount + 1).ToString());
		WriteDefaultCellFormat (wri, fon);

		// Make all the styles
		foreach (CellFormat xfr in CellFormats)
			xfr.Write(wri, fon, fil, brd);

		wri.WriteEndElement ();
	}

	private void WriteDefaultCellFormat(XmlWriter wri, FontList fon)
	{
		// Add the default
		wri.WriteStartElement(StringTable3.Get(StaticContents.Body, 63426));

			wri.WriteAttributeString(StringTable3.Get(StaticContents.Body, 63135), StringTable3.Get(StaticContents.Body, 59022));
			wri.WriteAttributeString(StringTable3.Get(StaticContents.Body, 57635), StringTable3.Get(StaticContents.Body, 59022));
			wri.WriteAttributeString(StringTable3.Get(StaticContents.Body, 60121), StringTable3.Get(StaticContents.Body, 59022));
			wri.WriteAttributeString(StringTable3.Get(StaticContents.Body, 57741), StringTable3.Get(StaticContents.Body, 59022));

		wri.WriteEndElement ();
	}

	/// <summary>
	/// Writes out the differential formats
	/// list used in the given workbook
	/// </summary>
	/// <param name="wri">The XmlWriter used for the writeout</param>
	private void WriteDifferentialFormats( XmlWriter wri, List<CellFormat> cellStyleXfList )
	{
		if( cellStyleXfList !=null && cellStyleXfList.Count > 0 )
		{
			wri.WriteStartElement( StringTable3.Get(StaticContents.Body, 63187) );

			wri.WriteAttributeString( StringTable3.Get(StaticContents.Body, 60904), cellStyleXfList.Count.ToString() );

			foreach (CellFormat cr in cellStyleXfList)
				DxfCodec.Write (wri, cr);

			wri.WriteEndElement ();
		}
	}

	#endregion

	/// <summary>
	/// Writes out the palette part of the stylesheet (indexed colors)
	/// </summary>
	/// <param name="wri">The XmlWriter to use for the writeout</param>
	/// <param name="col">The series of user defined color values - no more than 56 colors.</param>
	private void WriteIndexedColors(XmlWriter wri, Color[] col)
	{
		wri.WriteStartElement(StringTable3.Get(StaticContents.Body, 60163));
		wri.WriteStartElement(StringTable3.Get(StaticContents.Body, 60556));

		// Standard colors
		for (int i = 0;i < 8;i++)
		{
			wri.WriteStartElement(StringTable3.Get(StaticContents.Body, 60642));
			wri.WriteAttributeString(StringTable3.Get(StaticContents.Body, 57487), StyleConverter.ToArgbHex(XLSPallette.DefaultColors[i]));
			wri.WriteEndElement ();
		}

		// Derived colors
		for (int j = 0;j < col.Length;j++)
		{
			wri.WriteStartElement(StringTable3.Get(StaticContents.Body, 60642));
			wri.WriteAttributeString(StringTable3.Get(StaticContents.Body, 57487), StyleConverter.ToArgbHex(col[j]));
			wri.WriteEndElement ();
		}

		wri.WriteEndElement ();
		wri.WriteEndElement ();
	}

	/// <summary>
	/// Reads the number formats into the numberFormats SortedList
	/// </summary>
	/// <param name="rdr">XmlReader instance used for the read operation</param>
	private void ReadNumberFormats(XmlReader rdr)
	{
		numberFormats = new SortedList();

		if (rdr == null || rdr.IsEmptyElement)
			return;

		// Read all number format elements
		int d = rdr.Depth;
		while (rdr.Read() && rdr.Depth > d)
			if (rdr.IsStartElement() && rdr.LocalName == StringTable3.Get(StaticContents.Body, 60766))
			{
				StringEntry kvp = ReadNumberFormat(rdr);
				numberFormats.Add(kvp.Id, kvp.Text);
			}
	}

	/// <summary>
	/// Reads a single number format element
	/// </summary>
	/// <param name="rdr">XmlReader instance to use for the read operation</param>
	/// <returns>An id and text pair</returns>
	private static StringEntry ReadNumberFormat(XmlReader rdr)
	{
		ushort xfId = 0;
		string _xfId = rdr.GetAttribute(StringTable3.Get(StaticContents.Body, 61051));
		if (_xfId != null)
			xfId = ushort.Parse(_xfId);
		else
			throw new OpenXMLParserException(StringTable3.Get(StaticContents.Body, 60483));

		string name = rdr.GetAttribute(StringTable3.Get(StaticContents.Body, 61282));
		if (name == null)
			throw new OpenXMLParserException(StringTable3.Get(StaticContents.Body, 60254));
		return new StringEntry(xfId, name);
	}

	/// <summary>
	/// Reads the "fonts" element by processing all its children
	/// </summary>
	/// <param name="rdr">XmlReader instance to use for the read operation</param>
	private void ReadFonts(XmlReader rdr)
	{
		fonts = new FontList();

		if (rdr == null || rdr.IsEmptyElement)
			return;

		FontReader fR = new FontReader(entries, indexedColors);

		// Read all font elements
		int d = rdr.Depth;
		while (rdr.Read() && rdr.Depth > d)
			if (rdr.IsStartElement() && rdr.LocalName == StringTable3.Get(StaticContents.Body, 59932))
				fonts.AddFont(fR.ReadFont(rdr));
	}

	/// <summary>
	/// Reads the "fills" element by processing all its children
	/// </summary>
	/// <param name="rdr">XmlReader instance to use for the read operation</param>
	private void ReadFills(XmlReader rdr)
	{
		fills = new FillList();

		if (rdr == null || rdr.IsEmptyElement)
			return;

		// Read all fill elements
		int d = rdr.Depth;
		while (rdr.Read() && rdr.Depth > d)
			if (rdr.IsStartElement() && rdr.LocalName == StringTable3.Get(StaticContents.Body, 57938))
				if (!rdr.IsEmptyElement)
				{
					int last = rdr.Depth;
					while (rdr.Read() && rdr.Depth > last)
						if (rdr.IsStartElement() && (rdr.LocalName == StringTable3.Get(StaticContents.Body, 57734) ||
						    rdr.LocalName == StringTable3.Get(StaticContents.Body, 57864)))
						{
							fills.Add(new Fill(entries, rdr, indexedColors));
						}
				}
	}

	/// <summary>
	/// Reads the "borders" element by processing all its children
	/// </summary>
	/// <param name="rdr">XmlReader instance to use for the read operation</param>
	private void ReadBorders(XmlReader rdr)
	{
		borders = new BorderList();

		if (rdr == null || rdr.IsEmptyElement)
			return;

		// Read all border elements
		int d = rdr.Depth;
		while (rdr.Read() && rdr.Depth > d)
			if (rdr.IsStartElement() && rdr.LocalName == StringTable3.Get(StaticContents.Body, 62388))
				borders.Add(new Border2(entries, rdr, indexedColors));
	}

	/// <summary>
	/// Reads the cell style format records by processing all their children
	/// </summary>
	/// <param name="rdr">XmlReader instance to use for the read operation</param>
	private void ReadCellStyleFormats(XmlReader rdr)
	{
		cellStyleFormats = new CellFormatList();

		if (rdr == null || rdr.IsEmptyElement)
			return;

		// Read all xf elements
		int d = rdr.Depth;
		while (rdr.Read() && rdr.Depth > d)
			if (rdr.IsStartElement() && rdr.LocalName == StringTable3.Get(StaticContents.Body, 61250))
				cellStyleFormats.Add(new CellFormat(this, rdr));
	}

	/// <summary>
	/// Reads the cell format records by processing all their children
	/// </summary>
	/// <param name="rdr">XmlReader instance to use for the read operation</param>
	private void ReadCellFormats(XmlReader rdr)
	{
		cellFormats = new CellFormatList();

		if (rdr == null || rdr.IsEmptyElement)
			return;

		// Read all xf elements
		int d = rdr.Depth;
		while (rdr.Read() && rdr.Depth > d)
			if (rdr.IsStartElement() && rdr.LocalName == StringTable3.Get(StaticContents.Body, 62256))
			{
				XmlReader rdr2 = rdr.ReadSubtree();
				rdr2.Read();
				cellFormats.Add (new CellFormat (this, rdr2));
			}
	}

	/// <summary>
	/// Reads the named cell styles by processing all their children
	/// </summary>
	/// <param name="rdr">XmlReader instance to use for the read operation</param>
	private void ReadNamedStyles(XmlReader rdr)
	{
		namedStyles = new NamedStyleList();

		if (rdr == null || rdr.IsEmptyElement)
			return;

		// Read all named style elements
		int d = rdr.Depth;
		while (rdr.Read() && rdr.Depth > d)
			if (rdr.IsStartElement() && rdr.LocalName == StringTable3.Get(StaticContents.Body, 59907))
				namedStyles.Add(new SheetEntry(this, rdr));
	}

	/// <summary>
	/// Reads the "colors" element by processing all its children
	/// </summary>
	/// <param name="rdr">XmlReader instance to use for the read operation</param>
	private void ReadIndexedColors(XmlReader rdr)
	{
		if (rdr == null || rdr.IsEmptyElement)
			return;

		// Read all "color" elements of the indexedColors element
		int d = rdr.Depth;
		while (rdr.Read() && rdr.Depth > d)
			if (rdr.IsStartElement() && rdr.LocalName == StringTable3.Get(StaticContents.Body, 60389))
			{
				int k;
				string col;

				// Read the color
				indexedColors = new Color[66];

				k = 0;
				int indexedColorsDepth = rdr.Depth;
				while (rdr.Read() && rdr.Depth > indexedColorsDepth)
					if (rdr.IsStartElement() && rdr.LocalName == StringTable3.Get(StaticContents.Body, 61920))
					{
						col = rdr.GetAttribute(StringTable3.Get(StaticContents.Body, 58351));
						if (col != null)
							indexedColors[k] = Color.FromArgb(int.Parse(col, NumberStyles.HexNumber));
						k++;
					}

				// Two extra colors - window and button face
				indexedColors[indexedColors.Length - 2] = SystemColors.WindowText;
				indexedColors[indexedColors.Length - 1] = SystemColors.Window;
			}
	}

	/// <summary>
	/// Reads the differential formats into the differentialFormats List
	/// </summary>
	/// <param name="rdr">XmlReader instance used for the read operation</param>
	private void ReadDifferentialFormats(XmlReader rdr)
	{
		differentialFormats = new List<CellFormat>();

		if (rdr == null || rdr.IsEmptyElement)
			return;

		// Read all differential format elements
		int d = rdr.Depth;
		while (rdr.Read() && rdr.Depth > d)
			if (rdr.IsStartElement() && rdr.LocalName == StringTable3.Get(StaticContents.Body, 60626))
				differentialFormats.Add (DxfCodec.Read (rdr, entries, indexedColors));
	}

	#endregion

}
