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

	public void Add(Column b)
	{
        columns.Add(b);
    }

	/// <summary>
	/// Skips a column equal to one already present, using a linear scan.
	/// </summary>
	public void AddUnique(Column b)
	{
        if (columns.IndexOf(b) < 0)
            columns.Add(b);
    }

	/// <summary>
	/// b may equal Count. Later columns shift up by one.
	/// </summary>
	public void Insert(int b, Column c)
	{
        columns.Insert(b, c);
    }

	public void RemoveAt(int b)
	{
        columns.RemoveAt(b);
    }
}
