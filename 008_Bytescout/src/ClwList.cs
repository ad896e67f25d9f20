/// <summary>
/// Ordered list of Record objects over an ArrayList.
/// </summary>
class ClwList
{
	public Record this[int index]
	{
		get
		{
			return (Record)items[index];
		}
		set
		{
			items[index] = value;
		}
	}

	public int Count
	{
		get
		{
			return items.Count;
		}
	}

	public void Add(Record item)
	{
		items.Add(item);
	}

	public void AddIfAbsent(Record item)
	{
		// IndexOf scans the whole list with Equals, so this check is linear and skips an item
		// already present.
		if (items.IndexOf(item) < 0)
		{
			items.Add(item);
		}
	}

	public void AddRange(ClwList r)
	{
		items.AddRange(r.items);
	}

	public int IndexOf(Record item)
	{
		return items.IndexOf(item);
	}

	public void Remove(Record item)
	{
		// Removes only the first match, and does nothing when the item is absent.
		items.Remove(item);
	}

	public void RemoveAt(int index)
	{
		items.RemoveAt(index);
	}

	System.Collections.ArrayList items = new System.Collections.ArrayList();
}
