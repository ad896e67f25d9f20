using System.Text;
using Bytescout.BarCode.Internal;

/// <summary>
/// GS1 DataBar Expanded: the element string in 12-bit data characters (encodation method "00", general purpose
/// numeric / alphanumeric / ISO 646 compaction), their element widths, the finder patterns and the check character.
/// </summary>
internal abstract class DataBarSymbology : SymbologyBase2
{
	protected static readonly int[] GuardPattern = { 1, 1 };

	/// <summary>Finder patterns A–F (element widths).</summary>
	protected static readonly int[][] FinderPatterns = {
		new int[] { 1, 8, 4, 1, 1 }, new int[] { 3, 6, 4, 1, 1 }, new int[] { 3, 4, 6, 1, 1 },
		new int[] { 3, 2, 8, 1, 1 }, new int[] { 2, 6, 5, 1, 1 }, new int[] { 2, 2, 9, 1, 1 } };

	/// <summary>
	/// Finder sequences by number of finders (first item the count); 1–6 = A–F, negative = the mirrored finder (A2, B2 …).
	/// </summary>
	protected static readonly int[][] FinderSequences = {
		new int[] { 2, 1, -1 },
		new int[] { 3, 1, -2, 2 },
		new int[] { 4, 1, -3, 2, -4 },
		new int[] { 5, 1, -5, 2, -4, 3 },
		new int[] { 6, 1, -5, 2, -4, 4, -6 },
		new int[] { 7, 1, -5, 2, -4, 5, -6, 6 },
		new int[] { 8, 1, -1, 2, -2, 3, -3, 4, -4 },
		new int[] { 9, 1, -1, 2, -2, 3, -3, 4, -5, 5 },
		new int[] { 10, 1, -1, 2, -2, 3, -3, 4, -5, 6, -6 },
		new int[] { 11, 1, -1, 2, -2, 3, -4, 4, -5, 5, -6, 6 } };

	private static readonly int[] GroupSum = { 0, 348, 1388, 2948, 3988 };
	private static readonly int[] OddModules = { 12, 10, 8, 6, 4 };
	private static readonly int[] EvenModules = { 5, 7, 9, 11, 13 };
	private static readonly int[] OddWidest = { 7, 5, 4, 3, 1 };
	private static readonly int[] EvenWidest = { 2, 4, 5, 6, 8 };
	private static readonly int[] EvenTotal = { 4, 20, 52, 104, 204 };

	protected DataBarSymbology(TrueSymbologyType type) : base(type)
	{
	}

	protected DataBarSymbology(BarcodeSymbology source, TrueSymbologyType type) : base(source, type)
	{
	}

	public override bool ValidateData(string data, bool isCheckOnly)
	{
		if (!Code128Helper.IsGS1Text(data))
			return false;

		foreach (char c in data)
		{
			if (c < 32 || c > 126)
				return false;
		}

		return true;
	}

	public override string GetEncodedText(bool isForCaption)
	{
		return EncodedData;
	}

	protected override string GetCharPattern(char c)
	{
		return "";
	}

	/// <summary>
	/// Eight element widths (odd and even elements alternating) of a 12-bit character value.
	/// </summary>
	protected int[] GetElementWidths(int value)
	{
		int group = 4;
		while (value < GroupSum[group])
			group--;

		int rest = value - GroupSum[group];
		int[] odd = DataBarEncoder.ComputeWidths(rest / EvenTotal[group], OddModules[group], 4, OddWidest[group], false);
		int[] even = DataBarEncoder.ComputeWidths(rest % EvenTotal[group], EvenModules[group], 4, EvenWidest[group], true);

		int[] widths = new int[8];
		for (int i = 0; i < 4; i++)
		{
			widths[2 * i] = odd[i];
			widths[2 * i + 1] = even[i];
		}
		return widths;
	}

	/// <summary>
	/// Weighted sum of the data characters' element widths modulo 211. The weights are powers of 3 modulo 211,
	/// eight a row; the row of a character follows its finder (letter, first or second of the letter, left or right).
	/// </summary>
	protected int ComputeChecksum(int[][] characters)
	{
		int symbolCharacters = characters.Length + 1;
		int[] sequence = FinderSequences[(symbolCharacters - 1) % 2 == 0 ? (symbolCharacters - 2) / 2 : (symbolCharacters - 3) / 2];
		int sum = 0;

		for (int i = 0; i < characters.Length; i++)
		{
			int position = i + 1; // the check character is position 0
			int finder = sequence[position / 2 + 1];
			int letter = System.Math.Abs(finder) - 1;
			int row = 4 * letter + (finder > 0 ? 0 : 2) + (position % 2 == 0 ? 0 : 1) - 1;

			for (int j = 0; j < 8; j++)
				sum += characters[i][j] * Power3(8 * row + j);
		}

		return sum % 211;
	}

	private static int Power3(int exponent)
	{
		int result = 1;
		for (int i = 0; i < exponent; i++)
			result = result * 3 % 211;
		return result;
	}

	private enum Mode { Numeric, Alphanumeric, Iso646 }

	private static void Append(StringBuilder bits, int value, int length)
	{
		for (int i = length - 1; i >= 0; i--)
			bits.Append((value >> i & 1) != 0 ? '1' : '0');
	}

	private static bool IsAlphanumeric(char c)
	{
		return (c >= '0' && c <= '9') || (c >= 'A' && c <= 'Z') || c == '*' || c == ',' || c == '-' || c == '.' || c == '/' || c == '\u001d';
	}

	private static void AppendAlphanumeric(StringBuilder bits, char c)
	{
		if (c >= '0' && c <= '9')
			Append(bits, c - '0' + 5, 5);
		else if (c == '\u001d')
			Append(bits, 15, 5);
		else if (c >= 'A' && c <= 'Z')
			Append(bits, c - 'A' + 32, 6);
		else
			Append(bits, "*,-./".IndexOf(c) + 58, 6);
	}

	private static void AppendIso646(StringBuilder bits, char c)
	{
		if (c >= '0' && c <= '9')
			Append(bits, c - '0' + 5, 5);
		else if (c == '\u001d')
			Append(bits, 15, 5);
		else if (c >= 'A' && c <= 'Z')
			Append(bits, c - 'A' + 64, 7);
		else if (c >= 'a' && c <= 'z')
			Append(bits, c - 'a' + 90, 7);
		else
			Append(bits, "!\"%&'()*+,-./:;<=>?_ ".IndexOf(c) + 232, 8);
	}

	/// <summary>
	/// The data bits: linkage flag, method "00", variable length field, general purpose compaction, padding.
	/// </summary>
	protected string GetBinaryData(int segments)
	{
		string data = Code128Helper.ToGS1ElementString(EncodedData, false);
		StringBuilder bits = new StringBuilder("00000");
		Mode mode = Mode.Numeric;
		int i = 0;

		while (i < data.Length)
		{
			char c = data[i];
			bool digit = c >= '0' && c <= '9';
			bool next = i + 1 < data.Length && ((data[i + 1] >= '0' && data[i + 1] <= '9') || data[i + 1] == '\u001d');

			if (mode == Mode.Numeric)
			{
				if ((digit || c == '\u001d') && (next || i + 1 == data.Length) && !(c == '\u001d' && i + 1 == data.Length))
				{
					int first = digit ? c - '0' : 10;
					int second = i + 1 < data.Length ? (data[i + 1] == '\u001d' ? 10 : data[i + 1] - '0') : 10;
					Append(bits, 11 * first + second + 8, 7);
					i += 2;
					continue;
				}

				Append(bits, 0, 4);
				mode = Mode.Alphanumeric;
				continue;
			}

			if (digit && next && i + 3 < data.Length && char.IsDigit(data[i + 2]) && char.IsDigit(data[i + 3]))
			{
				Append(bits, 0, 3);
				mode = Mode.Numeric;
				continue;
			}

			if (mode == Mode.Alphanumeric && !IsAlphanumeric(c))
			{
				Append(bits, 4, 5);
				mode = Mode.Iso646;
				continue;
			}

			if (mode == Mode.Alphanumeric)
				AppendAlphanumeric(bits, c);
			else
				AppendIso646(bits, c);
			i++;
		}

		if (bits.Length % 12 != 0 || bits.Length < 36)
		{
			if (mode == Mode.Numeric)
				Append(bits, 0, 4);
			int length = System.Math.Max(36, (bits.Length + 11) / 12 * 12);
			while (bits.Length < length)
				bits.Append("00100");
			bits.Length = length;
		}

		int symbolCharacters = bits.Length / 12 + 1;
		bits[3] = symbolCharacters % 2 != 0 ? '1' : '0';
		bits[4] = symbolCharacters > 14 ? '1' : '0';
		return bits.ToString();
	}
}
