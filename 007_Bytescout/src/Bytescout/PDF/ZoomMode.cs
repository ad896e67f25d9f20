namespace Bytescout.PDF
{
	/// <summary>
	/// The zoom mode of a destination.
	/// </summary>
	public enum ZoomMode
	{
		FitXYZ = 0,
		FitPage = 1,
		FitHorizontal = 2,
		FitVertical = 3,
		FitRectangle = 4,
		FitBounding = 5,
		FitBoundingHorizontal = 6,
		FitBoundingVertical = 7,
	}
}
