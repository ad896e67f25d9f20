using System.Drawing;
using System.Text;
using Bytescout.BarCode.Internal;

/// <summary>
/// Australia Post 4-state customer barcode: start bars, format control code (FCC) and 8-digit DPID in the
/// N table, optional numeric customer information, filler, four Reed-Solomon GF(64) parity symbols, stop bars.
/// Bar values: 0 full, 1 ascender, 2 descender, 3 tracker. A value of up to 8 digits is the DPID (zero-padded)
/// with FCC 11; 10 or more digits are FCC + DPID (+ customer information for FCC 59 and 62).
/// </summary>
internal class AustralianPostSymbology : BarcodeSymbology
{
	private static readonly string[] NTable = { "00", "01", "02", "10", "11", "12", "20", "21", "22", "30" };

	public AustralianPostSymbology(BarcodeSymbology source)
		: base(source, TrueSymbologyType.AustralianPostCustomerBarcode)
	{
	}

	protected override string GetDefaultData()
	{
		return "1139987520";
	}

	public override bool ValidateData(string data, bool isCheckOnly)
	{
		if (data.Length == 0)
			return false;

		foreach (char c in data)
		{
			if (c < '0' || c > '9')
				return false;
		}

		if (data.Length <= 8)
			return true;

		if (data.Length < 10)
			return false;

		switch (data.Substring(0, 2))
		{
			case "11":
			case "45":
			case "87":
			case "92":
				return data.Length == 10;
			case "59":
				return data.Length <= 18;
			case "62":
				return data.Length <= 25;
		}

		return false;
	}

	public override string GetAllowedCharsHint()
	{
		return "AustralianPostCustomerBarcode";
	}

	public override string GetEncodedText(bool isForCaption)
	{
		string data = EncodedData;
		if (data.Length <= 8)
			data = "11" + data.PadLeft(8, '0');
		return data;
	}

	protected override string GetCharPattern(char c)
	{
		return NTable[c - '0'];
	}

	/// <summary>
	/// The bar values (0–3) of the whole symbol.
	/// </summary>
	internal string GetBarValues()
	{
		string data = GetEncodedText(false);
		string fcc = data.Substring(0, 2);
		int totalBars = fcc == "59" ? 52 : fcc == "62" ? 67 : 37;

		StringBuilder bars = new StringBuilder();
		foreach (char c in data)
			bars.Append(GetCharPattern(c));

		// filler up to the parity: total minus start (2), stop (2) and parity (12)
		while (bars.Length < totalBars - 16)
			bars.Append('3');

		byte[] symbols = new byte[bars.Length / 3];
		for (int i = 0; i < symbols.Length; i++)
			symbols[i] = (byte)((bars[i * 3] - '0') * 16 + (bars[i * 3 + 1] - '0') * 4 + (bars[i * 3 + 2] - '0'));

		int[] parity = new ReedSolomonEncoder(67).ComputeRemainder(symbols, 4);
		for (int i = parity.Length - 1; i >= 0; i--)
		{
			bars.Append((char)('0' + parity[i] / 16));
			bars.Append((char)('0' + parity[i] / 4 % 4));
			bars.Append((char)('0' + parity[i] % 4));
		}

		return "13" + bars + "13";
	}

	protected override Size BuildBarRectangles(Graphics g, Font font)
	{
		string bars = GetBarValues();
		int third = BarHeight / 3;
		int x = 0;

		foreach (char bar in bars)
		{
			int top = bar == '0' || bar == '1' ? 0 : third;
			int bottom = bar == '0' || bar == '2' ? BarHeight : BarHeight - third;
			barRectangles.Add(new Rectangle(x, top, NarrowBarWidth, bottom - top));
			x += NarrowBarWidth * 2;
		}

		return new Size(x - NarrowBarWidth, BarHeight);
	}
}
