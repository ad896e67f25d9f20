namespace Bytescout.Spreadsheet.Charts
{
	/// <summary>
	/// Dash patterns for chart lines: solid, plus dashed and dotted variants.
	/// </summary>
	public enum ChartLineStyle
	{
		Dash = 0,
		DashDot = 1,
		Dot = 2,
		LgDash = 3,
		LgDashDot = 4,
		LgDashDotDot = 5,
		Solid = 6,
		SysDash = 7,
		SysDashDot = 8,
		SysDashDotDot = 9,
		SysDot = 10,
	}
}
