/*
 * List of Row objects that outside code reads by index, while only this assembly can add rows.
 */
using Bytescout.Spreadsheet;

class RowList
{
	public Row this[int index]
	{
		get
		{
			return (Row)items[index];
		}
	}

	public int Count
	{
		get
		{
			return items.Count;
		}
	}

	internal void Add(Row item)
	{
		items.Add(item);
	}

	System.Collections.ArrayList items = new System.Collections.ArrayList();
}
