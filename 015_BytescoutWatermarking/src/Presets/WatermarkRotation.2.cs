/*
 * Clockwise or counterclockwise direction for rotating a watermark.
 */
namespace Bytescout.Watermarking.Presets
{
	public enum WatermarkRotation
	{
		Clockwise,
		Counterclockwise
	}
}
