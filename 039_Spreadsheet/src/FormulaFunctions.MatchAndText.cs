/*
 * Implements five worksheet functions that share one pattern: a wrong argument count throws
 * BuiltInFuncException, while bad or error data is returned as a FORMULAERROR value that becomes
 * the cell result. MatchLookup returns the 1-based position of a value in a flattened list.
 * CleanSpaces and SubstituteText rewrite text. ErrorType maps an error value to a code, and
 * IsBlank inspects the cell behind a reference.
 */
using System;
using System.Collections;
using System.Text;
using Bytescout.Spreadsheet;
using Bytescout.Spreadsheet.Constants;

internal partial class FormulaFunctions
{
	public static object MatchLookup(object[] args, Cell Ck)
	{
		if (args.Length < 2)
			throw new BuiltInFuncException(ResourceStrings.ahid);
		if (args.Length > 3)
			throw new BuiltInFuncException(ResourceStrings.ahie);

		object lookupVal = GetScalarValue(args[0]);
		if (lookupVal is FORMULAERROR)
			return lookupVal;

		object lookupArray = CollectValues(args[1]);
		if (lookupArray is FORMULAERROR)
			return lookupArray;

		if (!(lookupArray is Array))
			return FORMULAERROR.VALUE;

		object[] arr = (object[])lookupArray;

		// Mode 1 is used when no third argument is given; any value other than 0 and -1 takes the
		// default branch.
		int match = 1;
		if (args.Length == 3)
		{
			object t = CoerceToNumber(args[2], Ck);

			if (t is FORMULAERROR)
				return t;

			if (!(t is double))
				return FORMULAERROR.VALUE;

			match = Convert.ToInt32(t);
		}

		int ind = -1;

		// Text lookups compare case-insensitively and skip non-string entries, so the position
		// counts those entries but they never match.
		if (lookupVal is string)
		{
			string l = lookupVal as string;

			switch (match)
			{
				case 0:

					for (int i = 0; i < arr.Length; i++)
					{
						if (!(arr[i] is string))
							continue;
						string v = arr[i] as string;
						if (l.ToLower() == v.ToLower())
						{
							ind = i;
							break;
						}
					}

					break;
				// Keeps the last entry not greater than the lookup and stops at the first greater
				// one, assuming ascending order.
				default:

					for (int i = 0; i < arr.Length; i++)
					{
						if (!(arr[i] is string))
							continue;

						string v = arr[i] as string;
						if (string.Compare(l, v, true) < 0)
						{
							break;
						}
						ind = i;
					}

					break;
				// Mirror of the default mode for descending data: it stops at the first smaller
				// entry.
				case -1:

					for (int i = 0; i < arr.Length; i++)
					{
						if (!(arr[i] is string))
							continue;
						string v = arr[i] as string;
						if (string.Compare(l, v, true) > 0)
						{
							break;
						}
						ind = i;
					}


					break;
			}

			// Positions are 1-based, so a hit at index 0 returns 1.
			if (ind > -1)
				return ind + 1;

			return FORMULAERROR.NA;
		}

		//	Numeric
		switch (match)
		{
			case 0:
				for (int i = 0; i < arr.Length; i++)
				{
					// Entries that fail IsNumber are skipped in every numeric mode.
					if (!SpreadsheetUtils.IsNumber(arr[i]))
						continue;

					if (Comparer.Default.Compare(lookupVal, arr[i]) == 0)
					{
						ind = i;
						break;
					}
				}
				break;

			// Example: 25 in [10, 20, 30] sets ind to 1 at the entry 20, breaks at 30, and returns
			// 2.
			default:
				for (int i = 0; i < arr.Length; i++)
				{
					if (!SpreadsheetUtils.IsNumber(arr[i]))
						continue;

					if (Comparer.Default.Compare(lookupVal, arr[i]) < 0)
					{
						break;
					}
					ind = i;
				}
				break;

			// Example: 25 in [40, 30, 20] keeps ind 1 and breaks at 20, so it returns 2.
			case -1:
				for (int i = 0; i < arr.Length; i++)
				{
					if (!SpreadsheetUtils.IsNumber(arr[i]))
						continue;

					if (Comparer.Default.Compare(lookupVal, arr[i]) > 0)
					{
						break;
					}
					ind = i;
				}
				break;
		}

		if (ind > -1)
			return ind + 1;

		return FORMULAERROR.NA;
	}

	/// <summary>
	/// Result: removes leading and trailing spaces - excess spaces become single
	/// </summary>
	public static object CleanSpaces(object[] args, Cell Ck)
	{
		if (args.Length != 1)
			throw new BuiltInFuncException(string.Format(ResourceStrings.ahif, 1));

		object op = CoerceToTextOrValue(args[0]);
		if (op is string)
		{
			// Trim drops all surrounding whitespace, so the last character is never a space and
			// the inner scan for s[ind + 1] stops before the end.
			string s = ((string)op).Trim();

			StringBuilder res = new StringBuilder(s.Length);
			int ind = 0;

			while (ind < s.Length)
			{
				// Only the first space of a run is appended, so "a   b" becomes "a b".
				if (s[ind] == ' ')
				{
					res.Append(s[ind]);
					while (s[ind + 1] == ' ')
						ind++;
				}
				else
					res.Append(s[ind]);

				ind++;
			}

			return res.ToString();
		}

		if (op is FORMULAERROR)
			return op;

		// Non-text, non-error input is returned as given.
		return args[0];
	}

	public static object SubstituteText(object[] args, Cell Ck)
	{
		if (args.Length < 3)
			throw new BuiltInFuncException(ResourceStrings.ahid);
		if (args.Length > 4)
			throw new BuiltInFuncException(ResourceStrings.ahie);

		object text = CoerceToTextOrValue(args[0]);
		if (!(text is string))
			return FORMULAERROR.NAME;

		object oldText = CoerceToTextOrValue(args[1]);
		if (!(oldText is string))
			return FORMULAERROR.NAME;

		object newText = CoerceToTextOrValue(args[2]);
		if (!(newText is string))
			return FORMULAERROR.NAME;

		string t = (string)text;
		string o = (string)oldText;
		string n = (string)newText;

		// An occurrence number below 1 counts as missing, so every occurrence is replaced.
		int index = -1;
		if (args.Length > 3)
		{
			object i = CoerceToNumber(args[3], Ck);
			if (!(i is double))
				return FORMULAERROR.NAME;

			index = (int)(double)i;
		}

		// no occurrence given: replace all
		if (index < 1)
			return o.Length == 0 ? t : t.Replace(o, n);

		int intIndex = 0;

		// searching for required occurance of old text
		for (int c = 0; c < index; c++)
		{
			int i = t.IndexOf(o, intIndex, StringComparison.InvariantCulture);

			// whether given index is not present
			if (i == -1)
				return t.Replace(o, n);

			intIndex = i + o.Length;
		}

		// Example: "a-b-c" with "-" and occurrence 2 finds 1 and then 3, so intIndex goes 2, 4,
		// back to 3, giving "a-b+c" when n is "+".
		intIndex -= o.Length;
		t = t.Remove(intIndex, o.Length);

		return t.Insert(intIndex, n);
	}

	public static object ErrorType(object[] args, Cell Ck)
	{
		if (args.Length == 1)
		{
			object t = args[0] is OperandToken
				? ((OperandToken)args[0]).GetValue()
				: args[0];

			if (t is FORMULAERROR)
			{
				FORMULAERROR e = (FORMULAERROR)t;

				switch (e)
				{
					case FORMULAERROR.NULL:
						return 1;
					case FORMULAERROR.DIV0:
						return 2;
					case FORMULAERROR.VALUE:
						return 3;
					case FORMULAERROR.REF:
						return 4;
					case FORMULAERROR.NAME:
						return 5;
					case FORMULAERROR.NUM:
						return 6;
					case FORMULAERROR.NA:
						return 7;
				}
			}
			// Non-error arguments and error kinds not listed above give NA.
			return FORMULAERROR.NA;
		}

		throw new BuiltInFuncException(string.Format(ResourceStrings.ahif, 1));
	}

	public static object IsBlank(object[] args, Cell Ck)
	{
		if (args.Length == 1)
		{
			// Only a cell reference can be blank; a null value or an empty string in that cell
			// counts as blank, and any other argument kind gives false.
			if (args[0] is CellRefToken)
			{
				CellRefToken r = (CellRefToken)args[0];
				object val = r.Sheet[(int)r.Row, (int)r.Column].Value;
				if (val == null)
					return true;

				return ((val is string) && ((string)val == ""));
			}
			return false;
		}

		throw new BuiltInFuncException(string.Format(ResourceStrings.ahif, 1));
	}
}
