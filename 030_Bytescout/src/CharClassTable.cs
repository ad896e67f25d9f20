internal partial class CharClassTable : ICharClassifier
{
	private static readonly ushort[] classTable;

	public int GetCharWidth(char a)
	{
		// Uses the char's UTF-16 code unit directly as the index into classTable.
		return CharClassTable.classTable[a];
	}

	public CharClassTable() : base()
	{
	}
}
