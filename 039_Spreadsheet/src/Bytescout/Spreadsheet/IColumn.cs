using System;

namespace Bytescout.Spreadsheet
{
    /// <summary>
    /// Represents column information of worksheet
    /// </summary>
    public interface IColumn
  {
  
    /// <summary>
    /// Width of the column in 1/256 of a character width
    /// </summary>
    uint Width { get;set;}

    /// <summary>
    /// Returns the concrete Cell class, not ICell.
    /// </summary>
    Cell this[int Index] { get;}

    string NumberFormat { get;set; }
    bool Hidden { get;set;}
  }
}
