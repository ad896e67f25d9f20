internal partial class CharLookupTable : ICharClassifier
{
    private static readonly ushort[] classTable;

    public CharLookupTable()
    {
    }

    public int GetCharWidth(char c)
    {
        // Indexes the shared static table by the character's UTF-16 code unit value.
        return classTable[c];
    }
}
