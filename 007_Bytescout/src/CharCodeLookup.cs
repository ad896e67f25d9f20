internal partial class CharCodeLookup : ICharClassifier
{
    /// <summary>
    /// classification codes; index corresponds to character code
    /// </summary>
    private static readonly ushort[] charCodes;

    /// <summary>
    /// Returns the classification code stored for a character
    /// </summary>
    /// <param name="b">character to look up</param>
    /// <returns>classification code for the character</returns>
    public int GetCharWidth(char b) { return charCodes[b]; }
}
