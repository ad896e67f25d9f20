namespace Bytescout.Spreadsheet.Charts
{
	/// <summary>
	/// Series grouping: percent-stacked, stacked or standard, with no clustered member.
	/// </summary>
	public enum Grouping
	{
		PercentStacked = 0,
		Stacked = 1,
		Standard = 2,
	}
}
