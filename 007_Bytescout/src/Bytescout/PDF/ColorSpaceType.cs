namespace Bytescout.PDF
{
	/// <summary>
	/// The color space type
	/// </summary>
	public enum ColorSpaceType
	{
		/// <summary>CMYK color</summary>
		CMYK = 4,
		/// <summary>Gray scale</summary>
		Gray = 1,
		/// <summary>RGB color</summary>
		RGB = 3
	}
}
