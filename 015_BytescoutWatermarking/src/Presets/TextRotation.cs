/*
 * Only two values exist, Clockwise (0) and Counterclockwise (1); every other name is an alias of
 * one of them, so NoRotation equals Clockwise.
 */
namespace Bytescout.Watermarking.Presets
{
	public enum TextRotation
	{
		Clockwise,
		Counterclockwise,
		CounterClockwise = Counterclockwise,
		Up = Counterclockwise,
		Rotate90 = Counterclockwise,
		Verticaly270 = Counterclockwise,
		Vertically = Counterclockwise,
		Left = Counterclockwise,
		NoRotation = Clockwise,
		Verticaly90 = Clockwise,
		Horizontally = Clockwise,
		Right = Clockwise
	}
}
