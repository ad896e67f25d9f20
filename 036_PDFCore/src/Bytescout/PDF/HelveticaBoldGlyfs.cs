/*
 * Reports character widths from a static lookup table.
 */
namespace Bytescout.PDF
{
	internal partial class HelveticaBoldGlyfs : IGlyfMetrics
	{
		#region variables

		private static readonly ushort[] Metrics;

		#endregion

		public int GetCharWidth(char c)
		{
			// The character's code is the array index.
			return Metrics[c];
		}
	}
}
