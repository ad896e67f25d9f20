namespace PDFCore.Font
{
	internal static partial class PDFGlyphs
	{
		/// <summary>
		/// Starts null; nothing shown here fills it, so callers must handle null.
		/// </summary>
		private static System.Collections.Hashtable glyphtable = null;
		public static System.Collections.Hashtable zapfmap = null;
		private static PDFGlyphs.GlyphLookuptable lookuptable = null;
	}
}
