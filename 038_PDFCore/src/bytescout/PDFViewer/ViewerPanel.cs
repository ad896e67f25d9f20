using System;
using System.Drawing;
using System.Windows.Forms;

namespace Bytescout.PDFViewer
{
	/// <summary>
	/// The viewing area of the control: the page canvas with its two scroll bars. It shows the
	/// current page again when the page, the document or the view changes.
	/// </summary>
	internal class ViewerPanel : Panel
	{
		private readonly PDFViewerControl owner;
		private readonly PageCanvas canvas;
		private readonly HorizontalScrollBarEx horizontalScrollBar = new HorizontalScrollBarEx();
		private readonly VerticalScrollBarEx verticalScrollBar = new VerticalScrollBarEx();

		public ViewerPanel(PDFViewerControl owner)
		{
			this.owner = owner;
			canvas = new PageCanvas(owner, this);

			horizontalScrollBar.SmallChange = 20;
			verticalScrollBar.SmallChange = 20;
			horizontalScrollBar.Scroll += (sender, e) => canvas.ScrollPosition = new Point(e.NewValue, canvas.ScrollPosition.Y);
			verticalScrollBar.Scroll += (sender, e) => canvas.ScrollPosition = new Point(canvas.ScrollPosition.X, e.NewValue);

			Controls.Add(canvas);
			Controls.Add(horizontalScrollBar);
			Controls.Add(verticalScrollBar);

			owner.CurrentPageIndexChanged += Owner_CurrentPageIndexChanged;
			owner.Document.DocumentChanged += (sender, e) => canvas.UpdatePage();
			owner.Document.ViewChanged += (sender, e) => canvas.UpdatePage();
		}

		public PageCanvas Canvas => canvas;

		private void Owner_CurrentPageIndexChanged(object sender, EventArgs e)
		{
			canvas.ScrollPosition = Point.Empty;
			if (canvas.ResetRotationOnPageChange && owner.Document.Rotation != RotateFlipType.RotateNoneFlipNone)
				owner.Document.Rotation = RotateFlipType.RotateNoneFlipNone;
			else
				canvas.UpdatePage();
		}

		/// <summary>
		/// Scrolls so that a rectangle given in page pixels is in view.
		/// </summary>
		public void ScrollToRectangle(Rectangle rectangle)
		{
			Rectangle shown = new Rectangle(canvas.ScrollPosition, canvas.ClientSize);
			rectangle.Offset(canvas.PageOffset);
			if (!shown.Contains(rectangle))
				canvas.ScrollPosition = new Point(rectangle.X - PageCanvas.Margin, rectangle.Y - PageCanvas.Margin);
		}

		/// <summary>
		/// Scrolls by the given number of pixels, as the scroll bars do.
		/// </summary>
		internal void ScrollBy(int dx, int dy)
		{
			if (dx != 0)
				horizontalScrollBar.ApplyScroll(new ScrollEventArgs(ScrollEventType.ThumbPosition, ClampToBar(horizontalScrollBar, canvas.ScrollPosition.X + dx), ScrollOrientation.HorizontalScroll));
			if (dy != 0)
				verticalScrollBar.ApplyScroll(new ScrollEventArgs(ScrollEventType.ThumbPosition, ClampToBar(verticalScrollBar, canvas.ScrollPosition.Y + dy), ScrollOrientation.VerticalScroll));
		}

		private static int ClampToBar(ScrollBar bar, int value)
		{
			return Math.Max(bar.Minimum, Math.Min(value, Math.Max(bar.Minimum, bar.Maximum - bar.LargeChange + 1)));
		}

		/// <summary>
		/// Shows the scroll bars the page needs and gives the rest of the panel to the canvas.
		/// </summary>
		internal void LayoutViewer()
		{
			Size content = canvas.ContentSize;
			bool always = owner.ScrollBarsAlwaysVisible;
			int width = ClientSize.Width, height = ClientSize.Height;

			bool showVertical = always || content.Height > height;
			bool showHorizontal = always || content.Width > width - (showVertical ? verticalScrollBar.Width : 0);
			if (showHorizontal && !showVertical)
				showVertical = content.Height > height - horizontalScrollBar.Height;

			int canvasWidth = Math.Max(0, width - (showVertical ? verticalScrollBar.Width : 0));
			int canvasHeight = Math.Max(0, height - (showHorizontal ? horizontalScrollBar.Height : 0));
			canvas.Bounds = new Rectangle(0, 0, canvasWidth, canvasHeight);

			verticalScrollBar.Bounds = new Rectangle(canvasWidth, 0, verticalScrollBar.Width, canvasHeight);
			verticalScrollBar.Visible = showVertical;
			verticalScrollBar.LargeChange = Math.Max(1, canvasHeight);
			verticalScrollBar.Maximum = Math.Max(0, content.Height - 1);

			horizontalScrollBar.Bounds = new Rectangle(0, canvasHeight, canvasWidth, horizontalScrollBar.Height);
			horizontalScrollBar.Visible = showHorizontal;
			horizontalScrollBar.LargeChange = Math.Max(1, canvasWidth);
			horizontalScrollBar.Maximum = Math.Max(0, content.Width - 1);

			// Keeps the scroll position inside the new range.
			canvas.ScrollPosition = canvas.ScrollPosition;
		}

		internal void SyncScrollBars(Point scrollPosition)
		{
			horizontalScrollBar.Value = ClampToBar(horizontalScrollBar, scrollPosition.X);
			verticalScrollBar.Value = ClampToBar(verticalScrollBar, scrollPosition.Y);
		}

		protected override void OnResize(EventArgs eventargs)
		{
			base.OnResize(eventargs);
			LayoutViewer();
		}
	}
}
