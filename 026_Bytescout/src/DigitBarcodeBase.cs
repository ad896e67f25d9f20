using System.Drawing;
using Bytescout.BarCode.Internal;

/// <summary>
/// POSTNET: each digit is five bars, two of them tall ('1'), framed by tall bars, with a mod-10 check digit.
/// Base of PLANET, which draws the same patterns inverted.
/// </summary>
internal class DigitBarcodeBase : BarcodeSymbology
{
	public static readonly string AllowedDigits = "0123456789";

	private static readonly string[] Patterns = new string[] {
		"11000", "00011", "00101", "00110", "01001",
		"01010", "01100", "10001", "10010", "10100" };

	public DigitBarcodeBase() : base(TrueSymbologyType.Postnet)
	{
	}

	public DigitBarcodeBase(BarcodeSymbology source) : base(source, TrueSymbologyType.Postnet)
	{
	}

	public override bool ValidateData(string data, bool isCheckOnly)
	{
		if (data.Length != 5 && data.Length != 9 && data.Length != 11)
			return false;

		foreach (char c in data)
		{
			if (AllowedDigits.IndexOf(c) == -1)
				return false;
		}

		return true;
	}

	public override string GetAllowedCharsHint()
	{
		return "Postnet";
	}

	protected override string GetDefaultData()
	{
		return "12345";
	}

	public override string GetEncodedText(bool isForCaption)
	{
		return EncodedData + ComputeCheckDigit(EncodedData);
	}

	/// <summary>
	/// The digit that makes the sum of all digits a multiple of 10.
	/// </summary>
	protected static char ComputeCheckDigit(string data)
	{
		int sum = 0;
		foreach (char c in data)
			sum += AllowedDigits.IndexOf(c);

		return AllowedDigits[(10 - sum % 10) % 10];
	}

	protected override string GetCharPattern(char c)
	{
		return Patterns[AllowedDigits.IndexOf(c)];
	}

	protected override Size BuildBarRectangles(Graphics g, Font font)
	{
		int x = 0;
		int height = BarHeight;
		int shortHeight = BarHeight / WideBarFactor;
		int gap = System.Math.Max(NarrowBarWidth / 2, 1);
		int width = NarrowBarWidth;

		barRectangles.Add(new Rectangle(x, 0, width, height));
		x += width + gap;

		foreach (char c in GetEncodedText(false))
		{
			foreach (char element in GetCharPattern(c))
			{
				if (element == '1')
					barRectangles.Add(new Rectangle(x, 0, width, height));
				else
					barRectangles.Add(new Rectangle(x, height - shortHeight, width, shortHeight));

				x += width + gap;
			}
		}

		barRectangles.Add(new Rectangle(x, 0, width, height));
		x += width;
		return new Size(x, BarHeight);
	}
}
