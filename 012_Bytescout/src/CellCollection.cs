using System;
using System.Collections;
using Bytescout.Spreadsheet;

/// <summary>
/// An ArrayList of cells. Disposing it sets the list to null, so any later member call throws
/// NullReferenceException.
/// </summary>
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
	
	/// <summary>
	/// This is a shallow copy: both collections share the same Cell objects, but each can add and
	/// remove on its own.
	/// </summary>
	internal CellCollection Clone()
	{
        CellCollection c = new CellCollection();
        c.cells = (ArrayList)cells.Clone();
		return c;
	}

	internal void Add(Cell b)
	{
        cells.Add(b);
	}

	/// <summary>
	/// Duplicates are found by Cell equality through a linear scan.
	/// </summary>
	internal void AddUnique(Cell b)
	{
        if (cells.IndexOf(b) < 0)
            cells.Add(b);            
	}

	internal void AddRange(CellCollection b)
	{
        cells.AddRange(b.cells);
	}
	
	/// <summary>
	/// Appends the cells of b that are not already present and keeps b's order. The cost is O(n·m).
	/// </summary>
	internal void MergeMissing(CellCollection b)
	{
		for (int i = 0; i < b.Count; i++)
			if (cells.IndexOf(b[i]) < 0)
				cells.Add(b[i]);
	}

	internal int IndexOf(Cell b)
	{
        return cells.IndexOf(b);
	}

	internal void Insert(int b, Cell c)
	{
        cells.Insert(b, c);
	}

	/// <summary>
	/// Matches by row and column, not by reference, and removes only the first match. Nothing
	/// happens if there is no match.
	/// </summary>
	internal void RemoveByPosition(Cell b)
	{
        for (int r = 0; r < cells.Count; r++)
        {
            Cell f = (Cell)(cells[r]);

            if ((f.RowIndex == b.RowIndex) && (f.ColumnIndex == b.ColumnIndex))
            {
                cells.RemoveAt(r);
                break;
            }
        }
	}

	public void RemoveAt(int b)
	{
        cells.RemoveAt(b);
    }

    public void Clear()
	{
        cells.Clear();
    }
    
    public virtual void Sort(IComparer b)
    {
        cells.Sort(b);
    }

    /// <summary>
    /// Dispose(false) only sets the flag; the finalizer never touches the list.
    /// </summary>
    ~CellCollection()
    {
        Dispose(false);
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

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
