/*
 * Implements spreadsheet formula functions for logic, dates, trigonometry, statistics, text
 * slicing and lookups. Each one takes an argument array and the calling Cell, and returns a value
 * or a Constants.FORMULAERROR. Most functions check the argument count first and throw
 * BuiltInFuncException when it is wrong, while most bad values come back as error constants. The
 * lookup functions share FindMatchIndex, which finds either the largest value below the key or an
 * exact, case-insensitive or wildcard match. Its wildcard path relies on WildcardToRegex to turn
 * '?', '*' and '~' escapes into a regex pattern.
 */
using System;
using Bytescout.Spreadsheet;
using Constants = Bytescout.Spreadsheet.Constants;

internal partial class FormulaFunctions
{
	/// <summary>
	/// Converts a spreadsheet match string. With is_pattern, the string is regex-escaped first, so
	/// '?' and '*' arrive as "\?" and "\*" and become "." and ".*?". A "~\?" or "~\*" sequence
	/// keeps the escaped literal instead. Example: "a*b~?" escapes to "a\*b~\?" and yields
	/// "a.*?b\?". Without is_pattern, only a '~' before '?' or '*' is dropped, so "5~*" becomes
	/// "5*".
	/// </summary>
	private static string WildcardToRegex(string pattern, bool is_pattern)
	{
		if (is_pattern)
		{
			pattern = System.Text.RegularExpressions.Regex.Escape(pattern);
			var sb = new System.Text.StringBuilder();
			int i = 0;
			while (i < pattern.Length)
			{
				// Regex.Escape leaves '~' alone, so a tilde followed by an escaped wildcard marks
				// a literal; the backslash is kept so the regex still treats the character
				// literally.
				if (i < pattern.Length - 2 && pattern[i] == '~' && pattern[i + 1] == '\\'
					&& (pattern[i + 2] == '?' || pattern[i + 2] == '*'))
				{
					sb.Append(pattern[i + 1]);
					sb.Append(pattern[i + 2]);
					i += 3;
					continue;
				}
				if (i < pattern.Length - 1 && pattern[i] == '\\')
				{
					// Only escaped '?' and '*' become wildcards; any other escaped character falls
					// through and is copied as is.
					if (pattern[i + 1] == '?' || pattern[i + 1] == '*')
					{
						if (pattern[i + 1] == '?')
							sb.Append('.');
						if (pattern[i + 1] == '*')
							sb.Append(".*?");
						i += 2;
						continue;
					}
				}
				sb.Append(pattern[i]);
				i++;
			}
			return sb.ToString();
		}
		else
		{
			// Strings with no '?' or '*' need no tilde stripping and are returned unchanged.
			if (pattern.LastIndexOfAny(new char[] { '?', '*' }) > -1)
			{
				var sb = new System.Text.StringBuilder();
				int i = 0;
				for (; i < pattern.Length; i++)
				{
					if (i < pattern.Length - 1 && pattern[i] == '~'
						&& (pattern[i + 1] == '?' || pattern[i + 1] == '*'))
					{
						sb.Append(pattern[i + 1]);
						i++;
					}
					else
					{
						sb.Append(pattern[i]);
					}
				}
				return sb.ToString();
			}
			else
			{
				return pattern;
			}
		}
	}

	public static object FuncTrue(object[] args, Cell cell)
	{
		// TRUE takes no arguments; any argument throws with ErrorMessages.cir.
		if (args.Length > 0)
			throw new BuiltInFuncException(ErrorMessages.cir);

		return true;
	}

	public static object FuncFalse(object[] args, Cell cell)
	{
		if (args.Length > 0)
			throw new BuiltInFuncException(ErrorMessages.cir);

		return false;
	}

	public static object FuncAnd(object[] args, Cell cell)
	{
		int args_length = args.Length;
		if (args_length < 1)
			throw new BuiltInFuncException(ErrorMessages.ciq);

		// CollectBooleans flattens the arguments into booleans; if none result, #VALUE! is
		// returned rather than true. The loop stops at the first false.
		bool[] bool_arr = CollectBooleans(args, 0);
		bool[] bool_arr2 = bool_arr;
		if (bool_arr2.Length < 1)
			return Constants.FORMULAERROR.VALUE;

		for (int i = 0; i < bool_arr2.Length; i++)
			if (!bool_arr2[i])
				return false;
		return true;
	}

	public static object FuncOr(object[] args, Cell cell)
	{
		int args_length = args.Length;
		if (args_length < 1)
			throw new BuiltInFuncException(ErrorMessages.ciq);

		// Same flattening as FuncAnd; returns true at the first true value, and #VALUE! when no
		// booleans were collected.
		bool[] bool_arr = CollectBooleans(args, 0);
		bool[] bool_arr2 = bool_arr;
		if (bool_arr2.Length < 1)
			return Constants.FORMULAERROR.VALUE;

		for (int i = 0; i < bool_arr2.Length; i++)
			if (bool_arr2[i])
				return true;
		return false;
	}

	public static object FuncNot(object[] args, Cell cell)
	{
		if (args.Length != 1)
			throw new BuiltInFuncException(string.Format(ErrorMessages.cis, 1));

		// Only the first collected boolean is negated.
		bool[] bool_arr = CollectBooleans(args, 0);
		if (bool_arr.Length < 1)
			return Constants.FORMULAERROR.VALUE;

		return !bool_arr[0];
	}

	public static object FuncVar(object[] args, Cell cell)
	{
		int args_length = args.Length;
		if (args_length < 1)
			throw new BuiltInFuncException(ErrorMessages.ciq);

		// Sample variance: the squared deviations from the mean are summed and divided by n - 1.
		// Example: {2, 4, 6} has mean 4 and squared deviations 4 + 0 + 4 = 8, giving 8 / 2 = 4.
		double[] double_arr = CollectNumericValues(args, 0);
		double[] double_arr2 = double_arr;

		double mean = 0;
		for (int i = 0; i < double_arr2.Length; i++)
			mean += double_arr2[i];
		mean /= double_arr2.Length;

		double summ = 0;
		for (int i = 0; i < double_arr2.Length; i++)
			summ += Math.Pow(double_arr2[i] - mean, 2);

		return summ / (double_arr2.Length - 1);
	}

	public static object FuncVarP(object[] args, Cell cell)
	{
		int args_length = args.Length;
		if (args_length < 1)
			throw new BuiltInFuncException(ErrorMessages.ciq);

		double[] double_arr = CollectNumericValues(args, 0);
		double[] double_arr2 = double_arr;

		double mean = 0;
		for (int i = 0; i < double_arr2.Length; i++)
			mean += double_arr2[i];
		mean /= double_arr2.Length;

		double summ = 0;
		for (int i = 0; i < double_arr2.Length; i++)
			summ += Math.Pow(double_arr2[i] - mean, 2);

		// Population variance divides by n instead, so {2, 4, 6} gives 8 / 3.
		return summ / double_arr2.Length;
	}

	public static object FuncRand(object[] args, Cell cell)
	{
		if (args.Length > 0)
			throw new BuiltInFuncException(ErrorMessages.cir);

		// A new Random is created on each call, and NextDouble gives a value in [0, 1).
		var random = new Random();
		return random.NextDouble();
	}

	public static object FuncNow(object[] args, Cell cell)
	{
		if (args.Length > 0)
			throw new BuiltInFuncException(ErrorMessages.cir);

		DateTime dt = DateTime.Now;
		// The OLE Automation date is adjusted: 1462 is subtracted when the workbook's
		// isProtectedFromEdit flag is set; otherwise, serials below 61 are lowered by one.
		double x = dt.ToOADate();
		if (cell.worksheet.parentWorkbook.isProtectedFromEdit)
			x -= 1462;
		else if (x < 61)
			x--;
		return x;
	}

	public static object FuncToday(object[] args, Cell cell)
	{
		if (args.Length > 0)
			throw new BuiltInFuncException(ErrorMessages.cir);

		DateTime dt = DateTime.Today;
		// Same serial adjustment as FuncNow, but taken from midnight today, so the result has no
		// fractional time part.
		double x = dt.ToOADate();
		if (cell.worksheet.parentWorkbook.isProtectedFromEdit)
			x -= 1462;
		else if (x < 61)
			x--;
		return x;
	}

	public static object FuncAtan2(object[] args, Cell cell)
	{
		if (args.Length != 2)
			throw new BuiltInFuncException(string.Format(ErrorMessages.cis, 2));

		// Both arguments go through CoerceToNumber. A non-double result is an error value and is
		// returned as is, and the second argument's error takes precedence.
		object arg0 = CoerceToNumber(args[0], cell);
		object arg1 = CoerceToNumber(args[1], cell);

		if (!(arg1 is double))
			return arg1;
		if (!(arg0 is double))
			return arg0;
		if (Convert.ToDouble(arg1) == 0)
			return Constants.FORMULAERROR.DIV0;
		// Math.Atan2 takes the first argument as y and the second as x, and an x of zero returns
		// #DIV/0!. Example: (1, 1) gives π/4.
		return Math.Atan2(Convert.ToDouble(arg0), Convert.ToDouble(arg1));
	}

	public static object FuncValueType(object[] args, Cell cell)
	{
		int args_length = args.Length;
		if (args_length != 1)
			throw new BuiltInFuncException(string.Format(ErrorMessages.cis, 1));

		// Numbers are tested first, then text, booleans, errors and arrays, giving codes 1, 2, 4,
		// 16 and 64; any other value throws.
		object arg0 = ResolveNumber(args[0]);
		if (CellConversionHelper.IsNumber(arg0))
			return 1;
		else if (arg0 is string)
			return 2;
		else if (arg0 is bool)
			return 4;
		else if (arg0 is Constants.FORMULAERROR)
			return 16;
		else if (arg0 is object[,])
			return 64;
		throw new BuiltInFuncException("Unknown type of value");
	}

	public static object FuncConcatenate(object[] args, Cell cell)
	{
		int args_length = args.Length;
		if (args_length < 1)
			throw new BuiltInFuncException(ErrorMessages.ciq);

		// CollectTextValues yields an object[] of pieces, which are joined in order; any other
		// result, such as an error, is passed through.
		object arg0 = CollectTextValues(args, 0);
		if (arg0 is object[])
		{
			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			object[] arr = (object[])arg0;
			for (int i = 0; i < arr.Length; i++)
				sb.Append(arr[i]);
			return sb.ToString();
		}
		else
			return arg0;
	}

	public static object FuncRadians(object[] args, Cell cell)
	{
		int args_length = args.Length;
		if (args_length != 1)
			throw new BuiltInFuncException(string.Format(ErrorMessages.cis, 1));

		object arg0 = CoerceToNumber(args[0], cell);
		// Example: 180 becomes π. Non-double results from CoerceToNumber are errors and are
		// returned unchanged.
		if (arg0 is double)
			return Convert.ToDouble(arg0) * Math.PI / 180;
		else
			return arg0;
	}

	public static object FuncDegrees(object[] args, Cell cell)
	{
		int args_length = args.Length;
		if (args_length != 1)
			throw new BuiltInFuncException(string.Format(ErrorMessages.cis, 1));

		object arg0 = CoerceToNumber(args[0], cell);
		// Example: π becomes 180; errors pass through as in FuncRadians.
		if (arg0 is double)
			return Convert.ToDouble(arg0) / Math.PI * 180;
		else
			return arg0;
	}

	public static object FuncProduct(object[] args, Cell cell)
	{
		// No argument count is checked. An empty collection yields 0, and a non-array result from
		// CollectNumericStrict is returned as is. Example: {2, 3, 4} multiplies to 24.
		object arg0 = CollectNumericStrict(args, 0);
		double[] arr = arg0 as double[];
		if (arr != null)
		{
			double[] arr2 = (double[])arg0;
			if (arr2.Length <= 0)
				return 0;

			double result = arr2[0];
			for (int i = 1; i < arr2.Length; i++)
				result *= arr2[i];

			return result;
		}
		else
			return arg0;
	}

	public static object FuncChoose(object[] args, Cell cell)
	{
		int args_length = args.Length;

		if (args_length < 2)
			throw new BuiltInFuncException(ErrorMessages.ciq);

		// Convert.ToInt32 rounds a double to the nearest integer, with halves going to even, so
		// 2.5 selects 2. The remaining arguments become the data passed to the chosen aggregate.
		int arg_value_row = Convert.ToInt32(CoerceToNumber(args[0], cell));
		object[] indx_args = new object[args.Length - 1];
		for (int i = 1; i < args.Length; i++)
			indx_args[i - 1] = args[i];

		// Codes 1 to 11 and 101 to 111 select the same aggregate; for example, 9 and 109 both call
		// Sum. Any other code returns #VALUE!.
		switch (arg_value_row)
		{
			case 1:
			case 101:
				return Average(indx_args, cell);
			case 2:
			case 102:
				return CountNumbers(indx_args, cell);
			case 3:
			case 103:
				return CountValues(indx_args, cell);
			case 4:
			case 104:
				return Maximum(indx_args, cell);
			case 5:
			case 105:
				return Minimum(indx_args, cell);
			case 6:
			case 106:
				return FuncProduct(indx_args, cell);
			case 7:
			case 107:
				return SampleStdDev(indx_args, cell);
			case 8:
			case 108:
				return PopulationStdDev(indx_args, cell);
			case 9:
			case 109:
				return Sum(indx_args, cell);
			case 10:
			case 110:
				return FuncVar(indx_args, cell);
			case 11:
			case 111:
				return FuncVarP(indx_args, cell);
		}
		return Constants.FORMULAERROR.VALUE;
	}

	public static object FuncLookupVector(object[] args, Cell cell)
	{
		int args_length = args.Length;

		if (args_length < 2)
			throw new BuiltInFuncException(ErrorMessages.ciq);

		if (args_length > 3)
			throw new BuiltInFuncException(ErrorMessages.cir);

		// find out the value

		object arg_value = UnwrapNumber(args[0]);

		// find out table

		ArrayPtg array_ptg = args[1] as ArrayPtg;
		// An ArrayPtg argument holds an inline array. Its first row is searched, and the same
		// column of its second row is returned, using range matching.
		if (array_ptg != null)
		{
			object[,] two_table = (object[,])((ArrayPtg)args[1]).GetValue();
			// Column count of the inline array; rows beyond the second are not read.
			object[] two_array = new object[two_table.GetUpperBound(1) - two_table.GetLowerBound(1) + 1];

			for (int i = 0; i < two_array.Length; i++)
				two_array[i] = two_table[0, i];

			int x = FindMatchIndex(two_array, arg_value, true);
			if (x < 0)
				return Constants.FORMULAERROR.NA;

			return two_table[1, x];
		}

		// For any other value, the longer dimension decides the search vector: a 1x5 table is
		// searched along its first row, and a 5x1 or square table down its first column.
		object[,] svg_table = ToValueArray(args[1]);
		int svg_row = svg_table.GetLength(0);
		int svg_col = svg_table.GetLength(1);
		object[] svg_vw;

		if (svg_row < svg_col)
		{
			svg_vw = new object[svg_col];
			for (int i = 0; i < svg_col; i++)
				svg_vw[i] = svg_table[0, i];
		}
		else
		{
			svg_vw = new object[svg_row];
			for (int i = 0; i < svg_row; i++)
				svg_vw[i] = svg_table[i, 0];
		}

		// result values

		object[] svg_result;

		// With two arguments, the results come from the last row or column of the same table, so a
		// 3x2 table is searched in column 0 and returns from column 1.
		if (args_length == 2)
		{
			if (svg_row < svg_col)
			{
				svg_result = new object[svg_col];
				for (int i = 0; i < svg_col; i++)
					svg_result[i] = svg_table[svg_row - 1, i];
			}
			else
			{
				svg_result = new object[svg_row];
				for (int i = 0; i < svg_row; i++)
					svg_result[i] = svg_table[i, svg_col - 1];
			}
		}
		else
		{
			// A third argument supplies the result vector, and its own shape decides whether its
			// first row or first column is used.
			svg_table = ToValueArray(args[2]);
			svg_row = svg_table.GetLength(0);
			svg_col = svg_table.GetLength(1);

			if (svg_row < svg_col)
			{
				svg_result = new object[svg_col];
				for (int i = 0; i < svg_col; i++)
					svg_result[i] = svg_table[0, i];
			}
			else
			{
				svg_result = new object[svg_row];
				for (int i = 0; i < svg_row; i++)
					svg_result[i] = svg_table[i, 0];
			}
		}

		// Matching here is the range kind: an exact match, or else the largest value below the
		// key.
		int x2 = FindMatchIndex(svg_vw, arg_value, true);
		if (x2 < 0)
			return Constants.FORMULAERROR.NA;

		return svg_result[x2];
	}

	public static object FuncIndex(object[] args, Cell cell)
	{
		int args_length = args.Length;

		if (args_length < 3)
			throw new BuiltInFuncException(ErrorMessages.ciq);

		if (args_length > 4)
			throw new BuiltInFuncException(ErrorMessages.cir);

		object arg_value = UnwrapNumber(args[0]);
		// A null key returns #N/A before any search.
		if (arg_value == null)
			return Constants.FORMULAERROR.NA;

		object[,] table = ToValueArray(args[1]);

		// result number

		object raw_numr = CoerceToNumber(args[2], cell);
		// The column number must coerce to a double; otherwise, the result is #NAME?.
		if (!(raw_numr is double))
			return Constants.FORMULAERROR.NAME;
		int numr = Convert.ToInt32(raw_numr);
		bool range = true;

		// An optional fourth argument chooses between range matching, the default, and exact
		// matching.
		if (args.Length == 4)
			range = Convert.ToBoolean(CollectBooleans(args, 3)[0]);

		// row search

		var rows = new object[table.GetUpperBound(0) - table.GetLowerBound(0) + 1];

		for (int i = 0; i < rows.Length; i++)
			rows[i] = table[i, 0];

		// The key is searched in the table's first column. The value in the 1-based column numr of
		// the found row is returned, so numr 2 reads the second column.
		int find_row = FindMatchIndex(rows, arg_value, range);

		if (find_row < 0)
			return Constants.FORMULAERROR.NA;

		return table[find_row, numr - 1];
	}

	/// <summary>
	/// Returns the index in arr that matches find, or -1 when nothing matches.
	/// </summary>
	private static int FindMatchIndex(object[] arr, object find, bool range)
	{
		// An empty string key is treated as null. This also keeps the wildcard check below from
		// reading the first character of an empty string.
		if (find is string && (string)find == "")
			find = null;

		// Largest item below the value
		if (range)
		{
			// mt tracks the largest element so far that compares below find, and a comparison of
			// zero returns at once. Example: for arr {1, 3, 5} and find 4, 1 is taken, 3 replaces
			// it, and 5 compares above 4 and is skipped, so index 1 is returned.
			object mt = null;

			for (int i = 0; i < arr.Length; i++)
			{
				int comp;
				try
				{
					comp = System.Collections.Comparer.Default.Compare(arr[i], find);
				}
				catch (ArgumentException)
				{
					// Elements that Comparer.Default cannot compare with find, such as text
					// against a number, are skipped.
					continue;
				}
				if (comp == 0)
				{
					return i;
				}
				if (mt == null)
				{
					if (comp < 0)
					{
						mt = arr[i];
					}
				}
				else if (System.Collections.Comparer.Default.Compare(arr[i], mt) > 0)
				{
					if (comp < 0)
					{
						mt = arr[i];
					}
				}
			}

			if (mt != null)
			{
				// Array.IndexOf returns the first element equal to mt, which is its earliest
				// position if the value repeats.
				return Array.IndexOf(arr, mt);
			}
			else
			{
				return -1;
			}
		}

		if (find is string)
		{
			string look = (string)find;

			// acai is set when the key starts with '?' or '*', or has one later that is not
			// preceded by '~'; a key like "a~*" stays literal.
			bool acai = false;
			if (look[0] == '?' || look[0] == '*')
				acai = true;
			else
			{
				for (int i = 1; i < look.Length; i++)
					if (look[i] == '?' || look[i] == '*')
						if (look[i - 1] != '~')
							acai = true;
			}

			// A wildcard key becomes a regex that is matched against string elements only, with
			// default, case-sensitive options. A literal key has its tildes removed and is
			// compared case-insensitively through ToLower.
			look = WildcardToRegex(look, acai);

			if (acai)
			{
				for (int i = 0; i < arr.Length; i++)
				{
					if (arr[i] is string)
						if (System.Text.RegularExpressions.Regex.IsMatch(arr[i] as string, look))
							return i;
				}
				return -1;
			}
			else
			{
				look = look.ToLower();
				for (int i = 0; i < arr.Length; i++)
				{
					if (arr[i] is string && (arr[i] as string).ToLower() == look)
						return i;
				}
				return -1;
			}
		}
		else if (find != null && find.GetType().IsValueType)
		{
			var doub = Convert.ToDouble(find);
			for (int i = 0; i < arr.Length; i++)
			{
				try
				{
					if (doub == Convert.ToDouble(arr[i]))
						return i;
				}
				catch { }
			}
			return -1;
		}

		// Anything else, including null, is found with Array.IndexOf, which compares through
		// Equals.
		return Array.IndexOf(arr, find);
	}

	public static object FuncLeft(object[] args, Cell cell)
	{
		int args_length = args.Length;
		if (args_length < 1)
			throw new BuiltInFuncException(ErrorMessages.ciq);

		if (args_length > 2)
			throw new BuiltInFuncException(ErrorMessages.cir);

		// Without a second argument, the count defaults to one character.
		int count = 1;
		object arg0 = ToTextValue(args[0]);

		if (args_length == 2)
		{
			object arg1 = CoerceToNumber(args[1], cell);
			// The count must be a whole, non-negative number, or the result is #VALUE!. This is
			// checked before the text's own error is returned, so a bad count takes precedence.
			if (arg1 is Constants.FORMULAERROR || !MathHelper.IsWhole((double)arg1))
				return Constants.FORMULAERROR.VALUE;

			count = Convert.ToInt32(arg1);
			if (count < 0)
				return Constants.FORMULAERROR.VALUE;
		}

		if (arg0 is Constants.FORMULAERROR)
			return arg0;

		if (arg0 is string)
		{
			string str = Convert.ToString(arg0);

			// Counts past the end are clamped, so "ab" with 5 gives "ab"; a value that is neither
			// text nor an error yields an empty string.
			if (count > str.Length)
				count = str.Length;

			return str.Substring(0, count);
		}
		return "";
	}

	public static object FuncRight(object[] args, Cell cell)
	{
		int args_length = args.Length;
		if (args_length < 1)
			throw new BuiltInFuncException(ErrorMessages.ciq);

		if (args_length > 2)
			throw new BuiltInFuncException(ErrorMessages.cir);

		int count = 1;
		object arg0 = ToTextValue(args[0]);

		if (args_length == 2)
		{
			object arg1 = CoerceToNumber(args[1], cell);
			// Same count validation and precedence as FuncLeft.
			if (arg1 is Constants.FORMULAERROR || !MathHelper.IsWhole((double)arg1))
				return Constants.FORMULAERROR.VALUE;

			count = Convert.ToInt32(arg1);
			if (count < 0)
				return Constants.FORMULAERROR.VALUE;
		}

		if (arg0 is Constants.FORMULAERROR)
			return arg0;

		if (arg0 is string)
		{
			string str = Convert.ToString(arg0);

			if (count > str.Length)
				count = str.Length;

			// Takes the last count characters: "hello" with 3 starts at index 2 and gives "llo".
			return str.Substring(str.Length - count, count);
		}
		return "";
	}
}
