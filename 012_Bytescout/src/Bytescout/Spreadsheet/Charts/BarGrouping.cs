namespace Bytescout.Spreadsheet.Charts
{
  /// <summary>
  /// How bar series are grouped: clustered, stacked, percent-stacked or standard.
  /// </summary>
  public enum BarGrouping
  {
    Clustered = 0,
    PercentStacked = 1,
    Stacked = 2,
    Standard = 3
  }
}
