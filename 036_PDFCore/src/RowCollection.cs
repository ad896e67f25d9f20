/*
 * Keeps rows in insertion order, with bounds-checked access and removal.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;


class RowCollection : IEnumerable<Row>, IEnumerable
{

	private readonly List<Row> rows = new List<Row>();

	public Row this[int index]
	{
		get
		{
			if (index < 0 || index >= Count)
			{
				throw new IndexOutOfRangeException();
			}
			return rows[index];
		}
	}

	public int Count
	{
		get
		{
			return rows.Count;
		}
	}

	internal RowCollection()
	{
	}

	public void Add(Row row)
	{
		// Any row is accepted, including a duplicate, and nothing here checks its cells against
		// the table's columns.
		rows.Add(row);
	}

	public void RemoveRowAt(int index)
	{
		if (index < 0 || index >= Count)
		{
			throw new IndexOutOfRangeException();
		}
		rows.RemoveAt(index);
	}

	[ComVisible(false)]
	public IEnumerator<Row> GetEnumerator()
	{
		return rows.GetEnumerator();
	}

	IEnumerator IEnumerable.GetEnumerator()
	{
		return GetEnumerator();
	}
}
