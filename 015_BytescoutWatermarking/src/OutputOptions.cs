namespace Bytescout.Watermarking
{
	using System;
	using System.IO;

#if false // these enums stand in ResizeType.cs, ActualSizeUnits.cs and FitWithin.cs
	/// <summary>
	/// Resizing type - determines how exactly the settings are specified
	/// </summary>
	public enum ResizeType
	{
		/// <summary>
		/// Resize specified in absolute units (such as centimeters, inches, or pixels)
		/// </summary>
		ActualSize = 0,

		/// <summary>
		/// Resize as a percentage of the original image dimensions
		/// </summary>
		Percentage,

		/// <summary>
		/// GIven a bounding box, fit the image within the specified dimensions ("Fit within")
		/// preserving proportions
		/// </summary>
		FitWithin
	}

	/// <summary>
	/// Determines the measurement units for ActualSize resizing
	/// </summary>
	public enum ActualSizeUnits
	{
		/// <summary>
		/// Centimetres
		/// </summary>
		Centimeter = 0,

		/// <summary>
		/// Inches
		/// </summary>
		Inch,

		/// <summary>
		/// Pixels
		/// </summary>
		Pixel
	}

	/// <summary>
	/// Determines how the image should behave when it's resized to the specified dimensions
	/// using fit within mode
	/// </summary>
	public enum FitWithin
	{
		/// <summary>
		/// Fit the image within given height though the width is not restricted
		/// </summary>
		Height,

		/// <summary>
		/// Fit the image within given width though the height is not restricted
		/// </summary>
		Width,

		/// <summary>
		/// Fit the image within given width and height
		/// </summary>
		WidthAndHeight
	}
#endif

	/// <summary>
	/// Contains resizing, option and effect settings that will be applied to the output image
	/// </summary>
	public class OutputOptions
	{
		private string _outputDir = System.AppDomain.CurrentDomain.BaseDirectory;

		private Stream _outputStream;

		private OutputFormats _imageFormat;
		private int _quality = 95;

		private Destinations _destination;
		private FileExistsAction _fileExistsAction;
		private bool _fixOutputFileExtension;
        
		private bool _resize = false;
		private ResizeType _resizeType;
		private int _resizeWidth = 0;
		private int _resizeHeight = 0;
		private int _resizePercentage = 100;
		private FitWithin _resizeFitWithin = FitWithin.WidthAndHeight;
		private bool _dontEnlargeSmallImages = true;
		private ActualSizeUnits _resizeActualSizeUnits = ActualSizeUnits.Centimeter;
		private float _resizeWidthInUnits = 0f;
		private float _resizeHeightInUnits = 0f;
		private bool _overrideResolution = false;
		private int _resolutionX = 300;
		private int _resolutionY = 300;

		private bool _useEffects = false;
		private Effects _effects;

		private bool _removeExif = false;
        private bool _overrideExifTitle = false;
		private string _exifTitle = string.Empty;
		private bool _overrideExifDescription = false;
		private string _exifDescription = string.Empty;
		private bool _overrideExifAuthor = false;
		private string _exifAuthor = string.Empty;
		private bool _overrideExifCopyright = false;
		private string _exifCopyright = string.Empty;
		private bool _overrideExifComments = false;
		private string _exifComments = string.Empty;


		/// <summary>
		/// Creates new OutputOptions
		/// </summary>
		public OutputOptions()
		{
		}

		/// <summary>
		/// Output directory to which all the files will be saved following the specified settings
		/// </summary>
		public string OutputDirectory
		{
			get
			{
				return this._outputDir;
			}
			set
			{
				this._outputDir = value;
			}
		}

		/// <summary>
		/// The stream to which the processed image will be written
		/// </summary>
		public Stream OutputStream
		{
			get
			{
				return _outputStream;
			}
			set
			{
				_outputStream = value;
			}
		}

		/// <summary>
		/// Get or sets the image format
		/// </summary>
		public OutputFormats ImageFormat
		{
			get
			{
				return this._imageFormat;
			}
			set
			{
				this._imageFormat = value;
			}
		}

		/// <summary>
		/// Gets or sets the image quality. Ignored for non-lossy image formats.
		/// Valid qualities are in range from 1 to 100
		/// </summary>
		public int Quality
		{
			get
			{
				return this._quality;
			}
			set
			{
				this._quality = value;
			}
		}

		/// <summary>
		/// Gets or sets the destination of processed images
		/// </summary>
		public Destinations Destination
		{
			get
			{
				return this._destination;
			}
			set
			{
				this._destination = value;
			}
		}

		/// <summary>
		/// Gets or sets the file exists action
		/// </summary>
		public FileExistsAction FileExistsAction
		{
			get
			{
				return this._fileExistsAction;
			}
			set
			{
				this._fileExistsAction = value;
			}
		}

		/// <summary>
		/// Gets or sets whether output files should be renamed
		/// in order output image format to match.
		/// </summary>
		public bool FixOutputFileExtensionIfNeeded
		{
			get
			{
				return this._fixOutputFileExtension;
			}
			set
			{
				this._fixOutputFileExtension = value;
			}
		}


		/// <summary>
		/// Gets or set whether the images should be resized after the watermarks are applied
		/// or thumbnails should be created after the watermarks are applied
		/// </summary>
		public bool Resize
		{
			get
			{
				return this._resize;
			}
			set
			{
				this._resize = value;
			}
		}

		/// <summary>
		/// Gets or set the resizing type - where the default is "actual sizes".
		/// </summary>
		public ResizeType ResizeType
		{
			get
			{
				return this._resizeType;
			}
			set
			{
				this._resizeType = value;
			}
		}

		/// <summary>
		/// Gets or sets the image width in pixels. ResizeType should be set to ActualSize.
		/// </summary>
		public int ResizeWidthInPixels
		{
			get
			{
				return this._resizeWidth;
			}
			set
			{
				this._resizeWidth = value;
			}
		}

		/// <summary>
		/// Gets or sets image height in pixels. ResizeType should be set to ActualSize
		/// </summary>
		public int ResizeHeightInPixels
		{
			get
			{
				return this._resizeHeight;
			}
			set
			{
				this._resizeHeight = value;
			}
		}

		/// <summary>
		/// Gets or sets resize percentage. ResizeType is expected to be set to Percentage.
		/// </summary>
		public int ResizePercentage
		{
			get
			{
				return this._resizePercentage;
			}
			set
			{
				this._resizePercentage = value;
			}
		}

		/// <summary>
		/// Gets or sets fit within mode. ResizeType is expected to be set to FitWithin.
		/// </summary>
		public FitWithin ResizeFitWithin
		{
			get
			{
				return this._resizeFitWithin;
			}
			set
			{
				this._resizeFitWithin = value;
			}
		}

		/// <summary>
		/// Gets or sets whether small images should be enlarged. ResizeType should be set to either ActualSize or Percentage.
		/// </summary>
		public bool DontEnlargeSmallImages
		{
			get
			{
				return this._dontEnlargeSmallImages;
			}
			set
			{
				this._dontEnlargeSmallImages = value;
			}
		}

		/// <summary>
		/// Gets or sets the actual size units - cm, inch, or pixels. ResizeType should be set to ActualSize.
		/// </summary>
		public ActualSizeUnits ResizeActualUnits
		{
			get
			{
				return this._resizeActualSizeUnits;
			}
			set
			{
				this._resizeActualSizeUnits = value;
			}
		}

		/// <summary>
		/// Gets or sets image width in measurement units specified by ActualSizeUnits property.
		/// </summary>
		public float ResizeWidthInUnits
		{
			get
			{
				return this._resizeWidthInUnits;
			}
			set
			{
				this._resizeWidthInUnits = value;
			}
		}

		/// <summary>
		/// Gets or sets image height in measurement units specified by ActualSizeUnits property.
		/// </summary>
		public float ResizeHeightInUnits
		{
			get
			{
				return this._resizeHeightInUnits;
			}
			set
			{
				this._resizeHeightInUnits = value;
			}
		}

		/// <summary>
		/// Gets or sets whether image resolution should be overridden after the resizing is made
		/// according to resizing settings.
		/// </summary>
		public bool OverrideResolution
		{
			get
			{
				return this._overrideResolution;
			}
			set
			{
				this._overrideResolution = value;
			}
		}

		/// <summary>
		/// Horizontal resolution used to override image resolution.
		/// OverrideResolution property must be set to true.
		/// </summary>
		public int HorizontalResolution
		{
			get
			{
				return this._resolutionX;
			}
			set
			{
				this._resolutionX = value;
			}
		}

		/// <summary>
		/// Vertical resolution used to override image resolution.
		/// OverrideResolution property must be set to true.
		/// </summary>
		public int VerticalResolution
		{
			get
			{
				return this._resolutionY;
			}
			set
			{
				this._resolutionY = value;
			}
		}

		/// <summary>
		/// Gets or sets whether effects should be applied to the output image after 
		/// watermarks are applied and resizing is performed.
		/// </summary>
		public bool UseEffects
		{
			get
			{
				return this._useEffects;
			}
			set
			{
				this._useEffects = value;
			}
		}

		/// <summary>
		/// Output image effects
		/// </summary>
		public Effects Effects
		{
			get
			{
				return this._effects;
			}
			set
			{
				this._effects = value;
			}
		}

		/// <summary>
		/// Gets or sets whether the output image should have its EXIF data removed.
		/// </summary>
		public bool RemoveExif
		{
			get
			{
				return this._removeExif;
			}
			set
			{
				this._removeExif = value;
			}
		}

		/// <summary>
		/// Gets or sets whether the EXIF title should be overridden.
		/// </summary>
		public bool OverrideExifTitle
		{
			get
			{
				return this._overrideExifTitle;
			}
			set
			{
				this._overrideExifTitle = value;
			}
		}

		/// <summary>
		/// Gets or sets EXIF title.
		/// OverrideExifTitle property must be set to true.
		/// </summary>
		public string ExifTitle
		{
			get
			{
				return _exifTitle;
			}
			set
			{
				_exifTitle = value;
			}
		}

		/// <summary>
		/// Gets or sets whether the EXIF description should be overridden.
		/// </summary>
		public bool OverrideExifDescription
		{
			get
			{
				return this._overrideExifDescription;
			}
			set
			{
				this._overrideExifDescription = value;
			}
		}

		/// <summary>
		/// Gets or sets EXIF description.
		/// OverrideExifDescription property must be set to true.
		/// </summary>
		public string ExifDescription
		{
			get
			{
				return this._exifDescription;
			}
			set
			{
				this._exifDescription = value;
			}
		}


		/// <summary>
		/// Gets or sets whether the EXIF author should be overridden.
		/// </summary>
		public bool OverrideExifAuthor
		{
			get
			{
				return this._overrideExifAuthor;
			}
			set
			{
				this._overrideExifAuthor = value;
			}
		}

		/// <summary>
		/// Gets or sets EXIF author.
		/// OverrideExifAuthor property must be set to true.
		/// </summary>
		public string ExifAuthor
		{
			get
			{
				return this._exifAuthor;
			}
			set
			{
				this._exifAuthor = value;
			}
		}

		/// <summary>
		/// Gets or sets whether the EXIF copyright should be overridden.
		/// </summary>
		public bool OverrideExifCopyright
		{
			get
			{
				return this._overrideExifCopyright;
			}
			set
			{
				this._overrideExifCopyright = value;
			}
		}

		/// <summary>
		/// Gets or sets EXIF copyright.
		/// OverrideExifCopyright property must be set to true.
		/// </summary>
		public string ExifCopyright
		{
			get
			{
				return this._exifCopyright;
			}
			set
			{
				this._exifCopyright = value;
			}
		}

		/// <summary>
		/// Gets or sets whether the EXIF comments should be overridden.
		/// </summary>
		public bool OverrideExifComments
		{
			get
			{
				return this._overrideExifComments;
			}
			set
			{
				this._overrideExifComments = value;
			}
		}

		/// <summary>
		/// Gets or sets EXIF comments.
		/// OverrideExifComments property must be set to true.
		/// </summary>
		public string ExifComments
		{
			get
			{
				return this._exifComments;
			}
			set
			{
				this._exifComments = value;
			}
		}
	}
}
