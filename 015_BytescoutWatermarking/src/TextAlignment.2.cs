/*
 * Horizontal text alignment: left, center or right.
 */
namespace Bytescout.Watermarking
{
	public enum TextAlignment
	{
		Left,
		Center,
		Right
	}
}
