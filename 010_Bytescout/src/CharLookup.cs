internal partial class CharLookup : CharLookupBase
{
    private static readonly ushort[] charValues;

    public CharLookup()
    {
    }

    public int GetCharValue(char c)
    {
        // Indexes by the char's UTF-16 code; a code past the array's end throws
        // IndexOutOfRangeException.
        return charValues[c];
    }
}
