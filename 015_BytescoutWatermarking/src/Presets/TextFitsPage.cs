/*
 * Draws text scaled to fill the image area inside the margins, either as flat semi-transparent
 * coloured text or as an embossed effect filled with the image itself. ApplyWatermark expands
 * macros in Text. CalculateTextLayout measures that text at 5 pixels, scales the size linearly to
 * the layout width or height, and shrinks it once more if the wrapped text is too tall. It returns
 * the size and the top-centre point of the text block. It also stores the layout width in
 * _layoutWidth, which ApplyWatermark reads afterwards to build the drawing rectangle, so the two
 * must run in that order on each call.
 */
using System.Drawing;
using System.Drawing.Text;
using System.Drawing.Drawing2D;


namespace Bytescout.Watermarking.Presets
{
    public class TextFitsPage : WatermarkBase
    {
        #region Private Vars

        /// <summary>
        /// Only the name and style of this font are used; the size is always computed from the
        /// image in CalculateTextLayout.
        /// </summary>
        private WatermarkFont _font = new WatermarkFont("Arial", FontStyle.Bold, FontSizeType.Percents, 2);
        private Color _textColor = Color.Blue;
        private string _text;
        /// <summary>
        /// Applies only to flat text: 75 gives alpha 255 - 19125/100 = 64. Embossed text ignores
        /// it.
        /// </summary>
        private int _transparency = 75;
        private bool _antialiasedText = true;
        private WatermarkMargins _margins = new WatermarkMargins(10, 10, 10, 10);
        /// <summary>
        /// When true, TextColor, Transparency and AntialiasedText have no effect; the text is
        /// filled with a copy of the image, framed by light and dark offset shadows.
        /// </summary>
        private bool _embossedText = false;
        /// <summary>
        /// Written by CalculateTextLayout and read by ApplyWatermark as the width of the drawing
        /// rectangle, so it holds the value for the image laid out most recently.
        /// </summary>
        private int _layoutWidth;

        #endregion

        #region Public Properties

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
                this._font = value ?? new WatermarkFont("Arial", FontStyle.Bold, FontSizeType.Percents, 2);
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

        public int Transparency
        {
            get
            {
                return this._transparency;
            }
            set
            {
                this._transparency = value;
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

        public bool EmbossedText
        {
            get
            {
                return this._embossedText;
            }
            set
            {
                this._embossedText = value;
            }
        }

        #endregion

        #region Constructors

        public TextFitsPage()
        {
        }

        public TextFitsPage(string text)
        {
            this._text = text;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Returns the pixel font size and the point at the horizontal centre and top of the text
        /// block. Text is wrapped at the layout width both when measuring and, in ApplyWatermark,
        /// when drawing, so the computed size matches the drawn result.
        /// </summary>
        private void CalculateTextLayout(string text, Image image, out float fontSize, out PointF position)
        {
            position = new PointF();
            using (Graphics graphics = Graphics.FromImage(image))
            {
                StringFormat format = StringFormat.GenericTypographic;
                format.Alignment = System.Drawing.StringAlignment.Center;
                format.LineAlignment = System.Drawing.StringAlignment.Center;

                int marginLeft;
                int marginTop;
                int marginRight;
                int marginBottom;
                // Any unit other than Pixels is treated as a percentage: left and right of the
                // image width, top and bottom of its height.
                if (Margins.Units == WatermarkMarginUnits.Pixels)
                {
                    marginLeft = Margins.Left;
                    marginTop = Margins.Top;
                    marginRight = Margins.Right;
                    marginBottom = Margins.Bottom;
                }
                else
                {
                    marginLeft = (int)((float)image.Width / 100 * Margins.Left);
                    marginTop = (int)((float)image.Height / 100 * Margins.Top);
                    marginRight = (int)((float)image.Width / 100 * Margins.Right);
                    marginBottom = (int)((float)image.Height / 100 * Margins.Bottom);
                }
                // The layout rectangle is the image minus the margins: 800 by 600 with 10 pixel
                // margins gives 780 by 580, starting at (10, 10).
                RectangleF layoutRectangle = new RectangleF();
                layoutRectangle.X = marginLeft;
                layoutRectangle.Y = marginTop;
                layoutRectangle.Width = image.Width - marginLeft - marginRight;
                layoutRectangle.Height = image.Height - marginTop - marginBottom;
                _layoutWidth = (int)layoutRectangle.Width;

                Font font = new Font(this.Font.Name, 5, this.Font.Style, GraphicsUnit.Pixel);
                // A 5 pixel sample measured with the layout width as its wrap limit gives a
                // reference size that is scaled up linearly below.
                SizeF sizeMin = graphics.MeasureString(text, font, (int)layoutRectangle.Width, format);

                // Scaling follows the longer side of the sample: if the 5 pixel text measures 130
                // by 20, the size becomes 5 * 780 / 130 = 30 pixels.
                if (sizeMin.Width > sizeMin.Height)
                    fontSize = 5 * layoutRectangle.Width / sizeMin.Width;
                else
                    fontSize = 5 * layoutRectangle.Height / sizeMin.Height;

                if (fontSize < 1)
                    fontSize = 1;

                Font newFont = new Font(this.Font.Name, fontSize, this.Font.Style, GraphicsUnit.Pixel);
                SizeF sizeMax = graphics.MeasureString(text, newFont, (int)layoutRectangle.Width, format);
                // Scaling by width can leave wrapped text taller than the layout, so one
                // proportional reduction follows; a measured 700 against 580 turns 30 into about
                // 24.9. The text is then measured again so it can be centred.
                if (sizeMax.Height > layoutRectangle.Height)
                {
                    fontSize = fontSize * layoutRectangle.Height / sizeMax.Height;

                    newFont.Dispose();
                    newFont = new Font(this.Font.Name, fontSize, this.Font.Style, GraphicsUnit.Pixel);
                    sizeMax = graphics.MeasureString(text, newFont, (int)layoutRectangle.Width, format);
                }

                position.X = layoutRectangle.X + layoutRectangle.Width / 2;
                // Y is the top of a vertically centred block, which ApplyWatermark draws with top
                // line alignment.
                position.Y = layoutRectangle.Y + layoutRectangle.Height / 2 - sizeMax.Height / 2;

                font.Dispose();
                newFont.Dispose();
            }
        }
        #endregion

        #region WatermarkBase Members

        public override void ApplyWatermark(ref Bitmap canvasImage, InputImageFile inputImageFile)
        {
            // A null canvas becomes the input file's own image, which must be a Bitmap, and is
            // drawn on directly.
            if (canvasImage == null)
                canvasImage = (Bitmap)inputImageFile.Image;

            TextureBrush texture = null;
            // The copy is taken before any drawing, so the embossed text shows the untouched
            // pixels; the brush's origin at 0,0 keeps that copy aligned with the canvas.
            if (EmbossedText)
                texture = new TextureBrush((Image)canvasImage.Clone());

            using (Graphics graphics = Graphics.FromImage(canvasImage))
            {
                float fontSize;
                PointF position;
                int alpha = 255;
                if (Transparency > 0)
                    alpha = 255 - ((255 * Transparency) / 100);

                string textForRendering = Macros.PreprocessText(Text, inputImageFile);
                CalculateTextLayout(textForRendering, canvasImage, out fontSize, out position);

                // Near line alignment matches position.Y being the top of the block rather than
                // its centre.
                StringFormat format = StringFormat.GenericTypographic;
                format.Alignment = System.Drawing.StringAlignment.Center;
                format.LineAlignment = System.Drawing.StringAlignment.Near;

                // Setup quality
                graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
                graphics.PixelOffsetMode = PixelOffsetMode.HighQuality;

                if (!EmbossedText)
                {
                    if (AntialiasedText)
                        graphics.TextRenderingHint = fontSize < 19 ? System.Drawing.Text.TextRenderingHint.ClearTypeGridFit : System.Drawing.Text.TextRenderingHint.AntiAliasGridFit;
                    else
                        graphics.TextRenderingHint = System.Drawing.Text.TextRenderingHint.SingleBitPerPixelGridFit;

                    // The rectangle starts half the layout width left of position.X, back at the
                    // left margin. It spans the layout width, so wrapping matches the measurement,
                    // and runs down to the bottom of the image.
                    using (Font font = new Font(this.Font.Name, fontSize, this.Font.Style, GraphicsUnit.Pixel))
                    graphics.DrawString(textForRendering,
                        font,
                        new SolidBrush(Color.FromArgb(alpha, this.TextColor)),
                        new RectangleF(position.X - _layoutWidth / 2f, position.Y, _layoutWidth, canvasImage.Height - position.Y),
                        format);
                }
                else
                {
                    graphics.SmoothingMode = SmoothingMode.HighQuality;
                    using (GraphicsPath path = new GraphicsPath())
                    using (Font font = new Font(this.Font.Name, fontSize, this.Font.Style, GraphicsUnit.Pixel))
                    {
                        // The text becomes an outline path at the same size and in the same
                        // rectangle, so it can be filled three times.
                        path.AddString(textForRendering,
                                font.FontFamily,
                                (int)font.Style,
                                font.Size,
                                new RectangleF(position.X - _layoutWidth / 2f, position.Y, _layoutWidth, canvasImage.Height - position.Y),
                                format);

                        // A white copy shifted 2 pixels up-left and a black copy shifted 2 pixels
                        // down-right, both at alpha 64, are filled first as highlight and shadow.
                        using (GraphicsPath path1 = (GraphicsPath)path.Clone())
                        {
                            Matrix matrix = new Matrix();
                            matrix.Translate(-2, -2);
                            path1.Transform(matrix);
                            using (SolidBrush brush = new SolidBrush(Color.FromArgb(64, Color.White)))
                            {
                                graphics.FillPath(brush, path1);
                            }
                        }

                        using (GraphicsPath path1 = (GraphicsPath)path.Clone())
                        {
                            Matrix matrix = new Matrix();
                            matrix.Translate(2, 2);
                            path1.Transform(matrix);
                            using (SolidBrush brush = new SolidBrush(Color.FromArgb(64, Color.Black)))
                            {
                                graphics.FillPath(brush, path1);
                            }
                        }
                        // Filling the unshifted path with the image texture last covers the
                        // overlap of both shadows with the original pixels, leaving only their
                        // offset rims visible.
                        graphics.FillPath(texture, path);
                    }
                }
            }

            // The texture exists only in embossed mode and is released after the Graphics has
            // finished with it.
            if (texture != null)
            {
                texture.Image.Dispose();
                texture.Dispose();
            }
        }

        public override bool IsValid(out string errorInfo)
        {
            errorInfo = null;

            // Null or empty Text fails and returns a message for the user; any other text is
            // accepted.
            if (string.IsNullOrEmpty(this.Text))
            {
                errorInfo = ("Please enter text for \"Text Fits Page\" watermark.");
                return false;
            }
            else
            {
                return true;
            }
        }

        #endregion
    }
}
