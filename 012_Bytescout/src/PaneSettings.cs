/*
 * Holds one worksheet pane's settings as plain get/set state: the active pane type, split row and
 * column, flags and a selection list. The constructor sets the active pane and starts the
 * selection with exactly one range.
 */
using System;

using Bytescout.Spreadsheet.Structures;

/// <summary>
/// Settings of a pane.
/// </summary>
internal class PaneSettings
{
	#region Fields
	PaneTypes pane;
	Int32 row;
	Int32 column;
	UInt32 flags;
	CellRangeList rng;
	#endregion

	#region Public constructs
	public PaneSettings(PaneTypes p)
	{
		pane = p;
		rng = new CellRangeList();
		rng.Add(new CellsRange(StringDecoder.Decode(XorHelper.XorString("", 60282), 57534)));
	}
	#endregion

	#region Public properties
	public PaneTypes ActivePane
	{
		get { return pane; }
		set { pane = value; }
	}
	public Int32 SplitRow
	{
		get { return row; }
		set { row = value; }
	}
	public Int32 SplitColumn
	{
		get { return column; }
		set { column = value; }
	}
	public UInt32 Flags
	{
		get { return flags; }
		set { flags = value; }
	}
	/// <summary>
	/// The setter replaces the whole list, so the range added by the constructor is dropped; any
	/// value, null included, is stored as given.
	/// </summary>
	public CellRangeList Selection
	{
		get { return rng; }
		set { rng = value; }
	}
	#endregion
}
