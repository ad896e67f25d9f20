/*
 * Fit modes; MaximalDimensionInPixels shares the value of WidthAndHeight, so the two compare
 * equal.
 */
namespace Bytescout.Watermarking
{
	public enum FitWithin
	{
		WidthOnly,
		HeightOnly,
		WidthAndHeight,
		DoNotKeepAspectRatio,
		MaximalDimensionInPixels = WidthAndHeight
	}
}
