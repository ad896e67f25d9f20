/*
 * Maps integer keys to RecordList values in a SortedList, so GetKey and GetByIndex walk the
 * entries in ascending key order.
 */
using System.Collections;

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
	/// Throws if the key is already present.
	/// </summary>
	public void Add(int key, RecordList list)
	{
        records.Add(key, list);
    }

    public int Count
	{
		get
		{
            return records.Count;
        }
    }

	public bool ContainsKey(int key)
	{
        return records.ContainsKey(key);
    }

	public RecordList GetByIndex(int index)
	{
        return (RecordList)records.GetByIndex(index);
	}

	public int GetKey(int index)
	{
        return (int)records.GetKey(index);
	}

	public virtual ICollection Keys
	{
		get
		{
            return records.Keys;
        }
    }
}
