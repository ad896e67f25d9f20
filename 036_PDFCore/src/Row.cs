/*
 * Holds one table row: its height, background and a Hashtable of CellStyle objects keyed by column
 * key.
 */
using System;
using System.Collections;
using System.Diagnostics;


class Row
{

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private float height = 20f;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private ColorModel background;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private Hashtable cells = new Hashtable();

	public CellStyle this[string key]
	{
		get
		{
			// An unknown key returns null instead of throwing.
			if (!cells.ContainsKey(key))
			{
				return null;
			}
			return cells[key] as CellStyle;
		}
		set
		{
			// Only existing keys are replaced; assigning to an unknown key does nothing, so cells
			// cannot be added through the indexer.
			if (cells.ContainsKey(key))
			{
				cells[key] = value;
			}
		}
	}

	public float Height
	{
		get
		{
			return height;
		}
		set
		{
			if (value <= 0f)
			{
				throw new ArgumentOutOfRangeException();
			}
			height = value;
		}
	}

	public int Count
	{
		get
		{
			return cells.Count;
		}
	}

	public ColorModel Background
	{
		get
		{
			return background;
		}
		set
		{
			background = value;
		}
	}

	internal Hashtable Cells
	{
		get
		{
			return cells;
		}
	}

	internal Row(Hashtable keys, bool createCells)
	{
		if (!createCells)
		{
			// Without cell creation, the given table itself becomes this row's cell table, so both
			// names refer to the same object.
			cells = keys;
			return;
		}
		foreach (object item in keys.Keys)
		{
			cells[item] = new CellStyle();
		}
	}
}
