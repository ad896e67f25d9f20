/*
 * Holds one worksheet cell. The value lives in several cached forms at once: text, a double, an
 * error byte, HTML and parsed formula bytes, and TYPE says which form is authoritative. The typed
 * getters convert from those caches. Every value write first runs the protection check, then
 * resets the caches, sets TYPE, and, when the workbook's AutoCalculation is on, recalculates the
 * cells, names, rows and columns that depend on this cell. Formulas are parsed into bytes and
 * evaluated through FormulaEngine. The result is cached with a FormulaValueType code, and
 * dependency lists on the referenced cells are rewired. Each font and format setter builds a
 * modified copy of the current object, registers it with the workbook collection and keeps the
 * instance that collection returns.
 */
namespace Bytescout.Spreadsheet
{
    using System;
    using System.Drawing;
    using System.Runtime.InteropServices;
    using System.Text;

    /// <summary>
    /// AutoDual exposes the class's public members to COM clients through a generated dual
    /// interface, so changing a public signature also changes what those clients see.
    /// </summary>
    [ClassInterface(ClassInterfaceType.AutoDual)]
    public class Cell : COM.ICell, COM.IExtFormat, COM.IFontFormat, IDisposable
    {
        /// <summary>
        /// Text form of the value. It is null after Clear and "" for a blank set through Value or
        /// ValueAsString, and several getters fall back to parsing it when AsDouble is NaN.
        /// </summary>
        internal string AsString;
        /// <summary>
        /// Numeric form of the value, with NaN meaning "no number": labels and blanks keep NaN,
        /// while booleans store 1 or 0 and errors store their code.
        /// </summary>
        internal double AsDouble;
        /// <summary>
        /// HTML text set through ValueAsHTML. SetNoCache resets it to "" and Clear sets it to null;
        /// the getter treats both as absent.
        /// </summary>
        internal string AsHTML;
        /// <summary>
        /// Parsed formula bytes, or null when the cell has no formula. Byte index 2 marks an array
        /// formula (see ContainsArrayFormula).
        /// </summary>
        internal byte[] ParsedExpression;
        /// <summary>
        /// Result kind of the last formula evaluation, as read by GetValue and the display code: 0
        /// text, 1 boolean, 2 error, 3 empty, and anything else (Calculate writes 5) numeric.
        /// </summary>
        internal byte FormulaValueType;
        /// <summary>
        /// Only bit 8 is tested, in FormulaResult.
        /// </summary>
        internal uint Flags;
        /// <summary>
        /// Error code for error cells. The value 0xff means "no error", and this is what lets the
        /// BOOLERR type tell a boolean from an error.
        /// </summary>
        internal byte AsERROR;
        internal Worksheet MyWorksheet;
        internal ushort Len;
        internal int PX;
        /// <summary>
        /// Font in use. It starts as the workbook's first font and is replaced, never edited, by
        /// the font setters.
        /// </summary>
        internal SpreadsheetFont MYFONT;
        /// <summary>
        /// Extended format in use. Locked, wrap, borders, fill and the number-format index all come
        /// from here, and every setter swaps in a new registered instance.
        /// </summary>
        internal ExtendedFormat Fmt;
        /// <summary>
        /// Record kind that decides which cache GetValue, ValueDataType and the display getters
        /// read.
        /// </summary>
        internal Constants.CellType TYPE;
        /// <summary>
        /// Cells whose formulas reference this cell. AddCellDependants fills the list, and
        /// CalculateDependent and Calculate recalculate each entry.
        /// </summary>
        internal CellRefList DPDS;
        /// <summary>
        /// Indices into the workbook's Names collection. CalculateDependent recalculates the names
        /// they point to.
        /// </summary>
        internal NameRefList DBRuler;
        /// <summary>
        /// Set once Dispose has run, so a second Dispose or the finalizer does nothing.
        /// </summary>
        private bool disposed;
        /// <summary>
        /// Row position, used to find the row's dependent cells and to test merged ranges. It must
        /// match where the worksheet stores the cell.
        /// </summary>
        private int rowIndex;
        private int columnIndex;

        /// <summary>
        /// New cells start blank and take the workbook's first font and first extended format. The
        /// sheet therefore needs at least one entry in each collection before any cell is created.
        /// </summary>
        internal Cell(Worksheet sheet, int rowIndex, int colIndex)
        {
            this.Len = 15;
            this.PX = -1;
            this.TYPE = Constants.CellType.BLANK;
            this.MyWorksheet = sheet;
            this.MYFONT = sheet.MyWorkbook.Fonts[0];
            this.Fmt = sheet.MyWorkbook.ExtendedFormats[0];
            this.rowIndex = rowIndex;
            this.columnIndex = colIndex;
        }

        /// <summary>
        /// The setter only moves the index. The caller must keep it in step with the cell's actual
        /// slot, or dependency recalculation and merge lookup will look at the wrong column.
        /// </summary>
        internal int ColumnIndex
        {
            get
            {
                return this.columnIndex;
            }
            set
            {
                this.columnIndex = value;
            }
        }

        internal int RowIndex
        {
            get
            {
                return this.rowIndex;
            }
            set
            {
                this.rowIndex = value;
            }
        }

        /// <summary>
        /// Untyped accessor that COM and .NET callers use; reads go through GetValue and writes
        /// through SetValue.
        /// </summary>
        public object Value
        {
            get
            {
                return this.GetValue();
            }
            set
            {
                this.SetValue(value);
            }
        }

        /// <summary>
        /// Picks a storage form from the runtime type of the argument. Null clears the cell,
        /// including its font and format. Integers, floats, decimals and DateTime become NUMBER,
        /// bool and FORMULAERROR become BOOLERR, text starting with '=' is tried as a formula, and
        /// anything else becomes a label.
        /// </summary>
        internal void SetValue(object Value)
        {
            // The protection check runs before anything changes, so a locked cell on a protected
            // sheet throws with its old value intact.
            this.SetValueProtection();
            // Null goes to Clear, which also resets font and format, unlike the other branches.
            if (Value == null)
            {
                this.Clear();
            }
            else
            {
                // Clearing the caches first means each branch below only sets the fields it needs.
                // AsERROR is back at 0xff, so a boolean is not read as an error.
                this.SetNoCache();
                // An argument whose ToString is empty becomes BLANK with AsString "". This also
                // guards the Value.ToString()[0] index further down against an empty string.
                if (Value.ToString() == "")
                {
                    this.AsDouble = double.NaN;
                    this.AsString = "";
                    this.TYPE = Constants.CellType.BLANK;
                }
                else if (((((Value is byte) || (Value is sbyte)) || ((Value is short) || (Value is ushort))) || (Value is int)) || (((Value is uint) || (Value is long)) || (Value is ulong)))
                {
                    // Every integer type is widened to double, and the text copy uses the current
                    // culture: 1500 stored gives AsString "1500".
                    this.AsDouble = Convert.ToDouble(Value);
                    this.AsString = this.AsDouble.ToString();
                    this.TYPE = Constants.CellType.NUMBER;
                }
                else if ((Value is float) || (Value is double) || (Value is decimal))
                {
                    this.AsDouble = Convert.ToDouble(Value);
                    this.AsString = this.AsDouble.ToString();
                    this.TYPE = Constants.CellType.NUMBER;
                }
                else if ((Value is bool) || (Value is bool))
                {
                    // A boolean is stored as 1 or 0 with the .NET text: true gives AsDouble 1 and
                    // AsString "True". AsERROR stays at 0xff from SetNoCache, which marks it as a
                    // boolean, not an error.
                    this.AsDouble = ((bool) Value) ? ((byte) 1) : ((byte) 0);
                    this.AsString = Value.ToString();
                    this.TYPE = Constants.CellType.BOOLERR;
                }
                else if (Value is Constants.FORMULAERROR)
                {
                    // The error code goes into AsERROR and is mirrored in AsDouble, and its text
                    // comes from ErrorCodes. AsERROR is no longer 0xff, so GetValue returns the
                    // error.
                    this.AsERROR = (byte) Value;
                    this.AsDouble = this.AsERROR;
                    this.AsString = ErrorCodes.ToText((byte) Value);
                    this.TYPE = Constants.CellType.BOOLERR;
                }
                else if (Value is DateTime)
                {
                    // Dates are stored as serial numbers derived from the OLE Automation value:
                    // with Use1904Dates the value is lowered by 1462, otherwise values below 61
                    // are lowered by one. For example, an OA value of 2.0 is stored as 1.0, and
                    // 100.5 stays 100.5.
                    double d = ((DateTime) Value).ToOADate();
                    if (this.MyWorksheet.MyWorkbook.Use1904Dates)
                    {
                        d -= 1462.0;
                    }
                    else if (d < 61.0)
                    {
                        d -= 1.0;
                    }
                    this.AsDouble = d;
                    this.AsString = this.AsDouble.ToString();
                    this.TYPE = Constants.CellType.NUMBER;
                    // The number format is only switched to the built-in date index when it is not
                    // already some date format, so a custom format such as "[h]:mm" survives.
                    if (this.ValueDataTypeByNumberFormatString != Constants.NumberFormatType.DateTime)
                    {
                        this.ValueDataTypeByNumberFormatString = Constants.NumberFormatType.DateTime;
                    }
                }
                else if (Value.ToString()[0] == '=')
                {
                    // The Formula setter parses and possibly calculates. Any exception from it,
                    // including parse errors, drops the text back to a plain label, so "=(" is
                    // stored as the text "=(".
                    try
                    {
                        this.Formula = Value.ToString();
                    }
                    catch (Exception)
                    {
                        this.SetValueLabel(Value.ToString());
                        this.AsDouble = double.NaN;
                        this.TYPE = Constants.CellType.LABEL;
                    }
                }
                else
                {
                    // Plain text goes through SetValueLabel for the length limit, quote-prefix and
                    // wrap handling.
                    this.SetValueLabel(Value.ToString());
                    this.AsDouble = double.NaN;
                    this.TYPE = Constants.CellType.LABEL;
                }
            }
            // Dependents are recalculated on every path, including null and blank, so formulas
            // that reference this cell see the new value.
            this.CalculateDependent();
        }

        /// <summary>
        /// Stores label text and adjusts the format to match. A leading apostrophe is stripped and
        /// recorded as the QuotePrefix format flag, and an embedded newline turns Wrap on.
        /// </summary>
        private void SetValueLabel(string Value)
        {
            // The length limit is only enforced when the document options ask for exceptions;
            // otherwise strings of any length are stored.
            if (this.MyWorksheet.MyWorkbook.Document.Options.ThrowExceptionsOnFormatLimits)
            {
                if (Value.Length > (long) this.MyWorksheet.MyWorkbook.Document.Options.MaxStringLengthAllowedPerCell)
                {
                    throw new SpreadsheetProtectionXLSSheetLimitationsException(string.Format(Res.ErrCellStringValueTooLongMax, this.MyWorksheet.MyWorkbook.Document.Options.MaxStringLengthAllowedPerCell));
                }
            }
            // Turning wrap on goes through the Wrap setter and therefore through the
            // format-protection check, so a label with a newline can throw on a protected sheet.
            if (Value.IndexOf('\n') > -1)
            {
                this.Wrap = true;
            }
            // Checking Length first keeps Value[0] from throwing on an empty string.
            if ((Value.Length > 0) && (Value[0] == '\''))
            {
                // A new format is registered only when the flag actually has to change, so
                // repeated quoted labels keep the same Fmt. For example, "'0012" stores AsString
                // "0012" with QuotePrefix on.
                if (!this.Fmt.QuotePrefix)
                {
                    this.Fmt = this.MyWorksheet.MyWorkbook.ExtendedFormats.Add(new ExtendedFormat(this.Fmt, true));
                }
                this.AsString = Value.Substring(1);
            }
            else
            {
                // Text without an apostrophe clears a QuotePrefix left over from an earlier quoted
                // label.
                if (this.Fmt.QuotePrefix)
                {
                    this.Fmt = this.MyWorksheet.MyWorkbook.ExtendedFormats.Add(new ExtendedFormat(this.Fmt, false));
                }
                this.AsString = Value;
            }
        }

        /// <summary>
        /// Writes text directly, with no protection check, no length limit, no format change and no
        /// dependent recalculation.
        /// </summary>
        internal void SetStringOnly(string value)
        {
            this.AsDouble = double.NaN;
            this.AsString = value;
            this.TYPE = Constants.CellType.LABEL;
        }

        /// <summary>
        /// Runs only when the workbook's AutoCalculation is on. It recalculates direct cell
        /// dependents, then referenced names, then cells that depend on this cell's whole row, then
        /// those on its whole column.
        /// </summary>
        private void CalculateDependent()
        {
            if (this.MyWorksheet.MyWorkbook.AutoCalculation)
            {
                if (this.DPDS != null)
                {
                    for (int m = 0; m < this.DPDS.Count; m++)
                    {
                        this.DPDS[m].Calculate();
                    }
                }
                if (this.DBRuler != null)
                {
                    for (int i = 0; i < this.DBRuler.Count; i++)
                    {
                        // DBRuler holds name indices, so each entry is looked up in the workbook's
                        // Names before it is recalculated.
                        this.MyWorksheet.MyWorkbook.Names[this.DBRuler[i]].Calculate();
                    }
                }
                // Row and column dependents are found through this cell's own row and column
                // indices, so those indices must be correct.
                if (this.MyWorksheet.Rows[this.rowIndex].DependentCells != null)
                {
                    for (int j = 0; j < this.MyWorksheet.Rows[this.rowIndex].DependentCells.Count; j++)
                    {
                        this.MyWorksheet.Rows[this.rowIndex].DependentCells[j].Calculate();
                    }
                }
                if (this.MyWorksheet.Columns[this.columnIndex].DependentCells != null)
                {
                    for (int k = 0; k < this.MyWorksheet.Columns[this.columnIndex].DependentCells.Count; k++)
                    {
                        this.MyWorksheet.Columns[this.columnIndex].DependentCells[k].Calculate();
                    }
                }
            }
        }

        /// <summary>
        /// Returns a boxed value whose type follows TYPE. Formulas use the cached FormulaValueType,
        /// NUMBER and RK return the double, BOOLERR returns a bool or a FORMULAERROR, and labels
        /// and blanks return AsString, which can be null after Clear.
        /// </summary>
        internal object GetValue()
        {
            switch (this.TYPE)
            {
                case Constants.CellType.FORMULA:
                    // Formula results are served from the cache filled by Calculate. When
                    // AutoCalculation is off, the Formula setter sets type 5, so this returns
                    // AsDouble, which is still NaN.
                    switch (this.FormulaValueType)
                    {
                        case 0:
                            return this.AsString;

                        case 1:
                            // Only exactly 1.0 is true; any other cached number reads as false.
                            return (this.AsDouble == 1.0);

                        case 2:
                            return (Constants.FORMULAERROR) this.AsERROR;

                        case 3:
                            return "";
                    }
                    return this.AsDouble;

                case Constants.CellType.NUMBER:
                case Constants.CellType.RK:
                    return this.AsDouble;

                case Constants.CellType.BOOLERR:
                    // 0xff is the "no error" marker, so a BOOLERR with it is a boolean, and any
                    // other code is an error.
                    if (this.AsERROR == 0xff)
                    {
                        return (this.AsDouble == 1.0);
                    }
                    return (Constants.FORMULAERROR) this.AsERROR;
            }
            return this.AsString;
        }

        /// <summary>
        /// Guards every font and format change. It throws only when the sheet is protected
        /// (ProtectionMode 1) and bit value 4 of ProtectionOptions is clear. With options 0x4 the
        /// change is allowed, and with 0x3 it throws.
        /// </summary>
        private void SetFormatProtection()
        {
            if ((this.MyWorksheet.ProtectionMode == 1) && ((((ushort) this.MyWorksheet.ProtectionOptions) & 4) != 4))
            {
                throw new SpreadsheetProtectionException(Res.ErrCellMergeChangingCellIsLocked);
            }
        }

        /// <summary>
        /// Guards every value change. It throws when the sheet is protected and the cell's format
        /// is Locked; unlocked cells stay writable on a protected sheet.
        /// </summary>
        private void SetValueProtection()
        {
            if ((this.MyWorksheet.ProtectionMode == 1) && this.Locked)
            {
                throw new SpreadsheetProtectionException(Res.ErrCellMergeChangingCellIsLocked);
            }
        }

        /// <summary>
        /// Resets the caches before a new value is written. TYPE, AsString, font and format are
        /// left for the caller.
        /// </summary>
        internal void SetNoCache()
        {
            this.AsHTML = "";
            this.ParsedExpression = null;
            // 0xff marks "no error", so a later boolean write is not mistaken for an error.
            this.AsERROR = 0xff;
            this.AsDouble = double.NaN;
        }

        /// <summary>
        /// Empties the value and also resets font and format to the workbook's first entries. It
        /// does not recalculate dependents and does not unregister this cell from the dependency
        /// lists.
        /// </summary>
        public void Clear()
        {
            this.SetValueProtection();
            this.AsHTML = null;
            this.ParsedExpression = null;
            this.AsERROR = 0xff;
            this.AsDouble = double.NaN;
            this.AsString = null;
            this.TYPE = Constants.CellType.BLANK;
            // Formatting is reset here, whereas the Value setter's blank-string path keeps the
            // current font and format.
            this.MYFONT = this.MyWorksheet.MyWorkbook.Fonts[0];
            this.Fmt = this.MyWorksheet.MyWorkbook.ExtendedFormats[0];
        }

        /// <summary>
        /// Produces the text a user would see. Numbers are run through NumberFormatter with the
        /// cell's number format string, the workbook's date system and its locale, booleans become
        /// "TRUE" or "FALSE", and errors become their error text.
        /// </summary>
        public string ValueAsExcelDisplays
        {
            get
            {
                switch (this.TYPE)
                {
                    case Constants.CellType.FORMULA:
                        switch (this.FormulaValueType)
                        {
                            case 0:
                                return this.AsString;

                            case 1:
                                // The .NET boolean text upper-cased: a cached 1.0 gives "TRUE",
                                // anything else "FALSE".
                                if (this.AsDouble != 1.0)
                                {
                                    return false.ToString().ToUpper();
                                }
                                return true.ToString().ToUpper();

                            case 2:
                                return ErrorCodes.ToText(this.AsERROR);

                            case 3:
                                return "";

                            default:
                                // Numeric formula results use the same formatter as stored
                                // numbers, so a cell shows the same text whether its number was
                                // typed or calculated.
                                return NumberFormatter.Format(this.AsDouble, this.NumberFormatString, this.MyWorksheet.MyWorkbook.Use1904Dates, this.MyWorksheet.MyWorkbook.Locale);
                        }

                    case Constants.CellType.NUMBER:
                    case Constants.CellType.RK:
                        return NumberFormatter.Format(this.AsDouble, this.NumberFormatString, this.MyWorksheet.MyWorkbook.Use1904Dates, this.MyWorksheet.MyWorkbook.Locale);

                    case Constants.CellType.BOOLERR:
                        if (this.AsERROR == 0xff)
                        {
                            if (this.AsDouble != 1.0)
                            {
                                return false.ToString().ToUpper();
                            }
                            return true.ToString().ToUpper();
                        }
                        // For an error cell AsString already holds the error text, set together
                        // with AsERROR.
                        return this.AsString;
                }
                // A blank cell after Clear has a null AsString, and it is shown as "".
                if (this.AsString == null)
                {
                    return "";
                }
                return this.AsString;
            }
        }

        /// <summary>
        /// The getter falls back from stored HTML to the plain text to the number, and an empty
        /// cell gives "". The setter keeps the HTML and also stores its plain-text conversion as a
        /// label, so the other getters still see readable text.
        /// </summary>
        public string ValueAsHTML
        {
            get
            {
                if ((this.AsHTML != null) && (this.AsHTML != ""))
                {
                    return this.AsHTML;
                }
                if ((this.AsString != null) && (this.AsString != ""))
                {
                    return this.AsString;
                }
                if (!double.IsNaN(this.AsDouble))
                {
                    return this.AsDouble.ToString();
                }
                return "";
            }
            set
            {
                this.SetValueProtection();
                this.SetNoCache();
                this.AsHTML = value;
                // The plain text goes through SetValueLabel, so the length limit, quote prefix and
                // wrap rules apply to the converted text, not to the markup.
                this.SetValueLabel(HtmlConverter.ToPlainText(value));
                // TYPE is set after SetValueLabel, and the HTML string stays in AsHTML for the
                // getter.
                this.TYPE = Constants.CellType.LABEL;
            }
        }

        /// <summary>
        /// Reading returns the displayed text, not the raw text. A number formatted with two
        /// decimals therefore reads as "1.50", not "1.5".
        /// </summary>
        public string ValueAsString
        {
            get
            {
                return this.ValueAsExcelDisplays;
            }
            set
            {
                this.SetValueProtection();
                this.SetNoCache();
                // An empty string makes the cell BLANK, not an empty label; null text continues
                // into SetValueLabel.
                if (value == "")
                {
                    this.AsString = "";
                    this.TYPE = Constants.CellType.BLANK;
                }
                else
                {
                    this.SetValueLabel(value);
                    this.TYPE = Constants.CellType.LABEL;
                }
                // Dependents are recalculated after both the blank and the label branch.
                this.CalculateDependent();
            }
        }

        public double ValueAsDouble
        {
            get
            {
                if (double.IsNaN(this.AsDouble))
                {
                    // This is the only typed getter that recalculates on demand, which matters
                    // when AutoCalculation left a formula's result uncalculated.
                    if (this.ParsedExpression != null)
                    {
                        this.Calculate();
                    }
                    if (!double.IsNaN(this.AsDouble))
                    {
                        return this.AsDouble;
                    }
                }
                else
                {
                    return this.AsDouble;
                }
                return Convert.ToDouble(this.AsString);
            }
            set
            {
                this.SetValueProtection();
                this.SetNoCache();
                // Writes the number with its culture text copy and type NUMBER, but does not touch
                // the number format.
                this.AsDouble = value;
                this.AsString = this.AsDouble.ToString();
                this.TYPE = Constants.CellType.NUMBER;
                this.CalculateDependent();
            }
        }

        /// <summary>
        /// Reads the double, or parses the text when the double is NaN, and truncates toward zero.
        /// Unlike ValueAsDouble it does not recalculate a pending formula.
        /// </summary>
        public int ValueAsInteger
        {
            get
            {
                double d = double.IsNaN(this.AsDouble) ? Convert.ToDouble(this.AsString) : this.AsDouble;
                // The cast drops the fraction: 2.9 gives 2 and -2.9 gives -2.
                return (int) d;
            }
            set
            {
                this.SetValueProtection();
                this.SetNoCache();
                this.AsDouble = value;
                this.AsString = this.AsDouble.ToString();
                this.TYPE = Constants.CellType.NUMBER;
                this.CalculateDependent();
            }
        }

        /// <summary>
        /// A numeric cache is true only when it is exactly 1.0, so 2.0 reads false. Without a
        /// number the text is parsed with Convert.ToBoolean, which accepts "True" or "False" in any
        /// case and throws for other text.
        /// </summary>
        public bool ValueAsBoolean
        {
            get
            {
                if (double.IsNaN(this.AsDouble))
                {
                    return Convert.ToBoolean(this.AsString);
                }
                if (this.AsDouble != 1.0)
                {
                    return false;
                }
                return true;
            }
            set
            {
                this.SetValueProtection();
                this.SetNoCache();
                // A boolean written here is stored like one written through Value: 1 or 0, the
                // .NET text, and type BOOLERR.
                this.AsDouble = value ? ((byte) 1) : ((byte) 0);
                this.AsString = value.ToString();
                this.TYPE = Constants.CellType.BOOLERR;
                this.CalculateDependent();
            }
        }

        /// <summary>
        /// Raw value with no number formatting. The text wins if present, then the double in the
        /// current culture, then the error text, and "" when there is nothing.
        /// </summary>
        public string ValueAsUnformattedString
        {
            get
            {
                if ((this.AsString != null) && (this.AsString != ""))
                {
                    return this.AsString;
                }
                if (!double.IsNaN(this.AsDouble))
                {
                    return this.AsDouble.ToString();
                }
                // Error cells normally also carry their text in AsString, so this branch is
                // reached only when that text is empty.
                if (this.AsERROR == 0xff)
                {
                    return "";
                }
                return ErrorCodes.ToText(this.AsERROR);
            }
        }

        /// <summary>
        /// Numeric cells, and formulas whose cached result is numeric (type 5), are converted back
        /// from the stored serial. Text cells are parsed with Convert.ToDateTime. Anything else,
        /// such as a boolean, throws SpreadsheetException.
        /// </summary>
        public DateTime ValueAsDateTime
        {
            get
            {
                Constants.CellType tYPE = this.TYPE;
                if ((tYPE == Constants.CellType.NUMBER) || (tYPE == Constants.CellType.RK) || ((tYPE == Constants.CellType.FORMULA) && (this.FormulaValueType == 5)))
                {
                    // This reverses the write-side shift. In the 1904 system 1462 is added back,
                    // and in the default system serials below 60 gain one: stored 1.0 becomes OA
                    // 2.0, and 100.5 stays 100.5.
                    if (this.MyWorksheet.MyWorkbook.Use1904Dates)
                    {
                        return DateTime.FromOADate(this.AsDouble + 1462.0);
                    }
                    if (this.AsDouble < 60.0)
                    {
                        return DateTime.FromOADate(this.AsDouble + 1.0);
                    }
                    return DateTime.FromOADate(this.AsDouble);
                }
                if ((this.AsString != null) && (this.AsString != ""))
                {
                    return Convert.ToDateTime(this.AsString);
                }
                // Blank cells and cells that are neither numeric nor text end here, and so do
                // formulas whose result is not numeric.
                throw new SpreadsheetException(Res.ErrCellIsNotDateTimeFormat);
            }
            set
            {
                // Uses the same serial conversion as SetValue, then stores the result through
                // Value. That step brings in the protection check, cache reset and dependent
                // recalculation.
                double oADate = value.ToOADate();
                if (this.MyWorksheet.MyWorkbook.Use1904Dates)
                {
                    oADate -= 1462.0;
                }
                else if (oADate < 61.0)
                {
                    oADate -= 1.0;
                }
                this.Value = oADate;
                // The format is applied after the value is written, and only when the current
                // format is not already a date type, so custom date formats are kept.
                if (this.ValueDataTypeByNumberFormatString != Constants.NumberFormatType.DateTime)
                {
                    this.ValueDataTypeByNumberFormatString = Constants.NumberFormatType.DateTime;
                }
            }
        }

        /// <summary>
        /// True when the cached double has no fractional part; cells without a number (NaN) are
        /// never integers.
        /// </summary>
        public bool IsInteger
        {
            get
            {
                if (double.IsNaN(this.AsDouble))
                {
                    return false;
                }
                // The difference is compared with double.Epsilon, so only an exact zero fraction
                // counts: 3.0 gives 0 and true, and 3.5 gives 0.5 and false.
                if ((this.AsDouble - ((int) this.AsDouble)) <= double.Epsilon)
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Maps TYPE, and for formulas the cached FormulaValueType, onto the public data type, in
        /// the same order GetValue uses to choose a boxed value.
        /// </summary>
        public Constants.DataType ValueDataType
        {
            get
            {
                switch (this.TYPE)
                {
                    case Constants.CellType.FORMULA:
                        switch (this.FormulaValueType)
                        {
                            case 0:
                                return Constants.DataType.STRING;

                            case 1:
                                return Constants.DataType.BOOLEAN;

                            case 2:
                                return Constants.DataType.ERROR;

                            case 3:
                                return Constants.DataType.EMPTY;
                        }
                        return Constants.DataType.NUMERIC;

                    case Constants.CellType.NUMBER:
                    case Constants.CellType.RK:
                        return Constants.DataType.NUMERIC;

                    case Constants.CellType.BOOLERR:
                        if (this.AsERROR != 0xff)
                        {
                            return Constants.DataType.ERROR;
                        }
                        return Constants.DataType.BOOLEAN;
                }
                // Labels with text are STRING. Blanks, and labels whose text is null or "", are
                // EMPTY.
                if ((this.AsString != null) && (this.AsString != ""))
                {
                    return Constants.DataType.STRING;
                }
                return Constants.DataType.EMPTY;
            }
        }

        /// <summary>
        /// Reads the marker byte at index 2 of the parsed expression. The expression must be at
        /// least three bytes long or the index throws.
        /// </summary>
        public bool ContainsArrayFormula
        {
            get
            {
                if (this.ParsedExpression == null)
                {
                    return false;
                }
                if (this.ParsedExpression[2] == 1)
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// For a cell inside an array formula, the token at offset 2 holds the anchor row and
        /// column. The shared formula is found in the sheet's ArrayFormulas under the key
        /// "row|column", so row 3 and column 4 give "3|4".
        /// </summary>
        internal ArrayFormula ParentArrayFormula
        {
            get
            {
                if (!this.ContainsArrayFormula)
                {
                    return null;
                }
                ArrayToken token = (ArrayToken) TokenReader.Read(this.ParsedExpression, 2);
                uint index = token.Row;
                uint num2 = token.Column;
                // A missing key returns null instead of throwing, and Formula and FormulaResult
                // then treat the cell as having no usable array formula.
                if (this.MyWorksheet.ArrayFormulas.ContainsKey(index.ToString() + "|" + num2.ToString()))
                {
                    return this.MyWorksheet.ArrayFormulas[index.ToString() + "|" + num2.ToString()];
                }
                return null;
            }
        }

        /// <summary>
        /// The getter renders the parsed bytes back to text. An array-formula member shows the
        /// shared formula in braces. The setter requires a leading '=' plus at least one more
        /// character, parses the rest, and calculates at once when AutoCalculation is on.
        /// </summary>
        public string Formula
        {
            get
            {
                if (this.ParsedExpression == null)
                {
                    return "";
                }
                // Member cells of an array formula show the shared expression, rendered relative
                // to this cell and wrapped in braces, e.g. "{...}".
                if (this.ContainsArrayFormula)
                {
                    ArrayFormula lf = this.ParentArrayFormula;
                    if (lf != null)
                    {
                        return ("{" + FormulaEngine.ToText(lf.Expression, this) + "}");
                    }
                    return "";
                }
                return FormulaEngine.ToText(this.ParsedExpression, this);
            }
            set
            {
                this.SetValueProtection();
                // A null value throws NullReferenceException, and an empty string throws
                // IndexOutOfRangeException, before the syntax check can report its own message.
                if (value[0] != '=')
                {
                    throw new Exception(Res.FormulaWrongSyntax);
                }
                // A lone "=" has no expression to parse and is rejected with the same syntax
                // message.
                if (value.Length <= 1)
                {
                    throw new Exception(Res.FormulaWrongSyntax);
                }
                // The old bytes are copied before ParsedExpression is replaced, so
                // AddCellDependants can still find the references the previous formula held and
                // unregister this cell from them.
                byte[] dest = null;
                if (this.ParsedExpression != null)
                {
                    dest = (byte[]) this.ParsedExpression.Clone();
                }
                // A parse failure throws before TYPE or the dependency lists change, leaving the
                // previous formula bytes in place.
                this.ParsedExpression = FormulaEngine.Parse(value.Substring(1), this.MyWorksheet.MyWorkbook);
                this.TYPE = Constants.CellType.FORMULA;
                // With AutoCalculation off the result is not computed. Type 5 marks it numeric, so
                // getters return the NaN cache until Calculate or ValueAsDouble runs.
                if (this.MyWorksheet.MyWorkbook.AutoCalculation)
                {
                    this.Calculate();
                }
                else
                {
                    this.FormulaValueType = 5;
                }
                // Rewiring runs after calculation, and only after parsing has succeeded.
                this.AddCellDependants(dest, this.ParsedExpression);
            }
        }

        /// <summary>
        /// Keeps the reverse references in step with a formula change. This cell is removed from
        /// the dependent lists of everything the old expression referenced, then added to those of
        /// everything the new one references. Nothing happens unless the workbook's
        /// DependencyTracking is on.
        /// </summary>
        internal void AddCellDependants(byte[] oldExpression, byte[] newExpression)
        {
            if (this.MyWorksheet.MyWorkbook.DependencyTracking)
            {
                Workbook workbook = this.MyWorksheet.MyWorkbook;
                Worksheet sheet = this.MyWorksheet;
                CellRefList cells;
                NameRefList names;
                RowRefList rows;
                ColumnRefList columns;
                // A cell that had no formula has no old references to remove, so only the adding
                // half runs.
                if (oldExpression != null)
                {
                    // The same reference lookup is used for old and new expressions, so a
                    // reference dropped from the formula is also dropped from the matching list.
                    FormulaEngine.GetReferences(oldExpression, workbook, sheet, out cells, out names, out rows, out columns);
                    for (int i = 0; i < cells.Count; i++)
                    {
                        if (cells[i].DPDS != null)
                        {
                            cells[i].DPDS.Remove(this);
                        }
                    }
                    for (int j = 0; j < names.Count; j++)
                    {
                        if (workbook.Names[names[j]].DependentCells != null)
                        {
                            workbook.Names[names[j]].DependentCells.Remove(this);
                        }
                    }
                    for (int k = 0; k < rows.Count; k++)
                    {
                        if (rows[k].DependentCells != null)
                        {
                            rows[k].DependentCells.Remove(this);
                        }
                    }
                    for (int m = 0; m < columns.Count; m++)
                    {
                        if (columns[m].DependentCells != null)
                        {
                            columns[m].DependentCells.Remove(this);
                        }
                    }
                }
                // Each kind of reference gets its own list, which is created on first use: cells
                // get DPDS, names and whole rows or columns get DependentCells.
                FormulaEngine.GetReferences(newExpression, workbook, sheet, out cells, out names, out rows, out columns);
                for (int n = 0; n < cells.Count; n++)
                {
                    if (cells[n].DPDS == null)
                    {
                        cells[n].DPDS = new CellRefList();
                    }
                    // The cell is appended without a duplicate check, so rewiring relies on the
                    // removal pass above having run for the previous expression.
                    cells[n].DPDS.Add(this);
                }
                for (int num6 = 0; num6 < names.Count; num6++)
                {
                    if (workbook.Names[names[num6]].DependentCells == null)
                    {
                        workbook.Names[names[num6]].DependentCells = new CellRefList();
                    }
                    workbook.Names[names[num6]].DependentCells.Add(this);
                }
                for (int num7 = 0; num7 < rows.Count; num7++)
                {
                    if (rows[num7].DependentCells == null)
                    {
                        rows[num7].DependentCells = new CellRefList();
                    }
                    rows[num7].DependentCells.Add(this);
                }
                int num8 = 0;
                while (num8 < columns.Count)
                {
                    if (columns[num8].DependentCells == null)
                    {
                        columns[num8].DependentCells = new CellRefList();
                    }
                    columns[num8].DependentCells.Add(this);
                    num8++;
                }
            }
        }

        /// <summary>
        /// Evaluates the formula without touching any cache. Ordinary formulas evaluate their own
        /// bytes. Array members evaluate the shared array expression in this cell's context. Null
        /// is returned when there is no formula or no matching array entry.
        /// </summary>
        internal object FormulaResult
        {
            get
            {
                if (this.ParsedExpression == null)
                {
                    return null;
                }
                if (!this.ContainsArrayFormula || ((this.Flags & 8) == 1))
                {
                    return FormulaEngine.Evaluate(this.ParsedExpression, this);
                }
                // The anchor position read here matches the key format of ParentArrayFormula,
                // "row|column".
                ArrayToken token = (ArrayToken) TokenReader.Read(this.ParsedExpression, 2);
                uint arryi = token.Row;
                uint arryj = token.Column;
                if (this.MyWorksheet.ArrayFormulas.ContainsKey(arryi.ToString() + "|" + arryj.ToString()))
                {
                    return FormulaEngine.Evaluate(this.MyWorksheet.ArrayFormulas[arryi.ToString() + "|" + arryj.ToString()].Expression, this);
                }
                // An array member whose anchor has no entry in ArrayFormulas yields null, which
                // Calculate stores as an empty result.
                return null;
            }
        }

        /// <summary>
        /// Re-evaluates a FORMULA cell and caches the result in AsDouble, AsString and
        /// FormulaValueType. When AutoCalculation is on, it then recalculates the direct dependents
        /// in DPDS. Cells of other types are left unchanged.
        /// </summary>
        public void Calculate()
        {
            // Recalculation counts as a value change, so calculating a locked cell on a protected
            // sheet throws.
            this.SetValueProtection();
            if (this.TYPE == Constants.CellType.FORMULA)
            {
                try
                {
                    object formulaResult = this.FormulaResult;
                    // A null result or empty text becomes type 3, which GetValue returns as "" and
                    // ValueDataType reports as EMPTY.
                    if ((formulaResult == null) || (formulaResult.ToString() == ""))
                    {
                        this.AsDouble = double.NaN;
                        this.AsString = "";
                        this.FormulaValueType = 3;
                    }
                    else
                    {
                        int num2;
                        // Small integer results are widened into the double cache and marked
                        // numeric (type 5): an int result of 7 gives AsDouble 7 and AsString "7".
                        if ((((formulaResult is byte) || (formulaResult is sbyte)) || ((formulaResult is short) || (formulaResult is ushort))) || (formulaResult is int))
                        {
                            this.AsDouble = (int) formulaResult;
                            this.AsString = this.AsDouble.ToString();
                            this.FormulaValueType = 5;
                        }
                        else if (formulaResult is uint)
                        {
                            // An unsigned int goes through Convert.ToInt64, so the full uint range
                            // fits before it is widened to double.
                            this.AsDouble = Convert.ToInt64(formulaResult);
                            this.AsString = this.AsDouble.ToString();
                            this.FormulaValueType = 5;
                        }
                        else if ((formulaResult is long) || (formulaResult is ulong))
                        {
                            this.AsDouble = (long) formulaResult;
                            this.AsString = this.AsDouble.ToString();
                            this.FormulaValueType = 5;
                        }
                        else if ((formulaResult is float) || (formulaResult is double))
                        {
                            this.AsDouble = (double) formulaResult;
                            this.AsString = this.AsDouble.ToString();
                            this.FormulaValueType = 5;
                        }
                        else if ((formulaResult is bool) || (formulaResult is bool))
                        {
                            // A boolean result is cached as 1 or 0 with type 1, which the getters
                            // turn back into true or false.
                            this.AsDouble = ((bool) formulaResult) ? ((byte) 1) : ((byte) 0);
                            this.AsString = formulaResult.ToString();
                            this.FormulaValueType = 1;
                        }
                        else if (formulaResult is Constants.FORMULAERROR)
                        {
                            // An error result keeps its code in AsERROR and its text in AsString,
                            // and is marked type 2.
                            this.AsERROR = (byte) formulaResult;
                            this.AsDouble = this.AsERROR;
                            this.AsString = ErrorCodes.ToText((byte) formulaResult);
                            this.FormulaValueType = 2;
                        }
                        else
                        {
                            // Any other result is stored as label text through SetValueLabel, so
                            // its length limit, quote prefix and wrap rules apply, and it is
                            // marked type 0.
                            this.SetValueLabel(formulaResult.ToString());
                            this.AsDouble = double.NaN;
                            this.FormulaValueType = 0;
                        }
                        // Dependents are recalculated only after a non-empty result. An empty
                        // result (type 3) leaves them as they were.
                        if ((this.MyWorksheet.MyWorkbook.AutoCalculation && (this.DPDS != null)) && (this.DPDS.Count > 0))
                        {
                            num2 = 0;
                            while (num2 < this.DPDS.Count)
                            {
                                this.DPDS[num2].Calculate();
                                num2++;
                            }
                        }
                    }
                }
                catch (FuncNotSupportedException)
                {
                    // An unsupported function is ignored unless the document options ask for the
                    // exception. In that case the caches keep whatever the previous calculation
                    // left.
                    if (this.MyWorksheet.MyWorkbook.Document.Options.ThrowExceptionOnUnsupportedFormula)
                    {
                        throw;
                    }
                }
            }
        }

        /// <summary>
        /// Exposes TYPE without the checks the value setters apply, so a caller can change the
        /// record kind without touching the caches.
        /// </summary>
        internal Constants.CellType RecordType
        {
            get
            {
                return this.TYPE;
            }
            set
            {
                this.TYPE = value;
            }
        }

        /// <summary>
        /// The setter derives a new font from the given System.Drawing font and the current one,
        /// registers it with the workbook's Fonts, and keeps the returned instance.
        /// </summary>
        public System.Drawing.Font Font
        {
            get
            {
                return this.MYFONT.Font;
            }
            set
            {
                this.SetFormatProtection();
                this.MYFONT = this.MyWorksheet.MyWorkbook.Fonts.Add(new SpreadsheetFont(value, this.MYFONT));
            }
        }

        /// <summary>
        /// Builds a font from scratch instead of from the current one: escapement is reset to None
        /// and underline is either none or single. Color.FromArgb throws ArgumentException for any
        /// component outside 0 to 255.
        /// </summary>
        public void SetFontProperties(string FontName, bool IsBold, bool IsItalic, bool IsUnderline, float Size, int R, int G, int B)
        {
            this.SetFormatProtection();
            System.Drawing.Color foreColor = System.Drawing.Color.FromArgb(R, G, B);
            FontStyle regular = FontStyle.Regular;
            if (IsBold)
            {
                regular |= FontStyle.Bold;
            }
            if (IsItalic)
            {
                regular |= FontStyle.Italic;
            }
            // Underline is recorded twice, as the drawing style flag and as the underline style,
            // so both views of the font agree.
            Constants.FontUnderlineStyle single = Constants.FontUnderlineStyle.None;
            if (IsUnderline)
            {
                regular |= FontStyle.Underline;
                single = Constants.FontUnderlineStyle.Single;
            }
            this.MYFONT = this.MyWorksheet.MyWorkbook.Fonts.Add(new SpreadsheetFont(FontName, Size, regular, foreColor, Constants.FontEscapementType.None, single, 0));
        }

        /// <summary>
        /// The setter derives from the current font with only the color changed, and keeps the
        /// registered copy.
        /// </summary>
        public System.Drawing.Color FontColor
        {
            get
            {
                return this.MYFONT.FontColor;
            }
            set
            {
                this.SetFormatProtection();
                this.MYFONT = this.MyWorksheet.MyWorkbook.Fonts.Add(new SpreadsheetFont(this.MYFONT, value));
            }
        }

        /// <summary>
        /// Goes through the FontColor setter, so the format-protection check still applies.
        /// </summary>
        public void SetFontColorRGB(int r, int g, int b)
        {
            this.FontColor = System.Drawing.Color.FromArgb(r, g, b);
        }

        /// <summary>
        /// The getter maps the font's color to an index in the workbook's Colors palette. The
        /// setter builds the font from that index through a separate constructor overload.
        /// </summary>
        public ushort FontColorIndex
        {
            get
            {
                return this.MYFONT.GetColorIndex(this.MyWorksheet.MyWorkbook.Colors);
            }
            set
            {
                this.SetFormatProtection();
                this.MYFONT = this.MyWorksheet.MyWorkbook.Fonts.Add(new SpreadsheetFont(this.MYFONT, value));
            }
        }

        /// <summary>
        /// Each font property setter follows the same pattern: copy the current font with one
        /// change, register it, and keep what Fonts.Add returns.
        /// </summary>
        public Constants.FontEscapementType FontEscapement
        {
            get
            {
                return this.MYFONT.Escapement;
            }
            set
            {
                this.SetFormatProtection();
                this.MYFONT = this.MyWorksheet.MyWorkbook.Fonts.Add(new SpreadsheetFont(this.MYFONT, value));
            }
        }

        public Constants.FontUnderlineStyle FontUnderline
        {
            get
            {
                return this.MYFONT.Underline;
            }
            set
            {
                this.SetFormatProtection();
                this.MYFONT = this.MyWorksheet.MyWorkbook.Fonts.Add(new SpreadsheetFont(this.MYFONT, value));
            }
        }

        /// <summary>
        /// The setter registers the supplied format as given and does not copy it first.
        /// </summary>
        public ExtendedFormat CellFormat
        {
            get
            {
                return this.Fmt;
            }
            set
            {
                this.SetFormatProtection();
                this.Fmt = this.MyWorksheet.MyWorkbook.ExtendedFormats.Add(value);
            }
        }

        /// <summary>
        /// Locked is what SetValueProtection reads, so turning it off makes the cell writable on a
        /// protected sheet. The setter carries HiddenFormula over into the new format.
        /// </summary>
        public bool Locked
        {
            get
            {
                return this.Fmt.Locked;
            }
            set
            {
                this.SetFormatProtection();
                this.Fmt = this.MyWorksheet.MyWorkbook.ExtendedFormats.Add(new ExtendedFormat(this.Fmt, value, this.Fmt.HiddenFormula));
            }
        }

        /// <summary>
        /// The setter carries Locked over; both flags share one ExtendedFormat constructor
        /// overload.
        /// </summary>
        public bool HiddenFormula
        {
            get
            {
                return this.Fmt.HiddenFormula;
            }
            set
            {
                this.SetFormatProtection();
                this.Fmt = this.MyWorksheet.MyWorkbook.ExtendedFormats.Add(new ExtendedFormat(this.Fmt, this.Fmt.Locked, value));
            }
        }

        /// <summary>
        /// Horizontal and vertical alignment, reading order and fill pattern all use a two-argument
        /// ExtendedFormat constructor. The overload is chosen by the enum type of the value, so the
        /// argument type decides which property changes.
        /// </summary>
        public Constants.AlignmentHorizontal AlignmentHorizontal
        {
            get
            {
                return this.Fmt.HorizontalAlignment;
            }
            set
            {
                this.SetFormatProtection();
                this.Fmt = this.MyWorksheet.MyWorkbook.ExtendedFormats.Add(new ExtendedFormat(this.Fmt, value));
            }
        }

        public Constants.AlignmentVertical AlignmentVertical
        {
            get
            {
                return this.Fmt.VerticalAlignment;
            }
            set
            {
                this.SetFormatProtection();
                this.Fmt = this.MyWorksheet.MyWorkbook.ExtendedFormats.Add(new ExtendedFormat(this.Fmt, value));
            }
        }

        /// <summary>
        /// Wrap, ShrinkToFit and MergeCells go through one constructor together, so each setter
        /// passes the other two through unchanged.
        /// </summary>
        public bool Wrap
        {
            get
            {
                return this.Fmt.Wrap;
            }
            set
            {
                this.SetFormatProtection();
                this.Fmt = this.MyWorksheet.MyWorkbook.ExtendedFormats.Add(new ExtendedFormat(this.Fmt, value, this.Fmt.ShrinkToFit, this.Fmt.MergeCells));
            }
        }

        public bool ShrinkToFit
        {
            get
            {
                return this.Fmt.ShrinkToFit;
            }
            set
            {
                this.SetFormatProtection();
                this.Fmt = this.MyWorksheet.MyWorkbook.ExtendedFormats.Add(new ExtendedFormat(this.Fmt, this.Fmt.Wrap, value, this.Fmt.MergeCells));
            }
        }

        /// <summary>
        /// Rotation and Indent share a constructor; each setter keeps the other value.
        /// </summary>
        public byte Rotation
        {
            get
            {
                return this.Fmt.Rotation;
            }
            set
            {
                this.SetFormatProtection();
                this.Fmt = this.MyWorksheet.MyWorkbook.ExtendedFormats.Add(new ExtendedFormat(this.Fmt, value, this.Fmt.Indent));
            }
        }

        public byte Indent
        {
            get
            {
                return this.Fmt.Indent;
            }
            set
            {
                this.SetFormatProtection();
                this.Fmt = this.MyWorksheet.MyWorkbook.ExtendedFormats.Add(new ExtendedFormat(this.Fmt, this.Fmt.Rotation, value));
            }
        }

        public Constants.ReadingOrder TextDirection
        {
            get
            {
                return this.Fmt.ReadingOrder;
            }
            set
            {
                this.SetFormatProtection();
                this.Fmt = this.MyWorksheet.MyWorkbook.ExtendedFormats.Add(new ExtendedFormat(this.Fmt, value));
            }
        }

        /// <summary>
        /// The four border styles go through one constructor in left, right, top, bottom order, so
        /// each setter passes the other three through in those positions.
        /// </summary>
        public Constants.LineStyle LeftBorderStyle
        {
            get
            {
                return this.Fmt.LeftBorderStyle;
            }
            set
            {
                this.SetFormatProtection();
                this.Fmt = this.MyWorksheet.MyWorkbook.ExtendedFormats.Add(new ExtendedFormat(this.Fmt, value, this.Fmt.RightBorderStyle, this.Fmt.TopBorderStyle, this.Fmt.BottomBorderStyle));
            }
        }

        public Constants.LineStyle RightBorderStyle
        {
            get
            {
                return this.Fmt.RightBorderStyle;
            }
            set
            {
                this.SetFormatProtection();
                this.Fmt = this.MyWorksheet.MyWorkbook.ExtendedFormats.Add(new ExtendedFormat(this.Fmt, this.Fmt.LeftBorderStyle, value, this.Fmt.TopBorderStyle, this.Fmt.BottomBorderStyle));
            }
        }

        public Constants.LineStyle TopBorderStyle
        {
            get
            {
                return this.Fmt.TopBorderStyle;
            }
            set
            {
                this.SetFormatProtection();
                this.Fmt = this.MyWorksheet.MyWorkbook.ExtendedFormats.Add(new ExtendedFormat(this.Fmt, this.Fmt.LeftBorderStyle, this.Fmt.RightBorderStyle, value, this.Fmt.BottomBorderStyle));
            }
        }

        public Constants.LineStyle BottomBorderStyle
        {
            get
            {
                return this.Fmt.BottomBorderStyle;
            }
            set
            {
                this.SetFormatProtection();
                this.Fmt = this.MyWorksheet.MyWorkbook.ExtendedFormats.Add(new ExtendedFormat(this.Fmt, this.Fmt.LeftBorderStyle, this.Fmt.RightBorderStyle, this.Fmt.TopBorderStyle, value));
            }
        }

        /// <summary>
        /// The diagonal style, color and the up and down line flags share a constructor, and each
        /// diagonal setter rebuilds the format from all four.
        /// </summary>
        public Constants.LineStyle DiagonalBorderStyle
        {
            get
            {
                return this.Fmt.DiagonalBorderStyle;
            }
            set
            {
                this.SetFormatProtection();
                this.Fmt = this.MyWorksheet.MyWorkbook.ExtendedFormats.Add(new ExtendedFormat(this.Fmt, this.Fmt.DiagonalDownLine, this.Fmt.DiagonalUpLine, value, this.Fmt.DiagonalBorderColor));
            }
        }

        /// <summary>
        /// Border colors use the same left, right, top, bottom order as the border styles, but a
        /// Color overload of the constructor.
        /// </summary>
        public System.Drawing.Color LeftBorderColor
        {
            get
            {
                return this.Fmt.LeftBorderColor;
            }
            set
            {
                this.SetFormatProtection();
                this.Fmt = this.MyWorksheet.MyWorkbook.ExtendedFormats.Add(new ExtendedFormat(this.Fmt, value, this.Fmt.RightBorderColor, this.Fmt.TopBorderColor, this.Fmt.BottomBorderColor));
            }
        }

        public System.Drawing.Color RightBorderColor
        {
            get
            {
                return this.Fmt.RightBorderColor;
            }
            set
            {
                this.SetFormatProtection();
                this.Fmt = this.MyWorksheet.MyWorkbook.ExtendedFormats.Add(new ExtendedFormat(this.Fmt, this.Fmt.LeftBorderColor, value, this.Fmt.TopBorderColor, this.Fmt.BottomBorderColor));
            }
        }

        public System.Drawing.Color TopBorderColor
        {
            get
            {
                return this.Fmt.TopBorderColor;
            }
            set
            {
                this.SetFormatProtection();
                this.Fmt = this.MyWorksheet.MyWorkbook.ExtendedFormats.Add(new ExtendedFormat(this.Fmt, this.Fmt.LeftBorderColor, this.Fmt.RightBorderColor, value, this.Fmt.BottomBorderColor));
            }
        }

        public System.Drawing.Color BottomBorderColor
        {
            get
            {
                return this.Fmt.BottomBorderColor;
            }
            set
            {
                this.SetFormatProtection();
                this.Fmt = this.MyWorksheet.MyWorkbook.ExtendedFormats.Add(new ExtendedFormat(this.Fmt, this.Fmt.LeftBorderColor, this.Fmt.RightBorderColor, this.Fmt.TopBorderColor, value));
            }
        }

        public System.Drawing.Color DiagonalBorderColor
        {
            get
            {
                return this.Fmt.DiagonalBorderColor;
            }
            set
            {
                this.SetFormatProtection();
                this.Fmt = this.MyWorksheet.MyWorkbook.ExtendedFormats.Add(new ExtendedFormat(this.Fmt, this.Fmt.DiagonalDownLine, this.Fmt.DiagonalUpLine, this.Fmt.DiagonalBorderStyle, value));
            }
        }

        /// <summary>
        /// Diagonal line flags take the first two positions of the diagonal constructor, followed
        /// by the current style and color.
        /// </summary>
        public bool IsDiagonalDownLine
        {
            get
            {
                return this.Fmt.DiagonalDownLine;
            }
            set
            {
                this.SetFormatProtection();
                this.Fmt = this.MyWorksheet.MyWorkbook.ExtendedFormats.Add(new ExtendedFormat(this.Fmt, value, this.Fmt.DiagonalUpLine, this.Fmt.DiagonalBorderStyle, this.Fmt.DiagonalBorderColor));
            }
        }

        public bool IsDiagonalUpLine
        {
            get
            {
                return this.Fmt.DiagonalUpLine;
            }
            set
            {
                this.SetFormatProtection();
                this.Fmt = this.MyWorksheet.MyWorkbook.ExtendedFormats.Add(new ExtendedFormat(this.Fmt, this.Fmt.DiagonalDownLine, value, this.Fmt.DiagonalBorderStyle, this.Fmt.DiagonalBorderColor));
            }
        }

        public Constants.PatternStyle FillPattern
        {
            get
            {
                return this.Fmt.FillPattern;
            }
            set
            {
                this.SetFormatProtection();
                this.Fmt = this.MyWorksheet.MyWorkbook.ExtendedFormats.Add(new ExtendedFormat(this.Fmt, value));
            }
        }

        /// <summary>
        /// Back and fore fill colors are passed as a pair, in that order, so each setter keeps the
        /// other color.
        /// </summary>
        public System.Drawing.Color FillPatternBackColor
        {
            get
            {
                return this.Fmt.FillPatternBackColor;
            }
            set
            {
                this.SetFormatProtection();
                this.Fmt = this.MyWorksheet.MyWorkbook.ExtendedFormats.Add(new ExtendedFormat(this.Fmt, value, this.Fmt.FillPatternForeColor));
            }
        }

        public System.Drawing.Color FillPatternForeColor
        {
            get
            {
                return this.Fmt.FillPatternForeColor;
            }
            set
            {
                this.SetFormatProtection();
                this.Fmt = this.MyWorksheet.MyWorkbook.ExtendedFormats.Add(new ExtendedFormat(this.Fmt, this.Fmt.FillPatternBackColor, value));
            }
        }

        /// <summary>
        /// Runs the full MergedWith scan and only checks whether a range was found.
        /// </summary>
        public bool Merged
        {
            get
            {
                return (this.MergedWith != null);
            }
        }

        /// <summary>
        /// Walks the sheet's merged ranges in order and returns the first one whose row and column
        /// bounds, both inclusive, contain this cell. A range with rows 2 to 4 and columns 1 to 3
        /// matches the cell at row 3, column 1.
        /// </summary>
        public Range MergedWith
        {
            get
            {
                int num;
                for (num = 0; num < this.MyWorksheet.MergedCells.Count; num++)
                {
                    if (((this.rowIndex >= this.MyWorksheet.MergedCells[num].FirstRow) && (this.rowIndex <= this.MyWorksheet.MergedCells[num].LastRow)) && ((this.columnIndex >= this.MyWorksheet.MergedCells[num].FirstColumn) && (this.columnIndex <= this.MyWorksheet.MergedCells[num].LastColumn)))
                    {
                        return new Range(this.MyWorksheet.MergedCells[num], this.MyWorksheet);
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// Returns the top-left cell of the merged range, which acts as the range's owner, or null
        /// when the cell is not merged.
        /// </summary>
        public Cell MergedWithCell
        {
            get
            {
                Range mergedWith = this.MergedWith;
                if (mergedWith != null)
                {
                    return this.MyWorksheet.Cell(mergedWith.TopRowIndex, mergedWith.LeftColumnIndex);
                }
                return null;
            }
        }

        /// <summary>
        /// The setter turns the format text into an index with the workbook's Formats, then copies
        /// the current format with that index and the same font index.
        /// </summary>
        public string NumberFormatString
        {
            get
            {
                return this.MyWorksheet.MyWorkbook.Formats.GetFormatString(this.Fmt.FormatIndex);
            }
            set
            {
                this.SetFormatProtection();
                ushort num = this.MyWorksheet.MyWorkbook.Formats.GetFormatIndex(value);
                this.Fmt = this.MyWorksheet.MyWorkbook.ExtendedFormats.Add(new ExtendedFormat(this.Fmt, this.Fmt.FontIndex, num));
            }
        }

        /// <summary>
        /// Classifies the number format. Built-in indices map straight to a type. A custom format
        /// string is scanned instead: quoted text is dropped unless it equals the locale's currency
        /// symbol, bracketed sections are skipped, a backslash skips the next character, and the
        /// remaining characters are tested in a fixed order.
        /// </summary>
        public Constants.NumberFormatType ValueDataTypeByNumberFormatString
        {
            get
            {
                // Built-in indices are matched before any custom lookup, so the result does not
                // depend on any custom text stored under these numbers.
                switch (this.Fmt.FormatIndex)
                {
                    case 0:
                        return Constants.NumberFormatType.General;

                    case 1:
                    case 2:
                    case 3:
                    case 4:
                        return Constants.NumberFormatType.Decimal;

                    case 5:
                    case 6:
                    case 7:
                    case 8:
                    case 0x29:
                    case 0x2a:
                    case 0x2b:
                    case 0x2c:
                        return Constants.NumberFormatType.Currency;

                    case 9:
                    case 10:
                        return Constants.NumberFormatType.Percent;

                    case 11:
                    case 0x30:
                        return Constants.NumberFormatType.Scientific;

                    case 12:
                    case 13:
                        return Constants.NumberFormatType.Fraction;

                    case 14:
                    case 15:
                    case 0x10:
                    case 0x11:
                    case 0x12:
                    case 0x13:
                    case 20:
                    case 0x15:
                    case 0x16:
                    case 0x2d:
                    case 0x2e:
                    case 0x2f:
                        return Constants.NumberFormatType.DateTime;

                    case 0x31:
                        return Constants.NumberFormatType.Text;
                }
                // An index that is neither built in nor registered as a custom format is reported
                // as Unknown.
                bool flag = this.MyWorksheet.MyWorkbook.Formats.Contains(this.Fmt.FormatIndex);
                if (!flag)
                {
                    return Constants.NumberFormatType.Unknown;
                }
                string str = this.MyWorksheet.MyWorkbook.Formats.GetCustomFormat(this.Fmt.FormatIndex);
                StringBuilder builder = new StringBuilder();
                StringBuilder builder2 = new StringBuilder();
                bool flag2 = false;
                bool flag3 = false;
                for (int i = 0; i < str.Length; i++)
                {
                    // A quote toggles quoted mode, and when a quoted run closes its text is
                    // compared with the currency symbol. With a "$" symbol, "\"$\"#,##0" returns
                    // Currency at the closing quote.
                    if (str[i] == '"')
                    {
                        if (flag3)
                        {
                            if (builder2.ToString() == this.MyWorksheet.MyWorkbook.Locale.NumberFormat.CurrencySymbol)
                            {
                                return Constants.NumberFormatType.Currency;
                            }
                            builder2 = new StringBuilder();
                        }
                        flag3 = !flag3;
                    }
                    else if (!flag3)
                    {
                        // Bracket sections such as colors or conditions are dropped so that their
                        // letters do not trigger the date test below.
                        if (str[i] == '[')
                        {
                            flag2 = true;
                        }
                        else if (str[i] == ']')
                        {
                            flag2 = false;
                        }
                        else if (!flag2)
                        {
                            if (str[i] != '\\')
                            {
                                builder.Append(str[i]);
                            }
                            else
                            {
                                // The backslash is dropped and the loop skips the character after
                                // it, so a literal such as "\s" does not count as a date token.
                                i++;
                            }
                        }
                    }
                    else
                    {
                        builder2.Append(str[i]);
                    }
                }
                str = builder.ToString();
                // Date letters are checked first: "[h]:mm" is reduced to ":mm" and matches on 'm',
                // so it returns DateTime.
                if ((((str.IndexOf('d') > -1) || (str.IndexOf('m') > -1)) || ((str.IndexOf('y') > -1) || (str.IndexOf('h') > -1))) || (str.IndexOf('s') > -1))
                {
                    return Constants.NumberFormatType.DateTime;
                }
                // Exponent markers are checked only when no date letter matched.
                if ((str.IndexOf('e') > -1) || (str.IndexOf('E') > -1))
                {
                    return Constants.NumberFormatType.Scientific;
                }
                // A currency symbol outside quotes also counts, but only after the date and
                // exponent tests have failed.
                if (str.IndexOf(this.MyWorksheet.MyWorkbook.Locale.NumberFormat.CurrencySymbol) > -1)
                {
                    return Constants.NumberFormatType.Currency;
                }
                if (str.IndexOf((char) (('?' | 'Z') - 0x36)) > -1)
                {
                    return Constants.NumberFormatType.Fraction;
                }
                if (str.IndexOf('%') > -1)
                {
                    return Constants.NumberFormatType.Percent;
                }
                return Constants.NumberFormatType.Unknown;
            }
            // Each type is written as one representative built-in index: Decimal 2, Currency 7,
            // Percent 10, Scientific 11, Fraction 12, DateTime 14 and Text 0x31. Each of these
            // reads back as the same type through the getter, and any other value selects index 0,
            // General.
            set
            {
                this.SetFormatProtection();
                switch (value)
                {
                    case Constants.NumberFormatType.Decimal:
                        this.Fmt = this.MyWorksheet.MyWorkbook.ExtendedFormats.Add(new ExtendedFormat(this.Fmt, this.Fmt.FontIndex, 2));
                        return;

                    case Constants.NumberFormatType.Currency:
                        this.Fmt = this.MyWorksheet.MyWorkbook.ExtendedFormats.Add(new ExtendedFormat(this.Fmt, this.Fmt.FontIndex, 7));
                        return;

                    case Constants.NumberFormatType.Percent:
                        this.Fmt = this.MyWorksheet.MyWorkbook.ExtendedFormats.Add(new ExtendedFormat(this.Fmt, this.Fmt.FontIndex, 10));
                        return;

                    case Constants.NumberFormatType.Scientific:
                        this.Fmt = this.MyWorksheet.MyWorkbook.ExtendedFormats.Add(new ExtendedFormat(this.Fmt, this.Fmt.FontIndex, 11));
                        return;

                    case Constants.NumberFormatType.Fraction:
                        this.Fmt = this.MyWorksheet.MyWorkbook.ExtendedFormats.Add(new ExtendedFormat(this.Fmt, this.Fmt.FontIndex, 12));
                        return;

                    case Constants.NumberFormatType.DateTime:
                        this.Fmt = this.MyWorksheet.MyWorkbook.ExtendedFormats.Add(new ExtendedFormat(this.Fmt, this.Fmt.FontIndex, 14));
                        return;

                    case Constants.NumberFormatType.Text:
                        this.Fmt = this.MyWorksheet.MyWorkbook.ExtendedFormats.Add(new ExtendedFormat(this.Fmt, this.Fmt.FontIndex, 0x31));
                        return;
                }
                this.Fmt = this.MyWorksheet.MyWorkbook.ExtendedFormats.Add(new ExtendedFormat(this.Fmt, this.Fmt.FontIndex, 0));
            }
        }

        /// <summary>
        /// Finds the cell's position by identity rather than from its stored indices. It scans each
        /// row's used column range, compares the cell found there by reference, and returns (-1,
        /// -1) when the cell is not in the sheet.
        /// </summary>
        public Bytescout.Spreadsheet.BaseClasses.CellAddress GetAddress()
        {
            for (int num = 0; num < this.MyWorksheet.Rows.RowArrayCollection.Count; num++)
            {
                Row row = this.MyWorksheet.Rows[num];
                // A ColumnMin of -1 or less marks a row with no used columns, so the column loop
                // is skipped.
                if (row.ColumnMin <= -1)
                {
                    continue;
                }
                for (int num2 = row.ColumnMin; num2 <= row.ColumnMax; num2++)
                {
                    // Reference comparison means a clone placed on another sheet is not found
                    // here.
                    if (this == this.MyWorksheet[num, num2])
                    {
                        return new Bytescout.Spreadsheet.BaseClasses.CellAddress(num, num2);
                    }
                }
            }
            return new Bytescout.Spreadsheet.BaseClasses.CellAddress(-1, -1);
        }

        /// <summary>
        /// Shallow copy for another sheet. The clone shares this cell's font, format, parsed
        /// formula bytes and DBRuler list, but gets its own copy of a non-empty DPDS list.
        /// </summary>
        internal Cell Clone(Worksheet sheet)
        {
            // MemberwiseClone also copies rowIndex and columnIndex, so the clone keeps its source
            // position until those are changed.
            Cell cell = (Cell) this.MemberwiseClone();
            cell.MyWorksheet = sheet;
            // A null or empty DPDS is not copied; an empty list stays the same object in both
            // cells.
            if ((this.DPDS != null) && (this.DPDS.Count > 0))
            {
                cell.DPDS = this.DPDS.Clone();
            }
            return cell;
        }

        /// <summary>
        /// These conversion methods delegate to the matching ValueAs getters and share their
        /// conversions and exceptions.
        /// </summary>
        public DateTime ToDateTime()
        {
            return this.ValueAsDateTime;
        }

        public string ToHTML()
        {
            return this.ValueAsHTML;
        }

        public int ToInteger()
        {
            return this.ValueAsInteger;
        }

        public double ToDouble()
        {
            return this.ValueAsDouble;
        }

        /// <summary>
        /// ToString gives the displayed text, with number formats applied, not the raw value.
        /// </summary>
        public override string ToString()
        {
            return this.ValueAsExcelDisplays;
        }

        /// <summary>
        /// The finalizer only marks the cell disposed; it never touches other managed objects,
        /// which may already have been finalized.
        /// </summary>
        ~Cell()
        {
            this.Dispose(false);
        }

        /// <summary>
        /// Explicit disposal releases the references and suppresses the finalizer, which then has
        /// nothing left to do.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposeManagedResources)
        {
            if (!this.disposed)
            {
                // Only the explicit path nulls the references, so after Dispose any member that
                // reaches MyWorksheet, the font or the format throws NullReferenceException.
                if (disposeManagedResources)
                {
                    this.MyWorksheet = null;
                    this.ParsedExpression = null;
                    this.MYFONT.Dispose();
                    this.MYFONT = null;
                    this.Fmt.Dispose();
                    this.Fmt = null;
                    if (this.DPDS != null)
                    {
                        this.DPDS.Dispose();
                    }
                    this.DPDS = null;
                    if (this.DBRuler != null)
                    {
                        this.DBRuler.Dispose();
                    }
                    this.DBRuler = null;
                }
                // The flag is set on both paths, which makes any later Dispose call a no-op.
                this.disposed = true;
            }
        }
    }
}
