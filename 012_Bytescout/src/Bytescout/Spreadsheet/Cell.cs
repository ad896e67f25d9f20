/*
 * Holds one worksheet cell's value, formula and formatting, and converts between the typed public
 * accessors and a small internal form. cellKind selects the kind of content. NumericValue carries
 * numbers, booleans as 1 or 0, error codes and date serials, with NaN meaning no number.
 * stringValue carries text, and formulaBytes holds the compiled formula while valueTypeCode
 * records the kind of its last result. Writes through Value, ValueAsString and the numeric setters
 * first pass the lock check, reset formula state, store the content and then call ValueBackWrite,
 * which recalculates the formulas registered against this cell, its names, its row and its column.
 * The Formula setter makes those registrations through UpdateFormulaReferences, and Calculate
 * evaluates the bytes, stores the result and pushes recalculation on to dependent cells. Each
 * formatting setter builds a modified copy of the shared font or format and keeps the instance
 * returned by the workbook's table.
 */
using System;
using System.Text;
using System.Drawing;
using Bytescout.Spreadsheet.Constants;
using Bytescout.Spreadsheet.Structures;
using Bytescout.Spreadsheet.BaseClasses;
using Bytescout.Spreadsheet.COM;


namespace Bytescout.Spreadsheet
{
    /// <summary>
    /// Represents a cell object.
    /// </summary>
    public class Cell : IDisposable, ICell, IExtFormat, IFontFormat
    {
        /// <summary>
        /// Row and column stay as given at construction and change only through RowIndex and
        /// ColumnIndex. The merge, validation and hyperlink lookups use them directly, and so does
        /// ValueBackWrite.
        /// </summary>
        private int row; //row number
        private int column; //column number
        /// <summary>
        /// Null and empty both count as no text in HasContent, ValueDataType and ValueAsHTML.
        /// </summary>
        internal string stringValue; //label or formula value as string
        /// <summary>
        /// double.NaN marks "no number"; the constructor, Clear and ResetFormulaData all set it.
        /// The numeric getters therefore test IsNaN before they fall back to parsing stringValue.
        /// </summary>
        internal double NumericValue; // value as double
        internal string htmlText;
        /// <summary>
        /// Null unless a formula has been compiled into the cell; AssignValue and Clear drop it.
        /// ContainsArrayFormula inspects the byte at offset 2.
        /// </summary>
        internal byte[] formulaBytes; //cell internal formula
        /// <summary>
        /// Read only while cellKind is FORMULA. The codes are 0 text, 1 boolean, 2 error and 3
        /// empty; any other value, and Calculate writes 5, is treated as numeric.
        /// </summary>
        internal byte valueTypeCode;
        internal uint reservedFlags;
        /// <summary>
        /// The value 255 means no error. ResetFormulaData and Clear set it, and GetValue,
        /// ValueDataType and ValueAsExcelDisplays test it to tell a boolean BOOLERR cell from an
        /// error one.
        /// </summary>
        internal byte errorCode;
        internal Worksheet worksheet; //sheet of cell
        internal ushort styleIndex = 15;
        internal int unassignedIndex = -1;
        /// <summary>
        /// Shared font from the workbook font table. Setters replace this reference with the
        /// interned result and never edit the object in place.
        /// </summary>
        internal SpreadsheetFont cellFont;
        /// <summary>
        /// Shared format from the workbook format table. Every change stores whatever
        /// formats.GetOrAdd returns for a modified copy.
        /// </summary>
        internal ExtendedFormat extFormat;
        /// <summary>
        /// For BLANK and LABEL the getters fall through to the stringValue paths. NUMBER, RK,
        /// BOOLERR and FORMULA are read from NumericValue, errorCode and valueTypeCode.
        /// </summary>
        internal CellType cellKind = CellType.BLANK; //type of value
        /// <summary>
        /// Calculate counts how often this cell is reached in one top-level pass and stops
        /// propagating once the count passes 10. ResetDependents sets it back to zero.
        /// </summary>
        private byte CalculateRecursive; //just for detect recursive formula calculating
        /// <summary>
        /// Backing field of DependentCells. It lists the formula cells that registered this cell
        /// through UpdateFormulaReferences and is created lazily there.
        /// </summary>
        private CellCollection p_FormulaParentRefs;
        /// <summary>
        /// Index values into the workbook Names collection. ValueBackWrite runs CalculateAll on
        /// each of them after this cell changes.
        /// </summary>
        internal IndexList nameRefs; //list of names referenced from formula

        /// <summary>
        /// Set once Dispose(bool) has run, so later calls do nothing.
        /// </summary>
        private bool bDispossee = false;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="InputOwner"></param>
        /// <param name="InputRow"></param>
        /// <param name="InputCol"></param>
        internal Cell(Worksheet InputOwner, int InputRow, int InputCol)
        {
            // A new cell starts with the workbook's first font and first format, the same defaults
            // Clear restores. NumericValue starts as NaN, so the cell reads as having no number.
            this.worksheet = InputOwner;
            this.cellFont = InputOwner.parentWorkbook.fonts[0];
            this.extFormat = InputOwner.parentWorkbook.formats[0];
            this.bDispossee = false;
            this.NumericValue = double.NaN;
            this.row = InputRow;
            this.column = InputCol;
        }
        /// <summary>
        /// Reset the recursion counters of this cell and its dependents
        /// </summary>
        internal void ResetDependents()
        {
            // Zeroes this cell's counter and then walks DependentCells depth-first, so every cell
            // reachable through the dependency lists starts the next pass at zero. Calculate calls
            // this once at the start of a top-level propagation.
            this.CalculateRecursive = 0;
            if (this.DependentCells == null)
            {
                return;
            }
            for (int i = 0; i < this.DependentCells.Count; i++)
            {
                this.DependentCells[i].ResetDependents();
            }
        }

        /// <summary>
        /// List of cells which depend from this
        /// </summary>
        internal CellCollection DependentCells
        {
            get
            {
                return p_FormulaParentRefs;
            }
            set
            {
                p_FormulaParentRefs = value;
            }
        }

        /// <summary>
        /// Index of the column
        /// </summary>
        internal int ColumnIndex
        {
            get { return this.column; }
            set { this.column = value; }
        }
        /// <summary>
        /// Index of the row
        /// </summary>
        internal int RowIndex
        {
            get { return this.row; }
            set { this.row = value; }
        }
        /// <summary>
        /// Value
        /// </summary>
        public object Value
        {
            get
            {
                // Reads go through GetValue, so Value returns the boxed type chosen by cellKind
                // and valueTypeCode, not the object that was assigned. For example, a DateTime
                // written here reads back as a double serial.
                return this.GetValue();
            }
            set
            {
                this.AssignValue(value);
            }
        }
        /// <summary>
        /// Internal function for writing cell value
        /// </summary>
        /// <param name="objInput"></param>
        internal void AssignValue(object objInput)
        {
            // The lock check comes first, so a rejected write throws before any field changes.
            CheckForFirstWriteProtection();
            if (objInput == null)
            {
                // Null clears the content and also restores the default font and format. The
                // empty-string case below keeps the formatting.
                this.Clear();
            }
            else
            {
                // Drops HTML text, formula bytes, error code and number so nothing from the
                // previous content survives into the new kind. Each branch then sets the fields
                // for its own kind.
                this.ResetFormulaData();
                // get the type of the value and convert it to internal value
                if (objInput.ToString() == "")
                {
                    // Any value whose ToString is empty becomes a blank cell with empty text. This
                    // test runs before the '=' check below, which makes indexing the first
                    // character there safe.
                    this.NumericValue = double.NaN;
                    this.stringValue = "";
                    this.cellKind = CellType.BLANK;
                }
                else if (objInput is byte | objInput is sbyte | objInput is short | objInput is ushort | objInput is int | objInput is uint | objInput is long | objInput is ulong)
                {
                    // Every integer type is widened to double. long and ulong values above 2^53
                    // lose precision in this conversion.
                    this.NumericValue = Convert.ToDouble(objInput);
                    this.stringValue = null;
                    this.cellKind = CellType.NUMBER;
                }
                else if (objInput is float | objInput is double | objInput is decimal)
                {
                    this.NumericValue = Convert.ToDouble(objInput);
                    this.stringValue = null;
                    this.cellKind = CellType.NUMBER;
                }
                else if (objInput is bool | objInput is Boolean)
                {
                    // A boolean is kept both as 1 or 0 and as the text "True" or "False".
                    // errorCode stays 255 from the reset, which is how readers tell it from an
                    // error.
                    this.NumericValue = ((bool)objInput ? 1 : 0);
                    this.stringValue = objInput.ToString();
                    this.cellKind = CellType.BOOLERR;
                }
                else if (objInput is Constants.FORMULAERROR)
                {
                    // An error enum value keeps its code in both errorCode and NumericValue and
                    // takes its display text from ErrorText.
                    this.errorCode = (byte)objInput;
                    this.NumericValue = errorCode;
                    this.stringValue = ErrorText.GetText((byte)objInput);
                    this.cellKind = CellType.BOOLERR;
                }
                else if (objInput is DateTime)
                {
                    // translate the OADate where needed according to the types of internal formats
                    double d = ((DateTime)objInput).ToOADate();
                    // The OLE serial is lowered by 1462 when the workbook's isProtectedFromEdit
                    // flag is set; otherwise serials below 61 are lowered by one. ValueAsDateTime
                    // reverses these shifts: a date with serial 40 is stored as 39 and read back
                    // as 40, and serial 45000 is stored unchanged.
                    if (this.worksheet.parentWorkbook.isProtectedFromEdit)
                    {
                        d = d - 1462;
                    }
                    else if (d < 61.0)
                    {
                        d = d - 1;
                    }
                    this.NumericValue = d;
                    this.stringValue = null;
                    this.cellKind = CellType.NUMBER;
                    // Switches to the built-in date index 14 through the
                    // ValueDataTypeByNumberFormatString setter, unless the current format already
                    // classifies as a date. This keeps an existing custom date format.
                    if (ValueDataTypeByNumberFormatString != NumberFormatType.DateTime)
                    {
                        this.ValueDataTypeByNumberFormatString = NumberFormatType.DateTime;
                    }
                }
                else if (objInput.ToString()[0] == '=')
                {
                    // if the input string is a formula (starts with "="), then parse it
                    try
                    {
                        this.Formula = objInput.ToString();
                        object tempResult = this.Formula;
                    }
                    catch (Exception)
                    {
                        // The fallback stores the full input text, including the leading '=', as a
                        // label.
                        this.ValueBackgroundRead(objInput.ToString());
                        this.NumericValue = double.NaN;
                        this.cellKind = CellType.LABEL;
                    }
                }
                else
                {
                    // write the value as a string
                    this.ValueBackgroundRead(objInput.ToString());
                    this.NumericValue = double.NaN;
                    this.cellKind = CellType.LABEL;
                }
            }
            // Runs on every branch, null and blank included. With AutoCalculation on, the formulas
            // watching this cell, its names, its row or its column are recalculated after the
            // change.
            this.ValueBackWrite();
        }

        /// <summary>
        /// Store a string as the cell text, checking the format limits
        /// </summary>
        /// <param name="input"></param>
        private void ValueBackgroundRead(string input)
        {
            // The length limit is enforced only when the spreadsheet options ask for exceptions;
            // otherwise longer text is stored as given.
            if (worksheet.parentWorkbook.spreadsheet.Options.ThrowExceptionsOnFormatLimits)
            {
                if (input.Length > worksheet.parentWorkbook.spreadsheet.Options.MaxStringLengthAllowedPerCell)
                {
                    throw new SpreadsheetProtectionXLSSheetLimitationsException(
                        string.Format(ErrorMessages.ciz,
                                      worksheet.parentWorkbook.spreadsheet.Options.MaxStringLengthAllowedPerCell
                                   ));
                }
            }

            // Text containing a line feed turns on wrapping through the Wrap setter. That setter
            // runs the format-protection check and swaps the cell format.
            if (input.IndexOf('\n') > -1)
            {
                Wrap = true;
            }
            // A leading apostrophe is stripped and recorded by switching to a copy of the format
            // with IsCellFormat set. For example, the input "'007" stores "007". The length test
            // guards the index on empty input.
            if (input.Length > 0 && input[0] == '\'')
            {
                if (this.extFormat.IsCellFormat == false)
                {
                    this.extFormat = this.worksheet.parentWorkbook.formats.GetOrAdd(new ExtendedFormat(this.extFormat, true));
                }
                this.stringValue = input.Substring(1);
                return;
            }
            // Text without the apostrophe clears the flag again, so the format reflects only the
            // most recent text written.
            if (this.extFormat.IsCellFormat)
            {
                this.extFormat = this.worksheet.parentWorkbook.formats.GetOrAdd(new ExtendedFormat(this.extFormat, false));
            }
            this.stringValue = input;
        }

        /// <summary>
        /// Sets label text directly. It skips the protection check, the length and apostrophe
        /// handling of ValueBackgroundRead, and any recalculation.
        /// </summary>
        internal void SetLabel(string input)
        {
            this.stringValue = input;
            this.NumericValue = double.NaN;
            this.cellKind = CellType.LABEL;
        }

        /// <summary>
        /// Recalculate the formulas which depend on this cell
        /// </summary>
        private void ValueBackWrite()
        {
            // While AutoCalculation is off nothing is recalculated, and cached formula results
            // stay as they are until Calculate runs.
            if (!this.worksheet.parentWorkbook.AutoCalculation)
            {
                return;
            }
            // These are the formula cells that reference this cell directly;
            // UpdateFormulaReferences registered them.
            if (this.DependentCells != null)
            {
                for (int i = 0; i < this.DependentCells.Count; i++)
                {
                    Cell Ref1 = this.DependentCells[i];
                    Ref1.Calculate();
                }
            }
            // Each name listed in nameRefs is recalculated as a whole through CalculateAll.
            if (this.nameRefs != null)
            {
                for (int i_1 = 0; i_1 < this.nameRefs.Count; i_1++)
                {
                    this.worksheet.parentWorkbook.Names[this.nameRefs[i_1]].CalculateAll();
                }
            }
            // Formulas whose collected references included this row or this column were added to
            // these cellBuffer and StyleRecord lists by UpdateFormulaReferences, so they are
            // recalculated as well.
            if (this.worksheet.Rows[this.row].cellBuffer != null)
            {
                for (int i_2 = 0; i_2 < this.worksheet.Rows[this.row].cellBuffer.Count; i_2++)
                {
                    this.worksheet.Rows[this.row].cellBuffer[i_2].Calculate();
                }
            }

            if (this.worksheet.Columns[this.column].StyleRecord != null)
            {
                for (int i_2 = 0; i_2 < this.worksheet.Columns[this.column].StyleRecord.Count; i_2++)
                {
                    this.worksheet.Columns[this.column].StyleRecord[i_2].Calculate();
                }
            }
        }
        /// <summary>
        /// Internal function for reading cell value
        /// </summary>
        /// <returns>object</returns>
        internal object GetValue()
        {
            // Formula results follow valueTypeCode: text, bool, error enum, empty string,
            // otherwise a double. NUMBER and RK give the double. BOOLERR gives the error enum
            // unless errorCode is 255, and then a bool from NumericValue == 1. BLANK and LABEL
            // give stringValue, which may be null.
            switch (cellKind)
            {
                case CellType.FORMULA:
                    switch (valueTypeCode)
                    {
                        case 0: return stringValue;
                        case 1: return NumericValue == 1;
                        case 2: return (FORMULAERROR)errorCode;
                        case 3: return "";
                        default: return NumericValue;
                    }
                case CellType.NUMBER:
                    return NumericValue;
                case CellType.BOOLERR:
                    if (errorCode != 255) return (FORMULAERROR)errorCode;
                    return NumericValue == 1;
                case CellType.RK:
                    return NumericValue;
            }
            if (stringValue == null) { return null; }
            return stringValue;
        }
        /// <summary>
        /// Blocks content changes when protectionFlag is 1 and the cell's format is locked, unless
        /// the worksheet reports the cell inside an IsCellInStyleRange range. Calculate also calls
        /// it, so recalculation that reaches a locked formula cell on a protected sheet passes
        /// through the same test.
        /// </summary>
        private void CheckForFirstWriteProtection()
        {
            if (this.worksheet.protectionFlag == 1 && this.Locked && !worksheet.IsCellInStyleRange(row, column))
            {
                throw new SpreadsheetProtectionException(ErrorMessages.civ);
            }
        }
        /// <summary>
        /// Blocks formatting changes when protectionFlag is 1 and the bit with value 4 in
        /// protectionOptions is clear. The cell's own lock state plays no part here.
        /// </summary>
        private void CheckFosSecondWriteProtection()
        {
            if (this.worksheet.protectionFlag == 1 && ((ushort)this.worksheet.protectionOptions & 4) != 4)
            {
                throw new SpreadsheetProtectionException(ErrorMessages.civ);
            }
        }
        /// <summary>
        /// Shared reset run by the value setters before storing new content. It sets HTML text to
        /// empty, drops compiled bytes, marks no error and clears the number. stringValue and
        /// cellKind are left for the caller.
        /// </summary>
        private void ResetFormulaData()
        {
            this.htmlText = "";
            this.formulaBytes = null;
            this.errorCode = 255;
            this.NumericValue = double.NaN;
        }

        /// <summary>
        /// Clear content of cell
        /// </summary>
        public void Clear()
        {
            // Besides emptying the content, this restores the workbook's first font and format. It
            // does not start recalculation itself; AssignValue(null) calls ValueBackWrite
            // afterwards.
            this.CheckForFirstWriteProtection();
            this.htmlText = null;
            this.formulaBytes = null;
            this.errorCode = 255;
            this.NumericValue = double.NaN;
            this.stringValue = null;
            this.cellKind = CellType.BLANK;
            this.cellFont = worksheet.parentWorkbook.fonts[0];
            this.extFormat = worksheet.parentWorkbook.formats[0];
        }
        /// <summary>
        /// Value as string like in excel displays
        /// </summary>
        public string ValueAsExcelDisplays
        {
            get
            {
                // Numbers, RK values and numeric formula results go through NumberFormatter with
                // the cell's format string, the isProtectedFromEdit flag and the workbook locale.
                // Booleans become "TRUE" or "FALSE" by upper-casing bool.ToString(). Errors give
                // their text, and blank cells give an empty string instead of null.
                switch (cellKind)
                {
                    case CellType.FORMULA:
                        switch (valueTypeCode)
                        {
                            case 0: return stringValue;
                            case 1: return (NumericValue == 1).ToString().ToUpper();
                            case 2: return ErrorText.GetText(errorCode);
                            case 3: return "";
                            default: return NumberFormatter.FormatObjectWithCulture(NumericValue, NumberFormatString, worksheet.parentWorkbook.isProtectedFromEdit, worksheet.parentWorkbook.Locale);
                        }
                    case CellType.NUMBER:
                        return NumberFormatter.FormatObjectWithCulture(NumericValue, NumberFormatString, worksheet.parentWorkbook.isProtectedFromEdit, worksheet.parentWorkbook.Locale);
                    case CellType.BOOLERR:
                        if (errorCode != 255) { return stringValue; }
                        return (NumericValue == 1).ToString().ToUpper();
                    case CellType.RK:
                        return NumberFormatter.FormatObjectWithCulture(NumericValue, NumberFormatString, worksheet.parentWorkbook.isProtectedFromEdit, worksheet.parentWorkbook.Locale);
                    default:
                        if (stringValue == null) { return ""; }
                        return stringValue;
                }

            }
        }
        /// <summary>
        /// Value as string for HTML
        /// </summary>
        public string ValueAsHTML
        {
            get
            {
                // Prefers stored HTML markup, then plain text, then the number in default ToString
                // form, and finally an empty string. An empty string counts as missing at each
                // step.
                if (htmlText != null)
                {
                    if (htmlText != "") { return htmlText; }
                }
                if (stringValue != null)
                {
                    if (stringValue != "") { return stringValue; }
                }
                if (!double.IsNaN(NumericValue)) { return NumericValue.ToString(); }
                return "";
            }
            set
            {
                // Keeps the markup for the getter and stores the markup-stripped text as the label
                // through ValueBackgroundRead. The length limit, wrapping and apostrophe rule
                // therefore apply to the stripped text.
                this.CheckForFirstWriteProtection();
                this.ResetFormulaData();
                this.htmlText = value;
                this.ValueBackgroundRead(RichTextEncoder.StripMarkup(value));
                cellKind = CellType.LABEL;
            }

        }
        /// <summary>
        /// Value as string
        /// </summary>
        public string ValueAsString
        {
            get
            {
                // Returns the display form, so a number comes back formatted by the cell's number
                // format rather than as written.
                return ValueAsExcelDisplays;
            }
            set
            {
                this.CheckForFirstWriteProtection();
                this.ResetFormulaData();
                // An empty string makes the cell blank with empty text. Any other string is stored
                // as a label without formula parsing, so "=A1" stays text here, unlike through
                // Value.
                if (value == "")
                {
                    stringValue = "";

                    cellKind = CellType.BLANK;

                }
                else
                {
                    ValueBackgroundRead(value);
                    cellKind = CellType.LABEL;
                }
                this.ValueBackWrite();
            }
        }
        /// <summary>
        /// Value as double
        /// </summary>
        public double ValueAsDouble
        {
            get
            {
                if (!(double.IsNaN(NumericValue))) { return NumericValue; }
                if (formulaBytes != null)
                {
                    Calculate();
                    if (!(double.IsNaN(NumericValue))) { return NumericValue; }
                }
                return Convert.ToDouble(stringValue);
            }
            set
            {
                // Stores the value as a NUMBER cell with no text and then triggers dependent
                // recalculation.
                this.CheckForFirstWriteProtection();
                this.ResetFormulaData();
                NumericValue = value;
                stringValue = null;
                this.cellKind = CellType.NUMBER;
                this.ValueBackWrite();
            }
        }
        /// <summary>
        /// Value as integer
        /// </summary>
        public int ValueAsInteger
        {
            get
            {
                double number;
                // The number, or the parsed text, is truncated toward zero by the cast: 2.9 gives
                // 2 and -2.9 gives -2. Unlike ValueAsDouble, this getter does not recalculate a
                // formula first.
                if (!(double.IsNaN(NumericValue)))
                {
                    number = NumericValue;
                }
                else
                {
                    number = Convert.ToDouble(stringValue);
                }
                return (int)number;
            }
            set
            {
                // The int is widened to double, and the cell becomes NUMBER exactly as through
                // ValueAsDouble.
                CheckForFirstWriteProtection();
                this.ResetFormulaData();
                NumericValue = value;
                stringValue = null;
                this.cellKind = CellType.NUMBER;
                ValueBackWrite();
            }
        }
        /// <summary>
        /// Value as bool
        /// </summary>
        public bool ValueAsBoolean
        {
            get
            {
                // Only a stored number of exactly 1 is true, so 2 or -1 read as false. Without a
                // number, Convert.ToBoolean parses "True" or "False" case-insensitively, gives
                // false for null and throws FormatException for any other text.
                if (!(double.IsNaN(NumericValue)))
                {
                    if (NumericValue == 1)
                    {
                        return true;
                    }
                    return false;
                }
                return Convert.ToBoolean(stringValue);
            }
            set
            {
                // Stored like a boolean written through Value: 1 or 0 plus its text, kind BOOLERR,
                // and error code 255 from the reset.
                this.CheckForFirstWriteProtection();
                this.ResetFormulaData();
                NumericValue = (value ? 1 : 0);
                stringValue = value.ToString();
                this.cellKind = CellType.BOOLERR;
                ValueBackWrite();
            }
        }
        /// <summary>
        /// Value as unformatted string
        /// </summary>
        public string ValueAsUnformattedString
        {
            get
            {
                // Text wins over the number, and the number uses its default ToString. An error
                // code other than 255 gives its error text; otherwise the result is an empty
                // string.
                if (stringValue != null)
                {
                    if (stringValue != "")
                    {
                        return stringValue;
                    }
                }
                if (!double.IsNaN(NumericValue))
                {
                    return NumericValue.ToString();
                }
                if (errorCode == 255) { return ""; }
                return ErrorText.GetText(errorCode);
            }
        }
        /// <summary>
        /// Value as DateTime
        /// </summary>
        public DateTime ValueAsDateTime
        {
            get
            {
                // NUMBER and RK cells, and formulas whose last result code is 5, are turned back
                // into dates by reversing the write shifts: add 1462 when isProtectedFromEdit is
                // set, otherwise add 1 below 60. Non-empty text is parsed with Convert.ToDateTime.
                // Every other case, blank cells included, throws SpreadsheetException.
                if ((cellKind == CellType.NUMBER)
                    |
                    (cellKind == CellType.RK)
                    |
                    (cellKind == CellType.FORMULA && valueTypeCode == 5)
                    )
                {
                    if (worksheet.parentWorkbook.isProtectedFromEdit) { return DateTime.FromOADate(NumericValue + 1462); }
                    if (NumericValue < 60) { return DateTime.FromOADate(NumericValue + 1); }
                    return DateTime.FromOADate(NumericValue);
                }
                if (stringValue != null)
                {
                    if (stringValue != "")
                    {
                        return Convert.ToDateTime(stringValue);
                    }
                }
                throw new SpreadsheetException("Internal error");
            }
            set
            {
                // read the OADate and translate it where needed
                double val = value.ToOADate();
                if (worksheet.parentWorkbook.isProtectedFromEdit)
                {
                    val -= 1462;
                }
                else if (val < 61)
                {
                    val--;
                }
                // Writing the double through Value makes the cell a NUMBER and runs the lock
                // check, reset and recalculation. The date format is applied afterwards, so this
                // setter also needs the sheet's formatting permission.
                Value = val;
                if (ValueDataTypeByNumberFormatString != NumberFormatType.DateTime)
                {
                    ValueDataTypeByNumberFormatString = NumberFormatType.DateTime;
                }
            }
        }
        /// <summary>
        /// True if value numeric and integer
        /// </summary>
        public bool IsInteger
        {
            get
            {
                // A cell without a number is never an integer. double.Epsilon is the smallest
                // positive double, so the test is in effect exact equality with the int-truncated
                // value: 3.0 passes and 3.000001 does not.
                if (double.IsNaN(NumericValue)) { return false; }
                if (Math.Abs(NumericValue - (int)NumericValue) <= double.Epsilon) { return true; }
                return false;
            }
        }
        /// <summary>
        /// Data type of the value
        /// </summary>
        public DataType ValueDataType
        {
            get
            {
                // BOOLERR splits on errorCode 255, and formulas follow valueTypeCode as in
                // GetValue. Blank or label cells are EMPTY when their text is null or empty.
                switch (cellKind)
                {
                    case CellType.NUMBER:
                        return DataType.NUMERIC;
                    case CellType.BOOLERR:
                        if (errorCode == 255) { return DataType.BOOLEAN; }
                        return DataType.ERROR;
                    case CellType.FORMULA:
                        switch (valueTypeCode)
                        {
                            case 0: return DataType.STRING;
                            case 1: return DataType.BOOLEAN;
                            case 2: return DataType.ERROR;
                            case 3: return DataType.EMPTY;
                            default: return DataType.NUMERIC;
                        }
                    case CellType.RK:
                        return DataType.NUMERIC;
                    default:
                        if (stringValue == null) { return DataType.EMPTY; }
                        if (stringValue == "") { return DataType.EMPTY; }
                        return DataType.STRING;
                }
            }
        }
        /// <summary>
        /// True if the cell contents array formula
        /// </summary>
        public bool ContainsArrayFormula
        {
            get
            {
                // Array formulas are recognised from the compiled bytes alone: the byte at offset
                // 2 must equal 1. A cell without compiled bytes never reports one.
                if (formulaBytes == null) { return false; }
                if (formulaBytes[2] == 1) { return true; }
                return false;
            }
        }
        internal RangeAddressRecord ArrayFormula
        {
            get
            {
                // Reads a reference token starting at offset 2 of the compiled bytes and joins its
                // FirstValue and SecondValue with a space to key the sheet's rowFormats table;
                // values 3 and 4 give the key "3 4". A missing key yields null.
                if (ContainsArrayFormula)
                {
                    ushort RPNLen = 2;
                    ReferenceIndexPtg reference = (ReferenceIndexPtg)(object)BiffRecord.Create(formulaBytes, RPNLen);
                    uint TrueRow = reference.FirstValue;
                    uint TrueCol = reference.SecondValue;
                    if (worksheet.rowFormats.ContainsKey(TrueRow.ToString() + " " + TrueCol.ToString()))
                    {
                        return worksheet.rowFormats[TrueRow.ToString() + " " + TrueCol.ToString()];
                    }
                }
                return null;
            }
        }
        /// <summary>
        /// Formula
        /// </summary>
        public string Formula
        {
            get
            {
                if (formulaBytes
                    == null)
                { return "";
                }
                if (ContainsArrayFormula)
                {
                    RangeAddressRecord theArrayFormula = ArrayFormula;
                    if (theArrayFormula != null)
                    {
                        return "{=" + FormulaCompiler.DecompileCell(theArrayFormula.Tail, this) + "}";
                    }
                    return "";
                }
                return FormulaCompiler.DecompileCell(formulaBytes, this);
            }
            set
            {
                this.CheckForFirstWriteProtection();
                // The text must start with '=' and have something after it; otherwise a plain
                // Exception is thrown, which AssignValue's formula branch catches.
                if ((value[0] != '=') || value.Length <= 1)
                {
                    throw new Exception(ErrorMessages.cjf);
                }
                byte[] NativeFormula = null;
                // A copy of the old bytes is kept so UpdateFormulaReferences can find and
                // unregister the references of the formula being replaced.
                if ((formulaBytes != null))
                {
                    NativeFormula = ((byte[])(formulaBytes.Clone()));
                }
                // Only the text after '=' is compiled, together with the owning workbook.
                formulaBytes = FormulaCompiler.CompileFormula(value.Substring(1), worksheet.parentWorkbook);
                cellKind = CellType.FORMULA;
                // With AutoCalculation on, the result is evaluated now. Otherwise code 5 marks the
                // result numeric, and NumericValue keeps what it held, which is NaN after the
                // reset in AssignValue.
                if (worksheet.parentWorkbook.AutoCalculation)
                {
                    Calculate();
                }
                else
                {
                    this.valueTypeCode = 5;
                }
                // Registration comes last, and through UpdateFormulaReferences it happens only
                // while the workbook's CalculationPending flag is set.
                UpdateFormulaReferences(NativeFormula, formulaBytes);
            }
        }
        /// <summary>
        /// Move the dependency registrations from the old formula to the new one
        /// </summary>
        /// <param name="device"></param>
        /// <param name="b"></param>
        internal void UpdateFormulaReferences(byte[] device, byte[] b)
        {
            // While CalculationPending is off, no dependency list changes. The first half removes
            // this cell from the lists of every cell, name, row and column the old formula
            // referenced. The second half adds it to those of the new formula.
            if (!worksheet.parentWorkbook.CalculationPending) { return; }
            Workbook CallerWorkbook = worksheet.parentWorkbook;
            Worksheet CallerOwnerWorksheet = worksheet;
            CellCollection ListOfCells;
            IndexList ListOfNames;
            ParsedTokens ListOfRows;
            ColumnList ListOfColumns;

            // The old bytes are null when the cell had no formula before.
            if (device != null)
            {
                // CollectReferences returns the referenced cells, name indexes, rows and columns
                // as four lists. Any list on those targets that was never created is skipped.
                FormulaCompiler.CollectReferences(device, CallerWorkbook, CallerOwnerWorksheet, out ListOfCells, out ListOfNames, out ListOfRows, out ListOfColumns);
                for (int i = 0; i < ListOfCells.Count; i++)
                {
                    if (ListOfCells[i].DependentCells != null)
                    {
                        ListOfCells[i].DependentCells.RemoveByPosition(this);
                    }
                }
                for (int i = 0; i < ListOfNames.Count; i++)
                {
                    if (CallerWorkbook.Names[ListOfNames[i]].formulas != null)
                    {
                        CallerWorkbook.Names[ListOfNames[i]].formulas.RemoveByPosition(this);
                    }
                }
                for (int i = 0; i < ListOfRows.Count; i++)
                {
                    if (ListOfRows[i].cellBuffer != null)
                    {
                        ListOfRows[i].cellBuffer.RemoveByPosition(this);
                    }
                }
                for (int i = 0; i < ListOfColumns.Count; i++)
                {
                    if (ListOfColumns[i].StyleRecord != null)
                    {
                        ListOfColumns[i].StyleRecord.RemoveByPosition(this);
                    }
                }
            }

            FormulaCompiler.CollectReferences(b, CallerWorkbook, CallerOwnerWorksheet, out ListOfCells, out ListOfNames, out ListOfRows, out ListOfColumns);

            // Lists are created here on first use, which is why ValueBackWrite and ResetDependents
            // test for null before walking them.
            for (int i = 0; i < ListOfCells.Count; i++)
            {
                if (ListOfCells[i].DependentCells == null)
                {
                    ListOfCells[i].DependentCells = new CellCollection();
                }
                ListOfCells[i].DependentCells.AddUnique(this);
            }

            // Name registrations go into the name's own formulas list, which is separate from this
            // cell's nameRefs field.
            for (int i = 0; i < ListOfNames.Count; i++)
            {
                if (CallerWorkbook.Names[ListOfNames[i]].formulas == null)
                {
                    CallerWorkbook.Names[ListOfNames[i]].formulas = new CellCollection();
                }
                CallerWorkbook.Names[ListOfNames[i]].formulas.AddUnique(this);
            }

            // Row and column registrations fill the cellBuffer and StyleRecord lists that
            // ValueBackWrite walks when any cell in that row or column changes.
            for (int i = 0; i < ListOfRows.Count; i++)
            {
                if (ListOfRows[i].cellBuffer == null)
                {
                    ListOfRows[i].cellBuffer = new CellCollection();
                }
                ListOfRows[i].cellBuffer.AddUnique(this);
            }

            for (int i = 0; i < ListOfColumns.Count; i++)
            {
                if (ListOfColumns[i].StyleRecord == null)
                {
                    ListOfColumns[i].StyleRecord = new CellCollection();
                }
                ListOfColumns[i].StyleRecord.AddUnique(this);
            }
        }
        /// <summary>
        /// Result of evaluating the native formula
        /// </summary>
        internal object FormulaResult
        {
            get
            {
                // Evaluates the compiled bytes on every read, with this cell as context. Nothing
                // is cached here; Calculate stores the outcome.
                return FormulaCompiler.EvaluateFormula(formulaBytes, this);
            }
        }
        /// <summary>
        /// Calculate formula
        /// </summary>
        public void Calculate()
        {
            // After the lock check, non-formula cells are left untouched. For a formula, the
            // result is sorted into NumericValue, stringValue, errorCode and valueTypeCode, and
            // recalculation is then pushed to dependent cells.
            CheckForFirstWriteProtection();
            if (cellKind == CellType.FORMULA)
            {
                try
                {
                    object tempResult = FormulaResult;
                    // A null or empty-text result makes the formula empty: code 3, NaN and empty
                    // text. The early return also skips propagation to dependents.
                    if (tempResult == null || tempResult.ToString() == "")
                    {
                        NumericValue = double.NaN;
                        stringValue = "";
                        valueTypeCode = 3;
                        return;
                    }
                    // Results of every integer width end up as doubles with code 5, which
                    // GetValue, ValueDataType and ValueAsDateTime treat as numeric.
                    if (tempResult is byte | tempResult is sbyte | tempResult is short | tempResult is ushort | tempResult is int)
                    {
                        NumericValue = (int)tempResult;
                        stringValue = null;
                        valueTypeCode = 5;
                    }
                    else if (tempResult is uint)
                    {
                        NumericValue = Convert.ToInt64(tempResult);
                        stringValue = null;
                        valueTypeCode = 5;
                    }
                    else if (tempResult is long | tempResult is ulong)
                    {
                        NumericValue = ((long)tempResult);
                        stringValue = null;
                        valueTypeCode = 5;
                    }
                    else if (tempResult is float | tempResult is double)
                    {
                        NumericValue = ((double)tempResult);
                        stringValue = null;
                        valueTypeCode = 5;
                    }
                    else if (tempResult is bool | tempResult is Boolean)
                    {
                        NumericValue = ((bool)tempResult ? 1 : 0);
                        stringValue = tempResult.ToString();
                        valueTypeCode = 1;
                    }
                    else if (tempResult is Constants.FORMULAERROR)
                    {
                        // An error result keeps its code in errorCode and NumericValue, takes its
                        // text from ErrorText and gets code 2, so GetValue returns the
                        // FORMULAERROR enum.
                        errorCode = (byte)tempResult;
                        NumericValue = errorCode;
                        stringValue = ErrorText.GetText((byte)tempResult);
                        valueTypeCode = 2;
                    }
                    else if (tempResult is DateTime)
                    {
                        // A date result is stored as its OLE serial, lowered by one below 61 like
                        // the small-serial rule in AssignValue, and its text form is kept too.
                        this.NumericValue = ((DateTime)tempResult).ToOADate();
                        if (NumericValue < 61) { NumericValue -= 1; }
                        stringValue = tempResult.ToString();
                    }
                    else
                    {
                        // Any other result is stored as text through ValueBackgroundRead, so the
                        // length limit, wrapping and leading-apostrophe rule also apply to text
                        // results.
                        this.ValueBackgroundRead(tempResult.ToString());
                        this.NumericValue = double.NaN;
                        valueTypeCode = 0;
                    }
                    if (worksheet.parentWorkbook.AutoCalculation)
                    {
                        if (DependentCells != null)
                        {
                            // The first Calculate in a chain sees IterativeCalculation false,
                            // zeroes every reachable counter and raises the flag; nested calls
                            // skip the reset. Each visit increments this cell's counter and stops
                            // recursing past 10, so a cycle such as A1=B1+1 with B1=A1+1 ends
                            // after a bounded number of rounds. The outermost call lowers the flag
                            // once its loop completes.
                            bool firstreset = false;
                            if (worksheet.parentWorkbook.IterativeCalculation == false)
                            {
                                ResetDependents();
                                worksheet.parentWorkbook.IterativeCalculation = true;
                                firstreset = true;
                            }
                            CalculateRecursive += 1;
                            if (CalculateRecursive > 10) { return; }
                            for (int i = 0; i < DependentCells.Count; i++)
                            {
                                DependentCells[i].Calculate();
                            }
                            if (firstreset == true) { worksheet.parentWorkbook.IterativeCalculation = false; }
                        }
                    }

                }
                catch (FuncNotSupportedException)
                {
                    // Only unsupported-function errors are caught here. They are rethrown when the
                    // options ask for it. When swallowed, they came from evaluation before any
                    // result field was written, so the previous result stays.
                    if (worksheet.parentWorkbook.spreadsheet.Options.ThrowExceptionOnUnsupportedFormula)
                    {
                        throw;
                    }
                }
            }
        }
        /// <summary>
        /// Type of the cell
        /// </summary>
        internal CellType CellKind
        {
            get
            {
                return cellKind;
            }
            set
            {
                cellKind = value;
            }
        }
        /// <summary>
        /// General font for the cell
        /// </summary>
        public Font Font
        {
            get
            {
                return this.cellFont.Font;
            }
            set
            {
                // Builds a copy of the current font with the System.Drawing font applied and keeps
                // the interned instance from the workbook font table.
                this.CheckFosSecondWriteProtection();
                this.cellFont = worksheet.parentWorkbook.fonts.InternFont(new SpreadsheetFont(value, cellFont));
            }
        }
        /// <summary>
        /// Simple funtions for general setting font in cell
        /// </summary>
        /// <param name="FontName"></param>
        /// <param name="IsBold"></param>
        /// <param name="IsItalic"></param>
        /// <param name="IsUnderline"></param>
        /// <param name="Size"></param>
        /// <param name="R"></param>
        /// <param name="G"></param>
        /// <param name="B"></param>
        public void SetFontProperties(string FontName, bool IsBold, bool IsItalic, bool IsUnderline, float Size, int R, int G, int B)
        {
            // Replaces the whole font rather than editing parts, so escapement goes back to none
            // whatever the current font had. Color.FromArgb throws ArgumentException for
            // components outside 0 to 255. Underline sets both the Underline style bit and a
            // single underline style.
            this.CheckFosSecondWriteProtection();
            Color fontColor = Color.FromArgb(R, G, B);
            FontStyle validStyleFont = FontStyle.Regular;
            if ((IsBold == true))
            {
                validStyleFont |= FontStyle.Bold;
            }
            if ((IsItalic == true))
            {
                validStyleFont |= FontStyle.Italic;
            }
            FontUnderlineStyle underlineStyle = FontUnderlineStyle.None;
            if ((IsUnderline == true))
            {
                validStyleFont |= FontStyle.Underline;
                underlineStyle = FontUnderlineStyle.Single;
            }
            cellFont = worksheet.parentWorkbook.fonts.InternFont(new SpreadsheetFont(FontName, Size, validStyleFont, fontColor, FontEscapementType.None, underlineStyle, 0));
        }

        /// <summary>
        /// General font color of cell
        /// </summary>
        public Color FontColor
        {
            get
            {
                return cellFont.FontColor;
            }
            set
            {
                CheckFosSecondWriteProtection();
                cellFont = worksheet.parentWorkbook.fonts.InternFont(new SpreadsheetFont(this.cellFont, value));
            }
        }

        /// <summary>
        /// Simple method for general setting font color in cell
        /// </summary>
        /// <param name="r"></param>
        /// <param name="g"></param>
        /// <param name="b"></param>
        public void SetFontColorRGB(int r, int g, int b)
        {
            // Goes through FontColor, so the format-protection check and font interning apply here
            // as well.
            this.FontColor = Color.FromArgb(r, g, b);
        }

        /// <summary>
        /// Index of the color in the colors palette of workbook
        /// </summary>
        public ushort FontColorIndex
        {
            get
            {
                // Looks up the font colour in the workbook palette. The setter builds the font
                // from a palette index instead of a Color.
                return cellFont.GetColorIndex(worksheet.parentWorkbook.Colors);
            }
            set
            {
                CheckFosSecondWriteProtection();
                cellFont = worksheet.parentWorkbook.fonts.InternFont(new SpreadsheetFont(this.cellFont, value));
            }
        }
        /// <summary>
        /// General normal, supscript or subscript font setting
        /// </summary>
        public FontEscapementType FontEscapement
        {
            get
            {
                return this.cellFont.Escapement;
            }
            set
            {
                this.CheckFosSecondWriteProtection();
                this.cellFont = this.worksheet.parentWorkbook.fonts.InternFont(new SpreadsheetFont(this.cellFont, value));
            }
        }
        /// <summary>
        /// General font underline setting
        /// </summary>
        public FontUnderlineStyle FontUnderline
        {
            get
            {
                return cellFont.Underline;
            }
            set
            {
                CheckFosSecondWriteProtection();
                cellFont = worksheet.parentWorkbook.fonts.InternFont(new SpreadsheetFont(this.cellFont, value));
            }

        }
        /// <summary>
        /// General format setting
        /// </summary>
        public ExtendedFormat CellFormat
        {
            get
            {
                return this.extFormat;
            }
            set
            {
                CheckFosSecondWriteProtection();
                // The cell keeps the instance that formats.GetOrAdd returns for the assigned
                // format.
                this.extFormat = worksheet.parentWorkbook.formats.GetOrAdd(value);
            }
        }
        /// <summary>
        /// Cell locked setting
        /// </summary>
        public bool Locked
        {
            get
            {
                // Lock state lives in the cell format and feeds CheckForFirstWriteProtection.
                // Changing it is a formatting change, so the sheet's formatting permission governs
                // it, not the lock itself.
                return this.extFormat.IsLocked;
            }
            set
            {
                CheckFosSecondWriteProtection();
                extFormat = worksheet.parentWorkbook.formats.GetOrAdd(new ExtendedFormat(extFormat, value, extFormat.IsHidden));
            }
        }
        /// <summary>
        /// Cell hide formula setting
        /// </summary>
        public bool HiddenFormula
        {
            get
            {
                return extFormat.IsHidden;
            }
            set
            {
                CheckFosSecondWriteProtection();
                extFormat = worksheet.parentWorkbook.formats.GetOrAdd(new ExtendedFormat(extFormat, extFormat.IsLocked, value));
            }
        }
        /// <summary>
        /// Horizontal cell alignment
        /// </summary>
        public AlignmentHorizontal AlignmentHorizontal
        {
            get
            {
                return extFormat.HorizontalAlignment;
            }
            set
            {
                CheckFosSecondWriteProtection();
                // The ExtendedFormat copy constructor overload is chosen by the argument type, so
                // horizontal, vertical, reading-order and pattern changes share the same call
                // shape.
                extFormat = worksheet.parentWorkbook.formats.GetOrAdd(new ExtendedFormat(extFormat, value));
            }
        }
        /// <summary>
        /// Vertical cell alignment
        /// </summary>
        public AlignmentVertical AlignmentVertical
        {
            get
            {
                return extFormat.VerticalAlignment;
            }
            set
            {
                CheckFosSecondWriteProtection();
                extFormat = worksheet.parentWorkbook.formats.GetOrAdd(new ExtendedFormat(extFormat, value));
            }
        }

        /// <summary>
        /// Wrap option
        /// </summary>
        public bool Wrap
        {
            get
            {
                return extFormat.WrapText;
            }
            set
            {
                CheckFosSecondWriteProtection();
                // Wrap, shrink-to-fit and merge flags are passed together, so changing one carries
                // the other two over unchanged.
                extFormat = worksheet.parentWorkbook.formats.GetOrAdd(new ExtendedFormat(extFormat, value, extFormat.ShrinkToFit, extFormat.MergeCells));
            }
        }
        /// <summary>
        /// Shrink to fit option
        /// </summary>
        public bool ShrinkToFit
        {
            get
            {
                return extFormat.ShrinkToFit;
            }
            set
            {
                CheckFosSecondWriteProtection();
                extFormat = worksheet.parentWorkbook.formats.GetOrAdd(new ExtendedFormat(extFormat, extFormat.WrapText, value, extFormat.MergeCells));
            }
        }
        /// <summary>
        /// Rotation of cell text
        /// </summary>
        public byte Rotation
        {
            get
            {
                return extFormat.IndentLevel;
            }
            set
            {
                CheckFosSecondWriteProtection();
                // Rotation reads and writes the format's IndentLevel, and Indent reads and writes
                // TextRotation. Each passes the other value through, so each property round-trips
                // its own value.
                extFormat = worksheet.parentWorkbook.formats.GetOrAdd(new ExtendedFormat(extFormat, value, extFormat.TextRotation));
            }
        }

        /// <summary>
        /// Indent left value of cell text
        /// </summary>
        public byte Indent
        {
            get
            {
                return extFormat.TextRotation;
            }
            set
            {
                CheckFosSecondWriteProtection();
                extFormat = worksheet.parentWorkbook.formats.GetOrAdd(new ExtendedFormat(extFormat, extFormat.IndentLevel, value));
            }
        }

        /// <summary>
        /// Cell text direction
        /// </summary>
        public ReadingOrder TextDirection
        {
            get
            {
                return extFormat.ReadingOrder;
            }
            set
            {
                CheckFosSecondWriteProtection();
                extFormat = worksheet.parentWorkbook.formats.GetOrAdd(new ExtendedFormat(extFormat, value));
            }
        }
        /// <summary>
        /// Border setting
        /// </summary>
        public LineStyle LeftBorderStyle
        {
            get
            {
                return extFormat.LeftBorderStyle;
            }
            set
            {
                CheckFosSecondWriteProtection();
                // Each side's setter passes all four border styles and replaces only its own, so
                // the other sides survive the copy.
                extFormat = worksheet.parentWorkbook.formats.GetOrAdd(new ExtendedFormat(extFormat, value, extFormat.RightBorderStyle, extFormat.TopBorderStyle, extFormat.BottomBorderStyle));
            }
        }
        /// <summary>
        /// Border setting
        /// </summary>
        public LineStyle RightBorderStyle
        {
            get
            {
                return extFormat.RightBorderStyle;
            }
            set
            {
                CheckFosSecondWriteProtection();
                extFormat = worksheet.parentWorkbook.formats.GetOrAdd(new ExtendedFormat(extFormat, extFormat.LeftBorderStyle, value, extFormat.TopBorderStyle, extFormat.BottomBorderStyle));
            }
        }
        /// <summary>
        /// Border setting
        /// </summary>
        public LineStyle TopBorderStyle
        {
            get
            {
                return extFormat.TopBorderStyle;
            }
            set
            {
                CheckFosSecondWriteProtection();
                extFormat = worksheet.parentWorkbook.formats.GetOrAdd(new ExtendedFormat(extFormat, extFormat.LeftBorderStyle, extFormat.RightBorderStyle, value, extFormat.BottomBorderStyle));
            }
        }
        /// <summary>
        /// Border setting
        /// </summary>
        public LineStyle BottomBorderStyle
        {
            get
            {
                return extFormat.BottomBorderStyle;
            }
            set
            {
                CheckFosSecondWriteProtection();
                extFormat = worksheet.parentWorkbook.formats.GetOrAdd(new ExtendedFormat(extFormat, extFormat.LeftBorderStyle, extFormat.RightBorderStyle, extFormat.TopBorderStyle, value));
            }
        }
        /// <summary>
        /// Border setting
        /// </summary>
        public LineStyle DiagonalBorderStyle
        {
            get
            {
                return extFormat.DiagonalBorderStyle;
            }
            set
            {
                CheckFosSecondWriteProtection();
                // Diagonal style and colour travel with both diagonal flags in one copy, so each
                // of these four setters replaces one field and keeps the rest.
                extFormat = worksheet.parentWorkbook.formats.GetOrAdd(new ExtendedFormat(extFormat, extFormat.DiagonalDown, extFormat.DiagonalUp, value, extFormat.DiagonalBorderColor));
            }
        }
        /// <summary>
        /// Border color setting
        /// </summary>
        public Color LeftBorderColor
        {
            get
            {
                return extFormat.LeftBorderColor;
            }
            set
            {
                CheckFosSecondWriteProtection();
                // As with the styles, all four border colours are passed and only this side's
                // colour is replaced.
                extFormat = worksheet.parentWorkbook.formats.GetOrAdd(new ExtendedFormat(extFormat, value, extFormat.RightBorderColor, extFormat.TopBorderColor, extFormat.BottomBorderColor));
            }
        }
        /// <summary>
        /// Border color setting
        /// </summary>
        public Color RightBorderColor
        {
            get
            {
                return extFormat.RightBorderColor;
            }
            set
            {
                CheckFosSecondWriteProtection();
                extFormat = worksheet.parentWorkbook.formats.GetOrAdd(new ExtendedFormat(extFormat, extFormat.LeftBorderColor, value, extFormat.TopBorderColor, extFormat.BottomBorderColor));
            }
        }
        /// <summary>
        /// Border color setting
        /// </summary>
        public Color TopBorderColor
        {
            get
            {
                return extFormat.TopBorderColor;
            }
            set
            {
                CheckFosSecondWriteProtection();
                extFormat = worksheet.parentWorkbook.formats.GetOrAdd(new ExtendedFormat(extFormat, extFormat.LeftBorderColor, extFormat.RightBorderColor, value, extFormat.BottomBorderColor));
            }
        }
        /// <summary>
        /// Border color setting
        /// </summary>
        public Color BottomBorderColor
        {
            get
            {
                return extFormat.BottomBorderColor;
            }
            set
            {
                CheckFosSecondWriteProtection();
                extFormat = worksheet.parentWorkbook.formats.GetOrAdd(new ExtendedFormat(extFormat, extFormat.LeftBorderColor, extFormat.RightBorderColor, extFormat.TopBorderColor, value));
            }
        }
        /// <summary>
        /// Border color setting
        /// </summary>
        public Color DiagonalBorderColor
        {
            get
            {
                return extFormat.DiagonalBorderColor;
            }
            set
            {
                CheckFosSecondWriteProtection();
                extFormat = worksheet.parentWorkbook.formats.GetOrAdd(new ExtendedFormat(extFormat, extFormat.DiagonalDown, extFormat.DiagonalUp, extFormat.DiagonalBorderStyle, value));
            }
        }
        /// <summary>
        /// Diagonal lines setting
        /// </summary>
        public bool IsDiagonalDownLine
        {
            get
            {
                return extFormat.DiagonalDown;
            }
            set
            {
                CheckFosSecondWriteProtection();
                extFormat = worksheet.parentWorkbook.formats.GetOrAdd(new ExtendedFormat(extFormat, value, extFormat.DiagonalUp, extFormat.DiagonalBorderStyle, extFormat.DiagonalBorderColor));
            }
        }
        /// <summary>
        /// Diagonal lines setting
        /// </summary>
        public bool IsDiagonalUpLine
        {
            get
            {
                return extFormat.DiagonalUp;
            }
            set
            {
                CheckFosSecondWriteProtection();
                extFormat = worksheet.parentWorkbook.formats.GetOrAdd(new ExtendedFormat(extFormat, extFormat.DiagonalDown, value, extFormat.DiagonalBorderStyle, extFormat.DiagonalBorderColor));
            }
        }
        /// <summary>
        /// General background fill pattern setting
        /// </summary>
        public PatternStyle FillPattern
        {
            get
            {
                return extFormat.PatternStyle;
            }
            set
            {
                CheckFosSecondWriteProtection();
                extFormat = worksheet.parentWorkbook.formats.GetOrAdd(new ExtendedFormat(extFormat, value));
            }
        }
        /// <summary>
        /// General background fill pattern setting
        /// </summary>
        public Color FillPatternBackColor
        {
            get
            {
                return extFormat.PatternBackColor;
            }
            set
            {
                CheckFosSecondWriteProtection();
                // Back and fore pattern colours are passed together, so setting one keeps the
                // other.
                extFormat = worksheet.parentWorkbook.formats.GetOrAdd(new ExtendedFormat(extFormat, value, extFormat.PatternForeColor));
            }
        }
        /// <summary>
        /// General background fill pattern setting
        /// </summary>
        public Color FillPatternForeColor
        {
            get
            {
                return extFormat.PatternForeColor;
            }
            set
            {
                CheckFosSecondWriteProtection();
                extFormat = worksheet.parentWorkbook.formats.GetOrAdd(new ExtendedFormat(extFormat, extFormat.PatternBackColor, value));
            }
        }
        /// <summary>
        /// True if the cell merged
        /// </summary>
        public bool Merged
        {
            get
            {
                // Runs the full scan in MergedWith, costing one pass over the sheet's merge
                // regions per read.
                return (MergedWith != null);
            }
        }

        /// <summary>
        /// Merged range to which this cell belongs
        /// </summary>
        public Range MergedWith
        {
            get
            {
                // Returns a new Range for the first merge region whose row and column bounds both
                // include this cell, checked inclusively, or null when none does.
                for (int Counter = 0; Counter < worksheet.mergeRegions.Count; Counter++)
                {
                    if (this.row >= worksheet.mergeRegions[Counter].FirstRow && this.row <= worksheet.mergeRegions[Counter].LastRow)
                    {
                        if (this.column >= worksheet.mergeRegions[Counter].FirstColumn && this.column <= worksheet.mergeRegions[Counter].LastColumn)
                        {
                            return new Range(worksheet.mergeRegions[Counter], worksheet);
                        }
                    }
                }
                return null;
            }
            
        }

        /// <summary>
        /// Get a cell of the master cell of the merged range
        /// </summary>
        public Cell MergedWithCell
        {
            get
            {
                Range NewResult = this.MergedWith;
                if ((NewResult != null))
                {
                    // Uses the range's top row and left column, so for a merge B2:C3 any of its
                    // four cells yields B2.
                    return worksheet.Cell(NewResult.TopRowIndex, NewResult.LeftColumnIndex);
                }
                return null;
                
            }
        }

        /// <summary>
        /// Validation
        /// </summary>
        public Validation Validation
        {
            get
            {
                // Returns the first validation with a range covering this cell. Before returning,
                // it points that shared validation object at this sheet and narrows its Range to
                // this one cell, so its Sheet and Range reflect the last cell that asked.
                for (int i = 0; i < worksheet.validations.Count; i++)
                {
                    for (int j = 0; j < worksheet.validations[i].State.Count; j++)
                    {
                        if (this.row >= worksheet.validations[i].State[j].FirstRow && this.row <= worksheet.validations[i].State[j].LastRow)
                        {
                            if (this.column >= worksheet.validations[i].State[j].FirstColumn && this.column <= worksheet.validations[i].State[j].LastColumn)
                            {
                                worksheet.validations[i].Sheet = worksheet;
                                worksheet.validations[i].Range = new CellsRange(RowIndex, RowIndex, ColumnIndex, ColumnIndex);
                                return worksheet.validations[i];
                                
                            }
                        }
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// Get the sheet record whose ranges contain this cell
        /// </summary>
        internal Worksheet2 HyperlinkRange
        {
            get
            {
                // Applies the same inclusive containment scan to each hyperlinkRanges entry and
                // its Ranges. A null or empty collection returns null at once.
                KeyList Parent = worksheet.hyperlinkRanges;
                if (Parent == null || worksheet.hyperlinkRanges.Count == 0)
                {
                    return null;
                }
                for (int i = 0; i < worksheet.hyperlinkRanges.Count; i++)
                {
                    for (int j = 0; j < worksheet.hyperlinkRanges[i].Ranges.Count; j++)
                    {
                        if (this.row >= worksheet.hyperlinkRanges[i].Ranges[j].FirstRow && this.row <= worksheet.hyperlinkRanges[i].Ranges[j].LastRow)
                        {
                            if (this.column >= worksheet.hyperlinkRanges[i].Ranges[j].FirstColumn && this.column <= worksheet.hyperlinkRanges[i].Ranges[j].LastColumn)
                            {
                                return worksheet.hyperlinkRanges[i];
                            }
                        }
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// Number format string
        /// </summary>
        public string NumberFormatString
        {
            get
            {
                // The format text comes from the workbook's objectTable for the format's
                // FormatIndex.
                return worksheet.parentWorkbook.objectTable.GetLocaleFormat(extFormat.FormatIndex);
            }
            set
            {
                CheckFosSecondWriteProtection();
                // The text is registered in the objectTable, and the returned index goes into a
                // format copy that keeps the current FontIndex.
                ushort i = worksheet.parentWorkbook.objectTable.AddCustomLocale(value);
                extFormat = worksheet.parentWorkbook.formats.GetOrAdd(new ExtendedFormat(extFormat, extFormat.FontIndex, i));
            }
        }
        /// <summary>
        /// Value data type by number format string
        /// </summary>
        public NumberFormatType ValueDataTypeByNumberFormatString
        {
            get
            {
                // Built-in indexes are classified by this fixed table. Indexes not listed fall to
                // the analysis of the custom format text.
                switch (extFormat.FormatIndex)
                {
                    case 0: return NumberFormatType.General;
                    case 1:
                    case 2:
                    case 3:
                    case 4:
                        return NumberFormatType.Decimal;
                    case 5:
                    case 6:
                    case 7:
                    case 8:
                    case 41:
                    case 42:
                    case 43:
                    case 44:
                        return NumberFormatType.Currency;
                    case 9:
                    case 10:
                        return NumberFormatType.Percent;
                    case 11:
                    case 48:
                        return NumberFormatType.Scientific;
                    case 12:
                    case 13:
                        return NumberFormatType.Fraction;
                    case 14:
                    case 15:
                    case 16:
                    case 17:
                    case 18:
                    case 19:
                    case 20:
                    case 21:
                    case 22:
                    case 45:
                    case 46:
                    case 47:
                        return NumberFormatType.DateTime;
                    case 49:
                        return NumberFormatType.Text;
                    default:
                        // The custom text is scanned one character at a time. Quoted text is
                        // collected and compared with the locale currency symbol, returning
                        // Currency on a match. Text between '[' and ']' is skipped, a backslash
                        // skips the next character, and everything else is kept for the letter
                        // tests.
                        bool withcolor = worksheet.parentWorkbook.objectTable.HasLocale(extFormat.FormatIndex);
                        if (withcolor)
                        {
                            string prefix = worksheet.parentWorkbook.objectTable.GetCustomLocaleName(extFormat.FormatIndex);
                            StringBuilder outputbuilder = new StringBuilder();
                            StringBuilder depositbuilder = new StringBuilder();
                            bool put = false;
                            bool ignore = false;
                            for (int counter = 0; counter < prefix.Length; counter++)
                            {
                                if (prefix[counter] == '"')
                                {
                                    if (put)
                                    {
                                        if ((depositbuilder.ToString()) == (worksheet.parentWorkbook.Locale.NumberFormat.CurrencySymbol))
                                        {
                                            return NumberFormatType.Currency;
                                        }
                                        depositbuilder = new StringBuilder();
                                    }
                                    put = !put;
                                }
                                else if ((put == true))
                                {
                                    depositbuilder.Append(prefix[counter]);
                                }
                                else if ((prefix[counter] == '['))
                                {
                                    ignore = true;
                                }
                                else if ((prefix[counter] == ']'))
                                {
                                    ignore = false;
                                }
                                else if (!ignore)
                                {
                                    if (((prefix[counter]) == '\\'))
                                    {
                                        counter += 1;
                                    }
                                    else
                                    {
                                        outputbuilder.Append(prefix[counter]);
                                    }
                                }
                            }
                            prefix = outputbuilder.ToString();
                            // The kept text is tested in order: d, m, y, h or s mean DateTime, e
                            // or E Scientific, then the currency symbol, a fixed string for
                            // Fraction, and '%' for Percent. [Red]"$"#,##0 gives Currency when the
                            // symbol is "$", yyyy-mm-dd gives DateTime, and 0.00E+00 gives
                            // Scientific. Anything else gives Unknown.
                            if ((prefix.IndexOf('d') > -1 | prefix.IndexOf('m') > -1 | prefix.IndexOf('y') > -1 | prefix.IndexOf('h') > -1))
                            {
                                return NumberFormatType.DateTime;
                            }
                            if ((prefix.IndexOf('s') > -1))
                            {
                                return NumberFormatType.DateTime;
                            }
                            if ((prefix.IndexOf('e') > -1 | prefix.IndexOf('E') > -1))
                            {
                                return NumberFormatType.Scientific;
                            }
                            if ((prefix.IndexOf(worksheet.parentWorkbook.Locale.NumberFormat.CurrencySymbol) > -1))
                            {
                                return NumberFormatType.Currency;
                            }
                            if ((prefix.IndexOf("\ud83d\ude18") > -1))
                            {
                                return NumberFormatType.Fraction;
                            }
                            if ((prefix.IndexOf('%') > -1))
                            {
                                return NumberFormatType.Percent;
                            }
                        }
                        return NumberFormatType.Unknown;
                }
            }
            set
            {
                // Each type maps to one built-in index: Decimal 2, Currency 7, Percent 10,
                // Scientific 11, Fraction 12, DateTime 14, Text 49, anything else 0. Each reads
                // back as the same type through the getter, and Unknown lands on 0, which reads as
                // General.
                CheckFosSecondWriteProtection();
                switch (value)
                {
                    case NumberFormatType.Decimal:
                        extFormat = worksheet.parentWorkbook.formats.GetOrAdd(new ExtendedFormat(extFormat, extFormat.FontIndex, 2));
                        break;
                    case NumberFormatType.Currency:
                        extFormat = worksheet.parentWorkbook.formats.GetOrAdd(new ExtendedFormat(extFormat, extFormat.FontIndex, 7));
                        break;
                    case NumberFormatType.Percent:
                        extFormat = worksheet.parentWorkbook.formats.GetOrAdd(new ExtendedFormat(extFormat, extFormat.FontIndex, 10));
                        break;
                    case NumberFormatType.Scientific:
                        extFormat = worksheet.parentWorkbook.formats.GetOrAdd(new ExtendedFormat(extFormat, extFormat.FontIndex, 11));
                        break;
                    case NumberFormatType.Fraction:
                        extFormat = worksheet.parentWorkbook.formats.GetOrAdd(new ExtendedFormat(extFormat, extFormat.FontIndex, 12));
                        break;
                    case NumberFormatType.DateTime:
                        extFormat = worksheet.parentWorkbook.formats.GetOrAdd(new ExtendedFormat(extFormat, extFormat.FontIndex, 14));
                        break;
                    case NumberFormatType.Text:
                        extFormat = worksheet.parentWorkbook.formats.GetOrAdd(new ExtendedFormat(extFormat, extFormat.FontIndex, 49));
                        break;
                    default:
                        extFormat = worksheet.parentWorkbook.formats.GetOrAdd(new ExtendedFormat(extFormat, extFormat.FontIndex, 0));
                        break;
                }
            }

        }
        /// <summary>
        /// Address of the cell, such as A1
        /// </summary>
        public CellAddress GetAddress()
        {
            // Searches the sheet instead of reading the row and column fields. Each row with
            // ColumnMin above -1 is scanned from ColumnMin to ColumnMax, comparing cells by
            // reference. A cell not found yields (-1, -1).
            Row RN = null;
            for (int i = 0; i < worksheet.Rows.rowStore.Count; i++)
            {
                RN = worksheet.Rows[i];
                if (RN.ColumnMin <= -1)
                {
                    continue;
                }
                for (int j = RN.ColumnMin; j <= RN.ColumnMax; j++)
                {
                    if (this == worksheet[i, j])
                    {
                        return new CellAddress(i, j);
                    }
                }
            }
            return new CellAddress(-1, -1);
        }
        /// <summary>
        /// Duplicate for workseet
        /// </summary>
        /// <param name="ForSheet"></param>
        internal Cell CloneForSheet(Worksheet ForSheet)
        {
            // MemberwiseClone copies field references, so the clone shares the formula bytes,
            // nameRefs, font and format objects with the source. Only the sheet changes, and the
            // dependent list is cleared so the clone starts with no registered dependents.
            Cell newCell = ((Cell)(this.MemberwiseClone()));
            newCell.worksheet = ForSheet;
            newCell.DependentCells = null;
            return newCell;
        }

        #region Convert to
        /// <summary>
        /// Convert value to DateTime
        /// </summary>
        /// <returns>DateTime</returns>
        public DateTime ToDateTime()
        {
            // These conversion methods forward to the ValueAs getters and inherit their parsing
            // rules and exceptions.
            return this.ValueAsDateTime;
        }
        /// <summary>
        /// Convert value to HTML compatible format
        /// </summary>
        /// <returns>string</returns>
        public string ToHTML()
        {
            return this.ValueAsHTML;
        }
       	/// <summary>
        /// Convert value to integer
        /// </summary>
        /// <returns>int</returns>
        public int ToInteger()
        {
            return this.ValueAsInteger;
        }
        /// <summary>
        /// Convert value to double
        /// </summary>
        /// <returns>double</returns>
        public double ToDouble()
        {
            return this.ValueAsDouble;
        }
        /// <summary>
        /// Convert value to string
        /// </summary>
        /// <returns>string</returns>
        public override string ToString()
        {
            // Gives the display text rather than the raw value, so a number shows in the cell's
            // number format.
            return this.ValueAsExcelDisplays;
        }
        #endregion
        /// <summary>
        /// True if the cell holds a value or a formula
        /// </summary>
        internal bool HasContent
        {
            get
            {
                // Non-empty text, any number, or compiled formula bytes count as content; booleans
                // and errors count through NumericValue. A cell that carries only formatting does
                // not.
                if (this.stringValue != null)
                {
                    if (this.stringValue != "") { return true; }
                }
                if (!(double.IsNaN(this.NumericValue))) { return true; }
                if (this.formulaBytes != null) { return true; }
                return false;
            }
        }

        #region Implementation of IDisposable

        /// <summary>
        /// Performs releasing of all managed and unmanaged resources which are holded by the object
        /// </summary>
        ~Cell()
        {
            // Finalization passes false, which only sets the disposed flag.
            Dispose(false);
        }

        /// <summary>
        /// Performs releasing of all managed and unmanaged resources which are holded by the object
        /// </summary>
        public void Dispose()
        {
            Dispose(true);

            // Nothing is left for the finalizer once the managed references are released, so
            // finalization is suppressed.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Performs releasing of all managed and unmanaged resources which are holded by the object
        /// </summary>
        /// <param name="disposeManagedResources">
        /// If true - both managed and unmanaged resources will be destroyed.
        /// Otherwise only unmanaged resource will be cleared.
        /// </param>
        protected virtual void Dispose(bool disposeManagedResources)
        {
            // The flag makes repeated calls do nothing. With true, it disposes the font, format,
            // dependent list and name list and drops the sheet reference, after which any member
            // that reaches the worksheet throws NullReferenceException.
            if (!this.bDispossee)
            {
                if (disposeManagedResources == true)
                {
                    this.formulaBytes = null;
                    this.worksheet = null;
                    this.cellFont.Dispose();
                    this.cellFont = null;
                    this.extFormat.Dispose();
                    this.extFormat = null;
                    if (this.DependentCells != null)
                    {
                        this.DependentCells.Dispose();
                    }
                    this.DependentCells = null;
                    if (this.nameRefs != null)
                    {
                        this.nameRefs.Dispose();
                    }
                    this.nameRefs = null;
                }
                this.bDispossee = true;
            }
        }

        #endregion

    }
}
