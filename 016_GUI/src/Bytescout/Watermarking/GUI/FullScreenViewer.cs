/*
 * A borderless, topmost form covering the primary monitor that shows one image fitted to the
 * screen over a dark background. Holding the left button for 300 ms switches to pan mode. The
 * image is then drawn at native size and follows the mouse, or is scaled to fill the form if it is
 * smaller. Releasing the button before the timer fires closes the form. Arrow keys, page keys and
 * the wheel raise NextPrevImageRequired, and other keys close the form.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;

namespace Bytescout.Watermarking.GUI
{
	/// <summary>
	/// Represents form that can be used as image viewer.
	/// </summary>
	public class FullScreenViewer : Form
	{
		#region Events

		/// <summary>
		/// Occurs when next or previous image should be loaded.
		/// </summary>
		public event NextPrevImageRequiredHandler NextPrevImageRequired;
		
		#endregion

		#region Fields

		// Image to viewing
		Image image;
		
		// Is image animating?
		bool animating;

		// For smooth zooming
		Point cursor = Point.Empty;

		// Is mouse hovered for pan drag
		bool mouseHovered;

		// Timer
		Timer mouseHoverTimer;

		// Image can be animated
		bool canAnimate;

		// Back brush for mouse out area
		Brush backBrush = new SolidBrush(Color.FromArgb(64, 64, 64));

		#endregion

		#region Properties

		/// <summary>
		/// Gets or sets image.
		/// </summary>
		public Image Image
		{
			get
			{
				return image;
			}
			set
			{
				Image oldImage = this.image;

				if (oldImage != value)
				{
					if (oldImage != null)
					{
						if (animating)
						{
							ImageAnimator.StopAnimate(image, new EventHandler(Animate));
						}

						// The form takes ownership of each image it is given: it disposes the
						// replaced one. Assigning the same instance does nothing.
						image.Dispose();
					}

					image = value;
					animating = false;

					canAnimate = ImageAnimator.CanAnimate(image);
					
					Invalidate();

					Cursor = Cursors.Default;
				}
			}
		}

		#endregion

		#region Construction

		/// <summary>
		/// Creates a new instance of FullScreenViewer.
		/// </summary>
		public FullScreenViewer()
		{
			// Double buffering matters here because every mouse move in pan mode and every
			// animation frame invalidates the whole form.
			SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
			
			this.ControlBox = false;
			this.FormBorderStyle = FormBorderStyle.None;
			this.Name = "splashForm";
			this.StartPosition = FormStartPosition.Manual;
			this.Location = new Point(0, 0);
			// Placing the borderless form at (0,0) makes client coordinates equal screen
			// coordinates, and the pan maths relies on that.
			this.Size = SystemInformation.PrimaryMonitorSize;
			this.TopMost = true;

			mouseHoverTimer = new Timer();
			mouseHoverTimer.Interval = 300;
			mouseHoverTimer.Tick += new EventHandler(mouseHoverTimer_Tick);

			this.MouseWheel += new MouseEventHandler(FullScreenViewer_MouseWheel);
			this.MouseDown += new MouseEventHandler(FullScreenViewer_MouseDown);
			this.MouseUp += new MouseEventHandler(FullScreenViewer_MouseUp);
			this.MouseMove += new MouseEventHandler(FullScreenViewer_MouseMove);
			this.KeyDown += new KeyEventHandler(FullScreenViewer_KeyDown);
		}

		

		#endregion

		#region Dispose

		/// <summary>
		/// Clean-up any resources being used
		/// </summary>
		/// <param name="disposing">True if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose( bool disposing )
		{
			// The current image is disposed along with the form, in line with the ownership taken
			// by the Image setter.
			if (image != null)
			{
				image.Dispose();
			}

			base.Dispose(disposing);
		}

		#endregion
		
		#region Methods

		/// <summary>
		/// Loads image from file.
		/// </summary>
		/// <param name="file">File full path to load.</param>
		public void LoadFromFile(string file)
		{
			try
			{
				// If loading fails, Image becomes null. That disposes the previous image and
				// leaves only the background painted.
				Image = Utils.LoadImageFromFile(file);
			}
			catch
			{
				Image = null;
			}
		}

		/// <summary>
		/// Starts image animating.
		/// </summary>
		public void AnimateImage()
		{
			// The animating flag keeps Animate from being registered more than once.
			if (!animating)
			{
				if (image != null)
				{
					System.Drawing.ImageAnimator.Animate(image, new EventHandler(Animate));
					animating = true;
				}
			}
		}
		#endregion

		#region Event hadlers

		// Called when animation should be called
		private void Animate(object sender, EventArgs e)
		{
			this.Invalidate();
		}

		// Paint event handler
		protected override void OnPaint(PaintEventArgs e)
		{
			Graphics g = e.Graphics;

			Brush mouseOutBrush = backBrush;
			Rectangle mouseOutArea = this.ClientRectangle;

			g.FillRectangle(mouseOutBrush, mouseOutArea);

			if (image == null)
			{
				return;
			}

			// Animation starts lazily on the first paint. UpdateFrames then moves the image to its
			// current frame before it is drawn.
			if (canAnimate)
			{
				AnimateImage();
				System.Drawing.ImageAnimator.UpdateFrames();
			}

			Rectangle imageRect = new Rectangle();
			Rectangle pivotRect = new Rectangle();

			// An image smaller than the form in both dimensions is centred at native size.
			if (image.Width < this.Width && image.Height < this.Height)
			{
				imageRect.X = this.Width / 2 - (image.Width / 2);
				imageRect.Y = this.Height / 2 - (image.Height / 2);
				imageRect.Width = image.Width;
				imageRect.Height = image.Height;
			}
			else if (image.Width > this.Width)
			{
				imageRect.Width = this.Width;
				imageRect.Height = (int)(image.Height * ((float)this.Width / (float)image.Width));
				
				// Second check:
				if (imageRect.Height > this.Height)
				{
					imageRect.Height = this.Height;
					imageRect.Width = (int)(image.Width * ((float)this.Height / (float)image.Height));

				}
				
				imageRect.X = this.Width / 2 - imageRect.Width / 2;
				imageRect.Y = this.Height / 2 - imageRect.Height / 2;
			}
			else
			{
				// This branch is reached when the image is at least as tall as the form, or
				// matches one dimension. It fits by height first.
				imageRect.Height = this.Height;
				imageRect.Width = (int)(image.Width * ((float)this.Height / (float)image.Height));
				
				// Second check:
				if (imageRect.Width > this.Width)
				{
					imageRect.Width = this.Width;
					imageRect.Height = (int)(image.Height * ((float)this.Width / (float)image.Width));
				}
				
				imageRect.X = this.Width / 2 - imageRect.Width / 2;
				imageRect.Y = this.Height / 2 - imageRect.Height / 2;
			}

			if (mouseHovered)
			{
				// Pan mode draws the image unscaled only when it is larger than the form in some
				// dimension.
				if ((image.Width > this.Width || image.Height > this.Height))
				{
					int dx = Cursor.Position.X - cursor.X;
					int dy = Cursor.Position.Y - cursor.Y;
					pivotRect.Width = image.Width;
					pivotRect.Height = image.Height;
					pivotRect.X = this.Width / 2 - (pivotRect.Width / 2);
					pivotRect.Y = this.Height / 2 - (pivotRect.Height / 2);

					// Update before drawing:
					Size shift = new Size();
					// Shift is the cursor's offset within the fitted rectangle at press time,
					// converted to image pixels. It identifies the image point that was under the
					// mouse.
					shift.Width = (cursor.X - imageRect.X) * image.Width / imageRect.Width;
					shift.Height = (cursor.Y - imageRect.Y) * image.Height / imageRect.Height;

					// The image point chosen at press time is placed under the press point and
					// then moved by dx, dy, the mouse travel since the press.
					pivotRect.X += cursor.X - (pivotRect.X + shift.Width) + dx;
					pivotRect.Y += cursor.Y - (pivotRect.Y + shift.Height) + dy;

					e.Graphics.InterpolationMode = InterpolationMode.Default;
					e.Graphics.PixelOffsetMode = PixelOffsetMode.HighSpeed;
					e.Graphics.DrawImage(image, pivotRect);
					return;
				}
				else
				{
					// For an image smaller than the form, pan mode scales it up to fill. An
					// 800x600 image on 1920x1080 first gets 1920x1440, then is capped to 1440x1080
					// at X=240.
					pivotRect.Width = this.Width;
					pivotRect.Height = (image.Height * this.Width) / image.Width;

					if (pivotRect.Height > this.Height)
					{
						pivotRect.Height = this.Height;
						pivotRect.Width = (image.Width * this.Height) / image.Height;
					}

					pivotRect.X = this.Width / 2 - (pivotRect.Width / 2);
					pivotRect.Y = this.Height / 2 - (pivotRect.Height / 2);
					e.Graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
					e.Graphics.PixelOffsetMode = PixelOffsetMode.HighQuality;
					e.Graphics.DrawImage(image, pivotRect);
					return;
				}
			}

			e.Graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
			e.Graphics.PixelOffsetMode = PixelOffsetMode.HighQuality;

			e.Graphics.DrawImage(image, imageRect);
		}

		// Key down processing
		private void FullScreenViewer_KeyDown(object sender, KeyEventArgs e)
		{
			if (NextPrevImageRequired != null)
			{
				// True is passed for PageUp, Left, Up and wheel-up, and false for the opposite
				// keys and wheel-down.
				if (e.KeyCode == Keys.PageUp || e.KeyCode == Keys.Left || e.KeyCode == Keys.Up)
				{
					NextPrevImageRequired(this, true);
				}
				else if (e.KeyCode == Keys.Right || e.KeyCode == Keys.Down || e.KeyCode == Keys.Next)
				{
					NextPrevImageRequired(this, false);
				}
				else
				{
					// Close this window
					this.Close();
				}
			}
			else
			{
				// Close this window
				this.Close();
			}
		}

		// Mouse down handler
		private void FullScreenViewer_MouseDown(object sender, MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Left)
			{
				// The press point is kept as the pan anchor. Pan mode begins only if the timer
				// ticks before the button is released.
				this.cursor = e.Location;

				mouseHoverTimer.Start();
			}
		}

		// Mouse hover
		private void mouseHoverTimer_Tick(object sender, EventArgs e)
		{
			this.mouseHovered = true;
			this.Invalidate();
			this.Cursor = Cursors.SizeAll;
			// Stopping the timer makes each press produce at most one tick.
			mouseHoverTimer.Stop();
		}

		// Mouse draged
		private void FullScreenViewer_MouseMove(object sender, MouseEventArgs e)
		{
			if (mouseHovered)
			{
				this.Invalidate();
			}
		}

		// Mouse up handler
		private void FullScreenViewer_MouseUp(object sender, MouseEventArgs e)
		{
			if (mouseHovered)
			{
				this.mouseHovered = false;
				this.cursor = Point.Empty;
				this.Cursor = Cursors.Default;
				this.Invalidate();
			}
			else
			{
				// A plain click, released before the hold delay, closes the viewer.
				Close();
			}
		}

		// Mouse wheel
		private void FullScreenViewer_MouseWheel(object sender, MouseEventArgs e)
		{
			if (NextPrevImageRequired != null)
			{
				if (e.Delta < 0)
				{
					NextPrevImageRequired(this, false);
				}
				else if(e.Delta > 0)
				{
					NextPrevImageRequired(this, true);
				}
			}
		}

		// Closing overrided
		protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
		{
			if (animating)
			{
				// Animation is unregistered on closing so frame callbacks stop invalidating the
				// form.
				ImageAnimator.StopAnimate(image, new EventHandler(Animate));
			}

			base.OnClosing(e);
		}

		#endregion
	}
}
