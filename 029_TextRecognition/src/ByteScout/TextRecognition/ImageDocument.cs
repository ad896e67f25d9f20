namespace ByteScout.TextRecognition
{
	using System;
	using System.Drawing;
	using System.Drawing.Imaging;
	using System.IO;

	using Bytescout.PDFRenderer;

	/// <summary>
	/// The page source of the recognizers: images (all frames of a TIFF) through System.Drawing,
	/// PDF documents through the raster renderer.
	/// </summary>
	internal class ImageDocument : IDisposable
	{
		private RasterRenderer _renderer;
		private Stream _pdfStream;
		private Image _image;
		private int _renderDpi = 300;

		/// <summary>
		/// Raised when a PDF document asks for a password; the handler sets <see cref="Language"/>.
		/// </summary>
		public event EventHandler StatusChanged;

		/// <summary>
		/// The password of a protected PDF document.
		/// </summary>
		public string Language { get; set; }

		/// <summary>
		/// The resolution PDF pages are rendered at, DPI.
		/// </summary>
		public int RenderDpi
		{
			get => _renderDpi;
			set => _renderDpi = value;
		}

		public bool HasDocument => _renderer != null || _image != null;

		public int FrameCount
		{
			get
			{
				if (_renderer != null)
					return _renderer.GetPageCount();
				if (_image != null)
					return GetImageFrameCount(_image);
				return 0;
			}
		}

		public void Load(string fileName)
		{
			LoadBytes(File.ReadAllBytes(fileName));
		}

		public void LoadStream(Stream stream)
		{
			using (var memory = new MemoryStream())
			{
				stream.CopyTo(memory);
				LoadBytes(memory.ToArray());
			}
		}

		public void LoadBytes(byte[] bytes)
		{
			Reset();
			if (bytes.Length >= 4 && bytes[0] == '%' && bytes[1] == 'P' && bytes[2] == 'D' && bytes[3] == 'F')
			{
				_renderer = new RasterRenderer();
				_renderer.Password = Language;
				_renderer.PasswordRequired += Renderer_PasswordRequired;
				_pdfStream = new MemoryStream(bytes);
				_renderer.LoadDocumentFromStream(_pdfStream);
			}
			else
			{
				try
				{
					_image = Image.FromStream(new MemoryStream(bytes));
				}
				catch (ArgumentException ex)
				{
					throw new TextRecognizerException("The document is neither a PDF document nor an image", ex);
				}
			}
		}

		public void SetImage(Image image)
		{
			Reset();
			_image = image;
		}

		public void SetFromBitmapHandle(long hBitmap)
		{
			SetImage(Image.FromHbitmap(new IntPtr(hBitmap)));
		}

		public Size GetPageSize(int pageIndex)
		{
			if (_renderer != null)
			{
				RectangleF rect = _renderer.GetPageRectangle(pageIndex);
				return new Size((int)(rect.Width * _renderDpi / 72f), (int)(rect.Height * _renderDpi / 72f));
			}

			if (_image == null)
				throw new TextRecognizerException("Please load the document first");

			lock (_image)
			{
				SelectFrame(pageIndex);
				return _image.Size;
			}
		}

		public Bitmap RenderPage(int pageIndex, RenderingOptions options)
		{
			if (_renderer != null)
				return (Bitmap)_renderer.GetImage(pageIndex, _renderDpi, options);

			if (_image == null)
				throw new TextRecognizerException("Please load the document first");

			lock (_image)
			{
				SelectFrame(pageIndex);
				return new Bitmap(_image);
			}
		}

		public void Reset()
		{
			if (_renderer != null)
			{
				_renderer.PasswordRequired -= Renderer_PasswordRequired;
				_renderer.Dispose();
				_renderer = null;
			}

			if (_pdfStream != null)
			{
				_pdfStream.Dispose();
				_pdfStream = null;
			}

			_image = null;
		}

		public void Dispose()
		{
			Reset();
		}

		private void Renderer_PasswordRequired(object sender, EventArgs e)
		{
			StatusChanged?.Invoke(this, EventArgs.Empty);
			_renderer.Password = Language;
		}

		private void SelectFrame(int pageIndex)
		{
			if (pageIndex < 0 || pageIndex >= GetImageFrameCount(_image))
				throw new IndexOutOfRangeException("pageIndex is out of range");

			if (GetImageFrameCount(_image) > 1)
				_image.SelectActiveFrame(FrameDimension.Page, pageIndex);
		}

		private static int GetImageFrameCount(Image image)
		{
			foreach (Guid dimension in image.FrameDimensionsList)
			{
				if (dimension == FrameDimension.Page.Guid)
					return image.GetFrameCount(FrameDimension.Page);
			}

			return 1;
		}
	}
}
