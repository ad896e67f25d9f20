/*
 * Holds an ordered list of Cell objects with typed access, adds that avoid duplicates, removal by
 * position and sorting by a supplied comparer. Clone copies the list but not the cells, so both
 * collections refer to the same Cell objects. Dispose only drops the list reference and marks the
 * collection disposed, so members that touch the list can no longer be used afterwards.
 */
using System;
using System.Collections;
using Bytescout.Spreadsheet;

internal class CellCollection : IDisposable
{
    private bool disposed = false;
    private ArrayList cells = new ArrayList();

	public CellCollection()
	{
	}

    public Cell this[int index]
	{
		get
		{
            return (Cell)cells[index];
		}
		set
		{
            cells[index] = value;
		}
    }

    public int Count
	{
		get
		{
            return cells.Count;
		}
    }
	
	internal CellCollection Clone()
	{
        CellCollection c = new CellCollection();
        c.cells = (ArrayList)cells.Clone();
		return c;
	}

	internal void Add(Cell cell)
	{
        cells.Add(cell);
	}

	/// <summary>
	/// Whether the cell is present is decided by Cell's Equals through IndexOf, and the search is
	/// linear.
	/// </summary>
	internal void AddUnique(Cell cell)
	{
        if (cells.IndexOf(cell) < 0)
            cells.Add(cell);            
	}

	internal void AddRange(CellCollection other)
	{
        cells.AddRange(other.cells);
	}
	
	/// <summary>
	/// Appends the cells of other that are not already present and keeps their order. The cost is O(n·m).
	/// </summary>
	internal void MergeMissing(CellCollection other)
	{
		for (int i = 0; i < other.Count; i++)
			if (cells.IndexOf(other[i]) < 0)
				cells.Add(other[i]);
	}

	internal int IndexOf(Cell cell)
	{
        return cells.IndexOf(cell);
	}

	internal void Insert(int index, Cell cell)
	{
        cells.Insert(index, cell);
	}

	/// <summary>
	/// Matches by row and column index, not by identity, and removes only the first match; nothing
	/// happens if no cell sits at that position.
	/// </summary>
	internal void RemoveByPosition(Cell cell)
	{
        for (int index = 0; index < cells.Count; index++)
        {
            Cell current = (Cell)(cells[index]);

            if ((current.RowIndex == cell.RowIndex) && (current.ColumnIndex == cell.ColumnIndex))
            {
                cells.RemoveAt(index);
                break;
            }
        }
	}

	public void RemoveAt(int index)
	{
        cells.RemoveAt(index);
    }

    public void Clear()
	{
        cells.Clear();
    }
    
    public virtual void Sort(IComparer comparer)
    {
        cells.Sort(comparer);
    }

    ~CellCollection()
    {
        Dispose(false);
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Only managed state exists, so the finalizer path (false) just sets the flag.
    /// </summary>
    protected virtual void Dispose(bool disposeManagedResources)
    {
        if (!this.disposed)
        {
            if (disposeManagedResources)
            {
                if (this.cells != null)
                    this.cells = null;
            }
            this.disposed = true;
        }
    }
}
