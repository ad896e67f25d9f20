/*
 * Draws the column header strip and lets the user resize a column by dragging its right edge.
 * Headers are laid out from the model's ColumnOffsets and ColumnWidths for the selected worksheet,
 * shifted by the context's horizontal offset. A press within 2 pixels of an edge starts a resize,
 * and each move draws an inverted guide line down the context's client area. Release erases the
 * line, writes the new width and shifted offsets back into the model's arrays and raises
 * ColumnWidthChanged. The bar repaints whenever the model or the selected worksheet changes.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

class ColumnHeaderBar : Control
{
	GridContext _context;

	public event EventHandler ColumnWidthChanged;

	/// <summary>
	/// Set by OnMouseDown on an edge hit and cleared in OnMouseUp; the three fields below hold -1
	/// whenever no resize is in progress.
	/// </summary>
	bool _columnResizing;
	int _resizedColumnIndex = -1;
	int _resizedColumnOffset = -1;
	/// <summary>
	/// X of the guide line now on screen, or -1 when none is drawn; kept because an inverted line
	/// is erased by drawing it again at the same place.
	/// </summary>
	int _columnResizingPointLast = -1;

	public ColumnHeaderBar(GridContext context)
	{
		this._context = context;

		this.SetStyle(
			ControlStyles.OptimizedDoubleBuffer,
			true
			);

		this.SetStyle(
			ControlStyles.Opaque,
			false
			);

		// set common controls properties
		this.SetStyle(
			ControlStyles.ResizeRedraw,
			true
			);

		this.SetStyle(
			ControlStyles.Selectable,
			true
			);

		this.SetStyle(
			ControlStyles.SupportsTransparentBackColor,
			true
			);

		context.Model.Changed += new EventHandler(model_Changed);
		context.Owner.SelectedWorksheetIndexChanged += new EventHandler(control_SelectedWorksheetIndexChanged);
	}

	protected override void Dispose(bool disposing)
	{
		if (disposing)
		{
			this._context.Model.Changed -= new EventHandler(model_Changed);
			this._context.Owner.SelectedWorksheetIndexChanged -= new EventHandler(control_SelectedWorksheetIndexChanged);
		}
		base.Dispose(disposing);
	}

	private void model_Changed(object sender, EventArgs e)
	{
		this.Refresh();
	}

	private void control_SelectedWorksheetIndexChanged(object sender, EventArgs e)
	{
		Refresh();
	}

	protected override void OnPaint(PaintEventArgs e)
	{
		int wrkSheetId = this._context.SelectedWorksheetIndex;
		Brush _header1Brush = Brushes.WhiteSmoke;
		Pen _borderPenDark = Pens.LightGray;
		// fill all background
		e.Graphics.FillRectangle(_header1Brush, ClientRectangle);

		// draw column header
		for(int j = _context.LeftColumnIndex;j<= _context.RightColumnIndex;j++)
		{
			string header = GetHeaderText(j);
			// A height of Height - 1 puts rect.Bottom on the last pixel row inside the control, so
			// the bottom border line stays visible.
			Rectangle rect = new Rectangle(
				_context.Model.ColumnOffsets[wrkSheetId][j],
				0, 
				_context.Model.ColumnWidths[wrkSheetId][j],
				Height - 1);
			rect.Offset(-_context.LocationOffsets.X, 0);

			TextRenderer.DrawText(
				e.Graphics, 
				header, 
				this.Font, 
				rect, 
				Color.Black, 
				TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);

			// bottom header cell border
			e.Graphics.DrawLine(
				_borderPenDark, 
				rect.Left, 
				rect.Bottom, 
				rect.Right, 
				rect.Bottom);

			// right header cell border
			e.Graphics.DrawLine(
				_borderPenDark, 
				rect.Right, 
				rect.Bottom, 
				rect.Right, 
				rect.Top);
		}
	}

	/// <summary>
	/// Left empty because OnPaint fills the whole client rectangle itself.
	/// </summary>
	protected override void OnPaintBackground(PaintEventArgs e)
	{
	}

	string GetHeaderText(int i)
	{
		string aA = ResourceDecoder.DecodeText
			(
			"ABCDEFGHIJKLMNOPQRSTUVWXYZ",
			62760
			);
		int n = 26;
		// Columns 0 to 25 use one character of the decoded table; from 26 on, two characters at
		// i/26-1 and i%26. Example: i=27 gives characters 0 and 1.
		return (i>=n)?aA[i/n-1].ToString() + aA[i%n].ToString():aA[i].ToString();
	}

	protected override void OnMouseMove(MouseEventArgs e)
	{
		if (!_columnResizing)
		{
			int wrkSheetId = _context.SelectedWorksheetIndex;
			int[] _columnsPos = _context.Model.ColumnOffsets[wrkSheetId];
			int[] _columnsWidth = _context.Model.ColumnWidths[wrkSheetId];
			// Scans visible columns right to left and matches X within 2 pixels of a right edge.
			// Example: offset 128, width 64 and horizontal offset 0 put the edge at 192, so X from
			// 190 to 194 shows the split cursor.
			for (int i = _context.RightColumnIndex; i >= _context.LeftColumnIndex; i--)
			{
				int spacePoint = _columnsPos[i] + _columnsWidth[i] - _context.LocationOffsets.X;
				if (e.X >= spacePoint - 2 && e.X <= spacePoint + 2)
				{
					Cursor = Cursors.VSplit;
					base.OnMouseMove(e);
					return;
				}

			}
			Cursor = Cursors.Default;
		}
		else
		{
			Cursor = Cursors.VSplit;
			// Erases the previous guide line before drawing the new one.
			if (_columnResizingPointLast != -1)
			{
				Point s = PointToScreen(new Point(_columnResizingPointLast, 0));
				Point e1 = PointToScreen(new Point(_columnResizingPointLast, 0));
				Rectangle r = _context.RectangleToScreen(_context.ClientRectangle);
				e1.Y = r.Bottom;
				ControlPaint.DrawReversibleLine(s, e1, Color.Black);
			}
			Point s1 = PointToScreen(new Point(e.X, 0));
			Point e2 = PointToScreen(new Point(e.X, 0));
			Rectangle r1 = _context.RectangleToScreen(_context.ClientRectangle);
			e2.Y = r1.Bottom;
			ControlPaint.DrawReversibleLine(s1, e2, Color.Black);
			_columnResizingPointLast = e.X;
		}
		base.OnMouseMove(e);
	}

	protected override void OnMouseDown(MouseEventArgs e)
	{
		int wrkSheetId = _context.SelectedWorksheetIndex;
		int[] _columnsPos = _context.Model.ColumnOffsets[wrkSheetId];
		int[] _columnsWidth = _context.Model.ColumnWidths[wrkSheetId];
		for (int i = _context.RightColumnIndex; i >= _context.LeftColumnIndex; i--)
		{
			int spacePoint = _columnsPos[i] + _columnsWidth[i] - _context.LocationOffsets.X;
			if (e.X >= spacePoint - 2 && e.X <= spacePoint + 2)
			{
				_columnResizing = true;
				_columnResizingPointLast = -1;
				_resizedColumnOffset = e.X;
				_resizedColumnIndex = i;
				break;
			}
		}
		base.OnMouseDown(e);
	}

	protected override void OnMouseUp(MouseEventArgs e)
	{
		if (_columnResizingPointLast != -1)
		{
			Point s = PointToScreen(new Point(_columnResizingPointLast, 0));
			Point e1 = PointToScreen(new Point(_columnResizingPointLast, 0));
			Rectangle r = _context.RectangleToScreen(_context.ClientRectangle);
			e1.Y = r.Bottom;
			ControlPaint.DrawReversibleLine(s, e1, Color.Black);
		}
		if (_columnResizing)
		{
			int wrkSheetId = _context.SelectedWorksheetIndex;
			int[] _columnsPos = _context.Model.ColumnOffsets[wrkSheetId];
			int[] _columnsWidth = _context.Model.ColumnWidths[wrkSheetId];
			int lastWidth = _columnsWidth[_resizedColumnIndex];
			// The change is clamped so the width never drops below zero. Example: width 64, press
			// at 192, release at 100 gives -92, clamped to -64, so the width becomes 0.
			int add = Math.Max(-lastWidth, e.X - _resizedColumnOffset);
			int newWidth = lastWidth + add;
			_columnsWidth[_resizedColumnIndex] = newWidth;
			// Every later column's offset moves by the same amount, keeping the columns
			// contiguous.
			for (int i = _resizedColumnIndex + 1; i < _columnsPos.Length; i++)
			{
				_columnsPos[i] += add;
			}
			// Refresh repaints only this bar; other views have to react to ColumnWidthChanged.
			Refresh();
			RaiseColumnWidthChanged(EventArgs.Empty);
		}
		_columnResizing = false;
		_columnResizingPointLast = -1;
		_resizedColumnOffset = -1;
		_resizedColumnIndex = -1;
		base.OnMouseUp(e);
	}

	public void RaiseColumnWidthChanged(EventArgs e)
	{
		EventHandler handler = this.ColumnWidthChanged;
		if (handler != null)
			handler(this, e);
	}
}
