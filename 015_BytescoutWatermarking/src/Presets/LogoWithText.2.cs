using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Text;

namespace Bytescout.Watermarking.Presets
{
	/// <summary>
	/// Contains logo image and text.
	/// </summary>
	public class LogoWithText: WatermarkBase
	{
		/// <summary>
		/// The path and the loaded image are kept together: loading from ImageFile records the path
		/// only after the bitmap loads, and assigning Image directly clears the path.
		/// </summary>
		private string _imageFile;
		private Image _image;
		/// <summary>
		/// Color.Transparent means no colour is keyed out. Color equality also compares
		/// known-colour identity, so a colour such as FromArgb(0, 255, 255, 255) does not equal
		/// Color.Transparent and turns keying on.
		/// </summary>
		private Color _transparentColor = Color.Transparent;

		/// <summary>
		/// Logo image path.
		/// </summary>
		public string ImageFile
		{ 
			get
			{
				return _imageFile;
			}
			set
			{
				SetWatermarkImage(value);
			}
		}

		/// <summary>
		/// Logo image.
		/// </summary>
		public Image Image 
		{ 
			get
			{
				return _image;
			}
			set
			{
				_image = value;
				// The path is dropped so that ImageFile never names a file other than the one
				// behind Image.
				_imageFile = null;
			}
		}

		/// <summary>
		/// Transparent color of logo image.
		/// </summary>
		public Color TransparentColor 
		{ 
			get
			{
				return _transparentColor;
			}
			set
			{
				_transparentColor = value;
			}
		}

		private string _text = "";

		/// <summary>
		/// The text.
		/// </summary>
		public string Text 
		{
			get
			{
				return _text;
			}
			set
			{
				_text = value;
			}
		}

		private WatermarkFont _font = new WatermarkFont("Arial", FontStyle.Regular, FontSizeType.Percents, 2);

		/// <summary>
		/// The font.
		/// </summary>
		public WatermarkFont Font 
		{
			get
			{
				return _font;
			}
			set
			{
				_font = value;
				// A null font is replaced with the default so that layout and drawing can always
				// read Name, Size and Style.
				if (_font == null) 
					_font = new WatermarkFont("Arial", FontStyle.Regular, FontSizeType.Percents, 2);				
			}
		}

		private Color _textColor = Color.Blue;

		/// <summary>
		/// The text color.
		/// </summary>
		public Color TextColor 
		{ 
			get
			{
				return _textColor;
			}
			set
			{
				_textColor = value;
			}
		}

		private TextAlignment _alignment;

		/// <summary>
		/// Gets the alignment configuration of the text watermark.
		/// </summary>
		public TextAlignment TextAlignment 
		{
			get
			{
				return _alignment;
			}
			set
			{
				_alignment = value;
			}
		}

		private bool _antialiasedText = true;

		/// <summary>
		/// Show text with font antialiasing or not.
		/// This option may be used to prepare watermarks for small images when the produced text has a monochrome colors.
		/// In the large images the antialiasing may produce better visually looking images with text effectively blended with background.
		/// </summary>
		public bool AntialiasedText 
		{ 
			get
			{
				return _antialiasedText;
			}
			set
			{
				_antialiasedText = value;
			}
		}
		
		/// <summary>
		/// The drawing code treats a higher value as more see-through. 0 skips the alpha matrix,
		/// and 25 gives text alpha 192 and logo alpha factor 0.75.
		/// </summary>
		private int _transparency = 25;

		/// <summary>
		/// The transparency Present the visibility of the watermark in presents from 0 to 100, where 0 is fully invisible and 100 means fully visible watermark.
		/// </summary>
		public int Transparency 
		{ 
			get
			{
				return _transparency;
			}
			set
			{
				_transparency = value;
			}
		}

		private float _imageScale = 1;

		/// <summary>
		/// Logo image size. 
		/// Set this parameters to values less than 1 to decrease the size and for values more than 1 to zoom the watermark.
		/// </summary>
		public float ImageScale 
		{ 
			get
			{
				return _imageScale;
			}
			set
			{
				_imageScale = value;
			}
		}

		private WatermarkPlacement _placement = WatermarkPlacement.BottomRight;

		/// <summary>
		/// Gets or sets predefined placement of watermark.
		/// </summary>
		public WatermarkPlacement Placement 
		{ 
			get
			{
				return _placement;
			}
			set
			{
				_placement = value;
			}
		}

		private WatermarkMargins _margins = new WatermarkMargins(10, 10, 10, 10);

		/// <summary>
		/// Gets or sets the margins around image.
		/// </summary>
		public WatermarkMargins Margins 
		{ 
			get
			{
				return _margins;
			}
			set
			{
				_margins = value;
			}
		}

		private TextLocation _textLocation = TextLocation.Right;

		/// <summary>
		/// Text export configuration. Determines the location of the text in the watermark.
		/// </summary>
		public TextLocation TextLocation 
		{
			get
			{
				return _textLocation;
			}
			set
			{
				_textLocation = value;
			}
		}  

		private int _paddingBetweenLogoAndText = 10;

		/// <summary>
		/// Number of pixels between logo and text.
		/// </summary>
		public int PaddingBetweenLogoAndText 
		{
			get
			{
				return _paddingBetweenLogoAndText;
			}
			set
			{
				_paddingBetweenLogoAndText = value;
			}
		}

		private bool _absolutePositioning;

		/// <summary>
		/// Set this property to True to when you want to place watermark at the location specified by AbsoluteX, AbsoluteY properties.
		/// </summary>
		public bool UseAbsolutePositioning 
		{
			get
			{
				return _absolutePositioning;
			}
			set
			{
				_absolutePositioning = value;
			}
		}

		private AbsoluteCoordinateUnits _absoluteUnits;

		/// <summary>
		/// Gets or sets the measurement units used to specify absolute coordinates.
		/// </summary>
		public AbsoluteCoordinateUnits AbsoluteCoordinateUnits 
		{ 
			get
			{
				return _absoluteUnits;
			}
			set
			{
				_absoluteUnits = value;
			}
		}

		private float _absoluteX;

		/// <summary>
		/// Gets or sets X coordinate of the watermark in units specified by AbsoluteCoordinateUnits property.
		/// </summary>
		public float AbsoluteX 
		{ 
			get
			{
				return _absoluteX;
			}
			set
			{
				_absoluteX = value;
			}
		}

		private float _absoluteY;

		/// <summary>
		/// Gets or sets Y coordinate of the watermark in units specified by AbsoluteCoordinateUnits property.
		/// </summary>
		public float AbsoluteY 
		{ 
			get
			{
				return _absoluteY;
			}
			set
			{
				_absoluteY = value;
			}
		}

		/// <summary>
		/// Initializes a new instance of LogoWithText
		/// </summary>
		public LogoWithText()
		{
		}
		/// <summary>
		/// Initializes a new instance of LogoWithText
		/// </summary>
		/// <param name="imageFile">Logo image path.</param>
		/// <param name="text">The text to draw as watermark.</param>
		public LogoWithText(string imageFile, string text)
		{
			SetWatermarkImage(imageFile);
			_text = text;
		}

		/// <summary>
		/// Initializes a new instance of LogoWithText
		/// </summary>
		/// <param name="image">The logo image</param>
		/// <param name="text">The text to draw as watermark.</param>
		public LogoWithText(Image image, string text)
		{
			_image = image;
			_text = text;
		}

		/// <summary>
		/// Sets watermark image from file.
		/// </summary>
		/// <param name="imageFile"></param>
		protected void SetWatermarkImage(string imageFile)
		{
			// A null or empty path clears the image. Bitmap reports a missing or unreadable file
			// as ArgumentException, which is wrapped. Other exceptions pass through unchanged.
			if (!string.IsNullOrEmpty(imageFile))
			{
				try
				{
					_image = new Bitmap(imageFile);
					// This runs only after the load succeeds, so a failed load keeps the previous
					// path.
					_imageFile = imageFile;
				}
				catch(ArgumentException ex_)
				{
					throw new WatermarkingException("Invalid image file.", ex_);
				}
			}
			else
			{
				_image = null;
			}
		}

		/// <summary>
		/// Lays out the logo and text as one box, places that box on the canvas, and returns pixel
		/// draw points for both parts. Image must be non-null; IsValid checks this. The text X is
		/// an anchor that is read together with the StringFormat alignment chosen in
		/// ApplyWatermark.
		/// </summary>
		private void CalculateSizeAndPosition(string text, Image canvasImage, 
			out float fontSizeInPixels, out PointF textDrawPoint, out PointF imageDrawPoint)
		{
			textDrawPoint = new PointF();
			imageDrawPoint = new PointF();

			RectangleF textRectangle = new RectangleF(0, 0, 0, 0);

            int leftMarginPx, topMarginPx, rightMarginPx, bottomMarginPx;

			// compute pixels 
			if (this.Margins.Units == WatermarkMarginsUnits.Pixels)
			{
				leftMarginPx = Margins.Left;
				topMarginPx = Margins.Top;
				rightMarginPx = Margins.Right;
				bottomMarginPx = Margins.Bottom;
			}
			else
			{
				// Percent margins are taken from the matching canvas side and truncated: 10 on an
				// 805 px wide canvas gives (int)80.5 = 80 px.
				leftMarginPx = (int)((float)canvasImage.Width/100 * Margins.Left);
				topMarginPx = (int)((float)canvasImage.Height/100 * Margins.Top);
				rightMarginPx = (int)((float)canvasImage.Width/100 * Margins.Right);
				bottomMarginPx = (int)((float)canvasImage.Height/100 * Margins.Bottom);
			}
			
			// This Graphics is used only to measure the text; nothing is drawn here.
			using(Graphics graph = Graphics.FromImage(canvasImage))
			{

				//calc font size in pixels
				if (this.Font.SizeType == FontSizeType.Percents)
				{
					// The size is a percent of canvas height, rounded: 2 on a 600 px tall image
					// gives 12 px. Results under 8 px are set to 7.
					fontSizeInPixels = (float)Math.Round((float)canvasImage.Height / 100 * this.Font.Size);
					//we should have at least 7 pixels
					if (fontSizeInPixels < 8)
						fontSizeInPixels = 7;
				}
				else //calc font size in pixels
				{
					// Points are converted to pixels at 96 DPI: 12 pt gives 16 px. The floor is 1
					// px.
					fontSizeInPixels = (float)Math.Round((float)this.Font.Size * 96/72);
					if (fontSizeInPixels < 1) fontSizeInPixels = 1;
				}

				// set font
				Font textFont = new Font(this.Font.Name, fontSizeInPixels, this.Font.Style, GraphicsUnit.Pixel);

				SizeF textSize = graph.MeasureString(text, textFont);
				// This must match the size computed in ApplyWatermark, or the logo is drawn
				// outside the space laid out for it.
				SizeF imageSize = new SizeF((float)this.Image.Width * this.ImageScale, (float)this.Image.Height * this.ImageScale);

				//free the font
				textFont.Dispose();

				//calc text rectangle 
				switch(this.TextLocation)
				{
					// Side-by-side layouts add the widths plus padding and take the taller height.
					// With a 100x50 logo, 80x20 text and padding 10, the box is 190x50.
					case TextLocation.Left:
						textRectangle.Width = textSize.Width + this.PaddingBetweenLogoAndText + imageSize.Width;
						textRectangle.Height = Math.Max(imageSize.Height, textSize.Height);
						break;
					
					// Stacked layouts add the heights plus padding and take the wider width.
					case TextLocation.Top:
						textRectangle.Width = Math.Max(imageSize.Width, textSize.Width);
						textRectangle.Height = imageSize.Height + this.PaddingBetweenLogoAndText + textSize.Height;
						break;

					case TextLocation.Right:
						textRectangle.Width = imageSize.Width + this.PaddingBetweenLogoAndText + textSize.Width;
						textRectangle.Height = Math.Max(imageSize.Height, textSize.Height);
						break;

					case TextLocation.Bottom:
						textRectangle.Width = Math.Max(imageSize.Width, textSize.Width);
						textRectangle.Height = textSize.Height + this.PaddingBetweenLogoAndText + imageSize.Height;
						break;

					// Center overlaps logo and text with no padding, so the box is just the larger
					// of each dimension.
					case TextLocation.Center:
						textRectangle.Width = Math.Max(imageSize.Width, textSize.Width);
						textRectangle.Height = Math.Max(imageSize.Height, textSize.Height);
						break;
				}

				// position watermark on the image
				// >> calculate x, y of watermark
				switch(this.Placement)
				{
					case WatermarkPlacement.TopLeft:
						textRectangle.X = leftMarginPx;
						textRectangle.Y = topMarginPx;
						break;

					case WatermarkPlacement.TopCenter:
						// Centred placements ignore the margin on that axis. The integer halving
						// of the canvas size drops the odd pixel: 801 / 2 = 400.
						textRectangle.X = canvasImage.Width/2 - textRectangle.Width/2;
						textRectangle.Y = topMarginPx;
						break;
                    
					case WatermarkPlacement.TopRight:
						// This is right-aligned against the right margin: 800 - 10 - 190 = 600.
						// Nothing clamps the box to the canvas, so a box wider than the canvas
						// gets a negative X.
						textRectangle.X = canvasImage.Width - rightMarginPx - textRectangle.Width;
						textRectangle.Y = topMarginPx;
						break;

					case WatermarkPlacement.MiddleLeft:
						textRectangle.X = leftMarginPx;
						textRectangle.Y = canvasImage.Height/2 - textRectangle.Height/2;
						break;
                    
					case WatermarkPlacement.MiddleCenter:
						textRectangle.X = canvasImage.Width/2 - textRectangle.Width/2;
						textRectangle.Y = canvasImage.Height/2 - textRectangle.Height/2;
						break;
                    
					case WatermarkPlacement.MiddleRight:
						textRectangle.X = canvasImage.Width - rightMarginPx - textRectangle.Width;
						textRectangle.Y = canvasImage.Height/2 - textRectangle.Height/2;
						break;                

					case WatermarkPlacement.BottomLeft:
						textRectangle.X = leftMarginPx;
						textRectangle.Y = canvasImage.Height - bottomMarginPx - textRectangle.Height;
						break;
                    
					case WatermarkPlacement.BottomCenter:
						textRectangle.X = canvasImage.Width/2 - textRectangle.Width/2;
						textRectangle.Y = canvasImage.Height - bottomMarginPx - textRectangle.Height;
						break;
                    
					case WatermarkPlacement.BottomRight:
						textRectangle.X = canvasImage.Width - rightMarginPx - textRectangle.Width;
						textRectangle.Y = canvasImage.Height - bottomMarginPx - textRectangle.Height;
						break;
				}
				
				// Absolute coordinates replace the placement result entirely, margins included. In
				// percent units, 25 on an 800 px canvas gives X = 200.
				if (this.UseAbsolutePositioning)
				{
					//use coordinates
					if (this.AbsoluteCoordinateUnits == AbsoluteCoordinateUnits.Pixels)
					{
						textRectangle.X = AbsoluteX;
						textRectangle.Y = AbsoluteY;
					}
					else
					{
						textRectangle.X = canvasImage.Width * this.AbsoluteX / 100;
						textRectangle.Y = canvasImage.Height * this.AbsoluteY / 100;
					}
				}

				// calculate location of text and logo inside the textRectangle
				switch(this.TextLocation)
				{
					// The text sits left of the logo, so the logo starts after the text width plus
					// padding. Both parts are centred vertically in the box.
					case TextLocation.Left:
						imageDrawPoint.X = textRectangle.Left + textSize.Width + this.PaddingBetweenLogoAndText;
						imageDrawPoint.Y = textRectangle.Top + textRectangle.Height/2 - imageSize.Height/2;
						// Each alignment sets X to the point that StringFormat anchors: left edge
						// for Near, middle for Center, right edge for Far. The text therefore
						// covers the same span whatever the alignment.
						switch (this.TextAlignment)
						{
							case TextAlignment.Left:
								textDrawPoint.X = textRectangle.Left;
								break;

							case TextAlignment.Center:
								textDrawPoint.X = textRectangle.Left + textSize.Width/2;
								break;

							case TextAlignment.Right:
								textDrawPoint.X = textRectangle.Left + textSize.Width;
								break;
						}
						textDrawPoint.Y = textRectangle.Top + textRectangle.Height/2 - textSize.Height/2;
						break;

					case TextLocation.Top:
						// The text is on top and the logo is pushed below it by the text height
						// plus padding. Both parts are centred horizontally in the box.
						imageDrawPoint.X = textRectangle.Left + textRectangle.Width/2 - imageSize.Width/2;
						imageDrawPoint.Y = textRectangle.Top + textSize.Height + this.PaddingBetweenLogoAndText;
						switch (this.TextAlignment)
						{
							case TextAlignment.Left:
								textDrawPoint.X = textRectangle.Left + textRectangle.Width/2 - textSize.Width/2;
								break;

							case TextAlignment.Center:
								textDrawPoint.X = textRectangle.Left + textRectangle.Width/2;
								break;

							case TextAlignment.Right:
								textDrawPoint.X = textRectangle.Left + textRectangle.Width/2 + textSize.Width/2;
								break;
						}
						textDrawPoint.Y = textRectangle.Top;
						break;

					case TextLocation.Right:
						// The logo takes the left edge, and the text is anchored from the box's
						// right edge.
						imageDrawPoint.X = textRectangle.Left;
						imageDrawPoint.Y = textRectangle.Top + textRectangle.Height/2 - imageSize.Height/2;
						switch (this.TextAlignment)
						{
							case TextAlignment.Left:
								textDrawPoint.X = textRectangle.Right - textSize.Width;
								break;

							case TextAlignment.Center:
								textDrawPoint.X = textRectangle.Right - textSize.Width/2;
								break;

							case TextAlignment.Right:
								textDrawPoint.X = textRectangle.Right;
								break;
						}
						textDrawPoint.Y = textRectangle.Top + textRectangle.Height/2 - textSize.Height/2;
						break;

					case TextLocation.Bottom:
						imageDrawPoint.X = textRectangle.Left + textRectangle.Width/2 - imageSize.Width/2;
						// The logo takes the top, and the text is placed against the box's bottom
						// edge.
						imageDrawPoint.Y = textRectangle.Top;
						switch (this.TextAlignment)
						{
							case TextAlignment.Left:
								textDrawPoint.X = textRectangle.Left + textRectangle.Width/2 - textSize.Width/2;
								break;

							case TextAlignment.Center:
								textDrawPoint.X = textRectangle.Left + textRectangle.Width/2;
								break;

							case TextAlignment.Right:
								textDrawPoint.X = textRectangle.Left + textRectangle.Width/2 + textSize.Width/2;
								break;
						}
						textDrawPoint.Y = textRectangle.Bottom - textSize.Height;
						break;

					case TextLocation.Center:
						imageDrawPoint.X = textRectangle.Left + textRectangle.Width/2 - imageSize.Width/2;
						imageDrawPoint.Y = textRectangle.Top + textRectangle.Height/2 - imageSize.Height/2;
						switch (this.TextAlignment)
						{
							case TextAlignment.Left:
								textDrawPoint.X = textRectangle.Left + textRectangle.Width/2 - textSize.Width/2;
								break;

							case TextAlignment.Center:
								textDrawPoint.X = textRectangle.Left + textRectangle.Width/2;
								break;

							case TextAlignment.Right:
								textDrawPoint.X = textRectangle.Left + textRectangle.Width/2 + textSize.Width/2;
								break;
						}
						textDrawPoint.Y = textRectangle.Top + textRectangle.Height/2 - textSize.Height/2;
						break;
				}
			}
		}

		/// <summary>
		/// Draws text watermark onto a canvas image (which can be the source image, or it may be initially blank or contain other content).
		/// </summary>
		/// <param name="canvasImage">Input-output parameter. Reference to a <b>Bitmap</b> object; set to an existing canvas image before drawing the watermark; if <i>null</i> is passed (<i>Nothing</i>), the watermark image itself is used as a canvas; the reference may be modified to point to a new instance of a <b>Bitmap</b> object. </param>
		/// <param name="inputImageFile">Watermarked image, if exists. For image-to-image watermarks only</param>
		public override void ApplyWatermark(ref Bitmap canvasImage, InputImageFile inputImageFile)
		{
			// With no canvas, drawing goes directly onto the input image object, so inputImageFile
			// must then be non-null.
			if (canvasImage == null)
				canvasImage = (Bitmap)inputImageFile.Image;

			//calculate size and position
			PointF textDrawPoint;
			PointF imageDrawPoint;
			float fontSizeInPixels;

            // Macros are expanded before layout, so the measured size is that of the text actually
            // drawn.
            string text = Macros.PreprocessText(this.Text, inputImageFile);

            CalculateSizeAndPosition(text, canvasImage, out fontSizeInPixels, out textDrawPoint, out imageDrawPoint);

			// now draw
			using (Graphics graph = Graphics.FromImage(canvasImage))
			{
				graph.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
				graph.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.HighQuality;

				//set figure transparency
				ImageAttributes imageAttributes = new ImageAttributes();
				// The matrix scales only alpha: Transparency 25 multiplies logo alpha by 0.75. At
				// 0 the attributes stay empty and the logo is drawn as is.
				if (this.Transparency > 0)
				{
					float[][] fmp = { new float[]{1, 0, 0, 0, 0},
										new float[]{0, 1, 0, 0, 0},
										new float[]{0, 0, 1, 0, 0},
										new float[]{0, 0, 0, (100 - this.Transparency)/(float)100, 0},
										new float[]{0, 0, 0, 0, 1}};

					ColorMatrix cm = new ColorMatrix(fmp);
					imageAttributes.SetColorMatrix(cm, ColorMatrixFlag.Default, ColorAdjustType.Bitmap);
				}

				#region Draw image
				SizeF size = new SizeF((float)this.Image.Width * this.ImageScale, (float)this.Image.Height * this.ImageScale);

				// This is the destination rectangle. Rectangle.Ceiling rounds every field up, so X
				// 12.3 becomes 13 and width 99.2 becomes 100.
				RectangleF srcRect = new RectangleF(imageDrawPoint.X, imageDrawPoint.Y, size.Width, size.Height);
				//draw image
				if (this.TransparentColor != Color.Transparent)
				{
					// Keying is applied to a clone so the caller's Image stays unchanged. The cast
					// requires Image to be a Bitmap.
					using(Bitmap img = (Bitmap)Image.Clone())
					{
						img.MakeTransparent(this.TransparentColor);

						graph.DrawImage(img, Rectangle.Ceiling(srcRect), 
							0, 0, Image.Width, Image.Height, GraphicsUnit.Pixel, imageAttributes);
					}
				}
				else
				{
					graph.DrawImage(Image, Rectangle.Ceiling(srcRect), 
						0, 0, Image.Width, Image.Height, GraphicsUnit.Pixel, imageAttributes);
				}

				#endregion

				//calc alpha level
				int alpha = 255;
				// Integer math is used: 255 * 25 / 100 = 63, so alpha is 192. Values above 100
				// give a negative alpha, which Color.FromArgb rejects with ArgumentException.
				if (this.Transparency > 0)
					alpha = 255 - (int)(255 * this.Transparency / 100);

				// create string format
				StringFormat stringFormat = new StringFormat();
				// The draw point from CalculateSizeAndPosition is an anchor, so this mapping must
				// stay in step with the X rules there.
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
				// draw the string

				if (this.AntialiasedText)
					graph.TextRenderingHint = (fontSizeInPixels < 19)
						?TextRenderingHint.ClearTypeGridFit
						:TextRenderingHint.AntiAliasGridFit;
				else
					graph.TextRenderingHint = TextRenderingHint.SingleBitPerPixelGridFit; 
				

				// The font is rebuilt with the same name, pixel size and style as the one
				// measured, so the drawn text fills the laid-out space. The hint set above uses
				// ClearType under 19 px, grayscale antialiasing from 19 px, and single-bit when
				// antialiasing is off.
				using(Font font = new Font(this.Font.Name, fontSizeInPixels, this.Font.Style, GraphicsUnit.Pixel))
				{
					graph.DrawString(text, font, new SolidBrush(Color.FromArgb(alpha, this.TextColor)), textDrawPoint.X, textDrawPoint.Y, stringFormat);
				}
			}
		}

		/// <summary>
		/// Checks if all required parameters were set correctly.
		/// </summary>
		/// <param name="errorInfo">Output parameter which should receive an information message if this method detects some problem.
		/// If nothing wrong is detected, this output parameter should not be set (left as null).</param>
		/// <returns>Returns True if watermark is valid and can be added to images, otherwise - False.</returns>
		public override bool IsValid(out string errorInfo)
		{
			errorInfo = null;
			// Text is checked before the image, so only the first missing setting is reported.
			if (string.IsNullOrEmpty(this.Text))
			{
				errorInfo = "Please enter the watermark text.";
				return false;
			}
			else if (this.Image == null)
			{
				errorInfo = "Please choose the watermark image.";
				return false;
			}

			return true;

		}

		/// <summary>
		/// Reset parameters to default values.
		/// </summary>
		public override void Clear()
		{
			base.Clear();
			_imageFile = null;
		}

		/// <summary>
		/// Installs the text color.
		/// </summary>
		public void SetTextColor(int a, int r, int g, int b)
		{
			// Color.FromArgb throws ArgumentException for any component outside 0 to 255.
			this._textColor = Color.FromArgb(a, r, g, b);
		}

		/// <summary>
		/// Installs the transparent color.
		/// </summary>
		public void SetTransparentColor(int a, int r, int g, int b)
		{
			// Color.FromArgb throws ArgumentException for any component outside 0 to 255.
			_transparentColor = Color.FromArgb(a, r, g, b);
		}
	}
}
