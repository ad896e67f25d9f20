/*
 * A resize amount is given in pixels, as a percentage or in actual physical units.
 */
namespace Bytescout.Watermarking
{
	public enum ResizeType
	{
		Pixels,
		Percentage,
		Actual
	}
}
