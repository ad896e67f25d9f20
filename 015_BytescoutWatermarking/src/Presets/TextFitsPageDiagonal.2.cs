/*
 * Draws a watermark string turned along the diagonal of the image area left inside the margins,
 * and sizes it to span that area. ApplyWatermark picks the canvas, turns Transparency into an
 * alpha and expands the text through Macros. It then asks CalculateSizeAndPosition for a pixel
 * font size, a rotation angle and a centre point. It either draws the string directly or, when
 * EmbossedText is set, fills offset shadow copies of a text path and then the path itself.
 * Measuring and drawing use the same translate-then-rotate order, so their positions agree.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Xml.XPath;

namespace Bytescout.Watermarking.Presets
{
	public class TextFitsPageDiagonal : WatermarkBase
	{
		public WatermarkMargins Margins
		{
			get { return _margins; }
			set { _margins = value; }
		}

		public string Text
		{
			get { return _text; }
			set { _text = value; }
		}

		public WatermarkFont Font
		{
			get { return _font; }
			set { 
				// Assigning null restores the default bold Arial font rather than storing null.
				_font = value ?? new WatermarkFont("Arial", FontStyle.Bold, FontSizeType.Percents, 2);
			}
		}

		public Color TextColor
		{
			get { return _textColor; }
			set { _textColor = value; }
		}

		public int Transparency
		{
			get { return _transparency; }
			set { _transparency = value; }
		}

		public bool AntialiasedText
		{
			get { return _antialiasedText; }
			set { _antialiasedText = value; }
		}

		public bool EmbossedText
		{
			get { return _embossedText; }
			set { _embossedText = value; }
		}

		private WatermarkFont _font = new WatermarkFont("Arial", FontStyle.Bold, FontSizeType.Percents, 2);
		private Color _textColor = Color.Blue;
		/// <summary>
		/// A percentage where 0 means fully opaque; ApplyWatermark turns it into an alpha value.
		/// </summary>
		private int _transparency = 75;
		private bool _antialiasedText = true;
		private WatermarkMargins _margins = new WatermarkMargins(10, 10, 10, 10);

		public TextFitsPageDiagonal()
		{
		}

		public TextFitsPageDiagonal(string text)
		{
			_text = text;
		}

		public DiagonalOrientation Orientation
		{
			get
			{
				return _orientation;
			}
			set
			{
				_orientation = value;
			}
		}

		private static PointF CenterPoint(RectangleF r)
		{
			return new PointF(r.X + r.Width / 2, r.Y + r.Height / 2);
		}

		/// <summary>
		/// Finds a font size by measuring the text at 5 pixels and scaling linearly to the margin
		/// zone. It finds the angle from the zone's proportions and corrects the centre point using
		/// the rotated text's bounding box.
		/// </summary>
		private void CalculateSizeAndPosition(string text, Image canvasImage, out float fontSizeInPixels, out PointF drawPoint, out float angle)
		{
			drawPoint = new PointF();

			StringFormat sf = StringFormat.GenericTypographic;
			sf.Alignment = StringAlignment.Center;
			sf.LineAlignment = StringAlignment.Center;

			int marginLeftPix, marginTopPix, marginRightPix, marginBottomPix;
			if (Margins.Units == MarginUnits.Pixels)
			{
				marginLeftPix = Margins.Left;
				marginTopPix = Margins.Top;
				marginRightPix = Margins.Right;
				marginBottomPix = Margins.Bottom;
			}
			else
			{
				// Percent margins scale with the image size, so on an 800-pixel-wide image a Left
				// of 10 gives 80 pixels.
				marginLeftPix = (int)((canvasImage.Width / 100f) * Margins.Left);
				marginTopPix = (int)((canvasImage.Height / 100f) * Margins.Top);
				marginRightPix = (int)((canvasImage.Width / 100f) * Margins.Right);
				marginBottomPix = (int)((canvasImage.Height / 100f) * Margins.Bottom);
			}

			float deltaY = canvasImage.Height - marginTopPix - marginBottomPix;
			float deltaX = canvasImage.Width - marginLeftPix - marginRightPix;

			 // The angle is the zone diagonal in degrees; a 600 by 400 zone gives atan2(400, 600),
			 // about 33.7 degrees.
			 angle = (float) (Math.Atan2(deltaY, deltaX)/ ((2 * Math.PI) / 360));

			// Three percent of the zone width is trimmed, half on each side. A deltaX of 600 gives
			// adj 18, so the zone starts 9 pixels further in and is 18 pixels narrower.
			float adj = (float) (deltaX * 0.03);

			RectangleF zone = new RectangleF(marginLeftPix + adj/2, marginTopPix, canvasImage.Width - marginLeftPix - marginRightPix - adj, canvasImage.Height - marginTopPix - marginBottomPix);

			SizeF textSize;
			RectangleF goalTextRect = new RectangleF();

			Graphics g = Graphics.FromImage(canvasImage);

			try
			{
				// The text is measured at 5 pixels and then scaled. If it measures 50 pixels wide
				// and the zone is 582 wide, the size becomes 5 * 582 / 50 = 58.2 pixels.
				Font measureFont = new Font(Font.Name, 5, Font.Style, GraphicsUnit.Pixel);
				int fudge = 0;
				textSize = g.MeasureString(text, measureFont, fudge, sf);
				if (textSize.Width > textSize.Height)
				{
					fontSizeInPixels = ((5 * zone.Width) / textSize.Width);
				}
				else
				{
					fontSizeInPixels = ((5 * zone.Height) / textSize.Height);
				}

				// The size is kept at no less than 1 pixel and no more than the zone's shorter
				// side.
				if (fontSizeInPixels < 1f)
					fontSizeInPixels = 1f;

				fontSizeInPixels = Math.Min(fontSizeInPixels, Math.Min(zone.Height, zone.Width));

				Font goalFont = new Font(Font.Name, fontSizeInPixels, Font.Style, GraphicsUnit.Pixel);

				textSize = g.MeasureString(text, goalFont, fudge, sf);
				int ascent2 = (int)((goalFont.FontFamily.GetCellAscent(Font.Style) * fontSizeInPixels) / goalFont.FontFamily.GetEmHeight(Font.Style));
				// This leaves the height equal to the font's cell ascent in pixels, so the
				// rectangle below ignores descent.
				textSize.Height = textSize.Height - (textSize.Height - ascent2);

				measureFont.Dispose();
				goalFont.Dispose();

				drawPoint = CenterPoint(zone);
				drawPoint.Y = (drawPoint.Y - (textSize.Height - ascent2));
				goalTextRect.X = drawPoint.X - textSize.Width / 2;
				goalTextRect.Y = drawPoint.Y - textSize.Height / 2;
				goalTextRect.Width = textSize.Width;
				goalTextRect.Height = textSize.Height;
				// Shifting the rectangle so it is centred on the origin lets the transform below
				// rotate its corners about the draw point.
				goalTextRect.Offset(-drawPoint.X, -drawPoint.Y);

				PointF[] testSpots = new PointF[] { 
				new PointF( goalTextRect.Left, goalTextRect.Top),
				new PointF( goalTextRect.Right,goalTextRect.Top),
				new PointF( goalTextRect.Right, goalTextRect.Bottom),
				new PointF( goalTextRect.Left, goalTextRect.Bottom)
			};

				g.TranslateTransform(drawPoint.X, drawPoint.Y);

				// An Orientation value of 0 rotates by minus the angle, which in GDI+'s y-down
				// space runs the text up from lower left to upper right; any other value rotates
				// the other way.
				g.RotateTransform((int)Orientation == 0 ? -angle : angle);
				g.TransformPoints(CoordinateSpace.Page, CoordinateSpace.World, testSpots);

				RectangleF boundingBox = EnclosingRectangle(testSpots);
				// The draw point is moved against the offset between it and the centre of the
				// rotated corners' box.
				drawPoint.X = drawPoint.X + (drawPoint.X - (boundingBox.Left + boundingBox.Width / 2));
				drawPoint.Y = drawPoint.Y + (drawPoint.Y - (boundingBox.Top + boundingBox.Height / 2));

			}
			finally
			{
				// The Graphics object is released even if measuring throws.
				if (g != null)
					((IDisposable)g).Dispose();
			}
		}

		public override void ApplyWatermark(ref Bitmap canvasImage, InputImageFile inputImageFile)
		{
			if (canvasImage == null)
			{
				// With no canvas supplied, the input image is used and handed back through the ref
				// parameter.
				canvasImage = (Bitmap)inputImageFile.Image;
			}

			TextureBrush embossedBrush = null;
			if (EmbossedText)
			{
				// The texture is taken from the canvas before anything is drawn, so the embossed
				// letters show the original image pixels.
				embossedBrush = new TextureBrush(canvasImage);
			}

			using (Graphics g = Graphics.FromImage(canvasImage))
			{
				float fontSize;
				float angle;
				PointF drawPoint;
				int alpha = 255;

				if (this.Transparency > 0)
				{
					// For example, a Transparency of 75 gives 255 - 19125 / 100 = 255 - 191 = 64
					// in integer arithmetic.
					alpha = 255 - ((255 * Transparency) / 100);
				}

				// The same expanded string is both measured and drawn, so the computed size
				// matches the output.
				string preProcessedText = Macros.PreprocessText(Text, inputImageFile);
				CalculateSizeAndPosition(preProcessedText, canvasImage, out fontSize, out drawPoint, out angle);


				StringFormat stringFormat = StringFormat.GenericTypographic;
				stringFormat.Alignment = StringAlignment.Center;
				stringFormat.LineAlignment = StringAlignment.Center;

				g.InterpolationMode = InterpolationMode.HighQualityBicubic;
				g.PixelOffsetMode = PixelOffsetMode.HighQuality;


				if (!EmbossedText)
				{
					if (AntialiasedText)
					{
						// Text below 19 pixels gets ClearType grid fitting, and larger text gets
						// plain antialiasing.
						g.TextRenderingHint = (fontSize < (float)19 ? System.Drawing.Text.TextRenderingHint.ClearTypeGridFit : System.Drawing.Text.TextRenderingHint.AntiAliasGridFit);
					}
					else
					{
						g.TextRenderingHint = (System.Drawing.Text.TextRenderingHint)System.Drawing.Text.TextRenderingHint.SingleBitPerPixelGridFit;
					}

					using (Font f = new Font(Font.Name, fontSize, Font.Style, GraphicsUnit.Pixel))
					{
						// The string is drawn at the origin after the same transform used in
						// measuring. Centre alignment places its middle on the draw point.
						g.TranslateTransform(drawPoint.X, drawPoint.Y);
						g.RotateTransform(((int)Orientation == 0 ? -angle : angle));
						g.DrawString(preProcessedText, f,
							new SolidBrush(Color.FromArgb(alpha, TextColor)),
							0,
							0,
							stringFormat);
					}
				}
				else
				{
					// draw 3D-looking text
					g.SmoothingMode = SmoothingMode.HighQuality;

					using (GraphicsPath path = new GraphicsPath())
					{
						using (Font f = new Font(Font.Name, fontSize, Font.Style, GraphicsUnit.Pixel))
						{
							Matrix matrix = new Matrix();
							path.AddString(
								  preProcessedText,  // text to draw
								  f.FontFamily,  // or any other font family
								  (int)f.Style,  // font style (bold, italic, etc.)
								  f.Size,  // em size
								  new Point(0, 0),  // location where to draw text
								  stringFormat); // set options here (e.g. center alignment)

							// The path is built at the origin, then moved and rotated as one unit,
							// just like the plain text branch.
							matrix.Translate(drawPoint.X, drawPoint.Y);
							matrix.Rotate(((int)Orientation == 0 ? -angle : angle));

							path.Transform(matrix);


							// create shadow path
							using (GraphicsPath copy = (GraphicsPath)path.Clone())
							{
								Matrix shadow = new Matrix();
								// A faint white copy shifted up and left and a faint black copy
								// shifted down and right give the raised edge. The textured path
								// then covers their middle.
								shadow.Translate(-2, -2);
								copy.Transform(shadow);

								using (SolidBrush br = new SolidBrush(Color.FromArgb(64, Color.White)))
								{
									g.FillPath(br, copy);
								}
							}

							// create outline path
							using (GraphicsPath copy = (GraphicsPath)path.Clone())
							{
								Matrix shadow = new Matrix();
								shadow.Translate(2, 2);
								copy.Transform(shadow);

								using (SolidBrush br2 = new SolidBrush(Color.FromArgb(64, Color.Black)))
								{
									g.FillPath(br2, copy);
								}
							}

							g.FillPath(embossedBrush, path);
						}
					}
				}
			}
		}

		/// <summary>
		/// Null or empty text fails validation with a message for the user.
		/// </summary>
		public override bool IsValid(out string errorInfo)
		{
			errorInfo = null;
			if (string.IsNullOrEmpty(Text))
			{
				errorInfo = "Please enter the watermark text.";
				return false;
			}

			return true;
		}

		public void SetTextColor(int a, int r, int g, int b)
		{
			// Color.FromArgb throws ArgumentException if any component is outside 0 to 255.
			_textColor = Color.FromArgb(a, r, g, b);
		}

		private string _text;
		/// <summary>
		/// Left at its default value of 0, this selects the minus-angle rotation.
		/// </summary>
		private DiagonalOrientation _orientation;
		private bool _embossedText;
    }
}
