using System;
using System.Drawing;
using System.Windows.Forms;
using Bytescout.Spreadsheet;
using Bytescout.SpreadsheetControl;

/// <summary>
/// The main view of SpreadsheetControl: column headers above the cells, row headers at the
/// left, the sheet tabs and the horizontal scroll bar below, the vertical scroll bar at the
/// right. It follows the model and the selected sheet and scrolls from the keyboard.
/// </summary>
internal class SpreadsheetView : GridContext
{
	private const int HeaderHeight = 20;
	private const int HeaderWidth = 40;
	private const int TabBarWidth = 200;

	private readonly ColumnHeaderBar columnHeader;
	private readonly RowHeaderControl rowHeader;
	private readonly SheetTabBar tabBar;

	public SpreadsheetView(SpreadsheetControl owner) : base(owner)
	{
		this.SetStyle(ControlStyles.Selectable, true);
		this.columnHeader = new ColumnHeaderBar(this);
		this.rowHeader = new RowHeaderControl(this);
		this.tabBar = new SheetTabBar(this);
		this.Controls.Add(this.Canvas);
		this.Controls.Add(this.columnHeader);
		this.Controls.Add(this.rowHeader);
		this.Controls.Add(this.tabBar);
		this.Controls.Add(this.Canvas.HorizontalScrollBar);
		this.Controls.Add(this.Canvas.VerticalScrollBar);

		this.columnHeader.ColumnWidthChanged += new EventHandler(this.OnGeometryChanged);
		this.rowHeader.RowHeightChanged += new EventHandler(this.OnGeometryChanged);
		this.Model.Changed += new EventHandler(this.OnContentChanged);
		owner.SelectedWorksheetIndexChanged += new EventHandler(this.OnContentChanged);
		this.Canvas.MouseDown += delegate { this.Focus(); };
		this.LayoutParts();
	}

	protected override void Dispose(bool disposing)
	{
		if (disposing)
		{
			this.Model.Changed -= new EventHandler(this.OnContentChanged);
			this.Owner.SelectedWorksheetIndexChanged -= new EventHandler(this.OnContentChanged);
		}
		base.Dispose(disposing);
	}

	private void OnContentChanged(object sender, EventArgs e)
	{
		if (this.SelectedWorksheetIndex >= this.Model.SheetCount)
		{
			this.Owner.SelectedWorksheetIndex = 0;
			return;
		}
		this.Canvas.UpdateScrollRanges();
		this.Refresh();
	}

	private void OnGeometryChanged(object sender, EventArgs e)
	{
		this.Refresh();
	}

	protected override void OnResize(EventArgs e)
	{
		base.OnResize(e);
		this.LayoutParts();
	}

	private void LayoutParts()
	{
		int bar = SystemInformation.HorizontalScrollBarHeight;
		int vbar = SystemInformation.VerticalScrollBarWidth;
		Size size = this.ClientSize;
		int cellsWidth = Math.Max(0, size.Width - HeaderWidth - vbar);
		int cellsHeight = Math.Max(0, size.Height - HeaderHeight - bar);
		int tabs = Math.Min(TabBarWidth, size.Width / 2);

		this.columnHeader.Bounds = new Rectangle(HeaderWidth, 0, cellsWidth, HeaderHeight);
		this.rowHeader.Bounds = new Rectangle(0, HeaderHeight, HeaderWidth, cellsHeight);
		this.Canvas.Bounds = new Rectangle(HeaderWidth, HeaderHeight, cellsWidth, cellsHeight);
		this.Canvas.VerticalScrollBar.Bounds = new Rectangle(size.Width - vbar, HeaderHeight, vbar, cellsHeight);
		this.tabBar.Bounds = new Rectangle(0, size.Height - bar, tabs, bar);
		this.Canvas.HorizontalScrollBar.Bounds = new Rectangle(tabs, size.Height - bar, Math.Max(0, size.Width - tabs - vbar), bar);
		this.Refresh();
	}

	protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
	{
		if (ScrollKeyHandler.HandleScrollKey(this, keyData))
			return true;
		return base.ProcessCmdKey(ref msg, keyData);
	}

	public override void Refresh()
	{
		base.Refresh();
		this.Canvas.Invalidate();
		this.columnHeader.Invalidate();
		this.rowHeader.Invalidate();
	}
}
