/*
 * Hosts a spreadsheet grid in a Windows Forms user control and paints its cells.
 * SpreadsheetControl owns a GridModel, passes its workbook and change event through, tracks the
 * selected worksheet index and an update-lock counter, and fills itself with a docked
 * SpreadsheetView. CellGridPainter reads a GridContext for the visible row and column range, the
 * scroll offsets and the model's per-worksheet offset and size arrays. It then paints fills and
 * text, light grid lines, cell borders, a gray area past the last row and column, and a
 * translucent text overlay, in that order. It caches one solid brush per fill color until it is
 * disposed.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using Bytescout.Spreadsheet;
using Bytescout.SpreadsheetControl;
using Constants = Bytescout.Spreadsheet.Constants;

namespace Bytescout.Spreadsheet
{
	[ToolboxItem(true)]
	[ToolboxBitmap(typeof(SpreadsheetControl))]
	[DefaultBindingProperty("Spreadsheet")]
	public class SpreadsheetControl : UserControl
	{
		/// <summary>
		/// Owned by this control and disposed with it; the Spreadsheet property and the
		/// SpreadsheetChanged event both pass straight through to it.
		/// </summary>
		readonly GridModel model = new GridModel();

		readonly SpreadsheetView _view;

		/// <summary>
		/// Handlers are attached to the model's own Changed event, so they fire for every change
		/// the model raises, not only for changes made through this control.
		/// </summary>
		public event EventHandler SpreadsheetChanged
		{
			add { this.model.Changed += value; }
			remove { this.model.Changed -= value; }
		}

		public event EventHandler SelectedWorksheetIndexChanged;

		internal GridModel Model
		{
			get { return this.model; }
		}

		[System.ComponentModel.Browsable(false)]
		public Spreadsheet Spreadsheet
		{
			get { return this.model.Workbook; }
			set { this.model.Workbook = value; }
		}

		/// <summary>
		/// Disposes the owned model before the base class disposes child controls such as the view.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			this.model.Dispose();
			base.Dispose(disposing);
		}

		public SpreadsheetControl()
		{
			this.SetStyle(
				ControlStyles.ContainerControl | ControlStyles.Selectable | ControlStyles.SupportsTransparentBackColor,
				true
				);

			// The view receives this control as its owner; DockStyle.Fill makes it cover the whole
			// client area.
			this._view = new SpreadsheetView(this);
			this._view.Dock = DockStyle.Fill;
			this.Controls.Add(this._view);
		}
		
		[System.ComponentModel.Browsable(false)]
		internal bool IsSuspended { get { return _updateLock > 0; } }
		int _updateLock;
		/// <summary>
		/// lock updating
		/// </summary>
		internal virtual void BeginUpdate()
		{
			this._updateLock++;
		}
		/// <summary>
		/// unlock updating
		/// </summary>
		internal virtual void EndUpdate()
		{
			// Clamped at zero so an unmatched EndUpdate cannot leave the counter negative, which
			// would stop a later BeginUpdate from suspending.
			this._updateLock = Math.Max(0, this._updateLock - 1);
		}

		int _selectedWorksheetIndex;

		/// <summary>
		/// The setter stores any integer without checking it against the worksheet count, and
		/// raises SelectedWorksheetIndexChanged only when the value actually differs, so setting
		/// the same index twice fires once.
		/// </summary>
		public int SelectedWorksheetIndex
		{
			get { return this._selectedWorksheetIndex; }
			set
			{
				if (this._selectedWorksheetIndex != value)
				{
					this._selectedWorksheetIndex = value;
					this.OnWorksheetChanged();
				}
			}
		}

		void OnWorksheetChanged()
		{
			if (this.SelectedWorksheetIndexChanged != null)
				this.SelectedWorksheetIndexChanged(this, EventArgs.Empty);
		}

	}
}

/// <summary>
/// Paints the cell area of the selected worksheet onto a Graphics, taking layout from a
/// GridContext; it must be disposed to release the cached brushes.
/// </summary>
class CellGridPainter : IDisposable
{
	readonly GridContext context;
	/// <summary>
	/// Maps each fill Color to a SolidBrush that is created on first use and reused on later
	/// paints; entries are never removed, only disposed in Dispose.
	/// </summary>
	readonly Hashtable brushes = new Hashtable();

	public CellGridPainter(GridContext context)
	{
		this.context = context;
	}

	public void Dispose()
	{
		foreach (DictionaryEntry entry in this.brushes)
			((Brush) entry.Value).Dispose();
	}

	public void Flush()
	{
	}

	/// <summary>
	/// Draws in layers so later ones sit on top: fills and text, grid lines, borders, then the gray
	/// margin and the overlay. Nothing is drawn when there is no workbook or the clip rectangle has
	/// no width or height.
	/// </summary>
	public void PaintCells(Graphics graphics, Rectangle clipRectangle)
	{
		Spreadsheet s = this.context.Model.Workbook;
		if (s == null)
			return;
		if (clipRectangle.Width <= 0)
			return;
		if (clipRectangle.Height <= 0)
			return;

		// Model coordinates are absolute; subtracting these offsets turns them into view
		// coordinates, which is how scrolling shifts everything drawn here.
		Point trackingPoint = this.context.LocationOffsets;
		int row1 = this.context.TopRowIndex;
		int row2 = this.context.BottomRowIndex;
		int col1 = this.context.LeftColumnIndex;
		int col2 = this.context.RightColumnIndex;
		int selectedWorksheetIndex = this.context.SelectedWorksheetIndex;
		Worksheet sheet = this.context.Model.Workbook.Worksheets[selectedWorksheetIndex];
		int[][] ia1 = this.context.Model.RowOffsets;
		int[][] ia2 = this.context.Model.ColumnOffsets;
		int[][] ia3 = this.context.Model.RowHeights;
		int[][] ia4 = this.context.Model.ColumnWidths;
		int ia2l = ia2[selectedWorksheetIndex].Length;
		int ia1l = ia1[selectedWorksheetIndex].Length;
		// Right edge of the last column in view coordinates. Example: last column offset 1000,
		// width 64, horizontal offset 200 gives xmax 864; ymax applies the same rule to the row
		// arrays.
		int xmax = ia2[selectedWorksheetIndex][ia2l - 1] + ia4[selectedWorksheetIndex][ia2l - 1] - trackingPoint.X;
		int ymax = ia1[selectedWorksheetIndex][ia1l - 1] + ia3[selectedWorksheetIndex][ia1l - 1] - trackingPoint.Y;

		// Opaque cells
		for (int i = row1; i <= row2; i++)
			for (int j = col1; j <= col2; j++)
			{
				Cell cell = sheet.Cell(i, j);
				
				// Only the top-left cell of a merged range is painted, so the merged area is
				// filled and its text drawn once; the other member cells are skipped.
				if (cell.MergedWith != null && (sheet.Cell(cell.MergedWith.TopRowIndex, cell.MergedWith.LeftColumnIndex) != cell))
				{
					continue;
				}

				Rectangle rect = this.context.Model.GetCellBounds(
						selectedWorksheetIndex,
						i,
						j,
						true
						);

				rect.Offset(- trackingPoint.X, - trackingPoint.Y);

				// 1. Fill
				Color color = Color.White;
				// Solid uses the foreground color, any other pattern except None becomes a plain
				// fill in the background color, and None leaves the cell white.
				if (cell.FillPattern == Constants.PatternStyle.Solid)
					color = cell.FillPatternForeColor;
				else if (cell.FillPattern != Constants.PatternStyle.None)
					color = cell.FillPatternBackColor;
				Brush brush = (Brush) this.brushes[color];
				if (brush == null)
				{
					brush = new SolidBrush(color);
					this.brushes.Add(color, brush);
				}
				graphics.FillRectangle(brush, rect);

				// 2. Text
				{
					Color fontColor = cell.FontColor;
					Font font = cell.Font;
					TextFormatFlags format = ConvertTextAlignment(cell.AlignmentHorizontal, cell.AlignmentVertical);
					string text = cell.ValueAsExcelDisplays;

					// Null or empty display text is skipped; otherwise it is drawn inside the cell
					// rectangle with the flags built by ConvertTextAlignment.
					if (!string.IsNullOrEmpty(text))
						TextRenderer.DrawText(graphics, text, font, rect, fontColor, Color.Empty, format);
				}
			}

		// Grid lines
		for (int i = row1; i <= row2; i++)
			for (int j = col1; j <= col2; j++)
			{
				Cell cell = sheet.Cell(i, j);

				// A light gray bottom line is drawn only where neither this cell's bottom border
				// nor the next row's top border is set; for merged cells only on the range's
				// bottom row, so no line crosses the merged interior. Row i+1 is read even for the
				// last visible row.
				if (	(cell.MergedWith != null && i == cell.MergedWith.BottomRowIndex && cell.BottomBorderStyle == Constants.LineStyle.None
					&& sheet.Cell(i+1, j).TopBorderStyle == Constants.LineStyle.None)
					||  (cell.MergedWith == null && cell.BottomBorderStyle == Constants.LineStyle.None
					&& sheet.Cell(i+1, j).TopBorderStyle == Constants.LineStyle.None)
					)
				{
						graphics.DrawLine(
							Pens.LightGray,
							ia2[selectedWorksheetIndex][j] - trackingPoint.X,
							ia1[selectedWorksheetIndex][i] + ia3[selectedWorksheetIndex][i] - trackingPoint.Y,
							ia2[selectedWorksheetIndex][j] + ia4[selectedWorksheetIndex][j] - trackingPoint.X,
							ia1[selectedWorksheetIndex][i] + ia3[selectedWorksheetIndex][i] - trackingPoint.Y
							);
				}

				// The same rule for the right edge: applied only on a merged range's right column,
				// and checking the left border of column j+1.
				if ((cell.MergedWith != null && j == cell.MergedWith.RightColumnIndex && cell.RightBorderStyle == Constants.LineStyle.None
					&& sheet.Cell(i, j+1).LeftBorderStyle == Constants.LineStyle.None)
					|| (cell.MergedWith == null && cell.RightBorderStyle == Constants.LineStyle.None
					&& sheet.Cell(i, j+1).LeftBorderStyle == Constants.LineStyle.None)
					)
				{
					graphics.DrawLine(
						Pens.LightGray,
						ia2[selectedWorksheetIndex][j] + ia4[selectedWorksheetIndex][j] - trackingPoint.X,
						ia1[selectedWorksheetIndex][i] - trackingPoint.Y,
						ia2[selectedWorksheetIndex][j] + ia4[selectedWorksheetIndex][j] - trackingPoint.X,
						ia1[selectedWorksheetIndex][i] + ia3[selectedWorksheetIndex][i] - trackingPoint.Y
						);
				}
			}

		// Cell borders
		for (int i = row1; i <= row2; i++)
		{
			for (int j = col1; j <= col2; j++)
			{
				// Borders come after the grid lines so a styled border paints over the gray line
				// on the same edge.
				this.DrawCellBorder(graphics, selectedWorksheetIndex, i, j);
			}
		}

		// Space below the last row or right of the last column is filled gray, starting one pixel
		// past the sheet's edge.
		if (ymax < clipRectangle.Bottom)
			graphics.FillRectangle(Brushes.Gray, new Rectangle(clipRectangle.Left, ymax + 1, clipRectangle.Width, clipRectangle.Bottom - ymax));
		if (xmax < clipRectangle.Right)
			graphics.FillRectangle(Brushes.Gray, new Rectangle(xmax + 1, clipRectangle.Top, clipRectangle.Width - xmax, clipRectangle.Height));

		// Draws decoded text centered over the clip rectangle in a 56-point bold font with red at
		// alpha 60, on top of all earlier layers; the font and brush are disposed by the using
		// blocks.
		using (Font font = new Font(ResourceDecoder.DecodeText("", 60373), 56, FontStyle.Bold, GraphicsUnit.Point))
			using (System.Drawing.Brush brush = new SolidBrush(Color.FromArgb(60, Color.Red)))
			{
				StringFormat format = new StringFormat();
				format.Alignment = StringAlignment.Center;
				format.LineAlignment = StringAlignment.Center;
				graphics.DrawString(
					ResourceDecoder.DecodeText("", 59394),
					font, brush, clipRectangle, format);
			}
	}

	/// <summary>
	/// Draws one cell's borders, skipping the left edge on column 0 and the top edge on row 0. In a
	/// merged range only the top-left cell draws, taking left and top from itself and right and
	/// bottom from the range's bottom-right cell; other members return at once.
	/// </summary>
	void DrawCellBorder(Graphics graphics, int selectedWorksheetIndex, int i, int j)
	{
		Worksheet sheet = this.context.Model.Workbook.Worksheets[selectedWorksheetIndex];			

		Cell cell = sheet.Cell(i, j);
		Range mergedWith = cell.MergedWith;
		Constants.LineStyle rightSideStyle;
		Color rightSideColor;
		Constants.LineStyle bottomSideStyle;
		Color bottomSideColor;
		if (mergedWith != null)
		{
			if (sheet.Cell(mergedWith.TopRowIndex, mergedWith.LeftColumnIndex) != cell)
				return;

			Cell rightSideCell = sheet.Cell(mergedWith.BottomRowIndex, mergedWith.RightColumnIndex);
			rightSideStyle = rightSideCell.RightBorderStyle;
			rightSideColor = rightSideCell.RightBorderColor;

			Cell bottomSideCell = sheet.Cell(mergedWith.BottomRowIndex, mergedWith.RightColumnIndex);
			bottomSideStyle = bottomSideCell.BottomBorderStyle;
			bottomSideColor = bottomSideCell.BottomBorderColor;
		}
		else
		{
			rightSideStyle = cell.RightBorderStyle;
			rightSideColor = cell.RightBorderColor;
			bottomSideStyle = cell.BottomBorderStyle;
			bottomSideColor = cell.BottomBorderColor;
		}

		Rectangle rect = this.context.Model.GetCellBounds(
			selectedWorksheetIndex,
			i,
			j,
			true
			);

		rect.Offset(- this.context.LocationOffsets.X, - this.context.LocationOffsets.Y);

		if (j != 0)
			DrawLine(graphics, cell.LeftBorderStyle, cell.LeftBorderColor, new Point(rect.Left, rect.Bottom), new Point(rect.Left, rect.Top));
		if (i != 0)
			DrawLine(graphics, cell.TopBorderStyle, cell.TopBorderColor, new Point(rect.Left, rect.Top), new Point(rect.Right, rect.Top));

		// Right and bottom edges are always passed on, because DrawLine draws nothing for None.
		DrawLine(graphics, rightSideStyle, rightSideColor, new Point(rect.Right, rect.Top), new Point(rect.Right, rect.Bottom));
		DrawLine(graphics, bottomSideStyle, bottomSideColor, new Point(rect.Right, rect.Bottom), new Point(rect.Left, rect.Bottom));
	}

	/// <summary>
	/// Maps a border style to a pen width and dash pattern and draws one segment; styles absent
	/// from the first switch, None among them, return without drawing.
	/// </summary>
	void DrawLine(Graphics graphics, Constants.LineStyle style, Color color, Point start, Point end)
	{
		int width = 0;
		switch (style)
		{
			default:
				return;
			case Constants.LineStyle.Thin:
				width = 1;
				break;
			case Constants.LineStyle.Medium:
				width = 2;
				break;
			case Constants.LineStyle.Dashed:
				width = 1;
				break;
			case Constants.LineStyle.Dotted:
				width = 1;
				break;
			case Constants.LineStyle.Thick:
				width = 3;
				break;
			case Constants.LineStyle.Double:
				width = 3;
				break;
			case Constants.LineStyle.HairLine:
				width = 1;
				break;
			case Constants.LineStyle.MediumDashed:
				width = 2;
				break;
			case Constants.LineStyle.ThinDashDotted:
				width = 1;
				break;
			case Constants.LineStyle.MediumDashDotted:
				width = 2;
				break;
			case Constants.LineStyle.ThinDashDotDotted:
				width = 1;
				break;
			case Constants.LineStyle.MediumDashDotDotted:
				width = 2;
				break;
			case Constants.LineStyle.SlantedMediumDashDotted:
				width = 2;
				break;
		}

		// A new pen is made for each segment and disposed right after drawing.
		Pen pen = new Pen(color, width);
		DashStyle dashStyle = DashStyle.Solid;
		switch (style)
		{
			case Constants.LineStyle.Dashed:
				dashStyle = DashStyle.Dash;
				break;
			case Constants.LineStyle.Dotted:
				dashStyle = DashStyle.Dot;
				break;
			case Constants.LineStyle.HairLine:
				dashStyle = DashStyle.Dot;
				break;
			case Constants.LineStyle.MediumDashed:
				dashStyle = DashStyle.Dash;
				break;
			case Constants.LineStyle.ThinDashDotted:
				dashStyle = DashStyle.DashDot;
				break;
			case Constants.LineStyle.MediumDashDotted:
				dashStyle = DashStyle.DashDot;
				break;
			case Constants.LineStyle.ThinDashDotDotted:
				dashStyle = DashStyle.DashDotDot;
				break;
			case Constants.LineStyle.MediumDashDotDotted:
				dashStyle = DashStyle.DashDotDot;
				break;
			case Constants.LineStyle.SlantedMediumDashDotted:
				dashStyle = DashStyle.DashDot;
				break;
		}
		pen.DashStyle = dashStyle;
		pen.LineJoin = System.Drawing.Drawing2D.LineJoin.Miter;

		// Double splits the 3-pixel pen with a compound array into two bands, 0 to 0.3333 and
		// 0.6666 to 1 of its width, leaving a one-third gap between them.
		if (style == Constants.LineStyle.Double)
		{
			pen.CompoundArray = new float[] { 0f, 0.3333f, 0.6666f, 1f };
		}
		else
		{
			pen.Alignment = System.Drawing.Drawing2D.PenAlignment.Center;
		}
		
		graphics.DrawLine(pen, start, end);
		pen.Dispose();
	}

	/// <summary>
	/// Builds TextRenderer flags from both alignments. General and Top add no bits, since Default,
	/// Left and Top are all zero flags, so such text renders left and top aligned; Filled,
	/// Justified and CenteredSelect are approximated by centering, and unlisted values add nothing.
	/// </summary>
	TextFormatFlags ConvertTextAlignment(
		Constants.AlignmentHorizontal alignmentHorizontal,
		Constants.AlignmentVertical alignmentVertical
		)
	{
		TextFormatFlags result = new TextFormatFlags();

		switch (alignmentHorizontal)
		{
			case Constants.AlignmentHorizontal.General:
				result = TextFormatFlags.Default;
				break;
			case Constants.AlignmentHorizontal.Left:
				result = TextFormatFlags.Left;
				break;
			case Constants.AlignmentHorizontal.Right:
				result = TextFormatFlags.Right;
				break;
			case Constants.AlignmentHorizontal.Centered:
			case Constants.AlignmentHorizontal.Filled:
			case Constants.AlignmentHorizontal.Justified:
			case Constants.AlignmentHorizontal.CenteredSelect:
				result = TextFormatFlags.HorizontalCenter;
				break;
		}

		switch (alignmentVertical)
		{
			case Constants.AlignmentVertical.Bottom:
				result |= TextFormatFlags.Bottom;
				break;
			case Constants.AlignmentVertical.Centered:
			case Constants.AlignmentVertical.Distributed:
			case Constants.AlignmentVertical.Justified:
				result |= TextFormatFlags.VerticalCenter;
				break;
			case Constants.AlignmentVertical.Top:
				break;
		}

		return result;
	}
}
