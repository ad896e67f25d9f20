/*
 * Draws a text string onto a bitmap as a watermark, with its size, colour, opacity, alignment,
 * rotation and position taken from the settings held in the fields below. ApplyWatermark first
 * expands the text through Macros.PreprocessText. It then calls CalculateSizeAndPosition to turn
 * margins and font size into pixels, measure the text and find where to draw it, and finally draws
 * with a brush whose alpha comes from Transparency. CalculateSizeAndPosition works on its own
 * Graphics object, so the rotation it applies while measuring does not reach the Graphics used for
 * drawing. Both methods share one meaning of drawPoint: for rotated text it is the rotation
 * origin, while unrotated text is drawn into boundingRect instead.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;

namespace Bytescout.Watermarking
{
    /// <summary>
    /// Represents an output watermark image which is a text surrounded by specified graphics and text decorations.
    /// </summary>
    public class TextWatermark : WatermarkBase
    {
        #region Variables

        /// <summary>
        /// Raw text before macro expansion; the string constructor and the Text setter store it as
        /// given.
        /// </summary>
        private string _text = String.Empty;
        /// <summary>
        /// Default font is Arial, regular, sized at 2 percent of the canvas height; the Font setter
        /// falls back to the same value when given null.
        /// </summary>
        private WatermarkFont _font = new WatermarkFont("Arial", FontStyle.Regular, FontSizeType.Percents, 2F);       
        /// <summary>
        /// Its alpha is replaced at draw time by the value derived from Transparency, so only its
        /// red, green and blue parts reach the output.
        /// </summary>
        private Color _textColor = Color.Blue;
        /// <summary>
        /// Selects both the StringFormat alignment in ApplyWatermark and which point of the text
        /// drawPoint.X marks in CalculateSizeAndPosition.
        /// </summary>
        private TextAlignment _alignment = TextAlignment.Left;
        /// <summary>
        /// When true, text under 19 pixels is drawn with ClearType grid fitting and larger text
        /// with antialiased grid fitting; when false, with one bit per pixel.
        /// </summary>
        private bool _antialiasedText = true;
        /// <summary>
        /// Rotation in degrees passed to Graphics.RotateTransform; zero skips all rotation
        /// handling, and the text is then laid out in boundingRect.
        /// </summary>
        private int _angle = 0;                
        /// <summary>
        /// Percent from 0 (opaque) to 100 (transparent); zero or negative values keep full opacity,
        /// while values above 100 give a negative alpha that Color.FromArgb rejects with an
        /// ArgumentException.
        /// </summary>
        private int _transparency = 0;                                
        /// <summary>
        /// Read by switches that handle Top, Middle and Bottom crossed with Left, Center and Right;
        /// any other value leaves drawPoint at zero on that axis.
        /// </summary>
        private WatermarkPlacement _placement = WatermarkPlacement.BottomRight;
        /// <summary>
        /// Margins of 10 on every side by default; Margins.Units decides whether they count as
        /// pixels or as percents of the canvas size.
        /// </summary>
        private WatermarkMargins _margins = new WatermarkMargins(10, 10, 10, 10);                
        /// <summary>
        /// When true, CalculateSizeAndPosition overwrites the placement-derived position with
        /// AbsoluteX and AbsoluteY at the very end, after any rotation adjustment.
        /// </summary>
        private bool _absolutePositioning = false;
        /// <summary>
        /// Pixels use AbsoluteX and AbsoluteY as given; any other value treats them as percents of
        /// the canvas width and height.
        /// </summary>
        private AbsoluteCoordinateUnits _absoluteUnits = AbsoluteCoordinateUnits.Pixels;
        /// <summary>
        /// Left edge of the watermark when absolute positioning is on, in the unit named by
        /// _absoluteUnits.
        /// </summary>
        private float _absoluteX = 0.0F;
        /// <summary>
        /// Top edge of the watermark when absolute positioning is on, in the unit named by
        /// _absoluteUnits.
        /// </summary>
        private float _absoluteY = 0.0F;

        #endregion

        /// <summary>
        /// Gets or sets text rotation angle, degrees.
        /// </summary>
        public int Angle
        {
            get { return _angle; }
            set { _angle = value; }
        }

        /// <summary>
        /// Gets or sets transparency level (0 - opaque, 100 - transparent) of whole watermark.
        /// </summary>
        public int Transparency
        {
            get { return _transparency; }
            set { _transparency = value; }
        }              

        /// <summary>
        /// Gets or sets placement of watermark on the output image.
        /// </summary>
        public WatermarkPlacement Placement
        {
            get { return _placement; }
            set { _placement = value; }
        }

        /// <summary>
        /// Gets or sets watermark margins.
        /// </summary>
        public WatermarkMargins Margins
        {
            get { return _margins; }
            set { _margins = value; }
        }

        /// <summary>
        /// Gets or sets text to draw.
        /// </summary>
        public string Text
        {
            get { return _text; }
            set { _text = value; }
        }

        /// <summary>
        /// Gets or sets text font.
        /// </summary>
        public WatermarkFont Font
        {
            get { return _font; }
            set 
            { 
                _font = value;

                // Null resets to the default font, so the code that reads Font.SizeType, Font.Name
                // and Font.Style always finds a font object.
                if (_font == null)
                {
                    _font = new WatermarkFont("Arial", FontStyle.Regular, FontSizeType.Percents, 2F); 
                }
            }
        }

        /// <summary>
        /// Gets or sets text color.
        /// </summary>
        public Color TextColor
        {
            get { return _textColor; }
            set { _textColor = value; }
        }

        /// <summary>
        /// Gets or sets alignment of text inside delimeters placeholder
        /// </summary>
        public TextAlignment Alignment
        {
            get { return _alignment; }
            set { _alignment = value; }
        }        

        /// <summary>
        /// Gets or sets value indicating whether text output should be antialiased/smoothed.
        /// </summary>
        public bool AntialiasedText
        {
            get { return _antialiasedText; }
            set { _antialiasedText = value; }
        }

        /// <summary>
        /// Gets or sets value indicating whether this watermark use absolute positioning. When this option is enabled then AbsoluteX and AbsoluteY coordinates are counted from top-left corner of image.
        /// </summary>
        public bool UseAbsolutePositioning
        {
            get { return _absolutePositioning; }
            set { _absolutePositioning = value; }
        }

        /// <summary>
        /// Gets or sets absolute coordinate units to use when absolute positioning is enabled.
        /// </summary>
        public AbsoluteCoordinateUnits AbsoluteCoordinateUnits
        {
            get { return _absoluteUnits; }
            set { _absoluteUnits = value; }
        }

        /// <summary>
        /// Gets or sets absolute X coordinate of this watermark measured in pixels. The coordnate is counted from image top corner and defines left border of watermark bounding rectangle.
        /// </summary>
        public float AbsoluteX 
        {
            get { return _absoluteX; }
            set { _absoluteX = value; }        
        }

        /// <summary>
        /// Gets or sets absolute Y coordinate of this watermark measured in pixels. The coordnate is counted from image top corner and defines top border of watermark bounding rectangle.
        /// </summary>
        public float AbsoluteY
        {
            get { return _absoluteY; }
            set { _absoluteY = value; }   
        }


        /// <summary>
        /// Constructor.
        /// </summary>
        public TextWatermark()
        {
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="text">Text to draw as watermark.</param>
        public TextWatermark(string text)
        {
            // Only the text is set; every other setting keeps its field default, for example blue
            // text at the bottom right with margins of 10.
            _text = text;
        }        

        /// <summary>
        /// Calculates font size, watermark bounding rectangle and string draw point depending on current output image, watermark settings and rotation.
        /// </summary>
        /// <param name="text">String to render.</param>
        /// <param name="canvasImage">Image to render watermark on.</param>        
        /// <param name="fontSizeInPixels">Out parameter. Size in pixels of font used to render output text (after fitting text to rectangular/square auto-fit region if this mode enabled).</param>
        /// <param name="boundingRect">
        /// Out parameter. Bounding rectangle of text in canvas image co-ords.
        /// Bounding rectangle differs from output rectangle (rectangle user sees on output image containing watermark).
        /// Output rectangle is formed after rotation of bounding rectangle and corrections to it's size.
        /// </param>
        /// <param name="drawPoint">Out parameter. DrawString draw point.</param>
        protected void CalculateSizeAndPosition(string text, Image canvasImage, out float fontSizeInPixels, out RectangleF boundingRect, out PointF drawPoint)
        { 
            // Measured size of the text block at the final font size, in pixels; all placement
            // below is derived from it.
            SizeF textSize;
            // Unrotated layout rectangle of the text; it becomes boundingRect unchanged when Angle
            // is 0, otherwise its corners are rotated.
            RectangleF rect = new RectangleF();

            #region Margins processing

            int margLeft, margTop, margRight, margBottom;

            // Percent margins take left and right from the width and top and bottom from the
            // height, then truncate: Left 10 on an 800-pixel-wide image gives 80, and Top 5 on a
            // 333-pixel-high image gives 16 (16.65 truncated).
            if (Margins.Units == MarginUnitsType.Pixels)
            {
                margLeft = Margins.Left;
                margTop = Margins.Top;
                margRight = Margins.Right;
                margBottom = Margins.Bottom;
            }
            else
            {
                margLeft = (int)((float)canvasImage.Width / 100F * Margins.Left);
                margTop = (int)((float)canvasImage.Height / 100F * Margins.Top);
                margRight = (int)((float)canvasImage.Width / 100F * Margins.Right);
                margBottom = (int)((float)canvasImage.Height / 100F * Margins.Bottom);
            }

            #endregion

            #region Initial values of output arguments

            // Out parameters must be assigned on every path; these zero values survive when a
            // switch below matches no case.
            boundingRect = new RectangleF();            
            drawPoint = new PointF();

            #endregion

            #region Sizing font for text
           
            // A separate Graphics used only for measuring and for transforming points; it is
            // disposed in the finally block, so the translate and rotate applied to it leave the
            // drawing Graphics untouched.
            Graphics g = Graphics.FromImage(canvasImage);
            try
            {
                #region No RTL Support
                
                // Percent size is relative to the canvas height and rounded: Size 2 on a
                // 600-pixel-high image gives 12 pixels, while on a 300-pixel-high image it gives
                // 6, which is below 8 and so becomes 7.
                if (Font.SizeType == FontSizeType.Percents)
                {
                    fontSizeInPixels = (float)Math.Round((float)canvasImage.Height / 100F * Font.Size);

                    if (fontSizeInPixels < 8)
                        fontSizeInPixels = 7;
                }
                else
                {
                    // Otherwise Size is read as points and converted at 96 pixels per inch: 12
                    // points gives 16 pixels, and 9 points gives 12.
                    fontSizeInPixels = (float)Math.Round(Font.Size * 96F / 72F);

                    // Minimum font size is 1
                    if (fontSizeInPixels < 1)
                        fontSizeInPixels = 1;
                }

                #endregion

                #region No RTL Support

                // Temporary font at the computed pixel size, used only for measuring;
                // ApplyWatermark builds its own with the same parameters so the drawn text matches
                // the measured size.
                Font f = new System.Drawing.Font(Font.Name,
                    fontSizeInPixels, Font.Style, GraphicsUnit.Pixel);
            
                // Passing the canvas width as the layout width makes MeasureString wrap long text
                // at that width, so a long string yields a taller, multi-line size rather than a
                // wider one.
                textSize = g.MeasureString(text, f, canvasImage.Width);

                f.Dispose();

                #endregion

                #endregion

                #region Sizing and positioning the delimeters placeholder. No subpixel resolution.
                                
                // drawPoint.X marks a different point of the text per alignment: the left edge for
                // Left, the middle for Center and the right edge for Right, matching the
                // StringFormat alignment used when a rotated string is drawn at that origin. Each
                // case then sets rect.X to the left edge.
                switch (Alignment)
                {
                    case TextAlignment.Left:
                        switch (Placement)
                        {
                            case WatermarkPlacement.TopLeft:
                            case WatermarkPlacement.MiddleLeft:
                            case WatermarkPlacement.BottomLeft:
                                drawPoint.X = margLeft;
                                break;

                            case WatermarkPlacement.TopCenter:
                            case WatermarkPlacement.MiddleCenter:
                            case WatermarkPlacement.BottomCenter:
                                // Canvas width is halved with integer division before the float
                                // subtraction: on an 801-pixel canvas with 200-pixel-wide text, X
                                // is 400 - 100 = 300. Center placement ignores the left and right
                                // margins.
                                drawPoint.X = canvasImage.Width /
                                    2 - textSize.Width / 2F;
                                break;

                            case WatermarkPlacement.TopRight:
                            case WatermarkPlacement.MiddleRight:
                            case WatermarkPlacement.BottomRight:
                                // Right edge sits margRight inside the canvas: 800 wide, 200-pixel
                                // text and margin 10 give X = 590.
                                drawPoint.X = (float)canvasImage.Width - textSize.Width - margRight;
                                break;
                        }

                        rect.X = drawPoint.X;
                        break;

                    case TextAlignment.Center:
                        switch (Placement)
                        {
                            case WatermarkPlacement.TopLeft:
                            case WatermarkPlacement.MiddleLeft:
                            case WatermarkPlacement.BottomLeft:
                                // X is the text middle here: margin 10 and width 200 give 110,
                                // which keeps the left edge at 10.
                                drawPoint.X = (float)margLeft + textSize.Width / 2F;
                                break;

                            case WatermarkPlacement.TopCenter:
                            case WatermarkPlacement.MiddleCenter:
                            case WatermarkPlacement.BottomCenter:
                                drawPoint.X = (float)(canvasImage.Width / 2);
                                break;

                            case WatermarkPlacement.TopRight:
                            case WatermarkPlacement.MiddleRight:
                            case WatermarkPlacement.BottomRight:
                                drawPoint.X = (float)canvasImage.Width -
                                    textSize.Width / 2F - margRight;
                                break;
                        }
                        
                        // Back from the middle to the left edge: 110 - 100 = 10 in the example
                        // above.
                        rect.X = drawPoint.X - textSize.Width / 2F;
                        break;

                    case TextAlignment.Right:
                        switch (Placement)
                        {                            
                            case WatermarkPlacement.TopLeft:
                            case WatermarkPlacement.MiddleLeft:
                            case WatermarkPlacement.BottomLeft:
                                // X is the text's right edge, one full text width past the left
                                // margin.
                                drawPoint.X = (float)margLeft + textSize.Width;
                                break;

                            case WatermarkPlacement.TopCenter:
                            case WatermarkPlacement.MiddleCenter:
                            case WatermarkPlacement.BottomCenter:
                                drawPoint.X = canvasImage.Width / 2 +
                                    textSize.Width / 2F;
                                break;

                            case WatermarkPlacement.TopRight:
                            case WatermarkPlacement.MiddleRight:
                            case WatermarkPlacement.BottomRight:
                                drawPoint.X = (float)canvasImage.Width - margRight;
                                break;                            
                        }                        

                        // Left edge is one text width back from the right-edge anchor.
                        rect.X = drawPoint.X - textSize.Width;
                        break;
                }

                // Vertical position is the top of the text block whatever the alignment; middle
                // rows centre it using the integer-halved canvas height, e.g. 600 high with
                // 40-pixel text gives 300 - 20 = 280.
                switch (Placement)
                {
                    case WatermarkPlacement.TopLeft:
                    case WatermarkPlacement.TopCenter:
                    case WatermarkPlacement.TopRight:
                        drawPoint.Y = margTop;
                        break;
                    case WatermarkPlacement.MiddleLeft:
                    case WatermarkPlacement.MiddleCenter:
                    case WatermarkPlacement.MiddleRight:
                        drawPoint.Y = canvasImage.Height / 2 - textSize.Height / 2F;
                        break;
                    case WatermarkPlacement.BottomLeft:
                    case WatermarkPlacement.BottomCenter:
                    case WatermarkPlacement.BottomRight:
                        // Bottom margin is measured up from the canvas bottom: 600 high, 40-pixel
                        // text and margin 10 give Y = 550.
                        drawPoint.Y = (float)canvasImage.Height - textSize.Height - margBottom;
                        break;
                }

                // rect now holds the unrotated text block in canvas coordinates, whatever the
                // alignment.
                rect.Y = drawPoint.Y;
                rect.Width = textSize.Width;
                rect.Height = textSize.Height;
                #endregion

                #region Accounting text draw point offset after rotation

                if (Angle != 0)
                {
                    // Shifting rect makes drawPoint its origin, because the rotation below turns
                    // about drawPoint, the same origin ApplyWatermark later translates to.
                    rect.Offset(-drawPoint.X, -drawPoint.Y);

                    // Corners listed clockwise from top-left, relative to drawPoint.
                    PointF[] rpoints = new PointF[4] {new PointF(rect.Left, rect.Top), new PointF(rect.Right, rect.Top), new PointF(rect.Right, rect.Bottom), new PointF(rect.Left, rect.Bottom)};                    

                    #region 0. Transforming delim placeholder bounds to world coords
                
                    // Translate then rotate, the same order ApplyWatermark uses, so converting the
                    // corners from world to page space gives where the rotated text corners land
                    // on the canvas.
                    g.TranslateTransform(drawPoint.X, drawPoint.Y);
                    g.RotateTransform(Angle);
                    g.TransformPoints(CoordinateSpace.Page, CoordinateSpace.World, rpoints);
                    #endregion

                    #region 1. Accountng text rotation
                    
                    // boundingRect comes from EnclosingRectangle applied to the four rotated
                    // corners; it is not moved again below, and ApplyWatermark uses only drawPoint
                    // when Angle is non-zero.
                    boundingRect = EnclosingRectangle(rpoints);                                        

                    // Each case adds to drawPoint the gap between the unrotated anchor and the
                    // matching side of boundingRect: Top rows use Top, Middle rows its vertical
                    // centre, Bottom rows Bottom; Left columns use Left, Center columns its
                    // centre, Right columns Right. The textSize terms first bring drawPoint from
                    // the alignment's anchor back to the text's left edge.
                    switch (Alignment)
                    {
                        case TextAlignment.Left:
                            switch (Placement)
                            {
                                case WatermarkPlacement.TopLeft:
                                    // Example: drawPoint.X is 10 and the rotated corners reach
                                    // left to 4, so X becomes 10 + (10 - 4) = 16, a shift of 6 to
                                    // the right.
                                    drawPoint.X += drawPoint.X - boundingRect.Left;
                                    drawPoint.Y += drawPoint.Y - boundingRect.Top;
                                    break;
                                case WatermarkPlacement.MiddleLeft:
                                    drawPoint.X += drawPoint.X - boundingRect.Left;
                                    drawPoint.Y += drawPoint.Y + textSize.Height / 2F -
                                        (boundingRect.Top + boundingRect.Height / 2F);
                                    break;
                                case WatermarkPlacement.BottomLeft:
                                    drawPoint.X += drawPoint.X - boundingRect.Left;
                                    drawPoint.Y += drawPoint.Y + textSize.Height - boundingRect.Bottom;
                                    break;
                                case WatermarkPlacement.TopCenter:
                                    drawPoint.X += drawPoint.X + textSize.Width / 2F - (boundingRect.Left + boundingRect.Width / 2F);
                                    drawPoint.Y += drawPoint.Y - boundingRect.Top;
                                    break;
                                case WatermarkPlacement.MiddleCenter:
                                    drawPoint.X += drawPoint.X + textSize.Width / 2F - (boundingRect.Left + boundingRect.Width / 2F);
                                    drawPoint.Y += drawPoint.Y + textSize.Height / 2F - (boundingRect.Top + boundingRect.Height / 2F);
                                    break;
                                case WatermarkPlacement.BottomCenter:
                                    drawPoint.X += drawPoint.X + textSize.Width / 2F - (boundingRect.Left + boundingRect.Width / 2F);
                                    drawPoint.Y += drawPoint.Y + textSize.Height - boundingRect.Bottom;
                                    break;
                                case WatermarkPlacement.TopRight:
                                    drawPoint.X += drawPoint.X + textSize.Width - boundingRect.Right;
                                    drawPoint.Y += drawPoint.Y - boundingRect.Top;
                                    break;
                                case WatermarkPlacement.MiddleRight:
                                    drawPoint.X += drawPoint.X + textSize.Width - boundingRect.Right;
                                    drawPoint.Y += drawPoint.Y + textSize.Height / 2F - (boundingRect.Top + boundingRect.Height / 2F);
                                    break;
                                case WatermarkPlacement.BottomRight:
                                    drawPoint.X += drawPoint.X + textSize.Width - boundingRect.Right;
                                    drawPoint.Y += drawPoint.Y + textSize.Height - boundingRect.Bottom;
                                    break;
                            }
                            break;
                        case TextAlignment.Center:
                            switch (Placement)
                            {
                                case WatermarkPlacement.TopLeft:
                                    // drawPoint.X is the text middle here, so half the width is
                                    // subtracted to reach the unrotated left edge before comparing
                                    // with boundingRect.Left.
                                    drawPoint.X += drawPoint.X - textSize.Width / 2F - boundingRect.Left;
                                    drawPoint.Y += drawPoint.Y - boundingRect.Top;
                                    break;
                                case WatermarkPlacement.MiddleLeft:
                                    drawPoint.X += drawPoint.X - textSize.Width / 2F - boundingRect.Left;
                                    // Same vertical centre as boundingRect.Top + Height / 2,
                                    // written through Bottom - Top.
                                    drawPoint.Y += drawPoint.Y + textSize.Height / 2F - (boundingRect.Top + (boundingRect.Bottom - boundingRect.Top) / 2F);
                                    break;
                                case WatermarkPlacement.BottomLeft:
                                    drawPoint.X += drawPoint.X - textSize.Width / 2F - boundingRect.Left;
                                    drawPoint.Y += drawPoint.Y + textSize.Height - boundingRect.Bottom;
                                    break;
                                case WatermarkPlacement.TopCenter:
                                    drawPoint.X += drawPoint.X - (boundingRect.Left + boundingRect.Width / 2F);
                                    drawPoint.Y += drawPoint.Y - boundingRect.Top;
                                    break;
                                case WatermarkPlacement.MiddleCenter:
                                    drawPoint.X += drawPoint.X - (boundingRect.Left + boundingRect.Width / 2F);
                                    drawPoint.Y += drawPoint.Y + textSize.Height / 2F - (boundingRect.Top + boundingRect.Height / 2F);
                                    break;
                                case WatermarkPlacement.BottomCenter:
                                    drawPoint.X += drawPoint.X - (boundingRect.Left + boundingRect.Width / 2F);
                                    drawPoint.Y += drawPoint.Y + textSize.Height - boundingRect.Bottom;
                                    break;
                                case WatermarkPlacement.TopRight:
                                    drawPoint.X += drawPoint.X + textSize.Width / 2F - boundingRect.Right;
                                    drawPoint.Y += drawPoint.Y - boundingRect.Top;
                                    break;
                                case WatermarkPlacement.MiddleRight:
                                    drawPoint.X += drawPoint.X + textSize.Width / 2F - boundingRect.Right;
                                    drawPoint.Y += drawPoint.Y + textSize.Height / 2F - (boundingRect.Top + boundingRect.Height / 2F);
                                    break;
                                case WatermarkPlacement.BottomRight:
                                    drawPoint.X += drawPoint.X + textSize.Width / 2F - boundingRect.Right;
                                    drawPoint.Y += drawPoint.Y + textSize.Height - boundingRect.Bottom;
                                    break;
                            }
                            break;
                        case TextAlignment.Right:
                            switch (Placement)
                            {
                                case WatermarkPlacement.TopLeft:
                                    // drawPoint.X is the right edge here, so a full text width is
                                    // subtracted to reach the left edge.
                                    drawPoint.X += drawPoint.X - textSize.Width - boundingRect.Left;
                                    drawPoint.Y += drawPoint.Y - boundingRect.Top;
                                    break;
                                case WatermarkPlacement.MiddleLeft:
                                    drawPoint.X += drawPoint.X - textSize.Width - boundingRect.Left;
                                    drawPoint.Y += drawPoint.Y + textSize.Height / 2F - (boundingRect.Top + (boundingRect.Bottom - boundingRect.Top) / 2F);
                                    break;
                                case WatermarkPlacement.BottomLeft:
                                    drawPoint.X += drawPoint.X - textSize.Width - boundingRect.Left;
                                    drawPoint.Y += drawPoint.Y + textSize.Height - boundingRect.Bottom;
                                    break;
                                case WatermarkPlacement.TopCenter:
                                    drawPoint.X += drawPoint.X - textSize.Width / 2F - (boundingRect.Left + boundingRect.Width / 2F);
                                    drawPoint.Y += drawPoint.Y - boundingRect.Top;
                                    break;
                                case WatermarkPlacement.MiddleCenter:
                                    drawPoint.X += drawPoint.X - textSize.Width / 2F - (boundingRect.Left + boundingRect.Width / 2F);
                                    drawPoint.Y += drawPoint.Y + textSize.Height / 2F - (boundingRect.Top + boundingRect.Height / 2F);
                                    break;
                                case WatermarkPlacement.BottomCenter:
                                    drawPoint.X += drawPoint.X - textSize.Width / 2F - (boundingRect.Left + boundingRect.Width / 2F);
                                    drawPoint.Y += drawPoint.Y + textSize.Height - boundingRect.Bottom;
                                    break;
                                case WatermarkPlacement.TopRight:
                                    // Right edges are compared directly, since drawPoint.X already
                                    // marks the right edge.
                                    drawPoint.X += drawPoint.X - boundingRect.Right;
                                    drawPoint.Y += drawPoint.Y - boundingRect.Top;
                                    break;
                                case WatermarkPlacement.MiddleRight:
                                    drawPoint.X += drawPoint.X - boundingRect.Right;
                                    drawPoint.Y += drawPoint.Y + textSize.Height / 2F - (boundingRect.Top + boundingRect.Height / 2F);
                                    break;
                                case WatermarkPlacement.BottomRight:
                                    drawPoint.X += drawPoint.X - boundingRect.Right;
                                    drawPoint.Y += drawPoint.Y + textSize.Height - boundingRect.Bottom;
                                    break;
                            }
                            break;
                    }

                    #endregion                    
                }
                else
                {
                    // No rotation: the layout rectangle is the bounding rectangle, and
                    // ApplyWatermark draws the text into it.
                    boundingRect = rect;
                }

                #endregion

                #region Absolute Positioning

                // Runs last, so absolute coordinates override margins, Placement and the rotation
                // adjustment; only X and Y change, and boundingRect keeps the measured width and
                // height.
                if (UseAbsolutePositioning)
	            {
                    if(this.AbsoluteCoordinateUnits == AbsoluteCoordinateUnits.Pixels)
                    {
		                 drawPoint.X = boundingRect.X = AbsoluteX;
		                 drawPoint.Y = boundingRect.Y = AbsoluteY;
                    }
                    else
                    {
                        // Percent units: AbsoluteX 25 on an 800-pixel-wide canvas gives 200, and
                        // AbsoluteY 50 on a 600-pixel-high one gives 300.
                        drawPoint.X = boundingRect.X = ((float)canvasImage.Width * AbsoluteX) / 100.0F;
                        drawPoint.Y = boundingRect.Y = ((float)canvasImage.Height * AbsoluteY) / 100.0F;
                    }
	            }

                #endregion
            }
            finally
            {
                if (g != null)
                    g.Dispose();
            }          

        }        

        /// <summary>
        /// Renders watermark on specified canvas image and using specified associated input image file.
        /// </summary>
        /// <param name="canvasImage">Image to render watermark on. When this parameter is null then created new Bitmap with InputImageFile.Image as canvas.</param>
        /// <param name="inputImageFile">Input image file to use with this watermark.</param>
        public override void ApplyWatermark(ref System.Drawing.Bitmap canvasImage, InputImageFile inputImageFile)
        {					
            // With no canvas, the input image itself becomes the canvas and is handed back to the
            // caller through ref; the cast throws InvalidCastException if Image is not a Bitmap.
            if (canvasImage == null)
            {
                canvasImage = (Bitmap)inputImageFile.Image;
            }                       

            using (System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(canvasImage))
            {
                #region Variables

                float fontSizeInPixels;
                // Full opacity, kept when Transparency is 0 or negative.
                int agreedTransparencyValue = 255;
                RectangleF boundingRect;
                PointF drawPoint;        
                StringFormat strFormat = new StringFormat();

                #endregion

                #region Evaluating opacity level

                if (Transparency > 0)
                {
                    // Integer arithmetic: Transparency 40 gives 255 - 10200 / 100 = 255 - 102 =
                    // 153, and Transparency 1 gives 255 - 2 = 253.
                    agreedTransparencyValue = 255 - (255 * Transparency / 100);
                }

                #endregion

                #region Sizing text on output image and preprocessing text                

                // Expansion happens before measuring, so sizing uses the same string that is
                // drawn.
                string drawText = Macros.PreprocessText(Text, inputImageFile);
               
                // The called method opens its own Graphics on the same canvas and disposes it
                // before returning, so the Graphics opened here keeps no transform.
                CalculateSizeAndPosition(drawText, canvasImage, out fontSizeInPixels, out boundingRect, out drawPoint);

                #endregion

                #region Setting output format

                // Mapping alignment to StringFormat makes a string drawn at the rotated origin lie
                // right of, centred on or left of drawPoint, matching what drawPoint.X marks for
                // each alignment.
                switch (Alignment)
                {
                    case TextAlignment.Right:
                        strFormat.Alignment = StringAlignment.Far;
                        break;
                    case TextAlignment.Center:
                        strFormat.Alignment = StringAlignment.Center;
                        break;
                    case TextAlignment.Left:
                    default:
                        strFormat.Alignment = StringAlignment.Near;
                        break;
                }

                #endregion                

                #region Setting text rendering quality

                if (AntialiasedText)
                {
                    // The 19-pixel threshold applies to the final computed size, e.g. a 16-pixel
                    // font from 12 points uses ClearType grid fitting.
                    g.TextRenderingHint = (fontSizeInPixels < 19F ? System.Drawing.Text.TextRenderingHint.ClearTypeGridFit :
                        System.Drawing.Text.TextRenderingHint.AntiAliasGridFit);                    
                }
                else
                {
                    g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.SingleBitPerPixelGridFit;
                }

                // These settings affect only rendering quality, not the position computed above.
                g.InterpolationMode = InterpolationMode.HighQualityBicubic;
                g.PixelOffsetMode = PixelOffsetMode.HighQuality;
                g.CompositingQuality = CompositingQuality.HighQuality;

                #endregion

                #region Drawing text

                // Same name, pixel size, style and unit as the font measured in
                // CalculateSizeAndPosition, so the drawn text matches the measured block.
                Font textFont = new System.Drawing.Font(Font.Name,
                    fontSizeInPixels, Font.Style, GraphicsUnit.Pixel);

                try                
                {
                    // Color.FromArgb keeps the red, green and blue of TextColor and replaces its
                    // alpha with the value derived from Transparency.
                    Brush textBrush = new SolidBrush(Color.FromArgb(agreedTransparencyValue,
                        TextColor));

                    try
                    {
                        // Rotated text is drawn at the origin of a translated and rotated
                        // coordinate system, in the same transform order used when measuring, so
                        // drawPoint is the pivot and boundingRect is unused in this branch.
                        if (Angle != 0)
                        {
                            g.TranslateTransform(drawPoint.X, drawPoint.Y);
                            g.RotateTransform(Angle);

                            g.DrawString(drawText, textFont, textBrush, 0, 0, strFormat);
                        }
                        else
                        {
                            // Unrotated text is laid out inside boundingRect with the chosen
                            // alignment, wrapping at its width just as it was measured.
                            g.DrawString(drawText, textFont, textBrush, boundingRect,
                                strFormat);
                        }
                    }
                    finally
                    {
                        if (textBrush != null)
                            textBrush.Dispose();
                    }
                }
                finally
                {
                    if (textFont != null)
                        textFont.Dispose();
                }
                
                #endregion                
            }
        }

        /// <summary>
        /// Sets watermark text color by ARGB values.
        /// </summary>
        /// <param name="a">Alpha channel value (transparency).</param>
        /// <param name="r">Red channel value.</param>
        /// <param name="g">Green channel value.</param>
        /// <param name="b">Blue channel value.</param>
        public void SetTextColor(int a, int r, int g, int b)
        {
            // The alpha set here is replaced when drawing, so opacity follows Transparency;
            // Color.FromArgb throws ArgumentException if any value lies outside 0 to 255.
            _textColor = Color.FromArgb(a, r, g, b);
        }
    }
}
