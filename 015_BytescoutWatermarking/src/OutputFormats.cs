/*
 * Output image formats; SameAsInput and Auto share the value of KeepOriginal.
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
		GIF,
		SameAsInput = KeepOriginal,
		Auto = KeepOriginal
	}
}
