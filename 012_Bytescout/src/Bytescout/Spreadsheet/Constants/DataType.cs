/*
 * The kind of value a cell holds, numbered from 0 (BOOLEAN) to 4 (STRING).
 */
namespace Bytescout.Spreadsheet.Constants
{
  public enum DataType : int
  {
    BOOLEAN,
    EMPTY,
    ERROR,
    NUMERIC,
    STRING
  }
}
