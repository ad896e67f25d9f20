/*
 * Grows a double array on demand: Length counts the stored values, Capacity is the array size, and
 * only the first Length values can be read or copied out by ToArray. Add and AddRange call
 * EnsureCapacity first, which doubles the array or grows straight to the needed size.
 */
using System;

internal class NumberCollector
{
	private const int DefaultCapacity = 10;

    private int length;
	private double[] values = new double[DefaultCapacity];

	public NumberCollector()
	{
	}

    public double this[int index]
	{
		get
		{
            // Only the upper bound is tested; a negative index reaches the array and throws there.
            if (index < length)
				return values[index];
			else
				throw new IndexOutOfRangeException();
        }
		set
		{
            if (index < length)
				values[index] = value;
			else
				throw new IndexOutOfRangeException();
        }
    }

    public int Length
	{
		get
		{
            return length;
        }
    }	

	public int Capacity
	{
		get
		{
            return values.Length;
		}
		set
		{
			double[] nb = new double[value];

			if (value > length)
			{
                Array.Copy(values, 0, nb, 0, length);
                values = nb;
                return;
			}
			else if (value > 0)
			{
				Array.Copy(values, 0, nb, 0, value);
				values = nb;
				return;
			}
			else
				values = new double[DefaultCapacity];

		}
    }

	public int Add(double value)
	{
        // Returns the index the value was stored at, which is the old length.
        int cur = length;

        if (values.Length == length)
            EnsureCapacity(length + 1);

        values[length] = value;
        length++;

		return cur;
	}

    public void AddRange(double[] numbers)
    {
        if (numbers == null)
            throw new ArgumentNullException();

        int count = numbers.Length;
        
        if (count > 0)
        {
            // Grows first so CopyTo has room; e.g. 9 values in 10 slots plus 4 numbers needs 13,
            // and doubling gives 20.
            EnsureCapacity(length + count);

            numbers.CopyTo(values, length);

            length += count;
        }
    }

	public double[] ToArray()
	{
        double[] nb = new double[length];
        Array.Copy(values, 0, nb, 0, length);

		return nb;
    }

    private void EnsureCapacity(int required)
    {
        if (values.Length >= required)
            return;

        int s;

		if (values.Length != 0)
            s = values.Length * 2;
		else
			s = DefaultCapacity;

        if (s < required)
			s = required;

        Capacity = s;
    }		
}
