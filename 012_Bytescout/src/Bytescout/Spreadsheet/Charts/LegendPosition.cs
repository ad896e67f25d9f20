namespace Bytescout.Spreadsheet.Charts
{
	/// <summary>
	/// Legend placement: one of four sides, or top-right.
	/// </summary>
	public enum LegendPosition
	{
		Bottom = 0,
		Left = 1,
		Right = 2,
    Top = 3,
		TopRight = 4,
	}
}
