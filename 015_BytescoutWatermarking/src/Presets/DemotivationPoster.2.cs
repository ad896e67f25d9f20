using System;
using System.Linq;
using System.Drawing;
using System.Drawing.Text;
using System.Drawing.Drawing2D;
#if !COMPACT_FRAMEWORK
#else
#endif

namespace Bytescout.Watermarking.Presets
{
	/// <summary>
	/// Class for text-based watermarking of images.
	/// </summary>
	public class DemotivationPoster :WatermarkBase 
	{
		#region DemotivationPoster members

		private string _text1 = "";
		private string _text2 = "";
		private WatermarkFont _font1 = new WatermarkFont ("Times New Roman", FontStyle.Bold, FontSizeType.Percents, 10); 
		private WatermarkFont _font2 = new WatermarkFont("Arial", FontStyle.Regular, FontSizeType.Percents, 8);
		private Color _textColor1 = Color.White;
		private Color _textColor2 = Color.White;
        private int _maxWidth = 500;
        private Color _backColor = Color.Black;
        private Color _frameColor = Color.White;

		/// <summary>
		/// Gets or sets the first text line to print on images.
		/// You can use custom macros inside text fields.
		/// Please see the <see cref="Macros"/> class for more information.
		/// </summary>
		public string Text1
		{
			get { return _text1;}
			set { _text1 = value;}
		}

		/// <summary>
		/// Gets or sets the second text line to print on images.
		/// You can use custom macros inside text fields.
		/// Please see the <see cref="Macros"/> class for more information.
		/// </summary>
		public string Text2
		{
			get { return _text2;}
			set { _text2 = value;}
		}

		/// <summary>
		/// Gets or sets the font used to print the Text1.
		/// </summary>
		public WatermarkFont Font1
		{
			get { return _font1; }
			set 
			{
				_font1 = value;
				if (_font1 == null)
					_font1 = new WatermarkFont ("Times New Roman", FontStyle.Bold, FontSizeType.Percents, 10); 
			}
		}
		/// <summary>
		/// Gets or sets the font used to print the Text2.
		/// </summary>
		public WatermarkFont Font2
		{
			get { return _font2; }
			set 
			{
				_font2 = value;
				if (_font2 == null)
					_font2 = new WatermarkFont("Arial", FontStyle.Regular, FontSizeType.Percents, 8);
			}
		}

		/// <summary>
		/// Gets or sets the Text1 color.
		/// </summary>
		public Color TextColor1
		{
			get { return _textColor1;}
			set { _textColor1 = value;}
		}

		/// <summary>
		/// Gets or sets the Text2 color.
		/// </summary>
		public Color TextColor2
		{
			get { return _textColor2;}
			set { _textColor2 = value;}
		}

        /// <summary>
        /// Gets or sets maximum width of result image. 
        /// </summary>
        public int MaxWidth
        {
            get { return _maxWidth;}
            set 
            {
                if (value <= 0)
                    _maxWidth = 500;
                else
                    _maxWidth = value;
            }
        }

        public Color BackgroundColor
        {
            get { return _backColor; }
            set { _backColor = value; }
        }

        public Color FrameColor
        {
            get { return _frameColor; }
            set { _frameColor = value; }
        }


		#endregion 

		#region ctors
		
		/// <summary>
		/// Initializes a new instance of the DemotivationPoster class.
		/// </summary>
		public DemotivationPoster()
		{

		}







		#endregion
	
		#region Methods

        private void CalculateSizeAndPosition(Bitmap image,
            out Size canvasSize,
            out float fontSizeInPixels1,
            out float fontSizeInPixels2,
            out PointF textDrawPoint1,
            out PointF textDrawPoint2,
            out Rectangle imageRect)
        {
            canvasSize = Size.Empty;
            fontSizeInPixels1 = 0;
            fontSizeInPixels2 = 0;
            textDrawPoint1 = PointF.Empty;
            textDrawPoint2 = PointF.Empty;
            imageRect = Rectangle.Empty;

            if (image.Width + 80 > MaxWidth)
            {
                canvasSize.Width = MaxWidth;
                imageRect.Width = MaxWidth - 80;
                imageRect.Height = (int)((float)imageRect.Width * (float)image.Height / (float)image.Width);
            } 
            else
            {
                canvasSize.Width = image.Width + 80;
                imageRect.Width = image.Width;
                imageRect.Height = image.Height;
            }

            imageRect.X = imageRect.Y = 40;

            SizeF textSize1 = SizeF.Empty;
            SizeF textSize2 = SizeF.Empty;
            using (Bitmap bmp = new Bitmap (1,1))
            using (Graphics g = Graphics.FromImage (bmp))
            {
                if (!System.String.IsNullOrEmpty(Text1))
                {
                    if (Font1.SizeType == FontSizeType.Percents)
                        fontSizeInPixels1 = (float)System.Math.Round(imageRect.Height / 100.0F * Font1.Size);
                    else
                        fontSizeInPixels1 = (float)System.Math.Round((float)Font1.Size * 96.0F / 72.0F);

                    fontSizeInPixels1 = System.Math.Max(fontSizeInPixels1, 1);

                    using (Font f = new Font (Font1.Name, fontSizeInPixels1, Font1.Style, GraphicsUnit.Pixel))
                        textSize1 = g.MeasureString(Text1, f);
                }
                
                
                if (!System.String.IsNullOrEmpty(Text2))
                {
                    if (Font2.SizeType == FontSizeType.Percents)
                        fontSizeInPixels2 = (float)System.Math.Round(imageRect.Height / 100.0F * Font2.Size);
                    else
                        fontSizeInPixels2 = (float)System.Math.Round((float)Font2.Size * 96.0F / 72.0F);

                    fontSizeInPixels2 = System.Math.Max(fontSizeInPixels2, 1);

                    using (Font f = new Font (Font2.Name, fontSizeInPixels2, Font2.Style, GraphicsUnit.Pixel))
                        textSize2 = g.MeasureString(Text2, f);
                }
            }

            canvasSize.Height = 40 + imageRect.Height + 30;

            if (!textSize1.IsEmpty)
            {
                textDrawPoint1.X = (float)(canvasSize.Width / 2);
                textDrawPoint1.Y = (float)(canvasSize.Height);
                canvasSize.Height += (int)(textSize1.Height);
            }

            if (!textSize2.IsEmpty)
            {
                textDrawPoint2.X = (float)(canvasSize.Width / 2);
                if (!textSize1.IsEmpty)
                    canvasSize.Height += 10;
                textDrawPoint2.Y = (float)(canvasSize.Height);
                canvasSize.Height += (int)(textSize2.Height);
            }

            canvasSize.Height += 40;
        }

		public override void ApplyWatermark(ref Bitmap inputImage, InputImageFile inputImageFile)
		{
			if (inputImage == null)
				inputImage = (Bitmap)inputImageFile.Image;

            // Calculate image size and position
            Size canvasSize;
            float fontSizeInPixels1;
            float fontSizeInPixels2;
            PointF textDrawPoint1;
            PointF textDrawPoint2;
            Rectangle imageRect;
            CalculateSizeAndPosition(inputImage, out canvasSize, out fontSizeInPixels1, out fontSizeInPixels2, out textDrawPoint1, out textDrawPoint2, out imageRect);

            // Apply watermark on image
            Bitmap canvas = new Bitmap(canvasSize.Width, canvasSize.Height);
            using (Graphics g = Graphics.FromImage(canvas))
            {
                g.TextRenderingHint = TextRenderingHint.ClearTypeGridFit;
                g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                g.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.HighQuality;
                g.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;
                g.SmoothingMode = SmoothingMode.AntiAlias;

                using (Brush bkBrush = new SolidBrush(BackgroundColor))
                    g.FillRectangle(bkBrush, 0, 0, canvas.Width, canvas.Height);

                using (Pen framePen = new Pen(FrameColor, 2.0f))
                {
                    Rectangle rect = imageRect;
                    rect.Inflate(3, 3);
                    g.DrawRectangle(framePen, rect);
                }                
                
                g.DrawImage(inputImage, imageRect, 0, 0, inputImage.Width, inputImage.Height, GraphicsUnit.Pixel);

                StringFormat sf = StringFormat.GenericTypographic;
                sf.Alignment = StringAlignment.Center;
                if (!System.String.IsNullOrEmpty(Text1))
                {
                    string text = Macros.PreprocessText(Text1, inputImageFile);
                    using (Font font = new Font(Font1.Name, fontSizeInPixels1, Font1.Style, GraphicsUnit.Pixel))
                    {
                        g.DrawString(text, font, new SolidBrush(TextColor1), textDrawPoint1.X, textDrawPoint1.Y, sf);
                    }
                }
                
                if (!System.String.IsNullOrEmpty(Text2))
                {
                    string text = Macros.PreprocessText(Text2, inputImageFile);
                    using (Font font = new Font(Font2.Name, fontSizeInPixels2, Font2.Style, GraphicsUnit.Pixel))
                    {
                        g.DrawString(text, font, new SolidBrush(TextColor2), textDrawPoint2.X, textDrawPoint2.Y, sf);
                    }
                }
            }
				

			inputImage.Dispose ();
			inputImage = canvas;
		}

        /// <summary>
        /// Determines whether the specified watermark is valid.
        /// </summary>
        /// <param name="errorInfo"></param>
        /// <returns></returns>
		public override bool IsValid(out string errorInfo)
		{
			errorInfo = null;

			if (System.String.IsNullOrEmpty(Text1) && System.String.IsNullOrEmpty(Text2))
			{
				errorInfo = "Please enter some text.";
				return false;
			}

			if (this.MaxWidth < 1)
			{
				errorInfo = "Invalid max width.";
				return false;
			}
				 
			return true;
		}

        /// <summary>
        /// Sets Text1 color.
        /// </summary>
        /// <param name="a">>Represents alpha</param>
        /// <param name="r">>Represents red</param>
        /// <param name="g">>Represents green</param>
        /// <param name="b">>Represents blue</param>
        public void SetTextColor1(int a, int r, int g, int b)
        {
            _textColor1 = Color.FromArgb(a, r, g, b);
        }

        /// <summary>
        /// Sets Text2 color.
        /// </summary>
        /// <param name="a">>Represents alpha</param>
        /// <param name="r">>Represents red</param>
        /// <param name="g">>Represents green</param>
        /// <param name="b">>Represents blue</param>
        public void SetTextColor2(int a, int r, int g, int b)
        {
            _textColor2 = Color.FromArgb(a, r, g, b);
        }

        /// <summary>
        /// Sets background color color.
        /// </summary>
        /// <param name="a">>Represents alpha</param>
        /// <param name="r">>Represents red</param>
        /// <param name="g">>Represents green</param>
        /// <param name="b">>Represents blue</param>
        public void SetBackgroundColor(int a, int r, int g, int b)
        {
            _backColor = Color.FromArgb(a, r, g, b);
        }

        /// <summary>
        /// Sets frame color
        /// </summary>
        /// <param name="a">>Represents alpha</param>
        /// <param name="r">>Represents red</param>
        /// <param name="g">>Represents green</param>
        /// <param name="b">>Represents blue</param>
        public void SetFrameColor(int a, int r, int g, int b)
        {
            _frameColor = Color.FromArgb(a, r, g, b);
        }

		#endregion

	}
}
