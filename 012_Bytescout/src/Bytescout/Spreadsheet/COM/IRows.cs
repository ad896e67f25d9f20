/*
 * Gives indexed access to a sheet's rows, with bulk insert, delete and copy-and-paste, and the
 * bounds of formatted rows.
 */
using System;

namespace Bytescout.Spreadsheet.COM
{
  public interface IRows
  {
    Row this[int Index] 
    { 
      get;
    }

    void Insert(int Index, int RowCount);

    void Insert(int Index);

    void Delete(int First, int Last);

    void Delete(int Index);

    void CopyAndPaste(int First, int Last, int Dest);

    int FirstFormatedRow { get; }

    int LastFormatedRow { get;}

  }
}
