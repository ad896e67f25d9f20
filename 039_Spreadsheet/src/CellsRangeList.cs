/*
 * Ordered, changeable list of CellsRange values in an ArrayList, with indexed access, insertion,
 * removal, merging and copying.
 */
using System;
using System.Collections;

using Bytescout.Spreadsheet.Structures;

class CellsRangeList
{

private ArrayList items;

public CellsRangeList()
{
items = new ArrayList();
}

public CellsRangeList(int capacity)
{
items = new ArrayList(capacity);
}

public CellsRange this[int index]
{
get
{
return
(CellsRange)items[index];
}
set
{
items[index]=value;
}
}

public int
Count
{
get
{
return items.Count;
}}

/// <summary>
/// ArrayList.Clone gives the copy its own list, so adding or removing on one list leaves the other
/// unchanged; the elements themselves are not cloned.
/// </summary>
public CellsRangeList
Clone()
{
CellsRangeList clone = new CellsRangeList();
clone.items = (ArrayList)items.Clone();
return clone;
}

public void
Add(CellsRange item)
{
items.Add(item);
}

/// <summary>
/// Skips the item when an Equals match is already present.
/// </summary>
public void
AddUnique(CellsRange item)
{
if(items.IndexOf(item) < 0)
       {
items.Add(item);
}
}

/// <summary>
/// Appends src in its own order without removing duplicates; a null src throws.
/// </summary>
public void
AddRange(CellsRangeList src)
{
items.AddRange(src.items);
}

public int
IndexOf(CellsRange item)
{
return items.IndexOf(item);
}

public void
Insert(int index, CellsRange item)
{
items.Insert(index, item);
}

/// <summary>
/// Drops only the first Equals match and does nothing when there is none.
/// </summary>
public void
Remove(CellsRange item)
{
items.Remove(item);
}

public void
RemoveAt(int index)
{
items.RemoveAt(index);
}
}
