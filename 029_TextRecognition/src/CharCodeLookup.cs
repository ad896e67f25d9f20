internal partial class CharCodeLookup : CharLookupBase {
    private static readonly ushort[] charCodes;
    public int GetCharCode(char c) {
        // Indexes by the char's UTF-16 value; values past the table's end throw
        // IndexOutOfRangeException.
        return charCodes[(int)c];
    }
    public CharCodeLookup() {
    }
}
