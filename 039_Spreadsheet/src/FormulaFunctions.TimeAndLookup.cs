/*
 * Implements spreadsheet worksheet functions for dates and times, trigonometry, type tests, text
 * and lookups. Each public method takes the evaluated argument array and the calling cell, and
 * throws BuiltInFuncException when the argument count is wrong. Bad values are not thrown but
 * returned as FORMULAERROR values. Date functions convert spreadsheet serials to DateTime through
 * one shared mapping that depends on the workbook's Use1904Dates flag. The three lookup functions
 * flatten a range into a vector and share FindPosition for matching.
 */
using Bytescout.Spreadsheet;
using Bytescout.Spreadsheet.Constants;
using System;
using System.Collections;
using System.Text.RegularExpressions;
using System.Text;

internal partial class FormulaFunctions
{
	/// <summary>
	/// Returns the day of the week for a serial date, numbered according to the optional second
	/// argument.
	/// </summary>
	public static object Weekday(object[] argv, Cell cell)
	{
		if (argv.Length < 1)
		{
			throw new BuiltInFuncException(ResourceStrings.TooFewArguments);
		}
		if (argv.Length > 2)
		{
			throw new BuiltInFuncException(ResourceStrings.TooManyArguments);
		}
		object returnval = CoerceToOADate(argv[0], cell);
		if (returnval is FORMULAERROR)
		{
			return (FORMULAERROR)returnval;
		}
		// Casting to int drops the time of day, so only the day serial decides the weekday.
		int val = (int)Convert.ToDouble(returnval);
		int rettype = 1;
		if (argv.Length == 2)
		{
			returnval = CoerceToNumber(argv[1], cell);
			if (returnval is FORMULAERROR)
			{
				return (FORMULAERROR)returnval;
			}
			rettype = Convert.ToInt32(returnval);
		}
		// Serial-to-DateTime mapping: in the 1904 system, adding 1462 shifts to the OLE Automation
		// epoch. In the 1900 system, serials below 60 get one extra day because the 1900 system
		// counts a nonexistent 29 February 1900. For example, serial 1 becomes FromOADate(2),
		// which is 1 January 1900.
		DateTime date;
		if (cell.Worksheet.Workbook.Use1904Dates)
		{
			date = DateTime.FromOADate(val + 1462);
		}
		else
		{
			if (val < 60)
			{
				date = DateTime.FromOADate(val + 1);
			}
			else
			{
				date = DateTime.FromOADate(val);
			}
		}
		// This initial value is overwritten in every switch branch.
		int weekday = (int)date.DayOfWeek;
		// DayOfWeek counts Sunday as 0. Type 2 gives Monday=1 through Sunday=7, type 3 gives
		// Monday=0 through Sunday=6, and any other value gives Sunday=1 through Saturday=7.
		switch (rettype)
		{
			case 2:
			{
				weekday = (int)date.DayOfWeek;
				if (weekday == 0)
				{
					weekday = 7;
				}
				break;
			}
			case 3:
			{
				weekday = ((int)date.DayOfWeek - 1);
				if (weekday == -1)
				{
					weekday = 6;
				}
				break;
			}
			default:
			{
				weekday = ((int)date.DayOfWeek + 1);
				break;
			}
		}
		return weekday;
	}
	
	public static object Hour(object[] argv, Cell cell)
	{
		if (argv.Length != 1)
		{
			throw new BuiltInFuncException(string.Format(ResourceStrings.WrongArgumentCount, 1));
		}
		object returnval = CoerceToOADate(argv[0], cell);
		if (returnval is FORMULAERROR)
		{
			return (FORMULAERROR)returnval;
		}
		// Kept as double so the fractional time part survives. For example, 0.75 in the 1900
		// system maps to FromOADate(1.75), whose Hour is 18.
		double val = Convert.ToDouble(returnval);
		DateTime date;
		if (cell.Worksheet.Workbook.Use1904Dates)
		{
			date = DateTime.FromOADate(val + 1462);
		}
		else
		{
			if (val < 60)
			{
				date = DateTime.FromOADate(val + 1);
			}
			else
			{
				date = DateTime.FromOADate(val);
			}
		}
		return date.Hour;
	}
	
	public static object Minute(object[] argv, Cell cell)
	{
		if (argv.Length != 1)
		{
			throw new BuiltInFuncException(string.Format(ResourceStrings.WrongArgumentCount, 1));
		}
		object returnval = CoerceToOADate(argv[0], cell);
		if (returnval is FORMULAERROR)
		{
			return (FORMULAERROR)returnval;
		}
		double val = Convert.ToDouble(returnval);
		DateTime date;
		if (cell.Worksheet.Workbook.Use1904Dates)
		{
			date = DateTime.FromOADate(val + 1462);
		}
		else
		{
			if (val < 60)
			{
				date = DateTime.FromOADate(val + 1);
			}
			else
			{
				date = DateTime.FromOADate(val);
			}
		}
		return date.Minute;
	}
	
	public static object Second(object[] argv, Cell cell)
	{
		if (argv.Length != 1)
		{
			throw new BuiltInFuncException(string.Format(ResourceStrings.WrongArgumentCount, 1));
		}
		object returnval = CoerceToOADate(argv[0], cell);
		if (returnval is FORMULAERROR)
		{
			return (FORMULAERROR)returnval;
		}
		double val = Convert.ToDouble(returnval);
		DateTime date;
		if (cell.Worksheet.Workbook.Use1904Dates)
		{
			date = DateTime.FromOADate(val + 1462);
		}
		else
		{
			if (val < 60)
			{
				date = DateTime.FromOADate(val + 1);
			}
			else
			{
				date = DateTime.FromOADate(val);
			}
		}
		return date.Second;
	}
	
	/// <summary>
	/// Returns the current moment as a workbook serial by reversing the date mapping that Weekday
	/// and Hour use.
	/// </summary>
	public static object Now(object[] argv, Cell cell)
	{
		if (argv.Length != 0)
		{
			throw new BuiltInFuncException(ResourceStrings.TooManyArguments);
		}
		double date = DateTime.Now.ToOADate();
		if (cell.Worksheet.Workbook.Use1904Dates)
		{
			date -= 1462;
		}
		else
		{
			// Mirrors the +1 applied to serials below 60 when reading dates.
			if (date < 61)
			{
				date--;
			}
		}
		return date;
	}
	
	public static object Today(object[] argv, Cell cell)
	{
		if (argv.Length != 0)
		{
			throw new BuiltInFuncException(ResourceStrings.TooManyArguments);
		}
		// DateTime.Today has a zero time part, so the result is a whole serial.
		double date = DateTime.Today.ToOADate();
		if (cell.Worksheet.Workbook.Use1904Dates)
		{
			date -= 1462;
		}
		else
		{
			if (date < 61)
			{
				date--;
			}
		}
		return date;
	}
	
	public static object Atan2(object[] argv, Cell cell)
	{
		if (argv.Length != 2)
		{
			throw new BuiltInFuncException(string.Format(ResourceStrings.WrongArgumentCount, 2));
		}
		// Both arguments are coerced before any check. The second argument's error is reported
		// first.
		object returnval1 = CoerceToNumber(argv[0], cell);
		object returnval2 = CoerceToNumber(argv[1], cell);
		if (!(returnval2 is double))
		{
			return returnval2;
		}
		if (!(returnval1 is double))
		{
			return returnval1;
		}
		// A zero second argument yields #DIV/0! even when the first is nonzero.
		if (Convert.ToDouble(returnval2) == 0)
		{
			return FORMULAERROR.DIV0;
		}
		// The first argument is passed as Math.Atan2's y and the second as x, so (1, 1) gives π/4.
		return Math.Atan2(Convert.ToDouble(returnval1), Convert.ToDouble(returnval2));
	}
	
	public static object Asin(object[] argv, Cell cell)
	{
		if (argv.Length != 1)
		{
			throw new BuiltInFuncException(string.Format(ResourceStrings.WrongArgumentCount, 1));
		}
		object returnval = CoerceToNumber(argv[0], cell);
		if (returnval is double)
		{
			double value = Convert.ToDouble(returnval);
			// Inputs outside [-1, 1] have no real arcsine and produce #NUM!.
			if (value <= 1 && value >= -1)
			{
				return Math.Asin(value);
			}
			return FORMULAERROR.NUM;
		}
		return returnval;
	}
	
	public static object Acos(object[] argv, Cell cell)
	{
		if (argv.Length != 1)
		{
			throw new BuiltInFuncException(string.Format(ResourceStrings.WrongArgumentCount, 1));
		}
		object returnval = CoerceToNumber(argv[0], cell);
		if (returnval is double)
		{
			double value = Convert.ToDouble(returnval);
			if (value <= 1 && value >= -1)
			{
				return Math.Acos(Convert.ToDouble(returnval));
			}
			return FORMULAERROR.NUM;
		}
		return returnval;
	}
	
	/// <summary>
	/// Maps the argument's kind to a type code: number 1, text 2, boolean 4, error 16, array 64.
	/// Any other kind throws.
	/// </summary>
	public static object TypeOf(object[] argv, Cell cell)
	{
		if (argv.Length != 1)
		{
			throw new BuiltInFuncException(string.Format(ResourceStrings.WrongArgumentCount, 1));
		}
		object returnval = CoerceArgumentToNumber(argv[0]);
		if (SpreadsheetUtils.IsNumber(returnval))
		{
			return 1;
		}
		if (returnval is string)
		{
			return 2;
		}
		if (returnval is Boolean)
		{
			return 4;
		}
		if (returnval is FORMULAERROR)
		{
			return 16;
		}
		if (returnval is object[,])
		{
			return 64;
		}
		throw new BuiltInFuncException(StringTable3.GetString("", 60482));
	}
	
	public static object Choose(object[] argv, Cell cell)
	{
		if (argv.Length < 2)
		{
			throw new BuiltInFuncException(ResourceStrings.TooFewArguments);
		}
		object returnval = CoerceToNumber(argv[0], cell);
		if (returnval is double)
		{
			// The index is truncated, so 2.9 selects the second choice. Because argv[0] holds the
			// index itself, index n is returned directly as argv[n].
			int val = (int)NumericHelpers.Truncate(Convert.ToDouble(returnval));
			// Index 0, a negative index, or an index past the last choice gives #VALUE!.
			if (val < 1 || val >= argv.Length)
			{
				return FORMULAERROR.VALUE;
			}
			return argv[val];
		}
		return FORMULAERROR.VALUE;
	}
	
	public static object Concatenate(object[] argv, Cell cell)
	{
		if (argv.Length < 1)
		{
			throw new BuiltInFuncException(ResourceStrings.TooFewArguments);
		}
		// Any result of CollectTextValues other than an object[] is returned unchanged.
		object returnval = CollectTextValues(argv, 0);
		if (returnval is object[])
		{
			object[] arr = (object[])returnval;
			StringBuilder sb = new StringBuilder();
			for (int i = 0; i < arr.Length; i++)
			{
				sb.Append(arr[i]);
			}
			return sb.ToString();
		}
		else
		{
			return returnval;
		}
	}
	
	public static object Radians(object[] argv, Cell cell)
	{
		if (argv.Length != 1)
		{
			throw new BuiltInFuncException(string.Format(ResourceStrings.WrongArgumentCount, 1));
		}
		object returnval = CoerceToNumber(argv[0], cell);
		if (returnval is double)
		{
			// Multiplies by π/180. For example, 180 becomes π.
			return (double)Convert.ToDouble(returnval) * 3.1415926535897931 / 180;
		}
		return returnval;
	}
	
	public static object Degrees(object[] argv, Cell cell)
	{
		if (argv.Length != 1)
		{
			throw new BuiltInFuncException(string.Format(ResourceStrings.WrongArgumentCount, 1));
		}
		object returnval = CoerceToNumber(argv[0], cell);
		if (returnval is double)
		{
			return (double)Convert.ToDouble(returnval) / 3.1415926535897931 * 180;
		}
		return returnval;
	}
	
	/// <summary>
	/// Multiplies all collected numbers. When no numbers are collected, it returns 0 rather than 1.
	/// </summary>
	public static object Product(object[] argv, Cell cell)
	{
		object returnval = CollectStrictNumbers(argv, 0);
		if (returnval is double[])
		{
			double[] arr = (double[])returnval;
			if (arr.Length == 0)
			{
				return 0;
			}
			double res = arr[0];
			for (int i = 1; i < arr.Length; i++)
			{
				res *= arr[i];
			}
			return res;
		}
		return returnval;
	}
	
	/// <summary>
	/// Dispatches to an aggregate function chosen by the first argument and passes it the remaining
	/// arguments.
	/// </summary>
	public static object Subtotal(object[] argv, Cell cell)
	{
		if (argv.Length < 2)
		{
			throw new BuiltInFuncException(ResourceStrings.TooFewArguments);
		}
		int arg = Convert.ToInt32(CoerceToNumber(argv[0], cell));
		object[] args = new object[argv.Length - 1];
		for (int i = 1; i < argv.Length; i++)
			args[i - 1] = argv[i];
		// Codes 1–11 and 101–111 select the same functions. Any other code gives #VALUE!.
		switch (arg)
		{
			case 1:
			case 101:
			{
				return Average(args, cell);
			}
			case 2:
			case 102:
			{
				return Count(args, cell);
			}
			case 3:
			case 103:
			{
				return CountA(args, cell);
			}
			case 4:
			case 104:
			{
				return Max(args, cell);
			}
			case 5:
			case 105:
			{
				return Min(args, cell);
			}
			case 6:
			case 106:
			{
				return Product(args, cell);
			}
			case 7:
			case 107:
			{
				return StDev(args, cell);
			}
			case 8:
			case 108:
			{
				return StDevP(args, cell);
			}
			case 9:
			case 109:
			{
				return Sum(args, cell);
			}
			case 10:
			case 110:
			{
				return VarSample(args, cell);
			}
			case 11:
			case 111:
			{
				return VarPopulation(args, cell);
			}
		}
		return FORMULAERROR.VALUE;
	}
	
	/// <summary>
	/// Finds the key in a lookup vector and returns the element at the same position in a result
	/// vector, always using approximate matching.
	/// </summary>
	public static object LookupValue(object[] argv, Cell cell)
	{
		if (argv.Length < 2)
		{
			throw new BuiltInFuncException(ResourceStrings.TooFewArguments);
		}
		if (argv.Length > 3)
		{
			throw new BuiltInFuncException(ResourceStrings.TooManyArguments);
		}
		object key = GetScalarValue(argv[0]);
		// For an array constant, the first row is searched and the second row supplies the result.
		if (argv[1] is ArrayValue)
		{
			object[,] matrix = (object[,])((ArrayValue)argv[1]).GetValue();
			object[] row = new object[matrix.GetUpperBound(1) - matrix.GetLowerBound(1) + 1];
			for (int i = 0; i < row.Length; i++)
				row[i] = matrix[0, i];
			int idx = FindPosition(row, key, true);
			if (idx < 0)
			{
				return FORMULAERROR.NA;
			}
			return matrix[1, idx];
		}
		object[,] mmatix2 = ToArrayValues(argv[1]);
		int rows = mmatix2.GetLength(0);
		int cols = mmatix2.GetLength(1);
		object[] lookup_vector;
		// The vector's orientation follows the range's shape. With at least as many rows as
		// columns, the first column is searched. Otherwise the first row is searched.
		if (rows >= cols)
		{
			lookup_vector = new object[rows];
			for (int i = 0; i < rows; i++)
				lookup_vector[i] = mmatix2[i, 0];
		}
		else
		{
			lookup_vector = new object[cols];
			for (int i = 0; i < cols; i++)
				lookup_vector[i] = mmatix2[0, i];
		}
		object[] result_vector;
		// With two arguments, the result comes from the last column (tall range) or the last row
		// (wide range). For a 3×2 range, column 0 is searched and column 1 is returned.
		if (argv.Length == 2)
		{
			if (rows >= cols)
			{
				result_vector = new object[rows];
				for (int i = 0; i < rows; i++)
					result_vector[i] = mmatix2[i, cols - 1];
			}
			else
			{
				result_vector = new object[cols];
				for (int i = 0; i < cols; i++)
					result_vector[i] = mmatix2[rows - 1, i];
			}
		}
		else
		{
			// With a third argument, that range is reshaped by its own dimensions, independently
			// of the lookup range.
			mmatix2 = ToArrayValues(argv[2]);
			rows = mmatix2.GetLength(0);
			cols = mmatix2.GetLength(1);
			if (rows >= cols)
			{
				result_vector = new object[rows];
				for (int i = 0; i < rows; i++)
					result_vector[i] = mmatix2[i, 0];
			}
			else
			{
				result_vector = new object[cols];
				for (int i = 0; i < cols; i++)
					result_vector[i] = mmatix2[0, i];
			}
		}
		int id = FindPosition(lookup_vector, key, true);
		if (id < 0)
		{
			return FORMULAERROR.NA;
		}
		return result_vector[id];
	}
	
	/// <summary>
	/// Searches the key along row 0 of the range and returns the element at row col_idx-1 and the
	/// matched column index.
	/// </summary>
	public static object VerticalLookup(object[] argv, Cell cell)
	{
		if (argv.Length < 3)
		{
			throw new BuiltInFuncException(ResourceStrings.TooFewArguments);
		}
		if (argv.Length > 4)
		{
			throw new BuiltInFuncException(ResourceStrings.TooManyArguments);
		}
		object key = GetScalarValue(argv[0]);
		object[,] matrix = ToArrayValues(argv[1]);
		// A non-numeric index argument yields #NAME?.
		object val = CoerceToNumber(argv[2], cell);
		if (!(val is double))
		{
			return FORMULAERROR.NAME;
		}
		int col_idx = Convert.ToInt32(val);
		// Matching is approximate unless a fourth argument says otherwise. Only the first boolean
		// collected from that argument is used.
		bool range_lookup = true;
		if (argv.Length == 4)
		{
			range_lookup = CollectBooleans(argv, 3)[0];
		}
		object[] row = new object[matrix.GetUpperBound(1) - matrix.GetLowerBound(1) + 1];
		for (int i = 0; i < row.Length; i++)
			row[i] = matrix[0, i];
		int idx = FindPosition(row, key, range_lookup);
		if (idx < 0)
		{
			return FORMULAERROR.NA;
		}
		return matrix[col_idx - 1, idx];
	}
	
	/// <summary>
	/// Searches the key down column 0 and returns the element at the matched row and column
	/// col_idx-1.
	/// </summary>
	public static object HorizontalLookup(object[] argv, Cell cell)
	{
		if (argv.Length < 3)
		{
			throw new BuiltInFuncException(ResourceStrings.TooFewArguments);
		}
		if (argv.Length > 4)
		{
			throw new BuiltInFuncException(ResourceStrings.TooManyArguments);
		}
		object key = GetScalarValue(argv[0]);
		// A null key cannot be matched and gives #N/A immediately.
		if (key == null)
		{
			return FORMULAERROR.NA;
		}
		object[,] matrix = ToArrayValues(argv[1]);
		object val = CoerceToNumber(argv[2], cell);
		if (!(val is double))
		{
			return FORMULAERROR.NAME;
		}
		int col_idx = Convert.ToInt32(val);
		bool approximate = true;
		if (argv.Length == 4)
		{
			approximate = CollectBooleans(argv, 3)[0];
		}
		object[] col = new object[matrix.GetUpperBound(0) - matrix.GetLowerBound(0) + 1];
		for (int i = 0; i < col.Length; i++)
			col[i] = matrix[i, 0];
		int idx = FindPosition(col, key, approximate);
		if (idx < 0)
		{
			return FORMULAERROR.NA;
		}
		return matrix[idx, col_idx - 1];
	}
	
	/// <summary>
	/// Returns the index of obj in array, or -1 when there is no match.
	/// </summary>
	private static int FindPosition(object[] array, object obj, bool approximate)
	{
		int i;
		// An empty-string key is treated as null, so the string branch below always sees at least
		// one character.
		if ((obj as string) == "")
		{
			obj = null;
		}
		// Approximate mode scans every element and does not assume sorted data. It returns the
		// first exact match, or otherwise the position of the largest element smaller than the
		// key. For example, {10, 20, 30} with key 25 gives index 1.
		if (approximate)
		{
			object best_result = null;
			for (i = 0; i < array.Length; i++)
			{
				int cmp_result;
				try
				{
					cmp_result = Comparer.Default.Compare(array[i], obj);
				}
				catch (ArgumentException)
				{
					// Elements whose type Comparer.Default cannot compare with the key throw
					// ArgumentException and are skipped.
					continue;
				}
				if (cmp_result == 0)
				{
					return i;
				}
				if (best_result == null)
				{
					if (cmp_result < 0)
					{
						best_result = array[i];
					}
				}
				else
				{
					if (Comparer.Default.Compare(array[i], best_result) > 0 && cmp_result < 0)
					{
						best_result = array[i];
					}
				}
			}
			// No element is smaller than the key, so there is no approximate match.
			if (best_result == null)
			{
				return -1;
			}
			// IndexOf reports the first element equal to the chosen value, which can be earlier
			// than the element that set best_result.
			return Array.IndexOf(array, best_result);
		}
		// Exact string matching decides whether the key contains wildcards. A leading ? or *
		// counts, as does any later ? or * not preceded by ~. For example, "a*" uses wildcards but
		// "a~*" does not.
		if (obj is string)
		{
			bool ext = false;
			string str_obj = ((string)obj);
			if (str_obj[0] == '?' || str_obj[0] == '*')
			{
				ext = true;
			}
			else
			{
				for (i = 1; i < str_obj.Length; i++)
				{
					if ((str_obj[i] == '?' || str_obj[i] == '*') && str_obj[i - 1] != '~')
					{
						ext = true;
						break;
					}
				}
			}
			string regex = WildcardToRegex(str_obj, ext);
			if (ext == true)
			{
				// In wildcard mode, only string elements are tested against the regex built from
				// the key.
				for (i = 0; i < array.Length; i++)
					if ((array[i] is string) && Regex.IsMatch((array[i] as string), regex))
						return i;
				return -1;
			}
			else
			{
				// Without wildcards, the converted key is compared case-insensitively by
				// lowercasing both sides.
				string sobj = regex.ToLower();
				for (i = 0; i < array.Length; i++)
					if (((array[i] is string) && (((array[i] as string).ToLower() == sobj))))
						return i;
				return -1;
			}
		}
		else if (obj != null && obj.GetType().IsValueType)
		{
			// Numeric keys match elements that convert to the same double. Elements that fail to
			// convert are ignored by the empty catch.
			double dobj = Convert.ToDouble(obj);
			for (i = 0; i < array.Length; i++)
			{
				try
				{
					if (dobj == Convert.ToDouble(array[i]))
					{
						return i;
					}
				}
				catch
				{
				}
			}
			return -1;
		}
		else
		{
			// Null and other reference-type keys fall back to Array.IndexOf equality.
			return Array.IndexOf(array, obj);
		}
	}
	
	/// <summary>
	/// Returns the leading characters of the text; the count defaults to 1.
	/// </summary>
	public static object Left(object[] argv, Cell cell)
	{
		if (argv.Length < 1)
		{
			throw new BuiltInFuncException(ResourceStrings.TooFewArguments);
		}
		if (argv.Length > 2)
		{
			throw new BuiltInFuncException(ResourceStrings.TooManyArguments);
		}
		int num = 1;
		object returnval = CoerceToString(argv[0]);
		if (argv.Length == 2)
		{
			object returnval2 = CoerceToNumber(argv[1], cell);
			// The count must be an integer and at least zero, otherwise the result is #VALUE!. The
			// count is checked before any error in the text argument is reported.
			if (returnval2 is FORMULAERROR || !NumericHelpers.IsInteger((double)returnval2))
			{
				return FORMULAERROR.VALUE;
			}
			num = Convert.ToInt32(returnval2);
			if (num < 0)
			{
				return FORMULAERROR.VALUE;
			}
		}
		if (returnval is FORMULAERROR)
		{
			return returnval;
		}
		if (returnval is string)
		{
			string str = Convert.ToString(returnval);
			// A count beyond the text's length returns the whole text instead of failing.
			if (num > str.Length)
			{
				num = str.Length;
			}
			return str.Substring(0, num);
		}
		// A coerced value that is neither a string nor an error produces an empty string.
		return "";
	}
	
	/// <summary>
	/// Returns the trailing characters of the text, using the same argument rules as Left.
	/// </summary>
	public static object Right(object[] argv, Cell cell)
	{
		if (argv.Length < 1)
		{
			throw new BuiltInFuncException(ResourceStrings.TooFewArguments);
		}
		if (argv.Length > 2)
		{
			throw new BuiltInFuncException(ResourceStrings.TooManyArguments);
		}
		int num = 1;
		object returnval = CoerceToString(argv[0]);
		if (argv.Length == 2)
		{
			object returnval2 = CoerceToNumber(argv[1], cell);
			if (returnval2 is FORMULAERROR || !NumericHelpers.IsInteger((double)returnval2))
			{
				return FORMULAERROR.VALUE;
			}
			num = Convert.ToInt32(returnval2);
			if (num < 0)
			{
				return FORMULAERROR.VALUE;
			}
		}
		if (returnval is FORMULAERROR)
		{
			return returnval;
		}
		if (returnval is string)
		{
			string str = Convert.ToString(returnval);
			if (num > str.Length)
			{
				num = str.Length;
			}
			// Starts num characters before the end, so "hello" with count 2 gives Substring(3, 2)
			// = "lo".
			return str.Substring(str.Length - num, num);
		}
		return "";
	}
}
