using Bytescout.Spreadsheet.Structures;

/// <summary>
/// Holds a range of cells
/// </summary>
internal class RangeReference
{
	private CellsRange range = null;

	/// <summary>
	/// Constructs new instance of RangeReference
	/// </summary>
	/// <param name="Ref">Range reference</param>
	internal RangeReference(string Ref)
	{
		this.range = new CellsRange(Ref);
	}

	/// <summary>
	/// Gets range of cells
	/// </summary>
	internal CellsRange Range
	{
		get {return this.range;}
	}
}
