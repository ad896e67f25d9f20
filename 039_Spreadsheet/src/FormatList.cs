/*
 * Ordered list of ActiveXContext items with append, Count, and indexed reading and replacing.
 */
using System.Collections;



class FormatList
{

public ActiveXContext this[int index]
{
get
{
return
(ActiveXContext)items[index];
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
Add(ActiveXContext item)
{
items.Add(item);
}

private ArrayList items = new ArrayList();
}
