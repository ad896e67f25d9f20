using System.Collections;

internal class ValueTable
{
	Hashtable table;

	public ValueTable()
	{
		table = new Hashtable();
	}

	/// <summary>
	/// Copies only the table; the ChartFrameRecord objects are shared with other.
	/// </summary>
	public ValueTable(ValueTable other)
	{
		table = new Hashtable(other.table);
	}

    /// <summary>
    /// Returns null for a missing key.
    /// </summary>
    public ChartFrameRecord this[string key]
	{
		get
		{
            return (ChartFrameRecord)table[key];
		}
    }

    /// <summary>
    /// Throws on a duplicate or null key.
    /// </summary>
    public void Add(string key, ChartFrameRecord value)
	{
        table.Add(key, value);
	}

	public bool ContainsKey(string key)
	{
        return table.ContainsKey(key);
    }
}
