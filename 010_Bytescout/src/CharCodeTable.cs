internal partial class CharCodeTable : CharLookupBase
{
    private static readonly ushort[] charCodes;

    /// <summary>
    /// Indexes the table by the character's UTF-16 code value and widens the stored ushort to int.
    /// </summary>
    public int MapCharacter(char character)
    {
        return charCodes[character];
    }
}
