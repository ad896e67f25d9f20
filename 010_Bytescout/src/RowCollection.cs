using System;
using System.Buffers;
using System.Collections;
using System.Collections.Generic;
using System.IO.Compression;
using System.Linq;

/// <summary>
/// Holds rows only; it does not add or remove cell entries, which is left to the column collection
/// when columns change.
/// </summary>
internal class RowCollection : IEnumerable<StyleCollection>
{
    #region Constructors
    internal RowCollection()
    {
    } // constructor
    #endregion

    #region Indexers
    public StyleCollection this[int index]
    {
        get
        {
            // Throws IndexOutOfRangeException rather than the ArgumentOutOfRangeException the list
            // would throw, matching the column collection.
            if (index < 0 || index >= Count) throw new IndexOutOfRangeException();
            return rows[index];
        } // get
    } // Indexer
    #endregion

    #region Properties
    /// <summary>Returns a count of rows in the collection. (Read Only.)</summary>
    public int Count => rows.Count;
    #endregion

    #region Methods
    /// <summary>Adds the specified row to the collection.</summary>
    public void Add(StyleCollection row) => rows.Add(row);

    /// <summary>Removes the row from the collection, using the given index.</summary>
    public void RemoveAt(int index)
    {
        if (index < 0 || index >= Count) throw new IndexOutOfRangeException();
        rows.RemoveAt(index);
    } // RemoveAt
    #endregion
    #region Functions

    /// <summary>Returns a <see cref="IEnumerator"/> that can iterate through a collection. (Inherited from <see cref="IEnumerable"/>.)</summary>
    [System.Runtime.InteropServices.ComVisibleAttribute(false)]
    public IEnumerator<StyleCollection> GetEnumerator() => rows.GetEnumerator();
    #endregion

    #region IEnumerable impl
    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
    #endregion

    #region Variables
    /// <summary>
    /// Rows keep their insertion order, so an index here matches the order in which rows were
    /// added.
    /// </summary>
    private readonly List<StyleCollection> rows = new List<StyleCollection>();
    #endregion
} // RowCollection
