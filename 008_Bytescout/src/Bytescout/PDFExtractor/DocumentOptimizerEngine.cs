// Stand-in for the other build's PDF parser and object writer that DocumentOptimizer and
// DocumentSplitter2 were written against (Document, PdfCrossTable, ParserData, PageImage(s),
// Xref, ColumnSpec, Img, ImgProc and the V3 PdfDocument). That engine is not part of this source.
// Loading, encryption and permissions go to PDFCore.PDFDocument; the stream helpers are real;
// the cross-reference rewriting and image re-encoding pieces are plain stand-ins that throw
// NotSupportedException. Unregistered, DocumentOptimizer stops at its demo check before any of
// them is reached.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Text;
using PDFCore;
using PDFCore.Utils;

namespace Bytescout.PDFExtractor
{
	internal class PdfParseException : Exception
	{
		internal PdfParseException(string message, Exception inner) : base(message, inner) { }
	}

	internal class InvalidDocPasswordException : Exception
	{
		internal InvalidDocPasswordException(string message) : base(message) { }
	}

	internal static class EngineStandIn
	{
		internal static Exception NotAvailable()
		{
			return new NotSupportedException("The PDF object writer of the optimizer is not part of this build.");
		}
	}

	/// <summary>
	/// A loaded PDF (over PDFCore.PDFDocument): encryption, permissions and pages.
	/// </summary>
	internal class Document : IDisposable
	{
		private readonly PDFDocument doc;
		private readonly bool passwordMissing;

		internal Document(Stream stream, bool keepStreamOpen, bool lazyLoad)
		{
			try
			{
				stream.Position = 0;
				doc = new PDFDocument(CopyOf(stream));
			}
			catch (InvalidPasswordException)
			{
				passwordMissing = true;
			}
			catch (Exception ex)
			{
				throw new PdfParseException(ex.Message, ex);
			}
		}

		private static Stream CopyOf(Stream stream)
		{
			MemoryStream ms = new MemoryStream();
			stream.CopyTo(ms);
			ms.Position = 0;
			return ms;
		}

		/// <summary>
		/// A view of a document the extractor has loaded already (not disposed with this object's owner).
		/// </summary>
		internal Document(PDFDocument document)
		{
			doc = document;
		}

		internal DocumentKind sourceType
		{
			get { return DocumentKind.Pdf; }
		}

		internal List<PDFPage> pages
		{
			get { return doc.Pages; }
		}

		internal PDFDocument Source
		{
			get { return doc; }
		}

		/// <summary>
		/// The page of a document loaded from an image; PDF documents only here.
		/// </summary>
		internal Bitmap pageAsImage(int pageIndex)
		{
			throw EngineStandIn.NotAvailable();
		}

		internal bool Encrypted
		{
			get { return passwordMissing || doc.Encrypted; }
		}

		internal bool Documentpermitted
		{
			get { return passwordMissing || doc.CanCopy; }
		}

		internal int RootObjNum
		{
			get { return PDFUtils.getObjectID(doc.Trailer["/Root"]); }
		}

		internal List<PageEntry> PageList
		{
			get
			{
				List<PageEntry> list = new List<PageEntry>();
				foreach (PDFPage page in doc.Pages)
					list.Add(new PageEntry { PageDictionary = new ColumnSpec(page.Dictionary.ToString()) });
				return list;
			}
		}

		internal List<Xref> Xref
		{
			get { throw EngineStandIn.NotAvailable(); }
		}

		internal List<PdfCrossTable> CrossTables
		{
			get { throw EngineStandIn.NotAvailable(); }
		}

		public void Dispose()
		{
			if (doc != null)
				doc.Dispose();
		}
	}

	internal class PageEntry
	{
		internal ColumnSpec PageDictionary;
	}

	/// <summary>
	/// A PDF dictionary as key/value text.
	/// </summary>
	internal class ColumnSpec
	{
		private readonly PDFDictionary dictionary;

		internal ColumnSpec(string text)
		{
			dictionary = new PDFDictionary(text.Length == 0 ? "<<>>" : text);
		}

		internal string this[string key]
		{
			get { return dictionary[key]; }
		}

		internal void Add(string key, string value)
		{
			dictionary[key] = value;
		}

		public override string ToString()
		{
			return dictionary.ToString();
		}
	}

	internal class Xref
	{
		internal int ObjectNum;
		internal int Version;
		internal ColumnSpec pdfDic;
		internal byte[] pdfStream;
	}

	internal class ParserData
	{
		internal char Type;
		internal int StreamOffset;
		internal int Generation;
		internal bool InUse = true;

		internal ParserData(ParserData other)
		{
			Type = other.Type;
			StreamOffset = other.StreamOffset;
			Generation = other.Generation;
			InUse = other.InUse;
		}

		internal ParserData(int streamOffset, int generation, char type)
		{
			StreamOffset = streamOffset;
			Generation = generation;
			Type = type;
		}
	}

	internal class PdfCrossTable
	{
		internal ColumnSpec PDFTrailer;
		internal int Action;
		internal int retObj;
		internal List<ParserData> objectData = new List<ParserData>();
		internal List<int> objectNumbers = new List<int>();

		internal PdfCrossTable(int action)
		{
			Action = action;
		}

		internal void AddObjectData(int objectNumber, ParserData data)
		{
			objectNumbers.Add(objectNumber);
			objectData.Add(data);
		}

		internal MemoryStream MakePageTable()
		{
			throw EngineStandIn.NotAvailable();
		}
	}

	internal class PageImages
	{
		internal static PageImages Create(ColumnSpec pageDictionary, Document document, Geometry.ImageType type)
		{
			throw EngineStandIn.NotAvailable();
		}

		internal static PageImages[] LoadAll(PDFCore.PDFDocument document, Geometry.ImageType type)
		{
			throw EngineStandIn.NotAvailable();
		}

		internal void SelectArea(float left, float top, float width, float height) { throw EngineStandIn.NotAvailable(); }
		internal void SelectAll() { throw EngineStandIn.NotAvailable(); }
		internal Bitmap GetImage(int index, bool rotated) { throw EngineStandIn.NotAvailable(); }
		internal RectangleF GetImageRect(int index, bool rotated) { throw EngineStandIn.NotAvailable(); }
		internal void Dispose() { }
		internal int GetImageCount() { throw EngineStandIn.NotAvailable(); }
		internal Xref GetImageRef(int index) { throw EngineStandIn.NotAvailable(); }
		internal RectangleF GetDrawSizeOfImage(int index, bool rotated) { throw EngineStandIn.NotAvailable(); }
	}

	internal enum DocumentKind { Pdf, Page }

	internal enum LineStyle { None, Solid }

	internal enum PageRotation { None, Rotate90, Rotate180, Rotate270 }

	internal class PageImage : IDisposable
	{
		private PDFCore.Converter.PDFImageConverter page;
		internal bool saveMarkup;
		internal bool NeedsRefresh;
		internal double pageWidth;
		internal double pageHeight;
		/// <summary>Width in pixels the page is drawn at.</summary>
		internal int Zoom;
		internal LineStyle Secondary;
		internal LineStyle Tertiary;
		internal PageRotation Kind;

		/// <summary>
		/// A page to draw, rendered by PDFCore.
		/// </summary>
		internal static PageImage create(int pageIndex, Document document, Geometry.ImageType type)
		{
			PageImage image = new PageImage();
			image.page = PDFCore.Converter.PDFImageConverter.getImagePage(document.pages[pageIndex].Id, document.Source,
				type == Geometry.ImageType.png ? PDFUtils.ImageType.png : PDFUtils.ImageType.bmp);
			image.pageWidth = image.page.Width;
			image.pageHeight = image.page.Height;
			return image;
		}

		/// <summary>
		/// Draws the page over the whole bitmap.
		/// </summary>
		internal void drawPage(ref Graphics graphics, ref Bitmap bitmap)
		{
			page.ScaleFactor = Zoom / pageWidth;
			using (Bitmap rendered = new Bitmap(new MemoryStream(page.Parse())))
				graphics.DrawImage(rendered, 0, 0, bitmap.Width, bitmap.Height);
		}

		public void Dispose()
		{
			if (page != null)
				page.Dispose();
		}

		internal float width;
		internal float height;
		internal bool overwriteColor;
		internal bool isTranslateColor;
		internal bool isRotate;
		internal int targetWidth;

		internal static IEnumerable<PageImage> GetImages(Document document, Geometry.ImageType type)
		{
			throw EngineStandIn.NotAvailable();
		}

		internal void DecodeFilter(ref Graphics graphics, ref Bitmap bitmap)
		{
			throw EngineStandIn.NotAvailable();
		}
	}

	internal static class ImgProc
	{
		internal static Bitmap DoDecodeFilter(Xref image, Document document)
		{
			throw EngineStandIn.NotAvailable();
		}
	}

	internal class Img
	{
		internal enum Compression { DCT, CCITT, Flate }

		internal bool FillBackground;
		internal Color BackgroundColor;
		internal bool AddWatermark;
		internal string WatermarkText;

		internal Img(Bitmap bitmap, Compression compression, int quality)
		{
		}

		internal Xref MakePdfDictionary(Xref image, Document document)
		{
			throw EngineStandIn.NotAvailable();
		}
	}

	/// <summary>
	/// Byte helpers of the object writer.
	/// </summary>
	internal static class Geometry
	{
		internal enum ImageType { bmp, png }

		internal static byte[] EncodeText(string text)
		{
			return Encoding.GetEncoding(28591).GetBytes(text);
		}

		internal static void CopyStreamToStream(Stream source, Stream destination)
		{
			source.CopyTo(destination);
		}

		/// <summary>
		/// True when the text read so far ends with the word.
		/// </summary>
		internal static bool MatchWord(StringBuilder text, string word)
		{
			return text.Length >= word.Length && text.ToString(text.Length - word.Length, word.Length) == word;
		}

		/// <summary>
		/// True when the bytes written so far end with the word.
		/// </summary>
		internal static bool WordTest(ref MemoryStream stream, string word)
		{
			if (stream.Length < word.Length)
				return false;
			byte[] buffer = stream.GetBuffer();
			for (int i = 0; i < word.Length; i++)
				if (buffer[stream.Length - word.Length + i] != (byte)word[i])
					return false;
			return true;
		}
	}

	internal enum EncryptionAlgorithm { None, RC4, AES }

	internal class PdfSecurity
	{
		internal EncryptionAlgorithm EncryptionAlgorithm;
	}

	/// <summary>
	/// The V3 document writer the optimizer saves through: opening a stream is a stand-in; the writer
	/// over a loaded extractor document is in RemoverDocument.cs.
	/// </summary>
	internal partial class PdfDocument : IDisposable
	{
		internal PdfSecurity Security = new PdfSecurity();

		internal PdfDocument(Stream stream) : this(stream, "") { }

		internal PdfDocument(Stream stream, string password)
		{
			throw EngineStandIn.NotAvailable();
		}

		internal void Save(Stream stream)
		{
			SaveToStream(stream);
		}

		public void Dispose()
		{
		}
	}

	/// <summary>
	/// Byte arrays passed through COM variants.
	/// </summary>
	internal class ByteArrayConverter
	{
		internal static readonly ByteArrayConverter Instance = new ByteArrayConverter();

		private readonly Random random = new Random();

		/// <summary>
		/// The shared random source of the trial behaviour.
		/// </summary>
		internal Random GetRandom()
		{
			return random;
		}

		internal static byte[] ToBytes(object variant)
		{
			byte[] data = variant as byte[];
			if (data == null)
				throw new ArgumentException("An array of bytes is expected.", "variant");
			return data;
		}

		internal static object ToVariant(byte[] data)
		{
			return data;
		}

		internal static byte[] PdfGetBufferFromVariant(object variant)
		{
			return ToBytes(variant);
		}

		internal static object PdfGetVariantFromBuffer(byte[] data)
		{
			return ToVariant(data);
		}

		/// <summary>
		/// 0-based indices of the pages a ranges definition names ("1-5, 8, 11-", page numbers from 1).
		/// </summary>
		internal static List<int> ConvertPageIndexRangesToPageIndices(string ranges, int pageCount)
		{
			List<int> indices = new List<int>();
			foreach (string part in (ranges ?? "").Split(','))
			{
				string range = part.Trim();
				if (range.Length == 0)
					continue;
				int dash = range.IndexOf('-');
				string from = dash < 0 ? range : range.Substring(0, dash).Trim();
				string to = dash < 0 ? range : range.Substring(dash + 1).Trim();
				int first, last;
				if (!int.TryParse(from.Length == 0 ? "1" : from, out first) || !int.TryParse(to.Length == 0 ? pageCount.ToString() : to, out last))
					throw new PDFExtractorException("Invalid page ranges: " + ranges);
				for (int page = Math.Max(first, 1); page <= Math.Min(last, pageCount); page++)
					if (!indices.Contains(page - 1))
						indices.Add(page - 1);
			}
			indices.Sort();
			return indices;
		}

		internal static bool IsValidIndex(System.Collections.ICollection items, int index)
		{
			return index >= 0 && index < items.Count;
		}

		internal static string NormalizeString(string text)
		{
			return text.Normalize(NormalizationForm.FormKC);
		}
	}

	internal static class ImageDeskewer
	{
		/// <summary>
		/// Replaces the bitmap with its 8-bpp grey copy.
		/// </summary>
		internal static void ConvertTo8bppGrayscale(ref Bitmap bitmap)
		{
			Bitmap grey = new Bitmap(bitmap.Width, bitmap.Height, PixelFormat.Format8bppIndexed);
			ColorPalette palette = grey.Palette;
			for (int i = 0; i < 256; i++)
				palette.Entries[i] = Color.FromArgb(i, i, i);
			grey.Palette = palette;
			BitmapData data = grey.LockBits(new Rectangle(0, 0, grey.Width, grey.Height), ImageLockMode.WriteOnly, PixelFormat.Format8bppIndexed);
			byte[] row = new byte[data.Stride];
			for (int y = 0; y < grey.Height; y++)
			{
				for (int x = 0; x < grey.Width; x++)
				{
					Color c = bitmap.GetPixel(x, y);
					row[x] = (byte)(0.299 * c.R + 0.587 * c.G + 0.114 * c.B);
				}
				System.Runtime.InteropServices.Marshal.Copy(row, 0, data.Scan0 + y * data.Stride, data.Stride);
			}
			grey.UnlockBits(data);
			bitmap.Dispose();
			bitmap = grey;
		}
	}
}
