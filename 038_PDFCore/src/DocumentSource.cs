using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using Bytescout.PDFViewer;
using Bytescout.PDFViewer.Properties;
using PDFCore;
using PDFCore.Converter;
using PDFCore.Utils;
using ProgressOperation = Bytescout.PDFRenderer.OngoingOperation;

internal delegate void DocumentWarningEventHandler(object sender, string message, ref bool allow);

/// <summary>
/// The document a viewer shows: loads it through PDFCore, renders its pages at the current scale
/// and rotation, and keeps the rendered pages while the rendering options stay the same.
/// </summary>
internal class DocumentSource : IDisposable
{
	private PDFDocument document;
	private string inputFile;
	private Stream inputStream;
	private string password = string.Empty;
	private int scale = 100;
	private RotateFlipType rotation = RotateFlipType.RotateNoneFlipNone;
	private bool cacheVisitedPages = true;
	private readonly Dictionary<int, Image> pageCache = new Dictionary<int, Image>();
	private string cachedOptions;

	public event EventHandler PasswordRequired;

	public event EventHandler DocumentChanged;

	/// <summary>
	/// Raised when the pages must be shown again: scale, rotation or rendering options changed.
	/// </summary>
	public event EventHandler ViewChanged;

	public event Bytescout.PDFRenderer.BaseRenderer.ProgressEventHandler ProgressChanged;

	public event DocumentWarningEventHandler Warning;

	public string InputFile
	{
		get => inputFile;
		set
		{
			Close();
			if (value == null)
				return;
			using (FileStream stream = File.OpenRead(value))
				Load(stream);
			inputFile = value;
			OnDocumentChanged();
		}
	}

	public Stream InputStream
	{
		get => inputStream;
		set
		{
			Close();
			if (value == null)
				return;
			Load(value);
			inputStream = value;
			OnDocumentChanged();
		}
	}

	public string FilePath => inputFile;

	public Stream Stream => inputStream;

	public string Password
	{
		get => password;
		set => password = value ?? string.Empty;
	}

	public bool IsLoaded => document != null;

	public int PageCount => document != null ? document.Pages.Count : 0;

	/// <summary>
	/// Scale in percents; 100% shows a page at 96 pixels per inch.
	/// </summary>
	public int Scale
	{
		get => scale;
		set
		{
			scale = value;
			pageCache.Clear();
			OnViewChanged();
		}
	}

	/// <summary>
	/// Pixels per inch of the shown page at the current scale.
	/// </summary>
	public float Resolution => 96f * scale / 100f;

	public RotateFlipType Rotation
	{
		get => rotation;
		set
		{
			rotation = value;
			OnViewChanged();
		}
	}

	public bool CacheVisitedPages
	{
		get => cacheVisitedPages;
		set
		{
			cacheVisitedPages = value;
			pageCache.Clear();
		}
	}

	public void ResetCache()
	{
		pageCache.Clear();
		OnViewChanged();
	}

	public void Close()
	{
		if (document == null && inputFile == null && inputStream == null)
			return;
		document?.Dispose();
		document = null;
		inputFile = null;
		inputStream = null;
		pageCache.Clear();
		OnDocumentChanged();
	}

	public void Dispose()
	{
		document?.Dispose();
		document = null;
		pageCache.Clear();
	}

	/// <summary>
	/// Size of a page in points, before rotation.
	/// </summary>
	public SizeF GetPageSize(int pageIndex)
	{
		using (PDFImageConverter converter = PDFImageConverter.getImagePage(document.Pages[pageIndex].Id, document, PDFUtils.ImageType.png))
			return new SizeF((float)converter.Width, (float)converter.Height);
	}

	public Image RenderPage(int pageIndex, RenderOptions options)
	{
		string optionsKey = string.Join(",", options.RotateFlipType, options.TextSmoothingMode, options.ImageInterpolationMode, options.VectorSmoothingMode, options.RenderTextObjects, options.RenderImageObjects, options.RenderVectorObjects, options.NightMode);
		if (optionsKey != cachedOptions)
		{
			pageCache.Clear();
			cachedOptions = optionsKey;
		}

		Image cached;
		if (pageCache.TryGetValue(pageIndex, out cached))
			return cached;

		Bitmap image;
		using (PDFImageConverter converter = PDFImageConverter.getImagePage(document.Pages[pageIndex].Id, document, PDFUtils.ImageType.png))
		{
			// Page points are 1/72 inch: a 612 x 792 pt page at 96 dpi is 816 x 1056 pixels.
			int width = Math.Max(1, (int)Math.Round(converter.Width / 72 * Resolution));
			int height = Math.Max(1, (int)Math.Round(converter.Height / 72 * Resolution));
			image = new Bitmap(width, height, PixelFormat.Format24bppRgb);
			Graphics canvas = Graphics.FromImage(image);
			try
			{
				canvas.Clear(Color.White);
				converter.EnableTextLayer = options.RenderTextObjects;
				converter.EnableImagesLayer = options.RenderImageObjects;
				converter.EnableVectorImagesLayer = options.RenderVectorObjects;
				converter.OutputPageWidth = width;
				converter.TextSmoothingMode = (PDFCore.Converter.GraphicsTransformationQuality)options.TextSmoothingMode;
				converter.VectorSmoothingMode = (PDFCore.Converter.GraphicsTransformationQuality)options.VectorSmoothingMode;
				converter.ImageInterpolationMode = (PDFCore.Converter.GraphicsTransformationQuality)options.ImageInterpolationMode;
				converter.Parse(ref canvas, ref image);
			}
			finally
			{
				canvas.Dispose();
			}
		}

		image = Rotate(image, options.RotateFlipType);

		if (options.NightMode)
			image = Invert(image);

		if (cacheVisitedPages)
			pageCache[pageIndex] = image;
		return image;
	}

	/// <summary>
	/// Turns the page by a quarter turn clockwise per step, pixel by pixel (libgdiplus corrupts
	/// memory when it rotates 24-bit bitmaps).
	/// </summary>
	private static Bitmap Rotate(Bitmap image, RotateFlipType rotation)
	{
		if (rotation == RotateFlipType.RotateNoneFlipNone)
			return image;
		int w = image.Width, h = image.Height;
		bool turned = rotation == RotateFlipType.Rotate90FlipNone || rotation == RotateFlipType.Rotate270FlipNone;
		Bitmap rotated = new Bitmap(turned ? h : w, turned ? w : h, PixelFormat.Format24bppRgb);
		BitmapData source = image.LockBits(new Rectangle(0, 0, w, h), ImageLockMode.ReadOnly, PixelFormat.Format24bppRgb);
		BitmapData target = rotated.LockBits(new Rectangle(0, 0, rotated.Width, rotated.Height), ImageLockMode.WriteOnly, PixelFormat.Format24bppRgb);
		byte[] from = new byte[source.Stride * h];
		byte[] to = new byte[target.Stride * rotated.Height];
		System.Runtime.InteropServices.Marshal.Copy(source.Scan0, from, 0, from.Length);
		for (int y = 0; y < h; y++)
			for (int x = 0; x < w; x++)
			{
				int tx = rotation == RotateFlipType.Rotate90FlipNone ? h - 1 - y : rotation == RotateFlipType.Rotate270FlipNone ? y : w - 1 - x;
				int ty = rotation == RotateFlipType.Rotate90FlipNone ? x : rotation == RotateFlipType.Rotate270FlipNone ? w - 1 - x : h - 1 - y;
				Array.Copy(from, y * source.Stride + x * 3, to, ty * target.Stride + tx * 3, 3);
			}
		System.Runtime.InteropServices.Marshal.Copy(to, 0, target.Scan0, to.Length);
		image.UnlockBits(source);
		rotated.UnlockBits(target);
		image.Dispose();
		return rotated;
	}

	/// <summary>
	/// Night mode: white paper turns black and black text white.
	/// </summary>
	private static Bitmap Invert(Bitmap image)
	{
		Bitmap inverted = new Bitmap(image.Width, image.Height, PixelFormat.Format24bppRgb);
		ColorMatrix matrix = new ColorMatrix(new[]
		{
			new float[] { -1, 0, 0, 0, 0 },
			new float[] { 0, -1, 0, 0, 0 },
			new float[] { 0, 0, -1, 0, 0 },
			new float[] { 0, 0, 0, 1, 0 },
			new float[] { 1, 1, 1, 0, 1 }
		});
		using (ImageAttributes attributes = new ImageAttributes())
		using (Graphics g = Graphics.FromImage(inverted))
		{
			attributes.SetColorMatrix(matrix);
			g.DrawImage(image, new Rectangle(0, 0, image.Width, image.Height), 0, 0, image.Width, image.Height, GraphicsUnit.Pixel, attributes);
		}
		image.Dispose();
		return inverted;
	}

	private void Load(Stream stream)
	{
		bool cancel = false;
		ProgressChanged?.Invoke(this, ProgressOperation.DocumentLoading, 0, ref cancel);
		if (cancel)
			throw new DocumentCancelledException();

		// The engine reads objects from its stream on demand, so it gets its own copy.
		if (stream.CanSeek)
			stream.Position = 0;
		MemoryStream copy = new MemoryStream();
		stream.CopyTo(copy);

		while (true)
		{
			string triedPassword = password;
			try
			{
				copy.Position = 0;
				document = new PDFDocument(copy, password);
				break;
			}
			catch (InvalidPasswordException)
			{
				PasswordRequired?.Invoke(this, EventArgs.Empty);
				if (password == triedPassword)
					throw;
			}
		}

		ProgressChanged?.Invoke(this, ProgressOperation.DocumentLoading, 100, ref cancel);
		if (cancel)
		{
			Close();
			throw new DocumentCancelledException();
		}
	}

	private void OnDocumentChanged()
	{
		DocumentChanged?.Invoke(this, EventArgs.Empty);
	}

	private void OnViewChanged()
	{
		ViewChanged?.Invoke(this, EventArgs.Empty);
	}
}
