/*
 * Two diagonal directions: bottom-left to top-right, or top-left to bottom-right.
 */
namespace Bytescout.Watermarking
{
	public enum DiagonalOrientation
	{
		FromBottomLeftToTopRight,
		FromTopLeftToBottomRight
	}
}
