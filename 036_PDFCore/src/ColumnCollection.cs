/*
 * Keeps a table's columns in order and keeps the rows already in the owning Table2's Rows in step
 * with them. Adding a column adds a new CellStyle under its key to each of those rows, and
 * removing one removes that key from each row. The columnKeys table records the keys in use, and
 * Table2.CreateRow copies it into new rows.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;


class ColumnCollection : IEnumerable<Column>, IEnumerable
{

	private readonly Table2 table;

	private readonly List<Column> columns = new List<Column>();

	private readonly Hashtable columnKeys = new Hashtable();

	public Column this[int index]
	{
		get
		{
			if (index < 0 || index >= Count)
			{
				throw new IndexOutOfRangeException();
			}
			return columns[index];
		}
	}

	public int Count
	{
		get
		{
			return columns.Count;
		}
	}

	internal Hashtable ColumnKeys
	{
		get
		{
			return columnKeys;
		}
	}

	internal ColumnCollection(Table2 owner)
	{
		table = owner;
	}

	public void Add(Column column)
	{
		// A column whose key is already present is ignored without an error.
		if (columnKeys.Contains(column.Key))
		{
			return;
		}
		columns.Add(column);
		for (int i = 0; i < table.Rows.Count; i++)
		{
			table.Rows[i].Cells.Add(column.Key, new CellStyle());
		}
		columnKeys[column.Key] = "";
	}

	public void RemoveAt(int index)
	{
		if (index < 0 || index >= Count)
		{
			throw new IndexOutOfRangeException();
		}
		for (int i = 0; i < table.Rows.Count; i++)
		{
			table.Rows[i].Cells.Remove(columns[index].Key);
		}
		columnKeys.Remove(columns[index].Key);
		columns.RemoveAt(index);
	}

	[ComVisible(false)]
	public IEnumerator<Column> GetEnumerator()
	{
		return columns.GetEnumerator();
	}

	IEnumerator IEnumerable.GetEnumerator()
	{
		return GetEnumerator();
	}
}
