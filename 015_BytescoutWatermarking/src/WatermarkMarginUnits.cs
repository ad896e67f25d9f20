namespace Bytescout.Watermarking
{
	public enum WatermarkMarginUnits
	{
		Pixels,
		Percents
	}
}
