namespace Bytescout.Spreadsheet.Constants
{
  /// <summary>
  /// Type of a formula cell's cached result (Cell.valueTypeCode).
  /// </summary>
  internal enum ValueType : byte
  {
    STRING = 0,
    BOOLERR = 1,
    FORMULAERROR = 2,
    EMPTY = 3,
    DOUBLE = 5
  }
}
