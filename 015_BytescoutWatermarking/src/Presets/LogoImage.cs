using System.Drawing;

namespace Bytescout.Watermarking.Presets
{
    public class LogoImage : WatermarkBase
    {
        private readonly ImageWatermark imageWatermark;

        private string imageFile;

        public string ImageFile
        {
            get { return this.imageFile; }
            set { this.SetWatermarkImage(value); }
        }

        /// <summary>
		/// Gets or sets rotation angle of watermark.
        /// </summary>
		public int Angle { get { return this.imageWatermark.Angle; } set { this.imageWatermark.Angle = value; } }
        /// <summary>
		/// Gets or sets transparency of the watermark. Default is 25.
        /// </summary>
		public int Transparency { get { return this.imageWatermark.Transparency; } set { this.imageWatermark.Transparency = value; } }
		/// <summary>
		/// Gets or sets watermark placement.
		/// </summary>
		public WatermarkPlacement Placement { get { return this.imageWatermark.Placement; } set { this.imageWatermark.Placement = value; } }		
		/// <summary>
		/// Gets or sets watermark margins.
		/// </summary>
		public WatermarkMargins Margins { get { return this.imageWatermark.Margins; } set { this.imageWatermark.Margins = value; } }
		/// <summary>
		/// Gets or sets watermark scale.
		/// </summary>
		public float Scale { get { return this.imageWatermark.Scale; } set { this.imageWatermark.Scale = value; } }		
		/// <summary>
		/// Gets or sets transparent color.
		/// </summary>		
        public Color TransparentColor { get { return this.imageWatermark.TransparentColor; } set { this.imageWatermark.TransparentColor = value; } }

        /// <summary>
        /// Gets or sets watermark image.
        /// </summary>
        public Image Image 
        {
            get { return this.imageWatermark.Image;  }
            set
            {
                this.imageWatermark.Image = value;
                this.imageFile = null;
            }
        }

		/// <summary>
		/// Gets or sets a value indicating whether to use absolute coordinates. 
		/// </summary>
		public bool UseAbsolutePositioning { get { return this.imageWatermark.UseAbsolutePositioning; } set { this.imageWatermark.UseAbsolutePositioning = value; } }

		/// <summary>
		/// Gets or sets absolute coordinate units.
		/// </summary>
		public AbsoluteCoordinateUnits AbsoluteCoordinateUnits { get { return this.imageWatermark.AbsoluteCoordinateUnits; } set { this.imageWatermark.AbsoluteCoordinateUnits = value; } }

		/// <summary>
		/// Gets or sets absolute x coordinate of watermark image.
		/// </summary>
		public float AbsoluteX { get { return this.imageWatermark.AbsoluteX; } set { this.imageWatermark.AbsoluteX = value; } }

		/// <summary>
		/// Gets or sets absolute y coordinate of watermark image.
		/// </summary>
		public float AbsoluteY { get { return this.imageWatermark.AbsoluteY; } set { this.imageWatermark.AbsoluteY = value; } }

        public LogoImage()
        {
            this.imageWatermark = new ImageWatermark();
            this.imageWatermark.Transparency = 25;
        }

        public LogoImage(string imageFile) 
        {
            this.imageWatermark = new ImageWatermark(imageFile);
            this.imageWatermark.Transparency = 25;
            this.imageFile = imageFile;
        }

        public LogoImage(Image image) 
        {
            this.imageWatermark = new ImageWatermark(image);
            this.imageWatermark.Transparency = 25;
        }

        protected void SetWatermarkImage(string imageFile)
        {
            this.imageWatermark.SetWatermarkImage(imageFile);
            this.imageFile = imageFile;
        }

        public override void ApplyWatermark(ref System.Drawing.Bitmap canvasImage, InputImageFile inputImageFile)
        {
            if (canvasImage == null)
                canvasImage = (Bitmap)inputImageFile.Image;

            this.imageWatermark.ApplyWatermark(ref canvasImage, inputImageFile);
        }

        public override bool IsValid(out string errorInfo)
        {
            errorInfo = null;

            if (this.Image == null)
            {
                errorInfo = "Image is empty.";
				return false;
            }

            return true;
        }

        public override void Clear()
        {
            this.imageWatermark.Clear();
            this.imageFile = null;
        }

        public void SetTransparentColor(int a, int r, int g, int b)
        {
            this.imageWatermark.TransparentColor = Color.FromArgb(a, r, g, b);
        }
    }
}
