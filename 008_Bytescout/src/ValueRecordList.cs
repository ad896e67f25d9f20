/// <summary>
/// Ordered list of ValueRecord objects over an ArrayList. AddIfAbsent appends only when a linear
/// Equals scan finds no equal item.
/// </summary>
class ValueRecordList
{
	public ValueRecord this[int index]
	{
		get
		{
			return (ValueRecord)items[index];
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

	public void Add(ValueRecord item)
	{
		items.Add(item);
	}

	public void AddIfAbsent(ValueRecord item)
	{
		if (items.IndexOf(item) < 0)
		{
			items.Add(item);
		}
	}

	System.Collections.ArrayList items = new System.Collections.ArrayList();
}
