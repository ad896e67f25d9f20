/*
 * Repeats one text string across a canvas in a grid of evenly sized cells, drawn with partial
 * transparency. ApplyWatermark expands macros in the text, then asks the base
 * CalculateSizeAndPosition for the font size, the text bounds and a starting point. Fill turns
 * those into one draw point per cell, sizing the cells so the copies cover roughly FillRate
 * percent of the canvas area. Each point then gets its own DrawString, rotated about that point
 * when Angle is not zero. The constructors set the base to zero angle, zero margins and top-left
 * placement, which subclasses then adjust.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;

namespace Bytescout.Watermarking.Presets
{
    public class TiledText : TextWatermark
    {
        /// <summary>
        /// This is the percent of canvas area the text copies should cover in total; it only steers
        /// the cell count, which Fill keeps at no less than one per axis.
        /// </summary>
        private int _fillRate = 75;

        /// <summary>
        /// Inside this class these names go through private wrappers that forward unchanged to the
        /// base members.
        /// </summary>
        [Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
        private new int Angle
        {
            get { return base.Angle; }
            set { base.Angle = value; }
        }

        private new WatermarkPlacement Placement
        {
            get { return base.Placement; }
            set { base.Placement = value; }
        }

        [EditorBrowsable(EditorBrowsableState.Never), Browsable(false)]
        private new WatermarkMargins Margins
        {
            get { return base.Margins; }
            set { base.Margins = value; }
        }

        public int FillRate
        {
            get { return _fillRate; }
            set { _fillRate = value; }
        }

        /// <summary>
        /// A transparency of 75 percent gives an alpha of 64 in ApplyWatermark.
        /// </summary>
        public TiledText() : base("")
        {
            base.Transparency = 75;
            Angle = 0;
            base.Margins = new WatermarkMargins(0, 0, 0, 0);
            Placement = WatermarkPlacement.TopLeft;
        }

        public TiledText(string text) : base(text)
        {

            base.Transparency = 75;
            Angle = 0;

            base.Margins = new WatermarkMargins(0, 0, 0, 0);
            Placement = WatermarkPlacement.TopLeft;
        }

        #region Fitting

        /**
         * Returns a list of draw points for the fill rate
         */
        private List<PointF> Fill(Image canvasImage, float fontSizeInPixels, RectangleF boundingRect,
                                  PointF baseDrawPoint)
        {
            List<PointF> drawPoints = new List<PointF>();

            // Example: an 800x600 canvas, FillRate 75 and a 200x50 text box give 360000 square
            // pixels to fill, a ratio of 36 copies, and 13333 square pixels per cell.
            float totalImageArea = canvasImage.Width*canvasImage.Height;
            var totalFillPointsArea = totalImageArea*FillRate/100.0f;
            var fillAreaRatio = totalFillPointsArea/(boundingRect.Width*boundingRect.Height);
            var approxEachSquareArea = totalImageArea/fillAreaRatio;

            //fit the textRect into a rect which preserve the image ratio with width & height = sqrt(approxEachSquareArea)
            var prefferedWidthPerCell = (float) Math.Max(boundingRect.Width,
                                                         Math.Abs(Math.Sqrt(approxEachSquareArea))*canvasImage.Width/
                                                         canvasImage.Height);
            // Cells keep the canvas aspect but never get smaller than the text box; in the example
            // the width is max(200, 153.96) = 200 and the height is max(50, 86.6) = 86.6.
            var prefferedHeightPerCell = (float) Math.Max(boundingRect.Height,
                                                          Math.Abs(Math.Sqrt(approxEachSquareArea))*
                                                          canvasImage.Height/canvasImage.Width);

            // Cell counts round down and never drop below one; the example gives 800/200 = 4
            // columns and 600/86.6 = 6 rows. A FillRate of 0 makes the per-cell area infinite, so
            // both counts fall to one and a single copy is drawn.
            var widthCells = Math.Max(1, (int) (canvasImage.Width/prefferedWidthPerCell));
            var heightCells = Math.Max(1, (int) (canvasImage.Height/prefferedHeightPerCell));

            // This is integer division, so cells are whole pixels and any remainder is left at the
            // right and bottom edges; the example gets cells of 200 by 100.
            prefferedWidthPerCell = canvasImage.Width/widthCells;
            prefferedHeightPerCell = canvasImage.Height/heightCells;

            //adjust the point to draw the text in the center position
            var baseX = baseDrawPoint.X + prefferedWidthPerCell/2 - (boundingRect.Width/2);
            // Both offsets center the text box in each cell relative to the base draw point; in
            // the example x is unchanged and y moves down by 50 - 25 = 25.
            var baseY = baseDrawPoint.Y + prefferedHeightPerCell/2 - (boundingRect.Height/2);

            // Columns form the outer loop and rows the inner one, so points run down each column;
            // the example yields 24 points.
            for (int w = 0; w < widthCells; ++w)
                for (int h = 0; h < heightCells; ++h)
                {
                    drawPoints.Add(new PointF(prefferedWidthPerCell*w + baseX, (prefferedHeightPerCell*h) + baseY));
                }

            return drawPoints;
        }

        #endregion

        public override void ApplyWatermark(ref Bitmap canvasImage, InputImageFile inputImageFile)
        {
            // With no canvas supplied, it draws onto the input file's own image and returns it
            // through the ref parameter.
            if (canvasImage == null) canvasImage = (Bitmap) inputImageFile.Image;
            using (Graphics graphics = Graphics.FromImage(canvasImage))
            {
                float fontSizeInPixels;
                PointF drawPoints;
                RectangleF textRect;
                int alpha = 0xFF;

                StringFormat stringFormat = new StringFormat();
                // alpha = 255 - 255*Transparency/100 in integer math; 75 gives 255 - 191 = 64, and
                // 0 keeps 255.
                if (Transparency > 0)
                {
                    alpha = 0xFF - (0xFF*Transparency)/100;
                }

                // Macros are expanded once per call for the current file, so every tile shows the
                // same text.
                string text = Macros.PreprocessText(Text, inputImageFile);

                // The base computes the font size, text bounds and start point from the expanded
                // text; Fill needs those bounds to size the cells.
                CalculateSizeAndPosition(text, canvasImage, out fontSizeInPixels, out textRect, out drawPoints);

                var fillPoints = Fill(canvasImage, fontSizeInPixels, textRect, drawPoints);

                switch (Alignment)
                {
                    case TextAlignment.Right:
                        stringFormat.Alignment = StringAlignment.Far;
                        break;
                    case TextAlignment.Center:
                        stringFormat.Alignment = StringAlignment.Center;
                        break;
                    default: // left
                        stringFormat.Alignment = StringAlignment.Near;
                        break;
                }

                if (AntialiasedText)
                {
                    // Below 19 pixels ClearType grid fitting is used; at 19 and above, grayscale
                    // antialiasing is used.
                    graphics.TextRenderingHint = fontSizeInPixels < 19 ? System.Drawing.Text.TextRenderingHint.ClearTypeGridFit : System.Drawing.Text.TextRenderingHint.AntiAliasGridFit;
                }
                else
                {
                    graphics.TextRenderingHint = System.Drawing.Text.TextRenderingHint.SingleBitPerPixelGridFit;
                }

                graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                graphics.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.HighQuality;

                // The size is given in pixels to match the pixel size the base calculated; the
                // finally block below disposes the font.
                Font font = new Font(this.Font.Name, fontSizeInPixels, this.Font.Style, GraphicsUnit.Pixel);

                try
                {
                    foreach (var fillPoint in fillPoints)
                    {
                        // A new brush is made for each tile and disposed after that tile is drawn.
                        using (Brush textBrush = new SolidBrush(Color.FromArgb(alpha, TextColor)))
                        {
                            if (Angle != 0)
                            {
                                // Translating to the tile point first makes the text rotate about
                                // that point instead of the canvas origin; ResetTransform then
                                // clears the transform before the next tile.
                                graphics.TranslateTransform(fillPoint.X,fillPoint.Y);
                                graphics.RotateTransform(Angle);
                                graphics.DrawString(text, font, textBrush, 0, 0, stringFormat);
                                graphics.ResetTransform();
                            }
                            else
                            {
                                graphics.DrawString(text, font, textBrush, fillPoint.X, fillPoint.Y, stringFormat);
                            }
                        }
                    }
                }
                finally
                {
                    font.Dispose();
                }
            }
        }

        public override bool IsValid(out string errorInfo)
        {
            errorInfo = null;
            // Null and empty text are rejected with a message for the user; text made only of
            // whitespace passes.
            if (string.IsNullOrEmpty(Text))
            {
                errorInfo = "Please enter the watermark text.";
                return false;
            }

            return true;
        }
    }
}
