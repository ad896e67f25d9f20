using System.Collections;

internal class StyleTable
{
    Hashtable table;

    public StyleTable()
    {
        table = new Hashtable();
    }

    /// <summary>
    /// Copies only the table; the RangeAddressRecord objects are shared with f.
    /// </summary>
    public StyleTable(StyleTable f)
    {
        table = new Hashtable(f.table);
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
    public void Add(string f, RangeAddressRecord ch)
    {
        table.Add(f, ch);
    }

    public bool ContainsKey(string key)
    {
        return table.ContainsKey(key);
    }
}
