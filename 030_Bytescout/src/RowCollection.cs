/*
 * Stores rows in insertion order and gives indexed access that throws IndexOutOfRangeException for
 * any index outside 0 to RowCount - 1. Add appends each row as given, without comparing its cells
 * to any column list.
 */
using System;
using System.Collections;
using System.Collections.Generic;

internal class RowCollection : IEnumerable<Row> {
    private readonly List<Row> rows = new List<Row>();
    internal RowCollection() {
    }

    public Row this[int index]
    {
        get
        {
            if (index < 0 || index >= this.RowCount) throw new IndexOutOfRangeException();
            return this.rows[index];
        }
    }
    public int RowCount
    {
        get
        {
            return this.rows.Count;
        }
    }

    public void Add(Row row) {
        this.rows.Add(row);
    }

    /// <summary>
    /// Removing a row shifts every later row down by one, so an index held across a removal may
    /// then point at a different row.
    /// </summary>
    public void RemoveRow(int index)
    {
        if (index < 0 || index >= this.RowCount) throw new IndexOutOfRangeException();
        this.rows.RemoveAt(index);
    }

    #region IEnumerable<Row> members

    [System.Runtime.InteropServices.ComVisibleAttribute(false)]
    public IEnumerator<Row> GetEnumerator() {
        return this.rows.GetEnumerator();
    }

    #endregion

    #region IEnumerable members

    IEnumerator IEnumerable.GetEnumerator() {
        return this.GetEnumerator();
    }

    #endregion
}
