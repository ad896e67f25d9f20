using System.Collections;
using Bytescout.Spreadsheet;

/// <summary>
/// The row store of a worksheet's Rows: rows by index, in sheet order.
/// </summary>
internal class RowCollection
{
	private ArrayList items = new ArrayList();

	public Row this[int index]
	{
		get { return (Row)items[index]; }
		set { items[index] = value; }
	}

	public int Count
	{
		get { return items.Count; }
	}

	public void Add(Row row)
	{
		items.Add(row);
	}

	public void Insert(int index, Row row)
	{
		items.Insert(index, row);
	}

	public void RemoveAt(int index)
	{
		items.RemoveAt(index);
	}

	public void Sort(int index, int count, IComparer comparer)
	{
		items.Sort(index, count, comparer);
	}
}
