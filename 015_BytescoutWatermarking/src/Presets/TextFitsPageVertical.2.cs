/*
 * Draws text turned by 90 degrees and scaled to fill the image area inside the margins.
 * CalculateSizeAndPosition fits the font in a page rectangle whose width and height are swapped,
 * so the text length runs along the image height. It returns a rotation origin that centres the
 * rotated block between the margins. ApplyWatermark rotates about that origin, clockwise or
 * counterclockwise per TextRotation, and draws either translucent text or an embossed path filled
 * with the image's own pixels.
 */
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using Bytescout.Watermarking.XML;

namespace Bytescout.Watermarking.Presets
{
    /// <summary>
    /// Vertical text watermark fitted to the page
    /// </summary>
    public class TextFitsPageVertical : WatermarkBase
    {
        /// <summary>
        /// Default bold font, which the Font setter also restores when null is assigned.
        /// </summary>
        private WatermarkFont _font = new WatermarkFont("Arial", System.Drawing.FontStyle.Bold, FontSizeType.Percents, 2);
        private string _text;
        private System.Drawing.Color _textColor = System.Drawing.Color.Blue;
        private int _transparency = 75;
        private bool _antialiasedText = true;

        private WatermarkMargins _margins = new WatermarkMargins(10, 10, 10, 10);
        /// <summary>
        /// Counterclockwise maps to a -90 degree rotation, so the text reads from bottom to top;
        /// Clockwise uses +90 and reads from top to bottom.
        /// </summary>
        private TextRotation _textRotation = TextRotation.Counterclockwise;
        /// <summary>
        /// When true, the glyphs are filled with the image beneath them between light and dark
        /// offset copies instead of being painted in TextColor.
        /// </summary>
        private bool _embossedText = false;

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
        public Color TextColor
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
        /// Orientation of text rotation
        /// </summary>

        [DefaultValue(TextRotation.Counterclockwise)]
        public TextRotation TextRotation
        {
            get { return _textRotation; }
            set { _textRotation = value; }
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
        public TextFitsPageVertical()
        {
        }
        /// <summary>
        /// Initializes new text watermark with the specified text
        /// </summary>
        public TextFitsPageVertical(string text)
        {
            _text = text;
        }

        private void CalculateSizeAndPosition(string text, Image canvasImage, out float fontSizeInPixels, out PointF drawPoint)
        {
            drawPoint = new PointF();
            // Measuring is left aligned and wraps at the turned page width, which is the available
            // image height.
            StringFormat stringFormat = StringFormat.GenericTypographic;
            stringFormat.Alignment = StringAlignment.Near;
            stringFormat.LineAlignment = StringAlignment.Center;
            int marginLeft, marginTop, marginRight, marginBottom;
            // Percent margins come from the canvas width for left and right and from its height
            // for top and bottom.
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
            // page rectangle turned by 90 degrees
            RectangleF pageRect = new System.Drawing.RectangleF();
            // Width is the image height minus the top and bottom margins, and height is the image
            // width minus the left and right margins. A 600 wide, 800 high image with 10 percent
            // margins has 60 and 80 pixel margins, so the turned page is 640 by 480.
            pageRect.X = marginBottom;
            pageRect.Y = marginLeft;
            pageRect.Width = canvasImage.Height - marginBottom - marginTop;
            pageRect.Height = canvasImage.Width - marginLeft - marginRight;
            using (Graphics graphics = Graphics.FromImage(canvasImage))
            {
                // A 5 pixel trial font is measured so the fitting size can be found by proportion.
                System.Drawing.Font tempFont = new System.Drawing.Font(Font.Name, 5, Font.Style, GraphicsUnit.Pixel);
                SizeF textSize = graphics.MeasureString(text, tempFont, (int)pageRect.Width, stringFormat);
                // calc font size

                if (textSize.Width > textSize.Height)
                {
                    // The longer measured side picks the page dimension to fill; 200 by 6 at 5
                    // pixels on a 640 page gives 16 pixels.
                    fontSizeInPixels = 5 * pageRect.Width / textSize.Width;
                }
                else
                {
                    fontSizeInPixels = 5 * pageRect.Height / textSize.Height;
                }
                // too small
                if (fontSizeInPixels < 1)
                {
                    // Sizes below one pixel are raised to 1.
                    fontSizeInPixels = 1;
                }
                System.Drawing.Font resultFont = new System.Drawing.Font(Font.Name, fontSizeInPixels, Font.Style, GraphicsUnit.Pixel);
                // check if height is ok
                textSize = graphics.MeasureString(text, resultFont, (int)pageRect.Width, stringFormat);
                // If the block is taller than the turned page height, the size is cut once by the
                // height ratio and remeasured.
                if (textSize.Height > pageRect.Height)
                {
                    fontSizeInPixels = fontSizeInPixels * pageRect.Height / textSize.Height;
                    resultFont.Dispose();
                    resultFont = new System.Drawing.Font(Font.Name, fontSizeInPixels, Font.Style, GraphicsUnit.Pixel);
                    textSize = graphics.MeasureString(text, resultFont, (int)pageRect.Width, stringFormat);
                }

                // Clockwise rotation sends the text's line direction toward negative image X, so
                // the origin sits half a text height right of the free area's centre.
                // Counterclockwise sends it toward positive X, so the origin sits half a text
                // height to the left. With text height 40 in the example, X is 60 + 240 + 20 = 320
                // or 60 + 240 - 20 = 280.
                if (TextRotation == TextRotation.Clockwise)
                {
                    drawPoint.X = marginLeft + (pageRect.Height / 2f) + (textSize.Height / 2f);
                    // Both rotations give the same Y, the centre of the free height, because
                    // pageRect.Width is the image height minus both vertical margins: 80 + 320 =
                    // 800 - 80 - 320 = 400.
                    drawPoint.Y = marginTop + (pageRect.Width / 2f);
                }
                else
                {
                    drawPoint.X = marginLeft + (pageRect.Height / 2f) - (textSize.Height / 2f);
                    drawPoint.Y = canvasImage.Height - marginBottom - (pageRect.Width / 2f);
                }

                tempFont.Dispose();
                resultFont.Dispose();
            }
        }
        /// <summary>
        /// Applys watermark to the specified image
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
            // The texture is copied from the unmodified canvas in image coordinates and is not
            // rotated. The rotated glyphs are therefore filled with whatever image pixels lie
            // beneath them.
            TextureBrush tBrush = null;
            if (EmbossedText)
            {
                // At first copying the target image to create an image for texturebrush.
                tBrush = new TextureBrush(canvasImage);
            }
            using (Graphics graphics = Graphics.FromImage(canvasImage))
            {
                int alpha = 255;
                // 0 or less keeps full opacity, and 75 gives 64. Values above 100 produce a
                // negative alpha, which Color.FromArgb rejects with an ArgumentException.
                if (Transparency > 0)
                {
                    alpha = 255 - ((255 * Transparency) / 100);
                }
                float fontSizeInPixels;
                PointF drawPoint;
                string text = Macros.PreprocessText(Text, inputImageFile);
                CalculateSizeAndPosition(text, canvasImage, out fontSizeInPixels, out drawPoint);

                // With no layout rectangle, Center puts each line's middle on the origin along the
                // text direction, and Near makes lines extend from the origin in the line
                // direction. The origin from CalculateSizeAndPosition assumes exactly this.
                StringFormat sft = StringFormat.GenericTypographic;
                sft.Alignment = StringAlignment.Center;
                sft.LineAlignment = StringAlignment.Near;
                graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                graphics.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.HighQuality;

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
                        // we draw text, rotating it 
                        graphics.TranslateTransform(drawPoint.X, drawPoint.Y);
                        // Orientation rotation
                        graphics.RotateTransform(TextRotation == TextRotation.Clockwise ? 90 : -90);

                        // The Graphics was translated to drawPoint and then rotated, so drawing at
                        // 0,0 places the text's anchor on drawPoint with turned axes. The
                        // transform stays on this Graphics until it is disposed.
                        graphics.DrawString(text, watermarkerFont,
                                            new SolidBrush(Color.FromArgb(alpha, TextColor)),
                                            0, 0, sft);
                    }
                }
                // EmbossedText
                else
                {
                    // Embossed mode does not use Transparency, TextColor or AntialiasedText.
                    graphics.SmoothingMode = SmoothingMode.HighQuality;
                    using (GraphicsPath objPath = new GraphicsPath())
                    {
                        // we draw path, rotating it 
                        using (System.Drawing.Font watermarkerFont = new System.Drawing.Font(Font.Name, fontSizeInPixels, Font.Style, GraphicsUnit.Pixel))
                        {
                            // The path is built at the origin and then moved by a matrix.
                            // Matrix.Rotate prepends by default, so points are rotated first and
                            // then translated to drawPoint, the same placement as the plain
                            // branch.
                            objPath.AddString(text, watermarkerFont.FontFamily, (int)watermarkerFont.Style, watermarkerFont.Size, new Point(0, 0), sft);
                            Matrix mm = new Matrix();

                            mm.Translate(drawPoint.X, drawPoint.Y);
                            // Orientation rotation
                            mm.Rotate(TextRotation == TextRotation.Clockwise ? 90 : -90);
                            objPath.Transform(mm);
                            // The offset copies are shifted after rotation, in image pixels, so
                            // the white copy always sits up-left and the black copy down-right,
                            // whichever way the text turns.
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
