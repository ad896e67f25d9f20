/*
 * Turns a held GDI+ bitmap into a new PDF image XObject that takes its size and several entries
 * from an existing image object in a document. Both conversion methods first pick Filter from the
 * document's soft-mask references and the image's /Mask and /ImageMask entries. Each then saves a
 * 24-bit canvas as BMP into a memory stream and passes it to jqj, whose bytes become the new
 * object's data. The canvas is either the bitmap drawn over BackColor with optional overlay text,
 * or, in the sized variant, left undrawn. The private helpers turn padded 24-bit rows into gray,
 * 1-bit or RGB rows in reversed row order.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Resources;

internal partial class XObjectImage : IDisposable {
	/// <summary>
	/// Unspecified marks "not chosen yet": the /Mask and /ImageMask checks replace Filter only
	/// while it still holds this value.
	/// </summary>
	public enum ImageFilter { None, Lzw, Flate, Unspecified, CcittFax, Dct, Jpx, RunLength, Ascii85 }
	/// <summary>
	/// Set by the constructor, then possibly overwritten during a conversion, so read it only after
	/// ToImageObject or ToImageObjectSized returns.
	/// </summary>
	public ImageFilter Filter;
	PdfDocument3 document;
	PdfDictionary3 imageObject;
	public int Quality = 75;
	Bitmap bitmap;
	int imageHeight, imageWidth;
	/// <summary>
	/// One dictionary per instance: the constructor adds /Type and /Subtype, and each conversion
	/// adds its entries to this same object, so a second conversion on one instance adds the same
	/// keys again.
	/// </summary>
	private PdfDictionary2 imageDictionary = new PdfDictionary2("<<>>");
	bool scaleToFit = true;
	bool keepAspectRatio = true;
	/// <summary>
	/// Fills the whole canvas before drawing, so any area the bitmap leaves uncovered keeps this
	/// color.
	/// </summary>
	System.Drawing.Color backColor = System.Drawing.Color.White;
	bool isImageMask = false;
	bool hasSoftMask = false;
	public bool HasSoftMask {
		get { return hasSoftMask; }
	}
	public bool IsImageMask {
		get { return isImageMask; }
	}
	string overlayText = "";
	public string OverlayText {
		get {
			return overlayText;
		}
		set {
			overlayText = value;
		}
	}
	public bool ScaleToFit {
		get {
			return scaleToFit;
		}
		set {
			scaleToFit = value;
		}
	}
	public bool KeepAspectRatio {
		get {
			return keepAspectRatio;
		}
		set {
			keepAspectRatio = value;
		}
	}
	public System.Drawing.Color BackColor {
		get {
			return backColor;
		}
		set {
			backColor = value;
		}
	}
	/// <summary>
	/// Canvas size comes from doc.gcs and doc.gcr on the source dictionary, not from the bitmap, so
	/// the result keeps the source object's dimensions. The bitmap is fitted into that size
	/// according to ScaleToFit and KeepAspectRatio.
	/// </summary>
	public PdfDictionary3 ToImageObject(PdfDictionary3 image, PdfDocument3 doc) {
		imageWidth = doc.gcs(image.Dictionary);
		imageHeight = doc.gcr(image.Dictionary);
		imageObject = image;
		document = doc;
		// Finds an object whose /SMask refers to this image. The trailing space keeps image 1 from
		// matching "12 0 R". Only the first match counts, and it overwrites Filter even when the
		// constructor set one.
		foreach (PdfDictionary3 x in doc.aoyo) {
			if ((x.Dictionary["/SMask"] != null) && x.Dictionary["/SMask"].StartsWith(image.aoyw.ToString() + " ") && PdfValueParser.gqi(x.Dictionary["/SMask"], 'R')) {
				hasSoftMask = true;
				// Checks run in this fixed order, not in the order of the filter string:
				// "[/FlateDecode /ASCII85Decode]" gives Flate. Unrecognised names such as DCT fall
				// back to Flate, and null gives None. CCITTFax is not tested in this branch.
				string filters = doc.gct(image.Dictionary);
				if (filters == null) {
					Filter = ImageFilter.None;
				} else if (filters.IndexOf("RunLength") > -1) {
					Filter = ImageFilter.RunLength;
				} else if (filters.IndexOf("LZW") > -1) {
					Filter = ImageFilter.Lzw;
				} else if (filters.IndexOf("Flate") > -1) {
					Filter = ImageFilter.Flate;
				} else if (filters.IndexOf("ASCII85") > -1) {
					Filter = ImageFilter.Ascii85;
				} else {
					Filter = ImageFilter.Flate;
				}

				break;
			}
		}

		// A /Mask that is an array is a colour-key mask. This check respects a Filter already
		// chosen by the constructor or by the soft-mask search.
		if (image.Dictionary["/Mask"] != null && PdfValueParser.StartsWith(image.Dictionary["/Mask"], '[')) {
			if (Filter == ImageFilter.Unspecified) {
				string filters = doc.gct(image.Dictionary);
				if (filters == null) {
					Filter = ImageFilter.None;
				} else if (filters.IndexOf("CCITTFax") > -1) {
					Filter = ImageFilter.CcittFax;
				} else if (filters.IndexOf("RunLength") > -1) {
					Filter = ImageFilter.RunLength;
				} else if (filters.IndexOf("LZW") > -1) {
					Filter = ImageFilter.Lzw;
				} else if (filters.IndexOf("Flate") > -1) {
					Filter = ImageFilter.Flate;
				} else if (filters.IndexOf("ASCII85") > -1) {
					Filter = ImageFilter.Ascii85;
				} else {
					Filter = ImageFilter.Flate;
				}
			}
		}

		// Setting isImageMask here also decides the overlay text colour further down.
		if (image.Dictionary["/ImageMask"] != null && PdfValueParser.StartsWith(image.Dictionary["/ImageMask"], "true")) {
			isImageMask = true;
			if (Filter == ImageFilter.Unspecified) {
				string filters = doc.gct(image.Dictionary);
				if (filters == null) {
					Filter = ImageFilter.None;
				} else if (filters.IndexOf("CCITTFax") > -1) {
					Filter = ImageFilter.CcittFax;
				} else if (filters.IndexOf("RunLength") > -1) {
					Filter = ImageFilter.RunLength;
				} else if (filters.IndexOf("LZW") > -1) {
					Filter = ImageFilter.Lzw;
				} else if (filters.IndexOf("Flate") > -1) {
					Filter = ImageFilter.Flate;
				} else if (filters.IndexOf("ASCII85") > -1) {
					Filter = ImageFilter.Ascii85;
				} else {
					Filter = ImageFilter.Flate;
				}
			}
		}

		MemoryStream ms = new MemoryStream();
		// The canvas is always 24-bit RGB, whatever the source image's colour space or bit depth.
		Bitmap newimg = new Bitmap(imageWidth, imageHeight, PixelFormat.Format24bppRgb);
		using(Graphics graph = Graphics.FromImage(newimg)) {
			graph.Clear(backColor);
			PdfValueParser.gse(graph);
			// The first two branches read bitmap directly, so it must be set when ScaleToFit or
			// KeepAspectRatio is false. Only the aspect-fit branch skips drawing when bitmap is
			// null.
			if (!scaleToFit) {
				// Centres without scaling: a 100-pixel canvas and a 60-pixel bitmap give x1 = 20.
				// A 140-pixel bitmap gives -20, which is clamped to 0, so the left edge shows and
				// the overflow is clipped.
				int x1 = (imageWidth - bitmap.Width) / 2;
				x1 = (x1 < 0) ? 0 : x1;
				int y1 = (imageHeight - bitmap.Height) / 2;
				y1 = (y1 < 0) ? 0 : y1;
				graph.DrawImageUnscaled(bitmap, x1, y1, newimg.Width, newimg.Height);
			} else if (!keepAspectRatio) {
				graph.DrawImage(bitmap, 0, 0, newimg.Width, newimg.Height);
			} else if (bitmap != null) {
				// The smaller ratio fits both axes. Canvas 200x100 with bitmap 400x100 gives
				// min(1.0, 0.5) = 0.5, so the bitmap is drawn at 200x50, offset (0, 25).
				double ratio = Math.Min((double)imageHeight / (double)bitmap.Height, (double)imageWidth / (double)bitmap.Width);
				int resw = (int)((float)bitmap.Width * ratio);
				int resh = (int)((float)bitmap.Height * ratio);
				int x2 = (newimg.Width - resw) / 2;
				int y2 = (newimg.Height - resh) / 2;
				graph.DrawImage(bitmap, x2, y2, resw, resh);
			}

			// Font height is a twentieth of the canvas width but at least 16 pixels: width 200
			// gives 16, width 640 gives 32.
			if (overlayText != "") {
				StringFormat sf = new StringFormat();
				sf.Alignment = StringAlignment.Center;
				sf.LineAlignment = StringAlignment.Center;
				if (isImageMask) {
					graph.DrawString(overlayText, new System.Drawing.Font("Microsoft Sans Serif", Math.Max((float)newimg.Width / 20f, 16f), GraphicsUnit.Pixel), Brushes.White, new RectangleF(0, 0, newimg.Width, newimg.Height), sf);
				} else {
					graph.DrawString(overlayText, new System.Drawing.Font("Microsoft Sans Serif", Math.Max((float)newimg.Width / 20f, 16f), GraphicsUnit.Pixel), Brushes.Red, new RectangleF(0, 0, newimg.Width, newimg.Height), sf);
				}
			}
		}

		// Saved only after the using block has disposed the Graphics, so all drawing is in the
		// bitmap before it is written out as BMP.
		newimg.Save(ms, ImageFormat.Bmp);
		// Optional entries are copied only when present. Width and Height are added later, from
		// the canvas.
		if (image.Dictionary["/Name"] != null)
			imageDictionary.Add("/Name", image.Dictionary["/Name"]);

		if (image.Dictionary["/ImageMask"] != null)
			imageDictionary.Add("/ImageMask", image.Dictionary["/ImageMask"]);

		if (image.Dictionary["/Mask"] != null)
			imageDictionary.Add("/Mask", image.Dictionary["/Mask"]);

		if (image.Dictionary["/SMask"] != null)
			imageDictionary.Add("/SMask", image.Dictionary["/SMask"]);

		if (image.Dictionary["/Intent"] != null)
			imageDictionary.Add("/Intent", image.Dictionary["/Intent"]);

		if (image.Dictionary["/Interpolate"] != null)
			imageDictionary.Add("/Interpolate", image.Dictionary["/Interpolate"]);

		if (image.Dictionary["/Alternates"] != null)
			imageDictionary.Add("/Alternates", image.Dictionary["/Alternates"]);

		if (image.Dictionary["/StructParent"] != null)
			imageDictionary.Add("/StructParent", image.Dictionary["/StructParent"]);

		if (image.Dictionary["/ID"] != null)
			imageDictionary.Add("/ID", image.Dictionary["/ID"]);

		if (image.Dictionary["/OPI"] != null)
			imageDictionary.Add("/OPI", image.Dictionary["/OPI"]);

		if (image.Dictionary["/OC"] != null)
			imageDictionary.Add("/OC", image.Dictionary["/OC"]);

		if (image.Dictionary["/Metadata"] != null)
			imageDictionary.Add("/Metadata", image.Dictionary["/Metadata"]);

		if (image.Dictionary["/Matte"] != null)
			imageDictionary.Add("/Matte", image.Dictionary["/Matte"]);

		// In this method /Decode is copied only when Filter ended up Flate, while /DecodeParms is
		// copied for every filter.
		if (image.Dictionary["/Decode"] != null && Filter == ImageFilter.Flate)
			imageDictionary.Add("/Decode", image.Dictionary["/Decode"]);

		if (image.Dictionary["/DecodeParms"] != null)
			imageDictionary.Add("/DecodeParms", image.Dictionary["/DecodeParms"]);

		// jqj receives the BMP stream by reference along with the canvas size, and its bytes
		// become the data of the returned object. The canvas is disposed only after its size has
		// been written into the dictionary.
		byte[] buff = jqj(ref ms, newimg.Width, newimg.Height);
		imageDictionary.Add("/Height", newimg.Height.ToString());
		imageDictionary.Add("/Width", newimg.Width.ToString());
		PdfValueParser.DisposeBitmap(ref newimg);
		return new PdfDictionary3(0L, 0, imageDictionary, buff);
	}

	/// <summary>
	/// Runs the same filter selection and entry copying as ToImageObject, but the canvas is width
	/// by height from the caller. Nothing is drawn on it: no bitmap, background or overlay.
	/// </summary>
	public PdfDictionary3 ToImageObjectSized(PdfDictionary3 image, PdfDocument3 doc, int width, int height) {
		imageWidth = doc.gcs(image.Dictionary);
		imageHeight = doc.gcr(image.Dictionary);
		imageObject = image;
		document = doc;
		foreach (PdfDictionary3 x in doc.aoyo) {
			if ((x.Dictionary["/SMask"] != null) && x.Dictionary["/SMask"].StartsWith(image.aoyw.ToString() + " ") && PdfValueParser.gqi(x.Dictionary["/SMask"], 'R')) {
				hasSoftMask = true;
				string filters = doc.gct(image.Dictionary);
				if (filters == null) {
					Filter = ImageFilter.None;
				} else if (filters.IndexOf("RunLength") > -1) {
					Filter = ImageFilter.RunLength;
				} else if (filters.IndexOf("LZW") > -1) {
					Filter = ImageFilter.Lzw;
				} else if (filters.IndexOf("Flate") > -1) {
					Filter = ImageFilter.Flate;
				} else if (filters.IndexOf("ASCII85") > -1) {
					Filter = ImageFilter.Ascii85;
				} else {
					Filter = ImageFilter.Flate;
				}

				break;
			}
		}

		if (image.Dictionary["/Mask"] != null && PdfValueParser.StartsWith(image.Dictionary["/Mask"], '[')) {
			if (Filter == ImageFilter.Unspecified) {
				string filters = doc.gct(image.Dictionary);
				if (filters == null) {
					Filter = ImageFilter.None;
				} else if (filters.IndexOf("CCITTFax") > -1) {
					Filter = ImageFilter.CcittFax;
				} else if (filters.IndexOf("RunLength") > -1) {
					Filter = ImageFilter.RunLength;
				} else if (filters.IndexOf("LZW") > -1) {
					Filter = ImageFilter.Lzw;
				} else if (filters.IndexOf("Flate") > -1) {
					Filter = ImageFilter.Flate;
				} else if (filters.IndexOf("ASCII85") > -1) {
					Filter = ImageFilter.Ascii85;
				} else {
					Filter = ImageFilter.Flate;
				}
			}
		}

		if (image.Dictionary["/ImageMask"] != null && PdfValueParser.StartsWith(image.Dictionary["/ImageMask"], "true")) {
			isImageMask = true;
			if (Filter == ImageFilter.Unspecified) {
				string filters = doc.gct(image.Dictionary);
				if (filters == null) {
					Filter = ImageFilter.None;
				} else if (filters.IndexOf("CCITTFax") > -1) {
					Filter = ImageFilter.CcittFax;
				} else if (filters.IndexOf("RunLength") > -1) {
					Filter = ImageFilter.RunLength;
				} else if (filters.IndexOf("LZW") > -1) {
					Filter = ImageFilter.Lzw;
				} else if (filters.IndexOf("Flate") > -1) {
					Filter = ImageFilter.Flate;
				} else if (filters.IndexOf("ASCII85") > -1) {
					Filter = ImageFilter.Ascii85;
				} else {
					Filter = ImageFilter.Flate;
				}
			}
		}

		MemoryStream ms = new MemoryStream();
		Bitmap newimg = new Bitmap(width, height, PixelFormat.Format24bppRgb);
		newimg.Save(ms, ImageFormat.Bmp);
		if (image.Dictionary["/Name"] != null)
			imageDictionary.Add("/Name", image.Dictionary["/Name"]);

		if (image.Dictionary["/ImageMask"] != null)
			imageDictionary.Add("/ImageMask", image.Dictionary["/ImageMask"]);

		if (image.Dictionary["/Mask"] != null)
			imageDictionary.Add("/Mask", image.Dictionary["/Mask"]);

		if (image.Dictionary["/SMask"] != null)
			imageDictionary.Add("/SMask", image.Dictionary["/SMask"]);

		if (image.Dictionary["/Intent"] != null)
			imageDictionary.Add("/Intent", image.Dictionary["/Intent"]);

		if (image.Dictionary["/Interpolate"] != null)
			imageDictionary.Add("/Interpolate", image.Dictionary["/Interpolate"]);

		if (image.Dictionary["/Alternates"] != null)
			imageDictionary.Add("/Alternates", image.Dictionary["/Alternates"]);

		if (image.Dictionary["/StructParent"] != null)
			imageDictionary.Add("/StructParent", image.Dictionary["/StructParent"]);

		if (image.Dictionary["/ID"] != null)
			imageDictionary.Add("/ID", image.Dictionary["/ID"]);

		if (image.Dictionary["/OPI"] != null)
			imageDictionary.Add("/OPI", image.Dictionary["/OPI"]);

		if (image.Dictionary["/OC"] != null)
			imageDictionary.Add("/OC", image.Dictionary["/OC"]);

		if (image.Dictionary["/Metadata"] != null)
			imageDictionary.Add("/Metadata", image.Dictionary["/Metadata"]);

		if (image.Dictionary["/Matte"] != null)
			imageDictionary.Add("/Matte", image.Dictionary["/Matte"]);

		// Unlike ToImageObject, /Decode is copied for any filter here, and /DecodeParms is not
		// copied at all.
		if (image.Dictionary["/Decode"] != null)
			imageDictionary.Add("/Decode", image.Dictionary["/Decode"]);

		byte[] buff = jqj(ref ms, newimg.Width, newimg.Height);
		imageDictionary.Add("/Height", newimg.Height.ToString());
		imageDictionary.Add("/Width", newimg.Width.ToString());
		PdfValueParser.DisposeBitmap(ref newimg);
		return new PdfDictionary3(0L, 0, imageDictionary, buff);
	}

	/// <summary>
	/// /Type and /Subtype go in first, ahead of every entry the conversions add. The bitmap is held
	/// by reference and is released by Dispose.
	/// </summary>
	public XObjectImage(Bitmap image, ImageFilter filter) {
		bitmap = image;
		Filter = filter;
		imageDictionary.Add("/Type", "/XObject");
		imageDictionary.Add("/Subtype", "/Image");
	}

	public XObjectImage(Bitmap image, ImageFilter filter, int quality) : this(image, filter) {
		Quality = quality;
	}

	/// <summary>
	/// Rows in the input are padded to 4 bytes: width 5 gives 15 data bytes and a stride of 16.
	/// Output rows use one byte per pixel with no padding. Source row 0 is written to the last
	/// output row, so the row order is reversed.
	/// </summary>
	byte[] ToGrayscale(byte[] pixels, int width, int height) {
		int sourceBits = 24;
		int targetBits = 8;
		int sourcePadding = 32 - width * sourceBits % 32;
		if (sourcePadding == 32)
			sourcePadding = 0;

		int sourceStride = (width * sourceBits + sourcePadding) / 8;
		int targetPadding = 8 - targetBits * width % 8;
		if (targetPadding == 8)
			targetPadding = 0;

		int targetStride = (width * targetBits + targetPadding) / 8;
		int size = targetStride * height;
		byte[] b2 = new byte[size];
		int sourceOffset = 0;
		int targetOffset = b2.Length - targetStride;
		int rowBytes = 3 * width;
		int column = 0;
		for (int row = 0;row < height;row++) {
			column = 0;
			for (int i = sourceOffset;i < sourceOffset + rowBytes;i += 3) {
				// Bytes are read as blue, green, red, using the 0.114/0.587/0.299 luma weights. A
				// pure red pixel (0, 0, 255) gives 76.245, which truncates to 76.
				b2[targetOffset + column] = (byte)(int)(0.114 * pixels[i] + 0.587 * pixels[i + 1] + 0.299 * pixels[i + 2]);
				column++;
			}

			sourceOffset += sourceStride;
			targetOffset -= targetStride;
		}

		return b2;
	}

	/// <summary>
	/// Packs one bit per pixel, leftmost pixel in bit 7, with rows padded to whole bytes: width 10
	/// needs a stride of 2. A set bit means gray above 127, so light pixels are 1.
	/// </summary>
	byte[] ToMonochrome(byte[] pixels, int width, int height) {
		int sourceBits = 24;
		int targetBits = 1;
		int sourcePadding = 32 - width * sourceBits % 32;
		if (sourcePadding == 32)
			sourcePadding = 0;

		int sourceStride = (width * sourceBits + sourcePadding) / 8;
		int targetPadding = 8 - targetBits * width % 8;
		if (targetPadding == 8)
			targetPadding = 0;

		int targetStride = (width * targetBits + targetPadding) / 8;
		int size = targetStride * height;
		byte[] b2 = new byte[size];
		int sourceOffset = 0;
		int targetOffset = b2.Length - targetStride;
		byte[] line = new byte[targetStride];
		int bit = 0;
		int byteIndex = 0;
		int rowBytes = width * 3;
		int gray = 0;
		for (int r = 0;r < height;r++) {
			// The line buffer is reused for every row, so it must be cleared first. Otherwise bits
			// from the previous row would stay set, because bits are only ever ORed in.
			Array.Clear(line, 0, line.Length);
			bit = 0;
			byteIndex = 0;
			for (int i = sourceOffset;i < sourceOffset + rowBytes;i += 3) {
				gray = (int)(0.114 * pixels[i] + 0.587 * pixels[i + 1] + 0.299 * pixels[i + 2]);
				if (gray > 127) {
					line[byteIndex] |= (byte)(1 << (7 - bit));
				}

				bit++;
				if (bit == 8) {
					bit = 0;
					byteIndex++;
				}
			}

			Array.Copy(line, 0, b2, targetOffset, targetStride);
			sourceOffset += sourceStride;
			targetOffset -= targetStride;
		}

		return b2;
	}

	/// <summary>
	/// Same layout as ToMonochrome, but a bit is set when gray is below 128, so every pixel bit is
	/// the complement; padding bits stay 0 in both.
	/// </summary>
	byte[] ToInvertedMonochrome(byte[] pixels, int width, int height) {
		int sourceBits = 24;
		int targetBits = 1;
		int sourcePadding = 32 - width * sourceBits % 32;
		if (sourcePadding == 32)
			sourcePadding = 0;

		int sourceStride = (width * sourceBits + sourcePadding) / 8;
		int targetPadding = 8 - targetBits * width % 8;
		if (targetPadding == 8)
			targetPadding = 0;

		int targetStride = (width * targetBits + targetPadding) / 8;
		int size = targetStride * height;
		byte[] b2 = new byte[size];
		int sourceOffset = 0;
		int targetOffset = b2.Length - targetStride;
		byte[] line = new byte[targetStride];
		int bit = 0;
		int byteIndex = 0;
		int rowBytes = width * 3;
		int gray = 0;
		for (int r = 0;r < height;r++) {
			Array.Clear(line, 0, line.Length);
			bit = 0;
			byteIndex = 0;
			for (int i = sourceOffset;i < sourceOffset + rowBytes;i += 3) {
				gray = (int)(0.114 * pixels[i] + 0.587 * pixels[i + 1] + 0.299 * pixels[i + 2]);
				if (gray < 128) {
					line[byteIndex] |= (byte)(1 << (7 - bit));
				}

				bit++;
				if (bit == 8) {
					bit = 0;
					byteIndex++;
				}
			}

			Array.Copy(line, 0, b2, targetOffset, targetStride);
			sourceOffset += sourceStride;
			targetOffset -= targetStride;
		}

		return b2;
	}

	/// <summary>
	/// 24 * width is always a multiple of 8, so targetPadding is always 0 and each output row is
	/// exactly 3 * width bytes. The source padding is skipped by advancing sourceStride.
	/// </summary>
	byte[] ToRgb(byte[] pixels, int width, int height) {
		int bits = 24;
		int sourcePadding = 32 - width * bits % 32;
		if (sourcePadding == 32)
			sourcePadding = 0;

		int sourceStride = (width * bits + sourcePadding) / 8;
		int targetPadding = 8 - bits * width % 8;
		if (targetPadding == 8)
			targetPadding = 0;

		int targetStride = (width * bits + targetPadding) / 8;
		int size = targetStride * height;
		byte[] b2 = new byte[size];
		int sourceOffset = 0;
		int targetOffset = b2.Length - targetStride;
		byte swap = 0;
		for (int r = 0;r < height;r++) {
			Array.Copy(pixels, sourceOffset, b2, targetOffset, targetStride);
			// Swaps bytes 0 and 2 of each triple, turning the source's blue-green-red order into
			// red-green-blue.
			for (int i = targetOffset;i < targetOffset + targetStride;i += 3) {
				swap = b2[i];
				b2[i] = b2[i + 2];
				b2[i + 2] = swap;
			}

			sourceOffset += sourceStride;
			targetOffset -= targetStride;
		}

		return b2;
	}

	/// <summary>
	/// Linear search over the installed GDI+ encoders by format GUID. Returns null when none
	/// matches.
	/// </summary>
	static ImageCodecInfo FindEncoder(ImageFormat format) {
		ImageCodecInfo[] codecs = ImageCodecInfo.GetImageEncoders();
		foreach (ImageCodecInfo codec in codecs) {
			if (codec.FormatID == format.Guid) {
				return codec;
			}
		}

		return null;
	}

	/// <summary>
	/// Releases the bitmap handed to the constructor. Disposing before a conversion would leave
	/// nothing to draw.
	/// </summary>
	public void Dispose() {
		PdfValueParser.DisposeBitmap(ref bitmap);
	}
}
