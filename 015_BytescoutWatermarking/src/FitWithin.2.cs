/*
 * Fit by width, by height or by both, or stretch without keeping the aspect ratio.
 */
namespace Bytescout.Watermarking
{
	public enum FitWithin
	{
		WidthOnly,
		HeightOnly,
		WidthAndHeight,
		DoNotKeepAspectRatio
	}
}
