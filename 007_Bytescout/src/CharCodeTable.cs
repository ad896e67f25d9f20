internal partial class CharCodeTable : ICharClassifier
{
	private static readonly ushort[] codes;

	public int GetCharWidth(char b)
	{
		// Uses the char's numeric code as the index, and the ushort entry widens to int.
		return codes[b];
	}

	public CharCodeTable()
	{
	}
}
