namespace Bytescout.Spreadsheet.Charts
{
	/// <summary>
	/// The side an axis sits on: bottom, left, right or top.
	/// </summary>
	public enum AxisPosition
	{
		Bottom = 0,
		Left = 1,
		Right = 2,
    Top = 3
	}
}
