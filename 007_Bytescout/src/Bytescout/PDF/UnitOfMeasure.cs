namespace Bytescout.PDF
{
	/// <summary>
	/// Units in which page sizes are given.
	/// </summary>
	public enum UnitOfMeasure
	{
		Document = 0,
		Inch = 1,
		Centimeter = 2,
		Millimeter = 3,
		Twip = 4,
		Pixel96DPI = 5,
		Pixel120DPI = 6,
	}
}
