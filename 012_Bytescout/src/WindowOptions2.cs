/*
 * Holds the settings of one workbook window: which sheet tabs are first, active and selected, the
 * tab strip ratio, the window position and size, and flags for visibility, scroll bars, tabs and
 * minimizing. Every property stores its value as given, with no range checks or links between
 * fields, so callers must keep the values consistent.
 */
using Bytescout.Spreadsheet.Constants;

internal class WindowOptions2
{
	private ushort firstSheet;

	private ushort activeTab;

	private ushort selectedTabCount;

	private ushort tabRatio;

	private uint windowWidth;

	private uint windowHeight;

	/// <summary>
	/// Position fields are signed, unlike the size fields, so a window may sit at negative
	/// coordinates.
	/// </summary>
	private int windowLeft;

	private int windowTop;

	private VisibilityTypes visibility;

	private bool minimized;

	private bool showHorizontalScroll;

	private bool showVerticalScroll;

	private bool showSheetTabs;

	private bool hidden;

	/// <summary>
	/// Defaults describe a visible, non-minimized window showing both scroll bars and the sheet
	/// tabs, with the first tab active and one tab selected.
	/// </summary>
	internal WindowOptions2()
	{
		firstSheet = 0;
		activeTab = 0;
		selectedTabCount = 1;
		tabRatio = 600;
		windowWidth = 9660u;
		windowHeight = 5490u;
		windowLeft = 0;
		windowTop = 0;
		visibility = VisibilityTypes.visible;
		minimized = false;
		showHorizontalScroll = true;
		showVerticalScroll = true;
		showSheetTabs = true;
		hidden = false;
	}

	public ushort FirstSheet
	{
		get
		{
			return firstSheet;
		}
		set
		{
			firstSheet = value;
		}
	}

	public ushort ActiveTab
	{
		get
		{
			return activeTab;
		}
		set
		{
			activeTab = value;
		}
	}

	public ushort SelectedTabCount
	{
		get
		{
			return selectedTabCount;
		}
		set
		{
			selectedTabCount = value;
		}
	}

	public ushort TabRatio
	{
		get
		{
			return tabRatio;
		}
		set
		{
			tabRatio = value;
		}
	}

	public uint WindowWidth
	{
		get
		{
			return windowWidth;
		}
		set
		{
			windowWidth = value;
		}
	}

	public uint WindowHeight
	{
		get
		{
			return windowHeight;
		}
		set
		{
			windowHeight = value;
		}
	}

	public int WindowLeft
	{
		get
		{
			return windowLeft;
		}
		set
		{
			windowLeft = value;
		}
	}

	public int WindowTop
	{
		get
		{
			return windowTop;
		}
		set
		{
			windowTop = value;
		}
	}

	public VisibilityTypes Visibility
	{
		get
		{
			return visibility;
		}
		set
		{
			visibility = value;
		}
	}

	public bool Minimized
	{
		get
		{
			return minimized;
		}
		set
		{
			minimized = value;
		}
	}

	public bool ShowHorizontalScroll
	{
		get
		{
			return showHorizontalScroll;
		}
		set
		{
			showHorizontalScroll = value;
		}
	}

	public bool ShowVerticalScroll
	{
		get
		{
			return showVerticalScroll;
		}
		set
		{
			showVerticalScroll = value;
		}
	}

	public bool ShowSheetTabs
	{
		get
		{
			return showSheetTabs;
		}
		set
		{
			showSheetTabs = value;
		}
	}

	/// <summary>
	/// Kept apart from Visibility; changing one leaves the other as it was.
	/// </summary>
	public bool Hidden
	{
		get
		{
			return hidden;
		}
		set
		{
			hidden = value;
		}
	}

	/// <summary>Sets the WINDOW1 date-grouping flag of the AutoFilter.</summary>
	public bool GroupDates { get; set; }
}
