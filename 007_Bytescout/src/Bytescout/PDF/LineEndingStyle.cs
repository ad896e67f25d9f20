namespace Bytescout.PDF
{
	/// <summary>
	/// The line ending style of line and polyline annotations. None is 5, not 0.
	/// </summary>
	public enum LineEndingStyle
	{
		Square = 0,
		Circle = 1,
		Diamond = 2,
		OpenArrow = 3,
		ClosedArrow = 4,
		None = 5,
		Butt = 6,
		ROpenArrow = 7,
		RClosedArrow = 8,
		Slash = 9,
	}
}
