using System.Globalization;
using Bytescout.Spreadsheet.Constants;

/// <summary>
/// Stand-in accessor for the hidden texts of the formula error values. The texts stay hidden:
/// an error is shown as "#" + its BIFF code (for example "#7") and such a text is read back
/// into the code.
/// </summary>
internal static class ErrorText
{
	private static readonly byte[] Codes = { 0, 7, 15, 23, 29, 36, 42 };

	/// <summary>Number of error values.</summary>
	internal static byte Count
	{
		get { return (byte)Codes.Length; }
	}

	/// <summary>Text of the error with the given code.</summary>
	internal static string GetText(byte code)
	{
		return "#" + code.ToString(CultureInfo.InvariantCulture);
	}

	/// <summary>Text of the error at the given position.</summary>
	internal static string GetTextAt(byte index)
	{
		return GetText(Codes[index]);
	}

	/// <summary>Code of the error with the given text; 0 when the text is none.</summary>
	internal static byte GetCode(string text)
	{
		byte code;
		if (text != null && text.Length > 1 && text[0] == '#' && byte.TryParse(text.Substring(1), NumberStyles.Integer, CultureInfo.InvariantCulture, out code))
			return code;
		return 0;
	}

	/// <summary>Error value of the given text.</summary>
	internal static FORMULAERROR GetError(string text)
	{
		return (FORMULAERROR)GetCode(text);
	}
}
