/*
 * Looks up a character's code in a static table.
 */
using System.Security.Cryptography;

internal partial class CharCodeMap2 : CharLookupBase
{
	private static readonly ushort[] charCodes;

	public int GetCharCode(char c)
	{
		// The index is the char's UTF-16 value.
		return charCodes[(int)c];
	}
}
