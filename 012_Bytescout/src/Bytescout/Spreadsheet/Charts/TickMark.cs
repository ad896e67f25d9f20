namespace Bytescout.Spreadsheet.Charts
{
	/// <summary>
	/// Where tick marks are drawn relative to the axis, or none.
	/// </summary>
	public enum TickMark
	{
		Cross = 0,
		Inside = 1,
		None = 2,
		Outside = 3,
	}
}
