/*
 * Ordered list of Column objects over an ArrayList, with insertion, removal, duplicate-free adding
 * and cloning.
 */
using Bytescout.Spreadsheet;

class ColumnList
{
	public ColumnList()
	{
		items = new System.Collections.ArrayList();
	}

	/// <summary>
	/// Presizes the backing store to capacity, while Count still starts at zero.
	/// </summary>
	public ColumnList(int capacity)
	{
		items = new System.Collections.ArrayList(capacity);
	}

	public Column this[int index]
	{
		get
		{
			return (Column)items[index];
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

	public ColumnList Clone()
	{
		// ArrayList.Clone is shallow, so the copy has its own order and membership but shares the
		// same Column objects.
		return new ColumnList() { items = (System.Collections.ArrayList)items.Clone() };
	}

	public void Add(Column item)
	{
		items.Add(item);
	}

	public void AddIfAbsent(Column item)
	{
		// Linear Equals scan; an item already present is left where it is.
		if (items.IndexOf(item) < 0)
		{
			items.Add(item);
		}
	}

	public void AddRange(ColumnList r)
	{
		items.AddRange(r.items);
	}

	public int IndexOf(Column item)
	{
		return items.IndexOf(item);
	}

	public void Insert(int index, Column item)
	{
		items.Insert(index, item);
	}

	public void Remove(Column item)
	{
		items.Remove(item);
	}

	public void RemoveAt(int index)
	{
		items.RemoveAt(index);
	}

	System.Collections.ArrayList items;
}
