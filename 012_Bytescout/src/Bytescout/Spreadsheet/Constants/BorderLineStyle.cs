namespace Bytescout.Spreadsheet.Constants
{
  /// <summary>
  /// Line styles of chart and range borders.
  /// </summary>
  public enum BorderLineStyle
  {
    LineStyleNone,
    Solid,
    Continuous,
    Dash,
    Dot,
    DashDot,
    DashDotDot,
    Double,
    SlantDashDot
  }
}
