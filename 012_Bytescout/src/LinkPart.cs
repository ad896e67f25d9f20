/*
 * Holds one column range entry: one-based first and last column indexes, a width, hidden and
 * custom-width flags, and a style index into the package's cell formats. An entry is built from a
 * worksheet column, as an open-ended range carrying the sheet-wide format, or from the attributes
 * of an XML element. ColumnListSerializer creates these, writes them with WriteXml and applies
 * parsed ones with ApplyToWorksheet. A first or last index of -1 marks an entry with no range,
 * which both the serializer and ApplyToWorksheet skip.
 */
using System;
using System.Globalization;
using System.Xml;
using Bytescout.Spreadsheet;

/// <summary>
/// Col info
/// </summary>
internal class LinkPart
{
    private bool customWidth;
    private bool hidden;
    /// <summary>
    /// One-based column indexes; -1 means the entry has no range.
    /// </summary>
    private int lastIndex;
    private int firstIndex;
    /// <summary>
    /// Written as the style attribute; -1 means none and suppresses the attribute.
    /// </summary>
    private int styleIndex;
    /// <summary>
    /// Width in the units written to XML, converted from and to the worksheet width by
    /// XlsxStyleConverter.
    /// </summary>
    private double width;
    private PackageContext file;

    /// <summary>
    /// Col info
    /// </summary>
    public LinkPart(PackageContext p_file, Worksheet p_sheet, Column p_col)
    {
        file = p_file;
        firstIndex = -1;
        lastIndex = -1;
        // An entry is needed when the raw width differs from the sheet default, the column is
        // hidden, or the sheet has both a font and a format setting; the zero-based CellIndex is
        // made one-based, so CellIndex 0 becomes column 1.
        if (p_col.RawWidth != p_sheet.DefaultColumnWidth || p_col.Hidden || (p_sheet.FontSetting != null && p_sheet.FormatSetting != null))
        {
            firstIndex = p_col.CellIndex + 1;
            lastIndex = p_col.CellIndex + 1;
            hidden = p_col.Hidden;
            width = XlsxStyleConverter.FromExcelColumnWidth(p_col.Width, p_sheet);
            customWidth = true;
        }

        // Runs even when no range was set, so the column's format is still added to the shared
        // format list if missing.
        styleIndex = GetStyleIndex(p_col);
    }

    /// <summary>
    /// Col info
    /// </summary>
    public LinkPart(PackageContext p_file, Worksheet p_sheet, int p_styleIndex)
    {
        file = p_file;
        // The parameter becomes the first column of a range that always ends at 16384; customWidth
        // and hidden keep their false defaults.
        firstIndex = p_styleIndex;
        lastIndex = 16384;
        styleIndex = -1;
        width = p_sheet.DefaultColumnWidth / 256.0;
        if (p_sheet.FontSetting != null && p_sheet.FormatSetting != null)
        {
            CellFormat val = new CellFormat(p_sheet.FormatSetting, p_sheet.FontSetting);
            int formatIndex = file.Styles.CellFormats.IndexOf(val);
            if (formatIndex == -1)
            {
                file.Styles.CellFormats.Append(val);
                formatIndex = file.Styles.CellFormats.Count - 1;
            }
            // Stored one past the list position, as in GetStyleIndex; a format found at position 3
            // gives 4.
            styleIndex = formatIndex + 1;
        }
    }

    /// <summary>
    /// Col info
    /// </summary>
    public LinkPart(PackageContext p_file, XmlReader p_xmlReader)
    {
        file = p_file;
        ReadAttributes(p_xmlReader);
    }

    public int LastIndex
    {
        get { return lastIndex; }
        set { lastIndex = value; }
    }

    public int FirstIndex
    {
        get { return firstIndex; }
        set { firstIndex = value; }
    }

    public int StyleIndex
    {
        get { return styleIndex; }
    }

    internal bool CustomWidth
    {
        get { return customWidth; }
        set { customWidth = value; }
    }

    internal bool Hidden
    {
        get { return hidden; }
    }

    internal double Width
    {
        get { return width; }
    }

    /// <summary>
    /// Applies the column settings to the sheet
    /// </summary>
    public void ApplyToWorksheet(Worksheet p_sheet)
    {
        if (firstIndex == -1 || lastIndex == -1)
            return;
        // Indexes are clamped to 1..16384 and made zero-based for Columns; e.g. first 2 and last 4
        // update Columns[1] through Columns[3].
        int first = Math.Max(firstIndex, 1);
        int last = Math.Min(lastIndex, 16384);
        for (int i = first; i <= last; i++)
        {
            Column column = p_sheet.Columns[i - 1];
            if (customWidth)
            {
                column.Width = XlsxStyleConverter.ToExcelColumnWidth(width, p_sheet);
            }
            CellFormat format = null;
            if (styleIndex >= 0)
            {
                // A failed lookup is swallowed and leaves the column's format unchanged.
                try
                {
                    format = file.Styles.CellFormats[styleIndex];
                }
                catch (Exception)
                {
                }
            }
            if (format != null)
            {
                column.ExtFormat = format.ExtendedFormat;
                column.Font = format.Font.Font;
            }
        }
    }

    /// <summary>
    /// Writes the column element
    /// </summary>
    public void WriteXml(XmlWriter p_xmlWriter)
    {
        p_xmlWriter.WriteStartElement(StringDecoder.Decode(XorHelper.XorString("", 62878), 59709));
        p_xmlWriter.WriteAttributeString(StringDecoder.Decode(XorHelper.XorString("", 57727), 63108), firstIndex.ToString());
        p_xmlWriter.WriteAttributeString(StringDecoder.Decode(XorHelper.XorString("", 60282), 59244), lastIndex.ToString());
        // The hidden and custom-width flags are written only when set, both with the same value
        // string GetCellValue writes for a true boolean.
        if (hidden)
            p_xmlWriter.WriteAttributeString(StringDecoder.Decode(XorHelper.XorString("", 63706), 57597), StringDecoder.Decode(XorHelper.XorString("", 60330), 62568));
        // Invariant culture keeps the decimal separator independent of the current locale,
        // matching the invariant parse in ReadAttributes.
        p_xmlWriter.WriteAttributeString(StringDecoder.Decode(XorHelper.XorString("", 58412), 62511), width.ToString(CultureInfo.InvariantCulture));
        if (styleIndex != -1)
            p_xmlWriter.WriteAttributeString(StringDecoder.Decode(XorHelper.XorString("", 62677), 63135), styleIndex.ToString());
        if (customWidth)
            p_xmlWriter.WriteAttributeString(StringDecoder.Decode(XorHelper.XorString("", 61598), 57908), StringDecoder.Decode(XorHelper.XorString("", 60330), 62568));
        p_xmlWriter.WriteEndElement();
    }

    private void ReadAttributes(XmlReader p_xmlReader)
    {
        // Defaults cover any attribute the element lacks, so an element without both index
        // attributes is skipped later by ApplyToWorksheet.
        firstIndex = -1;
        lastIndex = -1;
        customWidth = false;
        width = 0.0;
        styleIndex = -1;

        while (p_xmlReader.MoveToNextAttribute())
        {
            string name = p_xmlReader.Name;
            // Malformed numbers make int.Parse or double.Parse throw to the caller. The
            // custom-width flag is true for either of two accepted strings, the second compared
            // after lowercasing.
            if (name == StringDecoder.Decode(XorHelper.XorString("", 57727), 63108))
                firstIndex = int.Parse(p_xmlReader.Value, CultureInfo.InvariantCulture);
            else if (name == StringDecoder.Decode(XorHelper.XorString("", 60282), 59244))
                lastIndex = int.Parse(p_xmlReader.Value, CultureInfo.InvariantCulture);
            else if (name == StringDecoder.Decode(XorHelper.XorString("", 62677), 63135))
                styleIndex = int.Parse(p_xmlReader.Value, CultureInfo.InvariantCulture);
            else if (name == StringDecoder.Decode(XorHelper.XorString("", 58412), 62511))
                width = double.Parse(p_xmlReader.Value, CultureInfo.InvariantCulture);
            else if (name == StringDecoder.Decode(XorHelper.XorString("", 61598), 57908))
                customWidth = p_xmlReader.Value == StringDecoder.Decode(XorHelper.XorString("", 60330), 62568) || p_xmlReader.Value.ToLower() == StringDecoder.Decode(XorHelper.XorString("", 57490), 58692);
        }
        // Returns the reader from the attributes to the element, so the caller's depth check and
        // Read loop continue from the element.
        p_xmlReader.MoveToElement();
    }

    private int GetStyleIndex(Column p_col)
    {
        CellFormat param = new CellFormat(p_col);
        // An equal format already present is reused, otherwise it is appended; the result is one
        // past its list position.
        int formatIndex = file.Styles.CellFormats.IndexOf(param);
        if (formatIndex == -1)
        {
            file.Styles.CellFormats.Append(param);
            formatIndex = file.Styles.CellFormats.Count - 1;
        }
        return formatIndex + 1;
    }
}
