using System.Text;

/// <summary>
/// GS1 application identifier (AI) syntax: "(AI)data(AI)data…" as used by GS1-128 and the GS1 2D symbologies.
/// </summary>
internal static class Code128Helper
{
	/// <summary>
	/// AI prefixes of predefined length (GS1 General Specifications): no FNC1 separator follows their data.
	/// </summary>
	public static readonly string[] ApplicationIdentifiers = new string[] {
		"00", "01", "02", "03", "04", "11", "12", "13", "14", "15", "16", "17", "18", "19", "20",
		"31", "32", "33", "34", "35", "36", "41" };

	/// <summary>
	/// True when the text is a sequence of "(digits)data" groups; collects the positions of the brackets.
	/// </summary>
	public static bool IsEan128TextWithApplicationIdentifiers(string text, CodewordList openBrackets, CodewordList closeBrackets)
	{
		if (text.Length == 0 || text[0] != '(')
			return false;

		int i = 0;
		while (i < text.Length)
		{
			if (text[i] != '(')
				return false;

			int close = text.IndexOf(')', i);
			if (close < i + 3 || close > i + 5)
				return false;

			for (int j = i + 1; j < close; j++)
			{
				if (!char.IsDigit(text[j]))
					return false;
			}

			openBrackets.Add(i);
			closeBrackets.Add(close);

			int next = text.IndexOf('(', close);
			if (next == close + 1)
				return false;

			i = next == -1 ? text.Length : next;
		}

		return true;
	}

	public static bool IsGS1Text(string text)
	{
		return IsEan128TextWithApplicationIdentifiers(text, new CodewordList(), new CodewordList());
	}

	/// <summary>
	/// "(01)…(10)…" to the element string: brackets dropped, GS (FNC1) after fields of variable length, or
	/// between all fields when <paramref name="separateAll"/> is set.
	/// </summary>
	public static string ToGS1ElementString(string text, bool separateAll)
	{
		CodewordList open = new CodewordList();
		CodewordList close = new CodewordList();
		if (!IsEan128TextWithApplicationIdentifiers(text, open, close))
			return text;

		StringBuilder sb = new StringBuilder();
		for (int i = 0; i < open.Count; i++)
		{
			string ai = text.Substring(open[i] + 1, close[i] - open[i] - 1);
			int end = i + 1 < open.Count ? open[i + 1] : text.Length;
			sb.Append(ai);
			sb.Append(text, close[i] + 1, end - close[i] - 1);

			if (i + 1 < open.Count && (separateAll || System.Array.IndexOf(ApplicationIdentifiers, ai.Substring(0, 2)) == -1))
				sb.Append('\u001d');
		}

		return sb.ToString();
	}
}

/// <summary>
/// Text helpers of the GS1 symbologies.
/// </summary>
internal static class TextUtils
{
	/// <summary>
	/// Puts the application identifiers of an element string (no brackets; GS between variable fields) in brackets.
	/// A value that does not start with a known AI is returned unchanged.
	/// </summary>
	public static string GetValueWithClosedBrackets(string value)
	{
		StringBuilder sb = new StringBuilder();
		int i = 0;

		while (i < value.Length)
		{
			if (value.Length - i < 2 || !char.IsDigit(value[i]) || !char.IsDigit(value[i + 1]))
				return value;

			string prefix = value.Substring(i, 2);
			int aiLength = GetIdentifierLength(prefix);
			int dataLength = GetPredefinedDataLength(prefix);

			if (i + aiLength > value.Length)
				return value;

			sb.Append('(').Append(value, i, aiLength).Append(')');
			i += aiLength;

			int end;
			if (dataLength > 0)
			{
				end = System.Math.Min(i + dataLength, value.Length);
			}
			else
			{
				end = value.IndexOf('\u001d', i);
				if (end == -1)
					end = value.Length;
			}

			sb.Append(value, i, end - i);
			i = end < value.Length && value[end] == '\u001d' ? end + 1 : end;
		}

		return sb.ToString();
	}

	private static int GetIdentifierLength(string prefix)
	{
		int n = int.Parse(prefix);
		if (n >= 31 && n <= 36)
			return 4;
		if ((n >= 23 && n <= 25) || (n >= 40 && n <= 42))
			return 3;
		if (n >= 70 && n <= 89)
			return 4;
		return 2;
	}

	private static int GetPredefinedDataLength(string prefix)
	{
		switch (prefix)
		{
			case "00": return 18;
			case "01": case "02": case "03": return 14;
			case "04": return 16;
			case "20": return 2;
			case "41": return 13;
		}

		int n = int.Parse(prefix);
		if (n >= 11 && n <= 19)
			return 6;
		if (n >= 31 && n <= 36)
			return 6;
		return 0;
	}
}
