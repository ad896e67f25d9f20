/*
 * Keeps a growable list of bool values in an array whose first count slots are in use. Add writes
 * at the end, and when the array is full EnsureCapacity doubles it through the Capacity setter,
 * which copies the used slots into a new array. ToArray returns a copy cut down to count.
 */
using System;
using System.Runtime.CompilerServices;
internal class BoolList
{
	private const int DefaultCapacity = 10;
	private int count;
	private bool[] items = new bool[10];
	public BoolList ()
	{
	}
	/// <summary>
	/// Any index at or above Count throws, even though the array holds spare slots past Count.
	/// </summary>
	public bool this[int index]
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
		// A value above the array length or above count keeps all count items, and a positive
		// value not above count keeps the first value items. Zero falls back to DefaultCapacity
		// slots.
		set
		{
			bool[] newItems = new bool[value];
			if (value > items.Length || value > count)
			{
				System.Array.Copy(items, 0, newItems, 0, count);
				items = newItems;
				return;
			}
			if (value > 0)
			{
				System.Array.Copy(items, 0, newItems, 0, value);
				items = newItems;
				return;
			}
			items = new bool[DefaultCapacity];
		}
	}
	/// <summary>
	/// Returns the slot the value went into, which is the count before the increment.
	/// </summary>
	public int Add (bool value)
	{
		if (count == items.Length)
		{
			EnsureCapacity(count + 1);
		}
		items[count] = value;
		return count++;
	}
	public bool[] ToArray ()
	{
		bool[] result = new bool[count];
		System.Array.Copy(items, 0, result, 0, count);
		return result;
	}
	private void EnsureCapacity (int minimum)
	{
		if (items.Length >= minimum)
		{
			return;
		}
		int newCapacity;
		if (items.Length == 0)
		{
			newCapacity = DefaultCapacity;
		}
		else
		{
			// Doubling keeps appends cheap on average: the 11th Add grows 10 slots to 20.
			newCapacity = items.Length * 2;
		}
		if (newCapacity < minimum)
		{
			newCapacity = minimum;
		}
		this.Capacity = newCapacity;
	}
}
