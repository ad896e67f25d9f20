using Bytescout.Spreadsheet.Structures;

/// <summary>
/// An area on a span of sheets (first and last sheet index and the cell range), as collected
/// from 3-D references of a formula.
/// </summary>
internal class ExternalRange
{
	/// <summary>First sheet.</summary>
	internal int firstSheet;

	/// <summary>Last sheet.</summary>
	internal int lastSheet;

	/// <summary>Cells.</summary>
	internal CellsRange cells;

	public ExternalRange(int firstSheet, int lastSheet, int firstRow, int lastRow, int firstColumn, int lastColumn)
	{
		this.firstSheet = firstSheet;
		this.lastSheet = lastSheet;
		cells = new CellsRange(firstRow, lastRow, firstColumn, lastColumn);
	}
}
