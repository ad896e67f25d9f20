/*
 * Nine placements that form a three-by-three grid of top, middle and bottom rows.
 */
namespace Bytescout.Watermarking
{
	public enum WatermarkPlacement
	{
		TopLeft,
		TopCenter,
		TopRight,
		MiddleLeft,
		MiddleCenter,
		MiddleRight,
		BottomLeft,
		BottomCenter,
		BottomRight
	}
}
