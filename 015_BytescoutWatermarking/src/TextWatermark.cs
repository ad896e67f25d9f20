/*
 * Draws a text watermark onto a bitmap with GDI+. ApplyWatermark expands macros in Text and calls
 * CalculateSizeAndPosition, which gives a font size in pixels, a bounding rectangle and an anchor
 * point. It then draws with a brush whose alpha comes from Transparency: into the rectangle, or
 * from the translated and rotated anchor when Angle is set. Placement picks the region of the
 * image, and Alignment picks which edge or the centre of the text the anchor marks. Each method
 * opens and disposes its own Graphics, so transforms applied while measuring never reach the
 * drawing.
 */
namespace Bytescout.Watermarking
{
    using System;
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using System.Drawing.Imaging;
    using System.Drawing.Text;
    using System.Resources;

    public class TextWatermark : WatermarkBase
    {
        private string watermarkText = string.Empty;
        /// <summary>
        /// The default font uses regular style and is sized at 2 percent of the image height. The
        /// Font setter rebuilds the same default when given null.
        /// </summary>
        private WatermarkFont watermarkFont = new WatermarkFont(StringDecoder.DecodeString("뷭飯Ĉ䙷М↌녎핤뤠ỷ幙面䡻Ɑᅊ䁎ⱁ䅣⍈쁀폔沢ᝄẀᙳ涷덑媹១뽹侺煻疮\ud897뀎聤ࡢ㱩ጴꅷሸ空쩼\uaaaf溽혯縭➙悏軸淪彑昰ᱨ䃳闵슷睃ᙫ裉蹿鑷묙\uda58驭鷌븓\ued7d쭂\ue6fa䉜耾᱕蝗懘̙ւg⡚\ud61bⴘ", 63277), FontStyle.Regular, FontSizeType.Percents, 2F);
        private Color textColor = Color.Blue;
        private bool antialiasedText = true;
        private WatermarkPlacement placement = WatermarkPlacement.BottomRight;
        /// <summary>
        /// Margins are 10 on every side, read as pixels or as percents depending on their Units.
        /// </summary>
        private WatermarkMargins margins = new WatermarkMargins(10, 10, 10, 10);
        private TextAlignment alignment;
        /// <summary>
        /// Angle is in degrees and goes to Graphics.RotateTransform, so positive values turn
        /// clockwise on the y-down image.
        /// </summary>
        private int angle;
        /// <summary>
        /// Zero means fully opaque.
        /// </summary>
        private int transparency;
        private bool useAbsolutePositioning;
        private AbsoluteCoordinateUnits absoluteCoordinateUnits;
        private float absoluteX;
        private float absoluteY;

        /// <summary>
        /// Gets or sets the text rotation angle
        /// </summary>
        public int Angle
        {
            get { return angle; }
            set { this.angle = value; }
        }

        /// <summary>
        /// Gets or sets the watermark transparency (0-100)
        /// </summary>
        public int Transparency
        {
            get { return transparency; }
            set { this.transparency = value; }
        }

        /// <summary>
        /// Watermark placement on the image
        /// </summary>
        public WatermarkPlacement Placement
        {
            get { return placement; }
            set { placement = value; }
        }

        /// <summary>
        /// Text margins
        /// </summary>
        public WatermarkMargins Margins
        {
            get { return margins; }
            set { margins = value; }
        }

        /// <summary>
        /// Gets or sets the watermark text
        /// </summary>
        public string Text
        {
            get { return this.watermarkText; }
            set { this.watermarkText = value; }
        }

        /// <summary>
        /// Gets or sets the watermark font
        /// </summary>
        public WatermarkFont Font
        {
            get
            {
                return watermarkFont;
            }

            set
            {
                // Assigning null never leaves the field null, because the default font replaces
                // it.
                watermarkFont = value;
                if (watermarkFont == null)
                {
				    this.watermarkFont = new WatermarkFont(StringDecoder.DecodeString("뷭飯Ĉ䙷М↌녎핤뤠ỷ幙面䡻Ɑᅊ䁎ⱁ䅣⍈쁀폔沢ᝄẀᙳ涷덑媹១뽹侺煻疮\ud897뀎聤ࡢ㱩ጴꅷሸ空쩼\uaaaf溽혯縭➙悏軸淪彑昰ᱨ䃳闵슷睃ᙫ裉蹿鑷묙\uda58驭鷌븓\ued7d쭂\ue6fa䉜耾᱕蝗懘̙ւg⡚\ud61bⴘ", 63277), FontStyle.Regular, FontSizeType.Percents, 2F);
                }
            }
        }

        /// <summary>
        /// Gets or sets the text color
        /// </summary>
		public Color TextColor
		{
			get { return textColor; }
			set { this.textColor = value; }
		}

        /// <summary>
        /// Gets or sets the text alignment
        /// </summary>
        public TextAlignment Alignment
        {
            get { return this.alignment; }
            set { this.alignment = value; }
        }

        /// <summary>
        /// Gets or sets whether the text should be smoothed using anti-aliasing
        /// </summary>
        public bool AntialiasedText
        {
            get { return this.antialiasedText; }
            set { this.antialiasedText = value; }
        }

        /// <summary>
        /// Gets or sets whether watermark is placed using absolute coordinates or using relative coordinates
        /// </summary>
        public bool UseAbsolutePositioning
        {
            get { return this.useAbsolutePositioning; }
            set { this.useAbsolutePositioning = value; }
        }

        /// <summary>
        /// Gets or sets units for absolute positioning
        /// </summary>
        public AbsoluteCoordinateUnits AbsoluteCoordinateUnits
        {
            get { return this.absoluteCoordinateUnits; }
            set { this.absoluteCoordinateUnits = value; }
        }

        /// <summary>
        /// Gets or sets absolute X coordinate of the text placement point
        /// </summary>
        public float AbsoluteX
        {
            get { return this.absoluteX; }
            set { this.absoluteX = value; }
        }

        /// <summary>
        /// Gets or sets absolute Y coordinate of the text placement point
        /// </summary>
        public float AbsoluteY
        {
            get { return this.absoluteY; }
            set { this.absoluteY = value; }
        }

        /// <summary>
        /// Constructs new text watermark object
        /// </summary>
        public TextWatermark()
        {
        }

        /// <summary>
        /// Constructs new text watermark object with specified watermark text
        /// </summary>
        public TextWatermark(string text)
        {
            watermarkText = text;
        }

        /// <summary>
        /// Calculates size, bounds and position of the watermarked text
        /// </summary>
        /// <param name="text">Text to be watermarked</param>
        /// <param name="canvasImage">Currently watermarked image</param>
        /// <param name="fontSizeInPixels">Calculated font size in pixels</param>
        /// <param name="boundingRect">Bounding rectangle</param>
        /// <param name="drawPoint">Point to translate into</param>
        protected void CalculateSizeAndPosition(string text, Image canvasImage, out float fontSizeInPixels, out RectangleF boundingRect, out PointF drawPoint)
		{
            // rectF gathers the unrotated text box in image coordinates, with its left edge
            // derived from the anchor and the alignment.
            RectangleF rectF = new RectangleF();
            int margLeft = this.Margins.Left;
            int margTop = this.Margins.Top;
            int margRight = this.Margins.Right;
            int margBottom = this.Margins.Bottom;
            boundingRect = new RectangleF();
            drawPoint = new PointF();
            // Percent margins scale by width for left and right and by height for top and bottom.
            // On an 800 by 600 image a Left of 10 gives 80 px and a Top of 10 gives 60 px,
            // truncated to int.
            if (this.Margins.Units == WatermarkMarginUnits.Percents)
            {
                margLeft = (int)((float)canvasImage.Width / 100f * (float)this.Margins.Left);
                margTop = (int)((float)canvasImage.Height / 100f * (float)this.Margins.Top);
                margRight = (int)((float)canvasImage.Width / 100f * (float)this.Margins.Right);
                margBottom = (int)((float)canvasImage.Height / 100f * (float)this.Margins.Bottom);
            }

            Graphics graphics = Graphics.FromImage(canvasImage);

            try
            {
                if (this.Font.SizeType == FontSizeType.Percents)
                {
                    // On a 600 px high image a size of 2 gives 12 px. Any result below 8 becomes
                    // 7, so on a 300 px image 6 px turns into 7 px.
                    fontSizeInPixels = (float)Math.Round((double)((float)canvasImage.Height / 100f * this.Font.Size));
                    if (fontSizeInPixels < 8.0F)
                    {
                        fontSizeInPixels = 7F;
                    }
                }
                else
                {
                    // Points are converted at 96 px per inch, so 12 pt becomes 16 px. The result
                    // is at least 1 px.
                    fontSizeInPixels = (float)Math.Round((double)(this.Font.Size * 96f / 72f));
                    if (fontSizeInPixels < 1.0F)
                    {
                        fontSizeInPixels = 1F;
                    }
                }

                // The measuring font is built the same way as the drawing font in ApplyWatermark,
                // so the measured size matches the drawn text.
                Font font = new Font(this.Font.Name, fontSizeInPixels, Font.Style, GraphicsUnit.Pixel);
                SizeF sizeF;
                try
                {
                    // Passing the canvas width as the layout width wraps long text at the image
                    // width, so sizeF.Width never exceeds it.
                    sizeF = graphics.MeasureString(text, font, canvasImage.Width);
                }
                finally
                {
                    font.Dispose();
                }
                // drawPoint.X is where the text's aligned edge sits: its left edge for Left, its
                // centre for Center and its right edge for Right. Each branch then turns that into
                // the box's left edge in rectF.X. For example, Center with BottomRight, an 800 px
                // image, 200 px of text and a 10 px right margin gives drawPoint.X 690 and rectF.X
                // 590.
                switch (Alignment)
                {
                    case TextAlignment.Left:
                        switch (Placement)
                        {
                            case WatermarkPlacement.TopLeft:
                            case WatermarkPlacement.MiddleLeft:
                            case WatermarkPlacement.BottomLeft:
                                drawPoint.X = (float)margLeft;
                                break;
                            case WatermarkPlacement.TopCenter:
                            case WatermarkPlacement.MiddleCenter:
                            case WatermarkPlacement.BottomCenter:
                                // canvasImage.Width / 2 is integer division, so an odd width loses
                                // half a pixel here and in the other centre cases.
                                drawPoint.X = (float)(canvasImage.Width / 2) - sizeF.Width / 2f;
                                break;
                            case WatermarkPlacement.TopRight:
                            case WatermarkPlacement.MiddleRight:
                            case WatermarkPlacement.BottomRight:
                                drawPoint.X = (float)canvasImage.Width - sizeF.Width - (float)margRight;
                                break;
                        }
                        rectF.X = drawPoint.X;
                        break;
                    case TextAlignment.Center:
                        switch (Placement)
                        {
                            case WatermarkPlacement.TopLeft:
                            case WatermarkPlacement.MiddleLeft:
                            case WatermarkPlacement.BottomLeft:
                                drawPoint.X = (float)margLeft + sizeF.Width / 2f;
                                break;
                            case WatermarkPlacement.TopCenter:
                            case WatermarkPlacement.MiddleCenter:
                            case WatermarkPlacement.BottomCenter:
                                drawPoint.X = (float)(canvasImage.Width / 2);
                                break;
                            case WatermarkPlacement.TopRight:
                            case WatermarkPlacement.MiddleRight:
                            case WatermarkPlacement.BottomRight:
                                drawPoint.X = (float)canvasImage.Width - sizeF.Width / 2f - (float)margRight;
                                break;
                        }
                        rectF.X = drawPoint.X - sizeF.Width / 2f;
                        break;
                    case TextAlignment.Right:
                        switch (Placement)
                        {
                            case WatermarkPlacement.TopLeft:
                            case WatermarkPlacement.MiddleLeft:
                            case WatermarkPlacement.BottomLeft:
                                drawPoint.X = (float)margLeft + sizeF.Width;
                                break;
                            case WatermarkPlacement.TopCenter:
                            case WatermarkPlacement.MiddleCenter:
                            case WatermarkPlacement.BottomCenter:
                                drawPoint.X = (float)(canvasImage.Width / 2) + sizeF.Width / 2f;
                                break;
                            case WatermarkPlacement.TopRight:
                            case WatermarkPlacement.MiddleRight:
                            case WatermarkPlacement.BottomRight:
                                drawPoint.X = (float)(canvasImage.Width - margRight);
                                break;
                        }
                        rectF.X = drawPoint.X - sizeF.Width;
                        break;
                }

                // The vertical anchor is always the top of the text box, whatever the alignment.
                // Middle centres it with height/2 minus half the text height, and Bottom leaves
                // the bottom margin below it.
                switch (Placement)
                {
                    case WatermarkPlacement.TopLeft:
                    case WatermarkPlacement.TopCenter:
                    case WatermarkPlacement.TopRight:
                        drawPoint.Y = (float) margTop;
                        break;
                    case WatermarkPlacement.MiddleLeft:
                    case WatermarkPlacement.MiddleCenter:
                    case WatermarkPlacement.MiddleRight:
                        drawPoint.Y = (float) (canvasImage.Height/2) - sizeF.Height/2f;
                        break;
                    case WatermarkPlacement.BottomLeft:
                    case WatermarkPlacement.BottomCenter:
                    case WatermarkPlacement.BottomRight:
                        drawPoint.Y = (float) canvasImage.Height - sizeF.Height - (float) margBottom;
                        break;
                }
                rectF.Y = drawPoint.Y;
                rectF.Width = sizeF.Width;
                rectF.Height = sizeF.Height;
                // With rotation, the box is moved so the anchor becomes its origin. Its corners
                // are rotated about the anchor by the same translate and rotate that
                // ApplyWatermark uses, and their bounds become boundingRect.
                if (this.Angle != 0)
                {
                    rectF.Offset(-drawPoint.X, -drawPoint.Y);
                    PointF[] pointFArray = new PointF[4]
                {
                    new PointF(rectF.Left, rectF.Top),
                    new PointF(rectF.Right, rectF.Top),
                    new PointF(rectF.Right, rectF.Bottom),
                    new PointF(rectF.Left, rectF.Bottom)
                };
                    graphics.TranslateTransform(drawPoint.X, drawPoint.Y);
                    graphics.RotateTransform((float)this.Angle);
                    // The Transform getter hands back a matrix copy, which the using block
                    // disposes after mapping the four corners.
                    using (System.Drawing.Drawing2D.Matrix worldTransform = graphics.Transform) worldTransform.TransformPoints(pointFArray); // libgdiplus has no Graphics.TransformPoints
                    RectangleF r = WatermarkBase.GetBounds(pointFArray);
                    boundingRect = r;
                    // Each case moves the pivot by the gap between the wanted edge or centre of
                    // the unrotated box and the same edge or centre of the rotated bounds r. The
                    // rotated text then lands where the unrotated text would sit. For example,
                    // with Left and TopLeft, 200 by 20 text, 10 px margins and 90 degrees, r spans
                    // x from -10 to 10, so X becomes 10 + 10 + 10 = 30. The rotated text then
                    // starts at x 10.
                    switch (this.Alignment)
                    {
                        case TextAlignment.Left:
                            switch (this.Placement)
                            {
                                case WatermarkPlacement.TopLeft:
                                    // This equals 2 * X - r.Left, which pulls the pivot back by
                                    // the rotated box's left overhang.
                                    drawPoint.X += drawPoint.X - r.Left;
                                    drawPoint.Y += drawPoint.Y - r.Top;
                                    break;
                                case WatermarkPlacement.MiddleLeft:
                                    drawPoint.X += drawPoint.X - r.Left;
                                    // This matches the vertical centre of r to the centre of the
                                    // unrotated box.
                                    drawPoint.Y += drawPoint.Y + sizeF.Height / 2f - (r.Top + r.Height / 2f);
                                    break;
                                case WatermarkPlacement.BottomLeft:
                                    drawPoint.X += drawPoint.X - r.Left;
                                    drawPoint.Y += drawPoint.Y + sizeF.Height - r.Bottom;
                                    break;
                                case WatermarkPlacement.TopCenter:
                                    drawPoint.X += drawPoint.X + sizeF.Width / 2f - (r.Left + r.Width / 2f);
                                    drawPoint.Y += drawPoint.Y - r.Top;
                                    break;
                                case WatermarkPlacement.MiddleCenter:
                                    drawPoint.X += drawPoint.X + sizeF.Width / 2f - (r.Left + r.Width / 2f);
                                    drawPoint.Y += drawPoint.Y + sizeF.Height / 2f - (r.Top + r.Height / 2f);
                                    break;
                                case WatermarkPlacement.BottomCenter:
                                    drawPoint.X += drawPoint.X + sizeF.Width / 2f - (r.Left + r.Width / 2f);
                                    drawPoint.Y += drawPoint.Y + sizeF.Height - r.Bottom;
                                    break;
                                case WatermarkPlacement.TopRight:
                                    drawPoint.X += drawPoint.X + sizeF.Width - r.Right;
                                    drawPoint.Y += drawPoint.Y - r.Top;
                                    break;
                                case WatermarkPlacement.MiddleRight:
                                    drawPoint.X += drawPoint.X + sizeF.Width - r.Right;
                                    drawPoint.Y += drawPoint.Y + sizeF.Height / 2f - (r.Top + r.Height / 2f);
                                    break;
                                case WatermarkPlacement.BottomRight:
                                    drawPoint.X += drawPoint.X + sizeF.Width - r.Right;
                                    drawPoint.Y += drawPoint.Y + sizeF.Height - r.Bottom;
                                    break;
                            }
                            break;
                        case TextAlignment.Center:
                            switch (this.Placement)
                            {
                                case WatermarkPlacement.TopLeft:
                                    // With Center alignment, the unrotated left edge is X minus
                                    // half the width, and that edge is what gets matched to
                                    // r.Left.
                                    drawPoint.X += drawPoint.X - sizeF.Width / 2f - r.Left;
                                    drawPoint.Y += drawPoint.Y - r.Top;
                                    break;
                                case WatermarkPlacement.MiddleLeft:
                                    drawPoint.X += drawPoint.X - sizeF.Width / 2f - r.Left;
                                    drawPoint.Y += drawPoint.Y + sizeF.Height / 2f - (r.Top + (r.Bottom - r.Top) / 2f);
                                    break;
                                case WatermarkPlacement.BottomLeft:
                                    drawPoint.X += drawPoint.X - sizeF.Width / 2f - r.Left;
                                    drawPoint.Y += drawPoint.Y + sizeF.Height - r.Bottom;
                                    break;
                                case WatermarkPlacement.TopCenter:
                                    drawPoint.X += drawPoint.X - (r.Left + r.Width / 2f);
                                    drawPoint.Y += drawPoint.Y - r.Top;
                                    break;
                                case WatermarkPlacement.MiddleCenter:
                                    drawPoint.X += drawPoint.X - (r.Left + r.Width / 2f);
                                    drawPoint.Y += drawPoint.Y + sizeF.Height / 2f - (r.Top + r.Height / 2f);
                                    break;
                                case WatermarkPlacement.BottomCenter:
                                    drawPoint.X += drawPoint.X - (r.Left + r.Width / 2f);
                                    drawPoint.Y += drawPoint.Y + sizeF.Height - r.Bottom;
                                    break;
                                case WatermarkPlacement.TopRight:
                                    drawPoint.X += drawPoint.X + sizeF.Width / 2f - r.Right;
                                    drawPoint.Y += drawPoint.Y - r.Top;
                                    break;
                                case WatermarkPlacement.MiddleRight:
                                    drawPoint.X += drawPoint.X + sizeF.Width / 2f - r.Right;
                                    drawPoint.Y += drawPoint.Y + sizeF.Height / 2f - (r.Top + r.Height / 2f);
                                    break;
                                case WatermarkPlacement.BottomRight:
                                    drawPoint.X += drawPoint.X + sizeF.Width / 2f - r.Right;
                                    drawPoint.Y += drawPoint.Y + sizeF.Height - r.Bottom;
                                    break;
                            }
                            break;
                        case TextAlignment.Right:
                            switch (this.Placement)
                            {
                                case WatermarkPlacement.TopLeft:
                                    // With Right alignment, the unrotated left edge is X minus the
                                    // full width.
                                    drawPoint.X += drawPoint.X - sizeF.Width - r.Left;
                                    drawPoint.Y += drawPoint.Y - r.Top;
                                    break;
                                case WatermarkPlacement.MiddleLeft:
                                    drawPoint.X += drawPoint.X - sizeF.Width - r.Left;
                                    drawPoint.Y += drawPoint.Y + sizeF.Height / 2f - (r.Top + (r.Bottom - r.Top) / 2f);
                                    break;
                                case WatermarkPlacement.BottomLeft:
                                    drawPoint.X += drawPoint.X - sizeF.Width - r.Left;
                                    drawPoint.Y += drawPoint.Y + sizeF.Height - r.Bottom;
                                    break;
                                case WatermarkPlacement.TopCenter:
                                    drawPoint.X += drawPoint.X - sizeF.Width / 2f - (r.Left + r.Width / 2f);
                                    drawPoint.Y += drawPoint.Y - r.Top;
                                    break;
                                case WatermarkPlacement.MiddleCenter:
                                    drawPoint.X += drawPoint.X - sizeF.Width / 2f - (r.Left + r.Width / 2f);
                                    drawPoint.Y += drawPoint.Y + sizeF.Height / 2f - (r.Top + r.Height / 2f);
                                    break;
                                case WatermarkPlacement.BottomCenter:
                                    drawPoint.X += drawPoint.X - sizeF.Width / 2f - (r.Left + r.Width / 2f);
                                    drawPoint.Y += drawPoint.Y + sizeF.Height - r.Bottom;
                                    break;
                                case WatermarkPlacement.TopRight:
                                    // Here the anchor is already the right edge, so only the
                                    // overhang of r.Right is removed.
                                    drawPoint.X += drawPoint.X - r.Right;
                                    drawPoint.Y += drawPoint.Y - r.Top;
                                    break;
                                case WatermarkPlacement.MiddleRight:
                                    drawPoint.X += drawPoint.X - r.Right;
                                    drawPoint.Y += drawPoint.Y + sizeF.Height / 2f - (r.Top + r.Height / 2f);
                                    break;
                                case WatermarkPlacement.BottomRight:
                                    drawPoint.X += drawPoint.X - r.Right;
                                    drawPoint.Y += drawPoint.Y + sizeF.Height - r.Bottom;
                                    break;
                            }
                            break;
                    }
                }
                else
                    boundingRect = rectF;
                // Absolute positioning overrides placement, margins and any rotation shift. It
                // sets the anchor and the rectangle's top-left to the same point and keeps the
                // measured width and height.
                if (this.UseAbsolutePositioning)
                {
                    if (this.AbsoluteCoordinateUnits == AbsoluteCoordinateUnits.Pixels)
                    {
                        drawPoint.X = boundingRect.X = this.AbsoluteX;
                        drawPoint.Y = boundingRect.Y = this.AbsoluteY;
                    }
                    else
                    {
                        // Percent units scale by the image size, so AbsoluteX 25 on an 800 px wide
                        // image gives 200.
                        drawPoint.X = boundingRect.X = (float)canvasImage.Width * this.AbsoluteX / 100f;
                        drawPoint.Y = boundingRect.Y = (float)canvasImage.Height * this.AbsoluteY / 100f;
                    }
                }
            }
            finally
            {
                graphics.Dispose();
            }
        }

        public override void ApplyWatermark(ref Bitmap canvasImage, InputImageFile inputImageFile)
        {
            // With no canvas yet, the input image is drawn on directly. Because the parameter is
            // ref, the caller receives that bitmap.
            if (canvasImage == null)
                canvasImage = (Bitmap)inputImageFile.Image;
            Graphics graphics = Graphics.FromImage(canvasImage);
            try
            {
                int alpha = (int)byte.MaxValue;
                StringFormat format = new StringFormat();
                // Alpha is 255 minus 255 * Transparency / 100 in integer arithmetic, so 50 gives
                // 128. Zero or negative values leave it at 255.
                if (this.Transparency > 0)
                    alpha = (int)byte.MaxValue - (int)byte.MaxValue * this.Transparency / 100;
                // Macros are expanded before measuring, so the size and position fit the final
                // text.
                string text = Macros.PreprocessText(this.Text, inputImageFile);
                float fontSizeInPixels;
                RectangleF boundingRect;
                PointF drawPoint;
                this.CalculateSizeAndPosition(text, canvasImage, out fontSizeInPixels, out boundingRect, out drawPoint);
                // For point-based drawing, Near, Center and Far put the start, middle or end of
                // the line at the point. This matches the meaning of drawPoint for each alignment.
                switch (this.Alignment)
                {
                    case TextAlignment.Right:
                        format.Alignment = StringAlignment.Far;
                        break;
                    case TextAlignment.Center:
                        format.Alignment = StringAlignment.Center;
                        break;
                    default:
                        format.Alignment = StringAlignment.Near;
                        break;
                }
                if (this.AntialiasedText)
                    graphics.TextRenderingHint = fontSizeInPixels >= 19f ? TextRenderingHint.AntiAliasGridFit : TextRenderingHint.ClearTypeGridFit;
                else
                    graphics.TextRenderingHint = TextRenderingHint.SingleBitPerPixelGridFit;
                graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
                graphics.PixelOffsetMode = PixelOffsetMode.HighQuality;
                graphics.CompositingQuality = CompositingQuality.HighQuality;
                Font font = new Font(this.Font.Name, fontSizeInPixels, this.Font.Style, GraphicsUnit.Pixel);
                try
                {
                    // Color.FromArgb(alpha, TextColor) replaces the colour's own alpha, so only
                    // Transparency sets the opacity of the drawn text.
                    Brush brush = new SolidBrush(Color.FromArgb(alpha, this.TextColor));
                    try
                    {
                        // Rotated text is drawn at the origin of a translated and rotated
                        // graphics, so the adjusted drawPoint is the pivot and boundingRect is
                        // unused. Unrotated text fills boundingRect, whose width equals the
                        // measured width.
                        if (this.Angle != 0)
                        {
                            graphics.TranslateTransform(drawPoint.X, drawPoint.Y);
                            graphics.RotateTransform((float)this.Angle);
                            graphics.DrawString(text, font, brush, 0.0f, 0.0f, format);
                        }
                        else
                            graphics.DrawString(text, font, brush, boundingRect, format);
                    }
                    finally
                    {
                        brush.Dispose();
                    }
                }
                finally
                {
                    font.Dispose();
                }
            }
            finally
            {
                graphics.Dispose();
            }
        }

        /// <summary>
        /// Sets the watermark colour
        /// </summary>
        /// <param name="a">Alpha</param>
        /// <param name="r">Red</param>
        /// <param name="g">Green</param>
        /// <param name="b">Blue</param>
        public void SetTextColor(int a, int r, int g, int b)
        {
            // Color.FromArgb throws ArgumentException for any component outside 0 to 255.
            // ApplyWatermark overrides the alpha given here.
            textColor = Color.FromArgb(a, r, g, b);
        }
    }
}
