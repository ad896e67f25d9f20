internal partial class CharClassTable : CharLookupBase
{
    private static readonly ushort[] table;

    /// <summary>
    /// Returns the table entry at the character's UTF-16 code, widened to int.
    /// </summary>
    public int Lookup(char character)
    {
        // Throws IndexOutOfRangeException when the code exceeds the table's length.
        return table[(int)character];
    }
}
