internal partial class CharValueLookup : CharTableBase {
    private static readonly ushort[] CharValues;
    public int GetCharValue(char character) {
        // Indexes by the character's UTF-16 code; codes past the table's end throw.
        return CharValues[(int)character];
    }
    public CharValueLookup() {
    }
}
