/// <summary>
/// Parses an address string once into a CellsRange in the constructor and exposes it read-only.
/// </summary>
internal class CellsRangeHolder
{
	private Bytescout.Spreadsheet.Structures.CellsRange range;

	internal CellsRangeHolder(string address) : base()
	{
		range = new Bytescout.Spreadsheet.Structures.CellsRange(address);
	}

	internal Bytescout.Spreadsheet.Structures.CellsRange CellsRange
	{
		get
		{
			return range;
		}
	}
}
