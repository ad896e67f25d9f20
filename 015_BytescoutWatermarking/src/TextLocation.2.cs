/*
 * Five text positions: the four sides or the center.
 */
namespace Bytescout.Watermarking
{
	public enum TextLocation
	{
		Left,
		Top,
		Right,
		Bottom,
		Center
	}
}
