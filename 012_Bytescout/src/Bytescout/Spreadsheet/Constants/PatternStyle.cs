namespace Bytescout.Spreadsheet.Constants
{
  /// <summary>
  /// Cell fill patterns. ExtendedFormatRecord maps them to the BIFF pattern codes; -4142 and 17
  /// are kept free, CellFill uses them as "default" and "empty" markers.
  /// </summary>
  public enum PatternStyle
  {
    None = 0,
    Solid = 1,
    Gray50 = 2,
    Gray75 = 3,
    Gray25 = 4,
    Horizontal = 5,
    Vertical = 6,
    Down = 7,
    Up = 8,
    Checker = 9,
    CrissCross = 10,
    LightHorizontal = 11,
    LightVertical = 12,
    LightDown = 13,
    LightUp = 14,
    Grid = 15,
    SemiGray75 = 16,
    Gray16 = 18,
    Gray8 = 19
  }
}
