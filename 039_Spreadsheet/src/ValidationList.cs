/*
 * Collects Validation objects in order and carries internal IsActive, Offset and Length values
 * that default to false and zero and that the list never reads itself.
 */
using System.Collections;



class ValidationList
{

public Bytescout.Spreadsheet.Validation this[int index]
{
get
{
return(Bytescout.Spreadsheet.Validation)items[index];
}}

public int
Count
{
get
{
return items.Count;
}}

/// <summary>
/// Returns the zero-based index where the item was stored, as ArrayList.Add does.
/// </summary>
public int
Add(Bytescout.Spreadsheet.Validation item)
{
return(items.Add(item));
}

internal bool
IsActive
{
get
{
return isActive;
}set
{
isActive=value;
}}

internal uint
Offset
{
get
{
return offset;
}set
{
offset=value;
}}

internal uint
Length
{
get
{
return length;
}set
{
length=value;
}}

private ArrayList items =
new ArrayList();
private bool isActive = false;
private uint offset = 0;
private uint length = 0;
}
