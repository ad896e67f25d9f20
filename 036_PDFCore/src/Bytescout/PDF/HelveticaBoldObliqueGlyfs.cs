/*
 * Looks up a glyph width from a table indexed by character code.
 */
namespace Bytescout.PDF {

internal partial class HelveticaBoldObliqueGlyfs : IGlyfMetrics {
    private static readonly ushort[] Metrics;
    public int GetCharWidth(char c) {
      // The character's numeric code is used directly as the table index.
      return Metrics[(int)c];
    }

  public HelveticaBoldObliqueGlyfs() : base() {
  }
}

}
