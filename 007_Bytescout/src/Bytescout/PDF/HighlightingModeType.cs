namespace Bytescout.PDF
{
	/// <summary>
	/// Values run from None at 0 up to Push at 3.
	/// </summary>
	public enum HighlightingModeType
	{
		/// <summary>
		/// Push
		/// </summary>
		Push = 3,
		/// <summary>
		/// Outline
		/// </summary>
		Outline = 2,
		/// <summary>
		/// Invert
		/// </summary>
		Invert = 1,
		/// <summary>
		/// None
		/// </summary>
		None = 0
	}
}
