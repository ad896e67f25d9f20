/*
 * Scales and tilts a stamp image so it lies along a diagonal of the canvas and fits inside the
 * margins. ApplyWatermark first calls CalculateScale, which writes the angle and scale into the
 * base class's _watermark. It then forces centered placement and lets _watermark draw. The order
 * matters because _watermark keeps the values from the last canvas, so drawing without
 * recalculating would reuse another image's fit.
 */
using System;
using System.Drawing;

namespace Bytescout.Watermarking.Presets
{
    public class StampFitsPageDiagonal : StampWatermarkBase
    {
        /// <summary>
        /// Chooses the sign of the tilt: LowerLeftToUpperRight rotates by the negative diagonal
        /// angle, and any other value rotates by the positive one.
        /// </summary>
        private DiagonalOrientation _orientation;

        public DiagonalOrientation Orientation
        {
            get { return _orientation; }
            set { _orientation = value; }
        }

        public StampFitsPageDiagonal()
        {
        }

        public StampFitsPageDiagonal(string imageFile) : base(imageFile)
        {
        }

        public StampFitsPageDiagonal(Image image) : base(image)
        {
        }

        public StampFitsPageDiagonal(StampPresetType stampPresetType) : base(stampPresetType)
        {
        }

        private void CalculateScale(Image canvasImage)
        {
            float scale = 1f;
            Size size = Image.Size;

            // This is the diagonal angle in degrees, taken from the canvas aspect; an 800x600
            // canvas gives atan2(600, 800), about 36.87.
            float angle = (float) (Math.Atan2(canvasImage.Height, canvasImage.Width)/(Math.PI / 180.0));
            PointF[] cornersPoints = new PointF[] 
                        {
                            new PointF(0, 0),
                            new PointF(size.Width, 0),                            
                            new PointF(size.Width, size.Height),
                            new PointF(0, size.Height)
                        };
            int marginLeft, marginTop, marginRight, marginBottom;
            // Percent margins are taken of the canvas width for left and right and of its height
            // for top and bottom, then truncated to whole pixels; 5 percent of 800 is 40.
            if (Margins.Units == WatermarkMarginUnits.Pixels)
            {
                marginLeft = Margins.Left;
                marginTop = Margins.Top;
                marginRight = Margins.Right;
                marginBottom = Margins.Bottom;
            }
            else
            {
                marginLeft = (int)(canvasImage.Width / 100f * Margins.Left);
                marginTop = (int)(canvasImage.Height / 100f * Margins.Top);
                marginRight = (int)(canvasImage.Width / 100f * Margins.Right); 
                marginBottom = (int)(canvasImage.Height / 100f * Margins.Bottom);
            }

            // The Graphics only supplies a rotation matrix to transform the four stamp corners;
            // nothing is drawn on the canvas here.
            using (Graphics graphics = Graphics.FromImage(canvasImage))
            {
                graphics.RotateTransform(Orientation == DiagonalOrientation.LowerLeftToUpperRight ? -angle : angle);
                graphics.TransformPoints(System.Drawing.Drawing2D.CoordinateSpace.Page, System.Drawing.Drawing2D.CoordinateSpace.World, cornersPoints);

            }

            // For a 200x100 stamp tilted 36.87 degrees, the rotated corners span 220 by 200,
            // whichever sign the angle has.
            RectangleF boundingRect = WatermarkBase.EnclosingRectangle(cornersPoints);

            // The scale fits the width first and then shrinks to the height if needed. With an
            // 800x600 canvas and no margins, 800/220 is about 3.64, which makes the height 727.
            // That is over 600, so the scale becomes 600/200 = 3.
            scale = (canvasImage.Width - marginLeft - marginRight) / (float)boundingRect.Width;
            if (boundingRect.Height * scale > (canvasImage.Height - marginTop - marginBottom))
            {
                scale = (canvasImage.Height - marginTop - marginBottom) / (float)boundingRect.Height;
            }

            // The cast truncates the angle, so 36.87 is stored as 36, while the scale was computed
            // for the exact angle.
            _watermark.Angle = (int)(Orientation == DiagonalOrientation.LowerLeftToUpperRight ? -angle : angle);
            _watermark.Scale = scale;
        }

        public override void ApplyWatermark(ref Bitmap canvasImage, InputImageFile inputImageFile)
        {
            if (canvasImage == null) canvasImage = (Bitmap) inputImageFile.Image;
            CalculateScale(canvasImage);
            // Placement is overwritten on every call, so any placement set earlier has no effect.
            _watermark.Placement = WatermarkPlacement.MiddleCenter;
            _watermark.ApplyWatermark(ref canvasImage, inputImageFile);
        }
    }
}
