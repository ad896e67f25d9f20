internal partial class CharLookup2 : ICharClassifier
{
	public int GetCharWidth(char c)
	{
		// The character's UTF-16 code indexes the table directly, so codes past its length throw.
		return lookupTable[(int)c];
	}

	private static readonly ushort[] lookupTable;
}
