/// <summary>
/// Growable byte buffer on an array that starts at 10 slots and doubles as needed, with Count
/// marking the used prefix. Single bytes go in through Add or Insert and byte runs through
/// InsertRange; AddRange uses InsertRange to append at Count. All growth goes through
/// EnsureCapacity and the Capacity setter, and ToArray returns a trimmed copy.
/// </summary>
class ByteBuffer2
{
	private const int DefaultCapacity = 10;
	private int count;

	public byte this[int index]
	{
		get
		{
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
            byte[] t = new byte[value];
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
            items = new byte[DefaultCapacity];
		}
	}

	public int Add(byte item)
	{
		int i = count;
		if (i == items.Length)
		{
			EnsureCapacity(count + 1);
		}
		items[count] = item;
		return count++;
	}

	public void AddRange(byte[] arr)
	{
		InsertRange(count, arr);
	}

	public void AddRange(ByteBuffer2 a)
	{
        // Copies only a's used prefix, since a.items can hold spare slots past a.count; because it
        // is a snapshot, adding a buffer to itself also works.
        byte[] t = new byte[a.count];
        System.Array.Copy(a.items, t, a.count);
        InsertRange(count, t);
	}

	public void Clear()
	{
		// Only the used slots are zeroed, and the array keeps its capacity.
		System.Array.Clear(items, 0, count);
		count = 0;
	}

	public void Insert(int index, byte item)
	{
		if (index > count || index < 0)
		{
			throw new System.ArgumentOutOfRangeException();
		}
		if (count == items.Length)
		{
			EnsureCapacity(count + 1);
		}
		if (index < count)
		{
			System.Array.Copy(items, index, items, index + 1, count - index);
		}
		items[index] = item;
		count++;
	}

	public void InsertRange(int index, byte[] arr)
	{
		if (arr == null)
		{
			throw new System.ArgumentNullException();
		}
		if (index > count || index < 0)
		{
			throw new System.ArgumentOutOfRangeException();
		}
		int length = arr.Length;
		// The loop runs at most once because of the break, so an empty array changes nothing.
		while (length > 0)
		{
			EnsureCapacity(count + length);
			if (index < count)
			{
				// Shifts the tail right to open a gap: with count 5, inserting 3 bytes at index 2
				// moves slots 2..4 to 5..7, then fills 2..4. Array.Copy handles the overlapping
				// ranges.
				System.Array.Copy(items, index, items, index + length, count - index);
			}
			arr.CopyTo(items, index);
			count += length;
			break;
		}
	}

	public byte[] ToArray()
	{
		byte[] array = new byte[count];
		System.Array.Copy(items, 0, array, 0, count);
		return array;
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

	byte[] items = new byte[10];
}
