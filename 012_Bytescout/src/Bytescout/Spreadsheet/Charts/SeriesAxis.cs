namespace Bytescout.Spreadsheet.Charts
{
    /// <summary>
    /// Axis that is used in 3D cart only
    /// </summary>
	public class SeriesAxis : ChartAxis
	{
		internal SeriesAxis(Spreadsheet ss)
            : base(ss)
		{
		}
	}
}
