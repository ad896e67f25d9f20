using System;
using System.Resources;
using System.Drawing;
using System.Drawing.Drawing2D;
#if !COMPACT_FRAMEWORK
#else
#endif

namespace Bytescout.Watermarking.Presets
{
	/// <summary>
	/// Implements image stamp, which fits on page in the best way.
	/// </summary>
	public class StampFitsPage : StampWatermarkBase
	{
		#region ctors

		public StampFitsPage()
		{
		}

		public StampFitsPage(string imageFile)
			: base(imageFile)
		{
		}

		public StampFitsPage(Image image)
			: base(image)
		{
		}

		public StampFitsPage(StampPresetType stampPresetType)
			: base(stampPresetType)
		{
		}



		#endregion



		/// <summary>
		/// This method calculates the best fits scale for image stamp.
		/// </summary>
		/// <param name="canvasImage"></param>
		private void CalculateScale(Image canvasImage)
		{
            float scale = 1.0f;
            Size imageSize = this.Image.Size;

            int marginLeft;
            int marginTop;
            int marginRight;
            int marginBottom;

		    // Convert margins to pixel if needed
		    if (this.Margins.Units == WatermarkMarginUnits.Pixels)
		    {
                marginLeft = this.Margins.Left;
                marginTop = this.Margins.Top;
                marginRight = this.Margins.Right;
                marginBottom = this.Margins.Bottom;
		    }
		    else
		    {
                marginLeft = (int)(canvasImage.Width / 100.0F * this.Margins.Left);
                marginTop = (int)(canvasImage.Height / 100.0F * this.Margins.Top);
                marginRight = (int)(canvasImage.Width / 100.0F * this.Margins.Right);
                marginBottom = (int)(canvasImage.Height / 100.0F * this.Margins.Bottom);
		    }

            // Calculate scale factor
            scale = ((float)canvasImage.Width - marginLeft - marginRight) / (float)imageSize.Width;
            if (imageSize.Height * scale > (float)canvasImage.Height - marginTop - marginBottom)
                scale = ((float)canvasImage.Height - marginTop - marginBottom) / (float)imageSize.Height;

            // Return calculated scale
            _watermark.Scale = scale;
		}

		public override void ApplyWatermark(ref Bitmap canvasImage, InputImageFile inputImageFile)
		{
			if (canvasImage == null)
				canvasImage = (Bitmap) inputImageFile.Image;

			// Calculate best scale to fit page
			CalculateScale(canvasImage);

			// Reset angle and position
			_watermark.Angle = 0;
			_watermark.Placement = WatermarkPlacement.MiddleCenter;

			// Apply watermark
			_watermark.ApplyWatermark(ref canvasImage, inputImageFile);
		}


	}
}
