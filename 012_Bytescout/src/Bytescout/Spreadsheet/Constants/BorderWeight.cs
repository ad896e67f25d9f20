/*
 * Border weight codes stored as signed shorts, where Medium is negative.
 */
namespace Bytescout.Spreadsheet.Constants
{
  public enum BorderWeight : short
  {
    Hairline = 1,
    Thin = 2,
    Medium = -(28 + 4110),
    Thick = 4
  }
}
