/*
 * Keeps the table's columns in order, along with a set of their names, and keeps each row's cell
 * table in step with them. Adding a column gives every existing row a new empty Cell under the
 * column's name, and removing one deletes that name from every row. Both operations reach the rows
 * through the owning TableModel.
 */
using System;
using System.Collections;
using System.Collections.Generic;

internal class ColumnCollection : IEnumerable<Column> {
    private readonly TableModel table;
    public Column this[int index]
    {
        get
        {
            if (index < 0 || index >= this.ColumnCount) throw new IndexOutOfRangeException();
            return this.columns[index];
        }
    }
    public int ColumnCount
    {
        get
        {
            return this.columns.Count;
        }
    }
    internal Hashtable ColumnKeys
    {
        get
        {
            return this.columnKeys;
        }
    }
    private readonly List<Column> columns = new List<Column>();
    private readonly Hashtable columnKeys = new Hashtable();

    internal ColumnCollection(TableModel table) {
        this.table = table;
    }

    /// <summary>
    /// A name already in columnKeys makes the call do nothing, which keeps names unique; the
    /// Hashtable serves only as a set, and its values are empty strings.
    /// </summary>
    public void Add(Column column) {
        if (this.columnKeys.Contains(column.Name)) return;
        this.columns.Add(column);
        for (int i = 0; i < this.table.Rows.RowCount; i++) {
            this.table.Rows[i].Cells.Add(column.Name, new Cell());
        }
        this.columnKeys[column.Name] = "";
    }

    /// <summary>
    /// Cells are removed from every row before the column leaves the list, since each row's key is
    /// read from columns[index].
    /// </summary>
    public void RemoveColumn(int index) {
        if (index < 0 || index >= this.ColumnCount) throw new IndexOutOfRangeException();
        for (int i = 0; i < this.table.Rows.RowCount; i++)
        {
            Hashtable tempht = this.table.Rows[i].Cells;
            string tempcol = this.columns[index].Name;
            tempht.Remove(tempcol);
        }
        this.columnKeys.Remove(this.columns[index].Name);
        this.columns.RemoveAt(index);
    }

    #region IEnumerable<Column> members

    [System.Runtime.InteropServices.ComVisibleAttribute(false)]
    public IEnumerator<Column> GetEnumerator() {
        return this.columns.GetEnumerator();
    }

    #endregion

    #region IEnumerable members

    IEnumerator IEnumerable.GetEnumerator() {
        return this.GetEnumerator();
    }

    #endregion
}
