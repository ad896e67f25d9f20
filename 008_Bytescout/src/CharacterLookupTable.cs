internal partial class CharacterLookupTable : CharTableBase {
    private static readonly ushort[] charCodes;

    /// <summary>
    /// Indexes charCodes by the character's UTF-16 code unit and widens the ushort entry to int.
    /// </summary>
    public int LookupCharacter(char character) {
        return charCodes[character];
    }
}
