/*
 * Maps each character to a value from one static table shared by all instances.
 */
using Bytescout.PDF;

internal partial class CharCodeTable2 : ICharClassifier {
    private static readonly ushort[] charClasses;
    public int GetCharWidth(char c) {
        // The char code is the index, so the table needs one entry per code.
        return charClasses[c];
    }
    public CharCodeTable2() {
    }
}
