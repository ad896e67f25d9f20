/*
 * Holds the window settings of one workbook view: which sheet tab is active and shown first, the
 * window's size and position, and whether the scroll bars, sheet tabs and filter date grouping are
 * on. Each property reads and writes its backing field directly with no check, so any value of the
 * field's type is kept as given. Because the constructor is internal, views are only created
 * inside this assembly, and only that code can read or change Visibility and Minimized.
 */
namespace Bytescout.Spreadsheet
{
	public class WorkbookView
	{
		/// <summary>
		/// Nothing here checks this against FirstVisibleTab or SelectedTabCount, so the three can
		/// disagree.
		/// </summary>
		private ushort activeTab;

		private ushort firstVisibleTab;

		private ushort selectedTabCount;

		private ushort tabRatio;

		private uint width;

		private uint height;

		/// <summary>
		/// Left and Top are signed while Width and Height are unsigned, so a position may be
		/// negative but a size may not.
		/// </summary>
		private int left;

		private int top;

		private Bytescout.Spreadsheet.Constants.VisibilityTypes visibility;

		private bool minimized;

		private bool showHorizontalScroll;

		private bool showVerticalScroll;

		private bool showSheetTabs;

		private bool autoFilterDateGrouping;

		public ushort ActiveTab
		{
			get
			{
				return this.activeTab;
			}
			set
			{
				this.activeTab = value;
			}
		}

		public ushort FirstVisibleTab
		{
			get
			{
				return this.firstVisibleTab;
			}
			set
			{
				this.firstVisibleTab = value;
			}
		}

		public ushort SelectedTabCount
		{
			get
			{
				return this.selectedTabCount;
			}
			set
			{
				this.selectedTabCount = value;
			}
		}

		public ushort TabRatio
		{
			get
			{
				return this.tabRatio;
			}
			set
			{
				this.tabRatio = value;
			}
		}

		public uint Width
		{
			get
			{
				return this.width;
			}
			set
			{
				this.width = value;
			}
		}

		public uint Height
		{
			get
			{
				return this.height;
			}
			set
			{
				this.height = value;
			}
		}

		public int Left
		{
			get
			{
				return this.left;
			}
			set
			{
				this.left = value;
			}
		}

		public int Top
		{
			get
			{
				return this.top;
			}
			set
			{
				this.top = value;
			}
		}

		internal Bytescout.Spreadsheet.Constants.VisibilityTypes Visibility
		{
			get
			{
				return this.visibility;
			}
			set
			{
				this.visibility = value;
			}
		}

		internal bool Minimized
		{
			get
			{
				return this.minimized;
			}
			set
			{
				this.minimized = value;
			}
		}

		public bool ShowHorizontalScroll
		{
			get
			{
				return this.showHorizontalScroll;
			}
			set
			{
				this.showHorizontalScroll = value;
			}
		}

		public bool ShowVerticalScroll
		{
			get
			{
				return this.showVerticalScroll;
			}
			set
			{
				this.showVerticalScroll = value;
			}
		}

		public bool ShowSheetTabs
		{
			get
			{
				return this.showSheetTabs;
			}
			set
			{
				this.showSheetTabs = value;
			}
		}

		public bool AutoFilterDateGrouping
		{
			get
			{
				return this.autoFilterDateGrouping;
			}
			set
			{
				this.autoFilterDateGrouping = value;
			}
		}

		internal WorkbookView()
		{
			// A new view starts on tab 0, shows tab 0 first, and counts one tab as selected.
			this.activeTab = 0;
			this.firstVisibleTab = 0;
			this.selectedTabCount = 1;
			this.tabRatio = 600;
			this.width = 9660u;
			this.height = 5490u;
			this.left = 0;
			this.top = 0;
			this.visibility = Bytescout.Spreadsheet.Constants.VisibilityTypes.visible;
			this.minimized = false;
			// A new view shows both scroll bars and the sheet tabs, and date grouping is on.
			this.showHorizontalScroll = true;
			this.showVerticalScroll = true;
			this.showSheetTabs = true;
			this.autoFilterDateGrouping = true;
		}
	}
}
