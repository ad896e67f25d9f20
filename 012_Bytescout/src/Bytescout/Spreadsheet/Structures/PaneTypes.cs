namespace Bytescout.Spreadsheet.Structures
{
	/// <summary>
	/// Pane types for split panes or frozen panes.
	/// </summary>
	public enum PaneTypes
	{
		/// <summary>
		/// Values are implicit, running from bottomRight at 0 to topLeft at 3, so reordering the
		/// members changes them.
		/// </summary>
		bottomRight,
		topRight,
		bottomLeft,
		topLeft
	}
}
