/// <summary>
/// Growable list of double values on an array that starts at 10 slots and doubles when full, with
/// Count marking the used prefix. Add and AddRange append through EnsureCapacity, the indexer
/// refuses positions past Count, and ToArray copies out the used part.
/// </summary>
class DoubleList
{
	private const int DefaultCapacity = 10;
	private int count;

	public double this[int index]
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
            double[] t = new double[value];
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
            items = new double[DefaultCapacity];
		}
	}

	public int Add(double item)
	{
		int i = count;
		if (i == items.Length)
		{
			EnsureCapacity(count + 1);
		}
		items[count] = item;
		return count++;
	}

	public void AddRange(double[] arr)
	{
		if (arr == null)
		{
			throw new System.ArgumentNullException();
		}
		int length = arr.Length;
		// Runs at most once because of the break, so an empty array is a no-op, and the range goes
		// in after the last item.
		while (length > 0)
		{
			EnsureCapacity(count + length);
			arr.CopyTo(items, count);
			count += length;
			break;
		}
	}

	public double[] ToArray()
	{
		double[] array = new double[count];
		System.Array.Copy(items, 0, array, 0, count);
		return array;
	}

	private void EnsureCapacity(int length)
	{
		int i = items.Length;
		if (i < length)
		{
			// Uses double the length, or the requested length if that is larger: with 10 of 10
			// slots used, adding 25 values asks for 35, which beats 20, so capacity becomes 35.
			int newCapacity = ((items.Length != 0) ? (items.Length * 2) : 10);
			if (newCapacity < length)
			{
				newCapacity = length;
			}
			Capacity=newCapacity;
		}
	}

	double[] items = new double[10];
}
