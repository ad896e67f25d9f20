internal partial class FormulaFunctions {

    // CEILING

    public static object Ceiling(object[] args, Bytescout.Spreadsheet.Cell cell) {
        if (args.Length != 2) throw new Bytescout.Spreadsheet.BuiltInFuncException(string.Format(ResourceStrings.WrongArgumentCount, 2));
        object first = CoerceToNumber(args[0], cell);
        object second = CoerceToNumber(args[1], cell);
        // The number is checked before the significance, so when both fail to coerce, the error
        // from args[1] is returned.
        if (!(second is double)) return second;
        if (!(first is double)) return first;
        double significance = System.Convert.ToDouble(first);
        if (significance == 0) return 0;
        double number = System.Convert.ToDouble(second);

        if ((number * significance) < 0) return Bytescout.Spreadsheet.Constants.FORMULAERROR.NUM;

        // Rounds up to a whole multiple: 7 / 3 = 2.33, ceiling 3, times 3 gives 9.
        return System.Math.Ceiling(number / significance) * significance;        
    }

    // FLOOR

    public static object Floor(object[] args, Bytescout.Spreadsheet.Cell cell) {
        if (args.Length != 2) throw new Bytescout.Spreadsheet.BuiltInFuncException(string.Format(ResourceStrings.WrongArgumentCount, 2));
        object first = CoerceToNumber(args[0], cell);
        object second = CoerceToNumber(args[1], cell);
        if (!(second is double)) return second;
        if (!(first is double)) return first;
        double significance = System.Convert.ToDouble(first);
        if (significance == 0) return Bytescout.Spreadsheet.Constants.FORMULAERROR.DIV0;
        double number = System.Convert.ToDouble(second);

        if ((number * significance) < 0) return Bytescout.Spreadsheet.Constants.FORMULAERROR.NUM;

        // Rounds down to a whole multiple: 7 / 3 = 2.33, floor 2, times 3 gives 6.
        return System.Math.Floor(number / significance) * significance;
    }

    // MID

    public static object Mid(object[] args, Bytescout.Spreadsheet.Cell cell) {
        if (args.Length != 3) throw new Bytescout.Spreadsheet.BuiltInFuncException(string.Format(ResourceStrings.WrongArgumentCount, 3));
        object count = CoerceToNumber(args[0], cell);
        object start = CoerceToNumber(args[1], cell);
        object text = CoerceToString(args[2]);
        if (text is Bytescout.Spreadsheet.Constants.FORMULAERROR) return text;
        // An error in the count or start is not passed through; it becomes #VALUE!, as does a
        // count or start with a fractional part.
        if ((count is Bytescout.Spreadsheet.Constants.FORMULAERROR) || (start is Bytescout.Spreadsheet.Constants.FORMULAERROR) || !NumericHelpers.IsInteger((double)count) || !NumericHelpers.IsInteger((double)start)) return Bytescout.Spreadsheet.Constants.FORMULAERROR.VALUE;        
        if (text is string)
        {            
            string value = System.Convert.ToString(text);
            int startIndex = System.Convert.ToInt32(start) - 1;
            int length = System.Convert.ToInt32(count);
            if (startIndex < 0 || length < 0) return Bytescout.Spreadsheet.Constants.FORMULAERROR.VALUE;
            // A start just past the end (startIndex equal to the length) passes this test, and
            // Substring then returns an empty string.
            if (startIndex > value.Length) return "";
            // Clips the count to the characters that remain: "abcdef" with start 5 and count 10
            // gives startIndex 4 and length 2, so "ef".
            if (startIndex + length > value.Length) length = value.Length - startIndex;
            return value.Substring(startIndex, length);
        }
        // Text that coerced to neither a string nor an error gives an empty result.
        return "";
    }

    // LEN

    public static object Len(object[] args, Bytescout.Spreadsheet.Cell cell) {
        if (args.Length != 1) throw new Bytescout.Spreadsheet.BuiltInFuncException(string.Format(ResourceStrings.WrongArgumentCount, 1));
        // The argument is coerced both ways, so a value that fails as text but works as a number
        // is still measured, by the length of its number text.
        object text = CoerceToString(args[0]);
        object number = CoerceArgumentToNumber(args[0]);
        if ((text is Bytescout.Spreadsheet.Constants.FORMULAERROR) && (number is Bytescout.Spreadsheet.Constants.FORMULAERROR)) return text;
        if (text is Bytescout.Spreadsheet.Constants.FORMULAERROR) return System.Convert.ToString(number).Length;        
        return System.Convert.ToString(text).Length;
    }

    /// <summary>
    /// Converts one argument to a number: a direct numeric coercion first, then the text parsed in
    /// the document locale, and last the text read as a date whose serial is shifted for the date
    /// system.
    /// </summary>
    public static object NumberValue(object[] args, Bytescout.Spreadsheet.Cell cell) {
        if (args.Length != 1) throw new Bytescout.Spreadsheet.BuiltInFuncException(string.Format(ResourceStrings.WrongArgumentCount, 1));
        object text = CoerceToString(args[0]);
        object number = CoerceArgumentToNumber(args[0]);
        if (number is double) return System.Convert.ToDouble(number);
        if (text is string)
        {
            try
            {
                // This parse only tests whether the text is a number; on success the text is
                // parsed a second time below to produce the result.
                System.Convert.ToDouble(text, cell.OwnerSheet.OwnerDocument.Locale);
            }
            catch
            {
                object date = CoerceToOADate(args[0], cell);
                if (date is Bytescout.Spreadsheet.Constants.FORMULAERROR) return (Bytescout.Spreadsheet.Constants.FORMULAERROR)date;
                double serial = System.Convert.ToDouble(date);
                // Serials below 1 (pure times) are returned unchanged. Under the 1904 system 1462
                // is added, and in the 1900 system serials below 60 get one more day, so 30
                // becomes 31.
                if (serial < 1) return serial;
                if (cell.OwnerSheet.OwnerDocument.Use1904DateSystem) return serial + 1462;                            
                if (serial < 60) return serial + 1;
                return serial;   
            }
            return System.Convert.ToDouble(text, cell.OwnerSheet.OwnerDocument.Locale);
        }
        return Bytescout.Spreadsheet.Constants.FORMULAERROR.VALUE;
    }

    /// <summary>
    /// Formats a value with args[0] as the format text. The value is args[1] when it coerces to a
    /// number; otherwise it comes from parsing args[0] itself as a number, or as a date with the
    /// same serial shift as NumberValue.
    /// </summary>
    public static object ParseNumberText(object[] args, Bytescout.Spreadsheet.Cell cell)
    {
        if (args.Length != 2) throw new Bytescout.Spreadsheet.BuiltInFuncException(string.Format(ResourceStrings.WrongArgumentCount, 2));
        object text = CoerceToString(args[0]);
        double value;
        object number = CoerceArgumentToNumber(args[1]);
        if (number is double)
        {
            value = System.Convert.ToDouble(number);            
        }
        else
        {
            if (text is string)
            {
                try
                {
                    // Unlike NumberValue, this parse uses the current culture, not the document
                    // locale.
                    value = System.Convert.ToDouble(text);
                }
                catch 
                {
                    object date = CoerceToOADate(args[0], cell);
                    if (date is Bytescout.Spreadsheet.Constants.FORMULAERROR) return (Bytescout.Spreadsheet.Constants.FORMULAERROR)date;
                    double serial = System.Convert.ToDouble(date);
                    if (serial < 1) value = serial;
                    else if (cell.OwnerSheet.OwnerDocument.Use1904DateSystem) value = serial + 1462;
                    else
                    {                    
                        if (serial < 60) value = serial + 1;
                        else value = serial;
                    }
                }
            }
            else 
            {
                // With no numeric args[1] and no string in args[0], nothing can be formatted.
                return Bytescout.Spreadsheet.Constants.FORMULAERROR.VALUE;     
            }
        }

        // Text that is an error only reaches here alongside a numeric args[1], and is returned.
        if (!(text is string)) return text;
        return CellFormatter.FormatWithFlag(value, (string)text, cell.OwnerSheet.OwnerDocument.Use1904DateSystem);
    }

    // OFFSET

    public static object Offset(object[] args, Bytescout.Spreadsheet.Cell cell) {
        if (args.Length < 3) throw new Bytescout.Spreadsheet.BuiltInFuncException(ResourceStrings.TooFewArguments);
        if (args.Length > 5) throw new Bytescout.Spreadsheet.BuiltInFuncException(ResourceStrings.TooManyArguments);
        object reference = args[0];
        double rowsValue;
        if (!TryGetDouble(args[1], out rowsValue)) return Bytescout.Spreadsheet.Constants.FORMULAERROR.VALUE;
        int rows = (int)rowsValue;
        double colsValue;
        if (!TryGetDouble(args[2], out colsValue)) return Bytescout.Spreadsheet.Constants.FORMULAERROR.VALUE;
        int cols = (int)colsValue;

        // Zero means the height or width was not given, so the result keeps the reference's own
        // size.
        uint height = 0, width = 0;
        if (args.Length > 3)
        {
            double heightValue;
            if (!TryGetDouble(args[3], out heightValue)) return Bytescout.Spreadsheet.Constants.FORMULAERROR.VALUE;
            if (heightValue < 1) return Bytescout.Spreadsheet.Constants.FORMULAERROR.VALUE;
            height = (uint)heightValue;
        }
        if (args.Length > 4)
        {
            double widthValue;
            if (!TryGetDouble(args[4], out widthValue)) return Bytescout.Spreadsheet.Constants.FORMULAERROR.VALUE;
            if (widthValue < 1) return Bytescout.Spreadsheet.Constants.FORMULAERROR.VALUE;
            width = (uint)widthValue;
        }

        // A single-cell reference with no height or width above 1 is shifted in place, and the
        // same token object is returned rather than a copy.
        if ((reference is CellBase) && (height <= 1) && (width <= 1))
        {
            CellBase cellRef;
            if (reference is CellRefToken) cellRef = reference as CellRefToken; else cellRef = reference as Area3DRef;
            // Each sum is checked before the unsigned assignment, so a shift to before the first
            // column or row gives #REF! and never wraps to a huge index.
            if ((int)cellRef.Column + (int)cols < 0) return Bytescout.Spreadsheet.Constants.FORMULAERROR.REF;
            cellRef.Column = (uint)((int)cellRef.Column + (int)cols);
            if ((int)cellRef.Row + (int)rows < 0) return Bytescout.Spreadsheet.Constants.FORMULAERROR.REF;
            cellRef.Row = (uint)((int)cellRef.Row + (int)rows);
            return cellRef;
        }
        else if((reference is CellRefToken) || (reference is AbsoluteRangeReference) || (reference is Area3DRef) || (reference is MultiSheetRange))
        {
            RangeRecordBase range;
            // Single-sheet inputs build an AbsoluteRangeReference; Area3DRef and MultiSheetRange
            // inputs build a MultiSheetRange so the sheet can be kept.
            if ((reference is CellRefToken) || (reference is AbsoluteRangeReference)) range = new AbsoluteRangeReference(); else  range = new MultiSheetRange();

            if (reference is CellBase)
            {
                // A single cell becomes a one-cell range, so start and end are equal before the
                // shift.
                range.ColStart = (reference as CellBase).Column;
                range.ColEnd = range.ColStart;
                range.RowStart = (reference as CellBase).Row;
                range.RowEnd = range.RowStart;
                if (reference is Area3DRef) (range as MultiSheetRange).SheetReference = (reference as Area3DRef).SheetReference;                
            }
            else if (reference is AbsoluteRangeReference) range = (reference as AbsoluteRangeReference);
            // An existing range is reused, so the shift below changes the caller's range object
            // rather than a copy.
            if (reference is MultiSheetRange) range = (reference as MultiSheetRange);
            
            // Same guard as the single-cell path: a negative start row gives #REF! before any cast
            // to uint.
            if ((int)range.RowStart + (int)rows < 0) return Bytescout.Spreadsheet.Constants.FORMULAERROR.REF;
            range.RowStart = (uint)((int)range.RowStart + (int)rows);
            // Without a height the whole range moves by rows. With a height, the end is RowStart +
            // height - 1; for example a start of 4 and height 3 gives an end of 6.
            if (height == 0) range.RowEnd = (uint)((int)range.RowEnd + (int)rows); else range.RowEnd = (uint)((uint)range.RowStart + height - 1);


            if ((int)range.ColStart + (int)cols < 0) return Bytescout.Spreadsheet.Constants.FORMULAERROR.REF;
            range.ColStart = (uint)((int)range.ColStart + (int)cols);
            // Columns follow the same rule as rows: a shift without width, or ColStart + width - 1
            // with it.
            if (width == 0) range.ColEnd = (uint)((int)range.ColEnd + (int)cols); else range.ColEnd = (uint)((uint)range.ColStart + width - 1);

            // The returned object is the range whose bounds were just moved.
            return range;
        }        
        // Any other kind of reference, such as a plain value, gives #REF!.
        return Bytescout.Spreadsheet.Constants.FORMULAERROR.REF;
    }

    // SEARCH

    public static object Search(object[] args, Bytescout.Spreadsheet.Cell cell) {
        if (args.Length < 2) throw new Bytescout.Spreadsheet.BuiltInFuncException(ResourceStrings.TooFewArguments);
        if (args.Length > 3) throw new Bytescout.Spreadsheet.BuiltInFuncException(ResourceStrings.TooManyArguments);

        object findValue;
        object withinValue;
        object startValue = null;

        if (args.Length == 2)
        {
            findValue = CoerceToString(args[0]);
            withinValue = CoerceToString(args[1]);
        }
        else 
        {
            findValue = CoerceToString(args[0]);
            withinValue = CoerceToString(args[1]);
            startValue = CoerceToNumber(args[2], cell);
        }        
        
        int start = 0;
       
        string within;
        // The searched text is checked before the pattern, so when both are errors, the searched
        // text's error is returned.
        if (withinValue is string) within = withinValue as string; else return withinValue;
        string find;
        if (findValue is string) find = findValue as string; else return findValue;
        if (args.Length == 3)
        {
            if (startValue is double)
            {
                start = (int)System.Convert.ToDouble(startValue);
                if (start < 1) return Bytescout.Spreadsheet.Constants.FORMULAERROR.VALUE;
                // Turns the 1-based start into a 0-based index: a start of 3 begins the search at
                // index 2.
                start--;
            }
            else return startValue;
        }
        return FindPosition(within, find, start);        
    }

    /// <summary>
    /// Returns the 1-based position of the first case-insensitive match at or after start, or
    /// #VALUE! when there is none. An empty pattern gives 1 and empty text gives 0, both before the
    /// start is checked.
    /// </summary>
    private static object FindPosition(string text, string pattern, int start) 
    {        
        if (pattern == "") return 1;
        if (text == "") return 0;
        if (start > text.Length) return Bytescout.Spreadsheet.Constants.FORMULAERROR.VALUE;

        bool hasWildcards = false;
        
        // A ? or * counts as a wildcard when it comes first or is not preceded by ~. Searching
        // "abcd" for "b*d" takes the regex path, matches at index 1 and returns 2.
        if (pattern[0] == '?' || pattern[0] == '*') hasWildcards = true;
        else
        {
            for (int i = 1; i < pattern.Length; i++) 
                if ((pattern[i] == '?' || pattern[i] == '*') && (pattern[i - 1] != '~'))
                {
                    hasWildcards = true;
                    break;
                }
        }

        pattern = WildcardToRegex(pattern, hasWildcards);

        int index;

        if (hasWildcards)
        {
            System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex(pattern, System.Text.RegularExpressions.RegexOptions.IgnoreCase);
            System.Text.RegularExpressions.Match match = regex.Match(text, start);
            if (match.Success) index = match.Index;
            else index = -1;
        }
        else index = text.IndexOf(pattern, start, System.StringComparison.OrdinalIgnoreCase);

        if (index < 0) return Bytescout.Spreadsheet.Constants.FORMULAERROR.VALUE;

        // Converts the 0-based index back to the 1-based position that is returned.
        return (index + 1);
    }
    
    /// <summary>
    /// Builds the search pattern. With wildcards it is a regex; without them it is literal text
    /// with the ~ escapes removed.
    /// </summary>
    private static string WildcardToRegex(string pattern, bool hasWildcards)
    {
        if (hasWildcards)
        {                        
            System.Text.StringBuilder builder = new System.Text.StringBuilder();

            // After Regex.Escape every ? and * appears as \? or \*, while ~ is left alone, so the
            // loop below tests for those two-character forms.
            pattern = System.Text.RegularExpressions.Regex.Escape(pattern);

            // Convert wildcards into reg-ex equivalent.
            for (int i = 0; i < pattern.Length; i++)
            {
                // ~ followed by an escaped ? or * keeps the escaped form, so the character stays
                // literal in the regex and the ~ is dropped.
                if (i < pattern.Length - 2 && pattern[i] == '~' && pattern[i + 1] == '\\' && (pattern[i + 2] == '?' || pattern[i + 2] == '*'))
                {                                                
                    builder.Append(pattern[i + 1]);
                    builder.Append(pattern[i + 2]);
                    i += 2; continue;
                }
                if (i < pattern.Length - 1 && pattern[i] == '\\' && (pattern[i + 1] == '?' || pattern[i + 1] == '*'))
                {
                    // An unescaped ? becomes '.', one character; an unescaped * takes its
                    // replacement from StringTable3.
                    if (pattern[i + 1] == '?') builder.Append('.');
                    if (pattern[i + 1] == '*') builder.Append(StringTable3.GetString("\uEBD8\uEBDC", 60374));
                    i++;
                    continue;
                }                                        
                else builder.Append(pattern[i]);                    
            }
            return builder.ToString();
        }

        // Here every ? or * is preceded by ~, since hasWildcards was false, so only the ~ needs
        // removing: "a~*b" becomes "a*b".
        if (pattern.LastIndexOfAny(new char[] { '?', '*' }) > -1)
        {
            // Deal with escaped wildcard characters.
            System.Text.StringBuilder builder = new System.Text.StringBuilder();
            for (int i = 0; i < pattern.Length; i++)
            {
                if (i < pattern.Length - 1 && pattern[i] == '~' && (pattern[i + 1] == '?' || pattern[i + 1] == '*'))
                {                                        
                    builder.Append(pattern[i + 1]);
                    i++;
                }
                else builder.Append(pattern[i]);
            }

            return builder.ToString();
        }
        return pattern;
    }

    // TRUE
    public static object True(object[] args, Bytescout.Spreadsheet.Cell cell)
    {
        // TRUE takes no arguments, and any argument count above zero is rejected as too many.
        if (args.Length != 0) throw new Bytescout.Spreadsheet.BuiltInFuncException(ResourceStrings.TooManyArguments);
        return true;
    }

    // FALSE
    public static object False(object[] args, Bytescout.Spreadsheet.Cell cell)
    {
        if (args.Length != 0) throw new Bytescout.Spreadsheet.BuiltInFuncException(ResourceStrings.TooManyArguments);
        return false;
    }

    // AND
    public static object And(object[] args, Bytescout.Spreadsheet.Cell cell)
    {
        if (args.Length < 1) throw new Bytescout.Spreadsheet.BuiltInFuncException(ResourceStrings.TooFewArguments);
        // Arguments are flattened into booleans by CollectBoolArguments; when none are collected
        // the result is #VALUE!.
        bool[] values = CollectBoolArguments(args, 0);
        if (values.Length < 1) return Bytescout.Spreadsheet.Constants.FORMULAERROR.VALUE;        
        for (int i = 0; i < values.Length; i++)
        {
            // Stops at the first false value; otherwise every collected value was true.
            if(!values[i]) return false;
        }
        return true;
    }

    // OR
    public static object Or(object[] args, Bytescout.Spreadsheet.Cell cell)
    {
        if (args.Length < 1) throw new Bytescout.Spreadsheet.BuiltInFuncException(ResourceStrings.TooFewArguments);
        bool[] values = CollectBoolArguments(args, 0);
        if (values.Length < 1) return Bytescout.Spreadsheet.Constants.FORMULAERROR.VALUE;
        for (int i = 0; i < values.Length; i++)
        {
            // Stops at the first true value; otherwise every collected value was false.
            if (values[i]) return true;
        }
        return false;
    }

    // NOT
    public static object Not(object[] args, Bytescout.Spreadsheet.Cell cell)
    {
        if (args.Length != 1)  throw new Bytescout.Spreadsheet.BuiltInFuncException(string.Format(ResourceStrings.WrongArgumentCount, 1));
        bool[] values = CollectBoolArguments(args, 0);
        if (values.Length < 1) return Bytescout.Spreadsheet.Constants.FORMULAERROR.VALUE;
        // Only the first collected boolean is inverted.
        return !values[0];
    }

    // MOD
    public static object Mod(object[] args, Bytescout.Spreadsheet.Cell cell)
    {
        if (args.Length != 2) throw new Bytescout.Spreadsheet.BuiltInFuncException(string.Format(ResourceStrings.WrongArgumentCount, 2));
        object dividendValue = CoerceToNumber(args[1], cell);
        if (dividendValue is Bytescout.Spreadsheet.Constants.FORMULAERROR) return dividendValue;
        object divisorValue = CoerceToNumber(args[0], cell);
        if (divisorValue is Bytescout.Spreadsheet.Constants.FORMULAERROR) return divisorValue;
        double dividend = System.Convert.ToDouble(dividendValue);
        double divisor = System.Convert.ToDouble(divisorValue);
        if (divisor == 0) return Bytescout.Spreadsheet.Constants.FORMULAERROR.DIV0;
        double result = dividend % divisor;
        // C#'s % keeps the dividend's sign; adding the divisor makes the result take the divisor's
        // sign instead: -7 % 3 is -1, and -1 + 3 gives 2.
        if (result != 0 && (result < 0) != (divisor < 0)) result += divisor;
        return result;
    }

    // VAR
    public static object VarSample(object[] args, Bytescout.Spreadsheet.Cell cell)
    {
        if (args.Length < 1) throw new Bytescout.Spreadsheet.BuiltInFuncException(ResourceStrings.TooFewArguments);
        double[] values = CollectDoubleArguments(args, 0);

        double mean=0;
        for (int i = 0; i < values.Length; i++)
        {
            mean += values[i];
        }
        mean /= values.Length;

        double sum=0;
        for (int i = 0; i < values.Length; i++)
        {
            sum += System.Math.Pow(values[i] - mean, 2);
        }
        return sum / (values.Length - 1);
    }

    // VARP
    public static object VarPopulation(object[] args, Bytescout.Spreadsheet.Cell cell)
    {
        if (args.Length < 1) throw new Bytescout.Spreadsheet.BuiltInFuncException(ResourceStrings.TooFewArguments);
        double[] values = CollectDoubleArguments(args, 0);

        double mean=0;
        for (int i = 0; i < values.Length; i++)
        {
            mean += values[i];
        }
        mean /= values.Length;

        double sum=0;
        for (int i = 0; i < values.Length; i++)
        {
            sum += System.Math.Pow(values[i] - mean, 2);
        }
        return sum / values.Length;
    }

    // RAND
    public static object Rand(object[] args, Bytescout.Spreadsheet.Cell cell)
    {
        if (args.Length != 0) throw new Bytescout.Spreadsheet.BuiltInFuncException(ResourceStrings.TooManyArguments);
        // A new generator is created on each call, and NextDouble returns a value in [0, 1).
        System.Random random = new System.Random();
        return random.NextDouble();
    }

    // DATE
    public static object Date(object[] args, Bytescout.Spreadsheet.Cell cell) 
    {
        // Each part is coerced to a number in turn, and the first error found is returned.
        if (args.Length != 3) throw new Bytescout.Spreadsheet.BuiltInFuncException(string.Format(ResourceStrings.WrongArgumentCount, 3));
        object[] values = new object[3];
        for (int i = 0; i < values.Length; i++)
        {
            values[i] = CoerceToNumber(args[i], cell);
            if (values[i] is Bytescout.Spreadsheet.Constants.FORMULAERROR) return (Bytescout.Spreadsheet.Constants.FORMULAERROR)values[i];
        }
        // Reversed order: values[0] is the day, values[1] the month, and values[2] the year.
        // Out-of-range month and day parts roll over into the neighbouring month or year.
        int day = System.Convert.ToInt32(values[0]);
        int month = System.Convert.ToInt32(values[1]);
        int year = System.Convert.ToInt32(values[2]);

        // The year has to lie between 1 and 9999 or the DateTime constructor throws; months and
        // days are then added as offsets from January 1.
        double serial = new System.DateTime(year, 1, 1).AddMonths(month - 1).AddDays(day - 1).ToOADate();

        // Converts the OLE Automation date to the sheet's serial: 1904 documents subtract 1462,
        // and in the 1900 system dates before serial 61 lose a day, so January 1, 1900 (OA date 2)
        // becomes 1.
        if (cell.OwnerSheet.OwnerDocument.Use1904DateSystem) serial -= 1462;        
        else if (serial < 61) serial--;

        return serial;
    }

    // TIME
    public static object Time(object[] args, Bytescout.Spreadsheet.Cell cell)
    {
        if (args.Length != 3) throw new Bytescout.Spreadsheet.BuiltInFuncException(string.Format(ResourceStrings.WrongArgumentCount, 3));
        object[] values = new object[3];
        for (int i = 0; i < values.Length; i++)
        {
            values[i] = CoerceToNumber(args[i], cell);
            if (values[i] is Bytescout.Spreadsheet.Constants.FORMULAERROR) return (Bytescout.Spreadsheet.Constants.FORMULAERROR)values[i];                
        }
        int second = System.Convert.ToInt32(values[0]);
        int minute = System.Convert.ToInt32(values[1]);
        int hour = System.Convert.ToInt32(values[2]);

        // Unlike DATE, there is no rollover here; an hour above 23 or a minute or second above 59
        // makes the DateTime constructor throw. A date on day one converts to just the day
        // fraction, so 6:00:00 gives 0.25.
        double serial = new System.DateTime(1, 1, 1, hour, minute, second).ToOADate();        
        
        return serial;
    }

    // DAY
    public static object Day(object[] args, Bytescout.Spreadsheet.Cell cell)
    {
        if (args.Length != 1) throw new Bytescout.Spreadsheet.BuiltInFuncException(string.Format(ResourceStrings.WrongArgumentCount, 1));
        object value = CoerceToOADate(args[0], cell);
        if (value is Bytescout.Spreadsheet.Constants.FORMULAERROR) return (Bytescout.Spreadsheet.Constants.FORMULAERROR)value;   
        // The time part is dropped, so only the whole-day serial is converted.
        double serial = System.Math.Floor(System.Convert.ToDouble(value));

        System.DateTime date;

        // Reverses DATE's shift: 1904 serials gain 1462, and 1900 serials below 60 gain a day, so
        // serial 1 becomes OA date 2, January 1, 1900, and the result is 1.
        if (cell.OwnerSheet.OwnerDocument.Use1904DateSystem) date = System.DateTime.FromOADate(serial + 1462);
        else
        {
            if (serial < 60) date = System.DateTime.FromOADate(serial + 1);
            else date = System.DateTime.FromOADate(serial);
        }

        return date.Day;
    }

    // MONTH
    public static object Month(object[] args, Bytescout.Spreadsheet.Cell cell)
    {
        if (args.Length != 1) throw new Bytescout.Spreadsheet.BuiltInFuncException(string.Format(ResourceStrings.WrongArgumentCount, 1));
        object value = CoerceToOADate(args[0], cell);
        if (value is Bytescout.Spreadsheet.Constants.FORMULAERROR) return (Bytescout.Spreadsheet.Constants.FORMULAERROR)value;
        double serial = System.Math.Floor(System.Convert.ToDouble(value));

        System.DateTime date;

        // The same 1904 and below-60 adjustments as Day keep the month consistent with serials
        // made by Date.
        if (cell.OwnerSheet.OwnerDocument.Use1904DateSystem) date = System.DateTime.FromOADate(serial + 1462);
        else
        {
            if (serial < 60) date = System.DateTime.FromOADate(serial + 1);
            else date = System.DateTime.FromOADate(serial);
        }

        return date.Month;
    }

    // YEAR
    public static object Year(object[] args, Bytescout.Spreadsheet.Cell cell)
    {
        if (args.Length != 1) throw new Bytescout.Spreadsheet.BuiltInFuncException(string.Format(ResourceStrings.WrongArgumentCount, 1));
        object value = CoerceToOADate(args[0], cell);
        if (value is Bytescout.Spreadsheet.Constants.FORMULAERROR) return (Bytescout.Spreadsheet.Constants.FORMULAERROR)value;
        double serial = System.Math.Floor(System.Convert.ToDouble(value));

        System.DateTime date;

        // The same 1904 and below-60 adjustments as Day keep the year consistent with serials made
        // by Date.
        if (cell.OwnerSheet.OwnerDocument.Use1904DateSystem) date = System.DateTime.FromOADate(serial + 1462);
        else
        {
            if (serial < 60) date = System.DateTime.FromOADate(serial + 1);
            else date = System.DateTime.FromOADate(serial);
        }        

        return date.Year;
    }    
}
