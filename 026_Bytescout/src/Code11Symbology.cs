using System.Text;
using Bytescout.BarCode.Internal;

/// <summary>
/// Code 11 (USD-8): digits and '-', five elements a character, start/stop character; check digit C (and K for
/// ten or more characters) when AddChecksum is set.
/// </summary>
internal class Code11Symbology : BarcodeSymbology
{
	private const string Characters = "0123456789-";
	private const char StartStop = '*';

	private static readonly string[] Patterns = {
		"nnnnw", "wnnnw", "nwnnw", "wwnnn", "nnwnw", "wnwnn", "nwwnn", "nnnww", "wnnwn", "wnnnn", "nnwnn" };

	public Code11Symbology(BarcodeSymbology source)
		: base(source, TrueSymbologyType.Code11)
	{
	}

	public override bool ValidateData(string data, bool isCheckOnly)
	{
		foreach (char c in data)
		{
			if (Characters.IndexOf(c) == -1)
				return false;
		}

		return true;
	}

	public override string GetAllowedCharsHint()
	{
		return "Code11";
	}

	/// <summary>
	/// Weighted sum (weights 1..maxWeight repeating from the right) modulo 11.
	/// </summary>
	internal static char ComputeCheckCharacter(string text, int maxWeight)
	{
		int sum = 0;
		int weight = 1;

		for (int i = text.Length - 1; i >= 0; i--)
		{
			sum += Characters.IndexOf(text[i]) * weight;
			weight = weight == maxWeight ? 1 : weight + 1;
		}

		return Characters[sum % 11];
	}

	public override string GetEncodedText(bool isForCaption)
	{
		StringBuilder sb = new StringBuilder(EncodedData);

		if (AddChecksum && (!isForCaption || AddChecksumToCaption))
		{
			sb.Append(ComputeCheckCharacter(EncodedData, 10));
			if (EncodedData.Length >= 10)
				sb.Append(ComputeCheckCharacter(sb.ToString(), 9));
		}

		if (!isForCaption)
		{
			sb.Insert(0, StartStop);
			sb.Append(StartStop);
		}

		return sb.ToString();
	}

	protected override string GetCharPattern(char c)
	{
		if (c == StartStop)
			return "nnwwn";

		return Patterns[Characters.IndexOf(c)];
	}
}
