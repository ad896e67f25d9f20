using System;
using System.Collections;
using Bytescout.Spreadsheet.Structures;

/// <summary>
/// Holds CellsRange values. Equality-based members depend on how CellsRange defines Equals.
/// </summary>
internal class CellRangeList
{
	ArrayList ranges;

	public CellRangeList()
	{
        ranges = new ArrayList();
    }

	public CellRangeList(int b)
	{
        ranges = new ArrayList(b);
	}

    public CellsRange this[int index]
	{
		get
		{
            return (CellsRange)ranges[index];
        }

		set
		{
            ranges[index] = value;
        }
    }

    public int Count
	{
		get
		{
            return ranges.Count;
		}
    }

    /// <summary>
    /// This is a shallow copy: the ranges themselves are shared between the original and the clone.
    /// </summary>
    public CellRangeList Clone()
    {
        CellRangeList c = new CellRangeList();
        c.ranges = (ArrayList)ranges.Clone();
        return c;
    }

    public void Add(CellsRange b)
	{
		ranges.Add(b);
    }

	/// <summary>
	/// Skips a range equal to one already in the list. The linear scan makes bulk adds quadratic.
	/// </summary>
	public void AddUnique(CellsRange b)
	{
        if (ranges.IndexOf(b) < 0)
            ranges.Add(b);
    }

    public void AddRange(CellRangeList b)
    {
        ranges.AddRange(b.ranges);
    }

	public int IndexOf(CellsRange b)
	{
        return ranges.IndexOf(b);
    }

	/// <summary>
	/// b may equal Count, which appends.
	/// </summary>
	public void Insert(int b, CellsRange c)
	{
        ranges.Insert(b, c);
    }

	public void Remove(CellsRange b)
	{
        ranges.Remove(b);
    }

	public void RemoveAt(int b)
	{
        ranges.RemoveAt(b);
	}
}
