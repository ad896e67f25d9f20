/*
 * Stores CellsRange values in an untyped list behind a typed indexer, with a constructor that
 * presizes the list for a known count.
 */
using System;
using System.Collections;
using Bytescout.Spreadsheet.Structures;

internal class CellRangeList
{
	ArrayList ranges;

	public CellRangeList()
	{
        ranges = new ArrayList();
    }

	public CellRangeList(int capacity)
	{
        ranges = new ArrayList(capacity);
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
    /// Shallow copy: the new list holds the same entries, so later adds or removes on one list do
    /// not affect the other.
    /// </summary>
    public CellRangeList Clone()
    {
        CellRangeList c = new CellRangeList();
        c.ranges = (ArrayList)ranges.Clone();
        return c;
    }

    public void Add(CellsRange range)
	{
		ranges.Add(range);
    }

	/// <summary>
	/// Equality for the duplicate check comes from CellsRange through IndexOf, and the scan is
	/// linear.
	/// </summary>
	public void AddUnique(CellsRange range)
	{
        if (ranges.IndexOf(range) < 0)
            ranges.Add(range);
    }

    public void AddRange(CellRangeList other)
    {
        ranges.AddRange(other.ranges);
    }

	public int IndexOf(CellsRange range)
	{
        return ranges.IndexOf(range);
    }

	/// <summary>
	/// index may equal Count, which appends.
	/// </summary>
	public void Insert(int index, CellsRange range)
	{
        ranges.Insert(index, range);
    }

	/// <summary>
	/// Removes only the first equal entry and does nothing if none is found.
	/// </summary>
	public void Remove(CellsRange range)
	{
        ranges.Remove(range);
    }

	public void RemoveAt(int index)
	{
        ranges.RemoveAt(index);
	}
}
