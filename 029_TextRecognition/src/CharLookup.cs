internal partial class CharLookup : CharLookupBase
{
	private static readonly ushort[] charValues;
	public int GetCharValue(char c)
	{
		// Indexes charValues by the character's UTF-16 code unit, widening the ushort to int.
		return charValues[c];
	}
}
