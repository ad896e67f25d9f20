internal partial class CharCodeMap2 : CharTableBase
{
	private static readonly ushort[] _codes;

	public int GetCode(char ch)
	{
		// Indexes by the char's UTF-16 value, widening the ushort result to int.
		return _codes[(int)ch];
	}

	public CharCodeMap2()
	{
	}
}
