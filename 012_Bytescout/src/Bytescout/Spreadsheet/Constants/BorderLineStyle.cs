namespace Bytescout.Spreadsheet.Constants
{
  /// <summary>
  /// Line styles of chart and range borders. LineStyleNone and Double have the numbers the
  /// chart code casts (-4142 for no line, -4119 for the refused double line).
  /// </summary>
  public enum BorderLineStyle
  {
    LineStyleNone = -4142,
    Solid = 1,
    Continuous,
    Dash,
    Dot,
    DashDot,
    DashDotDot,
    Double = -4119,
    SlantDashDot = 8
  }
}
