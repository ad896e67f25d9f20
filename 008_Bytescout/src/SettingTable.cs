/// <summary>
/// String-keyed map of Setting objects over a Hashtable: looking up a missing key gives null, and
/// adding a duplicate key throws.
/// </summary>
class SettingTable
{
	public SettingTable()
	{
		table = new System.Collections.Hashtable();
	}

	/// <summary>
	/// The new table shares the Setting objects with c, but later adds to either table stay
	/// separate.
	/// </summary>
	public SettingTable(SettingTable c)
	{
		table = new System.Collections.Hashtable(c.table);
	}

	public Setting this[string key]
	{
		get
		{
			return (Setting)table[key];
		}
	}

	public void Add(string key, Setting value)
	{
		table.Add(key, value);
	}

	public bool ContainsKey(string key)
	{
		return table.ContainsKey(key);
	}

	System.Collections.Hashtable table;
}
