/*
 * Ordered list of NamedRange items in an ArrayList, with indexed get and set, append, merge,
 * insert, removal by position and clearing.
 */
using System;
using System.Collections;



class ElementList
{

public NamedRange this[int index]
{
get
{
return
(NamedRange)items[index];
}set
{
items[index] = value;
}
}

public int
Count
{
get
{
return items.Count;
}}

public void
Add(NamedRange item)
{
items.Add(item);
}

/// <summary>
/// Appends every element of src after the existing ones, keeping duplicates.
/// </summary>
public void
AddRange(ElementList src)
{
items.AddRange(src.items);
}

/// <summary>
/// Returns -1 when no element Equals item.
/// </summary>
public int
IndexOf(NamedRange item)
{
return items.IndexOf(item);
}

public void
Insert(int index, NamedRange item)
{
items.Insert(index, item);
}

public void
RemoveAt(int index)
{
items.RemoveAt(index);
}

public void
Clear()
{
items.Clear();
}

private ArrayList items = new ArrayList();
}
