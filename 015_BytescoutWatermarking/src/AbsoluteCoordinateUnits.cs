namespace Bytescout.Watermarking
{
	public enum AbsoluteCoordinateUnits
	{
		Pixels,
		Percents,
		Pixel = Pixels,
		RelativeInPercents = Percents,
		// the engine places in pixels or percents only
		Points = Pixels,
		Inches = Pixels,
		Centimeters = Pixels,
		Millimeters = Pixels
	}
}
