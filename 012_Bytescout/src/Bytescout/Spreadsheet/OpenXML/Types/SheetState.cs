namespace Bytescout.Spreadsheet.OpenXML.Types
{
	/// <summary>
	/// Sheet state.
	/// </summary>
	internal enum SheetState
	{
		/// <summary>
		/// No values are given, so hidden is 0, veryHidden is 1 and visible is 2; these match
		/// VisibilityTypes but not SHEETVISIBILITY, where Visible is 0.
		/// </summary>
		hidden,
		veryHidden,
		visible
	}
}
