/*
 * Axis direction: values run from maximum to minimum, or the reverse.
 */
namespace Bytescout.Spreadsheet.Charts
{
  public enum AxisOrientation
  {
    MaxMin = 0,
    MinMax = 1,
  }
}
