/*
 * Implements spreadsheet worksheet functions as static handlers that take the evaluated argument
 * array and the calling Cell, and return either a result or a FORMULAERROR value. Each public
 * handler checks its argument count first and throws BuiltInFuncException on a bad count, while
 * bad data is returned as an error value rather than thrown. Numeric arguments go through
 * CoerceToNumber, CollectNumericValues or CollectNumericStrict, and text arguments through
 * ToTextValue and ResolveNumber, so error values from those helpers pass straight back to the
 * caller. SearchText validates its inputs and hands the actual matching to MatchSearchPosition.
 */
using System;
using System.Text.RegularExpressions;
using Bytescout.Spreadsheet.Constants;
using Bytescout.Spreadsheet;

internal partial class FormulaFunctions
{
    /// <summary>
    /// Returns true only when the argument, after unwrapping a ValueRecord, is FORMULAERROR.NA; any
    /// other error, and any non-error, gives false.
    /// </summary>
    public static object IsNA(object[] args, Cell cell)
    {
        if (args.Length != 1)
        {
            throw new BuiltInFuncException(string.Format(ErrorMessages.WrongArgumentCount, 1));
        }
        object value = args[0];
        // A ValueRecord is replaced by its stored value so that a cell holding #N/A is tested by
        // its content and not as a record object.
        if (args[0] is ValueRecord)
        {
            value = ((ValueRecord)args[0]).GetValue();
        }
        if (value is FORMULAERROR && (FORMULAERROR)value == FORMULAERROR.NA)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Same unwrapping as IsNA, but any FORMULAERROR value counts, so #VALUE! and #N/A both give
    /// true.
    /// </summary>
    public static object IsError(object[] args, Cell cell)
    {
        if (args.Length != 1)
        {
            throw new BuiltInFuncException(string.Format(ErrorMessages.WrongArgumentCount, 1));
        }
        object value = args[0];
        if (args[0] is ValueRecord)
        {
            value = ((ValueRecord)args[0]).GetValue();
        }
        if (value is FORMULAERROR)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Sums every value collected from the arguments and divides by their count; values 2, 4 and 9
    /// give 15 / 3 = 5.
    /// </summary>
    public static object Average(object[] args, Cell cell)
    {
        if (args.Length < 1)
        {
            throw new BuiltInFuncException(ErrorMessages.TooFewArguments);
        }
        double sum = 0;
        double[] values = CollectNumericValues(args, 0);
        for (int i = 0; i < values.Length; i++)
        {
            sum += values[i];
        }
        return sum / values.Length;
    }

    public static object Minimum(object[] args, Cell cell)
    {
        if (args.Length < 1)
        {
            throw new BuiltInFuncException(ErrorMessages.TooFewArguments);
        }
        // CollectNumericStrict returns either a double[] or an error value. The as-cast
        // below tells the two apart, and the error is passed back unchanged.
        object collected = CollectNumericStrict(args, 0);
        double[] values = collected as double[];
        if (values == null)
        {
            return collected;
        }
        // A successful collection with no numbers yields 0 rather than an error.
        if (values.Length < 1)
        {
            return 0;
        }
        double result = values[0];
        for (int i = 1; i < values.Length; i++)
        {
            // Keeps the smaller of the running result and the next value; 5, 2, 8 gives running
            // results 5, 2, 2.
            result = result > values[i] ? values[i] : result;
        }
        return result;
    }

    public static object Maximum(object[] args, Cell cell)
    {
        if (args.Length < 1)
        {
            throw new BuiltInFuncException(ErrorMessages.TooFewArguments);
        }
        // The result of CollectNumericStrict is handled as in Minimum: anything that is not a
        // double[] is an error and is returned unchanged.
        object collected = CollectNumericStrict(args, 0);
        double[] values = collected as double[];
        if (values == null)
        {
            return collected;
        }
        if (values.Length < 1)
        {
            return 0;
        }
        double result = values[0];
        for (int i = 1; i < values.Length; i++)
        {
            // Keeps the larger value; 5, 2, 8 gives running results 5, 5, 8.
            result = result < values[i] ? values[i] : result;
        }
        return result;
    }

    /// <summary>
    /// Gives a row number one above the stored row index: the calling cell's row with no argument,
    /// the referenced row for a single cell, or a row inside an area chosen by the caller's
    /// position.
    /// </summary>
    public static object RowOf(object[] args, Cell cell)
    {
        if (args.Length > 1)
        {
            throw new BuiltInFuncException(ErrorMessages.TooManyArguments);
        }
        if (args.Length == 0)
        {
            // The address row plus 1 is returned, so a stored row 0 reports 1.
            return cell.GetAddress().Row + 1;
        }
        CellReference reference = args[0] as CellReference;
        if (reference != null)
        {
            return reference.Row + 1u;
        }
        Area3DPtg area = args[0] as Area3DPtg;
        if (area == null)
        {
            return FORMULAERROR.NA;
        }
        int offset = 0;
        ushort position = 2;
        // When the byte at index 2 of the calling cell's formula is 1, a ReferenceIndexPtg is read
        // from that position and the offset is the calling cell's row minus its FirstValue.
        if (cell.formulaBytes[position] == 1 && (cell.reservedFlags & 8u) != 1u)
        {
            ReferenceIndexPtg referencePtg = (ReferenceIndexPtg)(object)BiffRecord.Create(cell.formulaBytes, position);
            offset = (int)(cell.GetAddress().Row - referencePtg.FirstValue);
        }
        // The offset row must still lie inside the area; for an area over rows 4 to 9 with offset
        // 2, row 6 passes and 7 is returned, while offset 6 gives #N/A.
        if (area.FirstRow + offset <= area.LastRow)
        {
            return area.FirstRow + offset + 1L;
        }
        return FORMULAERROR.NA;
    }

    /// <summary>
    /// Mirrors RowOf for columns: no argument gives the calling cell's column, a single reference
    /// gives its column, and an area is indexed by the caller's column offset.
    /// </summary>
    public static object ColumnOf(object[] args, Cell cell)
    {
        if (args.Length > 1)
        {
            throw new BuiltInFuncException(ErrorMessages.TooManyArguments);
        }
        if (args.Length == 0)
        {
            return cell.GetAddress().Column + 1;
        }
        CellReference reference = args[0] as CellReference;
        if (reference != null)
        {
            return reference.Column + 1u;
        }
        Area3DPtg area = args[0] as Area3DPtg;
        if (area == null)
        {
            return FORMULAERROR.NA;
        }
        int offset = 0;
        ushort position = 2;
        if (cell.formulaBytes[position] == 1 && (cell.reservedFlags & 8u) != 1u)
        {
            ReferenceIndexPtg referencePtg = (ReferenceIndexPtg)(object)BiffRecord.Create(cell.formulaBytes, position);
            // Unlike RowOf, the column offset is taken relative to the SecondValue of the
            // ReferenceIndexPtg.
            offset = (int)(cell.GetAddress().Column - referencePtg.SecondValue);
        }
        // A first column of 2 with offset 1 gives column 3, returned as 4, provided 3 does not
        // pass LastColumn.
        if (area.FirstColumn + offset <= area.LastColumn)
        {
            return area.FirstColumn + offset + 1L;
        }
        return FORMULAERROR.NA;
    }

    /// <summary>
    /// Accepts no arguments and always yields #N/A.
    /// </summary>
    public static object ReturnNA(object[] args, Cell cell)
    {
        if (args.Length > 0)
        {
            throw new BuiltInFuncException(ErrorMessages.TooManyArguments);
        }
        return FORMULAERROR.NA;
    }

    /// <summary>
    /// The first argument is the rate and the rest are cash flows, each value i discounted by (1 +
    /// rate) raised to i + 1.
    /// </summary>
    public static object NetPresentValue(object[] args, Cell cell)
    {
        if (args.Length < 2)
        {
            throw new BuiltInFuncException(ErrorMessages.TooFewArguments);
        }
        double sum = 0;
        // Cash flows are collected from index 1 on, before the rate is checked; a rate that does
        // not coerce to a double is returned as it is.
        double[] values = CollectNumericValues(args, 1);
        object rate = CoerceToNumber(args[0], cell);
        if (!(rate is double))
        {
            return rate;
        }
        double rateValue = Convert.ToDouble(rate);
        for (int i = 0; i < values.Length; i++)
        {
            // With rate 0.1 and flows 110 and 121, the terms are 110 / 1.1 = 100 and 121 / 1.21 =
            // 100, summing to 200.
            sum += values[i] / Math.Pow(1.0 + rateValue, i + 1);
        }
        return sum;
    }

    /// <summary>
    /// Computes the mean, then the squared deviations, and divides by count minus one; for 2, 4, 6
    /// the mean is 4, the squares sum to 8, and sqrt(8 / 2) = 2.
    /// </summary>
    public static object SampleStdDev(object[] args, Cell cell)
    {
        if (args.Length < 1)
        {
            throw new BuiltInFuncException(ErrorMessages.TooFewArguments);
        }
        double[] values = CollectNumericValues(args, 0);
        double mean = 0;
        for (int i = 0; i < values.Length; i++)
        {
            mean += values[i];
        }
        mean /= values.Length;
        double squares = 0;
        for (int i = 0; i < values.Length; i++)
        {
            squares += Math.Pow(values[i] - mean, 2);
        }
        // Dividing by values.Length - 1 gives the sample form; PopulationStdDev below differs only
        // in this divisor.
        return Math.Sqrt(squares / (values.Length - 1));
    }

    /// <summary>
    /// Same two passes as SampleStdDev but divides by the full count; for 2, 4, 6 this is sqrt(8 /
    /// 3), about 1.633.
    /// </summary>
    public static object PopulationStdDev(object[] args, Cell cell)
    {
        if (args.Length < 1)
        {
            throw new BuiltInFuncException(ErrorMessages.TooFewArguments);
        }
        double[] values = CollectNumericValues(args, 0);
        double mean = 0;
        for (int i = 0; i < values.Length; i++)
        {
            mean += values[i];
        }
        mean /= values.Length;
        double squares = 0;
        for (int i = 0; i < values.Length; i++)
        {
            squares += Math.Pow(values[i] - mean, 2);
        }
        return Math.Sqrt(squares / values.Length);
    }

    /// <summary>
    /// Coerces the single argument to a number and applies Math.Sin, which takes radians; a
    /// non-double result of coercion, such as an error, is returned unchanged, as in the other
    /// one-argument math handlers below.
    /// </summary>
    public static object Sine(object[] args, Cell cell)
    {
        if (args.Length != 1)
        {
            throw new BuiltInFuncException(string.Format(ErrorMessages.WrongArgumentCount, 1));
        }
        object value = CoerceToNumber(args[0], cell);
        if (value is double)
        {
            return Math.Sin(Convert.ToDouble(value));
        }
        return value;
    }

    /// <summary>
    /// Cosine in radians, with the same error pass-through as Sine.
    /// </summary>
    public static object Cosine(object[] args, Cell cell)
    {
        if (args.Length != 1)
        {
            throw new BuiltInFuncException(string.Format(ErrorMessages.WrongArgumentCount, 1));
        }
        object value = CoerceToNumber(args[0], cell);
        if (value is double)
        {
            return Math.Cos(Convert.ToDouble(value));
        }
        return value;
    }

    /// <summary>
    /// Tangent in radians; errors from coercion pass through unchanged.
    /// </summary>
    public static object Tangent(object[] args, Cell cell)
    {
        if (args.Length != 1)
        {
            throw new BuiltInFuncException(string.Format(ErrorMessages.WrongArgumentCount, 1));
        }
        object value = CoerceToNumber(args[0], cell);
        if (value is double)
        {
            return Math.Tan(Convert.ToDouble(value));
        }
        return value;
    }

    /// <summary>
    /// Returns the arctangent in radians, from Math.Atan, in the range minus pi/2 to pi/2.
    /// </summary>
    public static object ArcTangent(object[] args, Cell cell)
    {
        if (args.Length != 1)
        {
            throw new BuiltInFuncException(string.Format(ErrorMessages.WrongArgumentCount, 1));
        }
        object value = CoerceToNumber(args[0], cell);
        if (value is double)
        {
            return Math.Atan(Convert.ToDouble(value));
        }
        return value;
    }

    /// <summary>
    /// Takes no arguments and returns Math.PI.
    /// </summary>
    public static object Pi(object[] args, Cell cell)
    {
        if (args.Length > 0)
        {
            throw new BuiltInFuncException(ErrorMessages.TooManyArguments);
        }
        return Math.PI;
    }

    /// <summary>
    /// Negative input is passed to Math.Sqrt, which returns NaN for it rather than a FORMULAERROR.
    /// </summary>
    public static object SquareRoot(object[] args, Cell cell)
    {
        if (args.Length != 1)
        {
            throw new BuiltInFuncException(string.Format(ErrorMessages.WrongArgumentCount, 1));
        }
        object value = CoerceToNumber(args[0], cell);
        if (value is double)
        {
            return Math.Sqrt(Convert.ToDouble(value));
        }
        return value;
    }

    public static object Exponential(object[] args, Cell cell)
    {
        if (args.Length != 1)
        {
            throw new BuiltInFuncException(string.Format(ErrorMessages.WrongArgumentCount, 1));
        }
        object value = CoerceToNumber(args[0], cell);
        if (value is double)
        {
            return Math.Exp(Convert.ToDouble(value));
        }
        return value;
    }

    /// <summary>
    /// Natural logarithm through Math.Log; zero gives negative infinity and a negative number gives
    /// NaN, not an error value.
    /// </summary>
    public static object NaturalLog(object[] args, Cell cell)
    {
        if (args.Length != 1)
        {
            throw new BuiltInFuncException(string.Format(ErrorMessages.WrongArgumentCount, 1));
        }
        object value = CoerceToNumber(args[0], cell);
        if (value is double)
        {
            return Math.Log(Convert.ToDouble(value));
        }
        return value;
    }

    /// <summary>
    /// Base-10 logarithm through Math.Log10, with the same handling of zero and negative input as
    /// NaturalLog.
    /// </summary>
    public static object Log10(object[] args, Cell cell)
    {
        if (args.Length != 1)
        {
            throw new BuiltInFuncException(string.Format(ErrorMessages.WrongArgumentCount, 1));
        }
        object value = CoerceToNumber(args[0], cell);
        if (value is double)
        {
            return Math.Log10(Convert.ToDouble(value));
        }
        return value;
    }

    public static object Power(object[] args, Cell cell)
    {
        if (args.Length != 2)
        {
            throw new BuiltInFuncException(string.Format(ErrorMessages.WrongArgumentCount, 2));
        }
        object first = CoerceToNumber(args[0], cell);
        object second = CoerceToNumber(args[1], cell);
        // The second argument is checked before the first, so when both fail to coerce the second
        // one's value is returned.
        if (!(second is double))
        {
            return second;
        }
        if (!(first is double))
        {
            return first;
        }
        // Raises the second argument to the power of the first: arguments 2 and 3 give 3^2 = 9.
        return Math.Pow(Convert.ToDouble(second), Convert.ToDouble(first));
    }

    public static object Absolute(object[] args, Cell cell)
    {
        if (args.Length != 1)
        {
            throw new BuiltInFuncException(string.Format(ErrorMessages.WrongArgumentCount, 1));
        }
        object value = CoerceToNumber(args[0], cell);
        if (value is double)
        {
            return Math.Abs(Convert.ToDouble(value));
        }
        return value;
    }

    /// <summary>
    /// Math.Floor rounds toward negative infinity, so -2.5 gives -3 and 2.5 gives 2.
    /// </summary>
    public static object Floor(object[] args, Cell cell)
    {
        if (args.Length != 1)
        {
            throw new BuiltInFuncException(string.Format(ErrorMessages.WrongArgumentCount, 1));
        }
        object value = CoerceToNumber(args[0], cell);
        if (value is double)
        {
            return Math.Floor(Convert.ToDouble(value));
        }
        return value;
    }

    public static object Sign(object[] args, Cell cell)
    {
        if (args.Length != 1)
        {
            throw new BuiltInFuncException(string.Format(ErrorMessages.WrongArgumentCount, 1));
        }
        object value = CoerceToNumber(args[0], cell);
        if (value is double)
        {
            // Math.Sign returns an int of -1, 0 or 1, so this handler yields an integer rather
            // than a double.
            return Math.Sign(Convert.ToDouble(value));
        }
        return value;
    }

    /// <summary>
    /// Counts characters of the argument as text, or, when it has no text form, of its numeric
    /// value converted with Convert.ToString under the current culture.
    /// </summary>
    public static object TextLength(object[] args, Cell cell)
    {
        if (args.Length != 1)
        {
            throw new BuiltInFuncException(string.Format(ErrorMessages.WrongArgumentCount, 1));
        }
        object text = ToTextValue(args[0]);
        object number = ResolveNumber(args[0]);
        // Only when neither a text nor a number can be had is an error returned, and it is the one
        // from ToTextValue.
        if (text is FORMULAERROR && number is FORMULAERROR)
        {
            return text;
        }
        if (text is FORMULAERROR)
        {
            return Convert.ToString(number).Length;
        }
        return Convert.ToString(text).Length;
    }

    /// <summary>
    /// Returns the argument's value directly when it resolves to a number; otherwise the text is
    /// tested as a plain number and, failing that, read as a date serial that is then adjusted.
    /// </summary>
    public static object DateValue(object[] args, Cell cell)
    {
        if (args.Length != 1)
        {
            throw new BuiltInFuncException(string.Format(ErrorMessages.WrongArgumentCount, 1));
        }
        object text = ToTextValue(args[0]);
        object number = ResolveNumber(args[0]);
        if (number is double)
        {
            return Convert.ToDouble(number);
        }
        if (!(text is string))
        {
            return FORMULAERROR.VALUE;
        }
        try
        {
            // The parse result is discarded here; the call only tests whether the text is numeric
            // under the workbook locale, and the parse is repeated at the end when it succeeds.
            Convert.ToDouble(text, cell.worksheet.parentWorkbook.Locale);
        }
        catch
        {
            object serial = CoerceToNumberOrDate(args[0], cell);
            if (serial is FORMULAERROR)
            {
                return serial;
            }
            double days = Convert.ToDouble(serial);
            // Serials below 1 are returned as they are; otherwise the protected-from-edit flag
            // adds 1462, or serials below 60 gain 1, so 30 becomes 31, or 1492 with the flag set.
            if (days < 1.0)
            {
                return days;
            }
            if (cell.worksheet.parentWorkbook.isProtectedFromEdit)
            {
                return days + 1462;
            }
            if (days < 60)
            {
                return days + 1;
            }
            return days;
        }
        return Convert.ToDouble(text, cell.worksheet.parentWorkbook.Locale);
    }

    /// <summary>
    /// Takes exactly two arguments: the first is read as text and later used as the format pattern,
    /// and the second supplies the number to format.
    /// </summary>
    public static object TimeValue(object[] args, Cell cell)
    {
        if (args.Length != 2)
        {
            throw new BuiltInFuncException(string.Format(ErrorMessages.WrongArgumentCount, 2));
        }
        object text = ToTextValue(args[0]);
        // The number comes from the second argument; only when it is not a double is a value
        // derived from the first argument's text instead.
        object number = ResolveNumber(args[1]);
        double value;
        if (number is double)
        {
            value = Convert.ToDouble(number);
        }
        else if (text is string)
        {
            try
            {
                value = Convert.ToDouble(text);
            }
            catch
            {
                object serial = CoerceToNumberOrDate(args[0], cell);
                if (serial is FORMULAERROR)
                {
                    return serial;
                }
                double days = Convert.ToDouble(serial);
                // The date-serial adjustment is the same as in DateValue: below 1 unchanged, the
                // protected flag adds 1462, and below 60 adds 1.
                if (days < 1.0)
                {
                    value = days;
                }
                else if (cell.worksheet.parentWorkbook.isProtectedFromEdit)
                {
                    value = days + 1462;
                }
                else if (days < 60)
                {
                    value = days + 1;
                }
                else
                {
                    value = days;
                }
            }
        }
        else
        {
            return FORMULAERROR.VALUE;
        }
        // Text can only be a non-string here when the second argument already gave a number, so
        // the text's own value, such as an error, is returned.
        if (!(text is string))
        {
            return text;
        }
        // Arguments "0.00" and 3 format the value 3 with the pattern "0.00", passing the
        // workbook's protected-from-edit flag along.
        return NumberFormatter.FormatValueWithFlag(value, (string)text, cell.worksheet.parentWorkbook.isProtectedFromEdit);
    }

    /// <summary>
    /// Takes find text, search text and an optional 1-based start position, and returns a 1-based
    /// match position or #VALUE!.
    /// </summary>
    public static object SearchText(object[] args, Cell cell)
    {
        if (args.Length < 2)
        {
            throw new BuiltInFuncException(ErrorMessages.TooFewArguments);
        }
        if (args.Length > 3)
        {
            throw new BuiltInFuncException(ErrorMessages.TooManyArguments);
        }
        object start = null;
        object findText = ToTextValue(args[0]);
        object withinText = ToTextValue(args[1]);
        if (args.Length != 2)
        {
            // The start is coerced early but only checked after both texts, so an error in the
            // search text takes priority, then one in the find text, then one in the start.
            start = CoerceToNumber(args[2], cell);
        }
        int startIndex = 0;
        if (!(withinText is string))
        {
            return withinText;
        }
        string within = withinText as string;
        if (!(findText is string))
        {
            return findText;
        }
        string find = findText as string;
        if (args.Length == 3)
        {
            if (!(start is double))
            {
                return start;
            }
            // The cast truncates toward zero, so a start of 2.9 becomes 2, which is 1 once
            // converted to a 0-based index.
            startIndex = (int)Convert.ToDouble(start);
            if (startIndex < 1)
            {
                return FORMULAERROR.VALUE;
            }
            startIndex--;
        }
        return MatchSearchPosition(within, find, startIndex);
    }

    /// <summary>
    /// Looks for find inside within from the 0-based start, case-insensitively, with wildcard
    /// support, and turns the 0-based hit into a 1-based position.
    /// </summary>
    private static object MatchSearchPosition(string within, string find, int start)
    {
        // An empty find text yields 1 when within is also empty and 0 otherwise, whatever the
        // start.
        if (find == "")
        {
            if (within == "")
            {
                return 1;
            }
            return 0;
        }
        // A start equal to within.Length is still allowed through; only one past it gives #VALUE!.
        if (start > within.Length)
        {
            return FORMULAERROR.VALUE;
        }
        bool useRegex = false;
        // A leading ? or * always turns wildcard mode on; a later one does so only if the
        // character before it is not ~.
        if (find[0] == '?' || find[0] == '*')
        {
            useRegex = true;
        }
        else
        {
            for (int i = 1; i < find.Length; i++)
            {
                if ((find[i] == '?' || find[i] == '*') && find[i - 1] != '~')
                {
                    useRegex = true;
                    break;
                }
            }
        }
        // The find text passes through WildcardToRegex in both modes, so even the plain IndexOf
        // path searches for its converted form.
        find = WildcardToRegex(find, useRegex);
        int position;
        if (useRegex)
        {
            Regex regex = new Regex(find, RegexOptions.IgnoreCase);
            // Match begins scanning at start, so earlier characters cannot match, and the reported
            // Index is still measured from the start of within.
            Match match = regex.Match(within, start);
            position = match.Success ? match.Index : -1;
        }
        else
        {
            position = within.IndexOf(find, start, StringComparison.OrdinalIgnoreCase);
        }
        if (position < 0)
        {
            return FORMULAERROR.VALUE;
        }
        // A hit at index 2, as for "l" in "Hello" from start 0, is returned as position 3.
        return position + 1;
    }
}
