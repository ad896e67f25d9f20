/*
 * Where an axis crosses: exact value, automatic zero, maximum or minimum.
 */
namespace Bytescout.Spreadsheet.Charts
{
  public enum AxisCrossingPoint
  {
    ExactValue = 0,
    AutoZero = 1,
    Max = 2,
    Min = 3
  }
}
