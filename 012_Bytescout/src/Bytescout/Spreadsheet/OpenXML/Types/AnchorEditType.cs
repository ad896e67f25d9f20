namespace Bytescout.Spreadsheet.OpenXML.Types
{
	/// <summary>
	/// Actions that are possible on the Anchor.
	/// </summary>
	internal enum AnchorEditType
	{
		/// <summary>
		/// The shape is not anchored to specific cells, and is instead anchored to a specific position on the sheet.
		/// </summary>
		absolute,
		/// <summary>
		/// The shape is anchored to a specific cell and its size is absolute.
		/// </summary>
		oneCell,
		/// <summary>
		/// The shape is anchored to both a starting cell and ends at an end cell.
		/// </summary>
		twoCell
	}
}
