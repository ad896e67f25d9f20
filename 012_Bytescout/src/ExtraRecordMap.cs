using System.Collections;

/// <summary>
/// A SortedList keeps the keys in ascending order, so GetKey and GetByIndex walk the record lists
/// by key.
/// </summary>
internal class ExtraRecordMap
{
    SortedList records = new SortedList();
	
	public ExtraRecordMap()
	{
	}

    /// <summary>
    /// Returns null for a missing key.
    /// </summary>
    public RecordList this[int key]
	{
		get
		{
            return (RecordList)records[key];
		}
	}

	/// <summary>
	/// Throws ArgumentException if the key already exists.
	/// </summary>
	public void Add(int b, RecordList c)
	{
        records.Add(b, c);
    }

    public int Count
	{
		get
		{
            return records.Count;
        }
    }

	public bool ContainsKey(int b)
	{
        return records.ContainsKey(b);
    }

	public RecordList GetByIndex(int b)
	{
        return (RecordList)records.GetByIndex(b);
	}

	public int GetKey(int b)
	{
        return (int)records.GetKey(b);
	}

	public virtual ICollection Keys
	{
		get
		{
            return records.Keys;
        }
    }
}
