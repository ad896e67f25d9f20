/*
 * Holds ValueRecord2 items in insertion order behind a typed get-and-set indexer, with no way to
 * remove them.
 */
using System.Collections;

internal class ReferenceList3
{
	ArrayList items = new ArrayList();

	public ReferenceList3()
	{
	}

	public ValueRecord2 this[int index]
	{
		get
		{
            return (ValueRecord2)items[index];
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

	public void Add(ValueRecord2 item)
	{
        items.Add(item);
    }
}
