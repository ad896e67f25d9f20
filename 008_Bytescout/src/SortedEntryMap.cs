/// <summary>
/// Map from int keys to SortedEntry objects over a SortedList, which keeps keys ascending so
/// entries can be read by key or by sorted position.
/// </summary>
class SortedEntryMap
{
	public SortedEntry this[int key]
	{
		get
		{
			return (SortedEntry)entries[key];
		}
	}

	public void Add(int key, SortedEntry value)
	{
		entries.Add(key, value);
	}

	public int Count
	{
		get
		{
			return entries.Count;
		}
	}

	public bool ContainsKey(int key)
	{
		return entries.ContainsKey(key);
	}

	public SortedEntry GetValueAt(int index)
	{
		// index is a position in key order, not a key: with keys 7 and 3, position 0 holds the
		// entry for 3.
		return (SortedEntry)entries.GetByIndex(index);
	}

	public int GetKeyAt(int index)
	{
		return (int)entries.GetKey(index);
	}

	public virtual System.Collections.ICollection Keys
	{
		get
		{
            return entries.Keys;
		}
	}

	System.Collections.SortedList entries = new System.Collections.SortedList();
}
