using System;

namespace Bytescout.Spreadsheet
{
    /// <summary>
    /// Represents row information of worksheet
    /// </summary>
    public interface IRow
  {
        
    /// <summary>
    /// Height of the row in twips = 1/20th of a point
    /// </summary>
    uint Height { get;set;}

    /// <summary>
    /// Hidden
    /// </summary>
    bool Hidden { get;set;}
    
    /// <summary>
    /// Int32 is the same type as int, so this indexer matches the int indexers elsewhere.
    /// </summary>
    Cell this[Int32 Index] { get;}

    int ColumnMin { get; }

    int ColumnMax { get; }

    bool IsNotEmptyCells { get; }

    /// <summary>
    /// Insert new cells to first cell position on the row
    /// </summary>
    /// <param name="Index"></param>
    /// <param name="CellCount"></param>
    void InsertCell(int Index, int CellCount);
    
    /// <summary>
    /// Delete and shift cells
    /// </summary>
    /// <param name="First"></param>
    /// <param name="Last"></param>
    void DeleteCell(int First, int Last);

    string NumberFormat { get;set;}
  }
}
