/*
 * A nine-cell placement grid listed row by row; Top and Bottom share the values of the center
 * cells.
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
		BottomRight,
		Top = TopCenter,
		Bottom = BottomCenter
	}
}
