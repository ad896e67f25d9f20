using System;
using System.Drawing;
using System.Windows.Forms;
using Bytescout.Spreadsheet;
using Bytescout.SpreadsheetControl;

/// <summary>
/// What the grid parts (headers, tab bar, painter, key handler) read from the view: the model,
/// the owner control, the selected sheet, the scroll position and the visible rows and columns.
/// The vertical scroll bar counts rows and the horizontal one columns; the visible range runs
/// from the first scrolled-to row or column to the last one that starts inside the canvas.
/// </summary>
internal class GridContext : Control
{
	private readonly SpreadsheetControl owner;
	private readonly GridCanvas canvas;

	public GridContext(SpreadsheetControl owner)
	{
		this.owner = owner;
		this.canvas = new GridCanvas(this);
	}

	public SpreadsheetControl Owner
	{
		get { return this.owner; }
	}

	public GridModel Model
	{
		get { return this.owner.Model; }
	}

	/// <summary>The model, under the name the headers use for its geometry.</summary>
	public GridModel Calculations
	{
		get { return this.owner.Model; }
	}

	public int SelectedWorksheetIndex
	{
		get { return this.owner.SelectedWorksheetIndex; }
	}

	public GridCanvas Canvas
	{
		get { return this.canvas; }
	}

	/// <summary>Sheet coordinates of the canvas' top left corner.</summary>
	public Point LocationOffsets
	{
		get
		{
			int sheet = this.SelectedWorksheetIndex;
			int[] columns = this.Model.ColumnOffsets[sheet];
			int[] rows = this.Model.RowOffsets[sheet];
			return new Point(
				columns.Length == 0 ? 0 : columns[Math.Min(this.LeftColumnIndex, columns.Length - 1)],
				rows.Length == 0 ? 0 : rows[Math.Min(this.TopRowIndex, rows.Length - 1)]);
		}
	}

	public Point CanvasScroll
	{
		get { return this.LocationOffsets; }
	}

	public int TopRowIndex
	{
		get { return Math.Max(0, this.canvas.VerticalScrollBar.Value); }
	}

	public int LeftColumnIndex
	{
		get { return Math.Max(0, this.canvas.HorizontalScrollBar.Value); }
	}

	public int BottomRowIndex
	{
		get { return LastVisible(this.Model.RowOffsets[this.SelectedWorksheetIndex], this.TopRowIndex, this.canvas.ClientSize.Height); }
	}

	public int RightColumnIndex
	{
		get { return LastVisible(this.Model.ColumnOffsets[this.SelectedWorksheetIndex], this.LeftColumnIndex, this.canvas.ClientSize.Width); }
	}

	public int FirstVisibleRow
	{
		get { return this.TopRowIndex; }
	}

	public int LastVisibleRow
	{
		get { return this.BottomRowIndex; }
	}

	/// <summary>
	/// Index of the last row or column that starts before the far edge of the canvas, counting
	/// from the first visible one; -1 when the sheet has none.
	/// </summary>
	internal static int LastVisible(int[] offsets, int first, int extent)
	{
		if (offsets.Length == 0)
			return -1;
		first = Math.Min(first, offsets.Length - 1);
		int last = first;
		while (last + 1 < offsets.Length && offsets[last + 1] - offsets[first] < extent)
			last++;
		return last;
	}

	/// <summary>
	/// Scroll position a scroll request ends at: one step for the arrow keys, a page of the
	/// visible count for page keys, the ends for First and Last, the requested position for a
	/// thumb drag; never before the first row or column nor past the last page.
	/// </summary>
	internal static int ScrollTarget(ScrollEventType type, int value, int requested, int count, int visible)
	{
		int last = Math.Max(0, count - Math.Max(1, visible));
		int target;
		switch (type)
		{
			case ScrollEventType.SmallDecrement:
				target = value - 1;
				break;
			case ScrollEventType.SmallIncrement:
				target = value + 1;
				break;
			case ScrollEventType.LargeDecrement:
				target = value - Math.Max(1, visible);
				break;
			case ScrollEventType.LargeIncrement:
				target = value + Math.Max(1, visible);
				break;
			case ScrollEventType.First:
				target = 0;
				break;
			case ScrollEventType.Last:
				target = last;
				break;
			default:
				target = requested;
				break;
		}
		return Math.Max(0, Math.Min(last, target));
	}
}

/// <summary>
/// The cell area of the grid: paints the visible cells through CellGridPainter and holds the
/// two scroll bars.
/// </summary>
internal class GridCanvas : Control
{
	private readonly GridContext context;
	private readonly HorizontalScrollBarAdapter horizontal = new HorizontalScrollBarAdapter();
	private readonly VerticalScrollBarAdapter vertical = new VerticalScrollBarAdapter();

	public GridCanvas(GridContext context)
	{
		this.context = context;
		this.SetStyle(ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw | ControlStyles.AllPaintingInWmPaint, true);
		this.horizontal.Scroll += new ScrollEventHandler(this.OnBarScroll);
		this.vertical.Scroll += new ScrollEventHandler(this.OnBarScroll);
	}

	public HorizontalScrollBarAdapter HorizontalScrollBar
	{
		get { return this.horizontal; }
	}

	public VerticalScrollBarAdapter VerticalScrollBar
	{
		get { return this.vertical; }
	}

	/// <summary>Sets the bars' ranges from the selected sheet's row and column counts.</summary>
	public void UpdateScrollRanges()
	{
		int sheet = this.context.SelectedWorksheetIndex;
		int rows = this.context.Model.GetRowCount(sheet);
		int columns = this.context.Model.GetColumnCount(sheet);
		SetRange(this.vertical, rows);
		SetRange(this.horizontal, columns);
	}

	private static void SetRange(ScrollBar bar, int count)
	{
		bar.Value = 0;
		bar.Minimum = 0;
		bar.Maximum = Math.Max(0, count - 1);
		bar.SmallChange = 1;
		bar.LargeChange = 1;
	}

	private void OnBarScroll(object sender, ScrollEventArgs e)
	{
		int sheet = this.context.SelectedWorksheetIndex;
		if (e.ScrollOrientation == ScrollOrientation.VerticalScroll)
		{
			int visible = this.context.BottomRowIndex - this.context.TopRowIndex + 1;
			e.NewValue = GridContext.ScrollTarget(e.Type, this.vertical.Value, e.NewValue, this.context.Model.GetRowCount(sheet), visible);
		}
		else
		{
			int visible = this.context.RightColumnIndex - this.context.LeftColumnIndex + 1;
			e.NewValue = GridContext.ScrollTarget(e.Type, this.horizontal.Value, e.NewValue, this.context.Model.GetColumnCount(sheet), visible);
		}
		this.context.Refresh();
	}

	protected override void OnMouseWheel(MouseEventArgs e)
	{
		ScrollEventType type = e.Delta > 0 ? ScrollEventType.SmallDecrement : ScrollEventType.SmallIncrement;
		this.vertical.HandleVerticalScroll(new ScrollEventArgs(type, this.vertical.Value, this.vertical.Value, ScrollOrientation.VerticalScroll));
		base.OnMouseWheel(e);
	}

	protected override void OnPaint(PaintEventArgs e)
	{
		e.Graphics.FillRectangle(Brushes.White, this.ClientRectangle);
		using (CellGridPainter painter = new CellGridPainter(this.context))
		{
			painter.PaintCells(e.Graphics, this.ClientRectangle);
			painter.Flush();
		}
	}
}
