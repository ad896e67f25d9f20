namespace Bytescout.Watermarking
{
	public enum AbsoluteCoordinateUnits
	{
		Pixels,
		Percents
	}
}
