internal partial class CharClassifier : CharMapBase {
    /// <summary>
    /// Indexed by char code, so it needs 65536 entries.
    /// </summary>
    private static readonly ushort[] classTable;
    public CharClassifier() {
    }
    public int GetCharClass(char c) {
        // A shorter table throws IndexOutOfRangeException for higher chars.
        return classTable[c];
    }
}
