/*
 * Output image formats: KeepOriginal or one of five fixed formats.
 */
namespace Bytescout.Watermarking
{
	public enum OutputFormats
	{
		KeepOriginal,
		JPEG,
		PNG,
		TIFF,
		BMP,
		GIF
	}
}
