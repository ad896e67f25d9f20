namespace Bytescout.PDF
{
	/// <summary>
	/// The border style type
	/// </summary>
	public enum AnnotationBorderStyleType
	{
		/// <summary>
		/// Underline
		/// </summary>
		Underline = 4,
		/// <summary>
		/// Inset
		/// </summary>
		Inset = 3,
		/// <summary>
		/// Beveled
		/// </summary>
		Beveled = 2,
		/// <summary>
		/// Dashed
		/// </summary>
		Dashed = 1,
		/// <summary>
		/// Solid
		/// </summary>
		Solid = 0
	}
}
