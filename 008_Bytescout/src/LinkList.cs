/// <summary>
/// Ordered list of Link objects over an ArrayList. It supports positional insert and removal, and
/// adds an item only when no equal item is present.
/// </summary>
class LinkList
{
	public Link this[int index]
	{
		get
		{
			return (Link)items[index];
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

	public void Add(Link item)
	{
		items.Add(item);
	}

	public void AddIfAbsent(Link item)
	{
		if (items.IndexOf(item) < 0)
		{
			items.Add(item);
		}
	}

	public void Insert(int index, Link item)
	{
		items.Insert(index, item);
	}

	public void RemoveAt(int index)
	{
		items.RemoveAt(index);
	}

	System.Collections.ArrayList items = new System.Collections.ArrayList();
}
