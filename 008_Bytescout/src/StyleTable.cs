/// <summary>
/// String-keyed map of Style objects over a Hashtable: looking up a missing key gives null, and
/// adding a duplicate key throws.
/// </summary>
class StyleTable
{
	public StyleTable()
	{
		table = new System.Collections.Hashtable();
	}

	/// <summary>
	/// The new table shares the Style objects with h, but later adds to either table stay separate.
	/// </summary>
	public StyleTable(StyleTable h)
	{
		table = new System.Collections.Hashtable(h.table);
	}

	public Style this[string key]
	{
		get
		{
			return (Style)table[key];
		}
	}

	public void Add(string key, Style value)
	{
		table.Add(key, value);
	}

	public bool ContainsKey(string key)
	{
		return table.ContainsKey(key);
	}

	System.Collections.Hashtable table;
}
