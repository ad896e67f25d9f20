/*
 * Decodes PDF stream bytes by running the filters named in a stream dictionary in order, and reads
 * cross-reference streams into a table of object entries. ApplyFilters is the entry point: it
 * turns the /Filter value into names, pairs each name with a decode-parameter dictionary, hands
 * the bytes to a decoder, and, when the parameters set a predictor of 10 or more, undoes PNG-style
 * row prediction. ReadXrefStream reuses ApplyFilters and the predictor code, using one entry's
 * byte width as the column count, then splits the bytes into fixed-width big-endian fields. The
 * JBIG2 path calls ApplyFilters again to decode its globals stream.
 */
using System;
using System.IO;
using System.Drawing;
using System.Drawing.Imaging;
using System.Collections.Generic;

internal class StreamFilters
{
	public static void ReleaseBytes(byte[] data)
	{
		;
	}

	/// <summary>
	/// Returns null when the object has no data, and the raw bytes unchanged when it has no
	/// dictionary or no filter. Each filter replaces data with its output, so the filters chain in
	/// listed order; an unrecognized name leaves the bytes as they are.
	/// </summary>
	public static byte[] ApplyFilters(PdfObject pdfObject, PdfDocument2 document)
	{
		byte[] data = null;
		if (pdfObject.Data != null)
		{
			data = pdfObject.Data;

			if (pdfObject.Dictionary != null)
			{
				string filter = document.GetFilter(pdfObject.Dictionary);
				if (filter == null) return data;
				// Example: "[/ASCII85Decode /FlateDecode]" loses its brackets and spaces to become
				// "/ASCII85Decode/FlateDecode", the next line drops the leading slash, and the
				// split yields "ASCII85Decode" and "FlateDecode".
				if (PdfUtil.StartsWith(filter, '[')) filter = filter.Substring(1, filter.Length - 2).Replace(" ", "");
				if (PdfUtil.StartsWith(filter, '/')) filter = filter.Substring(1);
				string[] filterNames = filter.Split('/');
				PdfDictionary[] decodeParms = null;
				string decodeParmsText = pdfObject.Dictionary["/DecodeParms"];
				if (decodeParmsText != null)
				{
					decodeParmsText = decodeParmsText.Trim(new char[] {'[', ']', ' '});
					string[] parts = decodeParmsText.Split(' ');
					List<string> partList = new List<string>(parts);
					// Dropping "null" entries lets "[null 12 0 R]" reduce to three parts, which
					// the check below treats as one indirect reference.
					partList.RemoveAll(part => part == "null");
					parts = partList.ToArray();
					// Three parts ending in R are read as "number generation R", and object number
					// is resolved to a single dictionary; any other shape uses the parsed
					// DecodeParms array.
					if (parts.Length == 3 && parts[2].ToUpper() == "R")
					{
						int objectNumber = PdfUtil.ParseInt(parts[0]);
						PdfDictionary referenced = document.GetDictionary(objectNumber);
						List<PdfDictionary> referencedList = new List<PdfDictionary>();
						referencedList.Add(referenced);
						decodeParms = referencedList.ToArray();
					}
					else
						decodeParms = pdfObject.Dictionary.DecodeParms;
				}
				PdfDictionary parms = (decodeParms != null && decodeParms.Length > 0) ? decodeParms[0] : new PdfDictionary("<<>>");

				for (int index = 0; index < filterNames.Length; index++)
				{
					// With parameters present, the index-th dictionary goes with the index-th
					// filter and filters past the array's end get an empty dictionary; without
					// parameters the empty default above is reused.
					if (decodeParms != null) parms = index < decodeParms.Length ? decodeParms[index] : new PdfDictionary("<<>>");

					string filterName = filterNames[index].Trim();
					switch (filterName)
					{
						case "LZWDecode":
						case "LZW":
							// Strict mode only records non-compliance and an error; LZW data is
							// still decoded.
							if (document.StrictMode)
							{
								document.IsCompliant = false;
								document.AddError(LogCategory.LzwCompression);
							}
							data = DecodeLzw(data, parms);
							break;
						case "RunLengthDecode":
						case "RL":
							data = DecodeRunLength(data);
							break;
						case "FlateDecode":
						case "Fl":
							data = DecodeFlate(data);
							break;
						case "JBIG2Decode":
						case "JBIG2":
							data = DecodeJbig2(data, parms, document, pdfObject.Dictionary);
							break;
						case "JPXDecode":
						case "JPX":
							// Any failure here, including the RenderException thrown when JPX is
							// unsupported, sets data to null, and later filters then receive null.
							try
							{
								if (FontSupport.IsJpxSupported())
								{
									data = DecodeJpx(data, document, pdfObject);
								}
								else
								{
									throw new RenderException("jpx");
								}
							}
							catch
							{
								data = null;
							}

							break;
						case "DCTDecode":
						case "DCT":
							// Only streams whose color space is exactly /DeviceCMYK are decoded;
							// other DCT data is returned still JPEG-encoded.
							if (pdfObject.Dictionary.ColorSpace == "/DeviceCMYK")
							{
								data = DecodeCmykJpeg(data, pdfObject.Dictionary);
							}

							break;
						case "CCITTFaxDecode":
						case "CCF":
							data = DecodeCcittFax(data, pdfObject, parms, document);
							break;
						case "ASCII85Decode":
						case "A85":
							data = Ascii85Decoder.Decode(data);
							break;
						case "ASCIIHexDecode":
						case "AHx":
							data = AsciiHexDecoder.Decode(data);
							break;
						case "Crypt":
							throw new UnsupportedFeatureException("Encryption decode not implemented");
					}

					// Prediction is undone after each filter. A BitsPerComponent of -1 or Colors
					// below 1 in the parameters falls back to the stream dictionary's values.
					if (decodeParms != null && parms.Predictor >= 10)
					{
						int bitsPerComponent = parms.BitsPerComponent;
						if (bitsPerComponent == -1) bitsPerComponent = pdfObject.Dictionary.BitsPerComponent;
						int colors = parms.Colors;
						if (colors < 1) colors = pdfObject.Dictionary.Colors;
						if (pdfObject.Dictionary["/BitsPerComponent"] != null && pdfObject.Dictionary["/BitsPerComponent"] == "1" && colors == 1) bitsPerComponent = 1;
						// If colors is still unknown, it is guessed from the color space name:
						// Indexed, Separation or any "/G" gives 1, DeviceRGB 3, DeviceGray 1,
						// DeviceCMYK 4.
						if (colors < 1 && !pdfObject.Dictionary.IsType("/XRef"))
						{
							if (!(pdfObject.Dictionary.ColorSpace.IndexOf("/Indexed") <= -1 && pdfObject.Dictionary.ColorSpace.IndexOf("/Separation") <= -1) || pdfObject.Dictionary.ColorSpace.IndexOf("/G") > -1)
								colors = 1;
							else if (pdfObject.Dictionary.ColorSpace.IndexOf("DeviceRGB") > -1)
								colors = 3;
							else if (pdfObject.Dictionary.ColorSpace.IndexOf("DeviceGray") > -1)
								colors = 1;
							else if (pdfObject.Dictionary.ColorSpace.IndexOf("DeviceCMYK") > -1)
								colors = 4;
						}

						// XRef streams are skipped because ReadXrefStream applies its own
						// predictor with the entry width as the column count.
						if (!pdfObject.Dictionary.IsType("/XRef")) data = ApplyPredictor(data, document.GetImageWidth(pdfObject.Dictionary), colors, bitsPerComponent);
					}

				}
			}
		}

		return data;
	}

	/// <summary>
	/// Rebuilds the flags from their string form and returns true when the flag names contain Ycck
	/// or Cmyk.
	/// </summary>
	public static bool IsCmykImage(System.Drawing.Image image)
	{
		ImageFlags flags = (ImageFlags) Enum.Parse(typeof(ImageFlags), image.Flags.ToString());

		string flagText = flags.ToString();

		int ycckIndex = flagText.IndexOf("Ycck");
		int notFound = -1;
		if (ycckIndex > notFound || flagText.IndexOf("Cmyk") > -1)
		{
			return true;
		}
		else
			return false;
	}

	/// <summary>
	/// Copies the pixels into 24bpp RGB and disposes the source through PdfUtil.DisposeImage, so
	/// callers must not use the passed bitmap afterward.
	/// </summary>
	public static Bitmap ConvertToRgb(Bitmap bitmap)
	{
		Bitmap converted = bitmap.Clone(new Rectangle(0, 0, bitmap.Width, bitmap.Height), PixelFormat.Format24bppRgb);
		{
			PdfUtil.DisposeImage(ref bitmap);
			Bitmap result = converted;
			return result;
		}
	}

	/// <summary>
	/// An Indexed color space takes precedence over an exact /DeviceCMYK match when choosing the
	/// JpegDecoder flags; any other space passes both as false.
	/// </summary>
	private static byte[] DecodeJpx(byte[] data, PdfDocument2 document, PdfObject pdfObject)
	{
		string colorSpace = document.GetColorSpaceName(ref pdfObject);
		{
			bool indexed = colorSpace.IndexOf("/Indexed") > -1;
			if (indexed) return JpegDecoder.Decode(data, false, true);
			bool cmyk = colorSpace == "/DeviceCMYK";
			if (cmyk) return JpegDecoder.Decode(data, true, false);
			return JpegDecoder.Decode(data, false, false);
		}
	}

	/// <summary>
	/// Returns BMP-encoded bytes, not raw pixels. A /Decode array starting "1 0", e.g. "[1 0 1 0 1
	/// 0 1 0]", sets invert for the codec and is removed from the dictionary so the inversion is
	/// not applied a second time downstream.
	/// </summary>
	private static byte[] DecodeCmykJpeg(byte[] data, PdfDictionary dictionary)
	{
		{
			bool invert = false;
			bool hasDecode = dictionary.ContainsKey("/Decode");
			if (hasDecode)
			{
				string decode = dictionary["/Decode"];
				decode = decode.Substring(1, decode.Length - 2).Trim();
				string[] values = decode.Split(new char[] {' '}, StringSplitOptions.RemoveEmptyEntries);
				if (PdfUtil.ParseFloat(values[0]) == 1 && PdfUtil.ParseFloat(values[1]) == 0)
				{
					dictionary.Remove("/Decode");
					invert = true;
				}
			}

			byte[] decoded = DctImageCodec.Decode(data, invert);
			if (decoded == null || decoded.Length == 0) return null;
			MemoryStream imageStream = new MemoryStream(decoded);
			Bitmap bitmap = (Bitmap) Image.FromStream(imageStream);
			// Image.FromStream needs its stream kept open for the image's lifetime, so the stream
			// is held in Tag.
			bitmap.Tag = imageStream;
			if (bitmap == null) return null;
			// CMYK or YCCK images are converted to 24bpp RGB before being saved as BMP.
			Bitmap rgb = IsCmykImage(bitmap) ? ConvertToRgb(bitmap) : bitmap;
			MemoryStream output = new MemoryStream();
			rgb.Save(output, ImageFormat.Bmp);
			output.Flush();
			PdfUtil.DisposeImage(ref rgb);
			return output.ToArray();
		}
	}

	/// <summary>
	/// The /JBIG2Globals reference is resolved and its stream decoded through ApplyFilters; an
	/// empty result is passed on as no globals.
	/// </summary>
	private static byte[] DecodeJbig2(byte[] data, PdfDictionary parms, PdfDocument2 document, PdfDictionary dictionary)
	{
		byte[] globals = null;
		{
			bool hasGlobals = parms["/JBIG2Globals"] != null;
			if (hasGlobals)
			{
				int objectNumber = PdfUtil.ParseObjectNumber(parms["/JBIG2Globals"]);
				PdfObject globalsObject = document.GetObject(objectNumber);
				globals = ApplyFilters(globalsObject, document);
				if (globals != null && globals.Length == 0) globals = null;
			}

			byte[] result = Jbig2Decoder.Decode(data, globals);
			return result;
		}
	}

	/// <summary>
	/// Columns default to the image width unless /Columns parses, and rows come from the image
	/// height. /K may be an indirect reference, in which case the referenced object's text, trimmed
	/// of newlines, is parsed; k stays 0 when parsing fails.
	/// </summary>
	private static byte[] DecodeCcittFax(byte[] data, PdfObject pdfObject, PdfDictionary parms, PdfDocument2 document)
	{
		int columns = document.GetImageWidth(pdfObject.Dictionary);
		bool hasColumns = parms.ContainsKey("/Columns");
		if (hasColumns)
		{
			PdfUtil.TryParseInt(parms["/Columns"], ref columns);
		}

		int rows = document.GetImageHeight(pdfObject.Dictionary);
		bool blackIs1 = false;
		bool byteAlign = false;
		int k = 0;
		int objectNumber = 0;
		string kText;
		if (PdfUtil.TryParseReference(parms["/K"], out objectNumber))
		{
			kText = document.GetObjectString(objectNumber).Trim(new char[] {'\n'});
		}
		else
			kText = parms["/K"];
		{
			PdfUtil.TryParseInt(kText, ref k);
			string value = parms["/BlackIs1"];
			// bool.Parse ignores case but throws on any text other than true or false, and that
			// exception leaves this method.
			if (value != null) blackIs1 = bool.Parse(value);
			value = parms["/EncodedByteAlign"];
			if (value != null) byteAlign = bool.Parse(value);
			int damagedRows = 0;
			bool endOfLine = false;
			value = parms["/DamagedRowsBeforeError"];
			if (value != null) PdfUtil.TryParseInt(value, ref damagedRows);
			value = parms["/EndOfLine"];
			if (value != null) endOfLine = bool.Parse(value);
			byte[] decoded;
			try
			{
				// The first attempt uses the alignment as given, or the damaged-rows variant when
				// EndOfLine is set and DamagedRowsBeforeError is positive; any exception triggers
				// one retry with byte alignment flipped. Only a DecodeException from the retry
				// yields null.
				try
				{
					if (endOfLine && damagedRows > 0)
					{
						decoded = CcittFaxDecoder.DecodeWithDamagedRows(data, k, columns, rows, byteAlign, damagedRows);
					}
					else
						decoded = CcittFaxDecoder.Decode(data, k, columns, rows, byteAlign);
				}
				catch
				{
					decoded = CcittFaxDecoder.Decode(data, k, columns, rows, !byteAlign);
				}
			}
			catch (DecodeException)
			{
				return null;
			}

			// Unless BlackIs1 is set, every bit of the output is flipped, e.g. 0x0F becomes 0xF0.
			if (!blackIs1)
			{
				int length = decoded.Length;
				int position = 0;
				for (; position < length; position++)
					decoded[position] ^= 255;
			}

			return decoded;
		}
	}

	public static byte[] DecodeRunLength(byte[] data)
	{
		return RunLengthDecoder.Decode(data);
	}

	private static byte[] DecodeLzw(byte[] data, PdfDictionary parms)
	{
		MemoryStream input = new MemoryStream(data);
		MemoryStream output = LzwDecoder.Decode(input, parms);
		return output.ToArray();
	}

	/// <summary>
	/// A strict pass with a 4092-byte buffer returns null on any error; the fallback pass reads one
	/// byte at a time and keeps everything inflated before the failure.
	/// </summary>
	public static byte[] DecodeFlate(byte[] data)
	{
		byte[] result = Inflate(data, true);
		bool failed = result == null;
		if (failed)
			result = Inflate(data, false);
		return result;
	}

	private static byte[] Inflate(byte[] data, bool strict)
	{
		MemoryStream input = new MemoryStream(data);
		FlateInputStream inflater = new FlateInputStream(input);
		MemoryStream output = new MemoryStream();
		bool useLargeBuffer = strict;
		int bufferSize;
		if (useLargeBuffer)
			bufferSize = 4092;
		else
			bufferSize = 1;
		byte[] buffer = new byte[bufferSize];
		try
		{
			// The body runs once, draining the inflater and then breaking.
			while (true)
			{
				int read;
				while ((read = inflater.Read(buffer, 0, buffer.Length)) > 0)
				{
					output.Write(buffer, 0, read);
				}

				inflater.Close();
				output.Close();
				break;
			}

			// MemoryStream.ToArray still works after Close, so the closed output can be returned.
			return output.ToArray();
		}
		catch
		{
			if (strict) return null;
			return output.ToArray();
		}
		finally
		{
			input.Dispose();
			inflater.Dispose();
			output.Dispose();
		}
	}

	/// <summary>
	/// Returns an empty table when the decoded data is empty. Example: /W [1 2 1] gives 4-byte
	/// entries, and with a predictor each row is one filter-type byte plus those 4 bytes.
	/// </summary>
	public static XrefTable ReadXrefStream(PdfObject pdfObject, PdfDocument2 document)
	{
		XrefTable table = new XrefTable(pdfObject.Offset);
		table.Kind = default(XrefTable.EntryKind);
		PdfDictionary parms = null;
		bool hasDecodeParms = pdfObject.Dictionary.DecodeParms != null;
		if (hasDecodeParms)
			parms = pdfObject.Dictionary.DecodeParms[0];
		byte[] data = ApplyFilters(pdfObject, document);
		if (data.Length == 0)
			return table;
		int[] widths = PdfUtil.ParseIntArray(pdfObject.Dictionary["/W"]);
		// The widths are summed as long so huge values cannot overflow; a total of zero or larger
		// than the data is rejected.
		if (widths.Length < 3 || widths[0] < 0 || widths[1] < 0 || widths[2] < 0)
			throw new InvalidDataException("Invalid /W entry in cross-reference stream");
		long totalWidth = (long) widths[0] + widths[1] + widths[2];
		if (totalWidth == 0 || totalWidth > data.Length)
			throw new InvalidDataException("Invalid /W entry in cross-reference stream");
		int entrySize = (int) totalWidth;
		if (parms != null && parms.Predictor >= 10)
			data = ApplyPredictorWithColumns(data, entrySize);
		int maxEntries = data.Length / entrySize;
		int[] objectNumbers = null;
		// /Index holds (first, count) pairs expanded into object numbers, capped at the entry
		// count; [0 3 10 2] gives 0, 1, 2, 10, 11. A count of 0 still adds the first number.
		if (pdfObject.Dictionary.Contains("/Index"))
		{
			int[] ranges = PdfUtil.ParseIntArray(pdfObject.Dictionary["/Index"]);
			// An odd-length /Index is ignored and entries are numbered by position from 0.
			if (ranges.Length % 2 == 0)
			{
				List<int> numbers = new List<int>(Math.Min(ranges.Length / 2, maxEntries));
				int rangeIndex = 0;
				for (; rangeIndex < ranges.Length && numbers.Count < maxEntries; rangeIndex += 2)
				{
					numbers.Add(ranges[rangeIndex]);
					int step = 1;
					for (; step < ranges[rangeIndex + 1] && numbers.Count < maxEntries; step++)
					{
						numbers.Add(ranges[rangeIndex] + step);
					}
				}

				objectNumbers = numbers.ToArray();
			}
		}

		int position = 0;
		int entryIndex = 0;
		while (position + entrySize <= data.Length)
		{
			// Fields are stored big-endian; each is reversed and zero-padded to four bytes, so
			// bytes 01 2C become 2C 01 00 00, which BitConverter reads as 300 on a little-endian
			// machine.
			byte[] typeBytes = new byte[widths[0]];
			Array.Copy(data, position, typeBytes, 0, typeBytes.Length);
			Array.Reverse(typeBytes);
			byte[] secondBytes = new byte[widths[1]];
			Array.Copy(data, position + typeBytes.Length, secondBytes, 0, secondBytes.Length);
			Array.Reverse(secondBytes);
			byte[] thirdBytes = new byte[widths[2]];
			Array.Copy(data, position + typeBytes.Length + secondBytes.Length, thirdBytes, 0, thirdBytes.Length);
			Array.Reverse(thirdBytes);
			// A type width of 0 means every entry is type 1. Types 0, 1 and 2 map to f, n and c;
			// any other type keeps n.
			int type = widths[0] == 0 ? 1 : BitConverter.ToInt32(PadToInt32(typeBytes), 0);
			int second = BitConverter.ToInt32(PadToInt32(secondBytes), 0);
			int third = BitConverter.ToInt32(PadToInt32(thirdBytes), 0);
			char entryType = 'n';
			switch (type)
			{
				case 0:
					entryType = 'f';
					break;
				case 1:
					entryType = 'n';
					break;
				case 2:
					entryType = 'c';
					break;
			}

			// Entries take their object number from /Index when one exists for this position,
			// otherwise their position.
			if (objectNumbers != null && objectNumbers.Length > entryIndex)
				table.Add(objectNumbers[entryIndex], new XrefEntry(second, third, entryType));
			else
				table.Add(entryIndex, new XrefEntry(second, third, entryType));
			position += entrySize;
			entryIndex++;
		}

		return table;
	}

	/// <summary>
	/// Arrays of four or more bytes are returned as is, and ToInt32 reads their first four; shorter
	/// ones are copied into a zeroed four-byte array so the high bytes are zero.
	/// </summary>
	private static byte[] PadToInt32(byte[] bytes)
	{
		bool longEnough = bytes.Length > 3;
		if (longEnough)
			return bytes;
		byte[] padded = new byte[4];
		int index = 0;
		for (; index < bytes.Length; index++)
			padded[index] = bytes[index];
		return padded;
	}

	/// <summary>
	/// With one color at 8 bits, each row is exactly columns bytes long.
	/// </summary>
	public static byte[] ApplyPredictorWithColumns(byte[] data, int columns)
	{
		return ApplyPredictor(data, columns, 1, 8);
	}

	/// <summary>
	/// Each row is a filter-type byte followed by rowLength bytes; None, Sub, Up, Average and Paeth
	/// are undone against the previous decoded row, which starts as zeros. Example: 3 colors, 10
	/// columns, 8 bits give 3 bytes per pixel and 30-byte rows; 1 color, 10 columns, 1 bit give
	/// (10+7)/8 = 2-byte rows.
	/// </summary>
	public static byte[] ApplyPredictor(byte[] data, int columns, int colors, int bitsPerComponent)
	{
		MemoryStream input = new MemoryStream(data);
		MemoryStream output = new MemoryStream(data.Length);
		int bytesPerPixel = Math.Max(1, colors * bitsPerComponent / 8);
		int rowLength = (colors * columns * bitsPerComponent + 7) / 8;
		byte[] current = new byte[rowLength];
		byte[] previous = new byte[rowLength];
		while (input.Position != input.Length)
		{
			int filterType = 0;
			try
			{
				filterType = input.ReadByte();
				if (filterType < 0)
				{
					byte[] partial = output.ToArray();
					return partial;
				}

				int offset = 0;
				while (offset < rowLength)
				{
					int read = input.Read(current, offset, rowLength - offset);
					if (!(read > 0))
					{
						// A short final row shrinks rowLength, so the filter loops only touch the
						// bytes actually read.
						rowLength = offset;
						break;
					}

					offset += read;
				}
			}
			catch
			{
				byte[] partial = output.ToArray();
				return partial;
			}

			switch (filterType)
			{
				case 0:
					break;
				case 1:
					for (int index = bytesPerPixel; index < rowLength; index++)
					{
						// Byte addition wraps modulo 256, e.g. 200 + 100 stores 44.
						current[index] += current[index - bytesPerPixel];
					}

					break;
				case 2:
					for (int index = 0; index < rowLength; index++)
					{
						current[index] += previous[index];
					}

					break;
				case 3:
					for (int index = 0; index < bytesPerPixel; index++)
					{
						current[index] += (byte) (previous[index] / 2);
					}

					for (int index = bytesPerPixel; index < rowLength; index++)
					{
						current[index] += (byte) (((current[index - bytesPerPixel] & 255) + (previous[index] & 255)) / 2);
					}

					break;
				case 4:
					for (int index = 0; index < bytesPerPixel; index++)
					{
						current[index] += previous[index];
					}

					for (int index = bytesPerPixel; index < rowLength; index++)
					{
						int left = current[index - bytesPerPixel] & 255;
						int up = previous[index] & 255;
						int upLeft = previous[index - bytesPerPixel] & 255;
						// Paeth picks whichever neighbour is nearest the estimate, with ties going
						// to left, then up. Left 10, up 20, upLeft 15 give estimate 15 and
						// distances 5, 5, 0, so upLeft wins.
						int estimate = left + up - upLeft;
						int leftDistance = Math.Abs(estimate - left);
						int upDistance = Math.Abs(estimate - up);
						int upLeftDistance = Math.Abs(estimate - upLeft);
						int predicted;
						if (leftDistance <= upDistance && leftDistance <= upLeftDistance)
						{
							predicted = left;
						}
						else
						{
							if (upDistance <= upLeftDistance)
								predicted = up;
							else
								predicted = upLeft;
						}

						current[index] += (byte) predicted;
					}

					break;
				default:
					// An unknown filter type throws out of ApplyPredictor and out of its caller.
					throw new Exception("invalid predictor type");
			}

			output.Write(current, 0, current.Length);
			// Swapping the buffers makes the row just decoded the previous row for the next one
			// without allocating.
			byte[] swap = previous;
			previous = current;
			current = swap;
		}

		byte[] result;
		result = output.ToArray();
		return result;
	}
}
