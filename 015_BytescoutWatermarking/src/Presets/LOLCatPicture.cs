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
	public class LOLCatPicture:WatermarkBase 
	{
		#region LOLCatPicture members

		private string _text1 = "";
		private string _text2 = "";
		private WatermarkFont _font1 = new WatermarkFont ("Impact", FontStyle.Regular, FontSizeType.Percents, 13); 
		private WatermarkFont _font2 = new WatermarkFont("Impact", FontStyle.Regular, FontSizeType.Percents, 13);
		private Color _textColor1 = Color.White;
		private Color _textColor2 = Color.White;
		private WatermarkPlacement _textPlacement1;
		private WatermarkPlacement _textPlacement2 = WatermarkPlacement.BottomRight;
		private TextAlignment _textAlignment1;
		private TextAlignment _textAlignment2;
		private bool  _outline1 = true;
		private bool  _outline2 = true;
        private int _maxWidth = 500;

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
					_font1 = new WatermarkFont ("Impact", FontStyle.Regular, FontSizeType.Percents, 13); 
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
					_font2 = new WatermarkFont("Impact", FontStyle.Regular, FontSizeType.Percents, 13);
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
		/// Gets or sets a flag that indicates whether the Text1 is rendered with outline.
		/// </summary>
		public bool Outline1
		{
			get { return _outline1;}
			set { _outline1 = value;}
		}

		/// <summary>
		/// Gets or sets a flag that indicates whether the Text2 is rendered with outline.
		/// </summary>
		public bool Outline2
		{
			get { return _outline2;}
			set { _outline2 = value;}
		}

		/// <summary>
		/// Gets or sets Text1 placement on image.
		/// </summary>
		public WatermarkPlacement TextPlacement1
		{
			get { return _textPlacement1;}
			set { _textPlacement1 = value;}
		}

		/// <summary>
		/// Gets or sets Text2 placement on image.
		/// </summary>
		public WatermarkPlacement TextPlacement2
		{
			get { return _textPlacement2;}
			set { _textPlacement2 = value;}
		}

		/// <summary>
		/// Gets or sets Text1 alignment.
		/// </summary>
		public TextAlignment TextAlignment1
		{
			get { return _textAlignment1;}
			set { _textAlignment1 = value;}
		}

		/// <summary>
		/// Gets or sets Text2 alignment.
		/// </summary>
		public TextAlignment TextAlignment2
		{
			get { return _textAlignment2;}
			set { _textAlignment2 = value;}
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


		#endregion 

		#region ctors
		
		/// <summary>
		/// Initializes a new instance of the LOLCatPicture class.
		/// </summary>
		public LOLCatPicture()
		{

		}







		#endregion
	
		#region Methods

        private PointF GetTextDrawPoint (Size canvasSize, SizeF textSize, WatermarkPlacement placement, TextAlignment alignment)
        {
            PointF location = PointF.Empty;

            switch (alignment)
            {
                case TextAlignment.Left:
                {
                    switch (placement)
                    {
                        case WatermarkPlacement.TopLeft:
                        case WatermarkPlacement.MiddleLeft:
                        case WatermarkPlacement.BottomLeft:
                            location.X = 15.0F;
                            break;
                        case WatermarkPlacement.TopCenter:
                        case WatermarkPlacement.MiddleCenter:
                        case WatermarkPlacement.BottomCenter:
                            location.X = canvasSize.Width / 2 - textSize.Width / 2;
                            break;
                        case WatermarkPlacement.TopRight:
                        case WatermarkPlacement.MiddleRight:
                        case WatermarkPlacement.BottomRight:
                            location.X = canvasSize.Width - textSize.Width - 15;
                            break;
                    }
                } 
                    break;
                case TextAlignment.Center:
                {
                    switch (placement)
                    {
                        case WatermarkPlacement.TopLeft:
                        case WatermarkPlacement.MiddleLeft:
                        case WatermarkPlacement.BottomLeft:
                            location.X = 15.0F + textSize.Width / 2;
                            break;
                        case WatermarkPlacement.TopCenter:
                        case WatermarkPlacement.MiddleCenter:
                        case WatermarkPlacement.BottomCenter:
                            location.X = canvasSize.Width / 2;
                            break;
                        case WatermarkPlacement.TopRight:
                        case WatermarkPlacement.MiddleRight:
                        case WatermarkPlacement.BottomRight:
                            location.X = canvasSize.Width - textSize.Width / 2 - 15;
                            break;
                    }
                } 
                    break;
				case TextAlignment.Right:
				{
					switch (placement)
					{
						case WatermarkPlacement.TopLeft:
						case WatermarkPlacement.MiddleLeft:
						case WatermarkPlacement.BottomLeft:
							location.X = 15.0F + textSize.Width;
							break;
						case WatermarkPlacement.TopCenter:
						case WatermarkPlacement.MiddleCenter:
						case WatermarkPlacement.BottomCenter:
							location.X = canvasSize.Width / 2 + textSize.Width / 2;
							break;
						case WatermarkPlacement.TopRight:
						case WatermarkPlacement.MiddleRight:
						case WatermarkPlacement.BottomRight:
							location.X = canvasSize.Width- 15;
							break;
					}
				} 
					break;

            }

            switch (placement)
            {
                case WatermarkPlacement.TopLeft:
                case WatermarkPlacement.TopCenter:
                case WatermarkPlacement.TopRight:
                    location.Y = 5.0F;
                    break;
                case WatermarkPlacement.MiddleLeft:
                case WatermarkPlacement.MiddleCenter:
                case WatermarkPlacement.MiddleRight:
                    location.Y = canvasSize.Height / 2 - textSize.Height / 2;
                    break;
                case WatermarkPlacement.BottomLeft:
                case WatermarkPlacement.BottomCenter:
                case WatermarkPlacement.BottomRight:
                    location.Y = canvasSize.Height - textSize.Height - 5;
                    break;
            }

            return location;
        }

		private void CalculateSizeAndPosition (Size canvasSize,
			out float fontSizeInPixels1,
			out float fontSizeInPixels2,
            out PointF textDrawPoint1,
            out PointF textDrawPoint2)
        {
            fontSizeInPixels1 = 0;
            fontSizeInPixels2 = 0;
            textDrawPoint1 = PointF.Empty;
            textDrawPoint2 = PointF.Empty;

            SizeF textSize1 = SizeF.Empty;
            SizeF textSize2 = SizeF.Empty;
            using (Bitmap bmp = new Bitmap (1,1))
            using (Graphics g = Graphics.FromImage (bmp))
            {
                 if (!System.String.IsNullOrEmpty(Text1))
                {
                    if (Font1.SizeType == FontSizeType.Percents)
                        fontSizeInPixels1 = (float)System.Math.Round(canvasSize.Height / 100.0F * Font1.Size);
                    else
                        fontSizeInPixels1 = (float)System.Math.Round((float)Font1.Size * 96.0F / 72.0F);

					fontSizeInPixels1 = System.Math.Max (fontSizeInPixels1, 1);

                    using (Font f = new Font (Font1.Name, fontSizeInPixels1, Font1.Style, GraphicsUnit.Pixel))
                        textSize1 = g.MeasureString(Text1, f);
                    textDrawPoint1 = GetTextDrawPoint(canvasSize, textSize1, TextPlacement1,  TextAlignment1);
                }
                
                
                if (!System.String.IsNullOrEmpty(Text2))
                {
                    if (Font2.SizeType == FontSizeType.Percents)
                        fontSizeInPixels2 = (float)System.Math.Round(canvasSize.Height / 100.0F * Font2.Size);
                    else
                        fontSizeInPixels2 = (float)System.Math.Round((float)Font2.Size * 96.0F / 72.0F);

					fontSizeInPixels2 = System.Math.Max (fontSizeInPixels2, 1);

                    using (Font f = new Font (Font2.Name, fontSizeInPixels2, Font2.Style, GraphicsUnit.Pixel))
                        textSize2 = g.MeasureString(Text2, f);
                    textDrawPoint2 = GetTextDrawPoint(canvasSize, textSize2, TextPlacement2,  TextAlignment2);

                }

            }
            
        }

		public override void ApplyWatermark(ref Bitmap inputImage, InputImageFile inputImageFile)
		{
            Size canvasSize = new Size();
			if (inputImage == null)
				inputImage = (Bitmap)inputImageFile.Image;

            canvasSize.Width = MaxWidth; 
            canvasSize.Height = (int)((float)MaxWidth*(float)inputImage.Height/(float)inputImage.Width);

            // Calculate image size and position
            Rectangle imgRect = new Rectangle(0, 0, canvasSize.Width, canvasSize.Height);
            float fontSizeInPixels1, fontSizeInPixels2;
            PointF textDrawPoint1, textDrawPoint2;
            CalculateSizeAndPosition (
                canvasSize,
                out fontSizeInPixels1,
                out fontSizeInPixels2,
                out textDrawPoint1,
                out textDrawPoint2);

            // Apply watermark on image
            Bitmap canvas = new Bitmap(canvasSize.Width, canvasSize.Height);
            using (Graphics g = Graphics.FromImage(canvas))
            {
                g.TextRenderingHint = TextRenderingHint.AntiAliasGridFit;
                g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                g.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.HighQuality;
                g.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;
                g.SmoothingMode = SmoothingMode.AntiAlias;

                g.FillRectangle(Brushes.Black, 0, 0, canvas.Width, canvas.Height);
                g.DrawImage(inputImage, imgRect, 0, 0, inputImage.Width, inputImage.Height, GraphicsUnit.Pixel);

                StringFormat sf = StringFormat.GenericTypographic;
                if (!System.String.IsNullOrEmpty(Text1))
                {
					string text = Macros.PreprocessText (Text1, inputImageFile);

					switch (TextAlignment1)
					{
						case TextAlignment.Right:
							sf.Alignment = StringAlignment.Far;
							break;
						case TextAlignment.Center:
							sf.Alignment = StringAlignment.Center;
							break;
						default:
							sf.Alignment = StringAlignment.Near;
							break;
					}

					using (Font font = new Font(Font1.Name, fontSizeInPixels1, Font1.Style, GraphicsUnit.Pixel))
					{
						textDrawPoint1 = GetTextDrawPoint(canvasSize, g.MeasureString(text, font), TextPlacement1, TextAlignment1);
						if (Outline1)
						{
							DrawOutlineText (g, text, font, textDrawPoint1, new SolidBrush (TextColor1), Brushes.Black, sf);
						}
						else
						{
							g.DrawString(text, font, new SolidBrush(TextColor1), textDrawPoint1.X, textDrawPoint1.Y, sf);
						}
					}
                }
                
                if (!System.String.IsNullOrEmpty(Text2))
                {
					string text = Macros.PreprocessText (Text2, inputImageFile);

					switch (TextAlignment2)
					{
						case TextAlignment.Right:
							sf.Alignment = StringAlignment.Far;
							break;
						case TextAlignment.Center:
							sf.Alignment = StringAlignment.Center;
							break;
						default:
							sf.Alignment = StringAlignment.Near;
							break;
					}

                    using (Font font = new Font(Font2.Name, fontSizeInPixels2, Font2.Style, GraphicsUnit.Pixel))
                    {
                        textDrawPoint2 = GetTextDrawPoint(canvasSize, g.MeasureString(text, font), TextPlacement2, TextAlignment2);
                        if (Outline2)
                        {
							DrawOutlineText (g, text, font, textDrawPoint2, new SolidBrush (TextColor2), Brushes.Black, sf);
                        }
                        else
                        {
							g.DrawString(text, font, new SolidBrush(TextColor2), textDrawPoint2.X, textDrawPoint2.Y, sf);
                        }
                    }
                }
            }
				

			inputImage.Dispose ();
			inputImage = canvas;
		}

		private void DrawOutlineText (Graphics g, string text, Font font, PointF p, Brush textBrush, Brush outlineBrush, StringFormat sf)
        {
			using (Pen outlinePen = new Pen (Color.Black, 8))
			using (GraphicsPath path = new GraphicsPath())
			{
				outlinePen.LineJoin = LineJoin.Round;

				path.AddString(text, font.FontFamily, (int)font.Style, font.Size, p, sf);
				using (GraphicsPath outlinePath = (GraphicsPath)path.Clone ())
				{
					outlinePath.Widen (outlinePen);

					g.FillPath(outlineBrush, outlinePath);
					g.FillPath(textBrush, path);
				}
			}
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

		#endregion





	}
}
