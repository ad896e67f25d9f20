namespace ByteScout.TextRecognition
{
	using System;
	using System.Collections.Generic;
	using System.IO;
	using System.Linq;
	using System.Threading;
	using System.Drawing;
	using System.Drawing.Imaging;
	using System.Reflection;
	using System.Runtime.InteropServices;

	using Bytescout.PDFRenderer;

	/// <summary>
	/// Abstract base class text recognizer.
	/// </summary>
	[ClassInterface(ClassInterfaceType.AutoDual)]
	public abstract class BaseRecognizer : IDisposable
	{
		#region Fields

		internal readonly LicenseState licenseState = new LicenseState();
		private readonly ImageDocument _pdfRenderer = new ImageDocument();
		private PDFRenderingOptions _renderingOptions = new PDFRenderingOptions();
		private string _ocrLanguge = TextRecognizer.LanguageCode.ENGLISH;
		private string m_ocrLanguageDataFolder = null;
		private bool m_useAllCpuCores = false;
		private PasswordEventHandler PasswordRequiredEvent;
		#endregion

		internal ImageDocument Engine => _pdfRenderer;

		/// <summary>
		/// Occurs when user-defined password should be specified in order to load Password-Protected PDF Document 
		/// </summary>
		public event PasswordEventHandler PasswordRequired
		{
			add
			{
				var handler = this.PasswordRequiredEvent;
				PasswordEventHandler comparand;
				do
				{
					comparand = handler;
					handler = Interlocked.CompareExchange(ref this.PasswordRequiredEvent, comparand + value, comparand);
				} while (handler != comparand);
			}
			remove
			{
				var handler = this.PasswordRequiredEvent;
				PasswordEventHandler comparand;
				do
				{
					comparand = handler;
					handler = Interlocked.CompareExchange(ref this.PasswordRequiredEvent, comparand - value, comparand);
				} while (handler != comparand);
			}
		}

		/// <summary>
		/// Gets or sets the name of the registration.
		/// </summary>
		/// <value>The name of the registration.</value>
		public string RegistrationName
		{
			get => licenseState.RegistrationName;
			set => licenseState.RegistrationName = value;
		}

		/// <summary>
		/// Gets or sets the registration key.
		/// </summary>
		/// <value>The registration key.</value>
		public string RegistrationKey
		{
			get => licenseState.RegistrationKey;
			set => licenseState.RegistrationKey = value;
		}

		/// <summary>
		/// Gets or sets the PDF rendering resolution, DPI.
		/// </summary>
		/// <value>The PDF rendering resolution, DPI.</value>
		public int PDFRenderingResolution
		{
			get => _pdfRenderer.RenderDpi;
			set => _pdfRenderer.RenderDpi = value;
		}

		/// <summary>
		/// Gets or sets the PDF rendering options.
		/// </summary>
		/// <value>The PDF rendering options.</value>
		public PDFRenderingOptions PDFRenderingOptions
		{
			get => _renderingOptions;
			set => _renderingOptions = value;
		}

		/// <summary>
		/// Gets or sets the OCR language.
		/// </summary>
		/// <value>
		/// The OCR language.
		/// </value>
		public string OCRLanguage
		{
			get => _ocrLanguge;
			set => _ocrLanguge = value;
		}

		/// <summary>
		/// Gets or sets the OCR language data folder.
		/// </summary>
		/// <value>
		/// Folder path where data files are stored.
		/// </value>
		public string OCRLanguageDataFolder
		{
			get => m_ocrLanguageDataFolder;
			set
			{
				if (value != null)
				{
					value = value.TrimEnd('\\', '/');
				}

				m_ocrLanguageDataFolder = value ?? GetComponentAssemblyFolder();
			}
		}
		private string GetComponentAssemblyFolder()
		{
			var thisAssemblyLocation = Assembly.GetExecutingAssembly().Location;
			if (!string.IsNullOrEmpty(thisAssemblyLocation))
			{
				return Path.Combine(Path.GetDirectoryName(thisAssemblyLocation), "tessdata");
			}

			return "tessdata";
		}

		/// <summary>
		/// Gets or sets a value indicating whether this component should use all CPU cores.
		/// </summary>
		/// <value>
		/// true if this component should use all CPU cores; otherwise, false.
		/// </value>
		public bool MaximizeCPUUtilization
		{
			get => m_useAllCpuCores;
			set => m_useAllCpuCores = value;
		}

		/// <summary>
		/// Gets a value indicating whether output document is loaded.
		/// </summary>
		/// <value><c>true</c> if document is loaded; otherwise, <c>false</c>.</value>
		public bool IsDocumentLoaded => _pdfRenderer.HasDocument;

		/// <summary>
		/// Gets version of the Text Recognition component.
		/// </summary>
		public string Version => Assembly.GetExecutingAssembly().GetName().Version.ToString();

		/// <summary>
		/// Gets License Information about this component
		/// </summary>
		public LicenseInfo LicenseInfo => licenseState.GetLicenseInfo();

		/// <summary>
		/// Initializes a new instance of the <see cref="BaseRecognizer"/> class.
		/// </summary>
		protected BaseRecognizer()
		{
			_pdfRenderer.StatusChanged += pdfRenderer_PasswordRequired;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="BaseRecognizer"/> class.
		/// </summary>
		/// <param name="registrationName">Name of the registration.</param>
		/// <param name="registrationKey">The registration key.</param>
		protected BaseRecognizer(string registrationName, string registrationKey) : this()
		{
			RegistrationName = registrationName;
			RegistrationKey = registrationKey;
		}

		/// <summary>
		/// Releases all resources used by this <see cref="BaseRecognizer"/>.
		/// </summary>
		public virtual void Dispose()
		{
			_pdfRenderer.StatusChanged -= pdfRenderer_PasswordRequired;
			_pdfRenderer.Dispose();
		}

		/// <summary>
		/// Clears this text recognizer.
		/// </summary>
		public virtual void Clear()
		{
			_pdfRenderer.Reset();
		}

		#region Event Handlers

		void pdfRenderer_PasswordRequired(object sender, EventArgs e)
		{
			OnPasswordRequired();
		}

		/// <summary>
		/// Raises the <see cref="E:BaseRecognizer.PasswordRequired"/> event.
		/// </summary>
		protected virtual void OnPasswordRequired()
		{
			if (PasswordRequiredEvent!=null)
			{
				PasswordRequiredEvent.Invoke(this, out string password);
				_pdfRenderer.Language = password;
			}
		}

		#endregion


		#region Document loading

		/// <summary>
		/// Loads output PDF document from file.
		/// </summary>
		/// <param name="fileName">The PDF document file path.</param>
		public void LoadDocument(string fileName)
		{
			_pdfRenderer.Load(fileName);
			licenseState.ConsumeCredit(0);
		}

		/// <summary>
		/// Loads output PDF document from byte array.
		/// </summary>
		/// <param name="bytes">The RAW data of document.</param>
		public void LoadDocument(byte[] bytes)
		{
			_pdfRenderer.LoadBytes(bytes);
			licenseState.ConsumeCredit(0);
		}

		/// <summary>
		/// Loads output PDF document from <see cref="Bitmap"/>.
		/// </summary>
		/// <param name="hBitmap">The HBITMAP of <see cref="Bitmap"/>.</param>
		public void LoadDocument(long hBitmap)
		{
			_pdfRenderer.SetFromBitmapHandle(hBitmap);
			licenseState.ConsumeCredit(0);
		}

		/// <summary>
		/// Loads output PDF document from <see cref="Image"/>.
		/// </summary>
		/// <param name="image">The <see cref="Image"/>.</param>
		[ComVisible(false)]
		public void LoadDocument(Image image)
		{
			_pdfRenderer.SetImage(image);
			licenseState.ConsumeCredit(0);
		}

 		/// <summary>
 		/// Loads output PDF document from <see cref="Stream"/>.
 		/// </summary>
 		/// <param name="stream">The <see cref="Stream"/> with PDF document data.</param>
 		[ComVisible(false)]
 		public void LoadDocument(Stream stream)
		{
			_pdfRenderer.LoadStream(stream);
			licenseState.ConsumeCredit(0);
		}

		/// <summary>
		/// Loads the document from a screenshot.
		/// </summary>
		/// <param name="screenshotMaker">The screenshot maker.</param>
		public void LoadDocument(ScreenshotMaker screenshotMaker)
		{
			var image = screenshotMaker.CaptureScreenshot();
			_pdfRenderer.SetImage(image);
			licenseState.ConsumeCredit(0);
		}

		#endregion

		#region Get PDF document information

		/// <summary>
		/// Gets the number of pages in output document.
		/// </summary>
		/// <returns>Number of pages output PDF document has.</returns>
		public int GetPageCount()
		{
			return _pdfRenderer.FrameCount;
		}

		/// <summary>
		/// Gets the size of the PDFDocument page to specified number (index).
		/// </summary>
		/// <param name="pageIndex">The 0-based page index (skipped parameter will get width of the first page in the output document).</param>
		/// <returns>The size of the page.</returns>
		[ComVisible(false)]
		public Size GetPageSize(int pageIndex = 0)
		{
			return _pdfRenderer.GetPageSize(pageIndex);
		}

		/// <summary>
		/// Gets the width of the PDFDocument page to specified number (index).
		/// </summary>
		/// <param name="pageIndex">The 0-based page index(skipped parameter will get width of the first page in the output document).</param>
		/// <returns>Returns width of the page.</returns>
		public int GetPageWidth(int pageIndex = 0)
		{
			return _pdfRenderer.GetPageSize(pageIndex).Width;
		}

		/// <summary>
		/// Gets the height of the PDFDocument page to specified number (index).
		/// </summary>
		/// <param name="pageIndex">The 0-based page index(skipped parameter will get height of the first page in the output document).</param>
		/// <returns>Returns height of the page.</returns>
		public int GetPageHeight(int pageIndex = 0)
		{
			return _pdfRenderer.GetPageSize(pageIndex).Height;
		}

		#endregion

		#region Recognition Methods

		/// <summary>
		/// Checks the components. (OCR language directory and OCR package file).
		/// If there is something wrong we raise a meaningful error message.
		/// </summary>
		/// <exception cref="System.Exception">
		/// OCR language directory is empty,\nDefine language directory in MacreadComponent.OCRLanguageDataFolder property.
		/// or
		/// OCR language is not defined. Please define it in the OCRLanguage property.
		/// or
		/// There is no language data file.
		/// </exception>
		protected internal void CheckOCRComponents()
		{
			if (string.IsNullOrEmpty(OCRLanguageDataFolder))
				throw new TextRecognizerException("OCR language directory is empty\nDefine language directory in MacreadComponent.OCRLanguageDataFolder property.");

			if (!Directory.Exists(OCRLanguageDataFolder))
			{
				throw new TextRecognizerException("OCR language directory is empty\nDefine language directory in MacreadComponent.OCRLanguageDataFolder property.");
			}

			if (string.IsNullOrEmpty(OCRLanguage))
				throw new TextRecognizerException("OCR language is not defined. Please define it in the OCRLanguage property.");
			var languages = OCRLanguage.Split(new[] { '+' }, StringSplitOptions.RemoveEmptyEntries);
			foreach (var language in languages)
			{
				if (!File.Exists(Path.Combine(OCRLanguageDataFolder, language + ".traineddata")))
					throw new TextRecognizerException("There is no file '" + OCRLanguageDataFolder + "\\" + language + ".traineddata'.");
			}
		}

		internal Bitmap RenderPage(int pageIndex)
		{
			var rendetingOptions = new RenderingOptions
			{
				TextSmoothingMode = (GraphicsTransformationQuality)PDFRenderingOptions.TextSmoothingMode,
				ImageInterpolationMode = (GraphicsTransformationQuality)PDFRenderingOptions.ImageInterpolationMode,
				VectorSmoothingMode = (GraphicsTransformationQuality)PDFRenderingOptions.VectorSmoothingMode,
				RenderTextObjects = PDFRenderingOptions.RenderTextObjects,
				RenderImageObjects = PDFRenderingOptions.RenderImageObjects,
				RenderVectorObjects = PDFRenderingOptions.RenderVectorObjects
			};

			var bitmap = _pdfRenderer.RenderPage(pageIndex, rendetingOptions);

			bitmap.SetResolution(96, 96);

			FixPixelFormat(ref bitmap);

			return bitmap;
		}

		private static void FixPixelFormat(ref Bitmap bitmap)
		{
			var format = bitmap.PixelFormat;
			if (format != PixelFormat.Format24bppRgb)
			{
				var rgb = new Bitmap(bitmap.Width, bitmap.Height, PixelFormat.Format24bppRgb);
				rgb.SetResolution(bitmap.HorizontalResolution, bitmap.VerticalResolution);

				using (var graph = Graphics.FromImage(rgb))
				{
					graph.DrawImage(bitmap, 0, 0, bitmap.Width, bitmap.Height);
				}

				bitmap.Dispose();
				bitmap = rgb;
			}
		}

		internal static unsafe uint[][] ToPixelRows(Bitmap bitmap)
		{
			var imgWidth = bitmap.Width;
			var imgHeight = bitmap.Height;
			var bitmapData = bitmap.LockBits(new Rectangle(0, 0, imgWidth, imgHeight), ImageLockMode.ReadOnly, PixelFormat.Format24bppRgb);

			var heightInPixels = bitmapData.Height;
			var ptrFirstPixel = bitmapData.Scan0;
			var data = (byte*)ptrFirstPixel.ToPointer();

			var result = new uint[bitmap.Height][];
			for (var y = 0; y < heightInPixels; y++)
			{
				result[y] = new uint[imgWidth];
				for (var x = 0; x < imgWidth; x++)
				{
					var p = y * bitmapData.Stride + x * 3;

					var pixelRgba = new byte[4];
					pixelRgba[0] = data[p + 0];
					pixelRgba[1] = data[p + 1];
					pixelRgba[2] = data[p + 2];
					pixelRgba[3] = 0xff;

					result[y][x] = BitConverter.ToUInt32(pixelRgba, 0);
				}
			}

			bitmap.UnlockBits(bitmapData);
			return result;
		}

		internal static Color GetDominantColor(uint[][] image, Rectangle boundingBox, int rotation)
		{
			var dic = new Dictionary<uint, int>();
			for (var y = boundingBox.Y; y < boundingBox.Bottom; y++)
			{
				for (var x = boundingBox.X; x < boundingBox.Right; x++)
				{
					uint rgba;
					if (rotation == 90)
					{
						var xx = image.Length - x - 1;
						var yy = y;
						rgba = image[xx][yy];
					}
					else if (rotation == 180)
					{
						var xx = image[0].Length - x - 1;
						var yy = image.Length - y - 1;
						rgba = image[yy][xx];
					}
					else if (rotation == 270)
					{
						var xx = image[0].Length - y - 1;
						var yy = x;
						rgba = image[yy][xx];
					}
					else
					{
						rgba = image[y][x];
					}

					if (dic.TryGetValue(rgba, out var stat))
					{
						dic[rgba] = stat + 1;
					}
					else
					{
						dic[rgba] = 1;
					}
				}
			}
			var sortedKeys = new uint[dic.Count];
			dic.Keys.CopyTo(sortedKeys, 0);
			Array.Sort(sortedKeys, (a, b) => dic[a] - dic[b]);

			var result = 0xff000000;

			if (sortedKeys.Length != 0)
			{
				result = sortedKeys[sortedKeys.Length - 1];
				if (result == uint.MaxValue)
				{
					if (sortedKeys.Length > 1)
					{
						result = sortedKeys[sortedKeys.Length - 2];
					}
				}
			}

			return Color.FromArgb((int)result);
		}

		#endregion
	}
}
