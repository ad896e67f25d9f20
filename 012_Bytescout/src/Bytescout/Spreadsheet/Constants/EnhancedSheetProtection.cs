/*
 * Bit flags for sheet protection options, one bit each from 0x1 to 0x4000. Combine them with |;
 * for example, FormatCells | Sort is 0x804.
 */
using System;

namespace Bytescout.Spreadsheet.Constants
{
  [Flags]
  public enum EnhancedSheetProtection : ushort
  {
    Object = 1,
    Scenario = 2,
    FormatCells = 4,
    FormatColumns = 8,
    FormatRows = 0x10,
    InsertColumns = 0x20,
    InsertRows = 0x40,
    InsertHyperlinks = 0x80,
    DeleteColumns = 0x100,
    DeleteRows = 0x200,
    SelectLockedCells = 0x400,
    Sort = 0x800,
    AutoFilter = 0x1000,
    PivotTables = 0x2000,
    SelectUnlockedCells = 0x4000,
  }

}
