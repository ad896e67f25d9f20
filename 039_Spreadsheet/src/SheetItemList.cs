/*
 * Holds RangeGroup items in insertion order and offers indexed reads and Count, with no way to
 * remove or replace them.
 */
using System.Collections;



class SheetItemList
{

public RangeGroup this[int index]
{
get
{
return
(RangeGroup)items[index];
}}

public int
Count
{
get
{
return items.Count;
}}

internal void
Add(RangeGroup item)
{
items.Add(item);
}

private ArrayList items = new ArrayList();
}
