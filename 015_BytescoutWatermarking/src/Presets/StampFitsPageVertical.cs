using System.Drawing;
using System.ComponentModel;

namespace Bytescout.Watermarking.Presets
{
	/// <summary>
	///	Represents a watermark that adds a stamp image that fits the page, and rotates it vertically to fit page by its width.
	/// </summary>
	public class StampFitsPageVertical : StampWatermarkBase
	{
		private WatermarkRotation _rotationDirection = WatermarkRotation.Counterclockwise;

		/// <summary>
		/// Initializes a new instance of the StampFitsPageVertical class.
		/// </summary>
		public StampFitsPageVertical()
		{
		}

		/// <summary>
		///	Initializes a new instance of StampFitsPageVertical class.
		/// </summary>
		/// <param name="imageFile">Full path to the watermark file.</param>
		public StampFitsPageVertical(string imageFile)
			: base(imageFile)
		{
		}

		/// <summary>
		///	Initializes a new instance of StampFitsPageVertical class.
		/// </summary>
		/// <param name="image">The watermark image.</param>
		public StampFitsPageVertical(Image image)
			: base(image)
		{
		}

		/// <summary>
		/// Initializes a new instance of StampFitsPageVertical class that will add stamp from the built-in collection of stamps.
		/// </summary>
		/// <param name="stampPresetType">Built-in stamp type</param>
		public StampFitsPageVertical(StampPresetType stampPresetType)
			: base(stampPresetType)
		{
		}

		/// <summary>
		/// Gets or sets the direction in which the stamp is rotated.
		/// </summary>
		[DefaultValue(WatermarkRotation.Counterclockwise)]
		public WatermarkRotation RotationDirection
		{
			get
			{
				return _rotationDirection;
			}
			set
			{
				_rotationDirection = value;

				if (_rotationDirection == WatermarkRotation.Clockwise)
					_watermark.Angle = 90;
				else
					_watermark.Angle = -90;
			}
		}

		private void CalculateStampSize(Image canvas)
		{
			Size stampSize = Image.Size;
			int minLeftMargin, minTopMargin, minRightMargin, minBottomMargin;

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

			// Rotating 90 degrees counterclockwise will change the width and height of stamp
			// So we need to calculate by height instead of width
			float scale = (float)(canvas.Height - minTopMargin - minBottomMargin) / stampSize.Width;

			if (stampSize.Height * scale > canvas.Width - minLeftMargin - minRightMargin)
			{
				// try to fit width instead
				scale = (float)(canvas.Width - minLeftMargin - minRightMargin) / stampSize.Height;
			}


			// Setup watermark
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
