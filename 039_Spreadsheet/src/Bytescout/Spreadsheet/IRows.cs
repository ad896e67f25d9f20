/*
 * Declares indexed access to worksheet rows, with insert, delete and copy-paste over row spans and
 * the formatted row bounds.
 */
using System;

namespace Bytescout.Spreadsheet
{
    /// <summary>
    /// Represents array of Row
    /// </summary>
    public interface IRows
  {
    Row this[int Index] { get;}

    void Insert(int Index, int RowCount);

    void Delete(int First, int Last);

    void CopyAndPaste(int First, int Last, int Dest);

    int FirstFormatedRow { get;}

    int LastFormatedRow { get;}

  }
}
