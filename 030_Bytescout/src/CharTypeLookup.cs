internal partial class CharTypeLookup : ICharClassifier
{
	private static readonly ushort[] charTypes;


	public int GetCharWidth(char c)
	{
		// Returns the table entry at the char's UTF-16 code value as its width.
		return charTypes[(int)c];
	}
}
