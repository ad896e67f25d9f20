internal partial class CharFlagTable : CharTableBase
{
	private static readonly ushort[] _table;

	public int GetCharFlags(char key)
	{
		// Indexes the shared table by the character's code, widening the ushort to int.
		return _table[key];
	}

	public CharFlagTable()
	{
	}
}
