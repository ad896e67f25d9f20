/*
 * Two diagonal directions; the other names are aliases that compare equal to their base value.
 */
namespace Bytescout.Watermarking
{
	public enum DiagonalOrientation
	{
		FromBottomLeftToTopRight,
		FromTopLeftToBottomRight,
		UpRight = FromBottomLeftToTopRight,
		TopLeftToBottomRight = FromTopLeftToBottomRight,
		TopLeftBottomRight = FromTopLeftToBottomRight
	}
}
