namespace PDFCore.Font
{
	internal partial class GliphIDToUnicode
	{
		/// <summary>
		/// Unicode by glyph id for Adobe-Identity-0 fonts without an embedded program. No data
		/// source for it is at hand: the table is empty, so that branch gives U+0000.
		/// </summary>
		public static readonly ushort[] Identity_H = new ushort[0];
	}
}
