/*
 * Wraps an ArrayList of byte arrays and casts on read; an index outside 0..Count-1 throws from the
 * ArrayList.
 */
using System.Collections;

class ByteArrayList
{
private ArrayList items;

public ByteArrayList()
{
items = new ArrayList();
}

/// <summary>
/// Capacity only presizes storage, and Count still starts at zero.
/// </summary>
public ByteArrayList(int capacity)
{
items = new ArrayList(capacity);
}

public byte[] this[int index]
{
get
{
return(byte[])items[index];
}
set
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
Add(byte[] item)
{
items.Add(item);
}

public void
Clear()
{
items.Clear();
}
}
