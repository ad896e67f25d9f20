/*
 * Holds Border objects in insertion order; only same-assembly code can add them, while any holder
 * of the list may read them by index.
 */
using System.Collections;
using Bytescout.Spreadsheet;

internal class FormatBorder
{
	private ArrayList borders = new ArrayList();

	public FormatBorder()
	{
	}

	public Border this[int index]
	{
		get
		{
			return (Border)borders[index];
        }
    }

    public int Count
	{
		get
		{
			return borders.Count;
        }
    }

	internal void Add(Border border)
	{
        borders.Add(border);
    }
}
