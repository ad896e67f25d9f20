/*
 * Underline kinds, where the accounting variants use 0x21 and 0x22, not 3 and 4.
 */
using System;

namespace Bytescout.Spreadsheet.Constants
{
  public enum FontUnderlineStyle : byte
  {
    None = 0,
    Single = 1,
    Double = 2,
    SingleAccounting = 0x21,
    DoubleAccounting = 0x22
  }
}
