using System.Drawing;
using Bytescout.BarCode.Internal;

/// <summary>
/// RM4SCC (Royal Mail 4-state customer code): each character is four bars with two ascenders (row) and
/// two descenders (column) in a 6x6 table; start bar, check character and stop bar. Base of KIX and the
/// Singapore postal code.
/// </summary>
internal class SymbologyBase : BarcodeSymbology
{
	protected const string Characters = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ";

	// two of four bars set, in table order 1..6
	private static readonly string[] HalfPatterns = new string[] { "0011", "0101", "0110", "1001", "1010", "1100" };

	public SymbologyBase() : base(TrueSymbologyType.RoyalMail)
	{
	}

	public SymbologyBase(BarcodeSymbology source) : base(source, TrueSymbologyType.RoyalMail)
	{
	}

	public virtual string GetName()
	{
		return symbologyType.ToString();
	}

	public override bool ValidateData(string data, bool isCheckOnly)
	{
		foreach (char c in data.ToUpper())
		{
			if (Characters.IndexOf(c) == -1)
				return false;
		}

		return true;
	}

	public override string GetAllowedCharsHint()
	{
		return "RM4SCC";
	}

	public override string GetEncodedText(bool isForCaption)
	{
		string text = EncodedData.ToUpper();
		return text + ComputeCheckCharacter(text);
	}

	/// <summary>
	/// Row sum mod 6 and column sum mod 6 (0 meaning the 6th) select the check character.
	/// </summary>
	protected static char ComputeCheckCharacter(string text)
	{
		int rows = 0;
		int columns = 0;

		foreach (char c in text)
		{
			int index = Characters.IndexOf(c);
			rows += index / 6 + 1;
			columns += index % 6 + 1;
		}

		int row = (rows % 6 + 5) % 6;
		int column = (columns % 6 + 5) % 6;
		return Characters[row * 6 + column];
	}

	/// <summary>
	/// Four bars: 'F' full, 'A' ascender, 'D' descender, 'T' tracker.
	/// </summary>
	protected override string GetCharPattern(char c)
	{
		int index = Characters.IndexOf(c);
		string top = HalfPatterns[index / 6];
		string bottom = HalfPatterns[index % 6];
		char[] pattern = new char[4];

		for (int i = 0; i < 4; i++)
		{
			bool up = top[i] == '1';
			bool down = bottom[i] == '1';
			pattern[i] = up ? (down ? 'F' : 'A') : (down ? 'D' : 'T');
		}

		return new string(pattern);
	}

	private void AddBar(char state, int x)
	{
		int third = BarHeight / 3;
		int top = state == 'F' || state == 'A' ? 0 : third;
		int bottom = state == 'F' || state == 'D' ? BarHeight : BarHeight - third;
		barRectangles.Add(new Rectangle(x, top, NarrowBarWidth, bottom - top));
	}

	protected override Size BuildBarRectangles(Graphics g, Font font)
	{
		bool startStop = symbologyType != TrueSymbologyType.DutchKix;
		int step = NarrowBarWidth * 2;
		int x = 0;

		if (startStop)
		{
			AddBar('A', x);
			x += step;
		}

		foreach (char c in GetEncodedText(false))
		{
			foreach (char state in GetCharPattern(c))
			{
				AddBar(state, x);
				x += step;
			}
		}

		if (startStop)
		{
			AddBar('F', x);
			x += step;
		}

		return new Size(x - NarrowBarWidth, BarHeight);
	}
}
