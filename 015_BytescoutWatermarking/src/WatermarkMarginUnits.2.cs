/*
 * Margins are measured either in pixels or in percents.
 */
namespace Bytescout.Watermarking
{
	public enum WatermarkMarginUnits
	{
		Pixels,
		Percents
	}
}
