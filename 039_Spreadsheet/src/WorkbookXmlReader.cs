/*
 * Loads an XML spreadsheet document whose root element is Workbook, from a file or a stream, and
 * rebuilds it as a Workbook with document properties, protection flags, named styles, and for each
 * Worksheet element its page setup, view options, defined names, columns, rows, merged cells and
 * cell values. A constructor must run first: it parses the whole document into memory and
 * registers the namespace prefixes that every later XPath query relies on. ReadWorkbook first
 * resolves all Style elements into a dictionary keyed by style ID. It then passes that dictionary
 * to ReadWorksheet for each sheet, where ApplyStyle copies a resolved style onto a column, row,
 * cell or merged range. The static helpers turn attribute text into dates, flags and number format
 * types.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Text;
using System.Xml;
using Bytescout.Spreadsheet;
using Bytescout.Spreadsheet.COM;

/// <summary>
/// Represents an XML spreadsheet reader.
/// </summary>
class WorkbookXmlReader : IDisposable
{
    /// <summary>
    /// XML document.
    /// </summary>
    private readonly XmlDocument _doc = null;

    /// <summary>
    /// File namespaces.
    /// </summary>
    private XmlNamespaceManager _ns = null;

    /// <summary>
    /// Initializes a new instance of the <see cref="WorkbookXmlReader"/> class.
    /// </summary>
    /// <param name="fileName">Name of the file.</param>
    public WorkbookXmlReader(string fileName)
    {
        // Each constructor builds its own document, so an instance is bound to one source that
        // ReadWorkbook reads without changing it.
        _doc = new XmlDocument();
        // With no resolver set, external resources that the document references, such as a DTD,
        // are not fetched during loading.
        _doc.XmlResolver = null;
        // The whole file is parsed here, so malformed XML surfaces as an XmlException from this
        // constructor, before the root check.
        _doc.Load(fileName);

        // Name is the qualified name, so the root must be exactly Workbook with no prefix; a
        // missing root gives null, which also fails the comparison and throws.
        if (_doc.DocumentElement?.Name != "Workbook")
            throw new SpreadsheetException("Invalid XLSX file.");

        // The manager shares the document's name table, so XPath lookups compare the same interned
        // names.
        _ns = new XmlNamespaceManager(_doc.NameTable);
        // Every XPath query in this class uses these prefixes; s and ss are bound to the same
        // namespace, so either prefix selects the same elements and attributes.
        _ns.AddNamespace("s", "urn:schemas-microsoft-com:office:spreadsheet");
        _ns.AddNamespace("o", "urn:schemas-microsoft-com:office:office");
        _ns.AddNamespace("x", "urn:schemas-microsoft-com:office:excel");
        _ns.AddNamespace("ss", "urn:schemas-microsoft-com:office:spreadsheet");
        _ns.AddNamespace("html", "http://www.w3.org/TR/REC-html40");
    }

	/// <summary>
	/// Initializes a new instance of the <see cref="WorkbookXmlReader"/> class.
	/// </summary>
	/// <param name="stream">Stream containing the XML content of the new worksheet.</param>
	public WorkbookXmlReader(Stream stream)
	{
		// This is the same setup as the file constructor, but the content comes from a stream
		// instead of a path.
		_doc = new XmlDocument();
		_doc.XmlResolver = null;

		// The stream is read to its end as text, decoded as UTF-8 unless a byte order mark says
		// otherwise, and the resulting string is handed to LoadXml.
		StreamReader reader = new StreamReader(stream, Encoding.UTF8);
		_doc.LoadXml(reader.ReadToEnd());

		// The same root rule as in the file constructor applies, with a message about content
		// rather than a file.
		if (_doc.DocumentElement?.Name != "Workbook")
			throw new SpreadsheetException("Invalid XLSX content.");

		// The prefixes are registered the same way as in the file constructor, so both loading
		// paths feed the same queries.
		_ns = new XmlNamespaceManager(_doc.NameTable);
		_ns.AddNamespace("s", "urn:schemas-microsoft-com:office:spreadsheet");
		_ns.AddNamespace("o", "urn:schemas-microsoft-com:office:office");
		_ns.AddNamespace("x", "urn:schemas-microsoft-com:office:excel");
		_ns.AddNamespace("ss", "urn:schemas-microsoft-com:office:spreadsheet");
		_ns.AddNamespace("html", "http://www.w3.org/TR/REC-html40");
	}

	/// <inheritdoc />
	public void Dispose()
    {
    }

    /// <summary>
    /// Reads the XML content into a <see cref="Workbook"/>.
    /// </summary>
    /// <param name="spreadsheet">Owner spreadsheet.</param>
    /// <returns>New instance of <see cref="Workbook"/> class.</returns>
    public Workbook ReadWorkbook(Spreadsheet spreadsheet)
    {
        // Worksheets are appended to this workbook in document order near the end of the method.
        Workbook workbook = new Workbook(spreadsheet);
        // Document properties are optional; when the element is absent, every property keeps the
        // value the new Workbook gave it.
        XmlNode node = _doc.SelectSingleNode("/s:Workbook/s:DocumentProperties", _ns);
        if (node != null)
        {
            // A missing child yields null through the ?. chain, so the property is set to null
            // rather than left untouched.
            workbook.Properties.Title = node.SelectSingleNode("s:Title", _ns)?.InnerText;
            workbook.Properties.Subject = node.SelectSingleNode("s:Subject", _ns)?.InnerText;
            workbook.Properties.Author = node.SelectSingleNode("s:Author", _ns)?.InnerText;
            workbook.Properties.Keywords = node.SelectSingleNode("s:Keywords", _ns)?.InnerText;
            // The Description element feeds Comments.
            workbook.Properties.Comments = node.SelectSingleNode("s:Description", _ns)?.InnerText;
            workbook.Properties.LastAuthor = node.SelectSingleNode("s:LastAuthor", _ns)?.InnerText;
            // An absent or empty Created element gives the fixed fallback date from
            // ParseDateOrDefault; text that is present but is not a date throws FormatException.
            workbook.Properties.CreateDateTime = ParseDateOrDefault(node.SelectSingleNode("s:Created", _ns)?.InnerText);
        }

        node = _doc.SelectSingleNode("/s:Workbook/x:ExcelWorkbook", _ns);
        if (node != null)
        {
            // ParseFlag accepts true or false in any case, or 1; anything else, including a
            // missing element, clears the protection flag.
            workbook.ProtectStructure = ParseFlag(node.SelectSingleNode("x:ProtectStructure", _ns)?.InnerText);
            workbook.ProtectWindows = ParseFlag(node.SelectSingleNode("x:ProtectWindows", _ns)?.InnerText);
        }

        // Resolved styles are keyed by their s:ID attribute and filled in document order, so a
        // style can only inherit from a parent that appears earlier in the file.
        Dictionary<string, Cell2> styles = new Dictionary<string, Cell2>();
        XmlNodeList nodeList = _doc.SelectNodes("/s:Workbook/s:Styles/s:Style", _ns);
        if (nodeList != null)
        {
            // This holds the style whose ID is Default once it has been read; styles listed before
            // it see null and get no default fallback.
            Cell2 defaultStyle = null;
            foreach (XmlNode n in nodeList)
            {
                Cell2 style = new Cell2();

                // The ID is kept in Text and later used as the dictionary key, so it is also the
                // lookup ID for columns, rows and cells.
                style.Text = n.Attributes?["s:ID"]?.Value;
                style.Name = n.Attributes?["s:Name"]?.Value;

                // A parent ID that is unknown at this point leaves parent null without error, and
                // the style then falls back to Default instead.
                string parentId = n.Attributes?["s:Parent"]?.Value;
                Cell2 parent = null;
                if (parentId != null)
                {
                    styles.TryGetValue(parentId, out parent);
                }

                // Each part of the style is resolved in this order: its own element, then the
                // parent's value, then the Default style's value. Inside an own element, each
                // missing attribute is filled from Default, not from the parent.
                XmlNode xmlNode = n.SelectSingleNode("s:Alignment", _ns);
                if (xmlNode != null)
                {
                    // For example, an Alignment with only Horizontal set takes Vertical, Indent
                    // and WrapText from Default as strings; if no Default has been read yet, those
                    // arguments are null.
                    style.Alignment = new CellAlignment(
                        xmlNode.Attributes?["s:Vertical"]?.Value ?? defaultStyle?.Alignment.Vertical.ToString(),
                        xmlNode.Attributes?["s:Horizontal"]?.Value ?? defaultStyle?.Alignment.Horizontal.ToString(),
                        xmlNode.Attributes?["s:Indent"]?.Value ?? defaultStyle?.Alignment.IndentLevel.ToString(),
                        xmlNode.Attributes?["s:WrapText"]?.Value ?? defaultStyle?.Alignment.WrapText.ToString());
                }
                else if (parent?.Alignment != null)
                    style.Alignment = parent.Alignment;
                else
                    style.Alignment = defaultStyle?.Alignment;

                // Borders are taken as a whole: if the style lists any Border element, the
                // parent's and Default's borders are ignored entirely rather than merged side by
                // side.
                XmlNodeList subNodeList = n.SelectNodes("s:Borders/s:Border", _ns);
                if ((subNodeList != null) && (subNodeList.Count > 0))
                {
                    style.Borders = new List<CellBorder>();
                    foreach (XmlNode subNode in subNodeList)
                    {
                        CellBorder border = new CellBorder(
                            subNode.Attributes?["s:Position"]?.Value,
                            subNode.Attributes?["s:LineStyle"]?.Value,
                            subNode.Attributes?["s:Weight"]?.Value,
                            subNode.Attributes?["s:Color"]?.Value);
                        style.Borders.Add(border);
                    }
                }
                else if (parent?.Borders != null)
                    style.Borders = parent.Borders;
                else
                    style.Borders = defaultStyle?.Borders;

                // Font attributes fall back to Default one by one. The color falls back to black
                // when neither the element nor Default provides one. The Default size is written
                // with the invariant culture so that it parses back the same way.
                xmlNode = n.SelectSingleNode("s:Font", _ns);
                if (xmlNode != null)
                {
                    style.Font = new CellFont(
                        xmlNode.Attributes?["s:FontName"]?.Value ?? defaultStyle?.Font.FontName,
                        xmlNode.Attributes?["x:CharSet"]?.Value ?? defaultStyle?.Font.CharSet.ToString(),
                        xmlNode.Attributes?["x:Family"]?.Value ?? defaultStyle?.Font.FontFamily,
                        xmlNode.Attributes?["s:Size"]?.Value ?? defaultStyle?.Font.FontSize.ToString(CultureInfo.InvariantCulture),
                        xmlNode.Attributes?["s:Color"]?.Value ?? ColorTranslator.ToHtml(defaultStyle?.Font.FontColor ?? Color.Black),
                        xmlNode.Attributes?["s:Bold"]?.Value ?? defaultStyle?.Font.Bold.ToString(),
                        xmlNode.Attributes?["s:Italic"]?.Value ?? defaultStyle?.Font.Italic.ToString(),
                        xmlNode.Attributes?["s:Underline"]?.Value ?? defaultStyle?.Font.Underline.ToString());
                    // After construction, an empty font name or a zero size is replaced from the
                    // workbook's DefaultFont. For example, a Font with only Bold set and no
                    // Default style ends up with the workbook font name and DefaultFont.Height.
                    if (string.IsNullOrEmpty(style.Font.FontName))
                        style.Font.FontName = workbook.DefaultFont.FontName;
                    if (style.Font.FontSize == 0)
                        style.Font.FontSize = workbook.DefaultFont.Height;
                }
                else if (parent?.Font != null)
                    style.Font = parent.Font;
                else
                    style.Font = defaultStyle?.Font;

                xmlNode = n.SelectSingleNode("s:Interior", _ns);
                // An Interior element with no attributes counts as absent, so the style inherits
                // its fill from the parent or from Default. Missing color attributes fall back to
                // Default's colors, or to a white foreground and a black background when Default
                // has no fill.
                if ((xmlNode != null) && (xmlNode.Attributes.Count > 0))
                {
                    style.Fill = new CellFill(
                        (xmlNode.Attributes["s:Color"])?.Value ?? ColorTranslator.ToHtml(defaultStyle?.Fill?.ForegroundColor ?? Color.White),
                        (xmlNode.Attributes["s:OverlayColor"])?.Value ?? ColorTranslator.ToHtml(defaultStyle?.Fill?.BackgroundColor ?? Color.Black),
                        (xmlNode.Attributes["s:Pattern"])?.Value ?? defaultStyle?.Fill?.Pattern.ToString());
                }
                else if (parent?.Fill != null)
                    style.Fill = parent.Fill;
                else
                    style.Fill = defaultStyle?.Fill;

                // Number format follows the same order as the other parts: own element, then
                // parent, then Default.
                xmlNode = n.SelectSingleNode("s:NumberFormat", _ns);
                if (xmlNode != null)
                    style.NumberFormat = xmlNode.Value;
                else if (parent?.NumberFormat != null)
                    style.NumberFormat = parent.NumberFormat;
                else
                    style.NumberFormat = defaultStyle?.NumberFormat;

                // Dictionary.Add throws ArgumentException on a repeated ID and
                // ArgumentNullException when the ID attribute is missing, so every style needs a
                // unique s:ID.
                styles.Add(style.Text, style);
                // Default is recognized only by this exact, case-sensitive ID, and it only affects
                // styles that come after it.
                if (style.Text == "Default")
                    defaultStyle = style;
            }
        }

        // Each Worksheet element gets a fresh sheet added to the workbook before it is read, so
        // sheet order matches document order; an empty match list adds no sheets.
        nodeList = _doc.SelectNodes("/s:Workbook/s:Worksheet", _ns);
        if (nodeList == null)
            throw new SpreadsheetException("Workbook should contain at least one sheet.");

        for (int i = 0; i < nodeList.Count; i++)
            ReadWorksheet(workbook, nodeList[i], workbook.Worksheets.Add(), styles);

        return workbook;
    }

    /// <summary>
    /// Export Sheet data into Workbook.
    /// </summary>
    /// <param name="workbook">Workbook.</param>
    /// <param name="node">Sheet XML node.</param>
    /// <param name="worksheet">Sheet.</param>
    /// <param name="styles">Collection of styles.</param>
    public void ReadWorksheet(
        Workbook workbook,
        XmlNode node,
        Worksheet worksheet,
        Dictionary<string, Cell2> styles)
    {
        // Without an s:Name attribute, the sheet keeps whatever name Worksheets.Add gave it.
        string sheetName = node.Attributes?["s:Name"]?.Value;
        if (sheetName != null)
            worksheet.Name = sheetName;

        // Page setup values are multiplied by 72 before being stored; for example, a Left margin
        // of 0.75 becomes 54. A value that is present but not numeric throws FormatException.
        XmlNode pageSetupNode = node.SelectSingleNode("s:WorksheetOptions/s:PageSetup", _ns);
        if (pageSetupNode != null)
        {
			XmlNode headerNode = pageSetupNode.SelectSingleNode("x:Header", _ns);

			if (headerNode != null)
				worksheet.PageSetup.HeaderMargin = double.Parse(headerNode.Value, CultureInfo.InvariantCulture) * 72;

			XmlNode footerNode = pageSetupNode.SelectSingleNode("x:Footer", _ns);

			if (footerNode != null)
				worksheet.PageSetup.FooterMargin = double.Parse(footerNode.Value, CultureInfo.InvariantCulture) * 72;

			XmlNode marginNode = pageSetupNode.SelectSingleNode("x:Margin", _ns);

			if (marginNode != null)
			{
				// Each side is optional and set on its own; a side without an attribute keeps the
				// sheet's current margin.
				string value = marginNode.Attributes?["x:Left"]?.Value;

				if (value != null)
					worksheet.PageSetup.LeftMargin = double.Parse(value, CultureInfo.InvariantCulture) * 72;

				value = marginNode.Attributes?["x:Top"]?.Value;

				if (value != null)
					worksheet.PageSetup.TopMargin = double.Parse(value, CultureInfo.InvariantCulture) * 72;

				value = marginNode.Attributes?["x:Right"]?.Value;

				if (value != null)
					worksheet.PageSetup.RightMargin = double.Parse(value, CultureInfo.InvariantCulture) * 72;

				value = marginNode.Attributes?["x:Bottom"]?.Value;

				if (value != null)
					worksheet.PageSetup.BottomMargin = double.Parse(value, CultureInfo.InvariantCulture) * 72;
			}
        }

		// The presence of the element alone turns on fit-to-page; its content is not read.
		XmlNode fitToPageNode = node.SelectSingleNode("x:FitToPage", _ns);
		if (fitToPageNode != null)
		{
			worksheet.PageSetup.FitToPage = true;
		}

        // Print settings are looked up directly under the Worksheet element, and each one is
        // optional.
        XmlNode printNode = node.SelectSingleNode("x:Print", _ns);
        if (printNode != null)
        {
            XmlNode paperSizeNode = printNode.SelectSingleNode("x:PaperSizeIndex", _ns);
            // The number is parsed as an int, narrowed to ushort and then cast to the paper size
            // enum. The ushort cast keeps only the low 16 bits unless overflow checking is
            // enabled, and a number with no matching enum member is still stored.
            if (paperSizeNode != null)
                worksheet.PageSetup.PaperSize =
                    (Bytescout.Spreadsheet.Constants.PaperSize)(ushort)int.Parse(paperSizeNode.InnerText, CultureInfo.InvariantCulture);

            // Scale feeds Zoom under the same parse-and-narrow rule.
            XmlNode zoomNode = printNode.SelectSingleNode("x:Scale", _ns);
            if (zoomNode != null)
                worksheet.PageSetup.Zoom = (ushort)int.Parse(zoomNode.InnerText, CultureInfo.InvariantCulture);

            XmlNode resolutionHorizontalNode = printNode.SelectSingleNode("x:HorizontalResolution", _ns);
            if (resolutionHorizontalNode != null)
                worksheet.PageSetup.PrintQualityHorizontal =
                    (ushort)int.Parse(resolutionHorizontalNode.InnerText, CultureInfo.InvariantCulture);

            XmlNode resolutionVerticalNode = printNode.SelectSingleNode("x:VerticalResolution", _ns);
            if (resolutionVerticalNode != null)
                worksheet.PageSetup.PrintQualityVertical =
                    (ushort)int.Parse(resolutionVerticalNode.InnerText, CultureInfo.InvariantCulture);
        }

        // The parsed integer is cast to uint, so in an unchecked context a negative value wraps to
        // a large number.
        XmlNode selectedSheetNode = node.SelectSingleNode("s:Selected", _ns);
        if (selectedSheetNode != null)
            worksheet.ViewOptions.SelectedSheet = (uint)int.Parse(selectedSheetNode.InnerText, CultureInfo.InvariantCulture);

        // Only the presence of DisplayGridlines is tested: any such element, whatever its content,
        // hides grid lines.
        XmlNode noShowGridLinesNode = node.SelectSingleNode("x:DisplayGridlines", _ns);
        if (noShowGridLinesNode != null)
            worksheet.ViewOptions.ShowGridLines = false;

        // The attribute is selected through the ss prefix, which maps to the same namespace as s.
        // When the attribute is absent, rows without their own Height get 15 points.
        XmlNode defaultRowHeightNode = node.SelectSingleNode("s:Table/@ss:DefaultRowHeight", _ns);
        float defaultRowHeight = (defaultRowHeightNode != null)
            ? float.Parse(defaultRowHeightNode.Value, CultureInfo.InvariantCulture)
            : 15f;

        // Defined names are added to the workbook-wide Names collection, not to the sheet, so the
        // same name defined on two sheets reaches Names.Add twice.
        XmlNodeList namesNodeList = node.SelectNodes("x:DefinedNames/x:DefinedName", _ns);
        for (int i = 0; (namesNodeList != null) && (i < namesNodeList.Count); i++)
        {
            XmlNode n = namesNodeList[i];
            string name = n.Attributes?["s:Name"]?.Value;
            string refersTo = n.Attributes?["s:RefersTo"]?.Value;
            workbook.Names.Add(name, refersTo);
        }

        // The s:Index attribute is 1-based and is converted to 0-based; a column without it
        // follows the previous column.
        XmlNodeList columnsNodeList = node.SelectNodes("s:Table/s:Column", _ns);
        if (columnsNodeList != null)
        {
            int columnIndex = -1;
            foreach (XmlNode n in columnsNodeList)
            {
                string index = n.Attributes?["s:Index"]?.Value;
                // For example, columns with Index 3, then none, then none land at 2, 3 and 4. A
                // first column without an index lands at 0 because the counter starts at -1. This
                // int.Parse uses the current culture.
                columnIndex = (index != null) ? int.Parse(index) - 1 : columnIndex + 1;

                // The width is scaled by 0.9350 before it is stored, so a width of 100 becomes
                // 93.5.
                string width = n.Attributes?["s:Width"]?.Value;
                if (width != null)
                    worksheet.Columns[columnIndex].WidthInPoints =
                        float.Parse(width, CultureInfo.InvariantCulture) * 0.9350;

                string styleId = n.Attributes?["s:StyleID"]?.Value;
                if (styleId != null)
                {
                    // An ID that was not defined under Styles makes the indexer throw
                    // KeyNotFoundException.
                    Cell2 style = styles[styleId];
                    ApplyStyle(style, worksheet.Columns[columnIndex]);
                }
            }
        }

        // A null result ends the method; an empty list simply runs no iterations.
        XmlNodeList rowsNodeList = node.SelectNodes("s:Table/s:Row", _ns);

        if (rowsNodeList == null)
            return;

        // Row positions follow the same 1-based s:Index rule as columns, and an unindexed row
        // follows the previous one.
        int rowIndex = -1;
        foreach (XmlNode n in rowsNodeList)
        {
            string index = n.Attributes?["s:Index"]?.Value;
            rowIndex = (index != null) ? int.Parse(index) - 1 : rowIndex + 1;

            string height = n.Attributes?["s:Height"]?.Value;
            // A height is set on every listed row, using the table default when the row gives
            // none.
            worksheet.Rows[rowIndex].HeightInPoints = (height != null)
                ? float.Parse(height, CultureInfo.InvariantCulture)
                : defaultRowHeight;

            string styleId = n.Attributes?["s:StyleID"]?.Value;
            if (styleId != null)
            {
                Cell2 style = styles[styleId];
                // Row styles go to the row object, and ApplyStyle uses whichever format interfaces
                // that object implements.
                ApplyStyle(style, worksheet.Rows[rowIndex]);
            }

            XmlNodeList rowCellsNodeList = n.SelectNodes("s:Cell", _ns);
            if (rowCellsNodeList != null)
            {
                // The column counter restarts for each row, and cells follow the same Index rule
                // as rows and columns.
                int columnIndex = -1;
                foreach (XmlNode c in rowCellsNodeList)
                {
                    index = c.Attributes?["s:Index"]?.Value;
                    columnIndex = (index != null) ? int.Parse(index) - 1 : columnIndex + 1;

                    // The top-left cell is fetched before any merge, and values and number formats
                    // always go to this cell.
                    Cell cell = worksheet[rowIndex, columnIndex];
                    Range mergeAcrossRange = null;
                    // A missing merge attribute counts as 0. For example, a cell at row 4, column
                    // 1 with MergeAcross 2 and MergeDown 1 merges the range from (4,1) to (5,3).
                    int across = int.Parse(c.Attributes?["s:MergeAcross"]?.Value ?? "0");
                    int down = int.Parse(c.Attributes?["s:MergeDown"]?.Value ?? "0");
                    if ((across != 0) || (down != 0))
                    {
                        mergeAcrossRange = worksheet.Range(rowIndex, columnIndex, rowIndex + down, columnIndex + across);
                        mergeAcrossRange.Merge();
                    }

                    // Skipping the merged columns places the next unindexed cell after the merged
                    // area; in the example above, it lands in column 4.
                    columnIndex = columnIndex + across;

                    styleId = c.Attributes?["s:StyleID"]?.Value;
                    if (styleId != null)
                    {
                        Cell2 style = styles[styleId];
                        // When the cell is merged, the style is applied to the whole range so that
                        // borders and fill cover it; otherwise it goes to the single cell.
                        ApplyStyle(style, (object)mergeAcrossRange ?? cell);
                        // A recognized format name sets the cell's value data type; any other
                        // string, such as a custom pattern, is stored verbatim as the number
                        // format string.
                        if (style.NumberFormat != null)
                        {
                            Bytescout.Spreadsheet.Constants.NumberFormatType type = ParseNumberFormatType(style.NumberFormat);
                            if (type == Bytescout.Spreadsheet.Constants.NumberFormatType.Unknown)
                                cell.NumberFormatString = style.NumberFormat;
                            else
                                cell.ValueDataTypeByNumberFormatString = type;
                        }
                    }

                    XmlNode dataNode = c.SelectSingleNode("s:Data", _ns);
                    // Data text is trimmed, and empty or whitespace-only data leaves the cell
                    // without a value.
                    string data = dataNode?.InnerText.Trim();
                    if ((dataNode != null) && (data?.Length > 0))
                    {
                        string type = dataNode.Attributes?["s:Type"]?.Value;
                        if (type != null)
                        {
                            // Number accepts a decimal point, a leading sign and an exponent in
                            // invariant form, so 1.5E-3 parses while 1,000 throws FormatException.
                            // DateTime uses invariant parsing. Any other type, such as String or
                            // Boolean, is stored as the trimmed text.
                            switch (type)
                            {
                                case "Number":
                                    cell.ValueAsDouble = double.Parse(
                                        data,
                                        NumberStyles.AllowDecimalPoint | NumberStyles.AllowLeadingSign | NumberStyles.AllowExponent,
                                        CultureInfo.InvariantCulture);
                                    break;
                                case "DateTime":
                                    cell.ValueAsDateTime = DateTime.Parse(data, CultureInfo.InvariantCulture);
                                    break;
                                default:
                                    cell.Value = data;
                                    break;
                            }
                        }
                        else
                            cell.Value = data;
                    }
                }
            }
        }
    }
    
    /// <summary>
    /// Applies style.
    /// </summary>
    /// <param name="style">Style to apply.</param>
    /// <param name="format">Format to initialize.</param>
    internal void ApplyStyle(Cell2 style, object format)
    {
        // Three casts are tested independently, so a target that implements several of these
        // interfaces receives each matching section, and a target that implements none is left
        // unchanged. Inside each section, a null style part is skipped and the target keeps its
        // existing setting.
        IFontFormat fontFormat = format as IFontFormat;
        if (fontFormat != null)
        {
            if (style.Font != null)
            {
                // Only the RGB components are passed, so any alpha in the font color is dropped;
                // any nonzero Underline value becomes true.
                fontFormat.SetFontProperties(
                    style.Font.FontName,
                    style.Font.Bold,
                    style.Font.Italic,
                    style.Font.Underline != 0,
                    style.Font.FontSize,
                    style.Font.FontColor.R,
                    style.Font.FontColor.G,
                    style.Font.FontColor.B);
            }
        }

        IExtFormat extFormat = format as IExtFormat;
        if (extFormat != null)
        {
            if(style.Alignment != null)
            {
                extFormat.AlignmentHorizontal = style.Alignment.ToSpreadsheetHorizontal();
                extFormat.AlignmentVertical = style.Alignment.ToSpreadsheetVertical();
                // The indent level is narrowed to a byte.
                extFormat.Indent = (byte)style.Alignment.IndentLevel;
                extFormat.Wrap = style.Alignment.WrapText;
            }

            if (style.Borders != null)
            {
                // Borders are applied in list order, so a later border for the same side
                // overwrites an earlier one, and positions not handled below are ignored.
                foreach (CellBorder border in style.Borders)
                {
                    switch (border.Position)
                    {
                        case CellBorder.BorderPositions.Left:
                            extFormat.LeftBorderStyle = border.ToSpreadsheetLineStyle();
                            extFormat.LeftBorderColor = border.BorderColor;
                            break;
                        case CellBorder.BorderPositions.Top:
                            extFormat.TopBorderStyle = border.ToSpreadsheetLineStyle();
                            extFormat.TopBorderColor = border.BorderColor;
                            break;
                        case CellBorder.BorderPositions.Right:
                            extFormat.RightBorderStyle = border.ToSpreadsheetLineStyle();
                            extFormat.RightBorderColor = border.BorderColor;
                            break;
                        case CellBorder.BorderPositions.Bottom:
                            extFormat.BottomBorderStyle = border.ToSpreadsheetLineStyle();
                            extFormat.BottomBorderColor = border.BorderColor;
                            break;
                        // Both diagonal positions share one style and color, so when both are
                        // present the later one sets them. Each turns on its own direction flag,
                        // and neither clears the other.
                        case CellBorder.BorderPositions.DiagonalLeft:
                            extFormat.DiagonalBorderStyle = border.ToSpreadsheetLineStyle();
                            extFormat.DiagonalBorderColor = border.BorderColor;
                            extFormat.IsDiagonalDownLine = true;
                            break;
                        case CellBorder.BorderPositions.DiagonalRight:
                            extFormat.DiagonalBorderStyle = border.ToSpreadsheetLineStyle();
                            extFormat.DiagonalBorderColor = border.BorderColor;
                            extFormat.IsDiagonalUpLine = true;
                            break;
                    }
                }
            }

            if (style.Fill != null)
            {
                extFormat.FillPattern = style.Fill.ToSpreadsheetPattern();
                extFormat.FillPatternForeColor = style.Fill.ForegroundColor;
                extFormat.FillPatternBackColor = style.Fill.BackgroundColor;
            }
        }

        IRange range = format as IRange;
        if (range != null)
        {
            if (style.Font != null)
            {
                // A new FontStyle is Regular, and each flag is OR'd in; for example, Bold and
                // Underline together give Bold | Underline.
                System.Drawing.FontStyle fontStyle = new System.Drawing.FontStyle();
                fontStyle |= style.Font.Bold ? System.Drawing.FontStyle.Bold : 0;
                fontStyle |= style.Font.Italic ? System.Drawing.FontStyle.Italic : 0;
                fontStyle |= (style.Font.Underline != 0) ? System.Drawing.FontStyle.Underline : 0;

                // A System.Drawing.Font is built from the name and size, and its constructor
                // throws ArgumentException for a size that is not positive.
                range.Font = new System.Drawing.Font(style.Font.FontName, style.Font.FontSize, fontStyle);
                // The color is rebuilt as fully opaque from the RGB parts.
                range.FontColor = Color.FromArgb(style.Font.FontColor.R, style.Font.FontColor.G, style.Font.FontColor.B);
            }

            if (style.Alignment != null)
            {
                range.AlignmentHorizontal = style.Alignment.ToSpreadsheetHorizontal();
                range.AlignmentVertical = style.Alignment.ToSpreadsheetVertical();
                range.Indent = (byte)style.Alignment.IndentLevel;
                range.Wrap = style.Alignment.WrapText;
            }

            if (style.Borders != null)
            {
                foreach (CellBorder border in style.Borders)
                {
                    switch (border.Position)
                    {
                        case CellBorder.BorderPositions.Left:
                            range.LeftBorderStyle = border.ToSpreadsheetLineStyle();
                            range.LeftBorderColor = border.BorderColor;
                            break;
                        case CellBorder.BorderPositions.Top:
                            range.TopBorderStyle = border.ToSpreadsheetLineStyle();
                            range.TopBorderColor = border.BorderColor;
                            break;
                        case CellBorder.BorderPositions.Right:
                            range.RightBorderStyle = border.ToSpreadsheetLineStyle();
                            range.RightBorderColor = border.BorderColor;
                            break;
                        case CellBorder.BorderPositions.Bottom:
                            range.BottomBorderStyle = border.ToSpreadsheetLineStyle();
                            range.BottomBorderColor = border.BorderColor;
                            break;
                        case CellBorder.BorderPositions.DiagonalLeft:
                            range.DiagonalBorderStyle = border.ToSpreadsheetLineStyle();
                            range.DiagonalBorderColor = border.BorderColor;
                            range.IsDiagonalDownLine = true;
                            break;
                        case CellBorder.BorderPositions.DiagonalRight:
                            range.DiagonalBorderStyle = border.ToSpreadsheetLineStyle();
                            range.DiagonalBorderColor = border.BorderColor;
                            range.IsDiagonalUpLine = true;
                            break;
                    }
                }
            }

            if (style.Fill != null)
            {
                range.FillPattern = style.Fill.ToSpreadsheetPattern();
                range.FillPatternForeColor = style.Fill.ForegroundColor;
                range.FillPatternBackColor = style.Fill.BackgroundColor;
            }
        }
    }

    /// <summary>
    /// Converts the string to the date-time value.
    /// </summary>
    /// <param name="value">The string value.</param>
    /// <returns>Date-time value.</returns>
    internal static DateTime ParseDateOrDefault(string value)
    {
        // Null or empty text gives a fixed fallback date; other text is parsed with the invariant
        // culture and throws FormatException if it is not a date.
        return !string.IsNullOrEmpty(value) ? DateTime.Parse(value, CultureInfo.InvariantCulture) : new DateTime(1601, 01, 01);
    }

    /// <summary>
    /// Converts the string to the boolean value.
    /// </summary>
    /// <param name="value">The string value.</param>
    /// <returns>Boolean value.</returns>
    internal static bool ParseFlag(string value)
    {
        // bool.TryParse accepts true and false in any case, with surrounding whitespace. After
        // that, only the exact string 1 means true, so 0, yes or null all give false.
        if (!string.IsNullOrEmpty(value) && bool.TryParse(value, out bool result))
            return result;

        if (value == "1")
            return true;

        return false;
    }

    /// <summary>
    /// Converts the string to the format type value.
    /// </summary>
    /// <param name="value">The string value.</param>
    /// <returns>Number format type value.</returns>
    internal static Bytescout.Spreadsheet.Constants.NumberFormatType ParseNumberFormatType(string value)
    {
        // Matching is exact and case-sensitive, and six names map to five types; any other name
        // returns Unknown, which the caller treats as a literal format string.
        switch (value)
        {
            case "General Number":
                return Bytescout.Spreadsheet.Constants.NumberFormatType.Decimal;
            case "General Date":
            case "Medium Date":
                return Bytescout.Spreadsheet.Constants.NumberFormatType.DateTime;
            case "Percent":
                return Bytescout.Spreadsheet.Constants.NumberFormatType.Percent;
            case "Scientific":
                return Bytescout.Spreadsheet.Constants.NumberFormatType.Scientific;
            case "Text":
                return Bytescout.Spreadsheet.Constants.NumberFormatType.Text;
        }

        return Bytescout.Spreadsheet.Constants.NumberFormatType.Unknown;
    }
}
