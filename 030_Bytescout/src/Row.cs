/*
 * Holds one table row: a default height of 20, an optional background and a Hashtable of cells
 * keyed by column name. The indexer reads and replaces cells only under keys that already exist.
 * An unknown key returns null on get and is ignored on set, so the indexer never adds a column.
 */
using System;
using System.Collections;
using System.Diagnostics;



internal class Row {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private float height = 20;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private Hashtable cells = new Hashtable();

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private BorderStyle background = null;

    /// <summary>
    /// With init false, the given table itself becomes this row's cells, so a later change made
    /// through either reference affects both; with init true only its keys are used, and each key
    /// gets a new empty Cell.
    /// </summary>
    internal Row(Hashtable cols, bool init) {
        if (!init) {
            this.cells = cols;
            return;
        }
        foreach (object key in cols.Keys) {
            this.cells[key] = new Cell();
        }
    }

    public Cell this[string key]
    {
        get
        {
            if (!this.cells.ContainsKey(key)) return null;
            return this.cells[key] as Cell;
        }
        set
        {
            if (!this.cells.ContainsKey(key)) {
                return;
            }
            this.cells[key] = value;
        }
    }
    public float Height
    {
        get
        {
            return this.height;
        }
        set
        {
            // A zero or negative height throws, so Height always stays positive.
            if (value <= 0) throw new ArgumentOutOfRangeException();
            this.height = value;
        }
    }
    public int CellCount
    {
        get
        {
            return this.cells.Count;
        }
    }
    public BorderStyle Background
    {
        get
        {
            return this.background;
        }
        set
        {
            this.background = value;
        }
    }

    internal Hashtable Cells
    {
        get
        {
            return this.cells;
        }
    }
}
