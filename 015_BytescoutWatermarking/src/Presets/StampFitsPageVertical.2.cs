/*
 * Turns a stamp image a quarter turn and scales it so it fills the canvas between the margins.
 * Only the RotationDirection setter writes the turn direction into the base class's _watermark.
 * ApplyWatermark recomputes the scale for each canvas, forces centered placement and lets
 * _watermark draw.
 */
using System.ComponentModel;
using System.Drawing;

namespace Bytescout.Watermarking.Presets
{
    public class StampFitsPageVertical : StampWatermarkBase
    {
        /// <summary>
        /// This is the initial value the property reports; assigning it here does not write
        /// _watermark.Angle.
        /// </summary>
        private WatermarkRotation _watermarkRotation = WatermarkRotation.Counterclockwise;

        public StampFitsPageVertical()
        {
        }

        public StampFitsPageVertical(string imageFile) : base(imageFile)
        {
        }

        public StampFitsPageVertical(Image image) : base(image)
        {
        }

        public StampFitsPageVertical(StampPresetType stampPresetType) : base(stampPresetType)
        {
        }

        [DefaultValue(WatermarkRotation.Counterclockwise)]
        public WatermarkRotation RotationDirection
        {
            get { return _watermarkRotation; }
            set
            {
                _watermarkRotation = value;
                // Clockwise maps to 90 degrees; every other value maps to -90.
                if (_watermarkRotation == WatermarkRotation.Clockwise)
                {
                    _watermark.Angle = 90;
                }
                else
                {
                    _watermark.Angle = -90;
                }
            }
        }


        private void CalculateScale(Image canvasImage)
        { 
            float scale = 1f;
            Size size = Image.Size;
            int marginLeft, marginTop, marginRight, marginBottom;
            if (Margins.Units == WatermarkMarginUnits.Pixels)
            {
                marginLeft = Margins.Left;
                marginTop = Margins.Top;
                marginRight = Margins.Right;
                marginBottom = Margins.Bottom;
            }
            else
            {
                // Percent margins use the canvas width for left and right and its height for top
                // and bottom, truncated to whole pixels.
                marginLeft = (int)(canvasImage.Width / 100f * Margins.Left);
                marginTop = (int)(canvasImage.Height / 100f * Margins.Top);
                marginRight = (int)(canvasImage.Width / 100f * Margins.Right);
                marginBottom = (int)(canvasImage.Height / 100f * Margins.Bottom);
            }

            // Because the stamp is turned 90 degrees, its width runs along the canvas height and
            // its height along the canvas width. A 300x100 stamp on an 800x600 canvas without
            // margins gets 600/300 = 2, and 100*2 = 200 fits within 800, so 2 stands.
            scale = (canvasImage.Height - marginTop - marginBottom)/(float) size.Width;
            if (size.Height*scale > (canvasImage.Width - marginLeft - marginRight))
            {
                scale = (canvasImage.Width - marginLeft - marginRight)/(float) size.Height;
            }

            _watermark.Scale = scale;
        }

        public override void ApplyWatermark(ref Bitmap canvasImage, InputImageFile inputImageFile)
        {
            if (canvasImage == null) canvasImage = (Bitmap)inputImageFile.Image;
            CalculateScale(canvasImage);
            // Centered placement is forced on every call, replacing any placement set earlier.
            _watermark.Placement = WatermarkPlacement.MiddleCenter;
            _watermark.ApplyWatermark(ref canvasImage, inputImageFile);
        }

    }
}
