namespace Bytescout.PDF
{
	/// <summary>
	/// The blending mode type
	/// </summary>
	public enum BlendingModeType
	{
		/// <summary>
		/// Exclusion
		/// </summary>
		Exclusion = 11,
		/// <summary>
		/// Difference
		/// </summary>
		Difference = 10,
		/// <summary>
		/// SoftLight
		/// </summary>
		SoftLight = 9,
		/// <summary>
		/// HardLight
		/// </summary>
		HardLight = 8,
		/// <summary>
		/// ColorBurn
		/// </summary>
		ColorBurn = 7,
		/// <summary>
		/// ColorDodge
		/// </summary>
		ColorDodge = 6,
		/// <summary>
		/// Lighten
		/// </summary>
		Lighten = 5,
		/// <summary>
		/// Darken
		/// </summary>
		Darken = 4,
		/// <summary>
		/// Overlay
		/// </summary>
		Overlay = 3,
		/// <summary>
		/// Screen
		/// </summary>
		Screen = 2,
		/// <summary>
		/// Multiply
		/// </summary>
		Multiply = 1,
		/// <summary>
		/// Normal
		/// </summary>
		Normal = 0
	}
}
