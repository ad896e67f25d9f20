/*
 * List of Cell objects in an ArrayList that outside code can read by index, while only this
 * assembly can add to it.
 */
using Bytescout.Spreadsheet;

class CellList
{
	public Cell this[int index]
	{
		get
		{
			return (Cell)items[index];
		}
	}

	public int Count
	{
		get
		{
			return items.Count;
		}
	}

    internal void Add(Cell item)
	{
		items.Add(item);
	}

	System.Collections.ArrayList items = new System.Collections.ArrayList();
}
