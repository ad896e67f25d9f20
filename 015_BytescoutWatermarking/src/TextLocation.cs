/*
 * Five text positions, the four sides plus Center, valued 0 to 4.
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
