/// <summary>
/// Ordered list of byte arrays over a non-generic ArrayList. The indexer casts each element back to
/// byte[], and the capacity constructor only presizes the store.
/// </summary>
class ByteArrayList
{
	public ByteArrayList()
	{
        items = new System.Collections.ArrayList();
	}

	public ByteArrayList(int capacity)
	{
		items = new System.Collections.ArrayList(capacity);
	}

	public byte[] this[int index]
	{
		get
		{
			return (byte[])items[index];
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

	public void Add(byte[] item)
	{
		items.Add(item);
	}

	public void Clear()
	{
		items.Clear();
	}

	System.Collections.ArrayList items;
}
