/*
 * Describes one spreadsheet row: its height, standard-height and hidden settings, indexed access
 * to its cells, the span of columns it uses, its number format, and inserting or deleting cells
 * within it.
 */
using System;

namespace Bytescout.Spreadsheet.COM
{
  public interface IRow
  {
    #region IRow Members

    uint Height
    {
      get;
      set;
    }

    void AutoFit();

    bool UseStandardHeight
    {
      get;
      set;
    }

    bool Hidden
    {
      get;
      set;
    }

    Cell this[int Index] 
    { 
      get;
    }
  
    int ColumnMin{
      get;
    }

    int ColumnMax
  {
    get;
    }
    bool IsFormatted { get; }

    bool IsNotEmptyCells{
      get;
    }

    // RowData Functions
    void InsertCell(int Index, int CellCount);

    void DeleteCell(int First, int Last);

    string NumberFormat { get; set;}

    #endregion

  }

}
