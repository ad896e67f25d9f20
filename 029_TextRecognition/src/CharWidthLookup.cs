internal partial class CharWidthLookup : CharLookupBase {
    private static readonly ushort[] charWidths;
    /// <summary>
    /// Returns the table entry at the character's UTF-16 code value.
    /// </summary>
    public int GetCharWidth(char c) {
        // Codes past the table's end throw IndexOutOfRangeException.
        return charWidths[(int)c];
    }
}
