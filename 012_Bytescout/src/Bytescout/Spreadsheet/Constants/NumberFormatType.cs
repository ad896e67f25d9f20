/*
 * Number format categories 0 to 7, with 0xFF as Unknown.
 */
using System;

namespace Bytescout.Spreadsheet.Constants
{
  public enum NumberFormatType : byte
  {
    General = 0,
    Decimal = 1,
    Currency = 2,
    Percent = 3,
    Scientific = 4,
    Fraction = 5,
    DateTime = 6, 
    Text = 7,
    Unknown = 0xFF
  }
}
