internal partial class CharCodeLookup : ICharClassifier
{
    private static readonly ushort[] codeTable;

    public int GetCharWidth(char a)
    {
        ushort[] array = codeTable;
        // The char's numeric code is the index; codes past the table's end throw
        // IndexOutOfRangeException.
        return array[a];
    }
}
