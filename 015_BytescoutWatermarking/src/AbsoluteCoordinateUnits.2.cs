/*
 * Two units, pixels or percents, for absolute watermark coordinates.
 */
namespace Bytescout.Watermarking
{
	public enum AbsoluteCoordinateUnits
	{
		Pixels,
		Percents
	}
}
