using System;
using System.Collections.Generic;
using System.Drawing;
using System.ComponentModel;
using System.Drawing.Drawing2D;

namespace Bytescout.Watermarking.Presets
{
	/// <summary>
	///	Represents a watermark that adds a text that is tiled across the whole page.
	///	This watermark is a particular case of TextWatermark class. It uses TextWatermark's properties and API for watermark configuration.
	/// </summary>
	public class TiledText : TextWatermark
	{
		/// <summary>
		/// Gets or sets a text fill rate. 
		/// </summary>
		/// <value>A percentage of the image filled with text. Must be in range from 0 to 100.</value>
		/// <remarks>
		/// To decrease number of text occurrences on the canvas, you should decrease the fill rate.
		/// The actual number of occurrences that will be placed on the canvas is vary and depends the size of the canvas and size of the watermark text.
		/// </remarks>
		public int FillRate
		{
			get { return _fillRate; }
			set { _fillRate = value; }
		}

		private int _fillRate = 75;

		// Hide some base class properties and hide them from designer
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Browsable(false)]
		private new int Angle { get { return base.Angle; } set { base.Angle = value; } }

		private new WatermarkPlacement Placement { get { return base.Placement; } set { base.Placement = value; } }

		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		private new WatermarkMargins Margins { get { return base.Margins; } set { base.Margins = value; } }


		/// <summary>
		/// Initializes an instance of Tiled Text Preset class.
		/// </summary>
		public TiledText()
			: base("")
		{
			Transparency = 75;
			Angle = 0;
			// Reset unused properties
			Margins = new WatermarkMargins(0, 0, 0, 0);
			Placement = WatermarkPlacement.TopLeft;
		}

		/// <summary>
		/// Initializes an instance of Tiled Text Preset class.
		/// </summary>
		/// <param name="text">Watermark text.</param>
		public TiledText(string text)
			: base(text)
		{
			Transparency = 75;
			Angle = 0;
			// Reset unused properties
			Margins = new WatermarkMargins(0, 0, 0, 0);
			Placement = WatermarkPlacement.TopLeft;
		}

		private List<PointF> CalcDrawPoints(Image canvas, float fontSize, RectangleF textRect, PointF textPosition)
		{
			List<PointF> points = new List<PointF>();
			float canvasArea = canvas.Width * canvas.Height;
			// Part of the canvas that should be covered with text
			float targetArea = canvasArea * FillRate / 100.0f;
			// This could be very large (thousands of occurrences) for large images with small text.
			float targetOccurences = targetArea / (textRect.Width * textRect.Height);
			float pixelsPerOccurrence = canvasArea / targetOccurences;

			// Calculate occurrence width and height
			float occurrenceWidth = Math.Max(textRect.Width, (float)Math.Abs(Math.Sqrt(pixelsPerOccurrence)) * canvas.Width / canvas.Height);
			float occurrenceHeight = Math.Max(textRect.Height, (float)Math.Abs(Math.Sqrt(pixelsPerOccurrence)) * canvas.Height / canvas.Width);

			// Calculate number of occurrences
			int horizontalOccurrences = Math.Max(1, (int)(canvas.Width / occurrenceWidth));
			int verticalOccurrences = Math.Max(1, (int)(canvas.Height / occurrenceHeight));

			// Recalculate occurrence dimensions
			occurrenceWidth = canvas.Width / horizontalOccurrences;
			occurrenceHeight = canvas.Height / verticalOccurrences;

			// Adjust text position according to the new dimensions
			float textXPosition = textPosition.X + (occurrenceWidth - textRect.Width) / 2.0f;
			float textYPosition = textPosition.Y + (occurrenceHeight - textRect.Height) / 2.0f;

			for (int vert = 0; vert < horizontalOccurrences; vert++)
			{
				for (int hori = 0; hori < verticalOccurrences; hori++)
				{
					points.Add(new PointF(occurrenceWidth * vert + textXPosition,
						occurrenceHeight * hori + textYPosition));
				}
			}

			return points;
		}

		// Inherited from WatermarkBase class
		/// <summary>
		/// Adds watermark to given bitmap. 
		/// </summary>
		/// <param name="canvasImage">Original image before watermarking. This Bitmap object's canvas will get the watermark right after this call. </param>
		/// <param name="inputImageFile">Original input image file. This file info will be used in macro substitution.  
		/// This object is needed when watermark image can't be used to extract proper substitution info, for example if watermark is a TextWatermark</param>
		public override void ApplyWatermark(ref Bitmap canvasImage, InputImageFile inputImageFile)
		{
			if (canvasImage == null)
			{
				canvasImage = (Bitmap)inputImageFile.Image;
			}

			using (Graphics graphics = Graphics.FromImage(canvasImage))
			{
				int alpha = 255;
				StringFormat stringFormat = new StringFormat();

				// Calculate alpha
				if (Transparency > 0)
					alpha = 255 - (255 * Transparency / 100);

				// Process Text for macro substitutions
				string text = Macros.PreprocessText(Text, inputImageFile);

				// Calculate font size, position and shadow's parameters
				float fontSize;
				RectangleF boundingBox;
				PointF textPosition;
				CalculateSizeAndPosition(text, canvasImage, out fontSize, out boundingBox, out textPosition);

				// Calculate draw points
				List<PointF> drawPoints = CalcDrawPoints(canvasImage, fontSize, boundingBox, textPosition);

				// Set text alignment
				switch (Alignment)
				{
					case TextAlignment.Left:
						stringFormat.Alignment = StringAlignment.Near;
						break;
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

				if (AntialiasedText)
					graphics.TextRenderingHint = fontSize < 19 ? System.Drawing.Text.TextRenderingHint.ClearTypeGridFit : System.Drawing.Text.TextRenderingHint.AntiAliasGridFit;
				else
					graphics.TextRenderingHint = System.Drawing.Text.TextRenderingHint.SingleBitPerPixelGridFit;

				graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
				graphics.PixelOffsetMode = PixelOffsetMode.HighQuality;

				// Draw watermark text
				using (Font font = new Font(Font.Name, fontSize, Font.Style, GraphicsUnit.Pixel))
				{
					foreach (PointF point in drawPoints)
					{
						using (Brush brush = new SolidBrush(Color.FromArgb(alpha, TextColor)))
						{
							if (Angle != 0)
							{
								// translate to the draw point
								graphics.TranslateTransform(point.X, point.Y);

								// rotate around the draw point
								graphics.RotateTransform(Angle);

								// draw
								graphics.DrawString(text, font, brush, 0, 0, stringFormat);

								// Restore graphics
								graphics.ResetTransform();
							}
							else
							{
								graphics.DrawString(text, font, brush, point.X, point.Y, stringFormat);
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Checks whether object's parameters contain valid values.
		/// </summary>
		/// <param name="errorInfo">Validation error information.</param>
		/// <returns>True, if watermark is valid, otherwise false.</returns>
		public override bool IsValid(out string errorInfo)
		{
			string info = null;

			if (string.IsNullOrEmpty(Text))
			{
				errorInfo = "Text is empty.";
				return false;
			}

			errorInfo = info;
			return true;
		}
	}
}
