/*
 * Maps int keys to RecordSet values in a SortedList, so the positions used by GetKeyAt and
 * GetValueAt follow ascending key order.
 */
using System.Collections;



class IntKeyMap
{

/// <summary>
/// A missing key gives null rather than throwing.
/// </summary>
public RecordSet this[int key]
{
get
{
return (RecordSet)map[key];
}
}

/// <summary>
/// Throws on a duplicate key.
/// </summary>
public void
Add(int key, RecordSet value)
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
ContainsKey(int index)
{
return map.ContainsKey(index);
}

public RecordSet
GetValueAt(int index)
{
return (RecordSet)map.GetByIndex(index);
}

public int
GetKeyAt(int index)
{
return
(int)map.GetKey(index);
}

public virtual ICollection
Keys
{
get
{
return map.Keys;
}}

private SortedList map = new SortedList();
}
