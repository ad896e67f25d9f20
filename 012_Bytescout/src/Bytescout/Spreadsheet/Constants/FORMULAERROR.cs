namespace Bytescout.Spreadsheet.Constants
{
  /// <summary>
  /// Formula error values; the values are the BIFF error codes stored in cells and tokens.
  /// </summary>
  public enum FORMULAERROR : byte
  {
    NULL = 0,
    DIV0 = 7,
    VALUE = 15,
    REF = 23,
    NAME = 29,
    NUM = 36,
    NA = 42
  }
}
