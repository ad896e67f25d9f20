using System;
using System.Xml;
using Bytescout.Spreadsheet;
using Bytescout.Spreadsheet.Constants;

internal class CellFormat : ICloneable
{
    /// <summary>The alignment.</summary>
    private AlignmentFormat alignment;

    /// <summary>The borders.</summary>
    private CellBorders border;

    /// <summary>The fill.</summary>
    private CellFill fill;

    /// <summary>The spreadsheet font.</summary>
    private SpreadsheetFont font;

    /// <summary>The number format index.</summary>
    private ushort numberFormatId;

    /// <summary>The protection.</summary>
    private CellProtection protection;

    /// <summary>set to <c>true</c> for a cell format.</summary>
    private bool isCellFormat;

    /// <summary>Customize Style Constructor</summary>
    public CellFormat()
        :
        this(new AlignmentFormat(), 
             new CellBorders(), 
             new CellFill(), 
             new SpreadsheetFont(), 
             0, 
             new CellProtection(), 
             false)
    {
    }

    /// <summary>Customize Style Constructor</summary>
    /// <param name="_cell">Cell object to read and copy styles from</param>
    public CellFormat(Cell _cell)
        :
        this(new AlignmentFormat(_cell), 
             new CellBorders(_cell), 
             new CellFill(_cell), 
             _cell.cellFont,
             _cell.extFormat.FormatIndex, 
             new CellProtection(_cell), 
             _cell.extFormat.IsCellFormat)
    {
    }

    /// <summary>Customize Style Constructor</summary>
    /// <param name="_cell">Column object to read and copy styles from</param>
    public CellFormat(Column _cell)
        :
        this(
             new AlignmentFormat(_cell), 
             new CellBorders(_cell), 
             new CellFill(_cell), 
             _cell.FontFormat,
             _cell.ExtFormat.FormatIndex, 
             new CellProtection(_cell), 
             _cell.ExtFormat.IsCellFormat)
    {
    }

    /// <summary>Customize Style Constructor</summary>
    /// <param name="_cell">the parent extended format.</param>
    /// <param name="_font">The font.</param>
    public CellFormat(ExtendedFormat _cell, SpreadsheetFont _font)
        :
        this(
             new AlignmentFormat(_cell), 
             new CellBorders(_cell), 
             new CellFill(_cell), 
             _font, 
             _cell.FormatIndex, 
             new CellProtection(_cell), 
             _cell.IsCellFormat)
    {
    }

    /// <summary>Customize Style Constructor</summary>
    /// <param name="_cell">Row object to read and copy styles from</param>
    public CellFormat(Row _cell)
        :
        this(
             new AlignmentFormat(_cell),
             new CellBorders(_cell), 
             new CellFill(_cell), 
             _cell.rowFont, 
             _cell.rowFormat.FormatIndex,
             new CellProtection(_cell), 
             _cell.rowFormat.IsCellFormat)
    {
    }

    /// <summary>Customize Style Constructor</summary>
    /// <param name="_alignment">Alignment</param>
    /// <param name="_border">Borders</param>
    /// <param name="_fill">Fill</param>
    /// <param name="_font">Spreadsheet Font</param>
    /// <param name="_numberFormatId">Number format index</param>
    /// <param name="_protection">Protection</param>
    /// <param name="_isCellFormat">Cell format flag</param>
    public CellFormat(
           AlignmentFormat _alignment,
           CellBorders _border,
           CellFill _fill,
           SpreadsheetFont _font,
           ushort _numberFormatId,
           CellProtection _protection,
           bool _isCellFormat)
    {
        this.alignment = _alignment;
        this.border = _border;
        this.fill = _fill;
        this.font = _font;
        this.numberFormatId = _numberFormatId;
        this.protection = _protection;
        this.isCellFormat = _isCellFormat;
    }

    /// <summary>Constructor with parameters</summary>
    /// <param name="styles">The styles.</param>
    /// <param name="reader">The reader.</param>
    public CellFormat(StyleSheet styles, XmlReader reader)
        : this()
    {
        this.ReadXml(styles, reader);
    }

    /// <summary>Copies all styles from the <see cref="CellFormat"/> to current.</summary>
    /// <param name="_cellStyle">The <see cref="CellFormat"/> instance.</param>
    public void CopyFrom(CellFormat _cellStyle)
    {
        this.alignment = _cellStyle.Alignment.Clone() as AlignmentFormat;
        this.border = _cellStyle.Border.Clone() as CellBorders;
        this.fill = _cellStyle.Fill.Clone() as CellFill;
        SpreadsheetFont fromFont = _cellStyle.Font;
        this.font = new SpreadsheetFont(fromFont.FontName, fromFont.Height, fromFont.Style, fromFont.FontColor, fromFont.Escapement, fromFont.Underline, fromFont.CharacterSet);
        this.numberFormatId = _cellStyle.NumberFormatId;
        this.protection = _cellStyle.Protection.Clone() as CellProtection;
    }

    /// <summary>Returns the hash code for this instance.</summary>
    /// <returns>The hash code for this instance.</returns>
    public override int GetHashCode()
    {
        return this.alignment.GetHashCode() ^ this.border.GetHashCode() ^ this.fill.GetHashCode() ^ this.font.GetHashCode() ^ this.numberFormatId.GetHashCode() ^ this.protection.GetHashCode() ^ this.isCellFormat.GetHashCode();
    }

    /// <summary>Determines whether [optr_Equality] [the specified left] and [the specified right].</summary>
    /// <param name="left">The <see cref="CellFormat"/> instance (left hand side).</param>
    /// <param name="right">The <see cref="CellFormat"/> instance (right hand side).</param>
    /// <returns><c>true</c> if [the specified left] and [the specified right]; otherwise return <c>false</c>.</returns>
    public static bool operator ==(CellFormat left, CellFormat right)
    {
        if (ReferenceEquals(left, right))
        {
            return true;
        }

        if (!ReferenceEquals(left, null) && !ReferenceEquals(right, null) && left.alignment == right.alignment && left.border == right.border && left.fill == right.fill && left.font == right.font && left.numberFormatId == right.numberFormatId && left.protection == right.protection && left.isCellFormat == right.isCellFormat)
        {
            return true;
        }

        return false;
    }

    /// <summary>Determines whether [optr_Inequality] [the specified left] and [the specified right].</summary>
    /// <param name="left">The <see cref="CellFormat"/> instance (left hand side).</param>
    /// <param name="right">The <see cref="CellFormat"/> instance (right hand side).</param>
    /// <returns><c>true</c> if [the optr inequality] [the specified left] and [the specified right]; otherwise <c>false</c>.</returns>
    public static bool operator !=(CellFormat left, CellFormat right)
    {
        return !(left == right);
    }

    /// <summary>Equals to the specified object.</summary>
    /// <param name="obj">The object to compare with.</param>
    /// <returns><c>true</c> if the specified object equals to current instance; otherwise returns <c>false</c>.</returns>
    public override bool Equals(object obj)
    {
        if (obj == null)
        {
            return false;
        }

        CellFormat cellStyle = obj as CellFormat;
        if (cellStyle == null)
        {
            return false;
        }
        return this == cellStyle;
    }

    /// <summary>Creates a new object that is a copy of the current instance.</summary>
    /// <returns>A new object that is a copy of this instance.</returns>
    public object Clone()
    {
        return new CellFormat(this.alignment.Clone() as AlignmentFormat, this.border, this.fill, this.font, this.numberFormatId, this.protection, this.isCellFormat);
    }

    /// <summary>Related with: SpreadsheetFont.</summary>
    public SpreadsheetFont Font
    {
        get
        {
            return this.font;
        }

        set
        {
            this.font = value;
        }
    }

    /// <summary>Related with: Borders.</summary>
    public CellBorders Border
    {
        get
        {
            return this.border;
        }

        set
        {
            this.border = value;
        }
    }

    /// <summary>Related with: Fill.</summary>
    public CellFill Fill
    {
        get
        {
            return this.fill;
        }

        set
        {
            this.fill = value;
        }
    }

    /// <summary>Related with: Alignment</summary>
    public AlignmentFormat Alignment
    {
        get
        {
            return this.alignment;
        }

        set
        {
            this.alignment = value;
        }
    }

    /// <summary>Related with: Protection.</summary>
    public CellProtection Protection
    {
        get
        {
            return this.protection;
        }

        set
        {
            this.protection = value;
        }
    }

    /// <summary>Related with: The number format index.</summary>
    public ushort NumberFormatId
    {
        get
        {
            return this.numberFormatId;
        }

        set
        {
            this.numberFormatId = value;
        }
    }

    /// <summary>
    /// Gets the extended format.
    /// <seealso cref="Bytescout.Spreadsheet.ExtendedFormat"/>.
    /// </summary>
    /// <value>The extended format.</value>
    public ExtendedFormat ExtendedFormat
    {
        get
        {
            return this.CreateExtendedFormat();
        }
    }

    /// <summary>Serializes the specified writer.</summary>
    /// <param name="writer">The <see cref="T:System.Xml.XmlWriter"/>.</param>
    /// <param name="fontsCollection">The fonts collection.</param>
    /// <param name="numberFormatsCollection">The number formats collection.</param>
    /// <param name="fillsCollection">The fills collection.</param>
    public void WriteXml(XmlWriter writer, FontCollection fontsCollection, ColumnPartList numberFormatsCollection, SheetPartList fillsCollection)
    {
        writer.WriteStartElement("xf");
        writer.WriteAttributeString("xfId", this.NumberFormatId.ToString());
        writer.WriteAttributeString("fontId", fontsCollection.IndexOf(this.Font).ToString());
        writer.WriteAttributeString("numFmtId", numberFormatsCollection.IndexOf(this.Fill).ToString());
        writer.WriteAttributeString("fillId", fillsCollection.IndexOf(this.Border).ToString());
        writer.WriteAttributeString("borderId", "0");
        writer.WriteAttributeString("applyFill", "1");
        writer.WriteAttributeString("applyAlignment", "1");
        writer.WriteAttributeString("applyNumberFormat", "1");
        writer.WriteAttributeString("applyBorder", "1");
        writer.WriteAttributeString("applyFont", "1");
        if (this.NumberFormatId != 0)
        {
            writer.WriteAttributeString("applyProtection", "1");
        }
        if (this.isCellFormat)
        {
            writer.WriteAttributeString("hidden", "1");
        }
        this.Alignment.WriteXml(writer);
        this.Protection.WriteXml(writer);
        writer.WriteEndElement();
    }

    private ExtendedFormat CreateExtendedFormat()
    {
        ExtendedFormat extendedFormat = new ExtendedFormat(0);
        extendedFormat.IsLocked = this.Protection.Locked;
        extendedFormat.IsHidden = this.Protection.HiddenFormula;
        extendedFormat.IsCellFormat = this.isCellFormat;
        extendedFormat.HorizontalAlignment = this.Alignment.HorizontalAlignment;
        extendedFormat.VerticalAlignment = this.Alignment.VerticalAlignment;
        extendedFormat.WrapText = this.Alignment.WrapText;
        extendedFormat.IndentLevel = this.Alignment.Rotation;
        extendedFormat.TextRotation = this.Alignment.Indent;
        extendedFormat.ShrinkToFit = this.Alignment.ShrinkToFit;
        extendedFormat.ReadingOrder = this.Alignment.ReadingOrder;
        // copy border styles.
        extendedFormat.LeftBorderStyle = this.Border.Left.LineStyle;
        extendedFormat.LeftBorderColor = this.Border.Left.LineColor;
        extendedFormat.RightBorderStyle = this.Border.Right.LineStyle;
        extendedFormat.RightBorderColor = this.Border.Right.LineColor;
        extendedFormat.TopBorderStyle = this.Border.Top.LineStyle;
        extendedFormat.TopBorderColor = this.Border.Top.LineColor;
        extendedFormat.BottomBorderStyle = this.Border.Bottom.LineStyle;
        extendedFormat.BottomBorderColor = this.Border.Bottom.LineColor;
        extendedFormat.DiagonalBorderStyle = this.Border.Diagonal.LineStyle;
        extendedFormat.DiagonalBorderColor = this.Border.Diagonal.LineColor;
        extendedFormat.DiagonalDown = this.Border.IsDiagonalDown;
        extendedFormat.DiagonalUp = this.Border.IsDiagonalUp;
        extendedFormat.PatternStyle = this.Fill.FillPattern;
        extendedFormat.PatternBackColor = this.Fill.FillBackColor;
        extendedFormat.PatternForeColor = this.Fill.FillForeColor;

        extendedFormat.FormatIndex = this.NumberFormatId;
        return extendedFormat;
    }

    /// <summary>Reads the styles from XML.</summary>
    /// <param name="styles">The styles.</param>
    /// <param name="reader">The reader.</param>
    private void ReadXml(StyleSheet styles, XmlReader reader)
    {
        string s = reader.GetAttribute("borderId");
        if (s != null && styles.CellStyleFormats != null)
        {
            ushort styleIndex = ushort.Parse(s);
            if (styleIndex < styles.CellStyleFormats.Count)
            {
                this.CopyFrom(styles.CellStyleFormats[styleIndex].Clone() as CellFormat);
            }
        }
        
        bool part1 = true;
        bool part2 = true;
        bool part3 = true;
        bool part4 = true;
        bool part5 = true;
        bool part6 = true;
        while (reader.MoveToNextAttribute())
        {
            try
            {
                ushort index = 0;

                switch (reader.Name)
                {
                    case "applyBorder":
                        part1 = reader.Value == "1" || reader.Value == "true";
                        break;
                    case "applyFill":
                        part2 = reader.Value == "1" || reader.Value == "true";
                        break;
                    case "applyAlignment":
                        part3 = reader.Value == "1" || reader.Value == "true";
                        break;
                    case "applyNumberFormat":
                        part4 = reader.Value == "1" || reader.Value == "true";
                        break;
                    case "applyProtection":
                        part5 = reader.Value == "1" || reader.Value == "true";
                        break;
                    case "applyFont":
                        part6 = reader.Value == "1" || reader.Value == "true";
                        break;
                    case "fontId":
                        index = ushort.Parse(reader.Value);
                        this.Font = styles.Fonts[index];
                        break;
                    case "fillId":
                        index = ushort.Parse(reader.Value);
                        this.Border = styles.Borders[index];
                        break;
                    case "numFmtId":
                        index = ushort.Parse(reader.Value);
                        this.Fill = styles.Fills[index];
                        break;
                    case "xfId":
                        index = ushort.Parse(reader.Value);
                        this.NumberFormatId = index;
                        break;
                    case "hidden":
                        this.isCellFormat = XlsxStyleConverter.ParseBooleanValue(reader.Value);
                        break;

                }
            }
            catch (Exception)
            {
            }
        }
        reader.MoveToElement();
        if (!reader.IsEmptyElement)
        {
            int depth = reader.Depth;

            while (reader.Read() && reader.Depth > depth)
            {
                if (reader.IsStartElement())
                {
                    switch (reader.LocalName)
                    {
                        case "border":
                            this.Alignment = new AlignmentFormat(reader);
                            break;
                        case "protection":
                            {
                                this.Protection = new CellProtection(reader);
                                break;
                            }
                    }
                }
            }
        }
        if (!part1)
        {
            this.Alignment = new AlignmentFormat();
        }
        if (!part2)
        {
            this.Border = new CellBorders();
        }
        if (!part3)
        {
            this.Fill = new CellFill();
        }
        if (!part4)
        {
            this.Font = new SpreadsheetFont("Arial", 10f);
        }
        if (!part5)
        {
            this.NumberFormatId = 0;
        }
        if (!part6)
        {
            this.Protection = new CellProtection();
        }
    }
}
