using System;
using System.Linq;
using System.Resources;
using System.Drawing;
using System.Drawing.Drawing2D;
#if !COMPACT_FRAMEWORK
#else
using System.Windows.Forms;
using System.Xml.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
#endif

namespace Bytescout.Watermarking.Presets
{
	/// <summary>
	/// Implements base class for stamps.
	/// </summary>
	public abstract class StampWatermarkBase: WatermarkBase
	{
		#region members

		protected ImageWatermark _watermark ;
		/// <summary>
		/// Holds a path to image file. Or separate preset image names.
		/// </summary>
		private string _imageFile;

		public static string[] PresetImages = new string[] {
			"[APPROVED]",
			"[CENSORED]",
			"[CERTIFIED]",
			"[CONFIDENTIAL]",
			"[COPY]",
			"[COPYRIGHTED]",
			"[DEMO]",
			"[DONOTCOPY]",
			"[DRAFT]",
			"[EXAMPLE]",
			"[FILE_COPY]",
			"[FINAL]",
			"[ORIGINAL]",
			"[PRELIMINARY]",
			"[PREVIEW]",
			"[PRIVATE]",
			"[PROOF]",
			"[PROTECTED]",
			"[SAMPLE]",
			"[TOP_SECRET]"
		};


		/// <summary>
		/// gets or sets watermark image file.
		/// </summary>
		public string ImageFile
		{
			get{return _imageFile;}
			set
			{
				SetWatermarkImage( value );
			}
		}


		/// <summary>
		/// Gets or sets the watermarking transparency.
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
		/// Gets or sets the watermarking margins.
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
		///  Gets or sets the watermark image.
		/// </summary>
		public Image Image
		{
			get{ return _watermark.Image; }
			set
			{
				_watermark.Image = value;
				_imageFile = null;
			}
		}

		/// <summary>
		/// Gets or sets red component for colorizing watermark image. 
		/// Must be between 0 and 255.
		/// </summary>
		public int ColorizeRed
		{
			get
			{
				return _watermark.ColorizeRed;
			}
			set
			{
				_watermark.ColorizeRed = value;
			}
		}

		/// <summary>
		/// Gets or sets green component for colorizing watermark image. 
		/// Must be between 0 and 255.
		/// </summary>
		public int ColorizeGreen
		{
			get
			{
				return _watermark.ColorizeGreen;
			}
			set
			{
				_watermark.ColorizeGreen = value;
			}
		}


		/// <summary>
		/// Gets or sets blue component for colorizing watermark image. 
		/// Must be between 0 and 255.
		/// </summary>
		public int ColorizeBlue
		{
			get
			{
				return _watermark.ColorizeBlue;
			}
			set
			{
				_watermark.ColorizeBlue = value;
			}
		}




		#endregion

		#region ctor

		public StampWatermarkBase()
		{

			_watermark = new ImageWatermark();
			_watermark.Transparency = 25;

		}

		public StampWatermarkBase(string imageFile)
		{
			_watermark = new ImageWatermark(imageFile);
			_watermark.Transparency = 25;

			_imageFile = imageFile;
		}

		public StampWatermarkBase(Image image)
		{
			_watermark = new ImageWatermark(image);
			_watermark.Transparency = 25;
		}

		public StampWatermarkBase(StampPresetType stampPresetType)
		{
			String name = "[" + System.Enum.GetName(typeof(StampPresetType), stampPresetType) + "]";
            _watermark = new ImageWatermark(name);
            _imageFile = name;

			_watermark.Transparency = 25;
		}


		#endregion

		#region Methods



		/// <summary>
		/// Sets the watermark image from file.
		/// </summary>
		/// <param name="imageFile">Image file path.</param>
		protected void SetWatermarkImage( string imageFile )
		{
			try
			{
				_watermark.SetWatermarkImage(imageFile);

				_imageFile = imageFile;
			}
			catch ( Exception ex )
			{
				throw ex;
			}

		}


		/// <summary>
		/// Returns the watermark image corresponding with [PATTERN] format.
		/// </summary>
		/// <param name="stamp">The stamp image pattern</param>
		/// <returns>Returns the corresponding bitmap.</returns>
		public static Bitmap GetStampBitmap( string stamp )
		{
			try
			{
				System.Resources.ResourceManager rm = new System.Resources.ResourceManager("Bytescout.Watermarking.Properties.Resources", typeof(Bytescout.Watermarking.Properties.Resources).Assembly);
				return (Bitmap)rm.GetObject(stamp.Trim(new char[]{' ','[',']'}));
			}
			catch ( ArgumentException ex )
			{
				throw new WatermarkingException("Invalid resource image.", ex);
			}
		}



		/// <summary>
		/// Colorizes the stamp watermark image using predefined color [parameter].
		/// </summary>
		/// <param name="color">The color to colorize to.</param>
		public void ColorizeByColor(Color color)
		{
			this.ColorizeRed = color.R;
			this.ColorizeGreen = color.G;
			this.ColorizeBlue = color.B;
		}


		#endregion

		public override void ApplyWatermark(ref Bitmap canvasImage, InputImageFile inputImageFile)
		{
			if (canvasImage == null)
				canvasImage = (Bitmap) inputImageFile.Image;

			_watermark.ApplyWatermark(ref canvasImage, inputImageFile);
		}


		public override bool IsValid(out string errorInfo)
		{
			errorInfo = null;

			if (Image == null)
			{
				errorInfo = "Please choose the watermark image.";
				return false;
			}

			return true;
		}

		public override void Clear()
		{
			_watermark.Clear();
			_imageFile = null;
		}







	}
}
