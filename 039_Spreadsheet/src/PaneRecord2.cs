using Bytescout.Spreadsheet.Structures;

/// <summary>
///		DESCR:	Pane settings
/// </summary>
internal class PaneRecord2 {
	#region Vars

	private PaneTypes mPane;
	private int mSplitHorizontalPosition;
	private int mSplitVerticalPosition;
	private uint mActivePane;

	private CellsRangeList mCellsRangeList;

	/// <summary>
	/// Starts with exactly one selection range, built from a constant address.
	/// </summary>
	public PaneRecord2(PaneTypes pane) {
		mPane = pane;
		mCellsRangeList = new CellsRangeList();
		mCellsRangeList.Add(new CellsRange(StringTable3.GetString("\uEDB6\uEDC6", 60871)));
	}

	/// <summary>
	///		DESCR:	Get or set panes configuration
	/// </summary>
	public PaneTypes PaneType {
		get {
			return mPane;
		}
		set {
			mPane = value;
		}
	}

	/// <summary>
	///		DESCR:	Get or set top row
	/// </summary>
	public int TopRow {
		// Backed by the horizontal split position, so top row and split share one value.
		get {
			return mSplitHorizontalPosition;
		}
		set {
			mSplitHorizontalPosition = value;
		}
	}

	/// <summary>
	///		DESCR:	Get or set left column
	/// </summary>
	public int LeftColumn {
		get {
			return mSplitVerticalPosition;
		}
		set {
			mSplitVerticalPosition = value;
		}
	}

	/// <summary>
	///		DESCR:	Get or set flags
	/// </summary>
	public uint Flags {
		// Stored in mActivePane, and no conversion is applied either way.
		get {
			return mActivePane;
		}
		set {
			mActivePane = value;
		}
	}

	/// <summary>
	///		DESCR:	Get or set selected cells ranges
	/// </summary>
	public CellsRangeList Selections {
		get {
			return mCellsRangeList;
		}
		// Replaces the list reference outright, so a null value is stored as given.
		set {
			mCellsRangeList = value;
		}
	}

	#endregion
}
