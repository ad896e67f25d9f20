/*
 * Ordered list of CellAddress values in an ArrayList, with both a plain add and an add that skips
 * duplicates.
 */
using System;
using System.Collections;

using Bytescout.Spreadsheet.BaseClasses;

class CellAddressList
{

public CellAddress this[int index]
{
get
{
return (CellAddress)items[index];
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
Add(CellAddress item)
{
items.Add(item);
}

/// <summary>
/// Duplicates are found with IndexOf, which compares by Equals, so each call scans the whole list.
/// </summary>
public void
AddUnique(CellAddress item)
{
if(items.IndexOf(item) < 0)
              {
items.Add(item);
}
}

private ArrayList items = new ArrayList();
}
