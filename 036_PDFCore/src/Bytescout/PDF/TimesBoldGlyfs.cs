/*
 * Returns a character's width by indexing a static table with its code.
 */
namespace Bytescout.PDF
{
  internal partial class TimesBoldGlyfs : IGlyfMetrics
  {
    private static readonly ushort[] Metrics;


    public int GetCharWidth(char c)
    {
      // A code beyond the table's length throws IndexOutOfRangeException.
      return Metrics[c];
    }
  }
}
