using System.Drawing;
using Bytescout.BarCode.Internal;

/// <summary>
/// Interleaved 2 of 5: digits encoded in pairs, the first digit of a pair in the bars, the second in the spaces.
/// Base of the numeric symbologies built on it (ITF-14, Identcode, Leitcode, Optical Product, USPS labels).
/// </summary>
internal class NumericBarcodeBase : BarcodeSymbology
{
	public static readonly string DigitChars = "0123456789";

	protected string _numDigitCodes = DigitChars;

	private static readonly string[] Patterns = new string[] {
		"nnwwn", "wnnnw", "nwnnw", "wwnnn", "nnwnw",
		"wnwnn", "nwwnn", "nnnww", "wnnwn", "nwnwn" };

	public NumericBarcodeBase() : base(TrueSymbologyType.I2of5)
	{
	}

	public NumericBarcodeBase(BarcodeSymbology source) : base(source, TrueSymbologyType.I2of5)
	{
	}

	public static int DigitValue(char c)
	{
		return DigitChars.IndexOf(c);
	}

	public int GetDigitValue(char c)
	{
		return DigitValue(c);
	}

	public virtual string GetSymbologyName()
	{
		return symbologyType.ToString();
	}

	public override bool ValidateData(string data, bool isCheckOnly)
	{
		foreach (char c in data)
		{
			if (DigitValue(c) == -1)
				return false;
		}

		return true;
	}

	public override string GetAllowedCharsHint()
	{
		return "I2of5";
	}

	/// <summary>
	/// The value, with the check digit when AddChecksum is set (in the caption only when AddChecksumToCaption is set too).
	/// </summary>
	public override string GetEncodedText(bool isForCaption)
	{
		string text = EncodedData;

		if (AddChecksum && (!isForCaption || AddChecksumToCaption))
			text += ComputeCheckDigit(text);

		return text;
	}

	/// <summary>
	/// Mod-10 check digit, weights 3 and 1 from the right.
	/// </summary>
	protected virtual char ComputeCheckDigit(string data)
	{
		int sum = 0;
		int weight = 3;

		for (int i = data.Length - 1; i >= 0; i--)
		{
			sum += weight * DigitValue(data[i]);
			weight = 4 - weight;
		}

		return DigitChars[(10 - sum % 10) % 10];
	}

	protected override string GetCharPattern(char c)
	{
		return Patterns[DigitValue(c)];
	}

	/// <summary>
	/// Adds the start pattern (narrow bar, narrow space, narrow bar, narrow space) and returns its width.
	/// </summary>
	protected int GetStartSignWidth(int left, int top)
	{
		barRectangles.Add(new Rectangle(left, top, NarrowBarWidth, BarHeight));
		barRectangles.Add(new Rectangle(left + 2 * NarrowBarWidth, top, NarrowBarWidth, BarHeight));
		return 4 * NarrowBarWidth;
	}

	/// <summary>
	/// Adds the stop pattern (wide bar, narrow space, narrow bar) and returns its width.
	/// </summary>
	protected int GetStopSignWidth(int left, int top)
	{
		int wide = NarrowBarWidth * WideBarFactor;
		barRectangles.Add(new Rectangle(left, top, wide, BarHeight));
		barRectangles.Add(new Rectangle(left + wide + NarrowBarWidth, top, NarrowBarWidth, BarHeight));
		return wide + 2 * NarrowBarWidth;
	}

	protected override Size BuildBarRectangles(Graphics g, Font font)
	{
		string code = GetEncodedText(false);
		if (code.Length % 2 != 0)
			code = "0" + code;

		int x = GetStartSignWidth(0, 0);

		for (int i = 0; i < code.Length; i += 2)
		{
			string bars = GetCharPattern(code[i]);
			string spaces = GetCharPattern(code[i + 1]);

			for (int j = 0; j < bars.Length; j++)
			{
				int barWidth = bars[j] == 'w' ? NarrowBarWidth * WideBarFactor : NarrowBarWidth;
				int spaceWidth = spaces[j] == 'w' ? NarrowBarWidth * WideBarFactor : NarrowBarWidth;

				barRectangles.Add(new Rectangle(x, 0, barWidth, BarHeight));
				x += barWidth + spaceWidth;
			}
		}

		x += GetStopSignWidth(x, 0);
		return new Size(x, BarHeight);
	}
}
