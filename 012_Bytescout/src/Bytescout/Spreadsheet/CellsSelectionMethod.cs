namespace Bytescout.Spreadsheet
{
	/// <summary>
	/// Method for retreiving the cells. Used when the method of taking the cells in <see cref="Range"/> or <see cref="Worksheet"/> is applied.
	/// </summary>
	public enum CellsSelectionMethod : byte
	{
		/// <summary>
		/// If the returned range happens to have an intersection
		/// with any of the merged ranges, expand the returned range to
		/// include all cells in those interharted ranges.
		/// </summary>
		ExcelLikeExtendToMergedCellsIfAny = 0,

		/// <summary>
		/// No errors on intersections with merged ranges.
		/// </summary>
		NoErrorOnIntersectionWithMergedCells = 2,

		/// <summary>
		/// Raises an error on intersections with merged ranges.
		/// </summary>
		ErrorOnIntersectionWithMergedCells = 1
	}
}
