internal partial class CharValueLookup : ICharClassifier
{
	/// <summary>
	/// Indexed by char code; needs 65536 entries to cover every char.
	/// </summary>
	private static readonly ushort[] CharValues;

	public int GetCharWidth(char b)
	{
		// The ushort entry widens to int, so widths stay non-negative.
		return CharValueLookup.CharValues[b];
	}
}
