/*
 * Static helpers for GS1 DataBar encoding. Combinations computes the binomial coefficient that
 * ComputeWidths uses to turn a value into k element widths summing to n modules. ComputeCheckChar
 * feeds IsValidGtin, and both measure characters by their position in _CHECK_STRING. FormatGtin14
 * zero-pads a GTIN, either with a prefix or without its check digit. AppendPattern copies a width
 * pattern into a CodewordList forwards or backwards, so callers can chain patterns into a row.
 */
using System;
using System.Text;
using Bytescout.BarCode;

internal class DataBarEncoder
{
	static string _ALPHABET_PRIMARY = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ-. $/+%";
	static string _ALPHABET_SECONDARY = "0123456789";
	/// <summary>
	/// A check digit is a position in this string, so CHECK_CHAR gives a digit its own numeric
	/// value and a letter a value of 10 or more.
	/// </summary>
	static string _CHECK_STRING = _ALPHABET_PRIMARY;

	/// <summary>
	/// Returns C(n, k) by multiplying n down to the larger of k and n-k, and dividing by 1, 2, ...
	/// up to the smaller one. The divisions are interleaved so the running product stays small, and
	/// each is exact because a product of j consecutive integers is divisible by j!. Example C(5,
	/// 2): iff = 3, delta = 2; 5/1 = 5, then 5*4/2 = 10.
	/// </summary>
	internal static int Combinations (int n, int k)
	{
		int delta, iff;
		int value = 1;
		if (k <= n / 2)
		{
			iff = n - k;
			delta = k;
		}
		else
		{
			iff = k;
			delta = n - k;
		}
		int j = 1;
		for (int index = n; index > iff; index--)
		{
			value *= index;
			if (j <= delta)
			{
				value /= j;
				j++;
			}
		}
		while (j <= delta)
		{
			value /= j;
			j++;
		}
		return value;
	}
	/// <summary>
	/// Splits n modules into k widths and picks the pattern numbered value among the allowed ones.
	/// For each element but the last it tries widths 1, 2, ... and subtracts how many patterns
	/// start with that width, stopping when value goes negative; the last element takes the rest,
	/// so the widths always sum to n.
	/// </summary>
	internal static int[] ComputeWidths (int value, int n, int k, int max, bool noNarrow)
	{
		int elements = 0;
		int[] widths = (new int[k]);
		for (int bit = 0; bit < k - 1; bit++)
		{
			// The bit stays set while the current element is one module wide and is cleared once
			// it grows, so elements == 0 means every element placed so far is wider than one
			// module.
			elements |= 1 << bit;
			int widthFinderPatterns;
			int currentBarSigDissSum;
			int currBarWidth = 1;
			while (true)
			{
				widthFinderPatterns = Combinations(n - currBarWidth - 1, k - bit - 2);
				// When noNarrow is false and no element so far is one module wide, this removes
				// the patterns whose remaining elements are all at least two modules, i.e.
				// patterns with no one-module element.
				if (!noNarrow && elements == 0 && (n - currBarWidth - (k - bit - 1)) >= (k - bit - 1))
				{
					widthFinderPatterns -= Combinations(n - currBarWidth - (k - bit), k - bit - 2);
				}
				if (k - bit - 1 > 1)
				{
					currentBarSigDissSum = 0;
					// Patterns in which a later element would exceed max are subtracted from the
					// count.
					for (int i = n - currBarWidth - (k - bit - 2); i > max; i--)
					{
						currentBarSigDissSum += Combinations(n - currBarWidth - i - 1,
													k - bit - 3);
					}
					widthFinderPatterns -= currentBarSigDissSum * (k - 1 - bit);
				}
				else
				{
					if ((n - currBarWidth) > max)
					{
						widthFinderPatterns -= 1;
					}
				}
				value -= widthFinderPatterns;
				if (value < 0)
				{
					break;
				}
				elements &= ~(1 << bit);
				currBarWidth += 1;
			}
			// Undoes the subtraction that overshot, leaving value as the index among patterns
			// starting with this width; the remaining modules go to the next element.
			value += widthFinderPatterns;
			n -= currBarWidth;
			widths[bit] = currBarWidth;
		}
		widths[k - 1] = n;
		return widths;
	}

	internal static string PrimaryAlphabet { get { return _ALPHABET_PRIMARY; } }
	internal static string SecondaryAlphabet { get { return _ALPHABET_SECONDARY; } }

	static int CHECK_CHAR(char ch)
	{
		int result = _CHECK_STRING.IndexOf(ch);
		if (result == -1)
		{
			throw new BarcodeException(ResourceStrings.GetString("Barcode_27"));
		}
		return result;
	}
	/// <summary>
	/// Weights run from the rightmost character: 3, 1, 3, ... The result raises the sum to the next
	/// multiple of ten, so j is 0 to 9 and indexes a digit. Example "123": 3*3 + 2 + 1*3 = 14, next
	/// multiple 20, check '6'.
	/// </summary>
	internal static char ComputeCheckChar(string s) // GS1 mod 10 checksum method
	{
		int sum = 0;
		int last = s.Length - 1;
		for (int i = 0; i < s.Length; i++)
		{
			if ((i % 2) != 0)
			{
				sum += CHECK_CHAR(s[last - i]);
			}
			else
			{
				sum += CHECK_CHAR(s[last - i]) * 3;
			}
		}
		int j = (int)(Math.Ceiling((double)sum / 10.0) * 10) - sum;
		return _CHECK_STRING[j];
	}

	internal static bool IsValidGtin(string text)
	{
		//Strip Off Leading (01)
		if (text.IndexOf("(01)") == 0)
		{
			text = text.Substring(4);
		}
		// Check for 1 to 14 Chars
		if (text.Length == 0 || text.Length > 14)
		{
			return false;
		}
		// Any character outside _CHECK_STRING returns false here before ComputeCheckChar runs, so
		// CHECK_CHAR's exception is not reached from this method.
		for (int i = 0; i < text.Length; i++)
		{
			if (_CHECK_STRING.IndexOf(text[i]) == -1)
			{
				return false;
			}
		}
		// Check for Valid Mod 10 Checksum
		char checksum = ComputeCheckChar(text.Substring(0, text.Length - 1));
		if (text[text.Length - 1] != checksum)
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// Left-pads with zeros to 14 characters; longer input is left as is. With app, all 14
	/// characters get a "(01)" prefix; otherwise the last character is dropped. Example "12345":
	/// padded to "00000000012345", and app false gives "0000000001234".
	/// </summary>
	internal static string FormatGtin14(string chkStr, bool app)
	{
		StringBuilder check = new StringBuilder(chkStr);
		while (check.ToString().Length < 14)
			check.Insert(0, new char[] {'0'});
		string checkstr = check.ToString();
		if (app)
			return "(01)" + checkstr;
		return checkstr.Substring(0, checkstr.Length - 1);
	}

	/// <summary>
	/// Reversed adds the pattern last element first; the row builders use this for the right-hand
	/// patterns and CheckPatternB.
	/// </summary>
	internal static void AppendPattern(CodewordList list, int[] pattern, bool reversed)
	{
		if (!reversed)
		{
			for (int i = 0; i < pattern.Length; i++)
			{
				list.Add(pattern[i]);
			}
		}
		else
		{
			for (int i = pattern.Length - 1; i >= 0; i--)
			{
				list.Add(pattern[i]);
			}
		}
	}
}
