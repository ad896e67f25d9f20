/*
 * Draws text scaled to fill the image area inside the margins, wrapped to the page width and
 * centred on both axes. CalculateSizeAndPosition measures the text at a 5 pixel trial size, scales
 * the size to the page, and shrinks it once more if the wrapped block is too tall. It returns a
 * draw point and stores the page width in _layoutWidth, which ApplyWatermark reads for its layout
 * rectangle, so that calculation must run before drawing. The text is then painted in a
 * translucent color, or embossed as a path filled with the image's own pixels.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using Bytescout.Watermarking.XML;

namespace Bytescout.Watermarking.Presets
{
    /// <summary>
    /// Text watermark fitted to the page
    /// </summary>
    public class TextFitsPage : WatermarkBase
    {
        /// <summary>
        /// Default bold font, which the Font setter also restores when null is assigned.
        /// </summary>
        private WatermarkFont _font = new WatermarkFont("Arial", System.Drawing.FontStyle.Bold, FontSizeType.Percents, 2);
        private string _text;
        private System.Drawing.Color _textColor = System.Drawing.Color.Blue;
        /// <summary>
        /// Percent of transparency for plain text; the default 75 gives alpha 255 - 19125 / 100 =
        /// 64.
        /// </summary>
        private int _transparency = 75;
        private bool _antialiasedText = true;

        private WatermarkMargins _margins = new WatermarkMargins(10, 10, 10, 10);
        /// <summary>
        /// When true, the glyphs are filled with the underlying image between light and dark offset
        /// copies instead of being painted in TextColor.
        /// </summary>
        private bool _embossedText = false;
        /// <summary>
        /// Page width from the most recent CalculateSizeAndPosition call, shared with
        /// ApplyWatermark as the layout width.
        /// </summary>
        private int _layoutWidth;
        public WatermarkMargins Margins
        {
            get { return _margins; }
            set { _margins = value; }
        }
        /// <summary>
        /// Watermarker text
        /// </summary>
        public string Text
        {
            get { return _text; }
            set { _text = value; }
        }
        /// <summary>
        /// Font options
        /// </summary>
        public WatermarkFont Font
        {
            get { return _font; }
            set { _font = value ?? new WatermarkFont("Arial", System.Drawing.FontStyle.Bold, FontSizeType.Percents, 2); }
        }
        /// <summary>
        /// Text color
        /// </summary>
        public System.Drawing.Color TextColor
        {
            get { return _textColor; }
            set { _textColor = value; }
        }
        /// <summary>
        /// Text transparency in percent
        /// </summary>
        public int Transparency
        {
            get { return _transparency; }
            set { _transparency = value; }
        }
        /// <summary>
        /// Use antialiased text
        /// </summary>
        public bool AntialiasedText
        {
            get { return _antialiasedText; }
            set { _antialiasedText = value; }
        }

        /// <summary>
        /// Use embossed text
        /// </summary>
        public bool EmbossedText
        {
            get { return _embossedText; }
            set { _embossedText = value; }
        }

        /// <summary>
        /// Initializes new empty text watermark
        /// </summary>
        public TextFitsPage()
        {
        }
        /// <summary>
        /// Initializes new text watermark with the specified text
        /// </summary>
        public TextFitsPage(string text)
        {
            _text = text;
        }

        private void CalculateSizeAndPosition(string text, Image canvasImage, out float fontSizeInPixels, out PointF drawPoint)
        {
            drawPoint = new PointF();
            // Measuring wraps at the page width with typographic spacing and centred alignment, so
            // the measured block is the wrapped shape that will be drawn.
            StringFormat stringFormat = StringFormat.GenericTypographic;
            stringFormat.Alignment = StringAlignment.Center;
            stringFormat.LineAlignment = StringAlignment.Center;
            int marginLeft, marginTop, marginRight, marginBottom;
            // Percent margins come from the canvas width for left and right and from its height
            // for top and bottom; 10 percent on 800 by 600 gives 80 and 60 pixels.
            if (Margins.Units == LengthUnit.Pixel)
            {
                marginLeft = Margins.Left;
                marginTop = Margins.Top;
                marginRight = Margins.Right;
                marginBottom = Margins.Bottom;
            }
            else
            {
                // width ratio
                marginLeft = (int)(canvasImage.Width / 100f * Margins.Left);
                marginTop = (int)(canvasImage.Height / 100f * Margins.Top);
                marginRight = (int)(canvasImage.Width / 100f * Margins.Right);
                marginBottom = (int)(canvasImage.Height / 100f * Margins.Bottom);
            }
            // The page is the canvas minus the margins; with the example margins it is X 80, Y 60
            // and 640 by 480.
            RectangleF pageRect = new System.Drawing.RectangleF();
            pageRect.X = marginLeft;
            pageRect.Y = marginTop;
            pageRect.Width = canvasImage.Width - marginLeft - marginRight;
            pageRect.Height = canvasImage.Height - marginTop - marginBottom;
            _layoutWidth = (int)pageRect.Width;
            using (Graphics graphics = Graphics.FromImage(canvasImage))
            {
                // A 5 pixel trial font is measured first. Glyph size grows roughly in proportion
                // to font size, so the ratio of page size to measured size gives the fitting size.
                System.Drawing.Font tempFont = new System.Drawing.Font(Font.Name, 5, Font.Style, GraphicsUnit.Pixel);
                SizeF textSize = graphics.MeasureString(text, tempFont, (int)pageRect.Width, stringFormat);
                // calc font size
                if (textSize.Width > textSize.Height)
                {
                    // The longer side of the trial measurement decides which page dimension is
                    // filled. Text measuring 200 by 6 at 5 pixels on a 640 wide page gives 5 * 640
                    // / 200 = 16 pixels.
                    fontSizeInPixels = 5 * pageRect.Width / textSize.Width;
                }
                else
                {
                    fontSizeInPixels = 5 * pageRect.Height / textSize.Height;
                }
                // too small
                if (fontSizeInPixels < 1)
                {
                    // Sizes below one pixel, as very long text can produce, are raised to 1.
                    fontSizeInPixels = 1;
                }
                System.Drawing.Font resultFont = new System.Drawing.Font(Font.Name, fontSizeInPixels, Font.Style, GraphicsUnit.Pixel);
                // check if height is ok
                textSize = graphics.MeasureString(text, resultFont, (int)pageRect.Width, stringFormat);
                // Filling the width can make the wrapped text taller than the page, so the size is
                // cut once by the height ratio and remeasured. At 16 pixels, a height of 500 on a
                // 480 page gives 16 * 480 / 500 = 15.36.
                if (textSize.Height > pageRect.Height)
                {
                    fontSizeInPixels = fontSizeInPixels * pageRect.Height / textSize.Height;
                    resultFont.Dispose();
                    resultFont = new System.Drawing.Font(Font.Name, fontSizeInPixels, Font.Style, GraphicsUnit.Pixel);
                    textSize = graphics.MeasureString(text, resultFont, (int)pageRect.Width, stringFormat);
                }

                // X is the page centre, and Y is the top of a vertically centred block: with page
                // Y 60, height 480 and text height 40, Y = 60 + 240 - 20 = 280.
                drawPoint.X = pageRect.X + (pageRect.Width / 2f);
                drawPoint.Y = pageRect.Y + (pageRect.Height / 2f) - (textSize.Height / 2f);
                tempFont.Dispose();
                resultFont.Dispose();
            }
        }
        /// <summary>
        /// Applies watermark to the specified image
        /// </summary>
        /// <param name="canvasImage">original image to apply watermark. May be null to use origin input file.</param>
        /// <param name="inputImageFile">input image file</param>
        public override void ApplyWatermark(ref Bitmap canvasImage, InputImageFile inputImageFile)
        {
            // With no canvas passed, the input file's image is drawn on directly and returned
            // through the ref parameter.
            if (canvasImage == null)
            {
                canvasImage = (Bitmap)inputImageFile.Image;
            }
            // The texture brush is taken from the canvas before anything is drawn and tiles from
            // the image origin. In embossed mode, each glyph is therefore filled with the
            // untouched pixels underneath it.
            TextureBrush tBrush = null;
            if (EmbossedText)
            {
                // At first copying the target image to create an image for texturebrush.
                tBrush = new TextureBrush(canvasImage);
            }
            using (Graphics graphics = Graphics.FromImage(canvasImage))
            {
                // 0 or less keeps full opacity, and 75 gives 64. Values above 100 produce a
                // negative alpha, which Color.FromArgb rejects with an ArgumentException.
                int alpha = 255;
                if (Transparency > 0)
                {
                    alpha = 255 - ((255 * Transparency) / 100);
                }
                float fontSizeInPixels;
                PointF drawPoint;
                string text = Macros.PreprocessText(Text, inputImageFile);
                // This call must run before drawing, because it sets _layoutWidth along with the
                // font size and point used below.
                CalculateSizeAndPosition(text, canvasImage, out fontSizeInPixels, out drawPoint);

                // Lines are centred horizontally in the layout rectangle and start at its top,
                // which is the Y computed for a vertically centred block.
                StringFormat sft = StringFormat.GenericTypographic;
                sft.Alignment = StringAlignment.Center;
                sft.LineAlignment = StringAlignment.Near;
                graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                graphics.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.HighQuality;

                // In plain mode, TextColor keeps its RGB and takes its alpha from Transparency.
                if (EmbossedText == false)
                {
                    if (AntialiasedText)
                    {
                        graphics.TextRenderingHint = fontSizeInPixels < 19 ? TextRenderingHint.ClearTypeGridFit : TextRenderingHint.AntiAliasGridFit;
                    }
                    else
                    {
                        graphics.TextRenderingHint = TextRenderingHint.SingleBitPerPixelGridFit;
                    }
                    using (System.Drawing.Font watermarkerFont = new System.Drawing.Font(Font.Name, fontSizeInPixels, Font.Style, GraphicsUnit.Pixel))
                    {
                        // The layout rectangle starts at draw X minus half the page width, which
                        // is the left margin. It spans the page width and runs from the draw Y to
                        // the image bottom, so wrapping matches the measurement.
                        graphics.DrawString(text, watermarkerFont,
                                            new SolidBrush(Color.FromArgb(alpha, TextColor)),
                                            new RectangleF(drawPoint.X - _layoutWidth / 2f, drawPoint.Y,
                                                           _layoutWidth, canvasImage.Height - drawPoint.Y), sft);
                    }
                }
                // EmbossedText
                else
                {
                    // Embossed mode does not use Transparency, TextColor or AntialiasedText. A
                    // white copy moved 2 pixels up-left and a black copy moved 2 pixels
                    // down-right, each at alpha 64, are filled first, then the glyphs are filled
                    // with the image texture.
                    graphics.SmoothingMode = SmoothingMode.HighQuality;
                    using (GraphicsPath objPath = new GraphicsPath())
                    {
                        using (System.Drawing.Font watermarkerFont = new System.Drawing.Font(Font.Name, fontSizeInPixels, Font.Style, GraphicsUnit.Pixel))
                        {
                            // The font is in pixel units, so its Size is a pixel em size matching
                            // the measurement, and the path uses the same layout rectangle as
                            // plain drawing.
                            objPath.AddString(text, watermarkerFont.FontFamily, (int)watermarkerFont.Style, watermarkerFont.Size, new RectangleF(drawPoint.X - _layoutWidth / 2f, drawPoint.Y, _layoutWidth, canvasImage.Height - drawPoint.Y), sft);
                            using (GraphicsPath shadowPath = (GraphicsPath)objPath.Clone())
                            {
                                Matrix m2 = new Matrix();
                                m2.Translate(-2, -2);
                                shadowPath.Transform(m2);
                                using (SolidBrush SmokeBrush = new SolidBrush(Color.FromArgb(64, Color.White)))
                                {
                                    graphics.FillPath(SmokeBrush, shadowPath);
                                }
                            }
                            // Creating a shadow of the string.
                            using (GraphicsPath blurPath = (GraphicsPath)objPath.Clone())
                            {
                                Matrix m = new Matrix();
                                m.Translate(2, 2);
                                blurPath.Transform(m);
                                using (SolidBrush SmokeBrush = new SolidBrush(Color.FromArgb(64, Color.Black)))
                                {
                                    graphics.FillPath(SmokeBrush, blurPath);
                                }
                            }
                            // actual text
                            graphics.FillPath(tBrush, objPath);
                        }
                    }
                }
            }
            if (tBrush != null)
            {
                tBrush.Dispose();
                tBrush = null;
            }
        }
        /// <summary>
        /// Returns true if preset is configured with correct data
        /// </summary>
        /// <param name="errorInfo">Returnes information about error</param>
        public override bool IsValid(out string errorInfo)
        {
            // Only the raw Text is checked, before macro expansion; null and empty both fail.
            errorInfo = null;
            if (string.IsNullOrEmpty(Text))
            {
                errorInfo = "Please enter the watermark text.";
                return false;
            }
            return true;
        }

    }
}
