/*
 * Holds Border objects in insertion order; adding is internal, while indexed reads and Count are
 * public.
 */
using System.Collections;



class BorderList2
{

public Bytescout.Spreadsheet.Border this[int index]
{
get
{
return(Bytescout.Spreadsheet.Border)items[index];
}}

public int
Count
{
get
{
return items.Count;
}}

internal void
Add(Bytescout.Spreadsheet.Border item)
{
items.Add(item);
}

private ArrayList items = new ArrayList();
}
