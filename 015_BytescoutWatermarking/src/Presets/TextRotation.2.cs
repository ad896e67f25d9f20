/*
 * Clockwise or counterclockwise direction for rotating text.
 */
namespace Bytescout.Watermarking.Presets
{
	public enum TextRotation
	{
		Clockwise,
		Counterclockwise
	}
}
