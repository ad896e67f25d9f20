namespace PDFCore.Font
{
	/// <summary>Class for convert character to unicode</summary>
	internal partial class GliphIDToUnicode
	{
		/// <summary>
		/// Constructor body is empty; nothing is initialized here.
		/// </summary>
		public GliphIDToUnicode()
		{
		}
    }
}
