using System;
using System.Collections;
using Bytescout.Spreadsheet;
using Bytescout.Spreadsheet.Constants;

/// <summary>
/// Worksheet functions that the function table names (SUM, ROUND, MID, MOD, MATCH, HLOOKUP,
/// DATE, TIME, DAY ... SECOND, WEEKDAY, ASIN, ACOS, RANK, SUMPRODUCT, FLOOR, CEILING) and the
/// range helpers they share. As elsewhere in this class, a function with a fixed argument count
/// gets its arguments last first (args[0] is the last argument); one with a variable count gets
/// them in written order.
/// </summary>
internal partial class FormulaFunctions
{
    /// <summary>SUM: numbers of all arguments; text and logical values in ranges are skipped.</summary>
    public static object Sum(object[] args, Cell cell)
    {
        if (args.Length < 1)
        {
            throw new BuiltInFuncException(ErrorMessages.TooFewArguments);
        }
        double sum = 0;
        for (int i = 0; i < args.Length; i++)
        {
            object value = args[i];
            if (value is CellReference || value is AreaReference || value is Area3DPtg || value is ExternArea3DPtg)
            {
                object numbers = FlattenToNumbers(value);
                if (numbers is FORMULAERROR)
                {
                    return numbers;
                }
                foreach (double number in (double[])numbers)
                {
                    sum += number;
                }
                continue;
            }
            if (value is ArrayPtg)
            {
                object[,] array = (object[,])((ArrayPtg)value).GetValue();
                foreach (object item in array)
                {
                    if (item is FORMULAERROR)
                    {
                        return item;
                    }
                    if (CellConversionHelper.IsNumeric(item))
                    {
                        sum += Convert.ToDouble(item);
                    }
                }
                continue;
            }
            object scalar = CoerceToNumber(value, cell);
            if (!(scalar is double))
            {
                return scalar;
            }
            sum += (double)scalar;
        }
        return sum;
    }

    /// <summary>ROUND(number, digits): halves go away from zero; negative digits round left of the point.</summary>
    public static object Round(object[] args, Cell cell)
    {
        return RoundBy(args, cell, 0);
    }

    /// <summary>ROUNDUP(number, digits): away from zero.</summary>
    public static object RoundUp(object[] args, Cell cell)
    {
        return RoundBy(args, cell, 1);
    }

    /// <summary>ROUNDDOWN(number, digits): toward zero.</summary>
    public static object RoundDown(object[] args, Cell cell)
    {
        return RoundBy(args, cell, -1);
    }

    private static object RoundBy(object[] args, Cell cell, int direction)
    {
        if (args.Length != 2)
        {
            throw new BuiltInFuncException(string.Format(ErrorMessages.WrongArgumentCount, 2));
        }
        object number = CoerceToNumber(args[1], cell);
        if (!(number is double))
        {
            return number;
        }
        object digitsValue = CoerceToNumber(args[0], cell);
        if (!(digitsValue is double))
        {
            return digitsValue;
        }
        int digits = (int)Math.Truncate((double)digitsValue);
        double scale = Math.Pow(10, digits);
        double scaled = (double)number * scale;
        double sign = Math.Sign(scaled);
        double magnitude = Math.Abs(scaled);
        // The scaled value is rounded to 12 significant places first, so 2.675 * 100 = 267.49999...
        // still rounds to 268.
        magnitude = Math.Round(magnitude, Math.Max(0, 12 - (int)Math.Floor(Math.Log10(Math.Max(magnitude, 1)))));
        if (direction > 0)
        {
            magnitude = Math.Ceiling(magnitude);
        }
        else if (direction < 0)
        {
            magnitude = Math.Floor(magnitude);
        }
        else
        {
            magnitude = Math.Floor(magnitude + 0.5);
        }
        return sign * magnitude / scale;
    }

    /// <summary>MID(text, start, count) with a 1-based start.</summary>
    public static object Mid(object[] args, Cell cell)
    {
        if (args.Length != 3)
        {
            throw new BuiltInFuncException(string.Format(ErrorMessages.WrongArgumentCount, 3));
        }
        object text = ToTextValue(args[2]);
        if (!(text is string))
        {
            return text;
        }
        object startValue = CoerceToNumber(args[1], cell);
        if (!(startValue is double))
        {
            return startValue;
        }
        object countValue = CoerceToNumber(args[0], cell);
        if (!(countValue is double))
        {
            return countValue;
        }
        int start = (int)Math.Truncate((double)startValue);
        int count = (int)Math.Truncate((double)countValue);
        if (start < 1 || count < 0)
        {
            return FORMULAERROR.VALUE;
        }
        string value = (string)text;
        if (start > value.Length)
        {
            return string.Empty;
        }
        return value.Substring(start - 1, Math.Min(count, value.Length - start + 1));
    }

    /// <summary>MOD(number, divisor): the result takes the sign of the divisor.</summary>
    public static object Modulo(object[] args, Cell cell)
    {
        if (args.Length != 2)
        {
            throw new BuiltInFuncException(string.Format(ErrorMessages.WrongArgumentCount, 2));
        }
        object dividend = CoerceToNumber(args[1], cell);
        if (!(dividend is double))
        {
            return dividend;
        }
        object divisor = CoerceToNumber(args[0], cell);
        if (!(divisor is double))
        {
            return divisor;
        }
        if ((double)divisor == 0)
        {
            return FORMULAERROR.DIV0;
        }
        return (double)dividend - (double)divisor * Math.Floor((double)dividend / (double)divisor);
    }

    /// <summary>
    /// MATCH(value, vector, type): 1 (default) finds the largest item not above the value in an
    /// ascending vector, 0 the first equal item, -1 the smallest item not below the value in a
    /// descending vector. The result is 1-based.
    /// </summary>
    public static object Match(object[] args, Cell cell)
    {
        if (args.Length < 2)
        {
            throw new BuiltInFuncException(ErrorMessages.TooFewArguments);
        }
        if (args.Length > 3)
        {
            throw new BuiltInFuncException(ErrorMessages.TooManyArguments);
        }
        object value = UnwrapNumber(args[0]);
        if (value is FORMULAERROR)
        {
            return value;
        }
        object collected = CollectLookupValues(args[1]);
        if (collected is FORMULAERROR)
        {
            return collected;
        }
        object[] items = (object[])collected;
        int type = 1;
        if (args.Length == 3)
        {
            object typeValue = CoerceToNumber(args[2], cell);
            if (!(typeValue is double))
            {
                return typeValue;
            }
            type = Math.Sign((double)typeValue);
        }
        if (type == 0)
        {
            for (int i = 0; i < items.Length; i++)
            {
                if (LookupCompare(items[i], value) == 0)
                {
                    return (double)(i + 1);
                }
            }
            return FORMULAERROR.NA;
        }
        int found = -1;
        for (int i = 0; i < items.Length; i++)
        {
            if (items[i] == null || !SameKind(items[i], value))
            {
                continue;
            }
            int comparison = LookupCompare(items[i], value);
            if (type > 0 ? comparison <= 0 : comparison >= 0)
            {
                found = i;
            }
            else
            {
                break;
            }
        }
        return found < 0 ? FORMULAERROR.NA : (double)(found + 1);
    }

    private static bool SameKind(object left, object right)
    {
        return (CellConversionHelper.IsNumeric(left) && CellConversionHelper.IsNumeric(right))
            || (left is string && right is string) || (left is bool && right is bool);
    }

    private static int LookupCompare(object left, object right)
    {
        if (CellConversionHelper.IsNumeric(left) && CellConversionHelper.IsNumeric(right))
        {
            return Convert.ToDouble(left).CompareTo(Convert.ToDouble(right));
        }
        if (left is string && right is string)
        {
            return string.Compare((string)left, (string)right, StringComparison.CurrentCultureIgnoreCase);
        }
        if (left is bool && right is bool)
        {
            return ((bool)left).CompareTo((bool)right);
        }
        return left == null && right == null ? 0 : 1;
    }

    /// <summary>HLOOKUP(value, table, row, approximate): searches the first row of the table.</summary>
    public static object HorizontalLookup(object[] args, Cell cell)
    {
        if (args.Length < 3)
        {
            throw new BuiltInFuncException(ErrorMessages.TooFewArguments);
        }
        if (args.Length > 4)
        {
            throw new BuiltInFuncException(ErrorMessages.TooManyArguments);
        }
        object value = UnwrapNumber(args[0]);
        if (value == null)
        {
            return FORMULAERROR.NA;
        }
        object[,] table = ToValueArray(args[1]);
        object rowValue = CoerceToNumber(args[2], cell);
        if (!(rowValue is double))
        {
            return FORMULAERROR.NAME;
        }
        int row = Convert.ToInt32(rowValue);
        if (row < 1)
        {
            return FORMULAERROR.VALUE;
        }
        if (row > table.GetLength(0))
        {
            return FORMULAERROR.REF;
        }
        bool approximate = true;
        if (args.Length == 4)
        {
            approximate = CollectBooleans(args, 3)[0];
        }
        object[] firstRow = new object[table.GetLength(1)];
        for (int i = 0; i < firstRow.Length; i++)
        {
            firstRow[i] = table[0, i];
        }
        int column = FindMatchIndex(firstRow, value, approximate);
        if (column < 0)
        {
            return FORMULAERROR.NA;
        }
        return table[row - 1, column];
    }

    /// <summary>DATE(year, month, day): months and days out of range roll over; years below 1900 are counted from 1900.</summary>
    public static object MakeDate(object[] args, Cell cell)
    {
        if (args.Length != 3)
        {
            throw new BuiltInFuncException(string.Format(ErrorMessages.WrongArgumentCount, 3));
        }
        object[] values = new object[3];
        for (int i = 0; i < 3; i++)
        {
            values[i] = CoerceToNumber(args[i], cell);
            if (!(values[i] is double))
            {
                return values[i];
            }
        }
        int day = (int)Math.Truncate((double)values[0]);
        int month = (int)Math.Truncate((double)values[1]);
        int year = (int)Math.Truncate((double)values[2]);
        if (year < 1900)
        {
            year += 1900;
        }
        if (year < 1900 || year > 9999)
        {
            return FORMULAERROR.NUM;
        }
        DateTime date = new DateTime(year, 1, 1).AddMonths(month - 1).AddDays(day - 1);
        return ToSerial(date.ToOADate(), cell);
    }

    /// <summary>TIME(hour, minute, second) as a fraction of a day.</summary>
    public static object MakeTime(object[] args, Cell cell)
    {
        if (args.Length != 3)
        {
            throw new BuiltInFuncException(string.Format(ErrorMessages.WrongArgumentCount, 3));
        }
        object[] values = new object[3];
        for (int i = 0; i < 3; i++)
        {
            values[i] = CoerceToNumber(args[i], cell);
            if (!(values[i] is double))
            {
                return values[i];
            }
        }
        double seconds = Math.Truncate((double)values[2]) * 3600 + Math.Truncate((double)values[1]) * 60 + Math.Truncate((double)values[0]);
        if (seconds < 0)
        {
            return FORMULAERROR.NUM;
        }
        return (seconds % 86400) / 86400;
    }

    public static object Day(object[] args, Cell cell)
    {
        return DatePart(args, cell, 'd');
    }

    public static object Month(object[] args, Cell cell)
    {
        return DatePart(args, cell, 'm');
    }

    public static object Year(object[] args, Cell cell)
    {
        return DatePart(args, cell, 'y');
    }

    public static object Hour(object[] args, Cell cell)
    {
        return DatePart(args, cell, 'h');
    }

    public static object Minute(object[] args, Cell cell)
    {
        return DatePart(args, cell, 'n');
    }

    public static object Second(object[] args, Cell cell)
    {
        return DatePart(args, cell, 's');
    }

    /// <summary>WEEKDAY(serial, type): type 1 counts Sunday = 1, type 2 Monday = 1, type 3 Monday = 0.</summary>
    public static object Weekday(object[] args, Cell cell)
    {
        if (args.Length < 1)
        {
            throw new BuiltInFuncException(ErrorMessages.TooFewArguments);
        }
        if (args.Length > 2)
        {
            throw new BuiltInFuncException(ErrorMessages.TooManyArguments);
        }
        object serial = CoerceToNumberOrDate(args[0], cell);
        if (!(serial is double))
        {
            return serial;
        }
        int type = 1;
        if (args.Length == 2)
        {
            object typeValue = CoerceToNumber(args[1], cell);
            if (!(typeValue is double))
            {
                return typeValue;
            }
            type = (int)Math.Truncate((double)typeValue);
        }
        int dayOfWeek = (int)FromSerial((double)serial, cell).DayOfWeek;
        switch (type)
        {
            case 1:
                return (double)(dayOfWeek + 1);
            case 2:
                return (double)(dayOfWeek == 0 ? 7 : dayOfWeek);
            case 3:
                return (double)(dayOfWeek == 0 ? 6 : dayOfWeek - 1);
        }
        return FORMULAERROR.NUM;
    }

    private static object DatePart(object[] args, Cell cell, char part)
    {
        if (args.Length != 1)
        {
            throw new BuiltInFuncException(string.Format(ErrorMessages.WrongArgumentCount, 1));
        }
        object serial = CoerceToNumberOrDate(args[0], cell);
        if (!(serial is double))
        {
            return serial;
        }
        if ((double)serial < 0)
        {
            return FORMULAERROR.NUM;
        }
        if (part == 'h' || part == 'n' || part == 's')
        {
            double seconds = Math.Round(((double)serial - Math.Floor((double)serial)) * 86400);
            if (part == 'h')
            {
                return Math.Floor(seconds / 3600) % 24;
            }
            if (part == 'n')
            {
                return Math.Floor(seconds / 60) % 60;
            }
            return seconds % 60;
        }
        DateTime date = FromSerial(Math.Floor((double)serial), cell);
        if (part == 'd')
        {
            return (double)date.Day;
        }
        if (part == 'm')
        {
            return (double)date.Month;
        }
        return (double)date.Year;
    }

    /// <summary>OLE Automation date to worksheet serial (1900 system with its phantom 29 Feb 1900, or 1904 system).</summary>
    private static double ToSerial(double oaDate, Cell cell)
    {
        if (cell.worksheet.parentWorkbook.isProtectedFromEdit)
        {
            return oaDate - 1462;
        }
        return oaDate < 61 ? oaDate - 1 : oaDate;
    }

    private static DateTime FromSerial(double serial, Cell cell)
    {
        if (cell.worksheet.parentWorkbook.isProtectedFromEdit)
        {
            return DateTime.FromOADate(serial + 1462);
        }
        return DateTime.FromOADate(serial < 60 ? serial + 1 : serial);
    }

    public static object ArcSine(object[] args, Cell cell)
    {
        if (args.Length != 1)
        {
            throw new BuiltInFuncException(string.Format(ErrorMessages.WrongArgumentCount, 1));
        }
        object value = CoerceToNumber(args[0], cell);
        if (!(value is double))
        {
            return value;
        }
        if (Math.Abs((double)value) > 1)
        {
            return FORMULAERROR.NUM;
        }
        return Math.Asin((double)value);
    }

    public static object ArcCosine(object[] args, Cell cell)
    {
        if (args.Length != 1)
        {
            throw new BuiltInFuncException(string.Format(ErrorMessages.WrongArgumentCount, 1));
        }
        object value = CoerceToNumber(args[0], cell);
        if (!(value is double))
        {
            return value;
        }
        if (Math.Abs((double)value) > 1)
        {
            return FORMULAERROR.NUM;
        }
        return Math.Acos((double)value);
    }

    /// <summary>RANK(number, range, order): order 0 (default) ranks the largest as 1.</summary>
    public static object Rank(object[] args, Cell cell)
    {
        if (args.Length < 2)
        {
            throw new BuiltInFuncException(ErrorMessages.TooFewArguments);
        }
        if (args.Length > 3)
        {
            throw new BuiltInFuncException(ErrorMessages.TooManyArguments);
        }
        object number = CoerceToNumber(args[0], cell);
        if (!(number is double))
        {
            return number;
        }
        object collected = CollectLookupValues(args[1]);
        if (collected is FORMULAERROR)
        {
            return collected;
        }
        bool ascending = false;
        if (args.Length == 3)
        {
            object order = CoerceToNumber(args[2], cell);
            if (!(order is double))
            {
                return order;
            }
            ascending = (double)order != 0;
        }
        int rank = 1;
        bool found = false;
        foreach (object item in (object[])collected)
        {
            if (!CellConversionHelper.IsNumeric(item))
            {
                continue;
            }
            double value = Convert.ToDouble(item);
            if (value == (double)number)
            {
                found = true;
            }
            else if (ascending ? value < (double)number : value > (double)number)
            {
                rank++;
            }
        }
        return found ? (double)rank : FORMULAERROR.NA;
    }

    /// <summary>SUMPRODUCT(array1, ...): the arrays must have the same size.</summary>
    public static object SumProduct(object[] args, Cell cell)
    {
        if (args.Length < 1)
        {
            throw new BuiltInFuncException(ErrorMessages.NotEnoughArguments);
        }
        double[][,] matrices = new double[args.Length][,];
        for (int i = 0; i < args.Length; i++)
        {
            object matrix = ToNumberMatrix(args[i]);
            if (!(matrix is double[,]))
            {
                return matrix is FORMULAERROR ? matrix : FORMULAERROR.VALUE;
            }
            matrices[i] = (double[,])matrix;
            if (i > 0 && (matrices[i].GetLength(0) != matrices[0].GetLength(0) || matrices[i].GetLength(1) != matrices[0].GetLength(1)))
            {
                return FORMULAERROR.VALUE;
            }
        }
        double sum = 0;
        for (int row = 0; row < matrices[0].GetLength(0); row++)
        {
            for (int column = 0; column < matrices[0].GetLength(1); column++)
            {
                double product = 1;
                for (int i = 0; i < matrices.Length; i++)
                {
                    product *= matrices[i][row, column];
                }
                sum += product;
            }
        }
        return sum;
    }

    /// <summary>FLOOR(number, significance): rounds toward zero to a multiple of the significance.</summary>
    public static object FloorToMultiple(object[] args, Cell cell)
    {
        if (args.Length != 2)
        {
            throw new BuiltInFuncException(string.Format(ErrorMessages.WrongArgumentCount, 2));
        }
        object number = CoerceToNumber(args[1], cell);
        if (!(number is double))
        {
            return number;
        }
        object significance = CoerceToNumber(args[0], cell);
        if (!(significance is double))
        {
            return significance;
        }
        if ((double)significance == 0)
        {
            return FORMULAERROR.DIV0;
        }
        if ((double)number * (double)significance < 0)
        {
            return FORMULAERROR.NUM;
        }
        return Math.Floor((double)number / (double)significance) * (double)significance;
    }

    /// <summary>CEILING(number, significance): rounds away from zero to a multiple of the significance.</summary>
    public static object Ceiling(object[] args, Cell cell)
    {
        if (args.Length != 2)
        {
            throw new BuiltInFuncException(string.Format(ErrorMessages.WrongArgumentCount, 2));
        }
        object number = CoerceToNumber(args[1], cell);
        if (!(number is double))
        {
            return number;
        }
        object significance = CoerceToNumber(args[0], cell);
        if (!(significance is double))
        {
            return significance;
        }
        if ((double)significance == 0)
        {
            return 0d;
        }
        if ((double)number * (double)significance < 0)
        {
            return FORMULAERROR.NUM;
        }
        return Math.Ceiling((double)number / (double)significance) * (double)significance;
    }

    /// <summary>
    /// Values of a range argument as a table: an area gives its cells (first sheet of a
    /// multi-sheet area), a cell gives a 1x1 table, an array constant its items; anything else
    /// gives a table of #VALUE!.
    /// </summary>
    internal static object[,] ToValueArray(object arg)
    {
        Area3DPtg area = arg as Area3DPtg;
        if (area != null)
        {
            return ReadArea(area.Sheet, (int)area.FirstRow, (int)area.LastRow, (int)area.FirstColumn, (int)area.LastColumn);
        }
        ExternArea3DPtg externArea = arg as ExternArea3DPtg;
        if (externArea != null)
        {
            return ReadArea(externArea.Sheets[0], (int)externArea.FirstRow, (int)externArea.LastRow, (int)externArea.FirstColumn, (int)externArea.LastColumn);
        }
        CellReference reference = arg as CellReference;
        if (reference != null)
        {
            return new object[,] { { reference.Sheet[(int)reference.Row, (int)reference.Column].Value } };
        }
        if (arg is ArrayPtg)
        {
            return (object[,])((ArrayPtg)arg).GetValue();
        }
        return new object[,] { { FORMULAERROR.VALUE }, { FORMULAERROR.VALUE } };
    }

    private static object[,] ReadArea(Worksheet sheet, int firstRow, int lastRow, int firstColumn, int lastColumn)
    {
        object[,] values = new object[lastRow - firstRow + 1, lastColumn - firstColumn + 1];
        for (int row = firstRow; row <= lastRow; row++)
        {
            for (int column = firstColumn; column <= lastColumn; column++)
            {
                values[row - firstRow, column - firstColumn] = sheet[row, column].Value;
            }
        }
        return values;
    }

    /// <summary>Text of each argument from the start index, or the first error met.</summary>
    private static object CollectTextValues(object[] args, int start)
    {
        ArrayList texts = new ArrayList();
        for (int i = start; i < args.Length; i++)
        {
            object text = ToTextValue(args[i]);
            if (text is FORMULAERROR)
            {
                return text;
            }
            texts.Add(text);
        }
        return texts.ToArray();
    }
}
