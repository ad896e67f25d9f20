/*
 * Keeps LinkItem objects in an ordered, untyped list behind a typed indexer.
 */
using System;
using System.Collections;

internal class ItemList2
{
	private ArrayList items = new ArrayList();

	public ItemList2()
	{
	}

    public LinkItem this[int index]
	{
		get
		{
            return (LinkItem)items[index];
		}
		set
		{
            items[index] = value;
		}
    }

    public int Count
	{
		get
		{
            return items.Count;
        }
    }

	public void Add(LinkItem b)
	{
        items.Add(b);
	}

	/// <summary>
	/// Equality for the duplicate check comes from LinkItem through IndexOf.
	/// </summary>
	public void AddUnique(LinkItem b)
	{
        if (items.IndexOf(b) < 0)
            items.Add(b);
	}

	public void AddRange(ItemList2 b)
	{
        items.AddRange(b.items);
	}

	public int IndexOf(LinkItem b)
	{
        return items.IndexOf(b);
	}

	/// <summary>
	/// Removes only the first equal item; an item that is not present is ignored.
	/// </summary>
	public void Remove(LinkItem b)
	{
        items.Remove(b);
	}

	public void RemoveAt(int b)
	{
        items.RemoveAt(b);
	}
}
