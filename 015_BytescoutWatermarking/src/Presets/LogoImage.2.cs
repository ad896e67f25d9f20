using System.Drawing;

namespace Bytescout.Watermarking.Presets
{
	/// <summary>
	/// Contains logo image.
	/// </summary>
	public class LogoImage: WatermarkBase
	{
		/// <summary>
		/// Every setting except the path is stored in the wrapped ImageWatermark. This class keeps
		/// only the path it was given.
		/// </summary>
		private readonly ImageWatermark _watermark;
		private string _imageFile;

		/// <summary>
		/// Logo image path.
		/// </summary>
		public string ImageFile
		{ 
			get
			{
				return _imageFile;
			}
			set
			{
				SetWatermarkImage(value);
			}
		}

		/// <summary>
		/// Rotation angle of watermark in degrees (0 - 360).
		/// </summary>
		public int Angle 
		{ 
			get
			{
				return _watermark.Angle;
			}
			set
			{
				_watermark.Angle = value;
			}
		}

		/// <summary>
		/// The transparency Present the visibility of the watermark in presents from 0 to 100, where 0 is fully invisible and 100 means fully visible watermark.
		/// </summary>
		public int Transparency 
		{ 
			get
			{
				return _watermark.Transparency;
			}
			set
			{
				_watermark.Transparency = value;
			}
		}

		/// <summary>
		/// Gets or sets predefined placement of watermark.
		/// </summary>
		public WatermarkPlacement Placement 
		{ 
			get
			{
				return _watermark.Placement;
			}
			set
			{
				_watermark.Placement = value;
			}
		}

		/// <summary>
		/// Gets or sets the margins around image.
		/// </summary>
		public WatermarkMargins Margins 
		{ 
			get
			{
				return _watermark.Margins;
			}
			set
			{
				_watermark.Margins = value;
			}
		}

		/// <summary>
		/// Image size. By default size of watermark is 0.4 of image width if image is in landscape orientation, 0.4 of image height in other case.
		/// Default size is calculated to fit image either by width or height
		/// </summary>
		public float Scale 
		{ 
			get
			{
				return _watermark.Scale;
			}
			set
			{
				_watermark.Scale = value;
			}
		}

		/// <summary>
		/// Transparent color of watermark image.
		/// </summary>
		public Color TransparentColor 
		{ 
			get
			{
				return _watermark.TransparentColor;
			}
			set
			{
				_watermark.TransparentColor = value;
			}
		}

		/// <summary>
		/// Watermark image.
		/// </summary>
		public Image Image 
		{
			get
			{
				return _watermark.Image;
			}
			set
			{
				_watermark.Image = value;
				// The path is dropped so that ImageFile never names a file other than the one
				// behind Image.
				_imageFile = null;
			}
		}

		/// <summary>
		/// Gets or sets whether the watermark should be positioned at absolute coordinates, specified by AbsoluteX, AbsoluteY properties.
		/// </summary>
		public bool UseAbsolutePositioning 
		{
			get
			{
				return _watermark.UseAbsolutePositioning;
			}
			set
			{
				_watermark.UseAbsolutePositioning = value;
			}
		}

		/// <summary>
		/// Gets or sets the units used for watermark placement.
		/// </summary>
		public AbsoluteCoordinateUnits AbsoluteCoordinateUnits 
		{ 
			get
			{
				return _watermark.AbsoluteCoordinateUnits;
			}
			set
			{
				_watermark.AbsoluteCoordinateUnits = value;
			}
		}

		/// <summary>
		/// Gets or sets X coordinate of the watermark in units specified by AbsoluteCoordinateUnits property.
		/// </summary>
		public float AbsoluteX 
		{
			get
			{
				return _watermark.AbsoluteX;
			}
			set
			{
				_watermark.AbsoluteX = value;
			}
		}

		/// <summary>
		/// Gets or sets Y coordinate of the watermark in units specified by AbsoluteCoordinateUnits property.
		/// </summary>
		public float AbsoluteY 
		{
			get
			{
				return _watermark.AbsoluteY;
			}
			set
			{
				_watermark.AbsoluteY = value;
			}
		}


		/// <summary>
		/// Initializes a new instance of LogoImage.
		/// </summary>
		public LogoImage() 
		{
			// This preset's default Transparency of 25 is applied to every constructor's wrapped
			// watermark.
			_watermark = new ImageWatermark {Transparency = 25};
		}

		/// <summary>
		/// Initializes a new instance of LogoImage.
		/// </summary>
		/// <param name="imageFile">Watermark logo image path.</param>
		public LogoImage(string imageFile)
		{
			_watermark = new ImageWatermark(imageFile) {Transparency = 25};
			// The path is stored only after the wrapped watermark is built from it. If loading
			// throws, no instance is created.
			this._imageFile = imageFile;
		}

		/// <summary>
		/// Initializes a new instance of LogoImage.
		/// </summary>
		/// <param name="image">Watermark logo image.</param>
		public LogoImage(Image image)
		{
			// No path is kept when the logo is given as an image.
			_watermark = new ImageWatermark(image) {Transparency = 25};
		}

		/// <summary>
		/// Sets watermark image from file.
		/// </summary>
		/// <param name="imageFile"></param>
		protected void SetWatermarkImage(string imageFile)
		{
			// The path is recorded only after the wrapped load returns, so an exception leaves the
			// previous path in place.
			_watermark.SetWatermarkImage(imageFile);
			_imageFile = imageFile;
		}

		/// <summary>
		/// Draws image watermark onto a canvas image (which can be the source image, or it may be initially blank or contain other content).
		/// </summary>
		/// <param name="canvasImage">Input-output parameter. Reference to a <b>Bitmap</b> object; set to an existing canvas image before drawing the watermark; if <i>null</i> is passed (<i>Nothing</i>), the watermark image itself is used as a canvas; the reference may be modified to point to a new instance of a <b>Bitmap</b> object. </param>
		/// <param name="inputImageFile">Watermarked image, if exists. For image-to-image watermarks only</param>
		public override void ApplyWatermark(ref Bitmap canvasImage, InputImageFile inputImageFile)
		{
			// The canvas is resolved here so that the wrapped watermark always receives a non-null
			// canvas.
			if (canvasImage == null)
				canvasImage = (Bitmap)inputImageFile.Image;

			_watermark.ApplyWatermark(ref canvasImage, inputImageFile);
		}

		/// <summary>
		/// Checks if all required parameters were set correctly.
		/// </summary>
		/// <param name="errorInfo">Output parameter which should receive an information message if this method detects some problem.
		/// If nothing wrong is detected, this output parameter should not be set (left as null).</param>
		/// <returns>Returns True if watermark is valid and can be added to images, otherwise - False.</returns>
		public override bool IsValid(out string errorInfo)
		{
			errorInfo = null;
			if (this.Image == null)
			{
				errorInfo = "Please choose the watermark image.";
				return false;
			}

			return true;

		}

		/// <summary>
		/// Reset parameters to default values.
		/// </summary>
		public override void Clear()
		{
			// All drawing state lives in the wrapped watermark, so resetting it and the path
			// resets this preset.
			_watermark.Clear();
			_imageFile = null;
		}

		/// <summary>
		/// Installs the transparent color.
		/// </summary>
		public void SetTransparentColor(int a, int r, int g, int b)
		{
			// Color.FromArgb throws ArgumentException for any component outside 0 to 255.
			_watermark.TransparentColor = Color.FromArgb(a, r, g, b);
		}
	}
}
