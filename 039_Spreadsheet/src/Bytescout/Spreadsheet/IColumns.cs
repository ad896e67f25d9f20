/*
 * Declares indexed access to worksheet columns, with insert, delete and copy-paste over column
 * spans and the formatted column bounds.
 */
using System;

namespace Bytescout.Spreadsheet
{
    /// <summary>
    /// Represents array of Column
    /// </summary>
    public interface IColumns
  {
  
    Column this[int Index] { get;}
    
    void Insert(int Index, int ColumnCount);

    void Delete(int First, int Last);

    void CopyAndPaste(int First, int Last, int Dest);

    int FirstFormatedColumn { get;}

    int LastFormatedColumn { get;}


  }
}
