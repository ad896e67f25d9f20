internal partial class CharCodeTable2 : CharTableBase
{
    private static readonly ushort[] charCodes;

    public int GetCharCode(char ch)
    {
        // Uses the character's UTF-16 code unit value directly as the array index.
        return charCodes[ch];
    }

    public CharCodeTable2()
    {
    }
}
