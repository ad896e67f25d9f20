/// <summary>
/// Arabic joining behaviour of a character: dual-joining letters connect on both sides,
/// right-joining letters (alef, dal, reh, waw...) only to the letter before them.
/// </summary>
internal static class CharClassifier2
{
	private const string RightJoining = "\u0622\u0623\u0624\u0625\u0627\u0629\u062F\u0630\u0631\u0632\u0648\u0671\u0672\u0673\u0675\u0676\u0677\u0688\u0689\u068A\u068B\u068C\u068D\u068E\u068F\u0690\u0691\u0692\u0693\u0694\u0695\u0696\u0697\u0698\u0699\u06C0\u06C3\u06C4\u06C5\u06C6\u06C7\u06C8\u06C9\u06CA\u06CB\u06CD\u06CF\u06D2\u06D3\u06D5";

	private static bool IsArabicLetter(char c)
	{
		return (c >= '\u0620' && c <= '\u064A') || (c >= '\u066E' && c <= '\u06D5') || c == '\u0640';
	}

	internal static bool CanJoinNext(char c)
	{
		return IsArabicLetter(c) && c != '\u0621' && RightJoining.IndexOf(c) < 0;
	}

	internal static bool CanJoinPrevious(char c)
	{
		return IsArabicLetter(c) && c != '\u0621';
	}
}
