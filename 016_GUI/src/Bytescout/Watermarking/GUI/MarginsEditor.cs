/*
 * A fixed 101x76 panel for placing a watermark with a 17x13 crosshair marker over a background
 * bitmap. The marker's top-left corner is kept in pixels and clamped so the marker stays inside.
 * WatermarkPosition converts that pixel point to and from percent or absolute units, depending on
 * Units. Clicking moves the marker, dragging shifts it and double-clicking resets it to the
 * corner. Each of these mouse actions raises PositionChanged.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using Bytescout.Watermarking.GUI.Properties;
using Bytescout.Watermarking;

namespace Bytescout.Watermarking.GUI
{
	/// <summary>
    /// Marigins editor.
	/// </summary>
	public sealed class MarginsEditor : Panel
	{
        public event EventHandler PositionChanged;

		/// <summary>
		/// Background image, stretched over the whole client area in OnPaint.
		/// </summary>
		private readonly Bitmap BitmapIncBackgroungCursor = Resources.dch;
        /// <summary>
        /// Marker size. It sets the hit area for starting a drag and the clamp limits of 0..84 for
        /// X and 0..63 for Y.
        /// </summary>
        private static readonly Size SizeCursor = new Size(17, 13);
        /// <summary>
        /// The control is locked to this size, and every pixel-to-unit conversion divides by it.
        /// </summary>
        private static readonly Size SizeIncBackground = new Size(101, 76);

        /// <summary>
        /// In absolute units, the full width maps to 2000 and the full height to 1500.
        /// </summary>
        private const int cXMaxOffset = 2000;
        private const int cYMaxOffset = 1500;
		
		private AbsoluteCoordinateUnits FUnits;
		
		/// <summary>
		/// Top-left of the marker in control pixels. Every write path clamps it to the ranges given
		/// by SizeCursor.
		/// </summary>
		private PointF FWatermarkPosition = new PointF(10, 10);
		/// <summary>
		/// Point.Empty means no drag is in progress. Otherwise it holds the last pointer location
		/// used for drag deltas.
		/// </summary>
		private Point FMouseDownPosition = Point.Empty;
		private readonly Cursor FCrossCursor;
        
		/// <summary>
		/// Setting minimum, maximum and current size to one value fixes the control at 101x76.
		/// </summary>
		public MarginsEditor()
		{
			this.SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
			
			this.MinimumSize = SizeIncBackground;
			this.MaximumSize = SizeIncBackground;
			this.Size = SizeIncBackground;
		}

		/// <summary>
		/// Percent getter example: pixel X 42 gives 42*100/101 ≈ 41.6. Absolute getter example: X
		/// 42 gives 42*2000/101 ≈ 831.7, and Y 38 gives 38*1500/76 = 750.
		/// </summary>
		public PointF WatermarkPosition {
			get {
                if (this.FUnits == AbsoluteCoordinateUnits.RelativeInPercents)
					return new PointF(
						this.FWatermarkPosition.X * 100 / SizeIncBackground.Width, 
						this.FWatermarkPosition.Y * 100 / SizeIncBackground.Height);
				
				//else AbsoluteCoordinateUnits.AbsoluteInStepPerInch
				return new PointF(
						this.FWatermarkPosition.X * cXMaxOffset / SizeIncBackground.Width, 
						this.FWatermarkPosition.Y * cYMaxOffset / SizeIncBackground.Height);
			}
			// The setter stores a new pixel point and repaints. It does not raise PositionChanged,
			// which only mouse actions do.
			set {
                if (this.FUnits == AbsoluteCoordinateUnits.RelativeInPercents)
                {
                    float xValue = value.X / 100;
                    float yValue = value.Y / 100;

                    // The cast truncates, so round trips lose precision. For example, 50% gives
                    // 0.5*101 = 50.5, stored as 50, which reads back as about 49.5%.
                    int x = (int)(xValue * SizeIncBackground.Width);
                    int y = (int)(yValue * SizeIncBackground.Height);

                        // 100% gives 101, which is clamped to 84 so the whole marker stays
                        // visible. Negative input becomes 0.
                        if (x > SizeIncBackground.Width - SizeCursor.Width)
						x = SizeIncBackground.Width - SizeCursor.Width;
					else if (x < 0)
						x = 0;
							
					if (y > SizeIncBackground.Height - SizeCursor.Height)
						y = SizeIncBackground.Height - SizeCursor.Height;
					else if (y < 0)
						y = 0;
						
					this.FWatermarkPosition = new PointF(x, y);
					this.Invalidate();
				} 
				else //Absolute
				{
					float xValue = value.X / cXMaxOffset;
					float yValue = value.Y / cYMaxOffset;

					// For example, an absolute Y of 1500 gives 76, which is clamped to 63.
					int x = (int)(xValue * SizeIncBackground.Width);
					int y = (int)(yValue * SizeIncBackground.Height);
						
					if (x > SizeIncBackground.Width - SizeCursor.Width)
						x = SizeIncBackground.Width - SizeCursor.Width;
					else if (x < 0)
						x = 0;
							
					if (y > SizeIncBackground.Height - SizeCursor.Height)
						y = SizeIncBackground.Height - SizeCursor.Height;
					else if (y < 0)
						y = 0;
					
					this.FWatermarkPosition = new PointF(x, y);
					this.Invalidate();
				}
			}
		}
		
		/// <summary>
		/// Changing units only changes how WatermarkPosition reads and writes the pixel point. The
		/// marker does not move.
		/// </summary>
		public AbsoluteCoordinateUnits Units
		{
			get { return this.FUnits; }
			set {
				this.FUnits = value;
				this.Invalidate();
			}
		}

        /// <summary>
        /// Penetratea mouse-down event
        /// </summary>
        /// <param name="e">Event data</param>
		protected override void OnMouseDown(MouseEventArgs e)
		{
			// A press on the marker only starts a drag. The marker moves later in OnMouseMove.
			if (new RectangleF(this.FWatermarkPosition, SizeCursor).Contains(e.Location))
			{
				this.FMouseDownPosition = e.Location;
				return;
			}

			if (new RectangleF(0, 0, this.ClientSize.Width, this.ClientSize.Height).Contains(e.Location))
			{
				// Centers the marker under the pointer using offsets 9 and 7. For example, a click
				// at (50,40) places it at (41,33).
				this.FWatermarkPosition = new Point(
					e.Location.X - (SizeCursor.Width / 2 + 1), 
					e.Location.Y - (SizeCursor.Height / 2 + 1));

				if (this.FWatermarkPosition.X > SizeIncBackground.Width - SizeCursor.Width)
					this.FWatermarkPosition.X = SizeIncBackground.Width - SizeCursor.Width;
				else if (this.FWatermarkPosition.X < 0)
					this.FWatermarkPosition.X = 0;
							
				if (this.FWatermarkPosition.Y > SizeIncBackground.Height - SizeCursor.Height)
					this.FWatermarkPosition.Y = SizeIncBackground.Height - SizeCursor.Height;
				else if (this.FWatermarkPosition.Y < 0)
					this.FWatermarkPosition.Y = 0;

                RaisePositionChanged(EventArgs.Empty);
            this.Invalidate();
			}
		}

        /// <summary>
        /// Penetrates a mouse-up event
        /// </summary>
        /// <param name="e">Event data</param>
		protected override void OnMouseUp(MouseEventArgs e)
		{
			// Ends any drag on button release.
			this.FMouseDownPosition = Point.Empty;
			this.Cursor = DefaultCursor;
		}

		/// <summary>
        /// Penetrates a mouse-move event
		/// </summary>
        /// <param name="e">Event data</param>		
		protected override void OnMouseMove(MouseEventArgs e)
		{
			// When the pointer is over the marker, nothing changes here. When it is outside the
			// client area, a drag is cancelled.
			if (e.Location.Y >= FWatermarkPosition.Y && e.Location.Y <= FWatermarkPosition.Y + SizeCursor.Height &&
									e.Location.X >= FWatermarkPosition.X && e.Location.X <= FWatermarkPosition.X + SizeCursor.Width) {
			} else if (e.Location.X < 0 || e.Location.X > this.ClientSize.Width || 
				e.Location.Y < 0 || e.Location.Y > this.ClientSize.Height) {
				FMouseDownPosition = Point.Empty;
				this.Cursor = DefaultCursor;
			}
			
			if (!FMouseDownPosition.IsEmpty)
			{
				// Moves by the distance since the last recorded pointer location, then clamps to
				// the same ranges as the setter.
				PointF loc = new PointF(
					FWatermarkPosition.X + (e.Location.X - FMouseDownPosition.X), 
					FWatermarkPosition.Y + (e.Location.Y - FMouseDownPosition.Y));

				if (loc.X > SizeIncBackground.Width - SizeCursor.Width)
					loc.X = SizeIncBackground.Width - SizeCursor.Width;
				else if (loc.X < 0)
					loc.X = 0;
							
				if (loc.Y > SizeIncBackground.Height - SizeCursor.Height)
					loc.Y = SizeIncBackground.Height - SizeCursor.Height;
				else if (loc.Y < 0)
					loc.Y = 0;
					
				this.FWatermarkPosition = loc;	
				// Recording the current point makes each following move add only its own small
				// delta.
				this.FMouseDownPosition = e.Location;

                RaisePositionChanged(EventArgs.Empty);
                this.Invalidate();
			}
		}

        /// <summary>
        /// Penetrates a mousedouble-click event
        /// </summary>
        /// <param name="e">Event data</param>
        protected override void OnMouseDoubleClick(MouseEventArgs e)
        {
            // Double-click resets the marker to the top-left corner and notifies listeners.
            this.FWatermarkPosition = new PointF(0, 0);
            EventArgs ev = EventArgs.Empty;
            RaisePositionChanged(ev);
            this.Invalidate();

            base.OnMouseDoubleClick(e);
        }

		protected override void OnPaint(PaintEventArgs e)
		{
			// The background is always drawn. The marker is drawn only when the control is
			// enabled.
			e.Graphics.PixelOffsetMode = PixelOffsetMode.HighQuality;

			e.Graphics.DrawImage(this.BitmapIncBackgroungCursor, this.ClientRectangle);
			
			if (Enabled)
			{
				// The stored point can be fractional after a drag, so it is rounded up to whole
				// pixels before drawing.
				Point location = Point.Ceiling(this.FWatermarkPosition);
				// The marker area gets a PatInvert raster operation. Two black lines then cross it
				// at x offset 9 and y offset 7, matching the centering in OnMouseDown.
				e.Graphics.CopyFromScreen(location, location, SizeCursor, CopyPixelOperation.PatInvert);
				e.Graphics.DrawLine(Pens.Black, location + new Size(SizeCursor.Width / 2 + 1, 0), 
					location + new Size(SizeCursor.Width / 2 + 1, SizeCursor.Height));
				e.Graphics.DrawLine(Pens.Black, location + new Size(0, SizeCursor.Height / 2 + 1), 
					location + new Size(SizeCursor.Width, SizeCursor.Height / 2 + 1));
			}
            else
            {
                // When disabled, a half-transparent grey layer covers the whole control and no
                // marker is shown.
                using (SolidBrush b = new SolidBrush(Color.FromArgb(128, 128, 128, 128)))
                    e.Graphics.FillRectangle(b, this.ClientRectangle);
            }
		}

        private void RaisePositionChanged(EventArgs e)
        {
            if (PositionChanged != null)
                PositionChanged(this, e);
        }
	}
}
