/*
 * Holds Column objects in order behind a typed indexer.
 */
using System;
using System.Collections;
using Bytescout.Spreadsheet;

internal class ColumnList
{
	ArrayList columns = new ArrayList();

	public ColumnList()
	{
	}

    public Column this[int index]
	{
		get
		{
            return (Column)columns[index];
		}
		set
		{
            columns[index] = value;
		}
    }

    public int Count
	{
		get
		{
            return columns.Count;
        }
    }

	public void Add(Column column)
	{
        columns.Add(column);
    }

	/// <summary>
	/// Skips a column already present according to Column's Equals; the check scans the whole list.
	/// </summary>
	public void AddUnique(Column column)
	{
        if (columns.IndexOf(column) < 0)
            columns.Add(column);
    }

	/// <summary>
	/// index may equal Count. Later columns shift up by one.
	/// </summary>
	public void Insert(int index, Column column)
	{
        columns.Insert(index, column);
    }

	/// <summary>
	/// Later columns shift down by one, so any index held elsewhere past this point now points one
	/// entry further on.
	/// </summary>
	public void RemoveAt(int index)
	{
        columns.RemoveAt(index);
    }
}
