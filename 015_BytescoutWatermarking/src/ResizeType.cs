/*
 * Resize modes; FitWithin shares the value 0 with Pixels, so the two compare equal.
 */
namespace Bytescout.Watermarking
{
	public enum ResizeType
	{
		Pixels,
		Percentage,
		Actual,
		FitWithin = Pixels
	}
}
