/*
 * Turns GDI+ bitmaps, loaded from a path, an HTTP or HTTPS address, a stream or an existing
 * System.Drawing.Image, into an in-memory PdfStream image object, and can also render such an
 * object back to a raster file. Every public constructor ends in LoadBitmap, which records the
 * size, starts a fresh PdfStream and calls WriteBitmapData. WriteBitmapData picks a writer by
 * embedded colour profile and pixel format, and that writer fills the stream's dictionary and byte
 * data. The width and height fields are shared state: InitSoftMask and the indexed row arithmetic
 * read them, so LoadBitmap must set them before any writer runs. WriteImageData registers the
 * finished stream as a drawing resource, and SaveAs decodes an existing stream back to a bitmap.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Net;
using System.Runtime.InteropServices;

namespace Bytescout.PDF
{
	[ClassInterface(ClassInterfaceType.AutoDual)]
	public class Image
	{
		/// <summary>
		/// Pixel width, set by LoadBitmap from the bitmap or read from the dictionary of a wrapped
		/// PdfStream.
		/// </summary>
		private int width;

		private int height;

		private PdfStream pdfStream;

		/// <summary>
		/// True for a wrapped PdfStream whose dictionary holds a particular entry, and set to true
		/// by WriteArgbData once it attaches a soft mask; the bitmap constructors start it at
		/// false.
		/// </summary>
		private bool hasStreamData;

		/// <summary>
		/// Holds whatever the Compression setter last received; nothing in this class reads it back
		/// except the getter.
		/// </summary>
		private ImageCompression imageCompression;

		public float Width
		{
			get
			{
				return width;
			}
		}

		public float Height
		{
			get
			{
				return height;
			}
		}

		internal bool HasStreamData
		{
			get
			{
				return hasStreamData;
			}
		}

		internal ImageCompression Compression
		{
			get
			{
				return imageCompression;
			}
			set
			{
				// Creates an empty stream so the setter also works on an instance that has no
				// stream yet; after a constructor has run, the existing stream is kept.
				if (pdfStream == null)
				{
					pdfStream = new PdfStream(new PdfDictionary2(), new System.IO.MemoryStream());
				}
				imageCompression = value;
				// Only DCT adds a dictionary entry; any other compression value is recorded and
				// leaves the dictionary unchanged.
				if (value == ImageCompression.DCT)
				{
					pdfStream.Dictionary.Set(StringLookup.agku("", 62961), new PdfName2(StringLookup.agku("", 60917)));
				}
			}
		}

		public Image(string fileName)
		{
			System.Drawing.Bitmap bitmap = null;
			try
			{
				Uri uri;
				// Only absolute http and https URIs are downloaded; anything else, including a
				// relative path or a file URI string, goes to the Bitmap file constructor.
				bool isWebAddress = Uri.TryCreate(fileName, UriKind.Absolute, out uri) && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps);
				if (isWebAddress)
				{
					using (WebClient webClient = new WebClient())
					{
						byte[] data = webClient.DownloadData(uri);
						MemoryStream memoryStream = new MemoryStream(data);
						// The two false arguments turn off embedded colour management and image
						// data validation. GDI+ needs the source stream to stay open for the
						// bitmap's lifetime, so the memory stream is stored in Tag and disposed
						// only in the finally block, after the bitmap.
						bitmap = (System.Drawing.Bitmap)System.Drawing.Image.FromStream(memoryStream, false, false);
						bitmap.Tag = memoryStream;
					}
				}
				else
				{
					bitmap = new System.Drawing.Bitmap(fileName);
				}
				// LoadBitmap copies every pixel into the PdfStream, so the bitmap and its backing
				// stream can be released as soon as it returns, even when it throws.
				hasStreamData = false;
				LoadBitmap(bitmap);
			}
			finally
			{
				if (bitmap != null)
				{
					// Tag is non-null only on the download path; a bitmap loaded from a file
					// leaves it null and only the bitmap is disposed.
					System.IO.Stream stream = bitmap.Tag as System.IO.Stream;
					bitmap.Dispose();
					if (stream != null)
					{
						stream.Dispose();
					}
				}
			}
		}

		/// <summary>
		/// Defaults the JPEG quality to 75 when none is given.
		/// </summary>
		public Image(string fileName, ImageCompression compression) : this(fileName, compression, 75)
		{
		}

		/// <summary>
		/// The plain file constructor runs first and builds the uncompressed stream. For DCT the
		/// file is then opened again with Image.FromFile and JPEG-encoded into the same PdfStream
		/// at jpegQuality.
		/// </summary>
		public Image(string fileName, ImageCompression compression, int jpegQuality) : this(fileName)
		{
			Compression = compression;
			if (compression == ImageCompression.DCT)
			{
				System.Drawing.Image image = System.Drawing.Image.FromFile(fileName);
				JpegImageWriter.SaveJpeg(image, pdfStream.GetStream(), jpegQuality);
				image.Dispose();
			}
		}

		/// <summary>
		/// The caller keeps ownership of the stream: only the decoded bitmap is disposed here.
		/// Image.FromStream throws if the data is not a readable image.
		/// </summary>
		public Image(System.IO.Stream stream)
		{
			System.Drawing.Bitmap bitmap = null;
			try
			{
				bitmap = (System.Drawing.Bitmap)System.Drawing.Image.FromStream(stream, false, false);
				hasStreamData = false;
				LoadBitmap(bitmap);
			}
			finally
			{
				if (bitmap != null)
				{
					bitmap.Dispose();
				}
			}
		}

		public Image(System.IO.Stream stream, ImageCompression compression) : this(stream, compression, 75)
		{
		}

		/// <summary>
		/// The plain stream constructor has already read the stream to its end, so Position is
		/// reset to 0 before decoding it a second time for JPEG encoding; this needs a seekable
		/// stream.
		/// </summary>
		public Image(System.IO.Stream stream, ImageCompression compression, int jpegQuality) : this(stream)
		{
			Compression = compression;
			if (compression == ImageCompression.DCT)
			{
				stream.Position = 0L;
				System.Drawing.Image image = System.Drawing.Image.FromStream(stream);
				JpegImageWriter.SaveJpeg(image, pdfStream.GetStream(), jpegQuality);
				image.Dispose();
			}
		}

		/// <summary>
		/// Clone keeps the caller's image untouched and lets the copy be disposed here. The cast
		/// means a non-Bitmap image, such as a Metafile, fails with an InvalidCastException.
		/// </summary>
		public Image(System.Drawing.Image image)
		{
			System.Drawing.Bitmap bitmap = null;
			try
			{
				bitmap = (System.Drawing.Bitmap)image.Clone();
				hasStreamData = false;
				LoadBitmap(bitmap);
			}
			finally
			{
				if (bitmap != null)
				{
					bitmap.Dispose();
				}
			}
		}

		public Image(System.Drawing.Image image, ImageCompression compression) : this(image, compression, 75)
		{
		}

		/// <summary>
		/// Unlike the path and stream overloads, the caller's image is passed straight to the JPEG
		/// writer and is not disposed here.
		/// </summary>
		public Image(System.Drawing.Image image, ImageCompression compression, int jpegQuality) : this(image)
		{
			Compression = compression;
			if (compression == ImageCompression.DCT)
			{
				JpegImageWriter.SaveJpeg(image, pdfStream.GetStream(), jpegQuality);
			}
		}

		/// <summary>
		/// Wraps an image stream that already exists in a PDF rather than building one. Width and
		/// height are read from two number entries, and a third entry's presence decides
		/// HasStreamData; a null stream is rejected as an unsupported format.
		/// </summary>
		internal Image(PdfStream imageStream)
		{
			if (imageStream == null)
			{
				throw new PDFUnsupportImageFormat();
			}
			pdfStream = imageStream;
			width = (int)(imageStream.Dictionary[StringLookup.agku("", 59495)] as PdfNumber).GetValue();
			height = (int)(imageStream.Dictionary[StringLookup.agku("", 60861)] as PdfNumber).GetValue();
			if (imageStream.Dictionary[StringLookup.agku("", 59553)] == null)
			{
				hasStreamData = false;
				return;
			}
			hasStreamData = true;
		}

		/// <summary>
		/// Calls ApplyFilters on the stream first, then compares the name returned by GetFormatName
		/// with five lookup strings. Only the first match is handled, and a name matching none of
		/// them throws PDFUnsupportImageFormat. GetFormatName is evaluated again for each
		/// comparison.
		/// </summary>
		internal void SaveAs(string fileName, System.Drawing.Imaging.ImageFormat format)
		{
			pdfStream.ApplyFilters();
			if (string.Equals(GetFormatName(), StringLookup.agku("", 60179)))
			{
				SaveRawImage(fileName, format);
				return;
			}
			if (string.Equals(GetFormatName(), StringLookup.agku("", 59645)))
			{
				SaveFormatTwo(fileName, format);
				return;
			}
			if (string.Equals(GetFormatName(), StringLookup.agku("", 58172)))
			{
				SaveFormatFive(fileName, format);
				return;
			}
			if (string.Equals(GetFormatName(), StringLookup.agku("", 59348)))
			{
				SaveFormatThree(fileName, format);
				return;
			}
			if (string.Equals(GetFormatName(), StringLookup.agku("", 61219)))
			{
				SaveFormatFour(fileName, format);
				return;
			}
			throw new PDFUnsupportImageFormat();
		}

		internal PdfStream GetPdfObject()
		{
			return pdfStream;
		}

		/// <summary>
		/// Adds the stream to the state's XObject resources and writes an XObjectOperator that
		/// refers to it by the returned resource name. Nothing is written when there is no stream.
		/// </summary>
		internal void WriteImageData(System.IO.MemoryStream stream, AcroFormState state)
		{
			if (pdfStream != null)
			{
				string value = state.AddResource(ScaleLevel.XObject, pdfStream);
				IStreamedObject streamedObject = new XObjectOperator(value);
				streamedObject.Deserialize(stream);
			}
		}

		/// <summary>
		/// Rebuilds a 24-bit RGB bitmap from the stream. Three samples per pixel are read with
		/// BitReader, each at the bits-per-component value taken from the dictionary.
		/// </summary>
		private void SaveRawImage(string fileName, System.Drawing.Imaging.ImageFormat format)
		{
			System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(width, height, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
			BitmapData bitmapData = bitmap.LockBits(new System.Drawing.Rectangle(0, 0, bitmap.Width, bitmap.Height), ImageLockMode.ReadWrite, bitmap.PixelFormat);
			byte[] pixelData = new byte[bitmapData.Stride * bitmapData.Height];
			int bitsPerComponent = (int)((pdfStream.Dictionary[StringLookup.agku("", 61598)] as PdfNumber).GetValue());
			// Rewinds the stream so BitReader starts at the first sample instead of wherever
			// ApplyFilters or an earlier write left the position.
			pdfStream.GetStream().Position = 0L;
			byte[] imageData = pixelData;
			int bitsPerColor = bitsPerComponent;
			var imageStream = pdfStream.GetStream();
			BitReader bitReader = new BitReader(imageStream);
			for (int row = 0; row < height; row++)
			{
				for (int column = 0; column < width; column++)
				{
					// GDI+ stores 24bpp pixels as blue, green, red, so the first sample read goes
					// to offset +2 and the third to offset +0. Rows start at row * Stride because
					// each row is padded to a multiple of 4 bytes.
					imageData[row * bitmapData.Stride + column * 3 + 2] = (byte)bitReader.ReadBits(bitsPerColor);
					imageData[row * bitmapData.Stride + column * 3 + 1] = (byte)bitReader.ReadBits(bitsPerColor);
					imageData[row * bitmapData.Stride + column * 3] = (byte)bitReader.ReadBits(bitsPerColor);
				}
			}
			// Padding bytes at the end of each row stay zero because the array is freshly
			// allocated.
			Marshal.Copy(imageData, 0, bitmapData.Scan0, imageData.Length);
			bitmap.UnlockBits(bitmapData);
			bitmap.Save(fileName, format);
			bitmap.Dispose();
		}

		private void SaveFormatTwo(string fileName, System.Drawing.Imaging.ImageFormat format)
		{
			throw new PDFUnsupportImageFormat();
		}

		private void SaveFormatThree(string fileName, System.Drawing.Imaging.ImageFormat format)
		{
			throw new PDFUnsupportImageFormat();
		}

		private void SaveFormatFour(string fileName, System.Drawing.Imaging.ImageFormat format)
		{
			throw new PDFUnsupportImageFormat();
		}

		private void SaveFormatFive(string fileName, System.Drawing.Imaging.ImageFormat format)
		{
			throw new PDFUnsupportImageFormat();
		}

		/// <summary>
		/// Reads one name entry from the dictionary. If the entry is missing or is not a PdfName2,
		/// it throws PDFUnsupportImageFormat rather than returning null.
		/// </summary>
		private string GetFormatName()
		{
			if (pdfStream.Dictionary[StringLookup.agku("", 63444)] is PdfName2 name)
			{
				return name.GetValue();
			}
			throw new PDFUnsupportImageFormat();
		}

		/// <summary>
		/// Replaces any existing stream with a new dictionary and an empty memory stream, so data
		/// from an earlier load never carries over. The size fields are set before WriteBitmapData
		/// because InitSoftMask and the indexed writers read them.
		/// </summary>
		private void LoadBitmap(System.Drawing.Bitmap bitmap)
		{
			width = bitmap.Width;
			height = bitmap.Height;
			pdfStream = new PdfStream(new PdfDictionary2(), new System.IO.MemoryStream());
			pdfStream.Dictionary.Set(StringLookup.agku("", 62382), new PdfName2(StringLookup.agku("", 63088)));
			pdfStream.Dictionary.Set(StringLookup.agku("", 57654), new PdfName2(StringLookup.agku("", 63725)));
			pdfStream.Dictionary.Set(StringLookup.agku("", 60554), new PdfNumber(bitmap.Width));
			pdfStream.Dictionary.Set(StringLookup.agku("", 61273), new PdfNumber(bitmap.Height));
			WriteBitmapData(bitmap);
		}

		private void WriteBitmapData(System.Drawing.Bitmap bitmap)
		{
			// Looks for the bitmap property with id 34675 and parses its bytes with
			// IccProfileBuilder. A profile with a component count other than 1 sends the whole
			// image to WriteIccData. A one-component profile, or no such property, falls through
			// to the pixel-format switch below.
			if (Array.IndexOf(bitmap.PropertyIdList, 34675) != -1)
			{
				int profileIndex = Array.IndexOf(bitmap.PropertyIdList, 34675);
				if (profileIndex == -1)
				{
					throw new PDFInvalidICCException();
				}
				IccProfileBuilder profile = new IccProfileBuilder(bitmap.PropertyItems[profileIndex].Value);
				if (profile.ComponentCount != 1)
				{
					WriteIccData(bitmap);
					return;
				}
			}
			// 24bpp, 32bpp and indexed formats each get their own writer. The formats listed from
			// 16bpp to Extended leave the stream with no pixel data. Only values not named in any
			// case reach the default branch.
			switch (bitmap.PixelFormat)
			{
			case System.Drawing.Imaging.PixelFormat.Format24bppRgb:
				WriteRgbData(bitmap);
				break;
			case System.Drawing.Imaging.PixelFormat.Format32bppArgb:
				WriteArgbData(bitmap);
				break;
			case System.Drawing.Imaging.PixelFormat.Format32bppRgb:
			case System.Drawing.Imaging.PixelFormat.Format32bppPArgb:
				WriteRgbxData(bitmap);
				break;
			case System.Drawing.Imaging.PixelFormat.Format1bppIndexed:
			case System.Drawing.Imaging.PixelFormat.Format4bppIndexed:
			case System.Drawing.Imaging.PixelFormat.Format8bppIndexed:
			case System.Drawing.Imaging.PixelFormat.Indexed:
				WriteIndexedData(bitmap);
				break;
			case System.Drawing.Imaging.PixelFormat.Format16bppArgb1555:
			case System.Drawing.Imaging.PixelFormat.Format16bppGrayScale:
			case System.Drawing.Imaging.PixelFormat.Format16bppRgb555:
			case System.Drawing.Imaging.PixelFormat.Format16bppRgb565:
			case System.Drawing.Imaging.PixelFormat.Format48bppRgb:
			case System.Drawing.Imaging.PixelFormat.Format64bppArgb:
			case System.Drawing.Imaging.PixelFormat.Format64bppPArgb:
			case System.Drawing.Imaging.PixelFormat.Gdi:
			case System.Drawing.Imaging.PixelFormat.Undefined:
			case System.Drawing.Imaging.PixelFormat.Max:
			case System.Drawing.Imaging.PixelFormat.PAlpha:
			case System.Drawing.Imaging.PixelFormat.Alpha:
			case System.Drawing.Imaging.PixelFormat.Canonical:
			case System.Drawing.Imaging.PixelFormat.Extended:
				break;
			default:
			{
				// The default branch copies the locked buffer byte for byte, row padding included,
				// and labels it as 8 bits per component.
				BitmapData bitmapData = bitmap.LockBits(new System.Drawing.Rectangle(0, 0, bitmap.Width, bitmap.Height), ImageLockMode.ReadOnly, bitmap.PixelFormat);
				byte[] pixelData = new byte[bitmapData.Stride * bitmapData.Height];
				Marshal.Copy(bitmapData.Scan0, pixelData, 0, pixelData.Length);
				pdfStream.Dictionary.Set(StringLookup.agku("", 62494), new PdfNumber(8.0));
				pdfStream.Dictionary.Set(StringLookup.agku("", 63284), new PdfName2(StringLookup.agku("", 57582)));
				pdfStream.GetStream().Write(pixelData, 0, pixelData.Length);
				bitmap.UnlockBits(bitmapData);
				break;
			}
			}
		}

		/// <summary>
		/// Splits 32bpp ARGB into a colour stream and a separate soft-mask stream. In memory each
		/// pixel is blue, green, red, alpha, so the bytes are written as red, green, blue, and the
		/// alpha byte goes to the mask.
		/// </summary>
		private void WriteArgbData(System.Drawing.Bitmap bitmap)
		{
			BitmapData bitmapData = bitmap.LockBits(new System.Drawing.Rectangle(0, 0, bitmap.Width, bitmap.Height), ImageLockMode.ReadOnly, bitmap.PixelFormat);
			byte[] pixelData = new byte[bitmapData.Stride * bitmapData.Height];
			Marshal.Copy(bitmapData.Scan0, pixelData, 0, pixelData.Length);
			pdfStream.Dictionary.Set(StringLookup.agku("", 62433), new PdfNumber(8.0));
			pdfStream.Dictionary.Set(StringLookup.agku("", 57620), new PdfName2(StringLookup.agku("", 58514)));
			PdfStream softMask = new PdfStream(new PdfDictionary2(), new System.IO.MemoryStream());
			// InitSoftMask uses the width and height fields, so LoadBitmap must have set them
			// before this call.
			InitSoftMask(softMask);
			pdfStream.Dictionary.Set(StringLookup.agku("", 60487), softMask);
			hasStreamData = true;
			System.IO.MemoryStream memoryStream = pdfStream.GetStream();
			// Sizes the stream to the whole locked buffer before the byte writes. The writes start
			// at the stream's current position, which is 0 for the fresh stream LoadBitmap
			// created.
			memoryStream.SetLength(pixelData.Length);
			System.IO.MemoryStream maskStream = softMask.GetStream();
			// A 32bpp row has no padding, since Stride is width * 4. So stepping 4 bytes at a time
			// over the whole buffer visits each pixel exactly once. For example, a 3 by 2 image
			// has a 24-byte buffer, producing 18 colour bytes and 6 mask bytes.
			for (int offset = 0; offset < pixelData.Length; offset += 4)
			{
				memoryStream.WriteByte(pixelData[offset + 2]);
				memoryStream.WriteByte(pixelData[offset + 1]);
				memoryStream.WriteByte(pixelData[offset]);
				maskStream.WriteByte(pixelData[offset + 3]);
			}
			bitmap.UnlockBits(bitmapData);
		}

		/// <summary>
		/// Handles 32bpp formats whose fourth byte is not used as transparency. It reorders blue,
		/// green, red to red, green, blue and drops the fourth byte, with no soft mask.
		/// Premultiplied pixels are written exactly as stored.
		/// </summary>
		private void WriteRgbxData(System.Drawing.Bitmap bitmap)
		{
			BitmapData bitmapData = bitmap.LockBits(new System.Drawing.Rectangle(0, 0, bitmap.Width, bitmap.Height), ImageLockMode.ReadOnly, bitmap.PixelFormat);
			byte[] pixelData = new byte[bitmapData.Stride * bitmapData.Height];
			IntPtr scan = bitmapData.Scan0;
			byte[] dest = pixelData;
			int dstOffset = 0;
			int length = pixelData.Length;
			byte[] source = dest;
			Marshal.Copy(scan, source, dstOffset, length);
			pdfStream.Dictionary.Set(StringLookup.agku("", 63722), new PdfNumber(8.0));
			pdfStream.Dictionary.Set(StringLookup.agku("", 62635), new PdfName2(StringLookup.agku("", 62003)));
			System.IO.MemoryStream memoryStream = pdfStream.GetStream();
			memoryStream.SetLength(pixelData.Length);
			for (int i = 0; i < pixelData.Length; i += 4)
			{
				memoryStream.WriteByte(pixelData[i + 2]);
				memoryStream.WriteByte(pixelData[i + 1]);
				memoryStream.WriteByte(pixelData[i]);
			}
			bitmap.UnlockBits(bitmapData);
		}

		private void WriteRgbData(System.Drawing.Bitmap bitmap)
		{
			BitmapData bitmapData = bitmap.LockBits(new System.Drawing.Rectangle(0, 0, bitmap.Width, bitmap.Height), ImageLockMode.ReadOnly, bitmap.PixelFormat);
			byte[] pixelData = new byte[bitmapData.Stride * bitmapData.Height];
			IntPtr scan = bitmapData.Scan0;
			byte[] dest = pixelData;
			int dstOffset = 0;
			int length = pixelData.Length;
			byte[] source = dest;
			Marshal.Copy(scan, source, dstOffset, length);
			pdfStream.Dictionary.Set(StringLookup.agku("", 58241), new PdfNumber(8.0));
			pdfStream.Dictionary.Set(StringLookup.agku("", 58201), new PdfName2(StringLookup.agku("", 58486)));
			System.IO.MemoryStream memoryStream = pdfStream.GetStream();
			memoryStream.SetLength(pixelData.Length);
			// Walks pixel by pixel instead of over the whole buffer because 24bpp rows are padded
			// to 4 bytes. For example, width 5 gives 15 data bytes in a 16-byte stride, and only
			// the 15 are read.
			for (int i = 0; i < bitmap.Height; i++)
			{
				for (int j = 0; j < bitmap.Width; j++)
				{
					memoryStream.WriteByte(pixelData[i * bitmapData.Stride + j * 3 + 2]);
					memoryStream.WriteByte(pixelData[i * bitmapData.Stride + j * 3 + 1]);
					memoryStream.WriteByte(pixelData[i * bitmapData.Stride + j * 3]);
				}
			}
			bitmap.UnlockBits(bitmapData);
		}

		/// <summary>
		/// Writes palette images as an indexed colour space. The palette goes into a colour-space
		/// array, and each row's packed indices are copied unchanged, without the row padding.
		/// </summary>
		private void WriteIndexedData(System.Drawing.Bitmap bitmap)
		{
			// Starts as the number of bits in a 32-bit word. Dividing by the bits per pixel gives
			// pixels per word: 32 at 1bpp, 8 at 4bpp, 4 at 8bpp.
			int pixelsPerWord = 32;
			switch (bitmap.PixelFormat)
			{
			case System.Drawing.Imaging.PixelFormat.Format1bppIndexed:
				pixelsPerWord /= 1;
				pdfStream.Dictionary.Set(StringLookup.agku("", 60037), new PdfNumber(1.0));
				break;
			case System.Drawing.Imaging.PixelFormat.Format4bppIndexed:
				pixelsPerWord /= 4;
				pdfStream.Dictionary.Set(StringLookup.agku("", 60037), new PdfNumber(4.0));
				break;
			case System.Drawing.Imaging.PixelFormat.Format8bppIndexed:
			case System.Drawing.Imaging.PixelFormat.Indexed:
				pixelsPerWord /= 8;
				pdfStream.Dictionary.Set(StringLookup.agku("", 60037), new PdfNumber(8.0));
				break;
			}
			PdfArray colorSpace = new PdfArray();
			colorSpace.Add(new PdfName2(StringLookup.agku("", 62017)));
			// For 1bpp, only palette entry 0 is checked. If it is black, index 0 maps to 0 and
			// index 1 to 255. Otherwise the mapping is reversed, with one byte per entry and a
			// highest index of 1.
			if (bitmap.PixelFormat == System.Drawing.Imaging.PixelFormat.Format1bppIndexed)
			{
				System.Drawing.Color[] entries = bitmap.Palette.Entries;
				bool firstIsBlack = entries[0].ToArgb() == System.Drawing.Color.Black.ToArgb();
				byte[] paletteData = new byte[2]
				{
					(byte)((!firstIsBlack) ? 255 : 0),
					(byte)(firstIsBlack ? 255 : 0)
				};
				colorSpace.Add(new PdfName2(StringLookup.agku("", 60764)));
				colorSpace.Add(new PdfNumber(1.0));
				colorSpace.Add(new PdfString(paletteData, true));
			}
			else
			{
				System.Drawing.Color[] entries = bitmap.Palette.Entries;
				// Each palette entry becomes three bytes, red, green and blue. The highest index
				// added next is the palette length minus one, so a 256-colour palette gives 255.
				byte[] paletteData = new byte[entries.Length * 3];
				for (int i = 0; i < entries.Length; i++)
				{
					paletteData[i * 3] = entries[i].R;
					paletteData[i * 3 + 1] = entries[i].G;
					paletteData[i * 3 + 2] = entries[i].B;
				}
				colorSpace.Add(new PdfName2(StringLookup.agku("", 63426)));
				colorSpace.Add(new PdfNumber(entries.Length - 1));
				colorSpace.Add(new PdfString(paletteData, true));
			}
			pdfStream.Dictionary.Set(StringLookup.agku("", 58303), colorSpace);
			BitmapData bitmapData = bitmap.LockBits(new System.Drawing.Rectangle(0, 0, bitmap.Width, bitmap.Height), ImageLockMode.ReadOnly, bitmap.PixelFormat);
			byte[] DstArray = new byte[bitmapData.Stride * bitmapData.Height];
			System.Runtime.InteropServices.Marshal.Copy(bitmapData.Scan0, DstArray, 0, DstArray.Length);
			// Computes the bytes of real pixel data in a row. wordCount is the number of 32-bit
			// words the row touches, and tailBytes is the bytes used in the last word, at
			// pixelsPerWord / 4 pixels per byte. For example, 1bpp width 70 gives 3 words and a
			// 6-pixel remainder that needs 1 byte, so (3-1)*4+1 = 9 bytes.
			int wordCount = (width - width % pixelsPerWord) / pixelsPerWord + 1;
			if (width % pixelsPerWord == 0)
			{
				wordCount--;
			}
			int remainder = width - (wordCount - 1) * pixelsPerWord;
			int tailBytes = (remainder - remainder % (pixelsPerWord / 4)) / (pixelsPerWord / 4) + 1;
			// Without these two decrements, an exact multiple would count one word or byte too
			// many. For example, 1bpp width 64 gives wordCount 2 and tailBytes 4, so 8 bytes; 8bpp
			// width 10 gives 10 bytes.
			if (remainder % (pixelsPerWord / 4) == 0)
			{
				tailBytes--;
			}
			System.IO.MemoryStream memoryStream = pdfStream.GetStream();
			for (int j = 0; j < height; j++)
			{
				// Each row is read from its Stride offset, but only the computed byte count is
				// written. This leaves out GDI+'s row padding, so the rows sit back to back in the
				// stream.
				memoryStream.Write(DstArray, j * bitmapData.Stride, (wordCount - 1) * 4 + tailBytes);
			}
			bitmap.UnlockBits(bitmapData);
		}

		/// <summary>
		/// Describes the mask as a separate image with the same pixel size as the colour data and 8
		/// bits per sample. It holds one alpha byte per pixel, written by WriteArgbData.
		/// </summary>
		private void InitSoftMask(PdfStream mask)
		{
			mask.Dictionary.Set(StringLookup.agku("", 61397), new PdfName2(StringLookup.agku("", 58480)));
			mask.Dictionary.Set(StringLookup.agku("", 58822), new PdfName2(StringLookup.agku("", 63389)));
			mask.Dictionary.Set(StringLookup.agku("", 61270), new PdfNumber(width));
			mask.Dictionary.Set(StringLookup.agku("", 58177), new PdfNumber(height));
			mask.Dictionary.Set(StringLookup.agku("", 59322), new PdfNumber(8.0));
			mask.Dictionary.Set(StringLookup.agku("", 62524), new PdfName2(StringLookup.agku("", 61791)));
		}

		/// <summary>
		/// Reads the same profile property again and sends palette formats to the indexed ICC
		/// writer and all other formats to the colour one. A missing property throws
		/// PDFInvalidICCException.
		/// </summary>
		private void WriteIccData(System.Drawing.Bitmap bitmap)
		{
			int profileIndex = Array.IndexOf(bitmap.PropertyIdList, 34675);
			if (profileIndex == -1)
			{
				throw new PDFInvalidICCException();
			}
			IccProfileBuilder profile = new IccProfileBuilder(bitmap.PropertyItems[profileIndex].Value);
			switch (bitmap.PixelFormat)
			{
			case System.Drawing.Imaging.PixelFormat.Format1bppIndexed:
			case System.Drawing.Imaging.PixelFormat.Format4bppIndexed:
			case System.Drawing.Imaging.PixelFormat.Format8bppIndexed:
			case System.Drawing.Imaging.PixelFormat.Indexed:
				WriteIccIndexedData(bitmap, profile);
				break;
			default:
				WriteIccColorData(bitmap, profile);
				break;
			}
		}

		private void WriteIccColorData(System.Drawing.Bitmap bitmap, IccProfileBuilder profile)
		{
			// The bitmap is locked in a format chosen by component count rather than its own. One
			// component locks as 1bpp, three as 24bpp RGB, and any other count as 32bpp ARGB, with
			// GDI+ converting the pixels. Three components on a 32bpp ARGB bitmap go to
			// WriteArgbData instead, which keeps transparency as a soft mask.
			System.Drawing.Imaging.PixelFormat lockFormat;
			switch (profile.ComponentCount)
			{
			case 1:
				lockFormat = System.Drawing.Imaging.PixelFormat.Format1bppIndexed;
				break;
			case 3:
				if (bitmap.PixelFormat == System.Drawing.Imaging.PixelFormat.Format32bppArgb)
				{
					WriteArgbData(bitmap);
					return;
				}
				lockFormat = System.Drawing.Imaging.PixelFormat.Format24bppRgb;
				break;
			default:
				lockFormat = System.Drawing.Imaging.PixelFormat.Format32bppArgb;
				break;
			}
			BitmapData bitmapData = bitmap.LockBits(new System.Drawing.Rectangle(0, 0, bitmap.Width, bitmap.Height), ImageLockMode.ReadOnly, lockFormat);
			byte[] pixelData = new byte[bitmapData.Stride * bitmapData.Height];
			Marshal.Copy(bitmapData.Scan0, pixelData, 0, pixelData.Length);
			pdfStream.Dictionary.Set(StringLookup.agku("", 61674), new PdfNumber(8.0));
			// The profile object itself is stored in the dictionary as the colour-space value,
			// beside the 8 bits per component entry.
			pdfStream.Dictionary.Set(StringLookup.agku("", 61175), profile);
			var imageStream = pdfStream.GetStream();
			if (profile.ComponentCount == 4)
			{
				// Four components write the locked 32bpp buffer exactly as stored: blue, green,
				// red, alpha per pixel, with no padding.
				imageStream.Write(pixelData, 0, pixelData.Length);
			}
			else if (profile.ComponentCount == 3)
			{
				for (int j = 0; j < bitmap.Height; j++)
				{
					for (int k = 0; k < bitmap.Width; k++)
					{
						imageStream.WriteByte(pixelData[j * bitmapData.Stride + k * 3 + 2]);
						imageStream.WriteByte(pixelData[j * bitmapData.Stride + k * 3 + 1]);
						imageStream.WriteByte(pixelData[j * bitmapData.Stride + k * 3]);
					}
				}
			}
			else if (profile.ComponentCount == 1)
			{
				if (bitmapData.PixelFormat == System.Drawing.Imaging.PixelFormat.Format1bppIndexed)
				{
					// Each packed byte becomes 8 samples of 0 or 255, taken from the least
					// significant bit first. Every byte of the Stride is expanded, so a stride of
					// 12 gives 96 samples per row whatever the width.
					for (int l = 0; l < bitmap.Height; l++)
					{
						for (int m = 0; m < bitmapData.Stride; m++)
						{
							byte packed = pixelData[l * bitmapData.Stride + m];
							for (int n = 0; n < 8; n++)
							{
								byte bit = (byte)((packed >> n) & 1);
								if (bit == 1)
									imageStream.WriteByte(255);
								else
									imageStream.WriteByte(0);
							}
						}
					}
				}
				else
				{
					// The else branch runs when the lock format is not 1bpp, which cannot happen
					// for a count of 1 given the switch above. It would copy one byte per pixel
					// from each row.
					for (int row = 0; row < bitmap.Height; row++)
					{
						for (int column = 0; column < bitmap.Width; column++)
						{
							imageStream.WriteByte(pixelData[row * bitmapData.Stride + column]);
						}
					}
				}
			}
			bitmap.UnlockBits(bitmapData);
		}

		/// <summary>
		/// Same as WriteIndexedData, but the palette is tied to the profile. The colour-space array
		/// holds a name, the profile, the highest index and the palette bytes.
		/// </summary>
		private void WriteIccIndexedData(System.Drawing.Bitmap bitmap, IccProfileBuilder profile)
		{
			int pixelsPerWord = 32;
			switch (bitmap.PixelFormat)
			{
			case System.Drawing.Imaging.PixelFormat.Format1bppIndexed:
				pixelsPerWord /= 1;
				pdfStream.Dictionary.Set(StringLookup.agku("", 61053), new PdfNumber(1.0));
				break;
			case System.Drawing.Imaging.PixelFormat.Format4bppIndexed:
				pixelsPerWord /= 4;
				pdfStream.Dictionary.Set(StringLookup.agku("", 61053), new PdfNumber(4.0));
				break;
			case System.Drawing.Imaging.PixelFormat.Format8bppIndexed:
			case System.Drawing.Imaging.PixelFormat.Indexed:
				pixelsPerWord /= 8;
				pdfStream.Dictionary.Set(StringLookup.agku("", 61053), new PdfNumber(8.0));
				break;
			}
			byte[] paletteData;
			System.Drawing.Color[] entries = bitmap.Palette.Entries;
			// A four-component profile gets four bytes per palette entry, in alpha, red, green,
			// blue order. Any other count gets red, green, blue.
			if (profile.ComponentCount == 4)
			{
				paletteData = new byte[entries.Length * 4];
				for (int j = 0; j < entries.Length; j++)
				{
					paletteData[j * 4] = entries[j].A;
					paletteData[j * 4 + 1] = entries[j].R;
					paletteData[j * 4 + 2] = entries[j].G;
					paletteData[j * 4 + 3] = entries[j].B;
				}
			}
			else
			{
				paletteData = new byte[entries.Length * 3];
				for (int k = 0; k < entries.Length; k++)
				{
					paletteData[k * 3] = entries[k].R;
					paletteData[k * 3 + 1] = entries[k].G;
					paletteData[k * 3 + 2] = entries[k].B;
				}
			}
			PdfArray colorSpace = new PdfArray();
			colorSpace.Add(new PdfName2(StringLookup.agku("", 57467)));
			colorSpace.Add(profile);
			colorSpace.Add(new PdfNumber(entries.Length - 1));
			colorSpace.Add(new PdfString(paletteData, true));
			pdfStream.Dictionary.Set(StringLookup.agku("", 61047), colorSpace);
			BitmapData bitmapData = bitmap.LockBits(new System.Drawing.Rectangle(0, 0, bitmap.Width, bitmap.Height), ImageLockMode.ReadOnly, bitmap.PixelFormat);
			byte[] DstArray = new byte[bitmapData.Stride * bitmapData.Height];
			System.Runtime.InteropServices.Marshal.Copy(bitmapData.Scan0, DstArray, 0, DstArray.Length);
			// Same row-length arithmetic as WriteIndexedData. For example, 4bpp width 9 gives 8
			// pixels per word, so 2 words with 1 leftover pixel. At 2 pixels per byte that
			// leftover needs 1 byte, so each row copies 5 bytes.
			int wordCount = (width - width % pixelsPerWord) / pixelsPerWord + 1;
			if (width % pixelsPerWord == 0)
			{
				wordCount--;
			}
			int remainder = width - (wordCount - 1) * pixelsPerWord;
			int tailBytes = (remainder - remainder % (pixelsPerWord / 4)) / (pixelsPerWord / 4) + 1;
			if (remainder % (pixelsPerWord / 4) == 0)
			{
				tailBytes--;
			}
			System.IO.MemoryStream memoryStream = pdfStream.GetStream();
			for (int l = 0; l < height; l++)
			{
				// Only the computed bytes of each row are copied, leaving out the padding that
				// fills the Stride.
				memoryStream.Write(DstArray, l * bitmapData.Stride, (wordCount - 1) * 4 + tailBytes);
			}
			bitmap.UnlockBits(bitmapData);
		}
	}
}
