namespace Bytescout.PDF
{
	/// <summary>
	/// The numbers are passed as-is, so Perceptual is 3.
	/// </summary>
	public enum ColorRenderingModeType
	{
		/// <summary>
		/// Perceptual
		/// </summary>
		Perceptual = 3,
		/// <summary>
		/// Saturation
		/// </summary>
		Saturation = 2,
		/// <summary>
		/// RelativeColors
		/// </summary>
		RelativeColors = 1,
		/// <summary>
		/// AbsoluteColors
		/// </summary>
		AbsoluteColors = 0

	}
}
