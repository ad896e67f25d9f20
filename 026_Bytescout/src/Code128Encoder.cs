/*
 * Turns the stored data into Code 128 bars. GetEncodedText builds a string of data characters
 * mixed with private marker characters for start codes, code-set switches and shifts. In Auto mode
 * EncodeSegments chooses the code sets; otherwise a single start marker for the configured set is
 * put in front. ToCodeValues walks that string, tracks the active set and maps each marker,
 * character or set-C pair to a numeric value. BuildBarRectangles then lays out the pattern of each
 * value, a mod 103 checksum, the stop pattern and a closing bar into barRectangles, using the
 * character tables held in instance fields.
 */
using Bytescout.BarCode;
using Bytescout.BarCode.Internal;
using System;
using System.Drawing;
using System.Text;

internal class Code128Encoder : BarcodeSymbology
{
	/// <summary>
	/// Relies on the field initializers for the character tables and patterns; unlike the copying
	/// constructor it does not reassign them.
	/// </summary>
	public Code128Encoder() : base(TrueSymbologyType.Code128)
	{
	}

	/// <summary>
	/// The function markers are static fields rather than constants, so they are set here; this
	/// runs before any instance exists, so the instance table initializers that list them see the
	/// assigned values.
	/// </summary>
	static Code128Encoder()
	{
		Function1Code = 'á';
		Function2Code = 'â';
		Function3Code = 'ã';
	}

	/// <summary>
	/// The base constructor copies settings from source; afterwards every lookup table and the
	/// pattern set is rebuilt here, so none of them are taken from source.
	/// </summary>
	public Code128Encoder(BarcodeSymbology source) : base(source, TrueSymbologyType.Code128)
	{
		this.ValidDataCharacters = ResourceStrings.akef(" !\"#$%&'()*+,-./0123456789:;<=>?@ABCDEFGHIJKLMNOPQRSTUVWXYZ[\\]^_", 59401);
		this.ExtendedCharacters = ResourceStrings.akef("0123456789", 63653);
		// The position of each marker in this table fixes its value: GetCodeValue returns 96 plus
		// the index when encoding in set A. For example the start marker 'è' at index 7 gives 103,
		// and the shift marker 'ä' at index 2 gives 98.
		this.CodeSetAChars = new char[]
		{
			Function2Code,
			Function1Code,
			'ä',
			'æ',
			'¸',
			Function3Code,
			'à',
			'è',
			'ê',
			'ë'
		};
		// Set B counterpart of CodeSetAChars, also mapped as 96 plus index; 'ê' at index 8 gives
		// 104, and the switch-to-A marker 'å' at index 5 gives 101.
		this.CodeSetBChars = new char[]
		{
			Function2Code,
			Function1Code,
			'ä',
			'æ',
			Function3Code,
			'å',
			'à',
			'è',
			'ê',
			'ë'
		};
		// Markers usable while in set C map to 100 plus index, so '¸' gives 100, 'å' gives 101 and
		// the start marker 'ë' gives 105.
		this.SpecialCodeChars = new char[]
		{
			'¸',
			'å',
			'à',
			'è',
			'ê',
			'ë'
		};
		// Indexed directly by code value in GetPattern, so the entry order must match the value
		// numbering; the last entry doubles as the pattern looked up when needed beyond the
		// regular values.
		this.patterns = new string[]
		{
			ResourceStrings.akef("11011001100", 60894),
			ResourceStrings.akef("11001101100", 60949),
			ResourceStrings.akef("11001100110", 59267),
			ResourceStrings.akef("10010011000", 61296),
			ResourceStrings.akef("10010001100", 61980),
			ResourceStrings.akef("10001001100", 61470),
			ResourceStrings.akef("10011001000", 61312),
			ResourceStrings.akef("10011000100", 57504),
			ResourceStrings.akef("10001100100", 62551),
			ResourceStrings.akef("11001001000", 63575),
			ResourceStrings.akef("11001000100", 57968),
			ResourceStrings.akef("11000100100", 59394),
			ResourceStrings.akef("10110011100", 59910),
			ResourceStrings.akef("10011011000", 62250),
			ResourceStrings.akef("10011000110", 62874),
			ResourceStrings.akef("10001101100", 58513),
			ResourceStrings.akef("10001100110", 58775),
			ResourceStrings.akef("11001001110", 59590),
			ResourceStrings.akef("11010011010", 62320),
			ResourceStrings.akef("11010001110", 62756),
			ResourceStrings.akef("11000101110", 63500),
			ResourceStrings.akef("11000011100", 57950),
			ResourceStrings.akef("10110111000", 62148),
			ResourceStrings.akef("10110001110", 63288),
			ResourceStrings.akef("10001101110", 62646),
			ResourceStrings.akef("10111011000", 58867),
			ResourceStrings.akef("10111000110", 60903),
			ResourceStrings.akef("10001110110", 63198),
			ResourceStrings.akef("11101110110", 58393),
			ResourceStrings.akef("11010001000", 58443),
			ResourceStrings.akef("11000101000", 62114),
			ResourceStrings.akef("11000100010", 58800),
			ResourceStrings.akef("10110111000", 57457),
			ResourceStrings.akef("10110001000", 63153),
			ResourceStrings.akef("10001101000", 62434),
			ResourceStrings.akef("10001100010", 60653),
			ResourceStrings.akef("11010111000", 59704),
			ResourceStrings.akef("11010001000", 59914),
			ResourceStrings.akef("11000101110", 62586),
			ResourceStrings.akef("11011101000", 57795),
			ResourceStrings.akef("11011100010", 59190),
			ResourceStrings.akef("11011101110", 58975),
			ResourceStrings.akef("11101011000", 61380),
			ResourceStrings.akef("11101000110", 57357),
			ResourceStrings.akef("11100010110", 58049),
			ResourceStrings.akef("11101101000", 59116),
			ResourceStrings.akef("11101100010", 59608),
			ResourceStrings.akef("11100011010", 57576),
			ResourceStrings.akef("11101111010", 57851),
			ResourceStrings.akef("11001000010", 59094),
			ResourceStrings.akef("11110001010", 59492),
			ResourceStrings.akef("10100110000", 60666),
			ResourceStrings.akef("10100001100", 58066),
			ResourceStrings.akef("10010110000", 60567),
			ResourceStrings.akef("10010000110", 60450),
			ResourceStrings.akef("10000101100", 62945),
			ResourceStrings.akef("10000100110", 59413),
			ResourceStrings.akef("10110010000", 57463),
			ResourceStrings.akef("10110000100", 62794),
			ResourceStrings.akef("10011010000", 61891),
			ResourceStrings.akef("10011000010", 63141),
			ResourceStrings.akef("10000110100", 57473),
			ResourceStrings.akef("10000110010", 59352),
			ResourceStrings.akef("11000110010", 59753),
			ResourceStrings.akef("11001010000", 57711),
			ResourceStrings.akef("11001000010", 62394),
			ResourceStrings.akef("11110111010", 60912),
			ResourceStrings.akef("11000010010", 60695),
			ResourceStrings.akef("11001111010", 57987),
			ResourceStrings.akef("11000111010", 60943),
			ResourceStrings.akef("11110101000", 63261),
			ResourceStrings.akef("11110100010", 58035),
			ResourceStrings.akef("10100011110", 61064),
			ResourceStrings.akef("10001011110", 57676),
			ResourceStrings.akef("10100001110", 58084),
			ResourceStrings.akef("10010110110", 62467),
			ResourceStrings.akef("10010000110", 57664),
			ResourceStrings.akef("10000101110", 61850),
			ResourceStrings.akef("10000100011", 61066),
			ResourceStrings.akef("10011110100", 62345),
			ResourceStrings.akef("10011110010", 60745),
			ResourceStrings.akef("11110110100", 63035),
			ResourceStrings.akef("11110110010", 62605),
			ResourceStrings.akef("11110101110", 61334),
			ResourceStrings.akef("11011110100", 61204),
			ResourceStrings.akef("11011110010", 61350),
			ResourceStrings.akef("11101110100", 60399),
			ResourceStrings.akef("11101110010", 61430),
			ResourceStrings.akef("11011101110", 61017),
			ResourceStrings.akef("11101101110", 60400),
			ResourceStrings.akef("11010001010", 60191),
			ResourceStrings.akef("11000101010", 60169),
			ResourceStrings.akef("11100101110", 60981),
			ResourceStrings.akef("11011011110", 58033),
			ResourceStrings.akef("11100010100", 57600),
			ResourceStrings.akef("11011101000", 63670),
			ResourceStrings.akef("11011100010", 58750),
			ResourceStrings.akef("11110100100", 61628),
			ResourceStrings.akef("10100011000", 60654),
			ResourceStrings.akef("10001011000", 61094),
			ResourceStrings.akef("10001000110", 62769),
			ResourceStrings.akef("10100010100", 63626),
			ResourceStrings.akef("10110001000", 61318),
			ResourceStrings.akef("10001100010", 63066),
			ResourceStrings.akef("11010010000", 61464),
			ResourceStrings.akef("1100011101011", 62675)
		};
		// Emitted once after the checksum pattern by BuildBarRectangles.
		this.stopPattern = ResourceStrings.akef("1100011101011", 61319);
	}

	/// <summary>
	/// Validation follows the alphabet from GetAlphabet, so changing the option changes which
	/// characters are accepted without re-creating the encoder.
	/// </summary>
	public override bool ValidateData(string data, bool check)
	{
		switch (this.GetAlphabet())
		{
			case Code128Alphabet.A:
				{
					return Code128Encoder.IsValidForCodeA(data);
				}
			case Code128Alphabet.B:
				{
					return Code128Encoder.IsValidForCodeB(data);
				}
			case Code128Alphabet.C:
				{
					return this.IsValidForCodeC(data);
				}
			case Code128Alphabet.Auto:
			default:
				{
					return this.IsAutoSet(data);
				}
		}
	}

	/// <summary>
	/// Single source of the alphabet for validation, hints and encoding; overriding it switches all
	/// three consistently.
	/// </summary>
	protected virtual Code128Alphabet GetAlphabet()
	{
		return Options.Code128Alphabet;
	}

	/// <summary>
	/// Accepts every character up to '_', including control characters below space; an empty string
	/// passes.
	/// </summary>
	private static bool IsValidForCodeA(string data)
	{
		foreach (char c in data)
		{
			if (c > '_')
			{
				return false;
			}
		}
		return true;
	}

	private static bool IsValidForCodeB(string data)
	{
		foreach (char c in data)
		{
			if (c < ' ' || c > '\u007f')
			{
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// Requires an even length because ToCodeValues reads set C data two characters at a time; each
	/// character must also be in ValidDataCharacters. An empty string passes because zero length is
	/// even.
	/// </summary>
	private bool IsValidForCodeC(string data)
	{
		if (data.Length % 2 == 0)
		{
			foreach (char c in data)
			{
				if (this.ValidDataCharacters.IndexOf(c) == -1)
				{
					return false;
				}
			}
			return true;
		}
		return false;
	}

	/// <summary>
	/// Auto mode accepts data that fits at least one single set; data needing characters from
	/// several sets must still satisfy one of these checks.
	/// </summary>
	protected bool IsAutoSet(string data)
	{
		return Code128Encoder.IsValidForCodeA(data) || Code128Encoder.IsValidForCodeB(data) || this.IsValidForCodeC(data);
	}

	public override string GetAllowedCharsHint()
	{
		switch (this.GetAlphabet())
		{
			case Code128Alphabet.A:
				{
					return ResourceStrings.akef("240C8244E1C71B0A6A1C80B1102CC0110", 61967);
				}
			case Code128Alphabet.B:
				{
					return ResourceStrings.akef("1300E0BC9BD8047484", 59448);
				}
			case Code128Alphabet.C:
				{
					return ResourceStrings.akef("8B4A48AE80011B08614", 63096);
				}
			case Code128Alphabet.Auto:
			default:
				{
					return ResourceStrings.akef("E000183FFA5160206A5B171B706B9EE8140E", 59122);
				}
		}
	}

	/// <summary>
	/// With rawData the stored data is returned untouched, with no start marker. A fixed alphabet
	/// gets its start marker prefixed, while Auto delegates to EncodeSegments, which writes its own
	/// start marker, so the marker is never added twice.
	/// </summary>
	public override string GetEncodedText(bool rawData)
	{
		System.Text.StringBuilder builder = new System.Text.StringBuilder();
		if (!rawData)
		{
			if (this.GetAlphabet() != Code128Alphabet.Auto)
			{
				builder.Append(this.GetStartCode());
			}
		}
		if (rawData || this.GetAlphabet() != Code128Alphabet.Auto)
		{
			builder.Append(this.EncodedData);
		}
		else
		{
			builder.Append(this.EncodeSegments(this.EncodedData));
		}
		return builder.ToString();
	}

	/// <summary>
	/// Returns null because bars are produced per code value through GetPattern in
	/// BuildBarRectangles, not per character.
	/// </summary>
	protected override string GetCharPattern(char c)
	{
		return null;
	}

	/// <summary>
	/// Only valid for a fixed alphabet; Auto reaches the default branch and throws, which is why
	/// GetEncodedText calls this only when the alphabet is not Auto.
	/// </summary>
	protected char GetStartCode()
	{
		switch (this.GetAlphabet())
		{
			case Code128Alphabet.A:
				{
					return 'è';
				}
			case Code128Alphabet.B:
				{
					return 'ê';
				}
			case Code128Alphabet.C:
				{
					return 'ë';
				}
			default:
				{
					throw new BarcodeException(ResourceStrings.akef("DBD116648860194AE7232FD4FC01FCE154CA3470CE79F4DC45C09EADA17B1D5C7B116ED71145", 57566));
				}
		}
	}

	/// <summary>
	/// Produces the marker-annotated text that ToCodeValues expects: a start marker chosen from
	/// position 0, then data with switch or shift markers inserted wherever the best set changes.
	/// Each loop pass either consumes characters or changes the active set, so the loop always
	/// moves forward.
	/// </summary>
	protected string EncodeSegments(string text)
	{
		System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();
		// The starting set comes from the same rule used after each set C run, so the start marker
		// and later switches follow one policy.
		Code128Alphabet code128Alphabet = this.ChooseCodeSet(text, 0);
		switch (code128Alphabet)
		{
			case Code128Alphabet.A:
				{
					stringBuilder.Append('è');
					break;
				}
			case Code128Alphabet.B:
			default:
				{
					stringBuilder.Append('ê');
					break;
				}
			case Code128Alphabet.C:
				{
					stringBuilder.Append('ë');
					break;
				}
		}
		int position = 0;
		while (position < text.Length)
		{
			// In set C only an even number of run characters is copied, since values are read in
			// pairs. With a run of 5, evenDigitCount is 4, so four characters are copied and the
			// fifth is left for set A or B.
			if (code128Alphabet == Code128Alphabet.C)
			{
				int digitCount = this.CountLeadingDigits(text, position);
				int evenDigitCount = digitCount - digitCount % 2;
				for (int i = 0; i < evenDigitCount; i++)
				{
					stringBuilder.Append(text[position]);
					position++;
				}
				// At the end of the text no switch marker is emitted; continue re-tests the loop
				// condition and exits.
				if (position == text.Length)
				{
					continue;
				}
				// The remaining run here is at most one character, so ChooseCodeSet yields A or B;
				// anything other than A is written as a switch to B.
				code128Alphabet = this.ChooseCodeSet(text, position);
				if (code128Alphabet == Code128Alphabet.A)
				{
					stringBuilder.Append('å');
					continue;
				}
				stringBuilder.Append('¸');
				continue;
			}
			// A run of at least 4 is worth a switch to C. If the run is odd, its first character
			// is emitted in the current set so that C receives an even count; a run of 5 emits one
			// character, then the switch, and the next pass copies 4.
			if ((code128Alphabet == Code128Alphabet.A || code128Alphabet == Code128Alphabet.B) && this.CountLeadingDigits(text, position) >= 4)
			{
				if (this.CountLeadingDigits(text, position) % 2 == 1)
				{
					stringBuilder.Append(text[position]);
					position++;
				}
				stringBuilder.Append('æ');
				code128Alphabet = Code128Alphabet.C;
				continue;
			}
			// A control character while in B either gets a one-character shift, when it sits alone
			// between extended characters, or a full switch to A. The bound check keeps position +
			// 2 inside the text.
			if (code128Alphabet == Code128Alphabet.B && Code128Encoder.IsCodeAChar(text[position]))
			{
				if (position < text.Length - 2 && this.IsExtendedChar(text[position + 1]) && Code128Encoder.IsCodeAChar(text[position + 2]))
				{
					stringBuilder.Append('ä');
					stringBuilder.Append(text[position]);
					position++;
					continue;
				}
				stringBuilder.Append('å');
				code128Alphabet = Code128Alphabet.A;
				continue;
			}
			// Mirror case for A: an extended character sandwiched between control characters is
			// shifted, otherwise the encoder switches to B for the rest.
			if (code128Alphabet == Code128Alphabet.A && this.IsExtendedChar(text[position]))
			{
				if (position < text.Length - 2 && Code128Encoder.IsCodeAChar(text[position + 1]) && this.IsExtendedChar(text[position + 2]))
				{
					stringBuilder.Append('ä');
					stringBuilder.Append(text[position]);
					position++;
					continue;
				}
				stringBuilder.Append('¸');
				code128Alphabet = Code128Alphabet.B;
				continue;
			}
			// The character fits the active set, so it is copied unchanged and the next pass looks
			// at the following position.
			stringBuilder.Append(text[position]);
			position++;
		}
		return stringBuilder.ToString();
	}

	/// <summary>
	/// A run of at least 4 from index picks C. Otherwise A wins only if a control character appears
	/// strictly before the next extended character; when neither occurs both searches return
	/// text.Length, and the tie goes to B.
	/// </summary>
	protected virtual Code128Alphabet ChooseCodeSet(string text, int index)
	{
		int digitCount = this.CountLeadingDigits(text, index);
		if (digitCount >= 4)
		{
			return Code128Alphabet.C;
		}
		if (Code128Encoder.FindNextSetAIndex(text, index) < this.FindNextSetBIndex(text, index))
		{
			return Code128Alphabet.A;
		}
		return Code128Alphabet.B;
	}

	/// <summary>
	/// Counts consecutive characters from index that belong to ValidDataCharacters and stops at the
	/// first one that does not. An index at or past the end yields 0.
	/// </summary>
	protected int CountLeadingDigits(string text, int index)
	{
		int i = 0;
		while (index < text.Length)
		{
			if (this.ValidDataCharacters.IndexOf(text[index]) == -1)
			{
				break;
			}
			i++;
			index++;
		}
		return i;
	}

	/// <summary>
	/// Returns the first position at or after index holding an extended character, or text.Length
	/// when none is found, so comparisons with FindNextSetAIndex stay well defined.
	/// </summary>
	protected int FindNextSetBIndex(string text, int index)
	{
		while (index < text.Length)
		{
			if (this.IsExtendedChar(text[index]))
			{
				return index;
			}
			index++;
		}
		return text.Length;
	}

	/// <summary>
	/// Same search as FindNextSetBIndex but for characters below space, with text.Length meaning
	/// none.
	/// </summary>
	protected static int FindNextSetAIndex(string text, int index)
	{
		while (index < text.Length)
		{
			if (Code128Encoder.IsCodeAChar(text[index]))
			{
				return index;
			}
			index++;
		}
		return text.Length;
	}

	/// <summary>
	/// Treats only characters below space as needing set A; printable characters are left to B.
	/// </summary>
	protected static bool IsCodeAChar(char c)
	{
		return c < ' ';
	}

	protected bool IsExtendedChar(char c)
	{
		return this.ExtendedCharacters.IndexOf(c) != -1;
	}

	/// <summary>
	/// The first value, which is the start code, is weighted 1 and each later value by its
	/// position, and the sum is taken modulo 103. For example {104, 33, 34} gives 104 + 33 + 68 =
	/// 205, and 205 % 103 = 102. The array must not be empty.
	/// </summary>
	private static int CalculateChecksum(int[] values)
	{
		int sum = values[0];
		for (int i = 1; i < values.Length; i++)
		{
			sum += values[i] * i;
		}
		return sum % 103;
	}

	/// <summary>
	/// The first character must be a start marker; 'è' selects A, 'ë' selects C, and anything else
	/// falls back to B. The text must be non-empty because text[0] is read unconditionally.
	/// </summary>
	protected virtual int[] ToCodeValues(string text)
	{
		int[] values = new int[text.Length];
		char c = text[0];
		Code128Alphabet alphabet;
		if (c != 'è')
		{
			if (c != 'ë')
			{
				alphabet = Code128Alphabet.B;
			}
			else
			{
				alphabet = Code128Alphabet.C;
			}
		}
		else
		{
			alphabet = Code128Alphabet.A;
		}
		// The start marker is looked up in its own set, giving 103, 104 or 105 through the marker
		// tables.
		values[0] = this.GetCodeValue(text[0], alphabet);
		bool shiftActive = false;
		// count is the number of values written, and i is the read position; they diverge because
		// a set C pair consumes two characters but produces one value.
		int count = 1;
		for (int i = 1; i < text.Length; i++)
		{
			bool isCodeSetChar = false;
			c = text[i];
			switch (c)
			{
				// Each switch marker is valued in the set active before the switch, as the symbol
				// is read in that set, and only then is the active set changed.
				case 'å':
				{
					isCodeSetChar = true;
					values[count] = this.GetCodeValue(text[i], alphabet);
					alphabet = Code128Alphabet.A;
					break;
				}
				case '¸':
				{
					isCodeSetChar = true;
					values[count] = this.GetCodeValue(text[i], alphabet);
					alphabet = Code128Alphabet.B;
					break;
				}
				case 'æ':
				{
					isCodeSetChar = true;
					values[count] = this.GetCodeValue(text[i], alphabet);
					alphabet = Code128Alphabet.C;
					break;
				}
				// A shift flips between A and B for exactly one following data character;
				// shiftActive makes the next data character restore the previous set afterwards.
				case 'ä':
				{
					isCodeSetChar = true;
					values[count] = this.GetCodeValue(text[i], alphabet);
					if (alphabet == Code128Alphabet.A)
					{
						alphabet = Code128Alphabet.B;
						shiftActive = true;
					}
					else
					{
						alphabet = Code128Alphabet.A;
						shiftActive = true;
					}
					break;
				}
			}
			if (!isCodeSetChar)
			{
				if (alphabet == Code128Alphabet.C)
				{
					// Set C reads the current and the next character as one two-digit value, so
					// "42" becomes 42 and i is advanced past the second character. Substring
					// throws if only one character remains, so set C data must have even length.
					string value = text.Substring(i, 2);
					try
					{
						values[count] = Convert.ToInt16(value);
						i++;
					}
					catch (FormatException)
					{
						// Reports whichever of the two characters is not a digit: the second if
						// the first is a digit, otherwise the first.
						char badChar = char.IsDigit(value[0]) ? value[1] : value[0];
						throw new BarcodeException(string.Format(ResourceStrings.akef("DD8186A0118154068F8BBD167E2E38F4D750B171BB6D930C354BA5", 61491), badChar));
					}
				}
				else
				{
					values[count] = this.GetCodeValue(text[i], alphabet);
				}
				if (shiftActive)
				{
					if (alphabet == Code128Alphabet.A)
					{
						alphabet = Code128Alphabet.B;
					}
					else
					{
						alphabet = Code128Alphabet.A;
					}
					shiftActive = false;
				}
			}
			count++;
		}
		// Returns the array as-is when every character produced one value; otherwise copies just
		// the first count values so the checksum and patterns ignore unused slots.
		if (count == text.Length)
		{
			return values;
		}
		int[] trimmed = new int[count];
		for (int j = 0; j < count; j++)
		{
			trimmed[j] = values[j];
		}
		return trimmed;
	}

	protected int GetCodeValue(char c, Code128Alphabet alphabet)
	{
		if (alphabet == Code128Alphabet.A)
		{
			if (c >= ' ' && c <= '_')
			{
				return c - ' ';
			}
			if (c >= '\0' && c < ' ')
			{
				return c + '@';
			}
			for (int i = 0; i < this.CodeSetAChars.Length; i++)
			{
				if (this.CodeSetAChars[i] == c)
				{
					return 96 + i;
				}
			}
		}
		else if (alphabet == Code128Alphabet.B)
		{
			if (c >= ' ' && c <= '\u007f')
			{
				return c - ' ';
			}
			for (int i = 0; i < this.CodeSetBChars.Length; i++)
			{
				if (this.CodeSetBChars[i] == c)
				{
					return 96 + i;
				}
			}
		}
		else
		{
			for (int i = 0; i < this.SpecialCodeChars.Length; i++)
			{
				if (this.SpecialCodeChars[i] == c)
				{
					return 100 + i;
				}
			}
		}
		return 0;
	}

	/// <summary>
	/// The value must lie within the patterns array; ToCodeValues and CalculateChecksum only
	/// produce values from the mappings and modulo 103, and anything else would throw here.
	/// </summary>
	private string GetPattern(int value)
	{
		return this.patterns[value];
	}

	/// <summary>
	/// Bars are laid out left to right at the top edge, each pattern symbol one narrow-bar width
	/// wide. After the data values come the checksum pattern, the stop pattern and a final bar two
	/// narrow widths wide. The returned width is the final left edge, and the height is BarHeight.
	/// </summary>
	protected override Size BuildBarRectangles(Graphics graphics, Font font)
	{
		Size result = default(Size);
		int left = 0;
		int top = 0;
		string text = this.GetEncodedText(false);
		int[] values = this.ToCodeValues(text);
		int checksum = Code128Encoder.CalculateChecksum(values);
		foreach (int value in values)
		{
			string pattern = this.GetPattern(value);
			left = this.AddBars(pattern, left, top, this.NarrowBarWidth, this.BarHeight);
		}
		string checksumPattern = this.GetPattern(checksum);
		left = this.AddBars(checksumPattern, left, top, this.NarrowBarWidth, this.BarHeight);
		left = this.AddBars(this.stopPattern, left, top, this.NarrowBarWidth, this.BarHeight);
		this.barRectangles.Add(new Rectangle(left, top, this.NarrowBarWidth * 2, this.BarHeight));
		left += this.NarrowBarWidth * 2;
		result.Width = left;
		result.Height = this.BarHeight;
		return result;
	}

	/// <summary>
	/// Each character of the pattern is one module: '1' adds a bar rectangle, and any other
	/// character leaves a gap of the same width. For "1101" with width 2 starting at 0, bars are
	/// placed at 0, 2 and 6, and 8 is returned. Adjacent ones produce adjacent rectangles rather
	/// than one wide rectangle.
	/// </summary>
	private int AddBars(string pattern, int left, int top, int barWidth, int barHeight)
	{
		foreach (char c in pattern)
		{
			if (c == '1')
			{
				this.barRectangles.Add(new Rectangle(left, top, barWidth, barHeight));
				left += barWidth;
			}
			else
			{
				left += barWidth;
			}
		}
		return left;
	}

	/// <summary>
	/// These markers never occur as data: EncodeSegments and GetStartCode insert them into the
	/// encoded text, and ToCodeValues turns them into code values through the marker tables.
	/// </summary>
	protected const char ShiftCode = 'à';

	protected static char Function1Code;

	protected static char Function2Code;

	protected static char Function3Code;

	protected const char ShiftPrefix = 'ä';

	protected const char SwitchToCodeA = 'å';

	protected const char SwitchToCodeB = '¸';

	protected const char SwitchToCodeC = 'æ';

	protected const char StartCodeA = 'è';

	protected const char StartCodeB = 'ê';

	protected const char StartCodeC = 'ë';

	/// <summary>
	/// Consulted by CountLeadingDigits and IsValidForCodeC; the copying constructor replaces this
	/// value.
	/// </summary>
	protected string ValidDataCharacters = ResourceStrings.akef("", 57808);

	/// <summary>
	/// Used by IsExtendedChar to decide which characters count as belonging to set B when choosing
	/// sets or shifting.
	/// </summary>
	protected string ExtendedCharacters = ResourceStrings.akef("", 63403);

	protected char[] CodeSetAChars = new char[]
	{
		Function2Code,
		Function1Code,
		'ä',
		'æ',
		'¸',
		Function3Code,
		'à',
		'è',
		'ê',
		'ë'
	};

	protected char[] CodeSetBChars = new char[]
	{
		Function2Code,
		Function1Code,
		'ä',
		'æ',
		Function3Code,
		'å',
		'à',
		'è',
		'ê',
		'ë'
	};

	protected char[] SpecialCodeChars = new char[]
	{
		'¸',
		'å',
		'à',
		'è',
		'ê',
		'ë'
	};

	private string[] patterns = new string[]
	{
		ResourceStrings.akef("", 62065),
		ResourceStrings.akef("", 59488),
		ResourceStrings.akef("", 62870),
		ResourceStrings.akef("", 57576),
		ResourceStrings.akef("", 57443),
		ResourceStrings.akef("", 57997),
		ResourceStrings.akef("", 58507),
		ResourceStrings.akef("", 63593),
		ResourceStrings.akef("", 61464),
		ResourceStrings.akef("", 61639),
		ResourceStrings.akef("", 60736),
		ResourceStrings.akef("", 59402),
		ResourceStrings.akef("", 60197),
		ResourceStrings.akef("", 57765),
		ResourceStrings.akef("", 57728),
		ResourceStrings.akef("", 60197),
		ResourceStrings.akef("", 58762),
		ResourceStrings.akef("", 61067),
		ResourceStrings.akef("", 63701),
		ResourceStrings.akef("", 60172),
		ResourceStrings.akef("", 60351),
		ResourceStrings.akef("", 59063),
		ResourceStrings.akef("", 60693),
		ResourceStrings.akef("", 58485),
		ResourceStrings.akef("", 58207),
		ResourceStrings.akef("", 62460),
		ResourceStrings.akef("", 62501),
		ResourceStrings.akef("", 63482),
		ResourceStrings.akef("", 57536),
		ResourceStrings.akef("", 59593),
		ResourceStrings.akef("", 59308),
		ResourceStrings.akef("", 58935),
		ResourceStrings.akef("", 63079),
		ResourceStrings.akef("", 58261),
		ResourceStrings.akef("", 59207),
		ResourceStrings.akef("", 58775),
		ResourceStrings.akef("", 58519),
		ResourceStrings.akef("", 59612),
		ResourceStrings.akef("", 58869),
		ResourceStrings.akef("", 62265),
		ResourceStrings.akef("", 59984),
		ResourceStrings.akef("", 58729),
		ResourceStrings.akef("", 60572),
		ResourceStrings.akef("", 58760),
		ResourceStrings.akef("", 60769),
		ResourceStrings.akef("", 61104),
		ResourceStrings.akef("", 61816),
		ResourceStrings.akef("", 61375),
		ResourceStrings.akef("", 57435),
		ResourceStrings.akef("", 62768),
		ResourceStrings.akef("", 57841),
		ResourceStrings.akef("", 59191),
		ResourceStrings.akef("", 60281),
		ResourceStrings.akef("", 63215),
		ResourceStrings.akef("", 59891),
		ResourceStrings.akef("", 58804),
		ResourceStrings.akef("", 61581),
		ResourceStrings.akef("", 63294),
		ResourceStrings.akef("", 63193),
		ResourceStrings.akef("", 58253),
		ResourceStrings.akef("", 58671),
		ResourceStrings.akef("", 61527),
		ResourceStrings.akef("", 63572),
		ResourceStrings.akef("", 57783),
		ResourceStrings.akef("", 58839),
		ResourceStrings.akef("", 58801),
		ResourceStrings.akef("", 63193),
		ResourceStrings.akef("", 62195),
		ResourceStrings.akef("", 61694),
		ResourceStrings.akef("", 63410),
		ResourceStrings.akef("", 58516),
		ResourceStrings.akef("", 60158),
		ResourceStrings.akef("", 58070),
		ResourceStrings.akef("", 59173),
		ResourceStrings.akef("", 59161),
		ResourceStrings.akef("", 61077),
		ResourceStrings.akef("", 62955),
		ResourceStrings.akef("", 62888),
		ResourceStrings.akef("", 59920),
		ResourceStrings.akef("", 62496),
		ResourceStrings.akef("", 63521),
		ResourceStrings.akef("", 60405),
		ResourceStrings.akef("", 63251),
		ResourceStrings.akef("", 57685),
		ResourceStrings.akef("", 60914),
		ResourceStrings.akef("", 61286),
		ResourceStrings.akef("", 59632),
		ResourceStrings.akef("", 63083),
		ResourceStrings.akef("", 61540),
		ResourceStrings.akef("", 59676),
		ResourceStrings.akef("", 59300),
		ResourceStrings.akef("", 59271),
		ResourceStrings.akef("", 60561),
		ResourceStrings.akef("", 62762),
		ResourceStrings.akef("", 63103),
		ResourceStrings.akef("", 60800),
		ResourceStrings.akef("", 61755),
		ResourceStrings.akef("", 58794),
		ResourceStrings.akef("", 63110),
		ResourceStrings.akef("", 61550),
		ResourceStrings.akef("", 60467),
		ResourceStrings.akef("", 60393),
		ResourceStrings.akef("", 59935),
		ResourceStrings.akef("", 63364),
		ResourceStrings.akef("", 59706),
		ResourceStrings.akef("", 62498)
	};

	/// <summary>
	/// Appended after the checksum in BuildBarRectangles; the copying constructor assigns its own
	/// value.
	/// </summary>
	private string stopPattern = ResourceStrings.akef("", 62836);
}
