using System;

namespace Bytescout.Watermarking
{
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using System.Drawing.Imaging;
    using System.Drawing.Text;
    using System.Resources;

    #region Common defs

    [Serializable]
    public class WatermarkMargins
    {
        #region Properties

        private int _left;
        /// <summary>
        /// Gets or sets distance between image's left edge and watermark's left edge
        /// </summary>
        public int Left
        {
            get { return _left; }
            set { _left = value; }
        }

        private int _top;
        /// <summary>
        /// Gets or sets distance between image's top edge and watermark's top edge,
        /// in Pixels
        /// </summary>
        public int Top
        {
            get { return _top; }
            set { _top = value; }
        }

        private int _right;
        /// <summary>
        /// Gets or sets distance between image's right edge and watermark's right edge
        /// </summary>
        public int Right
        {
            get { return _right; }
            set { _right = value; }
        }

        private int _bottom;
        /// <summary>
        /// Gets or sets distance between image's bottom edge and watermark's bottom edge
        /// </summary>
        public int Bottom
        {
            get { return _bottom; }
            set { _bottom = value; }
        }

        private WatermarkMarginUnits _units;
        /// <summary>
        /// Gets or sets type of the margins (Percent or Pixels) to determine how distance between image and watermark is calculated.
        /// </summary>
        public WatermarkMarginUnits Units
        {
            get { return _units; }
            set { _units = value; }
        }

        #endregion

        #region Initialization

        /// <summary>
        /// constructs new WatermarkMargin object
        /// </summary>
        public WatermarkMargins()
        {
        }

        /// <summary>
        /// Creates new WatermarkMargins object and initializes all its properties
        /// </summary>
        /// <param name="l">Left border of watermark margins</param>
        /// <param name="t">Top border of watermark margins</param>
        /// <param name="r">Right border of watermark margins</param>
        /// <param name="b">Bottom border of watermark margins</param>
        public WatermarkMargins(int l, int t, int r, int b)
        {
            _left = l;
            _top = t;
            _right = r;
            _bottom = b;
        }

        /// <summary>
        /// Creates new WatermarkMargins object and initializes all its properties
        /// </summary>
        /// <param name="l">Left border of watermark margins</param>
        /// <param name="t">Top border of watermark margins</param>
        /// <param name="r">Right border of watermark margins</param>
        /// <param name="b">Bottom border of watermark margins</param>
        /// <param name="units">Units of all border measurements</param>
        public WatermarkMargins(int l, int t, int r, int b, WatermarkMarginUnits units)
        {
            _left = l;
            _top = t;
            _right = r;
            _bottom = b;
            _units = units;
        }

        #endregion
    }

    /// <summary>
    /// Defines border thickness paddings used in various watermarking operations.
    /// </summary>
    public class WatermarkPadding
    {
        #region Properties

        private int _paddingL;
        /// <summary>
        /// Left padding. 
        /// </summary>
        public int Left
        {
            get { return _paddingL; }
            set { _paddingL = value; }
        }

        private int _paddingT;
        /// <summary>
        /// Top padding.
        /// </summary>
        public int Top
        {
            get { return _paddingT; }
            set { _paddingT = value; }
        }

        private int _paddingR;
        /// <summary>
        /// Right padding
        /// </summary>
        public int Right
        {
            get { return _paddingR; }
            set { _paddingR = value; }
        }

        private int _paddingB;
        /// <summary>
        /// Bottom padding
        /// </summary>
        public int Bottom
        {
            get { return _paddingB; }
            set { _paddingB = value; }
        }

        #endregion

        /// <summary>
        /// Initializes all properties of the WatermarkPadding class
        /// </summary>
        /// <param name="l">Left padding</param>
        /// <param name="t">Top padding</param>
        /// <param name="r">Right padding</param>
        /// <param name="b">Bottom padding</param>
        public WatermarkPadding(int l, int t, int r, int b)
        {
            _paddingL = l;
            _paddingT = t;
            _paddingR = r;
            _paddingB = b;
        }
    }

    /// <summary>
    /// Represents a font object used for typing a text watermark
    /// </summary>
    public class WatermarkFont
    {
        #region Properties
        private string _fontName = "";
        /// <summary>
        /// Gets or sets font name
        /// </summary>
        public string Name
        {
            get { return _fontName; }
            set { _fontName = value; }
        }

        private FontStyle _fontStyle;
        /// <summary>
        /// Gets or sets the font style
        /// (can be bold, italic and/or underlined)
        /// </summary>
        public FontStyle Style
        {
            get { return _fontStyle; }
            set { _fontStyle = value; }
        }

        private FontSizeType _fontSizeType = FontSizeType.Points;
        /// <summary>
        /// Gets or sets the type of font size: either in
        /// points, percents or pixels
        /// </summary>
        public FontSizeType SizeType
        {
            get { return _fontSizeType; }
            set { _fontSizeType = value; }
        }

        private float _fontSize = 8.0f;
        /// <summary>
        /// Gets or sets the size of the font.
        /// </summary>
        public float Size
        {
            get { return _fontSize; }
            set { _fontSize = value; }
        }

        #endregion

        /// <summary>
        /// Creates the wathermark font
        /// </summary>
        public WatermarkFont()
        {
        }

        /// <summary>
        /// Creates a watermark font initializing all of its propertie
        /// </summary>
        /// <param name="fontName">Font name</param>
        /// <param name="fontStyle">Font style</param>
        /// <param name="fontSizeType">Font size type - percents or points</param>
        /// <param name="fontSize">Font size.</param>
        public WatermarkFont(string fontName, FontStyle fontStyle, FontSizeType fontSizeType, float fontSize)
        {
            _fontName = fontName;
            _fontStyle = fontStyle;
            _fontSizeType = fontSizeType;
            _fontSize = fontSize;
        }

        /// <summary>
        /// Makes a copy of another WatermarkFont object
        /// </summary>
        /// <param name="watermarkFont">WatermarkFont object to be copied</param>
        public WatermarkFont(WatermarkFont watermarkFont)
        {
            if (watermarkFont != null)
            {
                this._fontName = string.Copy(watermarkFont.Name);
                this._fontStyle = watermarkFont.Style;
                this._fontSizeType = watermarkFont.SizeType;
                this._fontSize = watermarkFont.Size;
            }
        }

        public WatermarkFont Clone()
        {
            return new WatermarkFont(this);
        }
    }

    /// <summary>
    /// Defines base class for watermarks (image watermarks and text watermarks).
    /// </summary>
    public abstract class WatermarkBase
    {
        /// <summary>
        /// Draws a watermark on the canvasImage
        /// </summary>
        /// <param name="canvasImage">Image on which the watermark is planted</param>
        public abstract void ApplyWatermark(ref Bitmap canvasImage, InputImageFile inputImageFile);

        /// <summary>
        /// Clears all watermark resources.
        /// </summary>
        public virtual void Clear()
        {
        }

        /// <summary>
        /// Checks watermark properties returning true if watermark is valid
        /// or the error info if watermark is invalid.
        /// </summary>
        /// <param name="errorInfo">Error description is returned here if watermark cannot be validated</param>
        /// <returns>True is watermark is valid, false otherwise</returns>
        public virtual bool IsValid(out string errorInfo)
        {
            errorInfo = null;
            return false;
        }

        internal static Rectangle GetBounds(PointF[] points)
        {
            float minX = float.MaxValue;
            float maxX = float.MinValue;
            float minY = float.MaxValue;
            float maxY = float.MinValue;

            foreach (PointF p in points)
            {
                if (minX > p.X) minX = p.X;
                if (maxX < p.X) maxX = p.X;

                if (minY > p.Y) minY = p.Y;
                if (maxY < p.Y) maxY = p.Y;
            }

            return Rectangle.Ceiling(RectangleF.FromLTRB(minX, minY, maxX, maxY));
        }
    }

    #endregion

    #region Image Watermarks

    /// <summary>
    /// Defines an image watermark.
    /// Image watermark can be planted as is or rotated, scaled and positioned in 
    /// absolute coordinates or margin displacement.
    /// </summary>
    public class ImageWatermark : WatermarkBase
    {
        private int _angle;
        /// <summary>
        /// Gets or sets the angle in degrees to rotate watermark by.
        /// Zero will not rotate the watermark.
        /// </summary>
        public int Angle
        {
            get { return _angle; }
            set { _angle = value; }
        }

        private int _transparency;
        /// <summary>
        /// Gets or sets the transparency level of the watermark from 0 (opaque) to 100 (transparent).
        /// Valid transparency levels lie in the range from 0 (opaque) to 100 (transparent)
        /// </summary>
        public int Transparency
        {
            get { return _transparency; }
            set { _transparency = value; }
        }

        private WatermarkPlacement _placement = WatermarkPlacement.BottomRight;
        /// <summary>
        /// Gets or sets the placement of the watermark on the image
        /// </summary>
        public WatermarkPlacement Placement
        {
            get { return _placement; }
            set { _placement = value; }
        }

        private WatermarkMargins _margins = new WatermarkMargins(10, 10, 10, 10);
        /// <summary>
        /// Gets or sets the distance between image's edges and watermark's closest edges
        /// </summary>
        public WatermarkMargins Margins
        {
            get { return _margins; }
            set { _margins = value; }
        }

        private Image _image;
        /// <summary>
        /// Gets or sets the image used as watermark
        /// </summary>
        public Image Image
        {
            get { return _image; }
            set { _image = value; }
        }

        private float _scale = 1.0f;
        /// <summary>
        /// Gets or sets the scaling ratio for watermark image. E.g. 1.0 means original size, 2.0 - double size etc.
        /// </summary>
        public float Scale
        {
            get { return _scale; }
            set { _scale = value; }
        }

        private Color _transparentColor = Color.Transparent;
        /// <summary>
        /// Gets or sets the color used as a transparent color in watermark image.
        /// Pixel colors which are set to this value are not drawn when the image is placed.
        /// </summary>
        public Color TransparentColor
        {
            get { return _transparentColor; }
            set { _transparentColor = value; }
        }

        private int _colorizeRed;
        /// <summary>
        /// Determines the value added to the R channel of the watermark image.
        /// 0 leaves original red value for each pixel as it is,
        /// 255 renders each pixel in the watermark image fully reddish,
        /// leaving the original pixel alpha channel (transparency) value unmodified.
        /// </summary>
        public int ColorizeRed
        {
            get { return _colorizeRed; }
            set { _colorizeRed = value; }
        }

        private int _colorizeGreen;
        /// <summary>
        /// Determines the value added to the G channel of the watermark image.
        /// 0 leaves original green value for each pixel as it is,
        /// 255 renders each pixel in the watermark image fully greenish,
        /// leaving the original pixel alpha channel (transparency) value unmodified.
        /// </summary>
        public int ColorizeGreen
        {
            get { return _colorizeGreen; }
            set { _colorizeGreen = value; }
        }

        private int _colorizeBlue;
        /// <summary>
        /// Determines the value added to the B channel of the watermark image.
        /// 0 leaves original blue value for each pixel as it is,
        /// 255 renders each pixel in the watermark image fully bluish,
        /// leaving the original pixel alpha channel (transparency) value unmodified.
        /// </summary>
        public int ColorizeBlue
        {
            get { return _colorizeBlue; }
            set { _colorizeBlue = value; }
        }

        private bool _absolutePositioning = false;
        /// <summary>
        /// Gets or sets whether the absolute positioning of watermarks should be used.
        /// If true, watermarks are placed relative to the image's top-left corner with specific
        /// offsets determined by AbsoluteX and AbsoluteY properies.
        /// </summary>
        public bool UseAbsolutePositioning
        {
            get { return _absolutePositioning; }
            set { _absolutePositioning = value; }
        }

        private AbsoluteCoordinateUnits _absoluteUnits;
        /// <summary>
        /// Gets or sets the absolute coordinate units.
        /// If MeasurementUnits.Pixel, AbsoluteX and AbsoluteY properties specify coordinates of watermark's
        /// top left corner in pixels relative to the original image's top-left corner location.
        /// If MeasurementUnits.Percent, AbsoluteX and AbsoluteY properties are percents.
        /// </summary>
        public AbsoluteCoordinateUnits AbsoluteCoordinateUnits
        {
            get { return _absoluteUnits; }
            set { _absoluteUnits = value; }
        }

        private float _absoluteX;
        /// <summary>
        /// Gets or sets the X coordinate of watermark's top-left corner.
        /// Measurement units are determined by AbsoluteCoordinateUnits property.
        /// </summary>
        public float AbsoluteX
        {
            get { return _absoluteX; }
            set { _absoluteX = value; }
        }

        private float _absoluteY;
        /// <summary>
        /// Gets or sets Y coordinate of watermark's top-left corner.
        /// Measurement units are determined by AbsoluteCoordinateUnits property.
        /// </summary>
        public float AbsoluteY
        {
            get { return _absoluteY; }
            set { _absoluteY = value; }
        }

        /// <summary>
        /// Initializes new ImageWatermark object
        /// </summary>
        public ImageWatermark()
        {
        }

        /// <summary>
        /// Initializes new ImageWatermark object with an image
        /// </summary>
        /// <param name="imageFile">Image file used as watermark</param>
        public ImageWatermark(string imageFile)
        {
            SetWatermarkImage(imageFile);
        }

        /// <summary>
        /// Initializes new ImageWatermark object with an image
        /// </summary>
        /// <param name="image">Image used as watermark</param>
        public ImageWatermark(Image image)
        {
            _image = image;
        }

        /// <summary>
        /// Sets watermark image.
        /// E.g. if you specify "[MyWatermark]" for image watermark, the image named
        /// "MyWatermark" is taken from the embedded resources.
        /// To clear specified watermarks, use SetWatermarkImage(null).
        /// Exceptions: if specified image cannot be load, the call will fail.
        /// </summary>
        /// <param name="imageFile">Image file used as a watermark image.
        /// Specify path to image file or builtin watermark (builtin watermark names must be enclosed into []).
        /// For example, "[logo-256]".</param>
        public virtual void SetWatermarkImage(string imageFile)
        {
            if (string.IsNullOrEmpty(imageFile))
            {
                this._image = null;
                return;
            }

            if (imageFile[0] == '[' && imageFile[imageFile.Length - 1] == ']')
            {
                // Watermarks being sent in as "[watermark-name]" are loaded from the Resources.
                try
                {
                    string resourceName = "Bytescout.Watermarking.Properties.Resources";
                    ResourceManager rm = new ResourceManager(resourceName, typeof(Bytescout.Watermarking.Properties.Resources).Assembly);
                    _image = (Bitmap)rm.GetObject(imageFile.Trim(' ', '[', ']'));
                }
                catch (ArgumentException ex)
                {
                    throw new WatermarkingException("Cannot find the specified watermark image in the Resources assembly.", ex);
                }
            }
            else
            {
                try
                {
                    //Watermarks which are not sent in as "[watermark-name]" are loaded as is,
                    // independent of the watermarks packaged in the Resources.
                    _image = new Bitmap(imageFile);
                }
                catch (ArgumentException ex)
                {
                    throw new WatermarkingException("Cannot find the specified watermark image file.", ex);
                }
            }
        }

        /// <summary>
        /// Returns the watermark's top/left corner coordinates computed from the image's dimensions
        /// and placement position.
        /// </summary>
        /// <param name="image">Image to be watermarked</param>
        /// <returns>Watermark's top/left corner coordinates</returns>
        private PointF GetWatermarkPosition(Image image)
        {
            PointF watermarkPosition = new PointF();
            RectangleF watermarkRect = new RectangleF();

            int l, t, r, b;

            if (_margins.Units == WatermarkMarginUnits.Pixel)
            {
                l = _margins.Left;
                t = _margins.Top;
                r = _margins.Right;
                b = _margins.Bottom;
            }
            else
            {
                l = (int)(image.Width / 100f * _margins.Left);
                t = (int)(image.Height / 100f * _margins.Top);
                r = (int)(image.Width / 100f * _margins.Right);
                b = (int)(image.Height / 100f * _margins.Bottom);
            }

            using (Graphics g = Graphics.FromImage(image))
            {
                SizeF wmSize = new SizeF(Image.Width * Scale, Image.Height * Scale);

                switch (Placement)
                {
                    //compute position depending on watermark placement
                    case WatermarkPlacement.TopLeft:
                        watermarkPosition.X = l;
                        watermarkPosition.Y = t;
                        break;

                    case WatermarkPlacement.TopCenter:
                        watermarkPosition.X = image.Width / 2 - wmSize.Width / 2;
                        watermarkPosition.Y = t;
                        break;

                    case WatermarkPlacement.TopRight:
                        watermarkPosition.X = image.Width - wmSize.Width - r;
                        watermarkPosition.Y = t;
                        break;

                    case WatermarkPlacement.MiddleLeft:
                        watermarkPosition.X = l;
                        watermarkPosition.Y = image.Height / 2 - wmSize.Height / 2;
                        break;

                    case WatermarkPlacement.MiddleCenter:
                        watermarkPosition.X = image.Width / 2 - wmSize.Width / 2;
                        watermarkPosition.Y = image.Height / 2 - wmSize.Height / 2;
                        break;

                    case WatermarkPlacement.MiddleRight:
                        watermarkPosition.X = image.Width - wmSize.Width - r;
                        watermarkPosition.Y = image.Height / 2 - wmSize.Height / 2;
                        break;

                    case WatermarkPlacement.BottomLeft:
                        watermarkPosition.X = l;
                        watermarkPosition.Y = image.Height - wmSize.Height - b;
                        break;

                    case WatermarkPlacement.BottomCenter:
                        watermarkPosition.X = image.Width / 2 - wmSize.Width / 2;
                        watermarkPosition.Y = image.Height - wmSize.Height - b;
                        break;

                    case WatermarkPlacement.BottomRight:
                        watermarkPosition.X = image.Width - wmSize.Width - r;
                        watermarkPosition.Y = image.Height - wmSize.Height - b;
                        break;
                }

                if (Angle != 0)
                {
                    //for rotated images, they should be aligned properly:

                    //create a rect with original image sizes
                    PointF[] points = new PointF[]{
						new PointF(0f, 0f),
						new PointF(wmSize.Width, 0),
						new PointF(wmSize.Width, wmSize.Height),
						new PointF(0, wmSize.Height)
					};

                    //align rect with the same transformations applied
                    g.TranslateTransform(watermarkPosition.X, watermarkPosition.Y);
                    g.RotateTransform(Angle);
                    using (System.Drawing.Drawing2D.Matrix worldTransform = g.Transform) worldTransform.TransformPoints(points); // libgdiplus has no Graphics.TransformPoints

                    //get final rectangle representing the aligned box of rotated image
                    watermarkRect = GetBounds(points);

                    PointF oldWatermarkPosition = new PointF(watermarkPosition.X, watermarkPosition.Y);

                    //shift positioned rotated image depending of the placement
                    switch (Placement)
                    {
                        case WatermarkPlacement.TopLeft:
                            watermarkPosition.X = watermarkPosition.X + (watermarkPosition.X - watermarkRect.Left);
                            watermarkPosition.Y = watermarkPosition.Y + (watermarkPosition.Y - watermarkRect.Top);
                            break;

                        case WatermarkPlacement.MiddleLeft:
                            watermarkPosition.X = watermarkPosition.X + (watermarkPosition.X - watermarkRect.Left);
                            watermarkPosition.Y = watermarkPosition.Y + (watermarkPosition.Y + wmSize.Height / 2 - (watermarkRect.Top + watermarkRect.Height / 2));
                            break;

                        case WatermarkPlacement.BottomLeft:
                            watermarkPosition.X = watermarkPosition.X + (watermarkPosition.X - watermarkRect.Left);
                            watermarkPosition.Y = watermarkPosition.Y + (watermarkPosition.Y + wmSize.Height - watermarkRect.Bottom);
                            break;

                        case WatermarkPlacement.TopCenter:
                            watermarkPosition.X = watermarkPosition.X + (watermarkPosition.X + wmSize.Width / 2 - (watermarkRect.Left + watermarkRect.Width / 2));
                            watermarkPosition.Y = watermarkPosition.Y + (watermarkPosition.Y - watermarkRect.Top);
                            break;

                        case WatermarkPlacement.MiddleCenter:
                            watermarkPosition.X = watermarkPosition.X + (watermarkPosition.X + wmSize.Width / 2 - (watermarkRect.Left + watermarkRect.Width / 2));
                            watermarkPosition.Y = watermarkPosition.Y + (watermarkPosition.Y + wmSize.Height / 2 - (watermarkRect.Top + watermarkRect.Height / 2));
                            break;

                        case WatermarkPlacement.BottomCenter:
                            watermarkPosition.X = watermarkPosition.X + (watermarkPosition.X + wmSize.Width / 2 - (watermarkRect.Left + watermarkRect.Width / 2));
                            watermarkPosition.Y = watermarkPosition.Y + (watermarkPosition.Y + wmSize.Height - watermarkRect.Bottom);
                            break;

                        case WatermarkPlacement.TopRight:
                            watermarkPosition.X = watermarkPosition.X + (watermarkPosition.X + wmSize.Width - watermarkRect.Right);
                            watermarkPosition.Y = watermarkPosition.Y + (watermarkPosition.Y - watermarkRect.Top);
                            break;

                        case WatermarkPlacement.MiddleRight:
                            watermarkPosition.X = watermarkPosition.X + (watermarkPosition.X + wmSize.Width - watermarkRect.Right);
                            watermarkPosition.Y = watermarkPosition.Y + (watermarkPosition.Y + wmSize.Height / 2 - (watermarkRect.Top + watermarkRect.Height / 2));
                            break;

                        case WatermarkPlacement.BottomRight:
                            watermarkPosition.X = watermarkPosition.X + (watermarkPosition.X + wmSize.Width - watermarkRect.Right);
                            watermarkPosition.Y = watermarkPosition.Y + (watermarkPosition.Y + wmSize.Height - watermarkRect.Bottom);
                            break;
                    }

                    watermarkRect.Offset(watermarkPosition.X - oldWatermarkPosition.X,
                        watermarkPosition.Y - oldWatermarkPosition.Y);
                }

                if (UseAbsolutePositioning)
                {
                    //there is no need to return watermarkRect as it will not be used anymore
                    //see ApplyWatermark() code
                    if (AbsoluteCoordinateUnits == AbsoluteCoordinateUnits.Pixel)
                    {
                        watermarkPosition.X = watermarkRect.X = AbsoluteX;
                        watermarkPosition.Y = watermarkRect.Y = AbsoluteY;
                    }
                    else
                    {
                        watermarkPosition.X = watermarkRect.X = image.Width * AbsoluteX / 100;
                        watermarkPosition.Y = watermarkRect.Y = image.Height * AbsoluteY / 100;
                    }
                }
            }
            return watermarkPosition;
        }

        /// <summary>
        /// Applies image watermark on the source image.
        /// </summary>
        /// <param name="canvasImage">Source image to be watermarked</param>
        /// <param name="inputImageFile">continuous input file information</param>
        public override void ApplyWatermark(ref Bitmap canvasImage, InputImageFile inputImageFile)
        {
            if (canvasImage == null)
            {
                canvasImage = (Bitmap)inputImageFile.Image;
            }

            //draw watermark
            using (Graphics g = Graphics.FromImage(canvasImage))
            {
                //image transparency
                ImageAttributes imageAttributes = new ImageAttributes();

                #region Use color matrix to set coplor, transparency and other attributes of the watermark image
                float[][] array = 
				{
					new float[]{1, 0, 0, 0, 0},
					new float[]{0, 1, 0, 0, 0},
					new float[]{0, 0, 1, 0, 0},
					new float[]{0, 0, 0, (100 - Transparency) / 100.0f, 0},
					new float[]{ColorizeRed / 255.0f, ColorizeGreen / 255.0f, ColorizeBlue / 255.0f, 0, 0, 1}
				};
                ColorMatrix cm = new ColorMatrix(array);
                imageAttributes.SetColorMatrix(cm, ColorMatrixFlag.Default, ColorAdjustType.Bitmap);

                #endregion

                PointF watermarkOrigin = GetWatermarkPosition(canvasImage);
                SizeF watermarkSize = new SizeF(Image.Width * Scale, Image.Height * Scale);

                g.InterpolationMode = InterpolationMode.HighQualityBicubic;
                g.PixelOffsetMode = PixelOffsetMode.HighQuality;
                g.CompositingQuality = CompositingQuality.HighQuality;

                RectangleF targetRectangle;

                if (Angle != 0)
                {
                    g.TranslateTransform(watermarkOrigin.X, watermarkOrigin.Y);
                    g.RotateTransform((float)Angle);
                    targetRectangle = new RectangleF(0, 0, watermarkSize.Width, watermarkSize.Height);
                }
                else
                {
                    targetRectangle = new RectangleF(watermarkOrigin.X, watermarkOrigin.Y, watermarkSize.Width, watermarkSize.Height);
                }

                if (TransparentColor != Color.Transparent)
                {
                    using (Bitmap watermark = (Bitmap)Image.Clone())
                    {
                        watermark.MakeTransparent(TransparentColor);

                        g.DrawImage(watermark, Rectangle.Ceiling(targetRectangle),
                            0, 0, Image.Width, Image.Height,
                            GraphicsUnit.Pixel, imageAttributes);
                    }
                }
                else
                {
                    g.DrawImage(Image, Rectangle.Ceiling(targetRectangle),
                            0, 0, Image.Width, Image.Height,
                            GraphicsUnit.Pixel, imageAttributes);
                }
            }
        }

        /// <summary>
        /// Clears all resources used by the watermark image including the original one.
        /// </summary>
        public override void Clear()
        {
            base.Clear();

            if (_image != null)
            {
                _image.Dispose();
            }

            _image = null;
        }

        /// <summary>
        /// Sets new value for the color replaced with transparency.
        /// </summary>
        /// <param name="a">Alpha channel</param>
        /// <param name="r">R channel</param>
        /// <param name="g">G channel</param>
        /// <param name="b">B channel</param>
        public void SetTransparentColor(int a, int r, int g, int b)
        {
            _transparentColor = Color.FromArgb(a, r, g, b);
        }
    }

    #endregion
}
