/*
 * Font size units; Cm shares the value of Percents, so the two compare equal.
 */
namespace Bytescout.Watermarking
{
	public enum FontSizeType
	{
		Percents,
		Points,
		Cm = Percents
	}
}
