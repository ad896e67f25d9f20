/*
 * Two rotation directions; Up shares the value of Counterclockwise, which is 1.
 */
namespace Bytescout.Watermarking.Presets
{
	public enum WatermarkRotation
	{
		Clockwise,
		Counterclockwise,
		Up = Counterclockwise
	}
}
