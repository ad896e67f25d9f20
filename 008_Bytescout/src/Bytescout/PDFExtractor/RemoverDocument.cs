using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Text;
using PDFCore;
using PDFCore.CompressionCodecs.Zlib;
using PDFCore.Utils;
using RenderState = PDFCore.Rendering.PDFRenderingState;

namespace Bytescout.PDFExtractor
{
	/// <summary>
	/// The document writer the removers save through: the loaded PDF, its content streams as
	/// editable objects (<see cref="outPdf"/>) and its pages with graphics drawn over them.
	/// Saving appends an update to the source file: the changed streams, the drawn layers and
	/// the replaced pages.
	/// </summary>
	internal partial class PdfDocument
	{
		private PDFDocument core;
		private byte[] source;

		/// <summary>The document's stream objects, unpacked for editing on request.</summary>
		internal ObjectTable outPdf;

		/// <summary>The pages as they are written (a page may be replaced by a new one).</summary>
		internal List<PdfPage> Pages = new List<PdfPage>();

		/// <summary>The source's pages, with the layer drawn over each.</summary>
		internal List<PdfPage> m_pagesRemoveInfo { get { return sourcePages; } }

		private readonly List<PdfPage> sourcePages = new List<PdfPage>();

		internal PdfDocument()
		{
		}

		internal PdfDocument(BaseExtractor extractor)
		{
			Load(extractor);
		}

		/// <summary>
		/// Takes the extractor's loaded document (its bytes and parsed objects).
		/// </summary>
		internal void Load(BaseExtractor extractor)
		{
			extractor.CheckDocumentLoaded();
			core = extractor.Document;
			if (core.Encrypted)
				throw new PDFExtractorException("Encrypted documents can't be changed.");
			MemoryStream copy = new MemoryStream();
			core.docstream.Position = 0;
			core.docstream.CopyTo(copy);
			source = copy.ToArray();
			outPdf = new ObjectTable(core);
			for (int i = 0; i < core.Pages.Count; i++)
			{
				PDFPage page = core.Pages[i];
				RectangleF box = PageContentScanner.PageBox(core, page.Dictionary);
				string rotate = PageContentScanner.Inherited(core, page.Dictionary, "/Rotate");
				int angle = rotate == null ? 0 : ((int)PDFUtils.FloatParse(core.getObjectAsStringFromString(rotate).Trim()) % 360 + 360) % 360;
				PdfPage p = new PdfPage(box, (PageRotation2)(angle / 90)) { SourceId = page.Id };
				sourcePages.Add(p);
				Pages.Add(p);
			}
		}

		/// <summary>
		/// Writes the source with the changes appended as an update.
		/// </summary>
		internal void SaveToStream(Stream stream)
		{
			PdfUpdateWriter writer = new PdfUpdateWriter(source, core);
			foreach (KeyValuePair<int, StreamObject> entry in outPdf.Unpacked)
				writer.Replace(entry.Key, entry.Value.ToPdf());

			int fontId = -1;
			for (int i = 0; i < sourcePages.Count; i++)
			{
				PDFPage page = core.Pages[i];
				PdfPage written = Pages[i];
				PDFDictionary dict = new PDFDictionary(page.Dictionary.ToString());
				if (written != sourcePages[i])
				{
					dict["/Contents"] = writer.AddStream(written.Graphics.Content(written.Box)) + " 0 R";
					dict["/Resources"] = written.Graphics.Resources(writer, core, null, ref fontId);
					dict["/MediaBox"] = string.Format(CultureInfo.InvariantCulture, "[0 0 {0:0.##} {1:0.##}]", written.Box.Width, written.Box.Height);
					dict.Remove("/CropBox");
					dict.Remove("/Rotate");
				}
				else if (written.Graphics.IsEmpty)
					continue;
				else
				{
					string contents = page.Dictionary["/Contents"];
					contents = contents == null ? "" : contents.Trim().StartsWith("[") ? contents.Trim().Trim('[', ']') : contents;
					dict["/Contents"] = "[" + writer.AddStream("q\n") + " 0 R " + contents + " " + writer.AddStream("Q\n" + written.Graphics.Content(written.Box)) + " 0 R]";
					string value = PageContentScanner.Inherited(core, page.Dictionary, "/Resources");
					dict["/Resources"] = written.Graphics.Resources(writer, core, value == null ? null : core.getDictionaryFromString(value), ref fontId);
				}
				writer.Replace(page.Id, dict.ToString());
			}
			byte[] result = writer.Write();
			stream.Write(result, 0, result.Length);
		}
	}

	/// <summary>
	/// A value of the document's object table (only streams are edited).
	/// </summary>
	internal class JsonValue2
	{
	}

	/// <summary>
	/// A stream object whose decoded data can be changed in place.
	/// </summary>
	internal class StreamObject : JsonValue2
	{
		private readonly PDFDocument doc;
		private readonly int id;
		private MemoryStream data;

		internal StreamObject(PDFDocument doc, int id)
		{
			this.doc = doc;
			this.id = id;
		}

		/// <summary>
		/// Decodes the stream's data (once).
		/// </summary>
		internal void Unpack()
		{
			if (data == null)
				data = new MemoryStream(PDFObjectDecoder.ByteDecoder(doc.getObjectFromID(id), doc) ?? new byte[0]);
		}

		internal MemoryStream GetDataStream()
		{
			Unpack();
			return data;
		}

		internal bool IsUnpacked { get { return data != null; } }

		/// <summary>
		/// The object's text: its dictionary without the filters, and the decoded data.
		/// </summary>
		internal string ToPdf()
		{
			PDFDictionary dict = new PDFDictionary(doc.getObjectFromID(id).Dictionary.ToString());
			dict.Remove("/Filter");
			dict.Remove("/DecodeParms");
			dict["/Length"] = data.Length.ToString(CultureInfo.InvariantCulture);
			return dict + "stream\n" + Encoding.GetEncoding(28591).GetString(data.ToArray()) + "\nendstream";
		}
	}

	/// <summary>
	/// The stream objects of a document by object number.
	/// </summary>
	internal class ObjectTable
	{
		private readonly PDFDocument doc;
		private readonly Dictionary<int, StreamObject> streams = new Dictionary<int, StreamObject>();

		internal ObjectTable(PDFDocument doc)
		{
			this.doc = doc;
		}

		internal JsonValue2 getObject(int id)
		{
			StreamObject stream;
			if (streams.TryGetValue(id, out stream))
				return stream;
			if (id <= 0 || id >= doc.ObjectCount)
				return null;
			PDFObject obj = doc.getObjectFromID(id);
			if (obj == null || obj.Data == null)
				return null;
			stream = new StreamObject(doc, id);
			streams[id] = stream;
			return stream;
		}

		internal IEnumerable<KeyValuePair<int, StreamObject>> Unpacked
		{
			get
			{
				foreach (KeyValuePair<int, StreamObject> entry in streams)
					if (entry.Value.IsUnpacked)
						yield return entry;
			}
		}
	}

	internal enum PageRotation2 { vertical0, vertical90, vertical180, vertical270 }

	/// <summary>
	/// A page of the written document: a source page, or a new page of the given size.
	/// </summary>
	internal class PdfPage
	{
		internal int SourceId = -1;
		internal readonly RectangleF Box;
		internal readonly PageRotation2 PageOrientation;
		internal readonly PdfPageGraphics Graphics = new PdfPageGraphics();

		internal PdfPage(RectangleF box, PageRotation2 rotation)
		{
			Box = box;
			PageOrientation = rotation;
		}

		internal PdfPage(double width, double height) : this(new RectangleF(0, 0, (float)width, (float)height), PageRotation2.vertical0)
		{
		}

		internal SizeF PageSize { get { return Box.Size; } }

		internal PdfPageGraphics Canvas { get { return Graphics; } }
	}

	/// <summary>
	/// A colour to fill with.
	/// </summary>
	internal class RgbColor
	{
		internal readonly byte R, G, B;

		internal RgbColor(byte r, byte g, byte b)
		{
			R = r;
			G = g;
			B = b;
		}
	}

	/// <summary>
	/// The fill of drawn rectangles and text (black when no colour is given).
	/// </summary>
	internal class BackgroundImage
	{
		internal readonly RgbColor Color;

		internal BackgroundImage() : this(new RgbColor(0, 0, 0))
		{
		}

		internal BackgroundImage(RgbColor color)
		{
			Color = color;
		}

		internal string Fill()
		{
			return string.Format(CultureInfo.InvariantCulture, "{0:0.###} {1:0.###} {2:0.###} rg\n", Color.R / 255f, Color.G / 255f, Color.B / 255f);
		}
	}

	/// <summary>
	/// The font text is drawn with (drawn in Helvetica at the given size).
	/// </summary>
	internal class FontDescriptor
	{
		internal readonly string Name;
		internal readonly float Size;

		internal FontDescriptor(string name, float size, bool bold, bool italic, bool underline, bool strikeout)
		{
			Name = name;
			Size = size;
		}
	}

	internal enum ImageCompression { Flate, Jpeg }

	/// <summary>
	/// An image placed on a page: RGB data, Flate- or JPEG-compressed.
	/// </summary>
	internal class ImageResource
	{
		internal readonly int Width, Height;
		private readonly string filter;
		private readonly byte[] data;

		internal ImageResource(Image image) : this(image, ImageCompression.Flate, 0)
		{
		}

		internal ImageResource(Image image, ImageCompression compression, int quality)
		{
			Width = image.Width;
			Height = image.Height;
			if (compression == ImageCompression.Jpeg)
			{
				filter = "/DCTDecode";
				ImageCodecInfo jpeg = Array.Find(ImageCodecInfo.GetImageEncoders(), c => c.FormatID == ImageFormat.Jpeg.Guid);
				EncoderParameters parameters = new EncoderParameters(1);
				parameters.Param[0] = new EncoderParameter(System.Drawing.Imaging.Encoder.Quality, (long)quality);
				using (MemoryStream ms = new MemoryStream())
				{
					image.Save(ms, jpeg, parameters);
					data = ms.ToArray();
				}
				return;
			}
			filter = "/FlateDecode";
			byte[] rgb = new byte[Width * Height * 3];
			using (Bitmap bitmap = new Bitmap(image))
			{
				BitmapData bits = bitmap.LockBits(new Rectangle(0, 0, Width, Height), ImageLockMode.ReadOnly, PixelFormat.Format24bppRgb);
				byte[] row = new byte[bits.Stride];
				for (int y = 0; y < Height; y++)
				{
					System.Runtime.InteropServices.Marshal.Copy(bits.Scan0 + y * bits.Stride, row, 0, bits.Stride);
					for (int x = 0; x < Width; x++)
					{
						rgb[(y * Width + x) * 3] = row[x * 3 + 2];
						rgb[(y * Width + x) * 3 + 1] = row[x * 3 + 1];
						rgb[(y * Width + x) * 3 + 2] = row[x * 3];
					}
				}
				bitmap.UnlockBits(bits);
			}
			data = Zlib(rgb);
		}

		internal string ToPdf()
		{
			return string.Format(CultureInfo.InvariantCulture,
				"<</Type/XObject/Subtype/Image/Width {0}/Height {1}/ColorSpace/DeviceRGB/BitsPerComponent 8/Filter{2}/Length {3}>>stream\n",
				Width, Height, filter, data.Length) + Encoding.GetEncoding(28591).GetString(data) + "\nendstream";
		}

		private static byte[] Zlib(byte[] raw)
		{
			MemoryStream output = new MemoryStream();
			ZDeflaterOutputStream zip = new ZDeflaterOutputStream(output, 5);
			zip.Write(raw, 0, raw.Length);
			zip.Finish();
			return output.ToArray();
		}
	}

	/// <summary>
	/// What is drawn over a page, in page points from the top-left corner of its box.
	/// </summary>
	internal class PdfPageGraphics
	{
		private readonly StringBuilder content = new StringBuilder();
		private readonly List<ImageResource> images = new List<ImageResource>();

		internal bool IsEmpty { get { return content.Length == 0; } }

		internal void Save()
		{
			content.Append("q\n");
		}

		internal void Restore()
		{
			content.Append("Q\n");
		}

		internal void RotateTransform(float degrees)
		{
			double r = degrees * Math.PI / 180;
			content.AppendFormat(CultureInfo.InvariantCulture, "{0:0.#####} {1:0.#####} {2:0.#####} {0:0.#####} 0 0 cm\n", Math.Cos(r), Math.Sin(r), -Math.Sin(r));
		}

		internal void TranslateTransform(float dx, float dy)
		{
			content.AppendFormat(CultureInfo.InvariantCulture, "1 0 0 1 {0:0.###} {1:0.###} cm\n", dx, dy);
		}

		internal void DrawRectangle(BackgroundImage fill, RectangleF rect)
		{
			content.Append("q\n").Append(fill.Fill());
			content.AppendFormat(CultureInfo.InvariantCulture, "{0:0.###} {1:0.###} {2:0.###} {3:0.###} re f\nQ\n", rect.X, rect.Y, rect.Width, rect.Height);
		}

		internal void DrawString(string text, FontDescriptor font, BackgroundImage fill, float x, float y, RenderState state)
		{
			StringBuilder literal = new StringBuilder();
			foreach (byte code in Encoding.GetEncoding(28591).GetBytes(text))
			{
				if (code == '(' || code == ')' || code == '\\')
					literal.Append('\\');
				literal.Append((char)code);
			}
			content.Append("q\n").Append(fill.Fill());
			content.AppendFormat(CultureInfo.InvariantCulture, "1 0 0 -1 {0:0.###} {1:0.###} cm BT /BSRM {2:0.##} Tf 0 0 Td ({3}) Tj ET\nQ\n", x, y, font.Size, literal);
		}

		internal void AddImage(ImageResource image, double x, double y, double width, double height)
		{
			images.Add(image);
			content.AppendFormat(CultureInfo.InvariantCulture, "q {0:0.###} 0 0 {1:0.###} {2:0.###} {3:0.###} cm /BSIm{4} Do Q\n", width, -height, x, y + height, images.Count - 1);
		}

		/// <summary>
		/// The drawn layer, turned so that y runs down from the box's top-left corner.
		/// </summary>
		internal string Content(RectangleF box)
		{
			return string.Format(CultureInfo.InvariantCulture, "1 0 0 -1 {0:0.###} {1:0.###} cm\n", box.Left, box.Bottom) + content;
		}

		/// <summary>
		/// The page's resources with the layer's font and images added.
		/// </summary>
		internal string Resources(PdfUpdateWriter writer, PDFDocument doc, PDFDictionary existing, ref int fontId)
		{
			PDFDictionary resources = existing == null ? new PDFDictionary("<<>>") : new PDFDictionary(existing.ToString());
			if (content.ToString().Contains("/BSRM"))
			{
				if (fontId < 0)
					fontId = writer.Add("<</Type/Font/Subtype/Type1/BaseFont/Helvetica/Encoding/WinAnsiEncoding>>");
				resources["/Font"] = Merge(doc, resources["/Font"], "/BSRM", fontId);
			}
			for (int i = 0; i < images.Count; i++)
				resources["/XObject"] = Merge(doc, resources["/XObject"], "/BSIm" + i, writer.Add(images[i].ToPdf()));
			return resources.ToString();
		}

		private static string Merge(PDFDocument doc, string dictionary, string name, int id)
		{
			PDFDictionary dict = dictionary == null ? new PDFDictionary("<<>>") : new PDFDictionary(doc.getDictionaryFromString(dictionary).ToString());
			dict[name] = id + " 0 R";
			return dict.ToString();
		}
	}

	/// <summary>
	/// Renders pages as images for the output that keeps no text.
	/// </summary>
	internal static class UnsearchablePDFMaker
	{
		internal static Image RenderPageImage(PageImage image, float resolution, bool rotated)
		{
			image.Zoom = Math.Max(1, (int)(image.pageWidth * resolution / 72));
			Bitmap bitmap = new Bitmap(image.Zoom, Math.Max(1, (int)(image.pageHeight * resolution / 72)));
			Graphics graphics = Graphics.FromImage(bitmap);
			graphics.Clear(Color.White);
			image.drawPage(ref graphics, ref bitmap);
			graphics.Dispose();
			return bitmap;
		}
	}
}
