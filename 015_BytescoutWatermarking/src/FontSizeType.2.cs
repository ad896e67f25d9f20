/*
 * A font size is given either as a percentage or in points.
 */
namespace Bytescout.Watermarking
{
	public enum FontSizeType
	{
		Percents,
		Points
	}
}
