/*
 * Ushort codes for blank, boolean/error, formula, number, label and RK cells.
 */
namespace Bytescout.Spreadsheet.Constants
{
  public enum CellType : ushort
  {
    BLANK = 0x201,
    BOOLERR = 0x205,
    FORMULA = 0x6,
    NUMBER = 0x203,
    LABEL = 0x204,
    LABELSST = 0xfd,
    RK = 0x27e,
  }
}
