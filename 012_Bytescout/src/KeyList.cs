/*
 * Holds Worksheet2 objects in insertion order; reading is public, while adding is limited to the
 * same assembly.
 */
using System.Collections;

internal class KeyList
{
	ArrayList items = new ArrayList();

	public KeyList()
	{
	}

    public Worksheet2 this[int index]
	{
		get
		{
            return (Worksheet2)items[index];
		}
    }

    public int Count
	{
		get
		{
            return items.Count;
        }
    }

	internal void Add(Worksheet2 item)
	{
        items.Add(item);
    }
}
