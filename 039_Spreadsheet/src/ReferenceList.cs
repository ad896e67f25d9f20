/*
 * Ordered list of SheetCellsRange items with indexed access, plain and duplicate-skipping adds,
 * merging, lookup and removal.
 */
using System;
using System.Collections;



class ReferenceList
{

public SheetCellsRange this[int index]
{
get
{
return
(SheetCellsRange)items[index];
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
Add(SheetCellsRange item)
{
items.Add(item);
}

/// <summary>
/// Checks for an Equals match first, so repeated calls with the same range leave one entry.
/// </summary>
public void
AddUnique(SheetCellsRange item)
{
if(items.IndexOf(item) < 0)
        {
items.Add(item);
}
}

public void
AddRange(ReferenceList src)
{
items.AddRange(src.items);
}

public int
IndexOf(SheetCellsRange item)
{
return items.IndexOf(item);
}

/// <summary>
/// Removes only the first match; an absent item is ignored.
/// </summary>
public void
Remove(SheetCellsRange item)
{
items.Remove(item);
}

public void
RemoveAt(int index)
{
items.RemoveAt(index);
}

private ArrayList items
= new ArrayList();
}
