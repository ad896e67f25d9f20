internal partial class CharWidthTable2 : CharMapBase {
    private static readonly ushort[] charWidths;

    /// <summary>
    /// Uses the character's UTF-16 code value directly as the table index.
    /// </summary>
    public int GetCharWidth(char ch) {
        return charWidths[ch];
    }

    public CharWidthTable2() {
    }
}
