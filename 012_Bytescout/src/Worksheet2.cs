/*
 * Holds an ordered list of ConditionStyleKey values plus an optional list of cell ranges, and
 * defines equality from the keys alone, ignoring the ranges. Two instances are equal when they
 * have the same number of keys and each position holds the same key object.
 */
using System;
using System.Collections;

internal class Worksheet2
{
	private CellRangeList ranges;
	private ArrayList keys = new ArrayList();

    internal Worksheet2()
	{
	}

	/// <summary>
	/// Copies record.Reserved ranges from the record. The default constructor leaves Ranges null.
	/// </summary>
	internal Worksheet2(MergedCellsRecord record)
	{
        ranges = new CellRangeList();

        for (int i = 0; i < record.Reserved; i++)
            ranges.Add(record.GetRangeAt(i));
    }

	/// <summary>
	/// XORs the keys' hash codes, so their order does not matter; an empty list hashes to 0, and
	/// two keys with equal hashes cancel out, e.g. h ^ h = 0.
	/// </summary>
	public override int GetHashCode()
	{
        if (keys != null)
        {
            if (keys.Count > 0)
            {
                int hc = keys[0].GetHashCode();

                for (int i = 1; i < keys.Count; i++)
                    hc ^= keys[i].GetHashCode();
                
                return hc;
            }
        }

        return 0;
	}

	public static bool operator ==(Worksheet2 left, Worksheet2 right)
	{
		if (object.ReferenceEquals(left, right))
		{
            return true;
        }

        if (object.ReferenceEquals(left, null) || object.ReferenceEquals(right, null))
        {
			return false;
		}

		if (left.keys.Count != right.keys.Count)
			return false;
		
		for (int i = 0; i < left.keys.Count; i++)
		{
			// The items are typed object, so != here compares references, not key contents.
			if (left.keys[i] != right.keys[i])
			{
				return false;
			}
		}
	
		return true;
	}

	public static bool operator !=(Worksheet2 left, Worksheet2 right)
	{
		return !(left == right);
	}

	public override bool Equals(object obj)
	{
		if (obj == null)
			return false;

		Worksheet2 adr = obj as Worksheet2;
		if ((object)adr == null)
			return false;

		// Delegates to the operator; the cast to object above keeps the null check from calling
		// the overloaded ==.
		return this == adr;
	}

    public ConditionStyleKey this[int index]
	{
		get
		{
            return (ConditionStyleKey)keys[index];
		}
    }

    public int Count
	{
		get
		{
            return keys.Count;
		}
    }

	internal void Add(ConditionStyleKey key)
    {
        keys.Add(key);            
	}

    internal CellRangeList Ranges
	{
		get
		{
            return ranges;
        }

		set
		{
            ranges = value;
        }
	}

}
