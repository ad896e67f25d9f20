internal partial class CharacterWidthLookup : ICharClassifier {

    /// <summary>
    /// Holds one width per UTF-16 code unit, indexed by its numeric value.
    /// </summary>
    private static readonly ushort[] widthTable;

    public int GetCharWidth(char a)
    {
        // A code unit beyond the table's length throws IndexOutOfRangeException.
        return widthTable[(int)a];
    }
}
