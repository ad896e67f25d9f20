internal class FormulaErrorConverter
{
	public static byte DefaultErrorCode = 7;

	public static string FormulaErrorToText(byte code)
	{
		switch (code)
		{
			case 0:
				return StringTable3.aorw("", 61644);
			case 7:
				return StringTable3.aorw("", 59512);
			case 15:
				return StringTable3.aorw("", 57357);
			case 23:
				return StringTable3.aorw("", 59989);
			case 29:
				return StringTable3.aorw("", 62274);
			case 36:
				return StringTable3.aorw("", 60379);
			case 42:
				return StringTable3.aorw("", 61685);
			default:
				return StringTable3.aorw("", 59131);
		}
	}

	public static string IndexToText(byte index)
	{
		switch (index)
		{
			case 0:
				return StringTable3.aorw("", 59102);
			case 1:
				return StringTable3.aorw("", 63039);
			case 2:
				return StringTable3.aorw("", 57847);
			case 3:
				return StringTable3.aorw("", 60143);
			case 4:
				return StringTable3.aorw("", 62233);
			case 5:
				return StringTable3.aorw("", 59596);
			case 6:
				return StringTable3.aorw("", 63189);
			default:
				return StringTable3.aorw("", 57427);
		}
	}

	public static byte TextToFormulaErrorCode(string text)
	{
		if (text == StringTable3.aorw("", 58786))
		{
			return 0;
		}
		if (text == StringTable3.aorw("", 58836))
		{
			return 7;
		}
		if (text == StringTable3.aorw("", 58260))
		{
			return 15;
		}
		if (text == StringTable3.aorw("", 59353))
		{
			return 23;
		}
		if (text == StringTable3.aorw("", 60060))
		{
			return 29;
		}
		if (text == StringTable3.aorw("", 63586))
		{
			return 36;
		}
		if (text == StringTable3.aorw("", 58849))
		{
			return 42;
		}
		return 255;
	}

	public static Bytescout.Spreadsheet.Constants.FORMULAERROR ParseFormulaError(string text)
	{
		if (text == StringTable3.aorw("", 60809))
		{
			return Bytescout.Spreadsheet.Constants.FORMULAERROR.NULL;
		}
		if (text == StringTable3.aorw("", 58986))
		{
			return Bytescout.Spreadsheet.Constants.FORMULAERROR.DIV0;
		}
		if (text == StringTable3.aorw("", 58690))
		{
			return Bytescout.Spreadsheet.Constants.FORMULAERROR.VALUE;
		}
		if (text == StringTable3.aorw("", 62321))
		{
			return Bytescout.Spreadsheet.Constants.FORMULAERROR.REF;
		}
		if (text == StringTable3.aorw("", 63417))
		{
			return Bytescout.Spreadsheet.Constants.FORMULAERROR.NAME;
		}
		if (text == StringTable3.aorw("", 57387))
		{
			return Bytescout.Spreadsheet.Constants.FORMULAERROR.NUM;
		}
		if (text == StringTable3.aorw("", 63231))
		{
			return Bytescout.Spreadsheet.Constants.FORMULAERROR.NA;
		}
		throw new Bytescout.Spreadsheet.SpreadsheetException(string.Format(StringTable3.aorw("", 62509), text));
	}
}
