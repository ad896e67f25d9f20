/*
 * Maps uint keys to strings in a SortedList, so the positions used by GetKeyAt and GetValueAt
 * follow ascending key order.
 */
using System.Collections;



class UintStringMap
{

/// <summary>
/// Returns null for a key that is not present.
/// </summary>
public string this[uint key]
{
get
{
return (string)map[key];
}
}

/// <summary>
/// Throws when the key already exists.
/// </summary>
public void
Add(uint key, string value)
{
            map.Add(key,value);
        }

public int
Count
{
get
{
return map.Count;
}}

public bool
ContainsKey(uint index)
{
return map.ContainsKey(index);
}

public string
GetValueAt(int index)
{
return (string)map.GetByIndex(index);
}

public uint
GetKeyAt(int index)
{
return (uint)map.GetKey(index);
}

private SortedList map = new SortedList();
}
