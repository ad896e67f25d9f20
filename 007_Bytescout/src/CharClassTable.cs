internal partial class CharClassTable : ICharClassifier
{
    private static readonly ushort[] classTable;
    public int GetCharWidth(char b)
    {
        // Uses the char's UTF-16 code as the index, and throws if that code is past the table's
        // end.
        return classTable[b];
    }
}
