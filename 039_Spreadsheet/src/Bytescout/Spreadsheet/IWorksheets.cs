using System;

namespace Bytescout.Spreadsheet
{
    /// <summary>
    /// Represents array of Worksheet
    /// </summary>
    public interface IWorksheets
  {
    /// <summary>
    /// Index is the position in this array, the same numbering used by Insert, Move, Copy and
    /// Delete.
    /// </summary>
    Worksheet this[int index] { get;}

    Worksheet ByName(string Name);

    /// <summary>
    /// Returns ushort, while the indexer and the other index parameters are int. It widens to int
    /// implicitly.
    /// </summary>
    ushort IndexOf(string Name);

    /// <summary>
    /// Add new worksheet, its index is the last of this array
    /// </summary>
    /// <param name="Name">Name of new worksheet</param>
    /// <returns>Pointer of new worksheet</returns>
    Worksheet Add(string Name);

    /// <summary>
    /// Add new worksheet, its index is the last of this array
    /// </summary>
    /// <returns>Pointer of new worksheet</returns>
    Worksheet Add2();

    /// <summary>
    /// Insert new worksheet, its index is specified
    /// </summary>
    /// <param name="Index">Index of new worksheet</param>
    /// <param name="Name">Name of new worksheet</param>
    /// <returns>Pointer of new worksheet</returns>
    Worksheet Insert(int Index, string Name);

    /// <summary>
    /// Move worksheet to other index
    /// </summary>
    /// <param name="SourceIndex">Index of worksheet to move</param>
    /// <param name="DestIndex">Dest index of worksheet</param>
    void Move(int SourceIndex, int DestIndex);

    /// <summary>
    /// Copy worksheet to other index
    /// </summary>
    /// <param name="SourceIndex">Index of source worksheet</param>
    /// <param name="DestIndex">Index of dest worksheet</param>
    /// <param name="NewSheetName">Name of dest worksheet</param>
    void Copy(int SourceIndex, int DestIndex, string NewSheetName);

    /// <summary>
    /// Delete worksheet
    /// </summary>
    /// <param name="Index">Index of worksheet</param>
    void Delete(int Index);

    /// <summary>
    /// Removes the worksheet matching Name, whereas Delete takes its position in this array.
    /// </summary>
    void Delete2(string Name);
    
    void DeleteAll();

    int Count { get;}
  }
}
