internal partial class CharLookup3 : CharLookupBase {
    private static readonly ushort[] charValues;

    public int GetCharValue(char a) {
        // Indexes by UTF-16 code unit; codes past the array's end throw IndexOutOfRangeException.
        return charValues[(int)a];
    }

    public CharLookup3() {
    }
}
