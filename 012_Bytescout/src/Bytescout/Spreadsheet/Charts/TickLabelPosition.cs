namespace Bytescout.Spreadsheet.Charts
{
  /// <summary>
  /// Placement of tick labels: high, low, next to the axis, or none.
  /// </summary>
  public enum TickLabelPosition
  {
    High = 0,
    Low = 1,
    NextTo = 2,
    None = 3,
  }
}
