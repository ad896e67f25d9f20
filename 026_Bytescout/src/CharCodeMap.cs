#pragma warning disable 1591

internal partial class CharCodeMap : CharTableBase
{
	private static readonly ushort[] CodeTable;

	/// <summary>
	/// maps unicode characters to the encoding index
	/// </summary>
	public int GetCharCode(char a)
	{
		// Index is the char's UTF-16 value, so the table must span 0 to 65535.
		return CodeTable[a];
	}
}
#pragma warning restore 1591
