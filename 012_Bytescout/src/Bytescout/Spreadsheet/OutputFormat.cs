namespace Bytescout.Spreadsheet
{
	/// <summary>
	/// Constants for specifying a style of output for the data of a cell.
	/// </summary>
	public enum OutputFormat : byte
	{
		/// <summary>
		/// No specific output style.
		/// </summary>
		None = 0,

		/// <summary>
		/// This style sets the output data as it appears in Microsoft Excel regardless internal representation of it.
		/// </summary>
		AsExcel = 1,

		OnlyDataTime = 2,
	}
}
