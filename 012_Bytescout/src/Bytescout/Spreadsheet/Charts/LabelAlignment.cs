namespace Bytescout.Spreadsheet.Charts
{
  /// <summary>
  /// Label alignment choices: center, left or right.
  /// </summary>
  public enum LabelAlignment
  {
    Center = 0,
    Left = 1,
    Right = 2,
  }
}
