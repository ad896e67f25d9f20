/*
 * Draws a logo bitmap and a line of text side by side onto a canvas bitmap as one watermark.
 * Settings are plain fields exposed through properties. ApplyWatermark runs the text through
 * Macros.PreprocessText, then GetTextAndImageAreas measures it on the canvas. That method sizes
 * one area holding logo, padding and text according to TextLocation, places the area by Placement
 * and margins or by absolute coordinates, and returns the logo and text anchor points.
 * ApplyWatermark then draws the logo through a color matrix carrying Transparency, and the text
 * with a matching alpha.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;

namespace Bytescout.Watermarking.Presets
{
	public class LogoWithText : WatermarkBase
	{
		private string imageFile;
		private Image image;
		/// <summary>
		/// Color.Transparent means no color is keyed out; ApplyWatermark only makes a color
		/// transparent when this differs from it.
		/// </summary>
		private Color transparentColor = Color.Transparent;
		private string text = "";
		/// <summary>
		/// Default font is sized in percents: 2 means 2% of the canvas height, so a 1000-pixel-high
		/// canvas gives 20-pixel text.
		/// </summary>
		private WatermarkFont font = new WatermarkFont(StringDecoder.DecodeString("", 63277), FontStyle.Regular, FontSizeType.Percents, 2f);
		private Color textColor = Color.Blue;
		private TextAlignment textAlignment;
		private bool antialiasedText = true;
		/// <summary>
		/// Percent from 0 (opaque) to 100; it scales the alpha of both the logo and the text.
		/// </summary>
		private int transparency = 25;
		/// <summary>
		/// Multiplies the logo's own pixel size, so 0.5 draws a 200x100 logo as 100x50; it does not
		/// affect the text.
		/// </summary>
		private float imageScale = 1f;
		private WatermarkPlacement placement = WatermarkPlacement.BottomRight;
		/// <summary>
		/// Interpreted as pixels or as percents of the canvas, depending on Margins.Units.
		/// </summary>
		private WatermarkMargins margins = new WatermarkMargins(10, 10, 10, 10);
		private TextLocation textLocation = TextLocation.Right;
		/// <summary>
		/// Pixels between logo and text along the axis chosen by TextLocation; it is not used for
		/// Center.
		/// </summary>
		private int paddingBetweenLogoAndText = 10;
		private bool useAbsolutePositioning;
		private AbsoluteCoordinateUnits absoluteCoordinateUnits;
		private float absoluteX;
		private float absoluteY;

		public string ImageFile
		{
			get { return this.imageFile; }
			set { this.SetWatermarkImage(value); }
		}

		public Image Image 
		{ 
			get { return this.image; }
			set 
			{
				this.image = value; 
                // Clears the path so ImageFile does not report a file for an image assigned
                // directly.
                this.imageFile = null;
			}
		}

		public Color TransparentColor
		{
			get { return this.transparentColor; }
			set { this.transparentColor = value; }
		}

		public string Text
		{
			get { return this.text; }
			set { this.text = value; }
		}

		public WatermarkFont Font
        {
            get { return this.font; }
            // Assigning null restores the same default font as the field initializer.
            set { this.font = value ?? new WatermarkFont(StringDecoder.DecodeString("", 63277), FontStyle.Regular, FontSizeType.Percents, 2f); }
        }

		public Color TextColor
		{
			get { return this.textColor; }
			set { this.textColor = value; }
		}

		public TextAlignment TextAlignment
		{
			get { return this.textAlignment; }
			set { this.textAlignment = value; }
		}

		public bool AntialiasedText
		{
			get { return this.antialiasedText; }
			set { this.antialiasedText = value; }
		}

        /// <summary>
		/// Gets or sets transparency of the watermark, from 0 (opaque) to 100 (transparent). Default is 25.
        /// </summary>
        public int Transparency
        {
            get { return transparency; }
            set { transparency = value; }
        }

		public float ImageScale
		{
			get { return this.imageScale; }
			set { this.imageScale = value; }
		}

		public WatermarkPlacement Placement
		{
			get { return this.placement; }
			set { this.placement = value; }
		}

		public WatermarkMargins Margins
		{
			get { return this.margins; }
			set { this.margins = value; }
		}

        public TextLocation TextLocation
        {
            get { return this.textLocation; }
            set { this.textLocation = value; }
        }

        public int PaddingBetweenLogoAndText
        {
            get { return this.paddingBetweenLogoAndText; }
            set { this.paddingBetweenLogoAndText = value; }
        }

        public bool UseAbsolutePositioning
        {
            get { return this.useAbsolutePositioning; }
            set { this.useAbsolutePositioning = value; }
        }

        public AbsoluteCoordinateUnits AbsoluteCoordinateUnits
        {
            get { return this.absoluteCoordinateUnits; }
            set { this.absoluteCoordinateUnits = value; }
        }

        public float AbsoluteX
        {
            get { return this.absoluteX; }
            set { this.absoluteX = value; }
        }

        public float AbsoluteY
        {
            get { return this.absoluteY; }
            set { this.absoluteY = value; }
        }

        public LogoWithText()
        { }

        public LogoWithText(string imageFile, string text)
        {
            this.SetWatermarkImage(imageFile);
            this.Text = text;
        }

        public LogoWithText(Image image, string text)
        {
            this.image = image;
            this.Text = text;
        }

        protected void SetWatermarkImage(string imageFile)
        {
            // A null or empty path sets the logo to null; otherwise the file is loaded into a new
            // Bitmap.
            if (!string.IsNullOrEmpty(imageFile))
            {
                try
                {
                    this.image = new Bitmap(imageFile);
                    this.imageFile = imageFile;
                }
                catch (ArgumentException ex)
                {
                    // GDI+ raises ArgumentException for a missing or unreadable image, and it is
                    // rewrapped here so callers see a WatermarkingException.
                    throw new WatermarkingException("Invalid image file.", ex);
                }
            }
            else
                this.image = null;
        }

        /// <summary>
        /// Gets text position, image position, and text font size for specified image.
        /// </summary>
        private void GetTextAndImageAreas(string text, Image image, 
			out float fontSize, out PointF textPoint, out PointF imagePoint)
        {
            int leftMargin, topMargin, rightMargin, bottomMargin;

			// Here the parameter image is the canvas, so percent margins are taken from the canvas
			// size, e.g. 10% of an 800-pixel width gives an 80-pixel left margin.
			if (Margins.Units == WatermarkMarginUnits.Pixels)
			{
				leftMargin   = Margins.Left;
				topMargin    = Margins.Top;
				rightMargin  = Margins.Right;
				bottomMargin = Margins.Bottom;
			}
			else
			{
				leftMargin	 = (int)(image.Width / 100f * Margins.Left);
				topMargin	 = (int)(image.Height / 100f * Margins.Top);
				rightMargin  = (int)(image.Width / 100f * Margins.Right);
				bottomMargin = (int)(image.Height / 100f * Margins.Bottom);
			}

			float x = 0;
			float y = 0;
			float width = 0;
			float height = 0;
			RectangleF area = new RectangleF(x, y, width, height);

			imagePoint = new PointF();
			textPoint = new PointF();

			// This Graphics is used only to measure the text at the chosen pixel size; nothing is
			// drawn on it.
			Graphics g = Graphics.FromImage(image);

			try
			{
				// calculate font size
				if (Font.SizeType == FontSizeType.Percents)
				{					
					// Example: canvas height 600 with Font.Size 2 gives round(12) = 12 pixels.
					fontSize = (float)Math.Round(image.Height / 100f * Font.Size);

					// Any computed size below 8 is raised to a floor of 7 pixels.
					if (fontSize < 8)
						fontSize = 7;
				}
				else
				{
					// point unit is 1/72 of an inch
					// convert to pixels
					fontSize = (float)Math.Round(Font.Size * 96 / 72);

					if (fontSize < 1)
						fontSize = 1;

				}

				// get font and calculate size
				Font font = new Font(Font.Name,
								fontSize,
								Font.Style,
								GraphicsUnit.Pixel);

				// Measuring with the preprocessed text keeps the layout in step with the string
				// that ApplyWatermark later draws.
				SizeF textSize = g.MeasureString(text, font);
				
				// get image size
				SizeF imageSize = new SizeF(Image.Width * this.ImageScale, Image.Height * this.ImageScale);

				font.Dispose();

				// calculate area
				switch (this.TextLocation)
				{
					// Left and Right stack text and logo horizontally, so widths add with padding
					// and height is the larger of the two; Top and Bottom do the same vertically.
					case TextLocation.Left:
							area.Width = textSize.Width + PaddingBetweenLogoAndText + imageSize.Width;
							area.Height = (imageSize.Height > textSize.Height) ? imageSize.Height : textSize.Height;
							break;

					case TextLocation.Top:
							area.Width = (imageSize.Width > textSize.Width) ? imageSize.Width : textSize.Width;
							area.Height = imageSize.Height + PaddingBetweenLogoAndText + textSize.Height;
							break;

					case TextLocation.Right:
							// Example: logo 100x50 at scale 1, text 80x20, padding 10 gives an
							// area of 190x50.
							area.Width = imageSize.Width + PaddingBetweenLogoAndText + textSize.Width;
							area.Height = (imageSize.Height > textSize.Height) ? imageSize.Height : textSize.Height;
							break;

					case TextLocation.Bottom:
							area.Width = (imageSize.Width > textSize.Width) ? imageSize.Width : textSize.Width;
							area.Height = textSize.Height + PaddingBetweenLogoAndText + imageSize.Height;
							break;

					// Center overlaps logo and text, so the area is just the larger width and the
					// larger height.
					case TextLocation.Center:
							area.Width = (imageSize.Width > textSize.Width) ? imageSize.Width : textSize.Width;
							area.Height = (imageSize.Height > textSize.Height) ? imageSize.Height : textSize.Height;
							break;
				}				

				// get coordinates
				switch (Placement)
				{
					// Placement positions the whole area; right and bottom edges subtract the
					// margin and the area size, while centered axes ignore margins.
					case WatermarkPlacement.TopLeft:
						area.X = leftMargin;
						area.Y = topMargin;
						break;
					case WatermarkPlacement.TopCenter:
						area.X = (image.Width / 2) - area.Width /2;
						area.Y = topMargin;
						break;
					case WatermarkPlacement.TopRight:
						area.X = image.Width - rightMargin - area.Width;
						area.Y = topMargin;
						break;
					case WatermarkPlacement.MiddleLeft:
						area.X = leftMargin;
						area.Y = (image.Height / 2) - area.Height /2;
						break;
					case WatermarkPlacement.MiddleCenter:
						area.X = (image.Width / 2) - area.Width /2;
						area.Y = (image.Height / 2) - area.Height /2;
						break;
					case WatermarkPlacement.MiddleRight:
						area.X = image.Width - rightMargin - area.Width;
						area.Y = (image.Height / 2) - area.Height /2;
						break;
					case WatermarkPlacement.BottomLeft:
						area.X = leftMargin;
						area.Y = image.Height - bottomMargin - area.Height;
						break;
					case WatermarkPlacement.BottomCenter:
						area.X = (image.Width / 2) - area.Width / 2;
						area.Y = image.Height - bottomMargin - area.Height;
						break;
					case WatermarkPlacement.BottomRight:
						// Example: the 190x50 area on an 800x600 canvas with 10-pixel margins
						// lands at X = 800 - 10 - 190 = 600, Y = 600 - 10 - 50 = 540.
						area.X = image.Width - rightMargin - area.Width;
						area.Y = image.Height - bottomMargin - area.Height;
						break;
				}

				// absolute position?
				if (this.UseAbsolutePositioning)
				{
					// Absolute positioning overrides the Placement result and ignores margins; the
					// coordinates set the area's top-left corner.
					if (this.AbsoluteCoordinateUnits == AbsoluteCoordinateUnits.Pixels)
					{
						area.X = this.AbsoluteX;
						area.Y = this.AbsoluteY;
					}
					else
					{
						// Percent units: AbsoluteX 25 on an 800-pixel-wide canvas gives X = 200.
						area.X = image.Width * this.AbsoluteX / 100;
						area.Y = image.Height * this.AbsoluteY / 100;
					}
				}

				// get text and image points
				switch (this.TextLocation)
				{
					// The logo is vertically centered in the area; the text X is an anchor whose
					// meaning follows the StringFormat alignment set in ApplyWatermark.
					case TextLocation.Left:

							imagePoint.X = area.Left + textSize.Width + PaddingBetweenLogoAndText;
							imagePoint.Y = area.Top + (area.Height / 2) - (imageSize.Height / 2);

							// x coordinate depends on aligment
							switch (this.TextAlignment)
							{
								// Left anchors the text start, Center its midpoint and Right its
								// end, so all three put the same text span on the canvas.
								case TextAlignment.Left:
									textPoint.X = area.Left;
									break;
								case TextAlignment.Center:
									textPoint.X = area.Left + (textSize.Width / 2);
									break;
								case TextAlignment.Right:
									textPoint.X = area.Left + textSize.Width;
									break;
							}							
							
							textPoint.Y = area.Top + (area.Height / 2) - (textSize.Height / 2);
							break;

					case TextLocation.Top:

							// Top, Bottom and Center center the logo horizontally; their text
							// anchors all describe a span centered on the area's midline.
							imagePoint.X = area.Left + (area.Width / 2) - (imageSize.Width / 2);
							imagePoint.Y = area.Top + textSize.Height + PaddingBetweenLogoAndText;

							// x coordinate depends on aligment
							switch (this.TextAlignment)
							{
								case TextAlignment.Left:
									textPoint.X = area.Left + (area.Width / 2) - (textSize.Width / 2);
									break;
								case TextAlignment.Center:
									textPoint.X = area.Left + (area.Width / 2);
									break;
								case TextAlignment.Right:
									textPoint.X = area.Left + (area.Width / 2) + (textSize.Width / 2);
									break;
							}
							
							textPoint.Y = area.Top;
							break;

					case TextLocation.Right:

							imagePoint.X = area.Left;
							imagePoint.Y = area.Top + (area.Height / 2) - (imageSize.Height / 2);
	
							// x coordinate depends on aligment
							switch (this.TextAlignment)
							{
								case TextAlignment.Left:
									// Continuing the example, the text span ends at the area's
									// right edge 790, so a left-aligned start is 790 - 80 = 710,
									// and Y = 540 + 25 - 10 = 555.
									textPoint.X = area.Right - textSize.Width;
									break;
								case TextAlignment.Center:
									textPoint.X = area.Right - (textSize.Width / 2);
									break;
								case TextAlignment.Right:
									textPoint.X = area.Right;
									break;
							}							
							
							textPoint.Y = area.Top + (area.Height / 2) - (textSize.Height / 2);
								
							break;

					case TextLocation.Bottom:

							imagePoint.X = area.Left + (area.Width / 2) - (imageSize.Width / 2);
							imagePoint.Y = area.Top;

							// x coordinate depends on aligment
							switch (this.TextAlignment)
							{
								case TextAlignment.Left:
									textPoint.X = area.Left + (area.Width / 2) - (textSize.Width / 2);
									break;
								case TextAlignment.Center:
									textPoint.X = area.Left + (area.Width / 2);
									break;
								case TextAlignment.Right:
									textPoint.X = area.Left + (area.Width / 2) + (textSize.Width / 2);
									break;
							}
													
							// Bottom puts the text against the area's lower edge, below the logo
							// and padding.
							textPoint.Y = area.Bottom - textSize.Height;
								
							break;

					case TextLocation.Center:

							imagePoint.X = area.Left + (area.Width / 2) - (imageSize.Width / 2);
							imagePoint.Y = area.Top + (area.Height / 2) - (imageSize.Height / 2);

							// x coordinate depends on aligment
							switch (this.TextAlignment)
							{
								case TextAlignment.Left:
									textPoint.X = area.Left + (area.Width / 2) - (textSize.Width / 2);
									break;
								case TextAlignment.Center:
									textPoint.X = area.Left + (area.Width / 2);
									break;
								case TextAlignment.Right:
									textPoint.X = area.Left + (area.Width / 2) + (textSize.Width / 2);
									break;
							}
													
							textPoint.Y = area.Top + (area.Height / 2) - (textSize.Height / 2);
							break;					
				}
			}
			finally
			{
				if (g != null)
                    g.Dispose();
			}
		}

		public override void ApplyWatermark(ref System.Drawing.Bitmap canvasImage, InputImageFile inputImageFile)
		{
			// With no canvas supplied, the input image itself becomes the canvas, and the ref lets
			// the caller receive it.
			if (canvasImage == null)
				canvasImage = (Bitmap)inputImageFile.Image;

			// Text is expanded against the input file before measuring, so layout and drawing both
			// use the expanded string.
			string text = Macros.PreprocessText(this.Text, inputImageFile);

			// get text and image points
			PointF textPoint, imagePoint;
			float fontSize;
			// Layout must be computed before this Graphics is created, because
			// GetTextAndImageAreas opens and disposes its own Graphics on the same canvas.
			this.GetTextAndImageAreas(text, canvasImage, out fontSize, out textPoint, out imagePoint);

			Graphics g = Graphics.FromImage(canvasImage);

			try
			{
				g.InterpolationMode = InterpolationMode.HighQualityBicubic;
				g.PixelOffsetMode = PixelOffsetMode.HighQuality;

				ImageAttributes imgAttributes = new ImageAttributes();

				// At 0 no matrix is set and the logo keeps its own alpha.
				if (this.Transparency > 0)
				{
					float[][] nArray = new float[5][];
					nArray[0] = new float[5] { 1, 0, 0, 0, 0 };
					nArray[1] = new float[5] { 0, 1, 0, 0, 0 };
					nArray[2] = new float[5] { 0, 0, 1, 0, 0 };
					// The alpha row scales each logo pixel's alpha by (100 - Transparency) / 100,
					// e.g. 25 gives 0.75.
					nArray[3] = new float[5] { 0, 0, 0, (100 - this.Transparency) / 100f, 0 };
					nArray[4] = new float[5] { 0, 0, 0, 0, 1 };

					ColorMatrix matrix = new ColorMatrix(nArray);

					imgAttributes.SetColorMatrix(matrix, ColorMatrixFlag.Default, ColorAdjustType.Bitmap);
				}
										
				// Destination size is the scaled logo; the source rectangle passed to DrawImage is
				// the full unscaled logo, so GDI+ resizes it.
				SizeF imageSize = new SizeF(Image.Width * this.ImageScale, Image.Height * this.ImageScale);

				RectangleF r = new RectangleF(imagePoint.X, imagePoint.Y, imageSize.Width, imageSize.Height);

				if (this.TransparentColor != Color.Transparent)
				{
					// A clone is keyed out so the stored logo keeps its original pixels; the clone
					// is disposed right after drawing.
					Bitmap image = (Bitmap)this.Image.Clone();

					try
					{
						image.MakeTransparent(this.TransparentColor);
						// Rectangle.Ceiling rounds the float destination up to whole pixels.
						g.DrawImage(image, Rectangle.Ceiling(r), 0, 0, this.Image.Width, this.Image.Height, GraphicsUnit.Pixel, imgAttributes);
					}
					finally
					{
						if (image != null)
                            image.Dispose();
					}
				}
				else
					g.DrawImage(this.Image, Rectangle.Ceiling(r), 0, 0, this.Image.Width, this.Image.Height, GraphicsUnit.Pixel, imgAttributes);
				
				
				int alpha = 255;

				// Text alpha follows the same percent with integer math: Transparency 25 gives 255
				// - 6375 / 100 = 255 - 63 = 192.
				if (this.Transparency > 0)
					alpha = 255 - (255 * this.Transparency / 100);

				StringFormat stringFormat = new StringFormat();

                // The alignment makes the X anchor from GetTextAndImageAreas the start, middle or
                // end of the drawn string.
                switch (this.TextAlignment)
                {
                    case TextAlignment.Right:
                        stringFormat.Alignment = StringAlignment.Far;
                        break;
                    case TextAlignment.Center:
                        stringFormat.Alignment = StringAlignment.Center;
                        break;
                    default:
                        stringFormat.Alignment = StringAlignment.Near;
                        break;
                }
				
				// also choose text rendering hint
				if (this.AntialiasedText)
				{
					// Text smaller than 19 pixels uses ClearType grid fitting; larger text uses
					// grayscale anti-aliasing.
					g.TextRenderingHint = (fontSize < 19) ? System.Drawing.Text.TextRenderingHint.ClearTypeGridFit : System.Drawing.Text.TextRenderingHint.AntiAliasGridFit;
				}
				else
				{
					g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.SingleBitPerPixelGridFit;
				}

				Font fnt = new Font(this.Font.Name,
								fontSize,
								this.Font.Style,
								GraphicsUnit.Pixel);

				try
				{
					// The font is rebuilt at the pixel size chosen during layout so the drawn text
					// matches the measured size.
					g.DrawString(
						text
						,fnt
						,new SolidBrush(Color.FromArgb(alpha, this.TextColor))
						,textPoint.X
						,textPoint.Y
						,stringFormat);
				}
				finally
				{
					if (fnt != null)
                        fnt.Dispose();
				}
			}
			finally
			{
				if (g != null)
                    g.Dispose();
			}
		}

		public override bool IsValid(out string errorInfo)
		{
			errorInfo = null;

			// Text is checked before the image, so a watermark missing both reports the text
			// error.
			if (string.IsNullOrEmpty(Text))
			{
				errorInfo = "Text cannot be empty.";
				return false;
			}

			if (Image == null)
			{
				errorInfo = "Image is empty.";
				return false;
			}

			return true;
		}

        public override void Clear()
        {
            // Runs the base class reset, then drops the stored file path.
            base.Clear();

            this.imageFile = null;
        }

        public void SetTextColor(int a, int r, int g, int b)
        {
            this.textColor = Color.FromArgb(a, r, g, b);
        }

        public void SetTransparentColor(int a, int r, int g, int b)
        {
            this.transparentColor = Color.FromArgb(a, r, g, b);
        }
    }
}
