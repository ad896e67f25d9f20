using Bytescout.Watermarking.Presets;
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;

namespace Bytescout.Watermarking.Presets
{
	/// <summary>
	/// Represents diagonal text watermark.
	/// </summary>
	public class TextFitsPageDiagonal : WatermarkBase
	{
		WatermarkFont _font = new WatermarkFont("Arial", FontStyle.Bold, FontSizeType.Percents, 2);
		Color _textColor = Color.Blue;
		int _transparency = 75;
		bool _antialiasedText = true;
		WatermarkMargins _margins = new WatermarkMargins(10, 10, 10, 10);
		string _text;
		DiagonalOrientation _diagonalOrientation = DiagonalOrientation.UpRight;
		bool _embossedText = false;
		
		/// <summary>
		/// Gets or sets margins of the text area.
		/// </summary>
		public WatermarkMargins Margins
		{
			get { return _margins; }
			set { _margins = value; }
		}
		/// <summary>
		/// Gets or sets text to use for watermark.
		/// </summary>
		public string Text
		{
			get { return _text; }
			set { _text = value; }
		}
		/// <summary>
		/// Gets or sets font to use for watermark.
		/// </summary>
		public WatermarkFont Font
		{
			get { return _font; }
			set
			{
				_font = value ?? new WatermarkFont("Arial", FontStyle.Bold, FontSizeType.Percents, 2);
			}
		}
		/// <summary>
		/// Gets or sets text color.
		/// </summary>
		public Color TextColor
		{
			get { return _textColor; }
			set { _textColor = value; }
		}
		/// <summary>
		/// Gets or sets text transparency. Transparency range from 0 (is defined by text color) to 100 (completely transparent).
		/// </summary>
		public int Transparency
		{
			get { return _transparency; }
			set { _transparency = value; }
		}
		/// <summary>
		/// Gets or sets whether to use antialiasing for text.
		/// </summary>
		public bool AntialiasedText
		{
			get { return _antialiasedText; }
			set { _antialiasedText = value; }
		}
		/// <summary>
		/// Gets or sets text diagonal orientation
		/// </summary>
		public DiagonalOrientation Orientation
		{
			get { return _diagonalOrientation; }
			set { _diagonalOrientation = value; }
		}
		/// <summary>
		/// Gets or sets whether the text is embossed.
		/// </summary>
		public bool EmbossedText
		{
			get { return _embossedText; }
			set { _embossedText = value; }
		}
		/// <summary>
		/// Creates a new instance of the TextFitsPageDiagonal class.
		/// </summary>
		public TextFitsPageDiagonal()
		{
		}
		/// <summary>
		/// Creates a new instance of the TextFitsPageDiagonal class.
		/// </summary>
		/// <param name="text">Text to use for watermark.</param>
		public TextFitsPageDiagonal(string text)
		{
			_text = text;
		}

		static PointF GetCenterOfRectangle(RectangleF rectangle)
		{
			return new PointF(
				rectangle.X + rectangle.Width / 2.0f,
				rectangle.Y + rectangle.Height / 2.0f);
		}

		private void FindFitFontSizeAndPosition(string text, Image canvasImage, out float fitFontSize, out PointF textPosition, out float angle)
		{
			const float Size = 5.0f; // value for calculations that allow to reach accuracy of about 1 px
			StringFormat stringFormat;
			stringFormat = StringFormat.GenericTypographic;

			// Aligning text
			stringFormat.Alignment = StringAlignment.Center;
			stringFormat.LineAlignment = StringAlignment.Center;

			// Margins are being recalculated into pixels
			var left = Margins.Left;
			var top = Margins.Top;
			var right = Margins.Right;
			var bottom = Margins.Bottom;
			if (Margins.Units != WatermarkMarginUnits.Pixels)
			{
				left = (int)(canvasImage.Width / 100f * Margins.Left);
				top = (int)(canvasImage.Height / 100f * Margins.Top);
				right = (int)(canvasImage.Width / 100f * Margins.Right);
				bottom = (int)(canvasImage.Height / 100f * Margins.Bottom);
			}

			float height = canvasImage.Height - top - bottom; // text area height
			float width = canvasImage.Width - left - right; // text area width

			angle = (float)(Math.Atan2(height, width) * 180.0 / Math.PI); // angle, expressed in degrees


			float controlOffset = (float)(width * 0.03); // indent of the managing control width 3% of the report area width.

			RectangleF rect = new RectangleF
			(
				left + controlOffset / 2,
				top,
				canvasImage.Width - left - right - controlOffset,
				canvasImage.Height - top - bottom
			);
			using (var graphics = Graphics.FromImage(canvasImage))
			{
				// The result calculations are being executed with the font with size 5 pixels. The aim is to reach accuracy of about 1 px
				var font = new Font(Font.Name, Size, Font.Style, GraphicsUnit.Pixel);
				
				// Measuring size of the text
				var textSize = graphics.MeasureString(text, font, 0, stringFormat);

				// Calculating and determining pixel size of the specific font
				if (textSize.Width > textSize.Height)
				{
					fitFontSize = Size * rect.Width / textSize.Width;
				}
				else
				{
					fitFontSize = Size * rect.Height / textSize.Height;
				}

				// Protecting from getting zero font size
				if (fitFontSize < 1) fitFontSize = 1;
				
				// Determining mimum font size from current font size
				fitFontSize = Math.Min(fitFontSize, Math.Min(rect.Height, rect.Width));

				var font2 = new Font(Font.Name, fitFontSize, Font.Style, GraphicsUnit.Pixel);
				const int maxLineWidth = 0;
				textSize = graphics.MeasureString(text, font2, maxLineWidth, stringFormat);

				// This is used to correct line index in the text.
				var capHeight = (int)(font2.FontFamily.GetCellAscent(Font.Style) * fitFontSize / font2.FontFamily.GetEmHeight(Font.Style));
				textSize.Height -= textSize.Height - capHeight;
				font.Dispose();
				font2.Dispose();

				// Moving text
				textPosition = GetCenterOfRectangle(rect);
				textPosition.Y -= textSize.Height - capHeight;

				// Now measurments have to be adjusted according to rotation
				RectangleF originalTextRect = new RectangleF();
				originalTextRect.X = textPosition.X - textSize.Width / 2;
				originalTextRect.Y = textPosition.Y - textSize.Height / 2;
				originalTextRect.Width = textSize.Width;
				originalTextRect.Height = textSize.Height;

				// Offseting center point of the text to 0,0 position
				originalTextRect.Offset(-textPosition.X, -textPosition.Y);

				// Creating array of point representing the current margins of appropriate text
				var points = new PointF[]
				{
					new PointF(originalTextRect.Left, originalTextRect.Top),
					new PointF(originalTextRect.Right, originalTextRect.Top),
					new PointF(originalTextRect.Right, originalTextRect.Bottom),
					new PointF(originalTextRect.Left, originalTextRect.Bottom)
				};
				graphics.TranslateTransform(textPosition.X, textPosition.Y);
				graphics.RotateTransform((Orientation == DiagonalOrientation.UpRight) ? -angle : angle);
				
				// Calculating the relative position of the text
				using (System.Drawing.Drawing2D.Matrix worldTransform = graphics.Transform) worldTransform.TransformPoints(points); // libgdiplus has no Graphics.TransformPoints

				// Calculating width and height of the text by calculating distance between points
				// in device coordinate spcase. 
				RectangleF transformedTextRect = GetBounds(points);

				// This will help to locate text correctly. It computes letf coordinate and top side margin of the
				// rectangle that encloses our rotated text.

				textPosition.X += textPosition.X - (transformedTextRect.Left + transformedTextRect.Width / 2);
				textPosition.Y += textPosition.Y - (transformedTextRect.Top + transformedTextRect.Height / 2);
			}
		}

		public override void ApplyWatermark(ref Bitmap canvasImage, InputImageFile inputImageFile)
		{
			if (canvasImage == null)
			{
				canvasImage = (Bitmap)inputImageFile.Image;
			}
			
			// used to embosed text
			TextureBrush texture = null;

			if (EmbossedText)
			{
				// Using the imege from the another watermark. It will allow to take pictures, already "colored"
				// with other watermarks. 
				texture = new TextureBrush(canvasImage.Clone() as Image);
			}

			using (var graphics = Graphics.FromImage(canvasImage))
			{
				float fitFontSize, angle;
				PointF textPosition;

				// The transparency is divided by 255 (Color.A range, needs for calculating transparency)
				int level = 255;
				if (Transparency > 0)
				{
					// Calculating the depth of color
					level = 255 - (255 * Transparency / 100);
				}

				// Repacing macros
				string text = Macros.PreprocessText(Text, inputImageFile);

				// Determining font size
				FindFitFontSizeAndPosition(text, canvasImage, out fitFontSize, out textPosition, out angle);

				StringFormat stringFormat = StringFormat.GenericTypographic;
				stringFormat.Alignment = StringAlignment.Center;
				stringFormat.LineAlignment = StringAlignment.Center;

				// Will calculate maximum size and define the parameters. All the following parameters introduce 
				// to have a little bit better quality of the produced picture
				graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
				graphics.PixelOffsetMode = PixelOffsetMode.HighQuality;
				if (!EmbossedText)
				{
					if (AntialiasedText)
					{
						// It will have different effect on the text depending on font size
						graphics.TextRenderingHint = fitFontSize < 19 ? TextRenderingHint.ClearTypeGridFit : TextRenderingHint.AntiAlias;
					}
					else
					{
						// The best for printing
						graphics.TextRenderingHint = TextRenderingHint.SingleBitPerPixelGridFit;
					}

					using (var font = new Font(Font.Name, fitFontSize, Font.Style, GraphicsUnit.Pixel))
					{
						graphics.TranslateTransform(textPosition.X, textPosition.Y);
						graphics.RotateTransform((Orientation == DiagonalOrientation.UpRight) ? -angle : angle);

						// Drawing text
						graphics.DrawString(text, font, new SolidBrush(Color.FromArgb(level, TextColor)), 0, 0, stringFormat);
					}
				}
				else
				{
					graphics.SmoothingMode = SmoothingMode.HighQuality;
					using (var path = new GraphicsPath())
					{
						using (var font = new Font(Font.Name, fitFontSize, Font.Style, GraphicsUnit.Pixel))
						{
							var matrix = new Matrix();
							path.AddString(text, font.FontFamily, (int)font.Style, font.Size,
											new Point(0, 0), stringFormat);
							matrix.Translate(textPosition.X, textPosition.Y);
							matrix.Rotate((Orientation == DiagonalOrientation.UpRight) ? -angle : angle);
							path.Transform(matrix);
							using (var lightPath = path.Clone() as GraphicsPath)
							{
								var m2 = new Matrix();
								m2.Translate(-2, -2);
								lightPath.Transform(m2);
								using (SolidBrush br = new SolidBrush(Color.FromArgb(64, Color.White)))
								{
									graphics.FillPath(br, lightPath);
								}
							}

							using (var shadowPath = path.Clone() as GraphicsPath)
							{
								var m = new Matrix();
								m.Translate(2, 2);
								shadowPath.Transform(m);
								using (var br = new SolidBrush(Color.FromArgb(64, Color.Black)))
								{
									graphics.FillPath(br, shadowPath);
								}
							}

							graphics.FillPath(texture, path);
						}
					}
				}
			}
			if (texture != null)
			{
				texture.Image.Dispose();
				texture.Dispose();
			}
		}

		/// <summary>
		/// Checks whether the specific TextFitsPageDiagonal instance is valid and can be applied to the image file.
		/// </summary>
		/// <param name="errorInfo">Text description of validation error.</param>
		/// <returns>True, if the watermark is valid, otherwise - false.</returns>
		public override bool IsValid(out string errorInfo)
		{
			errorInfo = null;

			// checking watermark parameters
			if (string.IsNullOrEmpty(Text))
			{
				errorInfo = "Text property is not set.";
				return false;
			}

			return true;
		}

		public void SetTextColor(int a, int r, int g, int b)
		{
			_textColor = Color.FromArgb(a, r, g, b);
		}
	}
}
