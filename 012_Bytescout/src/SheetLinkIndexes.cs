/// <summary>
/// Plain mutable holder for a sheet index and a first/last column pair; a new instance starts with
/// the sheet index at -1 and both columns at -3.
/// </summary>
internal class SheetLinkIndexes
{
	private int sheetIndex;

	private short firstColumn;

	private short lastColumn;

	public SheetLinkIndexes()
	{
		sheetIndex = -1;
		firstColumn = -3;
		lastColumn = -3;
	}

	public int SheetIndex
	{
		get
		{
			return sheetIndex;
		}
		set
		{
			sheetIndex = value;
		}
	}

	public short FirstColumn
	{
		get
		{
			return firstColumn;
		}
		set
		{
			firstColumn = value;
		}
	}

	public short LastColumn
	{
		get
		{
			return lastColumn;
		}
		set
		{
			lastColumn = value;
		}
	}
}
