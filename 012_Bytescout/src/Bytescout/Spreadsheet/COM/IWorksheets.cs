/*
 * Manages the worksheet collection. It covers lookup by index or name, name-to-index mapping,
 * adding blank, named or file-loaded sheets, and inserting, moving, copying and deleting sheets,
 * plus the sheet count.
 */
using System;
using System.Text;
using Bytescout.Spreadsheet.BaseClasses;

namespace Bytescout.Spreadsheet.COM
{
  public interface IWorksheets
  {
    Worksheet this[int index]
    { get;}

    Worksheet this[string Name]
    { get;}

    Worksheet ByName(string Name);

    /// <summary>
    /// IndexOf returns a ushort, so its result is never negative.
    /// </summary>
    ushort IndexOf(string Name);

    Worksheet Add(string Name);

    Worksheet Add();

    Worksheet AddFromFile(string FileName);

    Worksheet AddFromFile(string FileName, string Delimiter, System.Text.Encoding Encoding);

    Worksheet Insert(int Index, string Name);

    void Move(int SourceIndex, int DestIndex);

    void Copy(int SourceIndex, int DestIndex, string NewSheetName);

    void Delete(int Index);

    void Delete(string Name);

    void DeleteAll();

    int Count
    {
      get;
    }
    
  }
}
