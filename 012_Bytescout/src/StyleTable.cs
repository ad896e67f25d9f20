using System.Collections;

internal class StyleTable
{
    Hashtable table;

    public StyleTable()
    {
        table = new Hashtable();
    }

    /// <summary>
    /// Copies only the table; the RangeAddressRecord objects are shared with other.
    /// </summary>
    public StyleTable(StyleTable other)
    {
        table = new Hashtable(other.table);
    }

    /// <summary>
    /// Returns null for a missing key.
    /// </summary>
    public RangeAddressRecord this[string key]
    {
        get
        {
            return (RangeAddressRecord)table[key];
        }
    }

    /// <summary>
    /// Throws ArgumentException on a duplicate key and ArgumentNullException on a null key.
    /// </summary>
    public void Add(string key, RangeAddressRecord value)
    {
        table.Add(key, value);
    }

    public bool ContainsKey(string key)
    {
        return table.ContainsKey(key);
    }
}
