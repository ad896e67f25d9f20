internal partial class CharValueMap : CharMapBase {
    private static readonly ushort[] charValues;
    /// <summary>
    /// Looks up the value by the character's numeric code; codes past the end of the table throw
    /// IndexOutOfRangeException.
    /// </summary>
    public int GetCharValue(char character) {
        return charValues[(int)character];
    }
    public CharValueMap() {
    }
}
