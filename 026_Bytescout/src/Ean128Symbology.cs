/*
 * Turns bracketed GS1-128 style text such as "(01)1234567" into Code 128 marker text and then into
 * numeric code values. The EncodedData setter stores the input. EncodeCode128 splits it at each
 * '(' and removes the brackets through ApplicationIdentifierApplyConstraints. The private
 * GetEncodedText then picks alphabets A, B or C and inserts the switch markers. ToCodeValues
 * replays those markers to turn the text into numbers. The current alphabet is carried by ref
 * across fields, so each field starts in whatever set the previous one ended in.
 */
using System;
using System.Text;
using Bytescout.BarCode;
using Bytescout.BarCode.Internal;

internal class Ean128Symbology : Code128Encoder
{
	public Ean128Symbology()
	{
		symbologyType = TrueSymbologyType.EAN128;
	}

	public Ean128Symbology(BarcodeSymbology symbology)
		: base(symbology)
	{
		symbologyType = TrueSymbologyType.EAN128;
	}

	public override bool ValidateData(string text, bool addGlobalID)
	{
		if (text.Length == 0)
		{
			return false;
		}

		CodewordList bracketPositions = new CodewordList();
		CodewordList closeBracketPositions = new CodewordList();
		bool hasApplicationIdentifiers = Code128Helper.IsEan128TextWithApplicationIdentifiers(text, bracketPositions, closeBracketPositions);
		// Check digits are wanted only when the text has application identifiers and exactly one
		// opening bracket.
		bool addCheckDigits = (AddChecksum || addGlobalID) && hasApplicationIdentifiers && bracketPositions.Count == 1;

		return IsAutoSet(ApplicationIdentifierApplyConstraints(text, addCheckDigits));
	}

	public override string EncodedData
	{
		get
		{
			return base.EncodedData;
		}
		set
		{
			// detect format
			bool hasBrackets = false;
			for (int i = 0; i < value.Length; i++)
			{
				if (value[i] == '(')
				{
					hasBrackets = true;
					break;
				}
			}

			// Input that has at least one '(' is stored as given; any other input is first passed
			// through TextUtils.GetValueWithClosedBrackets.
			if (hasBrackets)
			{
				base.EncodedData = value;
				return;
			}
			base.EncodedData = TextUtils.GetValueWithClosedBrackets(value);
		}
	}
	
	/// <summary>
	/// Splitting on both brackets drops them and glues identifier and data together, so
	/// "(01)1234567" yields "01" followed by "1234567".
	/// </summary>
	private string ApplicationIdentifierApplyConstraints(string text, bool addGlobalID)
	{
		string[] tokens = text.Split(new char[] { '(', ')' });
		StringBuilder sb = new StringBuilder();
		foreach(string token in tokens)
		{
			
			string s = token;
			if(s.Length > 0)
			{
				sb.Append(s);

				// The flag turns true as soon as a non-digit appears, so the check character below
				// is appended only to all-digit tokens of length 7, 11, 13 or 17.
				bool tokenIsDigits = false;
				for(int i = 0; i < s.Length; i++)
				{
					if(!Char.IsDigit(s[i]))
					{
						tokenIsDigits = true;
						break;
					}
				}
				if(addGlobalID)
				{
					if(s.Length == 7 && !tokenIsDigits)
						{
							sb.Append(GetEAN128CheckSum(s));
						}
						if(s.Length == 11 && !tokenIsDigits)
						{
							sb.Append(GetEAN128CheckSum(s));
						}
						if(s.Length == 13 && !tokenIsDigits)
						{
							sb.Append(GetEAN128CheckSum(s));
						}
						if(s.Length == 17 && !tokenIsDigits)
						{
							sb.Append(GetEAN128CheckSum(s));
						}
				}
			}
		}		

		return sb.ToString();
	}
	
	/// <summary>
	/// Weights are 3 at even indexes and 1 at odd ones, and the result rounds the sum up to the
	/// next multiple of ten. For "1234560", the even-index digits 1+3+5+0 give 27 and the odd-index
	/// digits 2+4+6 give 12, so the sum is 39. That gives sum2 = 4, and index 40-39 = 1 of
	/// ValidDataCharacters is returned. A sum already divisible by ten returns '0'.
	/// </summary>
	private char GetEAN128CheckSum(string s)
	{
		int sum = 0;
		for (int i = 0; i < s.Length; i++)
		{
			int digit = ValidDataCharacters.IndexOf(s[i]);
			if ((i % 2) == 0)
			{
				sum += digit * 3;
			}
			else
			{
				sum += digit;
			}
		}

		if(sum % 10 == 0)
		{
			return '0';
		}
		else
		{
			int sum2 = (sum / 10) + 1;
			return ValidDataCharacters[((sum2  * 10) - sum)];
		}
	}

	public override string GetAllowedCharsHint()
	{
		return ResourceStrings.GetString("", 62087) +
			ResourceStrings.GetString("", 62031) +
			ResourceStrings.GetString("", 60149) +
			ResourceStrings.GetString("", 61197);
	}

	protected override string GetDefaultData()
	{
		return ResourceStrings.GetString("", 60130);
	}

	public override string GetEncodedText(bool addGlobalID)
	{
		// With the flag set, the stored text is returned without any Code 128 encoding.
		if (addGlobalID)
		{
			return EncodedData;
		}
		return EncodeCode128(EncodedData);
	}
	
	protected string EncodeCode128(string text)
	{
		StringBuilder sb = new StringBuilder();
		sb.Append('ë');
		sb.Append('à');

		Code128Alphabet curAlphabet = Code128Alphabet.C;
		CodewordList bracketPositions = new CodewordList();
		CodewordList closeBracketPositions = new CodewordList();
		// The call fills bracketPositions. Without identifiers, only the two leading marker
		// characters are returned.
		bool hasApplicationIdentifiers = Code128Helper.IsEan128TextWithApplicationIdentifiers(text, bracketPositions, closeBracketPositions);
		if (!hasApplicationIdentifiers)
		{
			return sb.ToString();
		}

		const char separator = 'à';
		bool separatorIsAdded = false;
		bool addCheckDigits = AddChecksum;
		for (int i = 0; i < bracketPositions.Count; i++)
		{
			int openPosition = bracketPositions[i];
			// Each field runs from its '(' up to the next '(' or to the end of the text.
			int closePosition = text.Length;
			if (i != bracketPositions.Count - 1)
			{
				closePosition = bracketPositions[i + 1];
			}
			bool addSeparator = false;

			// The two characters after '(' are compared against
			// Code128Helper.ApplicationIdentifiers. When no entry matches, the next field is
			// preceded by the 'à' separator. A trailing separator is never written, because it is
			// emitted only at the start of the following field.
			string appnIdentifier = text.Substring(openPosition + 1, 2);
			for (int j = 0; j < Code128Helper.ApplicationIdentifiers.Length; j++)
			{
				string s = Code128Helper.ApplicationIdentifiers[j];
				if (appnIdentifier == s)
				{
					addSeparator = true;
				}
			}

			string sAppData = text.Substring(openPosition, closePosition - openPosition);
			if (separatorIsAdded)
			{
				sb.Append(separator);
				separatorIsAdded = false;
			}
			sb.Append(GetEncodedText(ApplicationIdentifierApplyConstraints(sAppData, addCheckDigits), ref curAlphabet));
			if (!addSeparator)
			{
				separatorIsAdded = true;
			}
		}
		return sb.ToString();
	}

	private string GetEncodedText(string text, ref Code128Alphabet curAlphabet)
	{
		StringBuilder sb = new StringBuilder();

		// get encoded text

		int i = 0;
		while (i < text.Length)
		{
			Code128Alphabet cA = curAlphabet;

			if (cA == Code128Alphabet.C)
			{
				// Only an even count of digits is copied as pairs. For "12345A" in set C, "1234"
				// is copied, and ChooseCodeSet then decides how to continue from "5A".
				int digitsStartPosition = CountLeadingDigits(text, i);
				int digits = digitsStartPosition - digitsStartPosition % 2;
				for (int j = 0; j < digits; j++)
				{
					sb.Append(text[i]);
					i++;
				}

				if (i == text.Length) // last symbols were double digits
				{
					continue;
				}

				curAlphabet = ChooseCodeSet(text, i);
				if (curAlphabet == Code128Alphabet.A)
				{
					sb.Append('å');
				}
				else
				{
					sb.Append('¸');
				}
				continue;
			}

			if (curAlphabet == Code128Alphabet.A || curAlphabet == Code128Alphabet.B)
			{
				// A run of at least four digits switches to C. When the run is odd, one digit is
				// first emitted in the current set so that C receives whole pairs.
				if (CountLeadingDigits(text, i) >= 4)
				{
					if (CountLeadingDigits(text, i) % 2 == 1)
					{
						sb.Append(text[i]);
						i++;
					}
					sb.Append('æ');
					curAlphabet = Code128Alphabet.C;
					continue;
				}
			}


			if (curAlphabet == Code128Alphabet.B && IsCodeAChar(text[i]))
			{
				// A single opposite-set character that sits between two characters of the current
				// set gets the 'ä' one-character marker instead of a full switch.
				if (i < text.Length - 2 && IsExtendedChar(text[i + 1]) && IsCodeAChar(text[i + 2]))
				{
					sb.Append('ä');
					sb.Append(text[i]);
					i++;
				}
				else
				{
					sb.Append('å');
					curAlphabet = Code128Alphabet.A;
				}
				continue;
			}

			if (curAlphabet == Code128Alphabet.A && IsExtendedChar(text[i]))
			{
				if (i < text.Length - 2 && IsCodeAChar(text[i + 1]) && IsExtendedChar(text[i + 2]))
				{
					sb.Append('ä');
					sb.Append(text[i]);
					i++;
				}
				else
				{
					sb.Append('¸');
					curAlphabet = Code128Alphabet.B;
				}
				continue;
			}

			// not changing alphabet and not two digits
			sb.Append(text[i]);

			i++;
		}

		return sb.ToString();
	}

	protected override Code128Alphabet ChooseCodeSet(string s, int position)
	{
		int digitsCount = CountLeadingDigits(s, position); // count of digits in a row
		// A nonzero even run of digits selects C. Otherwise the set whose next needed index lies
		// further ahead is chosen.
		if (digitsCount != 0 && digitsCount % 2 == 0)
		{
			return Code128Alphabet.C;
		}

		return FindNextSetAIndex(s, position) > FindNextSetBIndex(s, position) 
			? Code128Alphabet.A : Code128Alphabet.B;
	}

	protected override int[] ToCodeValues(string s)
	{
		int[] w = new int[s.Length];

		Code128Alphabet ca;

		// Decoding starts in C, matching the 'ë' marker that begins EncodeCode128 output.
		ca = Code128Alphabet.C;

		w[0] = GetCodeValue('ë', ca);
		w[1] = GetCodeValue('à', ca);
		int i = 1;
		bool changedAlphabet = false;

		string chr;
		for (int j = i; j < s.Length; j++)
		{
			bool special = false;
			switch (s[j])
			{
				case 'å':
					special = true;
					w[i] = GetCodeValue(s[j], ca);
					ca = Code128Alphabet.A;
					break;
				case '¸':
					special = true;
					w[i] = GetCodeValue(s[j], ca);
					ca = Code128Alphabet.B;
					break;
				case 'æ':
					special = true;
					w[i] = GetCodeValue(s[j], ca);
					ca = Code128Alphabet.C;
					break;
				case 'ä':
					special = true;
					w[i] = GetCodeValue(s[j], ca);
					// The 'ä' marker flips between A and B for the next data character only. The
					// changedAlphabet flag restores the previous set after that character.
					if (ca == Code128Alphabet.A)
					{
						ca = Code128Alphabet.B;
						changedAlphabet = true;
					}
					else
					{
						ca = Code128Alphabet.A;
						changedAlphabet = true;
					}
					break;
				case 'à':
					special = true;
					w[i] = GetCodeValue('à', ca);
					break;
			}

			if(!special)
			{
				if(ca == Code128Alphabet.C)
				{
					// In set C, two digit characters form one code value, for example "07" becomes
					// 7, and j skips the second digit.
					chr = s.Substring(j, 2);
					w[i] = Convert.ToInt16(chr);
					j++;
				}
				else
				{
					w[i] = GetCodeValue(s[j], ca);
				}
				if (changedAlphabet)
				{
					if (ca == Code128Alphabet.A)
					{
						ca = Code128Alphabet.B;
					}
					else
					{
						ca = Code128Alphabet.A;
					}
					changedAlphabet = false;
				}
			}

			i++;
		}
		// Digit pairs and markers make fewer values than characters, so the array is trimmed to
		// the i values actually written.
		if (i < s.Length)
		{
			int[] w2 = new int[i];
			for (int j = 0; j < i; j++)
			{
				w2[j] = w[j];
			}
			return w2;
		}
		return w;
	}
}
