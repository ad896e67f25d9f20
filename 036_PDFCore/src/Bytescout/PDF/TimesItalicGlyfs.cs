/*
 * Returns a character's width by indexing a static table with its char code.
 */
namespace Bytescout.PDF
{
	internal partial class TimesItalicGlyfs : IGlyfMetrics
	{
		private static readonly ushort[] Metrics;

		public int GetCharWidth(char c)
		{
			// Codes past the table's end throw IndexOutOfRangeException.
			return Metrics[c];
		}
	}
}
