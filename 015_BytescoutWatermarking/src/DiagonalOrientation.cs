namespace Bytescout.Watermarking
{
	public enum DiagonalOrientation
	{
		FromBottomLeftToTopRight,
		FromTopLeftToBottomRight
	}
}
