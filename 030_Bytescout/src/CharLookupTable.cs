/*
 * Maps a character's code to its value in a shared static table.
 */
using Bytescout.PDF2HTML;

internal partial class CharLookupTable : ICharClassifier {
    private static readonly ushort[] classTable;
    public CharLookupTable() {
    }
    public int GetCharWidth(char c) {
        // The table needs an entry for every code looked up.
        return classTable[(int)c];
    }
}
