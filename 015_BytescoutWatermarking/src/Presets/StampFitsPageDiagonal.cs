using System;
using System.Drawing;

namespace Bytescout.Watermarking.Presets
{
	/// <summary>
	///	Represents a watermark that adds a stamp image that fits the page, and rotates it diagonally to fit page by its diagonal.
	/// </summary>
	public class StampFitsPageDiagonal : StampWatermarkBase
	{
		/// <summary>
		///	Gets or sets the orientation of the stamp image (toward top-right or toward top-left).
		/// </summary>
		public DiagonalOrientation Orientation
		{
			get { return _orientation; }
			set { _orientation = value; }
		}

		private DiagonalOrientation _orientation;

		/// <summary>
		///	Initializes a new instance of StampFitsPageDiagonal class.
		/// </summary>
		public StampFitsPageDiagonal()
		{
		}

		/// <summary>
		///	Initializes a new instance of StampFitsPageDiagonal class.
		/// </summary>
		/// <param name="imageFile">Full path to the watermark file.</param>
		public StampFitsPageDiagonal(string imageFile)
			: base(imageFile)
		{
		}

		/// <summary>
		///	Initializes a new instance of StampFitsPageDiagonal class.
		/// </summary>
		/// <param name="image">The watermark image.</param>
		public StampFitsPageDiagonal(Image image)
			: base(image)
		{
		}

		/// <summary>
		/// Initializes a new instance of StampFitsPageDiagonal class that will add stamp from a built-in collection of stamps.
		/// </summary>
		/// <param name="stampPresetType">Built-in stamp type</param>
		public StampFitsPageDiagonal(StampPresetType stampPresetType)
			: base(stampPresetType)
		{
		}

		private void CalculateStampSize(Image canvas)
		{
			float scale = 1;
			Size stampSize = Image.Size;
			float bestAngle = (float)(Math.Atan2(canvas.Height, canvas.Width) * 180 / Math.PI);
			float angle = bestAngle;
			int minLeftMargin, minTopMargin, minRightMargin, minBottomMargin;
			PointF[] corners = new PointF[4]
			{
				new PointF(0, 0), new PointF(stampSize.Width, 0),
				new PointF(stampSize.Width, stampSize.Height), new PointF(0, stampSize.Height)
			};

			// Converting margins from percents to pixels
			if (Margins.Units == WatermarkMarginUnits.Pixels)
			{
				minLeftMargin = Margins.Left;
				minTopMargin = Margins.Top;
				minRightMargin = Margins.Right;
				minBottomMargin = Margins.Bottom;
			}
			else
			{
				minLeftMargin = (int)(canvas.Width / 100.0f * Margins.Left);
				minTopMargin = (int)(canvas.Height / 100.0f * Margins.Top);
				minRightMargin = (int)(canvas.Width / 100.0f * Margins.Right);
				minBottomMargin = (int)(canvas.Height / 100.0f * Margins.Bottom);
			}

			// Calculate the bounding box for a rotated watermark
			using (System.Drawing.Graphics graphics = Graphics.FromImage(canvas))
			{
				graphics.RotateTransform(Orientation == DiagonalOrientation.UpRight ? -angle : angle);
				using (System.Drawing.Drawing2D.Matrix worldTransform = graphics.Transform) worldTransform.TransformPoints(corners); // libgdiplus has no Graphics.TransformPoints
			}
			RectangleF rotatedRectangle = WatermarkBase.GetBounds(corners);


			// Find the largest scale that can be used to place watermark into the canvas
			// with specified margins

			// First try to fit width
			scale = (canvas.Width - minLeftMargin - minRightMargin) / (float)rotatedRectangle.Width;
			if (rotatedRectangle.Height * scale > canvas.Height - minTopMargin - minBottomMargin)
			{
				// try to fit height instead
				scale = (canvas.Height - minTopMargin - minBottomMargin) / (float)rotatedRectangle.Height;
			}

			// Setup the watermark
			_watermark.Angle = (int)(Orientation == DiagonalOrientation.UpRight ? -angle : angle);
			_watermark.Scale = scale;
		}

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

			CalculateStampSize(canvasImage);
			_watermark.Placement = WatermarkPlacement.MiddleCenter;
			_watermark.ApplyWatermark(ref canvasImage, inputImageFile);
		}
	}
}
