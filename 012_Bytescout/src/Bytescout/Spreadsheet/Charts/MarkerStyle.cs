namespace Bytescout.Spreadsheet.Charts
{
	/// <summary>
	/// Series marker shapes.
	/// </summary>
	public enum MarkerStyle
	{
		None,
		Square,
		Diamond,
		Triangle,
		X,
		Star,
		Dot,
		Dash,
		Circle,
		Plus,
		Picture
	}
}
