/*
 * Reads and writes the `c` cell elements of a worksheet XML part. ReadCell parses the cell's r, s
 * and t attributes and its child elements, resolves the style through context.Styles.CellFormats
 * and strings through context.auof, sets the value and formula, and stores the cell in its row.
 * WriteCell goes the other way: GetCellValue chooses the type, value text and formula,
 * GetStyleIndex registers the format or skips it for default formatting, and GetTypeCode produces
 * the t attribute. Both directions work on the CellFormats list and string table held by the
 * PackageContext they are given.
 */
using System;
using System.Globalization;
using System.Xml;
using Bytescout.Spreadsheet.BaseClasses;

namespace Bytescout.Spreadsheet {
    class WorksheetXmlSerializer {
        public static void ReadCell(PackageContext context, SheetPart2 sheetPart, XmlReader reader, Worksheet sheet) {
            string cellRef = reader.GetAttribute("r");

            int row, column;

            // Without an r attribute, the row and column are taken from members of sheet.Rows and
            // of that row's cells collection rather than parsed from a reference.
            if (cellRef == null) {
                row = (sheet.Rows.agyc.auxc - 1);
                column = sheet.Rows[row].cells.auuz;
            }
            else
                StyleConverter.ParseCellReference(cellRef, out row, out column);

            Cell cell = new Cell(sheet, row, column);

            int styleIndex = -1;
            CellFormat format = null;
            string attr = reader.GetAttribute("s");
            // int.Parse throws when the s attribute is not an integer.
            if (attr != null) styleIndex = int.Parse(attr, NumberStyles.Integer);

            // A lookup failure is swallowed and leaves format null, so the cell keeps default
            // formatting.
            if (styleIndex != -1) {
                try {
                    format = context.Styles.CellFormats[styleIndex];
                }
                catch (Exception) {
                }
            }

            if (format != null) {
                cell.extFormat = sheet.parentWorkbook.formats.Add(format.ExtendedFormat);
                cell.cellFont = sheet.parentWorkbook.fonts.Add(format.Font);
            }

            cql type = cql.NULLVAL;
            attr = reader.GetAttribute("t");
            // An unrecognised or missing t leaves NULLVAL, which the value switch treats as a
            // number.
            if (attr != null)
                switch (attr) {
                    case "b":
                        type = cql.BOOLEAN;
                        break;
                    case "str":
                        type = cql.STRING_FUNCTION;
                        break;
                    case "e":
                        type = cql.ERROR;
                        break;
                    case "s":
                        type = cql.STRING;
                        break;
                    case "n":
                        type = cql.NUMBER;
                        break;
                    case "inlineStr":
                        type = cql.STRING_INLINED;
                        break;
                    case "d":
                        type = cql.DATE_RESERVED;
                        break;
                }

            String value = null;
            cpb formula = null;
            // Children are read until the reader comes back to the cell's own depth, which is
            // where its end tag sits. An empty element has no children, so value and formula stay
            // null.
            if (!reader.IsEmptyElement) {
                int depth = reader.Depth;

                while (reader.Read() && reader.Depth > depth) {
                    if (reader.IsStartElement()) {
                        switch (reader.LocalName) {
                            case "v":
                                value = reader.ReadString();
                                break;
                            case "c":
                                formula = new cpb(sheetPart.Extras, reader, cellRef);
                                // A non-shared formula with empty text is dropped. Shared formulas
                                // are kept so the formula branch can build their text.
                                if (formula.Type != cqk.SHARED)
                                    if (formula.aunc == null || formula.aunc.Length == 0) formula = null;
                                break;

                            case "is":
                                SharedString inlineString = new SharedString(reader, context.auog.autc);
                                // The inline string is added to the shared table, and its index
                                // becomes the value text. This lets inline strings follow the same
                                // lookup path as "s" cells.
                                int sharedIndex = context.auof.akxu(inlineString);

                                if (sharedIndex != -1) value = sharedIndex.ToString(CultureInfo.InvariantCulture);

                                break;
                        }
                    }
                }
            }

            // A null value leaves the cell without a value. The formula, if any, is still applied.
            if (value != null) {
                int h;
                switch (type) {
                    case cql.BOOLEAN:
                        bool s;
                        // Only "0" reads as false, so any other text, including "false", gives
                        // true.
                        if (value == "0")
                            s = false;
                        else
                            s = true;

                        cell.Value = s;
                        break;

                    case cql.DATE_RESERVED:
                    case cql.STRING_FUNCTION:
                        cell.Value = value;
                        break;

                    case cql.ERROR:
                        cell.Value = FormulaErrorConverter.ParseFormulaError(value);
                        break;

                    case cql.STRING_INLINED:
                    case cql.STRING:
                        h = int.Parse(value, CultureInfo.InvariantCulture);
                        // An index at or beyond auof.autb returns at once. Neither the formula nor
                        // the row insertion is applied, so this cell is not stored.
                        if (h >= context.auof.autb)
                            return;

                        SharedString t = context.auof[h];
                        // Which value setter runs depends on which of aupo and aupp is set. When
                        // both are null, nothing is assigned.
                        if (t != null) {
                            if (t.aupo != null && t.aupp == null)
                                cell.Value = t.aupo;

                            if (t.aupo == null && t.aupp != null)
                                cell.ValueAsHTML = t.akkf(cell.cellFont);

                            if (t.aupo != null && t.aupp != null) {
                                cell.agqt(t.aupo);
                                cell.ValueAsHTML = t.akkf(cell.cellFont);
                            }
                        }
                        else
                            cell.Value = null;

                        break;

                    // This covers NUMBER and cells with no t attribute. An empty value gives 0.
                    // Otherwise double.Parse throws on non-numeric text.
                    default:
                        if (value == "")
                            cell.Value = 0;
                        else {
                            cell.Value = double.Parse(value, CultureInfo.InvariantCulture);
                            // Setting the type to NUMBER here lets a formula cell without a t
                            // attribute get valueTypeCode 5 below.
                            if (cell.cellKind == Constants.CellType.NUMBER) type = cql.NUMBER;
                        }

                        break;
                }
            }

            if (formula != null) {
                try {
                    // A shared formula uses its own text when auna is set. Otherwise its text is
                    // built by cpb.ajvl from aunb and this cell's reference.
                    if (formula.Type == cqk.SHARED) {
                        if (formula.auna != null)
                            cell.Formula = "=" + formula.aunc;
                        else {
                            var cellName = formula.aunb;
                            cell.Formula = "=" + cpb.ajvl(sheetPart.Extras, cellName, cellRef);
                        }
                    }
                    else
                        cell.Formula = "=" + formula.aunc;

                    // This applies only when automatic calculation is off. valueTypeCode records
                    // the cached result's type: 1 for boolean, 2 for error, 5 for number or date,
                    // and 0 otherwise.
                    if (!sheet.parentWorkbook.AutoCalculation)
                        switch (type) {
                            case cql.BOOLEAN:
                                cell.valueTypeCode = 1;
                                break;
                            case cql.ERROR:
                                cell.valueTypeCode = 2;
                                break;
                            case cql.DATE_RESERVED:
                            case cql.NUMBER:
                                cell.valueTypeCode = 5;
                                break;
                            default:
                                cell.valueTypeCode = 0;
                                break;
                        }
                }
                catch (SpreadsheetFormulaException) {
                    // Any formula exception from setting the formula is replaced by one carrying
                    // ResourceStrings.Text20, and the original message is lost.
                    throw new SpreadsheetFormulaException(ResourceStrings.Text20);
                }
            }

            sheet.Rows[row].agxv(column, cell);
        }

        /// <summary>
        /// The attributes are written as r, then s, then t. The formula is written before the `v`
        /// element.
        /// </summary>
        public static void WriteCell(PackageContext context, XmlWriter writer, Cell cell, string reference) {
            cql type;
            String value;
            cpb formula;
            GetCellValue(context, cell, out type, out value, out formula);

            writer.WriteStartElement("c");
            writer.WriteAttributeString("r", reference);

            int styleIndex = GetStyleIndex(context, cell);
            // A -1 index means default formatting, so no s attribute is written.
            if (styleIndex != -1) writer.WriteAttributeString("s", styleIndex.ToString());

            // NUMBER is left implicit by omitting t. The same happens for NULLVAL.
            if (type != cql.NULLVAL && type != cql.NUMBER) writer.WriteAttributeString("t", GetTypeCode(type));
            if (formula != null) formula.ajvj(writer);

            // The break makes this loop run at most once, so it acts as an if on value being
            // non-null.
            while (value != null) {
                writer.WriteStartElement("v");

                // A NUMBER whose value text equals "nan" is written as an empty `v` element.
                if (type != cql.NUMBER || value != "nan")
                    writer.WriteString(value);

                writer.WriteEndElement();
                break;
            }

            writer.WriteEndElement();
        }

        /// <summary>
        /// All three outputs start as null or NULLVAL, so an EMPTY cell that is not a formula
        /// produces no t, no `v` and no formula.
        /// </summary>
        private static void GetCellValue(PackageContext context, Cell cell, out cql type, out string value, out cpb formula) {
            type = cql.NULLVAL;
            value = null;
            formula = null;

            switch (cell.ValueDataType) {
                case Constants.DataType.BOOLEAN:
                    type = cql.BOOLEAN;
                    value = cell.ValueAsBoolean ? "1" : "0";
                    break;
                case Constants.DataType.EMPTY:
                    break;
                case Constants.DataType.ERROR:
                    type = cql.ERROR;
                    value = cell.ValueAsExcelDisplays;
                    break;
                case Constants.DataType.NUMERIC:
                    type = cql.NUMBER;
                    value = FormatNumber(cell);
                    break;
                case Constants.DataType.STRING:
                    if (cell.cellKind != Constants.CellType.FORMULA) {
                        SharedString siNode = new SharedString(cell);

                        // If the string table returns -1, value stays null and no `v` element is
                        // written. Both string kinds are written with t="s".
                        int k = context.auof.akxu(siNode);
                        if (k != -1) {
                            type = siNode.aupp == null ? cql.STRING : cql.STRING_INLINED;

                            value = k.ToString();
                        }
                    }
                    else
                        value = cell.ValueAsUnformattedString;
                    break;
            }

            if (cell.cellKind == Constants.CellType.FORMULA) {
                formula = new cpb();
                formula.aunc = GetFormulaText(cell, context.WorkbookPart);

                if (formula.aunc != null && formula.aunc.Length != 0) {
                    if (type == cql.NULLVAL || value == null) {
                        type = cql.STRING_FUNCTION;
                    }

                    // Only the top-left cell of an array formula range is marked ARRAY and given
                    // the range reference in auna.
                    if (cell.ContainsArrayFormula) {
                        MergedRangeRecord af = cell.ativ;
                        CellAddress ag = cell.GetAddress();

                        if (af != null && ag.Row == af.FirstRow && ag.Column == af.FirstColumn) {
                            formula.Type = cqk.ARRAY;
                            formula.auna = StyleConverter.FormatRangeAddress(af.RangeAddress);
                        }
                    }
                }else if(formula.aunc==null)
                    formula = null;
            }
        }

        private static int GetStyleIndex(PackageContext context, Cell cell) {
            CellFormat x = new CellFormat(cell);

            // The result is -1 only when the font is the workbook default, aumy is 0, and each
            // other CellFormat part equals a newly constructed instance of its type. Otherwise the
            // format is registered like the column styles, and its position plus one is returned.
            if (cell.cellFont == cell.worksheet.parentWorkbook.DefaultFont && new cov() == x.aumw && new Fill() == x.aumv &&
                x.aumy == 0 && new Border2() == x.aumu && new coy() == x.aumx) return -1;

            int i = context.Styles.CellFormats.IndexOf(x);

            if (i == -1) {
                context.Styles.CellFormats.Add(x);
                i = context.Styles.CellFormats.Count - 1;
            }

            return i + 1;
        }

        private static String FormatNumber(Cell cell) {
            // A value whose fractional part is within Double.Epsilon of zero is written through
            // NumericHelpers.Truncate. Any other value uses invariant culture, so 2.5 becomes
            // "2.5".
            if (Math.Abs(cell.NumericValue - NumericHelpers.Truncate(cell.NumericValue)) <= Double.Epsilon)
            {
                return NumericHelpers.Truncate(cell.NumericValue).ToString();
            }

            return Convert.ToString(cell.NumericValue, CultureInfo.InvariantCulture);
        }

        private static String GetFormulaText(Cell cell, WorkbookExporter exporter) {
            string i = null;
            try {
                i = FormulaParser.DecompileTokens(cell.atja, cell.worksheet, exporter);
            }
            catch (Exception) {
                throw new SpreadsheetFormulaException(ResourceStrings.Text20);
            }

            MergedRangeRecord sfp = cell.ativ;
            if (sfp != null)
                i = FormulaParser.GetCellFormulaFromBytes(sfp.TrailingBytes, cell);

            // A leading "@" is removed, so "@SUM(A1)" becomes "SUM(A1)".
            if (i.StartsWith("@"))
                return i.Substring(1);

            return i;
        }

        private static string GetTypeCode(cql type) {
            switch (type) {
                case cql.BOOLEAN:
                    return "b";
                case cql.DATE_RESERVED:
                    return "d";
                case cql.ERROR:
                    return "e";
                case cql.NUMBER:
                    return "n";
                case cql.STRING_INLINED:
                // Both string kinds share the "s" code. WriteCell never asks for NULLVAL, which
                // would return null.
                case cql.STRING:
                    return "s";
                case cql.STRING_FUNCTION:
                    return "str";
                default:
                    return null;
            }
        }
    }
}
