/*
 * Margin units; Pixel and Millimeters both share the value 0 of Pixels.
 */
namespace Bytescout.Watermarking
{
	public enum WatermarkMarginUnits
	{
		Pixels,
		Percents,
		Pixel = Pixels,
		Millimeters = Pixels
	}
}
