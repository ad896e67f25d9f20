/// <summary>
/// Holds two small records for placing table content on pages: PageCell pairs a cloned page element
/// with its rendering cell and owner cell, and CellLocation stores a row, column and depth plus an
/// optional cell.
/// </summary>
class PageCell
{
	public PageElement Element;
	public TableCell RenderingCell;
	public TableCell Owner;

	public override string ToString()
	{
		// A null Element gives an empty string.
		return ((this.Element == null) ? "" : this.Element.ToString()) + ", RenderingCell: " + RenderingCell.ToString();
	}

	public int Index = -1;

	public PageCell(PageElement element, TableCell renderingCell, TableCell owner)
	{
		Owner = owner;
		RenderingCell = renderingCell;
		// element must be non-null, since Clone is called on it.
		Element = element.Clone();
		Index = -1;
	}
}

class CellLocation
{
	int row;
	int column;
	int depth;
	/// <summary>
	/// Left unset by the constructor; it is assigned only through Cell.
	/// </summary>
	TableCell cell;

	public CellLocation(int row, int column, int depth)
	{
		this.row = row;
		this.column = column;
		this.depth = depth;
	}

	public int Row
	{
		get
		{
			return row;
		}
		set
		{
			row = value;
		}
	}

	public int Column
	{
		get
		{
			return column;
		}
		set
		{
			column = value;
		}
	}

	public int Depth
	{
		get
		{
			return depth;
		}
		set
		{
			depth = value;
		}
	}

	public TableCell Cell
	{
		get
		{
			return cell;
		}
		set
		{
			cell = value;
		}
	}
}
