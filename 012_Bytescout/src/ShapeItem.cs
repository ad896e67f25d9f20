/*
 * Reads and writes a single worksheet cell as an XML element. ReadCell takes the reference, style
 * and type attributes, then the child value, formula and rich-text elements. It builds a Cell with
 * style, value and formula and stores it in its row. WriteCell goes the other way: GetCellValue
 * picks the type code, value text and optional formula entry, and GetStyleIndex finds or registers
 * the cell format. Both directions share the package's format list and shared-string table, and
 * GetTypeCode returns the codes ReadCell compares against.
 */
using Bytescout.Spreadsheet;
using Bytescout.Spreadsheet.BaseClasses;
using Bytescout.Spreadsheet.Constants;
using System;
using System.Globalization;
using System.Xml;

/// <summary>
/// Read/Writes Excel sheet format
/// </summary>
internal class ShapeItem
{
    /// <summary>
    /// Reads a cell
    /// </summary>
    public static void ReadCell(PackageContext p_file, WorksheetPart p_existingWorkbook, XmlReader oReader, Worksheet worksheet)
    {
        // ParseCellReference splits the reference attribute into the row and the column position y
        // used for the new Cell and for SetCell.
        string col = oReader.GetAttribute(StringDecoder.Decode(XorHelper.XorString("", 58553), 62553));

        int row, y;
        XlsxStyleConverter.ParseCellReference(col, out row, out y);
        Cell cell = new Cell(worksheet, row, y);
        int styleId = -1;
        CellFormat style = null;

        string styleStr = oReader.GetAttribute(StringDecoder.Decode(XorHelper.XorString("", 60884), 61017));
        // The style index is parsed with the current culture; an out-of-range index is swallowed
        // below and the cell keeps no style.
        if (styleStr != null)
            styleId = int.Parse(styleStr, NumberStyles.Integer);
        if (styleId != -1)
        {
            try
            {
                style = p_file.Styles.CellFormats[styleId];
            }
            catch (Exception)
            {
            }
        }
        if (style != null)
        {
            // Format and font are set before the value, since the rich-text branch below formats
            // runs with cell.cellFont.
            cell.extFormat = worksheet.parentWorkbook.formats.GetOrAdd(style.ExtendedFormat);
            cell.cellFont = worksheet.parentWorkbook.fonts.InternFont(style.Font);
        }

        CellState type = CellState.NONE;

        string  typeStr = oReader.GetAttribute(StringDecoder.Decode(XorHelper.XorString("", 62007), 63637));
        // An absent or unrecognized type leaves NONE, which the value switch below treats as a
        // number.
        if (typeStr != null)
        {
            if (typeStr == StringDecoder.Decode(XorHelper.XorString("", 62803), 61302))
                type = CellState.BOOLEAN;
            else if (typeStr == StringDecoder.Decode(XorHelper.XorString("", 61314), 60147))
                type = CellState.STRING;
            else if (typeStr == StringDecoder.Decode(XorHelper.XorString("", 61103), 62050))
                type = CellState.ERROR;
            else if (typeStr == StringDecoder.Decode(XorHelper.XorString("", 62197), 57808))
                type = CellState.INLINE_STRING;
            else if (typeStr == StringDecoder.Decode(XorHelper.XorString("", 60752), 63520))
                type = CellState.NUMERIC;
            else if (typeStr == StringDecoder.Decode(XorHelper.XorString("", 60884), 61017))
                type = CellState.INDEX;
            else if (typeStr == StringDecoder.Decode(XorHelper.XorString("", 60647), 59457))
                type = CellState.FORMULA;
        }

        string value = null;
        CellEntry calculationFormula = null;


        if (!oReader.IsEmptyElement)
        {
            int i = oReader.Depth;
            while (oReader.Read() && oReader.Depth > i)
            {
                if (oReader.IsStartElement())
                {
                    string name = oReader.LocalName;
                    // ReadString takes the element's text content as the raw value.
                    if (name == StringDecoder.Decode(XorHelper.XorString("", 58290), 60225))
                    {
                        value = oReader.ReadString();
                    }
                    else if (name == StringDecoder.Decode(XorHelper.XorString("", 61642), 58758))
                    {
                        // A formula entry is kept only if it is shared or has non-empty text; a
                        // shared entry without text is rebuilt from its index further down.
                        calculationFormula = new CellEntry(p_existingWorkbook.SheetProperties, oReader, col);
                        if (calculationFormula.Kind == AlignmentKind.Shared ||
                            (calculationFormula.Text != null && calculationFormula.Text.Length > 0))
                        {
                            // Is shared formula
                            // And expression is fit
                        }
                        else
                            calculationFormula = null;
                    }
                    else if (name == StringDecoder.Decode(XorHelper.XorString("", 57496), 62628))
                    {
                        // Rich text is matched against the shared-string table, and its index
                        // becomes the value as a string, parsed back in the INDEX branch; an
                        // unmatched text leaves value unchanged.
                        RichCellText format = new RichCellText(oReader);
                        int index = p_file.SharedStrings.IndexOf(format);
                        if (index != -1)
                            value = index.ToString(CultureInfo.InvariantCulture);
                    }
                }
            }
        }

        if (value != null)
        {
            switch (type)
            {
                case CellState.BOOLEAN:
                    // Only the exact false string gives false; any other text, including an empty
                    // one, gives true.
                    if (value == StringDecoder.Decode(XorHelper.XorString("", 62768), 59224))
                        cell.Value = false;
                    else
                        cell.Value = true;
                    break;
                case CellState.STRING:
                case CellState.FORMULA:
                    cell.Value = value;
                    break;
                case CellState.ERROR:
                    cell.Value = ErrorText.GetError(value);
                    break;
                case CellState.INLINE_STRING:
                case CellState.INDEX:
                    // The value is parsed as a shared-string index, so non-numeric text makes
                    // int.Parse throw. An entry with runs and no plain text becomes HTML through
                    // the cell font, others a plain label, and a null entry clears the value.
                    RichCellText @string = p_file.SharedStrings[int.Parse(value, CultureInfo.InvariantCulture)];
                    if (@string != null)
                    {
                        if (@string.Text == null && @string.Runs != null)
                        {
                            cell.ValueAsHTML = @string.GetFormattedText(cell.cellFont);
                        }
                        else
                            cell.SetLabel(@string.Text);
                    }
                    else
                        cell.Value = null;
                    break;
                default:
                    // An empty value becomes 0; other text is parsed with invariant culture, so
                    // 3.5 reads as 3.5 in any locale.
                    if (value == "")
                        cell.Value = 0;
                    else
                        cell.Value = double.Parse(value, CultureInfo.InvariantCulture);
                    break;
            }
        }

        if (calculationFormula != null)
        {
            try
            {
                // The prefix added here is the one GetFormulaText strips on write. A shared
                // formula without a name is rebuilt through ResolveOffset from its index relative
                // to this cell's reference.
                if (calculationFormula.Kind == AlignmentKind.Shared)
                {
                    if (calculationFormula.Name != null)
                        cell.Formula = StringDecoder.Decode(XorHelper.XorString("", 59681), 62453) + calculationFormula.Text;
                    else
                        cell.Formula = StringDecoder.Decode(XorHelper.XorString("", 59681), 62453) + CellEntry.ResolveOffset(p_existingWorkbook.SheetProperties, calculationFormula.Index, col);
                }
                else
                    cell.Formula = StringDecoder.Decode(XorHelper.XorString("", 59681), 62453) + calculationFormula.Text;
            }
            catch (SpreadsheetFormulaException)
            {
                // Only formula errors are rewrapped, with the message ErrorMessages.cjj; other
                // exceptions pass through.
                throw new SpreadsheetFormulaException(ErrorMessages.cjj);
            }
        }

        // The cell is stored only at the end, after value and formula are set.
        worksheet.Rows[row].SetCell(y, cell);
    }

    /// <summary>
    /// Writes a cell
    /// </summary>
    public static void WriteCell(PackageContext p_file, XmlWriter p_xmlWriter, Cell p_cell, string p_colCode)
    {
        CellState t;
        string v;
        CellEntry f;
        // Value and formula are computed first because the type decides whether a type attribute
        // is written.
        GetCellValue(p_file, p_cell, out t, out v, out f);

        p_xmlWriter.WriteStartElement(StringDecoder.Decode(XorHelper.XorString("", 57911), 63526));

        p_xmlWriter.WriteAttributeString(StringDecoder.Decode(XorHelper.XorString("", 58553), 62553), p_colCode);
        // GetStyleIndex returns -1 for cells that look entirely default, so their element has no
        // style attribute.
        int s = GetStyleIndex(p_file, p_cell);

        if (s != -1)
            p_xmlWriter.WriteAttributeString(StringDecoder.Decode(XorHelper.XorString("", 60884), 61017), s.ToString());
        // NONE and NUMERIC write no type attribute; ReadCell treats a missing type as a number.
        if (t != CellState.NONE && t != CellState.NUMERIC)
        {
            p_xmlWriter.WriteAttributeString(StringDecoder.Decode(XorHelper.XorString("", 62007), 63637), GetTypeCode(t));
        }

        // The formula child is written before the value child.
        if (f != null)
        {
            f.WriteXml(p_xmlWriter);
        }

        if (v != null)
        {
            p_xmlWriter.WriteStartElement(StringDecoder.Decode(XorHelper.XorString("", 58290), 60225));
            // For a numeric value equal to the string compared here, the value element is written
            // with no text.
            if (t != CellState.NUMERIC || v != StringDecoder.Decode(XorHelper.XorString("", 58816), 57703))
                p_xmlWriter.WriteString(v);
            p_xmlWriter.WriteEndElement();
        }

        p_xmlWriter.WriteEndElement();
    }

    /// <summary>
    /// Outputs are assigned only at the end, after the formula step may have changed the type
    /// chosen from the value.
    /// </summary>
    private static void GetCellValue(PackageContext p_file, Cell p_cell, out CellState type, out string out_text, out CellEntry arrayInfo)
    {
        type = CellState.NONE;
        string text = null;
        CellEntry arrayInfoLocal = null;

        switch (p_cell.ValueDataType)
        {
            case DataType.BOOLEAN:
                type = CellState.BOOLEAN;
                // The false string is the one ReadCell compares against; the true string is also
                // what LinkPart writes for its flags.
                text = p_cell.ValueAsBoolean ? StringDecoder.Decode(XorHelper.XorString("", 60330), 62568) : StringDecoder.Decode(XorHelper.XorString("", 62768), 59224);
                break;
            case DataType.ERROR:
                type = CellState.ERROR;
                text = p_cell.ValueAsExcelDisplays;
                break;
            case DataType.NUMERIC:
                type = CellState.NUMERIC;
                text = FormatNumber(p_cell);
                break;
            case DataType.STRING:
                RichCellText ft = new RichCellText(p_cell);
                // A string missing from the shared-string table leaves type NONE and text null, so
                // no value element is written and only a formula can set a type.
                int styleID = p_file.SharedStrings.IndexOf(ft);
                if (styleID != -1)
                {
                    // Strings with runs get INLINE_STRING, plain ones INDEX; GetTypeCode writes
                    // one code for both, so ReadCell reads both back as INDEX.
                    if (ft.Runs != null)
                        type = CellState.INLINE_STRING;
                    else
                        type = CellState.INDEX;
                    text = styleID.ToString();
                }
                break;
        }
        if (p_cell.CellKind == Bytescout.Spreadsheet.Constants.CellType.FORMULA)
        {
            arrayInfoLocal = new CellEntry();
            arrayInfoLocal.Text = GetFormulaText(p_cell, p_file.WorkbookPart);
            if (arrayInfoLocal.Text != null && arrayInfoLocal.Text.Length > 0)
            {
                // A formula cell without value text is typed FORMULA; a cell with a value keeps
                // that value's type.
                if (type == CellState.NONE || text == null)
                    type = CellState.FORMULA;
                // Only the anchor cell at the first row and first column of an array formula range
                // is marked Array and given the range address; other cells in the range keep just
                // their text.
                if (p_cell.ContainsArrayFormula)
                {
                    RangeAddressRecord fmlaRec = p_cell.ArrayFormula;
                    CellAddress wAdd = p_cell.GetAddress();
                    if (fmlaRec != null)
                    {
                        if (wAdd.Row == fmlaRec.FirstRow)
                        {
                            if (wAdd.Column == fmlaRec.FirstColumn)
                            {
                                arrayInfoLocal.Kind = AlignmentKind.Array;
                                arrayInfoLocal.Name = XlsxStyleConverter.FormatRangeAddress(fmlaRec.Range);
                            }
                        }
                    }
                }
            }
            else if (arrayInfoLocal.Text == null)
                arrayInfoLocal = null;
        }

        out_text = text;
        arrayInfo = arrayInfoLocal;
    }

    /// <summary>
    /// Gets the style id
    /// </summary>
    private static int GetStyleIndex(PackageContext p_file, Cell p_cell)
    {
        CellFormat param = new CellFormat(p_cell);
        bool suspiciousForLargeFile = p_cell.cellFont == p_cell.worksheet.parentWorkbook.DefaultFont;
        // A cell with the workbook default font, number format 0, and alignment, fill, borders and
        // protection equal to fresh defaults gets no style index.
        if (suspiciousForLargeFile && param.Alignment == new AlignmentFormat() && param.Fill == new CellFill() &&
            param.NumberFormatId == 0 && param.Border == new CellBorders() && param.Protection == new CellProtection())
        {
            return -1;
        }


        // Otherwise the format is found or appended, and the result is one past its list position,
        // as in LinkPart.
        int formatIndex = p_file.Styles.CellFormats.IndexOf(param);
        if (formatIndex == -1)
        {
            p_file.Styles.CellFormats.Append(param);
            formatIndex = p_file.Styles.CellFormats.Count - 1;
        }
        return formatIndex + 1;
    }

    private static string FormatNumber(Cell p_cell)
    {
        // double.Epsilon is the smallest positive double, so only values with no fractional part
        // take the integer branch; e.g. 42.0 gives 42 and 2.5 gives 2.5.
        double abs = Math.Abs(p_cell.NumericValue - MathHelper.Truncate(p_cell.NumericValue));
        double epsilon = double.Epsilon;
        if (abs <= epsilon)
        {
            double integerPart = MathHelper.Truncate(p_cell.NumericValue);
            // The integer branch formats with the current culture, unlike the invariant conversion
            // below.
            return integerPart.ToString();
        }
        return Convert.ToString(p_cell.NumericValue, CultureInfo.InvariantCulture);
    }

    private static string GetFormulaText(Cell p_cell, WorkbookPackage nameTable)
    {
        string text = null;

        try
        {
            // Any failure while turning the token bytes into text becomes a
            // SpreadsheetFormulaException with ErrorMessages.cjj.
            text = FormulaCompiler.DecompileTokens(p_cell.formulaBytes, p_cell.worksheet, nameTable);
        }
        catch (Exception)
        {
            throw new SpreadsheetFormulaException(ErrorMessages.cjj);
        }

        RangeAddressRecord sharedFormula = p_cell.ArrayFormula;
        // When the cell belongs to an array formula range, the text is taken from that range's
        // Tail instead.
        if (sharedFormula != null)
            text = FormulaCompiler.DecompileCell(sharedFormula.Tail, p_cell);

        // The leading prefix that ReadCell adds back is removed, so the XML holds the formula
        // without it.
        if (text.StartsWith(StringDecoder.Decode(XorHelper.XorString("", 59681), 62453)))
            return text.Substring(1);
        return text;
    }

    private static string GetTypeCode(CellState p_type)
    {
        // These are the codes ReadCell maps back to CellState; NONE and any other state give null,
        // though WriteCell never asks for NONE.
        switch (p_type)
        {
            case CellState.BOOLEAN:
                return StringDecoder.Decode(XorHelper.XorString("", 62803), 61302);
            case CellState.STRING:
                return StringDecoder.Decode(XorHelper.XorString("", 61314), 60147);
            case CellState.ERROR:
                return StringDecoder.Decode(XorHelper.XorString("", 61103), 62050);
            case CellState.NUMERIC:
                return StringDecoder.Decode(XorHelper.XorString("", 60752), 63520);
            case CellState.INDEX:
            case CellState.INLINE_STRING:
                return StringDecoder.Decode(XorHelper.XorString("", 60884), 61017);
            case CellState.FORMULA:
                return StringDecoder.Decode(XorHelper.XorString("", 60647), 59457);
        }
        return null;
    }
}
