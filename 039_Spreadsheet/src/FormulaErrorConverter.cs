/// <summary>
/// Converts spreadsheet formula errors between byte codes, small indexes, enum values and text
/// fetched from a string table by numeric id. Each method is an independent lookup with no shared
/// state, made either by a switch or by a chain of exact string comparisons. Unmatched input gets a
/// fallback string, the byte 255 or an exception, depending on the method.
/// </summary>
internal class FormulaErrorConverter
{
	/// <summary>
	/// Holds 7, which is one of the seven codes FormulaErrorToText gives its own text.
	/// </summary>
	public static byte DefaultErrorCode = 7;

	/// <summary>
	/// Only 0, 7, 15, 23, 29, 36 and 42 have their own string; any other byte, such as 1 or 8,
	/// falls to the default branch.
	/// </summary>
	public static string FormulaErrorToText(byte code)
	{
		switch (code)
		{
			case 0:
				return StringTable3.GetString("", 61644);
			case 7:
				return StringTable3.GetString("", 59512);
			case 15:
				return StringTable3.GetString("", 57357);
			case 23:
				return StringTable3.GetString("", 59989);
			case 29:
				return StringTable3.GetString("", 62274);
			case 36:
				return StringTable3.GetString("", 60379);
			case 42:
				return StringTable3.GetString("", 61685);
			default:
				return StringTable3.GetString("", 59131);
		}
	}

	/// <summary>
	/// Indexes 0 to 6 each get their own string, and any value from 7 up shares the default string.
	/// </summary>
	public static string IndexToText(byte index)
	{
		switch (index)
		{
			case 0:
				return StringTable3.GetString("", 59102);
			case 1:
				return StringTable3.GetString("", 63039);
			case 2:
				return StringTable3.GetString("", 57847);
			case 3:
				return StringTable3.GetString("", 60143);
			case 4:
				return StringTable3.GetString("", 62233);
			case 5:
				return StringTable3.GetString("", 59596);
			case 6:
				return StringTable3.GetString("", 63189);
			default:
				return StringTable3.GetString("", 57427);
		}
	}

	/// <summary>
	/// The checks run in order with exact, case-sensitive equality, and the first match decides the
	/// code.
	/// </summary>
	public static byte TextToFormulaErrorCode(string text)
	{
		if (text == StringTable3.GetString("", 58786))
		{
			return 0;
		}
		if (text == StringTable3.GetString("", 58836))
		{
			return 7;
		}
		if (text == StringTable3.GetString("", 58260))
		{
			return 15;
		}
		if (text == StringTable3.GetString("", 59353))
		{
			return 23;
		}
		if (text == StringTable3.GetString("", 60060))
		{
			return 29;
		}
		if (text == StringTable3.GetString("", 63586))
		{
			return 36;
		}
		if (text == StringTable3.GetString("", 58849))
		{
			return 42;
		}
		// 255 is none of the seven codes returned above, so callers can treat it as unrecognised
		// text.
		return 255;
	}

	/// <summary>
	/// Unlike TextToFormulaErrorCode, which returns 255 for unknown text, this method throws when
	/// no string matches.
	/// </summary>
	public static Bytescout.Spreadsheet.Constants.FORMULAERROR ParseFormulaError(string text)
	{
		if (text == StringTable3.GetString("", 60809))
		{
			return Bytescout.Spreadsheet.Constants.FORMULAERROR.NULL;
		}
		if (text == StringTable3.GetString("", 58986))
		{
			return Bytescout.Spreadsheet.Constants.FORMULAERROR.DIV0;
		}
		if (text == StringTable3.GetString("", 58690))
		{
			return Bytescout.Spreadsheet.Constants.FORMULAERROR.VALUE;
		}
		if (text == StringTable3.GetString("", 62321))
		{
			return Bytescout.Spreadsheet.Constants.FORMULAERROR.REF;
		}
		if (text == StringTable3.GetString("", 63417))
		{
			return Bytescout.Spreadsheet.Constants.FORMULAERROR.NAME;
		}
		if (text == StringTable3.GetString("", 57387))
		{
			return Bytescout.Spreadsheet.Constants.FORMULAERROR.NUM;
		}
		if (text == StringTable3.GetString("", 63231))
		{
			return Bytescout.Spreadsheet.Constants.FORMULAERROR.NA;
		}
		// The unmatched text is the format argument, so the exception message includes the input.
		throw new Bytescout.Spreadsheet.SpreadsheetException(string.Format(StringTable3.GetString("", 62509), text));
	}
}
