using System;
using System.Collections;
using Bytescout.Spreadsheet.BaseClasses;

internal class CellAddressList
{
	ArrayList addresses = new ArrayList();

	public CellAddressList()
	{
	}

	public CellAddress this[int index]
	{
		get
		{
            return (CellAddress)addresses[index];
		}
		set
		{
            addresses[index] = value;
		}
    }

    public int Count
	{
		get
		{
            return addresses.Count;
        }
    }

	public void Add(CellAddress b)
	{
        addresses.Add(b);
	}

	/// <summary>
	/// Uses CellAddress equality, not reference identity. The check is a linear scan, so adding n
	/// items costs O(n²).
	/// </summary>
	public void AddUnique(CellAddress b)
	{
        if (addresses.IndexOf(b) < 0)
            addresses.Add(b);
	}
}
