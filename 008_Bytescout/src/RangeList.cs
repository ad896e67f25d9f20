/*
 * List of Range objects over an ArrayList. ToArray builds a typed Range array so callers avoid
 * casting, and Clear empties the list.
 */
using Bytescout.Spreadsheet;

class RangeList
{
	public Range this[int index]
	{
		get
		{
			return (Range)items[index];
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

	public void Add(Range item)
	{
		items.Add(item);
	}

	public void Clear()
	{
		items.Clear();
	}

	public Range[] ToArray()
	{
		return (Range[])items.ToArray(typeof(Range));
	}

	System.Collections.ArrayList items = new System.Collections.ArrayList();
}
