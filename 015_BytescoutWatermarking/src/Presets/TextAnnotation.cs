/*
 * Draws a text label on a filled background box onto an image, with square or rounded corners.
 * ApplyWatermark expands macros in Text through Macros.PreprocessText. CalculateLayout then
 * measures that text at a pixel font size, sizes the box as text plus padding, and places it by
 * one of nine placements inside the margins or by absolute coordinates. It also returns the anchor
 * point for the text. ApplyWatermark fills the box with the background colour at an alpha derived
 * from BackgroundTransparency and draws the text at that anchor, using a StringFormat that matches
 * Alignment.
 */
using System;
using System.Drawing;
using System.Drawing.Text;
using System.Drawing.Drawing2D;


namespace Bytescout.Watermarking.Presets
{
    public class TextAnnotation : WatermarkBase
    {
        #region Private Vars

        /// <summary>
        /// Default font is Arial regular, sized as 2 percent of the image height; the Font setter
        /// restores this same value when given null.
        /// </summary>
        private WatermarkFont _font = new WatermarkFont("Arial", FontStyle.Regular, FontSizeType.Percents, 2);
        private Color _textColor = Color.Blue;
        private string _text;
        private Color _backgroundColor = Color.Black;
        /// <summary>
        /// Percentage from 0 to 100; the default 25 gives a background alpha of 192 in
        /// ApplyWatermark.
        /// </summary>
        private int _backgroundTransparency = 25;
        private bool _antialiasedText = true;
        /// <summary>
        /// Corner radius in pixels; a value of 0 or below makes ApplyWatermark fill a plain
        /// rectangle instead of a rounded path.
        /// </summary>
        private int _radius = 10;
        /// <summary>
        /// Not initialised, so it holds the enum's default value until assigned.
        /// </summary>
        private TextAlignment _alignment;
        /// <summary>
        /// Chooses which of the nine anchor positions CalculateLayout gives the box, unless
        /// UseAbsolutePositioning is true.
        /// </summary>
        private WatermarkPlacement _placement = WatermarkPlacement.BottomRight;
        private WatermarkMargins _margins = new WatermarkMargins(10, 10, 10, 10);
        private WatermarkPadding _padding = new WatermarkPadding(10, 10, 10, 10);

        /// <summary>
        /// When true, AbsoluteX and AbsoluteY replace the Placement result, and Margins no longer
        /// affect where the box goes.
        /// </summary>
        private bool _useAbsolutePositioning = false;
        /// <summary>
        /// Only Pixels is tested for; any other value makes CalculateLayout read AbsoluteX and
        /// AbsoluteY as percentages of the image width and height.
        /// </summary>
        private AbsoluteCoordinateUnits _absoluteCoordinateUnits;
        private float _absoluteX = 0;
        private float _absoluteY = 0;

        #endregion

        #region Public Properties

        public WatermarkPlacement Placement
        {
            get
            {
                return this._placement;
            }
            set
            {
                this._placement = value;
            }
        }

        public WatermarkMargins Margins
        {
            get
            {
                return this._margins;
            }
            set
            {
                this._margins = value;
            }
        }

        public string Text
        {
            get
            {
                return this._text;
            }
            set
            {
                this._text = value;
            }
        }

        public WatermarkFont Font
        {
            get
            {
                return this._font;
            }
            set
            {
                // Null is replaced by a fresh default font, so CalculateLayout and ApplyWatermark
                // can read Font.Name, Size and Style without a null check.
                this._font = value ?? new WatermarkFont("Arial", FontStyle.Regular, FontSizeType.Percents, 2);
            }
        }

        public Color TextColor
        {
            get
            {
                return this._textColor;
            }
            set
            {
                this._textColor = value;
            }
        }

        public TextAlignment Alignment
        {
            get
            {
                return this._alignment;
            }
            set
            {
                this._alignment = value;
            }
        }

        public Color BackgroundColor
        {
            get
            {
                return this._backgroundColor;
            }
            set
            {
                this._backgroundColor = value;
            }
        }

        public int BackgroundTransparency
        {
            get
            {
                return this._backgroundTransparency;
            }
            set
            {
                this._backgroundTransparency = value;
            }
        }

        public bool AntialiasedText
        {
            get
            {
                return this._antialiasedText;
            }
            set
            {
                this._antialiasedText = value;
            }
        }

        public WatermarkPadding Padding
        {
            get
            {
                return this._padding;
            }
            set
            {
                this._padding = value;
            }
        }

        public int Radius
        {
            get
            {
                return this._radius;
            }
            set
            {
                this._radius = value;
            }
        }

        public bool UseAbsolutePositioning
        {
            get
            {
                return this._useAbsolutePositioning;
            }
            set
            {
                this._useAbsolutePositioning = value;
            }
        }

        public AbsoluteCoordinateUnits AbsoluteCoordinateUnits
        {
            get
            {
                return this._absoluteCoordinateUnits;
            }
            set
            {
                this._absoluteCoordinateUnits = value;
            }
        }

        public float AbsoluteX
        {
            get
            {
                return this._absoluteX;
            }
            set
            {
                this._absoluteX = value;
            }
        }

        public float AbsoluteY
        {
            get
            {
                return this._absoluteY;
            }
            set
            {
                this._absoluteY = value;
            }
        }

        #endregion

        #region Constructors

        public TextAnnotation()
        {
        }

        /// <summary>
        /// Text may contain macros; they are expanded for each image only when ApplyWatermark runs.
        /// </summary>
        public TextAnnotation(string text)
        {
            _text = text;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Produces three results for one render: the pixel font size, the background box
        /// rectangle, and the anchor point for DrawString, whose X means start, centre or end of
        /// the text depending on Alignment. It opens its own Graphics on the image only for
        /// measuring. It must receive the already expanded text, so that the box matches what is
        /// drawn.
        /// </summary>
        private void CalculateLayout(string text, Image image, out float fontSize, out PointF position, out RectangleF area)
        {
            int marginLeft;
            int marginTop;
            int marginRight;
            int marginBottom;
            // Any unit other than Percents is read as pixels. For percents, left and right scale
            // by the image width and top and bottom by its height, so 10 percent of an 800 pixel
            // wide image gives an 80 pixel left margin.
            switch (Margins.Units)
            {
                default:
                    marginLeft = Margins.Left;
                    marginTop = Margins.Top;
                    marginRight = Margins.Right;
                    marginBottom = Margins.Bottom;
                    break;
                case WatermarkMarginUnits.Percents:
                    marginLeft = (int)((float)image.Width / 100 * Margins.Left);
                    marginTop = (int)((float)image.Height / 100 * Margins.Top);
                    marginRight = (int)((float)image.Width / 100 * Margins.Right);
                    marginBottom = (int)((float)image.Height / 100 * Margins.Bottom);
                    break;
            }

            position = new PointF();
            using (Graphics graphics = Graphics.FromImage(image))
            {
                if (Font.SizeType == FontSizeType.Percents)
                {
                    // Percent size is taken from the image height and rounded: a 600 pixel tall
                    // image at size 2 gives 12 pixels.
                    fontSize = (float)System.Math.Round((double)image.Height / 100 * Font.Size);
                    if (fontSize < 8)
                        fontSize = 7;
                }
                else
                {
                    // Point sizes convert to pixels at 96 per inch over 72 points per inch, so 12
                    // points gives 16 pixels; results below 1 are raised to 1.
                    fontSize = (float)System.Math.Round((double)Font.Size * 96 / 72);
                    if (fontSize < 1)
                        fontSize = 1;
                }

                SizeF textSizePx;
                // The font is built in pixel units so the measurement matches the later
                // DrawString, which uses the same name, size, style and unit.
                using (Font any = new Font(Font.Name, fontSize, Font.Style, GraphicsUnit.Pixel))
                    textSizePx = graphics.MeasureString(text, any);

                // Box size is the measured text plus padding on each side; X and Y start at 0 and
                // are set by the placement switch below.
                area = new RectangleF(0, 0, Padding.Left + textSizePx.Width + Padding.Right, Padding.Top + textSizePx.Height + Padding.Bottom);

                // Centre placements use integer division of the image width, so an 801 pixel image
                // with a 200 pixel box gets X = 400 - 100 = 300. Right and bottom placements
                // subtract the margin and the box size: width 800, margin 10 and box width 200
                // give X = 590.
                switch (Placement)
                {
                    case WatermarkPlacement.TopLeft:
                        area.X = marginLeft;
                        area.Y = marginTop;
                        break;

                    case WatermarkPlacement.TopCenter:
                        area.X = image.Width / 2 - area.Width / 2;
                        area.Y = marginTop;
                        break;

                    case WatermarkPlacement.TopRight:
                        area.X = image.Width - marginRight - area.Width;
                        area.Y = marginTop;
                        break;

                    case WatermarkPlacement.MiddleLeft:
                        area.X = marginLeft;
                        area.Y = image.Height / 2 - area.Height / 2;
                        break;

                    case WatermarkPlacement.MiddleCenter:
                        area.X = image.Width / 2 - area.Width / 2;
                        area.Y = image.Height / 2 - area.Height / 2;
                        break;

                    case WatermarkPlacement.MiddleRight:
                        area.X = image.Width - marginRight - area.Width;
                        area.Y = image.Height / 2 - area.Height / 2;
                        break;

                    case WatermarkPlacement.BottomLeft:
                        area.X = marginLeft;
                        area.Y = image.Height - marginBottom - area.Height;
                        break;

                    case WatermarkPlacement.BottomCenter:
                        area.X = image.Width / 2 - area.Width / 2;
                        area.Y = image.Height - marginBottom - area.Height;
                        break;

                    case WatermarkPlacement.BottomRight:
                        area.X = image.Width - marginRight - area.Width;
                        area.Y = image.Height - marginBottom - area.Height;
                        break;
                }

                // Absolute coordinates overwrite X and Y from the placement and leave the box size
                // unchanged; in percent units, AbsoluteX 50 on an 800 pixel image gives X = 400.
                if (UseAbsolutePositioning)
                {
                    if (AbsoluteCoordinateUnits == AbsoluteCoordinateUnits.Pixels)
                    {
                        area.X = AbsoluteX;
                        area.Y = AbsoluteY;
                    }
                    else
                    {
                        area.X = image.Width * AbsoluteX / 100;
                        area.Y = image.Height * AbsoluteY / 100;
                    }
                }

                // The anchor must agree with the StringFormat set in ApplyWatermark. Near draws
                // from the anchor, Center centres on it and Far ends at it, so each case points at
                // the left edge, the middle or the right edge of the text inside the padded box.
                switch (Alignment)
                {
                    case TextAlignment.Left:
                        position.X = area.X + Padding.Left;
                        break;
                    case TextAlignment.Center:
                        position.X = area.X + Padding.Left + textSizePx.Width / 2;
                        break;
                    case TextAlignment.Right:
                        position.X = area.X + Padding.Left + textSizePx.Width;
                        break;
                }
                // The text top is always the box top plus the top padding, whatever the alignment.
                position.Y = area.Y + Padding.Top;
            }
        }

        #endregion

        #region WatermarkBase Members

        /// <summary>
        /// When canvasImage is null it becomes the input file's own image, which must be a Bitmap
        /// for the cast to succeed; all drawing then happens directly on that image.
        /// </summary>
        public override void ApplyWatermark(ref Bitmap canvasImage, InputImageFile inputImageFile)
        {
            if (canvasImage == null)
                canvasImage = (Bitmap)inputImageFile.Image;

            using (Graphics graphics = Graphics.FromImage(canvasImage))
            {
                float fontSize;
                PointF position;
                RectangleF area;
                int bgAlpha = 255;
                // Integer arithmetic turns the percentage into an alpha: 25 gives 255 - 6375/100 =
                // 255 - 63 = 192, and 100 gives 0. Values outside 0 to 100 give an alpha outside 0
                // to 255, which Color.FromArgb rejects with an exception.
                if (BackgroundTransparency > 0)
                    bgAlpha = 255 - ((255 * BackgroundTransparency) / 100);

                // Macros are expanded before layout so the box is measured around the final text.
                string textForRendering = Macros.PreprocessText(Text, inputImageFile);
                CalculateLayout(textForRendering, canvasImage, out fontSize, out position, out area);

                // Create alignment format
                StringFormat format = new StringFormat();
                // Must stay in step with the anchor chosen at the end of CalculateLayout; changing
                // one without the other moves the text out of its box.
                switch (this.Alignment)
                {
                    case TextAlignment.Left:
                        format.Alignment = System.Drawing.StringAlignment.Near;
                        break;
                    case TextAlignment.Right:
                        format.Alignment = System.Drawing.StringAlignment.Far;
                        break;
                    case TextAlignment.Center:
                        format.Alignment = System.Drawing.StringAlignment.Center;
                        break;
                }

                // Setup quality
                graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
                graphics.PixelOffsetMode = PixelOffsetMode.HighQuality;

                // The path is traced clockwise from the top edge, and each arc sits in a square of
                // side 2 * Radius. A corner is rounded only when neither of its edges lies on the
                // image border: left or top at 0, right at the image width, bottom at the image
                // height. A corner on the border stays square, and the lines beside it run to the
                // box corner instead of stopping Radius short.
                if (this.Radius > 0)
                {
                    using (GraphicsPath path = new GraphicsPath())
                    {
                        // top line
                        path.AddLine(area.X + ((area.Left == 0 || area.Top == 0) ? 0 : this.Radius), area.Y,
                            area.Right - ((area.Right == canvasImage.Width || area.Top == 0) ? 0 : this.Radius), area.Y);

                        // top right corner
                        if (area.Right != canvasImage.Width && area.Top != 0)
                            path.AddArc(area.Right - this.Radius * 2, area.Y, this.Radius * 2, this.Radius * 2, 270, 90);

                        // right line
                        path.AddLine(area.Right, area.Y + ((area.Right == canvasImage.Width || area.Top == 0) ? 0 : this.Radius),
                            area.Right, area.Bottom - ((area.Right == canvasImage.Width || area.Bottom == canvasImage.Height) ? 0 : this.Radius));

                        // right bottom corner
                        if (area.Right != canvasImage.Width && area.Bottom != canvasImage.Height)
                            path.AddArc(area.Right - this.Radius * 2, area.Bottom - this.Radius * 2, this.Radius * 2, this.Radius * 2, 0, 90);

                        // bottom line
                        path.AddLine(area.Right - ((area.Right == canvasImage.Width || area.Bottom == canvasImage.Height) ? 0 : this.Radius), area.Bottom,
                            area.X + ((area.Left == 0 || area.Bottom == canvasImage.Height) ? 0 : this.Radius), area.Bottom);

                        // bottom left corner
                        if (area.Left != 0 && area.Bottom != canvasImage.Height)
                            path.AddArc(area.X, area.Bottom - this.Radius * 2, this.Radius * 2, this.Radius * 2, 90, 90);

                        // left line
                        path.AddLine(area.X, area.Bottom - ((area.Left == 0 || area.Bottom == canvasImage.Height) ? 0 : this.Radius),
                            area.X, area.Y + ((area.Left == 0 || area.Top == 0) ? 0 : this.Radius));

                        // left top corner
                        if (area.Left != 0 && area.Top != 0)
                            path.AddArc(area.X, area.Y, this.Radius * 2, this.Radius * 2, 180, 90);

                        // Closing joins the end of the left line back to the start of the top
                        // line, giving one closed shape for FillPath.
                        path.CloseFigure();

                        // draw rounded rect
                        graphics.SmoothingMode = SmoothingMode.AntiAlias;
                        // Anti-aliasing smooths the arcs; the background colour keeps only its
                        // RGB, because its alpha is replaced by the value from
                        // BackgroundTransparency.
                        graphics.FillPath(new SolidBrush(Color.FromArgb(bgAlpha, this.BackgroundColor)), path);
                    }
                }
                else
                {
                    graphics.FillRectangle(new SolidBrush(Color.FromArgb(bgAlpha, this.BackgroundColor)), area);
                }

                // With anti-aliasing on, ClearType grid fitting is used below 19 pixels and
                // greyscale anti-aliasing from 19 pixels up; with it off, text is drawn one bit
                // per pixel.
                if (AntialiasedText)
                    graphics.TextRenderingHint = fontSize < 19 ? System.Drawing.Text.TextRenderingHint.ClearTypeGridFit : System.Drawing.Text.TextRenderingHint.AntiAliasGridFit;
                else
                    graphics.TextRenderingHint = System.Drawing.Text.TextRenderingHint.SingleBitPerPixelGridFit;

                // The font is recreated with the same name, pixel size, style and unit used for
                // measuring, so the drawn text fills the box computed in CalculateLayout.
                using (Font font = new Font(Font.Name, fontSize, Font.Style, GraphicsUnit.Pixel))
                graphics.DrawString(textForRendering,
                    font,
                    new SolidBrush(this.TextColor),
                    position.X,
                    position.Y,
                    format);
            }
        }

        public override bool IsValid(out string errorInfo)
        {
            errorInfo = null;

            // Null or empty Text fails and returns a message for the user; any other text is
            // accepted.
            if (string.IsNullOrEmpty(this.Text))
            {
                errorInfo = ("Please enter text for \"Rectangle With Text\" watermark.");
                return false;
            }
            else
            {
                return true;
            }
        }

        #endregion

        /// <summary>
        /// The components go straight to Color.FromArgb, which throws for any value outside 0 to
        /// 255.
        /// </summary>
        public void SetTextColor(int a, int r, int g, int b)
        {
            this._textColor = Color.FromArgb(a, r, g, b);
        }

        /// <summary>
        /// The alpha given here has no effect on drawing, because ApplyWatermark rebuilds the
        /// colour from its RGB with the alpha from BackgroundTransparency.
        /// </summary>
        public void SetBackgroundColor(int a, int r, int g, int b)
        {
            this._backgroundColor = Color.FromArgb(a, r, g, b);
        }
    }
}
