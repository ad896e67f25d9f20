using Bytescout.Spreadsheet.Structures;

/// <summary>
/// An area on a span of sheets (first and last sheet index and the cell range), as collected
/// from 3-D references of a formula.
/// </summary>
internal class tl
{
	/// <summary>First sheet.</summary>
	internal int hcz;

	/// <summary>Last sheet.</summary>
	internal int hda;

	/// <summary>Cells.</summary>
	internal CellsRange hdb;

	public tl(int firstSheet, int lastSheet, int firstRow, int lastRow, int firstColumn, int lastColumn)
	{
		hcz = firstSheet;
		hda = lastSheet;
		hdb = new CellsRange(firstRow, lastRow, firstColumn, lastColumn);
	}
}
