using System.Globalization;
using System.Text;

/// <summary>
/// Helpers for right-to-left and complex text: direction of a text run, combining marks,
/// visual reordering and mirroring of brackets, and Hebrew presentation forms.
/// </summary>
internal static class TextUtil
{
	internal enum CharKind
	{
		LeftToRight,
		RightToLeft,
		Mixed,
	}

	internal static bool IsRightToLeft(char c)
	{
		return (c >= '\u0590' && c <= '\u08FF') || (c >= '\uFB1D' && c <= '\uFDFF') || (c >= '\uFE70' && c <= '\uFEFF');
	}

	internal static bool IsCombiningMark(char c)
	{
		UnicodeCategory category = CharUnicodeInfo.GetUnicodeCategory(c);
		return category == UnicodeCategory.NonSpacingMark || category == UnicodeCategory.EnclosingMark;
	}

	internal static CharKind GetTextKind(string text)
	{
		bool rightToLeft = false;
		bool leftToRight = false;
		foreach (char c in text)
		{
			if (IsRightToLeft(c))
				rightToLeft = true;
			else if (char.IsLetter(c))
				leftToRight = true;
		}
		if (rightToLeft && leftToRight)
			return CharKind.Mixed;
		return rightToLeft ? CharKind.RightToLeft : CharKind.LeftToRight;
	}

	internal static bool HasComplexChars(string text)
	{
		foreach (char c in text)
		{
			if (IsRightToLeft(c) || IsCombiningMark(c))
				return true;
		}
		return false;
	}

	internal static int GetDisplayLength(string text)
	{
		int count = 0;
		foreach (char c in text)
		{
			if (!IsCombiningMark(c))
				count++;
		}
		return count;
	}

	internal static string RemoveMarks(string text)
	{
		StringBuilder builder = new StringBuilder(text.Length);
		foreach (char c in text)
		{
			if (!IsCombiningMark(c))
				builder.Append(c);
		}
		return builder.ToString();
	}

	/// <summary>
	/// Reverses the text for visual order; combining marks stay after their base character.
	/// </summary>
	internal static string ReverseText(string text)
	{
		StringBuilder builder = new StringBuilder(text.Length);
		int end = text.Length;
		while (end > 0)
		{
			int start = end - 1;
			while (start > 0 && IsCombiningMark(text[start]))
				start--;
			builder.Append(text, start, end - start);
			end = start;
		}
		return builder.ToString();
	}

	internal static string MirrorText(string text)
	{
		const string pairs = "()[]{}<>";
		char[] chars = text.ToCharArray();
		for (int i = 0; i < chars.Length; i++)
		{
			int index = pairs.IndexOf(chars[i]);
			if (index >= 0)
				chars[i] = pairs[index ^ 1];
		}
		return new string(chars);
	}

	/// <summary>
	/// Hebrew text gets its presentation forms; other scripts need a shaping engine (Windows
	/// Uniscribe) that is not here and are returned as they are.
	/// </summary>
	internal static string ApplyLigatures(string text, bool visualOrder)
	{
		bool hebrew = false;
		foreach (char c in text)
		{
			if (HebrewShaper.IsHebrewLetter(c))
				hebrew = true;
		}
		if (!hebrew)
			return text;
		char[] destination = new char[text.Length * 2];
		int length = HebrewShaper.ShapeHebrew(text.ToCharArray(), 0, text.Length, destination, 0, destination.Length, 0);
		return length > 0 ? new string(destination, 0, length) : text;
	}
}
