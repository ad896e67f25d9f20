internal partial class CharLookup :
    ICharClassifier
{
    private static readonly ushort[] ClassTable;

    /// <summary>
    /// Looks up the char's UTF-16 code directly, so the table must cover it.
    /// </summary>
    public int GetCharWidth(char a)
    {
        return ClassTable[a];
    }
}
