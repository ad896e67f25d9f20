/*
 * Horizontal text alignment, Left, Center or Right, valued 0 to 2.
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
