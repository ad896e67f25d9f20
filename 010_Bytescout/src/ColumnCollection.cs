/*
 * Keeps an ordered list of FormField2 columns for a TextStyle owner and keeps every entry of
 * owner.Metrics in step with it. Adding a column adds a new CellFormat under the column's
 * Identifier to each metric's Entries, and removing a column drops that key from each one. The
 * nameIndex table records which identifiers are present, so adding a second column with an
 * identifier already in the table changes nothing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;

internal class ColumnCollection : IEnumerable<FormField2>
{
    #region Variables
    private readonly TextStyle owner;
    private readonly List<FormField2> columns = new List<FormField2>();
    /// <summary>
    /// Only the keys matter here; each value is an empty string, used purely as a membership set of
    /// column identifiers.
    /// </summary>
    private readonly Hashtable nameIndex = new Hashtable();
    #endregion

    #region Constructors
    internal ColumnCollection(TextStyle parentTable) => owner = parentTable;
    #endregion

    #region Methods
    /// <summary>Adds a column that represents the suppled name.</summary>
    public void Add(FormField2 column)
    {
        // A duplicate identifier is ignored without an error, so neither the list nor any metric
        // gets a second entry.
        if (nameIndex.Contains(column.Identifier) == false)
        {
            columns.Add(column);
            for (int i = 0; i < owner.Metrics.Count; i++)
            {
                owner.Metrics[i].Entries.Add(column.Identifier, new CellFormat());
            }
            // The identifier is registered only after every metric has received its CellFormat.
            nameIndex[column.Identifier] = "";
        }
    }

    /// <summary>Removes the column at given index</summary>
    public void RemoveAt(int index)
    {
        if (index < 0 || index >= Count)
            throw new IndexOutOfRangeException();
        for (int i = 0; i < owner.Metrics.Count; i++)
        {
            // Entries are cleared before columns.RemoveAt, because columns[index] is read here and
            // on the next step to find the identifier.
            owner.Metrics[i].Entries.Remove(columns[index].Identifier);
        }
        nameIndex.Remove(columns[index].Identifier);
        columns.RemoveAt(index);
    }
    #endregion


    #region Properties

    public FormField2 this[int index]
    {
        get
        {
            if (index < 0 || index >= Count)
                throw new IndexOutOfRangeException();
            return columns[index];
        }
    }
    /// <summary>Returns a count of columns in the collection. (Read Only.)</summary>
    public int Count => columns.Count;
    /// <summary>
    /// Exposes the live table, so internal callers can test identifier membership without scanning
    /// the list.
    /// </summary>
    internal Hashtable NameIndex => nameIndex;
    #endregion

    #region Gets
    /// <summary>Returns a <see cref="IEnumerator"/> that can iterate through a collection. (Inherited from <see cref="IEnumerable"/>.)</summary>
    [ComVisible(false)]
    public IEnumerator<FormField2> GetEnumerator() => columns.GetEnumerator();
    #endregion
    #region IEnumerable impl
    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
    #endregion
}
