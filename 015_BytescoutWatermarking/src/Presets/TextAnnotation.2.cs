/*
 * Draws a text label onto a bitmap over a filled background box that can have rounded corners.
 * ApplyWatermark runs the text through Macros.PreprocessText and then calls
 * CalculateSizeAndPosition. That method converts the font size to pixels, measures the text, grows
 * the box by Padding, and places it by Placement and Margins, or at absolute coordinates when
 * UseAbsolutePositioning is set. ApplyWatermark fills the box with BackgroundColor at an alpha
 * derived from BackgroundTransparency, then draws the text on top. The anchor X computed for
 * Alignment and the StringFormat chosen from the same Alignment must agree, or the text leaves its
 * box.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Drawing.Text;
using Bytescout.Watermarking.XML;

namespace Bytescout.Watermarking.Presets
{
    /// <summary>
    /// Text annotation watermark
    /// </summary>
    public class TextAnnotation : WatermarkBase
    {
        /// <summary>
        /// Default font, which the Font setter also restores when null is assigned; a size of 2 in
        /// percent units means 2 percent of the canvas height.
        /// </summary>
        private WatermarkFont _font = new WatermarkFont("Arial", System.Drawing.FontStyle.Regular, FontSizeType.Percents, 2);
        private string _text;
        
        private System.Drawing.Color _textColor = System.Drawing.Color.Blue;
        private TextAlignment _alignment;
        private System.Drawing.Color _backgroundColor = System.Drawing.Color.Black;
        /// <summary>
        /// Percent of the background that is see-through; ApplyWatermark turns the default 25 into
        /// alpha 255 - 6375 / 100 = 192, and 0 or less leaves the background opaque.
        /// </summary>
        private int _backgroundTransparency = 25;
        private bool _antialiasedText = true;
        /// <summary>
        /// Corner radius in pixels; 0 or less makes ApplyWatermark fill a plain rectangle instead
        /// of tracing a rounded path.
        /// </summary>
        private int _radius = 10;
        private WatermarkPlacement _placement = WatermarkPlacement.BottomRight;
        /// <summary>
        /// Used only by the placement switch, never by absolute positioning; read as pixels or as
        /// percents of the canvas depending on Margins.Units.
        /// </summary>
        private WatermarkMargins _margins = new WatermarkMargins(10, 10, 10, 10);
        /// <summary>
        /// Pixel space added around the measured text on each side to size the background box.
        /// </summary>
        private WatermarkPadding _padding = new WatermarkPadding(10, 10, 10, 10);
        /// <summary>
        /// When true, AbsoluteX and AbsoluteY replace the top-left corner that Placement and
        /// Margins produced.
        /// </summary>
        private bool _absolutePositioning = false;
        private AbsoluteCoordinateUnits _absoluteUnits = AbsoluteCoordinateUnits.Pixels;
        /// <summary>
        /// Top-left corner of the background box, either in pixels or in percent of the canvas
        /// width and height, depending on _absoluteUnits.
        /// </summary>
        private float _absoluteX;
        private float _absoluteY;

        public WatermarkPlacement Placement
        {
            get { return _placement; }
            set { _placement = value; }
        }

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
            set
            {
                // A null assignment is replaced by the default font, so CalculateSizeAndPosition
                // and ApplyWatermark always have a Name, Size and Style to read.
                _font = value;
                if (_font == null)
                {
                    _font = new WatermarkFont("Arial", System.Drawing.FontStyle.Regular, FontSizeType.Percents, 2);
                }
            }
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
        /// Text alignment
        /// </summary>
        public TextAlignment Alignment
        {
            get { return _alignment; }
            set { _alignment = value; }
        }
        /// <summary>
        /// Background color
        /// </summary>
        public Color BackgroundColor
        {
            get { return _backgroundColor; }
            set { _backgroundColor = value; }
        }
        /// <summary>
        /// Backgrund transparency in percent
        /// </summary>
        public int BackgroundTransparency
        {
            get { return _backgroundTransparency; }
            set { _backgroundTransparency = value; }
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
        /// Padding between background and text
        /// </summary>
        public WatermarkPadding Padding
        {
            get { return _padding; }
            set { _padding = value; }
        }
        /// <summary>
        /// Radius of rounded corners of the background rectangle
        /// </summary>
        public int Radius
        {
            get { return _radius; }
            set { _radius = value; }
        }

        public bool UseAbsolutePositioning
        {
            get { return _absolutePositioning; }
            set { _absolutePositioning = value; }
        }

        public AbsoluteCoordinateUnits AbsoluteCoordinateUnits
        {
            get { return _absoluteUnits; }
            set { _absoluteUnits = value; }
        }
        public float AbsoluteX
        {
            get { return _absoluteX; }
            set { _absoluteX = value; }
        }

        public float AbsoluteY
        {
            get { return _absoluteY; }
            set { _absoluteY = value; }
        }


        /// <summary>
        /// Initializes new empty text watermark
        /// </summary>
        public TextAnnotation()
        {
        }
        /// <summary>
        /// Initializes new text watermark with the specified text
        /// </summary>
        public TextAnnotation(string text)
        {
            _text = text;
        }
        
        /// <summary>
        /// Calculates text size and watermark position
        /// </summary>
        /// <param name="text">Watermark text</param>
        /// <param name="canvasImage">Original image to calculate margin size</param>
        /// <param name="fontSizeInPixels">Font size in pixels</param>
        /// <param name="drawPoint">Start point for drow string method</param>
        /// <param name="backgroundRect">Watermark background rectangle</param>
        private void CalculateSizeAndPosition(string text, Image canvasImage, out float fontSizeInPixels, out PointF drawPoint, out System.Drawing.RectangleF backgroundRect)
        {
            // margins in pixels
            int marginLeft, marginTop, marginRight, marginBottom;
            // Percent margins are taken from the canvas, left and right from its width and top and
            // bottom from its height, with fractions truncated by the int cast. On an 800 by 600
            // image, Left 10 gives 80 pixels and Top 10 gives 60.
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
            drawPoint = new PointF();
            SizeF textSize;
            using (Graphics graphics = Graphics.FromImage(canvasImage))
            {
                // Percent sizes follow the canvas height and are rounded to whole pixels, so a
                // height of 600 with Size 2 gives 12. Any result under 8 is replaced by 7.
                if (Font.SizeType == FontSizeType.Percents)
                {
                    fontSizeInPixels = (int)Math.Round(canvasImage.Height / 100f * Font.Size);
                    if (fontSizeInPixels < 8)
                    {
                        fontSizeInPixels = 7;
                    }
                }
                else
                {
                    // Other sizes are taken as points and converted at 96 pixels per inch, so 12
                    // points gives 12 * 96 / 72 = 16 pixels, with a floor of 1.
                    fontSizeInPixels = (int)Math.Round((Font.Size * 96 / 72)); // 96 dps
                    if (fontSizeInPixels < 1)
                    {
                        fontSizeInPixels = 1;
                    }
                }
                // ApplyWatermark rebuilds this font from the same fontSizeInPixels, so the
                // measured size matches what is drawn later.
                using (System.Drawing.Font watermarkerFont = new System.Drawing.Font(Font.Name, fontSizeInPixels, Font.Style, GraphicsUnit.Pixel))
                {
                    textSize = graphics.MeasureString(text, watermarkerFont);
                }
                // The box is sized first at the origin as text plus padding; for example, text 100
                // by 20 with 10 pixel padding gives 120 by 40. The switch below then sets its X
                // and Y.
                backgroundRect = new System.Drawing.RectangleF(0, 0, Padding.Left + textSize.Width + Padding.Right,
                                                  Padding.Top + textSize.Height + Padding.Bottom);
                // calculate position
                switch (Placement)
                {
                    // Each placement either pins the box against the margin on a side or centres
                    // it on an axis, and centred axes ignore margins. For BottomRight on 800 by
                    // 600 with 10 pixel margins and a 120 by 40 box, X = 800 - 10 - 120 = 670 and
                    // Y = 600 - 10 - 40 = 550. A value not listed leaves the box at 0,0.
                    case WatermarkPlacement.TopLeft:
                        backgroundRect.X = marginLeft;
                        backgroundRect.Y = marginTop;
                        break;
                    case WatermarkPlacement.TopCenter:
                        // canvasImage.Width / 2 is integer division, so on an odd width the centre
                        // is taken half a pixel to the left of the true middle.
                        backgroundRect.X = (canvasImage.Width / 2) - (backgroundRect.Width / 2f);
                        backgroundRect.Y = marginTop;
                        break;
                    case WatermarkPlacement.TopRight:
                        backgroundRect.X = canvasImage.Width - marginRight - backgroundRect.Width;
                        backgroundRect.Y = marginTop;
                        break;
                    case WatermarkPlacement.MiddleLeft:
                        backgroundRect.X = marginLeft;
                        backgroundRect.Y = (canvasImage.Height / 2) - (backgroundRect.Height / 2f);
                        break;
                    case WatermarkPlacement.MiddleCenter:
                        backgroundRect.X = (canvasImage.Width / 2) - (backgroundRect.Width / 2f);
                        backgroundRect.Y = (canvasImage.Height / 2) - (backgroundRect.Height / 2f);
                        break;
                    case WatermarkPlacement.MiddleRight:
                        backgroundRect.X = canvasImage.Width - marginRight - backgroundRect.Width;
                        backgroundRect.Y = (canvasImage.Height / 2) - (backgroundRect.Height / 2f);
                        break;
                    case WatermarkPlacement.BottomLeft:
                        backgroundRect.X = marginLeft;
                        backgroundRect.Y = canvasImage.Height - marginBottom - backgroundRect.Height;
                        break;
                    case WatermarkPlacement.BottomCenter:
                        backgroundRect.X = (canvasImage.Width / 2) - (backgroundRect.Width / 2f);
                        backgroundRect.Y = canvasImage.Height - marginBottom - backgroundRect.Height;
                        break;
                    case WatermarkPlacement.BottomRight:
                        backgroundRect.X = canvasImage.Width - marginRight - backgroundRect.Width;
                        backgroundRect.Y = canvasImage.Height - marginBottom - backgroundRect.Height;
                        break;
                }

                // Absolute positioning discards the placement result and ignores margins; only the
                // top-left corner moves, and the box keeps its measured size.
                if (UseAbsolutePositioning)
                {

                    if (AbsoluteCoordinateUnits == AbsoluteCoordinateUnits.Pixels)
                    {
                        backgroundRect.X = AbsoluteX;
                        backgroundRect.Y = AbsoluteY;
                    }
                    else
                    {

                        // Percent coordinates scale with the canvas: AbsoluteX 25 on an 800 pixel
                        // wide image puts the box at X 200.
                        backgroundRect.X = canvasImage.Width*AbsoluteX/100f;
                        backgroundRect.Y = canvasImage.Height*AbsoluteY/100f;
                    }

                }

                // The anchor X must match the StringFormat alignment set in ApplyWatermark. Near
                // is drawn from the left edge inside the padding, Center around the middle of the
                // text width, and Far back from the right edge. If one of the two is changed
                // without the other, the text shifts inside the box.
                switch (Alignment)
                {
                    case TextAlignment.Left:
                        drawPoint.X = backgroundRect.X + Padding.Left;
                        break;
                    case TextAlignment.Center:
                        drawPoint.X = backgroundRect.X + Padding.Left + (textSize.Width / 2f);
                        break;
                    case TextAlignment.Right:
                        drawPoint.X = backgroundRect.X + Padding.Left + textSize.Width;
                        break;
                }
                // The text always starts just below the top padding, whatever the horizontal
                // alignment.
                drawPoint.Y = backgroundRect.Y + Padding.Top;
            }
        }
        /// <summary>
        /// Applys watermark to the specified image
        /// </summary>
        /// <param name="canvasImage">original image to apply watermark. May be null to use origin input file.</param>
        /// <param name="inputImageFile">input image file</param>
        public override void ApplyWatermark(ref Bitmap canvasImage, InputImageFile inputImageFile)
        {
            // With no canvas passed, the input file's image is drawn on directly and handed back
            // through the ref parameter.
            if (canvasImage == null)
            {
                canvasImage = (Bitmap)inputImageFile.Image;
            }
            using (Graphics graphics = Graphics.FromImage(canvasImage))
            {
                // Transparency becomes an alpha: 0 or less keeps 255, 25 gives 192 and 100 gives
                // 0. Values above 100 produce a negative alpha, which Color.FromArgb rejects with
                // an ArgumentException.
                int backgroundAlpha = 255;
                if (BackgroundTransparency > 0)
                {
                    backgroundAlpha = 255 - ((255 * BackgroundTransparency) / 100);
                }
                float fontSizeInPixels;
                PointF drawPoint;
                System.Drawing.RectangleF backgroundRect;
                // Measurement and drawing both use the text returned by Macros.PreprocessText, not
                // the raw Text, so the box is sized for what is actually drawn.
                string text = Macros.PreprocessText(Text, inputImageFile);
                // This call opens its own Graphics on the same canvas only to measure; it does not
                // draw.
                CalculateSizeAndPosition(text, canvasImage, out fontSizeInPixels, out drawPoint, out backgroundRect);

                // The StringFormat chosen here is the counterpart of the anchor X computed for the
                // same Alignment in CalculateSizeAndPosition.
                System.Drawing.StringFormat sft = new System.Drawing.StringFormat();
                switch (Alignment)
                {
                    case TextAlignment.Left:
                        sft.Alignment = System.Drawing.StringAlignment.Near;
                        break;
                    case TextAlignment.Center:
                        sft.Alignment = System.Drawing.StringAlignment.Center;
                        break;
                    case TextAlignment.Right:
                        sft.Alignment = System.Drawing.StringAlignment.Far;
                        break;
                }
                graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                graphics.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.HighQuality;

                // The outline is traced clockwise from the top edge, with a line for each side and
                // a quarter arc in a 2 * Radius square at each corner. A corner whose two box
                // edges lie exactly on the image border gets no arc, and the lines run on into
                // that corner, leaving it square. The border cases are Left or Top equal to 0,
                // Right equal to the image width, and Bottom equal to the image height.
                if (Radius > 0)
                {
                    GraphicsPath path = new GraphicsPath();
                    // Top edge, shortened by Radius at each end that will get an arc.
                    path.AddLine(
                        backgroundRect.X + (((backgroundRect.Left == 0) || (backgroundRect.Top == 0)) ? 0 : Radius),
                        backgroundRect.Y,
                        backgroundRect.Right - ((backgroundRect.Right == canvasImage.Width) || (backgroundRect.Top == 0) ? 0 : Radius),
                        backgroundRect.Y);
                    if ((backgroundRect.Right != canvasImage.Width) && (backgroundRect.Top != 0))
                    {
                        // The top-right arc starts at 270 degrees and sweeps 90, turning from the
                        // top edge onto the right edge.
                        path.AddArc(
                            backgroundRect.Right - (Radius * 2), backgroundRect.Y,
                            Radius * 2, Radius * 2,
                            270, 90);
                    }
                    // Right edge, shortened at an end only when that corner is rounded.
                    path.AddLine(
                        backgroundRect.Right, backgroundRect.Y + ((backgroundRect.Right == canvasImage.Width || backgroundRect.Top == 0) ? 0 : Radius),
                        backgroundRect.Right, backgroundRect.Bottom - ((backgroundRect.Right == canvasImage.Width || backgroundRect.Bottom == canvasImage.Height) ? 0 : Radius));
                    if ((backgroundRect.Right != canvasImage.Width) && (backgroundRect.Bottom != canvasImage.Height))
                    {
                        // The bottom-right arc runs from 0 to 90 degrees, from the right edge onto
                        // the bottom edge.
                        path.AddArc(
                            backgroundRect.Right - (Radius * 2), backgroundRect.Bottom - (Radius * 2),
                            Radius * 2, Radius * 2,
                            0, 90);
                    }
                    // Bottom edge, drawn from right to left so the figure stays continuous.
                    path.AddLine(
                        backgroundRect.Right - ((backgroundRect.Right == canvasImage.Width || backgroundRect.Bottom == canvasImage.Height) ? 0 : Radius),
                        backgroundRect.Bottom,
                        backgroundRect.X + ((backgroundRect.Left == 0 || backgroundRect.Bottom == canvasImage.Height) ? 0 : Radius),
                        backgroundRect.Bottom);
                    if ((backgroundRect.Left != 0) && (backgroundRect.Bottom != canvasImage.Height))
                    {
                        // The bottom-left arc runs from 90 to 180 degrees, from the bottom edge
                        // onto the left edge.
                        path.AddArc(
                            backgroundRect.X, backgroundRect.Bottom - (Radius * 2),
                            Radius * 2, Radius * 2,
                            90, 90);
                    }
                    // Left edge, drawn upward toward the top-left corner.
                    path.AddLine(backgroundRect.X, backgroundRect.Bottom - ((backgroundRect.Left == 0 || backgroundRect.Bottom == canvasImage.Height) ? 0 : Radius),
                                 backgroundRect.X, backgroundRect.Y + ((backgroundRect.Left == 0 || backgroundRect.Top == 0) ? 0 : Radius));
                    if ((backgroundRect.Left != 0) && (backgroundRect.Top != 0))
                    {
                        // The top-left arc runs from 180 to 270 degrees and ends where the top
                        // line started.
                        path.AddArc(
                            backgroundRect.X, backgroundRect.Y,
                            (Radius * 2), Radius * 2,
                            180, 90);
                    }
                    // Closing the figure joins the last point back to the start of the top edge,
                    // whether or not the top-left arc was added.
                    path.CloseFigure();
                    // Antialiasing smooths the curved fill; text quality is set separately through
                    // TextRenderingHint below.
                    graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
                    graphics.FillPath(new SolidBrush(Color.FromArgb(backgroundAlpha, BackgroundColor)), path);
                    path.Dispose();
                }
                else
                {
                    // Without a radius, the same color and alpha fill the plain box.
                    graphics.FillRectangle(new SolidBrush(Color.FromArgb(backgroundAlpha, BackgroundColor)), backgroundRect);
                }

                // Antialiased text uses ClearTypeGridFit below 19 pixels and AntiAliasGridFit from
                // 19 pixels up; otherwise glyphs are drawn with one bit per pixel.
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
                    // The text color keeps its own alpha; BackgroundTransparency affects only the
                    // box.
                    graphics.DrawString(text, watermarkerFont,
                                        new SolidBrush(TextColor),
                                        drawPoint.X, drawPoint.Y, sft);
                }
            }
        }
        /// <summary>
        /// Returns true if preset is configured with correct data
        /// </summary>
        /// <param name="errorInfo">Returnes information about error</param>
        public override bool IsValid(out string errorInfo)
        {
            // Only the raw Text is checked, before macro expansion; null and empty both fail with
            // the message below.
            errorInfo = null;
            if (string.IsNullOrEmpty(Text))
            {
                errorInfo = "Please enter the watermark text.";
                return false;
            }
            return true;
        }

        /// <summary>
        /// Sets text color from ARGB color.
        /// </summary>
        /// <param name="a">Alpha component value</param>
        /// <param name="r">Red component value</param>
        /// <param name="g">Green component value</param>
        /// <param name="b">Blue component value</param>
        public void SetTextColor(int a, int r, int g, int b)
        {
            // Color.FromArgb throws ArgumentException if any component is outside 0 to 255.
            _textColor = Color.FromArgb(a, r, g, b);
        }
        /// <summary>
        /// Sets background color from ARGB color.
        /// </summary>
        /// <param name="a">Alpha component value</param>
        /// <param name="r">Red component value</param>
        /// <param name="g">Green component value</param>
        /// <param name="b">Blue component value</param>
        public void SetBackgroundColor(int a, int r, int g, int b)
        {
            // The alpha given here does not reach the drawing, because ApplyWatermark rebuilds the
            // color with the alpha computed from BackgroundTransparency.
            _backgroundColor = Color.FromArgb(a, r, g, b);
        }

    }
}
