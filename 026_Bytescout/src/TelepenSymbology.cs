using System.Drawing;
using System.Text;
using Bytescout.BarCode;
using Bytescout.BarCode.Internal;

/// <summary>
/// Telepen: ASCII 0–127, each character eight bits (seven and an even parity bit) sent least significant bit
/// first; '1' is a narrow bar and narrow space, "00" a wide bar and narrow space, "010" a wide bar and wide space,
/// "0 1…1 0" a narrow bar and wide space at both ends. Start '_', check character (127 − sum mod 127), stop 'z'.
/// In the numeric alphabet digit pairs are sent as one character (pair + 27).
/// </summary>
internal class TelepenSymbology : BarcodeSymbology
{
	private const char Start = '_';
	private const char Stop = 'z';

	public TelepenSymbology(BarcodeSymbology source)
		: base(source, TrueSymbologyType.Telepen)
	{
	}

	public override bool ValidateData(string data, bool isCheckOnly)
	{
		if (Options.TelepenAlphabet == TelepenAlphabet.NumericCompatible && data.Length % 2 != 0)
			return false;

		foreach (char c in data)
		{
			if (c > 127 || (Options.TelepenAlphabet == TelepenAlphabet.NumericCompatible && !char.IsDigit(c)))
				return false;
		}

		return true;
	}

	public override string GetAllowedCharsHint()
	{
		return "Telepen";
	}

	/// <summary>
	/// The characters sent: start, data (digit pairs in the numeric alphabet), check character, stop.
	/// </summary>
	public override string GetEncodedText(bool isForCaption)
	{
		if (isForCaption)
			return EncodedData;

		StringBuilder sb = new StringBuilder();
		if (Options.TelepenAlphabet == TelepenAlphabet.NumericCompatible)
		{
			for (int i = 0; i + 1 < EncodedData.Length; i += 2)
				sb.Append((char)(27 + int.Parse(EncodedData.Substring(i, 2))));
		}
		else
		{
			sb.Append(EncodedData);
		}

		int sum = 0;
		foreach (char c in sb.ToString())
			sum += c;

		int check = 127 - sum % 127;
		sb.Append((char)(check == 127 ? 0 : check));
		sb.Insert(0, Start);
		sb.Append(Stop);
		return sb.ToString();
	}

	/// <summary>
	/// Element widths ('1' narrow, '3' wide) of a character, bar first.
	/// </summary>
	protected override string GetCharPattern(char c)
	{
		int value = c;
		int ones = 0;
		for (int i = 0; i < 7; i++)
			ones += value >> i & 1;
		if (ones % 2 != 0)
			value |= 0x80;

		StringBuilder pattern = new StringBuilder();
		int bit = 0;
		while (bit < 8)
		{
			if ((value >> bit & 1) == 1)
			{
				pattern.Append("11");
				bit++;
			}
			else if ((value >> (bit + 1) & 1) == 0)
			{
				pattern.Append("31");
				bit += 2;
			}
			else
			{
				int run = 0;
				while ((value >> (bit + 1 + run) & 1) == 1)
					run++;

				if (run == 1)
				{
					pattern.Append("33");
				}
				else
				{
					pattern.Append("13");
					for (int i = 2; i < run; i++)
						pattern.Append("11");
					pattern.Append("13");
				}
				bit += run + 2;
			}
		}

		return pattern.ToString();
	}

	protected override Size BuildBarRectangles(Graphics g, Font font)
	{
		int x = 0;
		bool isBar = true;

		foreach (char c in GetEncodedText(false))
		{
			foreach (char element in GetCharPattern(c))
			{
				int width = element == '3' ? NarrowBarWidth * 3 : NarrowBarWidth;
				if (isBar)
					barRectangles.Add(new Rectangle(x, 0, width, BarHeight));
				x += width;
				isBar = !isBar;
			}
		}

		return new Size(x, BarHeight);
	}
}
