using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace Bytescout.PDFViewer
{
	/// <summary>
	/// Paints the current page and its selection rectangles, pans the page with the hand tool,
	/// draws new selection rectangles with the selection tool and handles the viewer's keys.
	/// Selection rectangles are kept in page pixels at the current scale; a page pixel p is shown
	/// at p + PageOffset - ScrollPosition.
	/// </summary>
	internal class PageCanvas : Control
	{
		internal const int Margin = 8;

		private readonly PDFViewerControl owner;
		private readonly ViewerPanel panel;
		private Image pageImage;
		private Point scrollPosition;
		private Point dragStart;
		private Point dragScrollPosition;
		private bool isDragging;
		private Point selectionStart;

		public PageCanvas(PDFViewerControl owner, ViewerPanel panel)
		{
			this.owner = owner;
			this.panel = panel;
			SetStyle(ControlStyles.OptimizedDoubleBuffer | ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint | ControlStyles.Selectable | ControlStyles.ResizeRedraw, true);
			TabStop = true;
		}

		public event SelectionChangedEventHandler SelectionChanged;

		public List<Rectangle> SelectionRectangles { get; set; } = new List<Rectangle>();

		public int ActiveSelectionIndex { get; set; } = -1;

		public bool ResetRotationOnPageChange { get; set; }

		public SelectionCursor SelectionCursor { get; set; }

		public bool IsSelecting { get; private set; }

		/// <summary>
		/// The rectangle being drawn with the mouse, in canvas coordinates.
		/// </summary>
		public Rectangle SelectionRectangle { get; private set; }

		internal Image PageImage => pageImage;

		internal Size ContentSize => pageImage == null ? Size.Empty : new Size(pageImage.Width + 2 * Margin, pageImage.Height + 2 * Margin);

		/// <summary>
		/// Position of the page's top left corner in the scrolled content: centred when the page is
		/// narrower than the canvas.
		/// </summary>
		public Point PageOffset
		{
			get
			{
				if (pageImage == null)
					return new Point(Margin, Margin);
				int x = pageImage.Width + 2 * Margin < ClientSize.Width ? (ClientSize.Width - pageImage.Width) / 2 : Margin;
				return new Point(x, Margin);
			}
		}

		public Rectangle PageBounds => new Rectangle(PageOffset, pageImage != null ? pageImage.Size : Size.Empty);

		public Point ScrollPosition
		{
			get => scrollPosition;
			set
			{
				Size content = ContentSize;
				int x = Math.Max(0, Math.Min(value.X, content.Width - ClientSize.Width));
				int y = Math.Max(0, Math.Min(value.Y, content.Height - ClientSize.Height));
				scrollPosition = new Point(x, y);
				panel.SyncScrollBars(scrollPosition);
				Invalidate();
			}
		}

		public void Redraw()
		{
			Invalidate();
		}

		/// <summary>
		/// Renders the control's current page again and lays the view out for its size.
		/// </summary>
		internal void UpdatePage()
		{
			owner.BeginBusy();
			try
			{
				DocumentSource document = owner.Document;
				pageImage = document.IsLoaded && owner.CurrentPageIndex < document.PageCount ? owner.RenderPageImage(owner.CurrentPageIndex) : null;
			}
			finally
			{
				owner.EndBusy();
			}
			panel.LayoutViewer();
			Invalidate();
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			e.Graphics.Clear(owner.BackColor);
			if (pageImage != null)
			{
				Point origin = new Point(PageOffset.X - scrollPosition.X, PageOffset.Y - scrollPosition.Y);
				e.Graphics.DrawImage(pageImage, new Rectangle(origin, pageImage.Size));
				e.Graphics.DrawRectangle(Pens.Black, origin.X - 1, origin.Y - 1, pageImage.Width + 1, pageImage.Height + 1);

				for (int i = 0; i < SelectionRectangles.Count; i++)
				{
					Rectangle rectangle = SelectionRectangles[i];
					rectangle.Offset(origin);
					using (Pen pen = new Pen(Focused ? owner.SelectionColor : owner.InactiveSelectionColor, i == ActiveSelectionIndex ? 2 : 1))
						e.Graphics.DrawRectangle(pen, rectangle);
				}
			}

			if (IsSelecting)
			{
				using (Pen pen = new Pen(owner.SelectionColor) { DashStyle = DashStyle.Dash })
					e.Graphics.DrawRectangle(pen, SelectionRectangle);
			}

			owner.RaiseCustomPaint(e);
			base.OnPaint(e);
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			bool handled = false;
			owner.RaisePreProcessMouseDown(e, ref handled);
			if (handled)
				return;

			Focus();
			if (e.Button == MouseButtons.Left && pageImage != null)
			{
				if (owner.MouseMode == MouseMode.Hand)
				{
					isDragging = true;
					dragStart = e.Location;
					dragScrollPosition = scrollPosition;
				}
				else if (!owner.LockSelection)
				{
					IsSelecting = true;
					selectionStart = e.Location;
					SelectionRectangle = new Rectangle(e.Location, Size.Empty);
				}
			}
			base.OnMouseDown(e);
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			bool handled = false;
			owner.RaisePreProcessMouseMove(e, ref handled);
			if (handled)
				return;

			if (isDragging)
				ScrollPosition = new Point(dragScrollPosition.X - (e.X - dragStart.X), dragScrollPosition.Y - (e.Y - dragStart.Y));

			if (IsSelecting)
			{
				SelectionRectangle = Rectangle.FromLTRB(Math.Min(selectionStart.X, e.X), Math.Min(selectionStart.Y, e.Y), Math.Max(selectionStart.X, e.X), Math.Max(selectionStart.Y, e.Y));
				Invalidate();
			}
			base.OnMouseMove(e);
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			bool handled = false;
			owner.RaisePreProcessMouseUp(e, ref handled);
			if (handled)
				return;

			isDragging = false;
			if (IsSelecting)
			{
				IsSelecting = false;
				Rectangle rectangle = SelectionRectangle;
				rectangle.Offset(scrollPosition.X - PageOffset.X, scrollPosition.Y - PageOffset.Y);
				if (rectangle.Width > 2 && rectangle.Height > 2)
					AddSelection(rectangle);
				else if (owner.ClearSelectionOnClick && SelectionRectangles.Count > 0)
					ClearSelection();
				Invalidate();
			}
			base.OnMouseUp(e);
		}

		/// <summary>
		/// Adds a rectangle in page pixels; without multiple selections it replaces the others.
		/// </summary>
		internal void AddSelection(Rectangle rectangle)
		{
			if (!owner.MultiSelectMode && SelectionRectangles.Count > 0)
				ClearSelection();
			SelectionRectangles.Add(rectangle);
			ActiveSelectionIndex = SelectionRectangles.Count - 1;
			SelectionChanged?.Invoke(this, SelectionChange.Added, ActiveSelectionIndex);
		}

		private void ClearSelection()
		{
			SelectionRectangles.Clear();
			ActiveSelectionIndex = -1;
			SelectionChanged?.Invoke(this, SelectionChange.Cleared, -1);
		}

		protected override void OnMouseWheel(MouseEventArgs e)
		{
			panel.ScrollBy(0, -e.Delta / 120 * 3 * 20);
			base.OnMouseWheel(e);
		}

		protected override bool IsInputKey(Keys keyData)
		{
			switch (keyData & Keys.KeyCode)
			{
				case Keys.Left:
				case Keys.Right:
				case Keys.Up:
				case Keys.Down:
					return true;
			}
			return base.IsInputKey(keyData);
		}

		protected override void OnKeyDown(KeyEventArgs e)
		{
			bool handled = false;
			owner.RaisePreProcessKey(e.KeyData, ref handled);
			if (handled)
				return;

			switch (e.KeyCode)
			{
				case Keys.Left:
				case Keys.PageUp:
					if (e.Control) owner.FirstPage(); else owner.PrevPage();
					break;
				case Keys.Right:
				case Keys.PageDown:
					if (e.Control) owner.LastPage(); else owner.NextPage();
					break;
				case Keys.Up:
					panel.ScrollBy(0, -20);
					break;
				case Keys.Down:
					panel.ScrollBy(0, 20);
					break;
				case Keys.Oemplus:
				case Keys.Add:
					if (e.Control) owner.ZoomIn();
					break;
				case Keys.OemMinus:
				case Keys.Subtract:
					if (e.Control) owner.ZoomOut();
					break;
				case Keys.F1:
					owner.MouseMode = MouseMode.Hand;
					break;
				case Keys.F2:
					owner.MouseMode = MouseMode.Selection;
					break;
				case Keys.C:
					if (e.Control) owner.Copy();
					break;
			}

			owner.RaisePostProcessKey(e.KeyData);
			base.OnKeyDown(e);
		}
	}
}
