/*
 * Holds one process-wide static Hashtable field, initially null.
 */
namespace PDFCore.Font
{
	internal static partial class PDFGlyphs
	{
		/// <summary>
		/// Starts null, so callers must check before any lookup.
		/// </summary>
		public static System.Collections.Hashtable zapfmap = null;
	}
}
