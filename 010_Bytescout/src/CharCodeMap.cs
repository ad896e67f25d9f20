internal partial class CharCodeMap:
    CharLookupBase
{
    /// <summary>
    /// Table indexed by a character's UTF-16 code.
    /// </summary>
    static readonly ushort[] charCodes;


    public int GetCharCode(char a)
    {
        // Codes past the table's end throw IndexOutOfRangeException.
        return charCodes[a];
    }
}
