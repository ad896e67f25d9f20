internal partial class CharTable : ICharClassifier {
    private static readonly ushort[] table;
    public int GetCharWidth(char c) {
        // Each UTF-16 code unit indexes the table directly, so every char needs an entry.
        return table[c];
    }
    public CharTable() {
    }
}
