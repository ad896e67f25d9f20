/*
 * Wraps an untyped list of CellAddress values behind a typed indexer; AddUnique skips an address
 * already present, using the equality CellAddress defines through ArrayList.IndexOf.
 */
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

	public void Add(CellAddress address)
	{
        addresses.Add(address);
	}

	public void AddUnique(CellAddress address)
	{
        if (addresses.IndexOf(address) < 0)
            addresses.Add(address);
	}
}
