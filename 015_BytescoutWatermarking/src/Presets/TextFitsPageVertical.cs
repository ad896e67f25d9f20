using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.ComponentModel;

namespace Bytescout.Watermarking.Presets
{
	public class TextFitsPageVertical : WatermarkBase
	{
		private WatermarkFont _font = new WatermarkFont("Arial", FontStyle.Bold, FontSizeType.Percents, 2);
		private Color _textColor = Color.Blue;
		private int _transparency = 75;
		private bool _antialiasedText = true;
		private WatermarkMargins _margins = new WatermarkMargins(10, 10, 10, 10);
		private string _text;
		private TextRotation _textRotation = TextRotation.Counterclockwise;
		private bool _embossedText = false;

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
			set
			{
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

		[DefaultValueAttribute(TextRotation.Counterclockwise)]
		public TextRotation TextRotation
		{
			get { return _textRotation; }
			set { _textRotation = value; }
		}

		public bool EmbossedText
		{
			get { return _embossedText; }
			set { _embossedText = value; }
		}

		/// <summary>
		/// Creates a new instance of the TextFitsPageVertical class.
		/// </summary>
		public TextFitsPageVertical()
		{
		}

		/// <summary>
		/// Creates a new instance of the TextFitsPageVertical class.
		/// </summary>
		/// <param name="text">Text to use for watermark.</param>
		public TextFitsPageVertical(string text)
		{
			_text = text;
		}

		// Returns and reports about font size
		private void FindFitFontSizeAndPosition(string text, Image canvasImage, out float fitFontSize, out PointF textPosition)
		{
			const float Size = 5; // Value for calculations that allow to reach accuracy of about 1 px
			textPosition = new PointF();
			StringFormat stringFormat;
			stringFormat = StringFormat.GenericTypographic;
			stringFormat.Alignment = StringAlignment.Near;
			stringFormat.LineAlignment = StringAlignment.Center;

			// Values are converted to pixels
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

			// Swapping width and height. Because the output of text inside this rectangle will be rotated by 90 degrees
			var rect = new RectangleF(bottom, left, canvasImage.Height - bottom - top, canvasImage.Width - left - right);
			using (var graphics = Graphics.FromImage(canvasImage))
			{
				// Learning text size when the font size = 5
				var font = new Font(Font.Name, Size, Font.Style, GraphicsUnit.Pixel);
				var textSize = graphics.MeasureString(text, font, (int) rect.Width, stringFormat);
				
				// Calculating FontSize, that will provide maximum font size
				if (textSize.Width > textSize.Height)
				{
					fitFontSize = Size * rect.Width / textSize.Width;
				}
				else
				{
					fitFontSize = Size * rect.Height / textSize.Height;
				}
				// Font size ranges from zero on, so we need to protect from zeroes
				if (fitFontSize < 1) fitFontSize = 1;

				var font2 = new Font(Font.Name, fitFontSize, Font.Style, GraphicsUnit.Pixel);
				textSize = graphics.MeasureString(text, font2, (int)rect.Width, stringFormat);

				// Checking the height of mesurement. If now height exceeds the size we need, we reducing font size
				if (textSize.Height > rect.Height)
				{
					fitFontSize = fitFontSize * rect.Height / textSize.Height;
					font2.Dispose();
					font2 = new Font(Font.Name, fitFontSize, Font.Style, GraphicsUnit.Pixel);
					textSize = graphics.MeasureString(text, font2, (int)rect.Width, stringFormat);
				}
				
				if (TextRotation == TextRotation.Clockwise)
				{
					textPosition.X = left + rect.Height / 2 + textSize.Height / 2;
					textPosition.Y = top + rect.Width / 2;
				}
				else
				{
					textPosition.X = left + rect.Height / 2 - textSize.Height / 2;
					textPosition.Y = canvasImage.Height - bottom - rect.Width / 2;
				}

				// Cleaning
				font.Dispose();
				font2.Dispose();
			}
		}

		/// <summary>
		/// Applies the watermark to the specified image.
		/// </summary>
		/// <param name="canvasImage">Image to apply watermark to.</param>
		/// <param name="inputImageFile">Instance of InputImageFile object with information about this input image file.</param>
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
				float fitFontSize;
				PointF textPosition;

				// The transparency is divided by 255 (Color.A range, needs for calculating transparency)
				int level = 255;
				if (Transparency > 0)
				{
					// Calculating the depth of color
					level = 255 - (255 * Transparency / 100);
				}

				// Replacing macros
				var text = Macros.PreprocessText(Text, inputImageFile);

				// Creating text grouping object
				var stringFormat = StringFormat.GenericTypographic;

				// Setting text alignment
				stringFormat.Alignment = StringAlignment.Center;
				stringFormat.LineAlignment = StringAlignment.Near;

				// Determining font size
				FindFitFontSizeAndPosition(text, canvasImage, out fitFontSize, out textPosition);

				// Will calculate maximum size and define the parameters. All the following parameters introduce 
				// to have a little bit better quality of the produced picture
				graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
				graphics.PixelOffsetMode = PixelOffsetMode.HighQuality;

				// Here is antialiasing definition
				if (!EmbossedText)
				{
					if (AntialiasedText)
					{
						// Works differently depending on text size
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
						graphics.RotateTransform(TextRotation == TextRotation.Clockwise ? 90 : -90);

						// Writing a text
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
							path.AddString(text, font.FontFamily, (int)font.Style, font.Size,
											new Point(0, 0), stringFormat);
							var matrix = new Matrix();
							matrix.Translate(textPosition.X, textPosition.Y);
							matrix.Rotate(TextRotation == TextRotation.Clockwise ? 90 : -90);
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
		/// Returns whether the specific TextFitsPageVertical instance is valid and can be applied to the image file.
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
	}
}
