/// <summary>
/// Growable list of bool values on an array that starts with 10 slots and doubles when full, with
/// Count marking how many slots are in use. The indexer only reaches those slots. Add writes into
/// the next free slot, calling EnsureCapacity first when the array is full. ToArray returns a copy
/// trimmed to Count.
/// </summary>
class BoolList
{
	private const int DefaultCapacity = 10;
	private int count;

	public bool this[int index]
	{
		get
		{
			// A negative index passes this test, but the array access then throws
			// IndexOutOfRangeException as well.
			if (index < count)
			{
				return items[index];
			}
			throw new System.IndexOutOfRangeException();
		}
		set
		{
			if (index < count)
			{
				items[index] = value;
				return;
			}
			throw new System.IndexOutOfRangeException();
		}
	}

	public int Count
	{
		get
		{
			return count;
		}
	}

	public int Capacity
	{
		get
		{
			return items.Length;
		}
		set
		{
            bool[] t = new bool[value];
            if (value > items.Length)
            {
                System.Array.Copy(items, t, count);
                items = t;
                return;
            }
			if (value > count)
			{
                System.Array.Copy(items, t, count);
                items = t;
				return;
			}
			if (value > 0)
			{
                System.Array.Copy(items, t, value);
                items = t;
				return;
			}
            items = new bool[DefaultCapacity];
		}
	}

	public int Add(bool item)
	{
		int i = count;
		if (i == items.Length)
		{
			// With 10 items, adding an 11th calls EnsureCapacity(11), which doubles the length to
			// 20 and copies the 10 items over.
			EnsureCapacity(count + 1);
		}
		items[count] = item;
		return count++;
	}

	public bool[] ToArray()
	{
        bool[] t = new bool[count];
        System.Array.Copy(items, t, count);
        return t;
	}

	private void EnsureCapacity(int length)
	{
		int i = items.Length;
		if (i < length)
		{
			int newCapacity = ((items.Length != 0) ? (items.Length * 2) : 10);
			if (newCapacity < length)
			{
				newCapacity = length;
			}
			Capacity=newCapacity;
		}
	}

	bool[] items = new bool[10];
}
