namespace Bytescout.PDF
{
	/// <summary>
	/// The four AddToPath variants, 4 to 7, are 4 added to the fill/stroke modes 0 to 2, with
	/// AddToPath alone at 7.
	/// </summary>
	public enum TextRenderingModeType
	{
		/// <summary>
		/// AddToPath
		/// </summary>
		AddToPath = 7,
		/// <summary>
		/// FillAndStrokeAndAddToPath
		/// </summary>
		FillAndStrokeAndAddToPath = 6,
		/// <summary>
		/// StrokeAndAddToPath
		/// </summary>
		StrokeAndAddToPath = 5,
		/// <summary>
		/// FillAndAddToPath
		/// </summary>
		FillAndAddToPath = 4,
		/// <summary>
		/// Invisible
		/// </summary>
		Invisible = 3,
		/// <summary>
		/// FillAndStroke
		/// </summary>
		FillAndStroke = 2,
		/// <summary>
		/// Stroke
		/// </summary>
		Stroke = 1,
		/// <summary>
		/// Fill
		/// </summary>
		Fill = 0
	}
}
