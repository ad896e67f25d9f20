/*
 * Decodes the filtered stream data of PDF objects into raw bytes and parses cross-reference
 * streams. ByteDecoder reads the object's filter list and decode parameters and runs each named
 * filter in order over a running byte buffer. When a stage's parameters carry a Predictor of 10 or
 * more, it undoes PNG-style row prediction through DePredict. Individual filters hand off to codec
 * classes: Flate gets a strict pass with a byte-by-byte fallback, JBIG2 decodes its globals stream
 * recursively through ByteDecoder, and CMYK JPEG data is re-encoded as a bitmap. XrefDecode calls
 * ByteDecoder, runs its own DePredict pass, and splits the result into fixed-width records.
 */
using PDFCore.CompressionCodecs;
using PDFCore.CompressionCodecs.Zlib;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace PDFCore.Utils
{
	internal class PDFObjectDecoder
	{
		private enum DCTInternal
		{
			YCCK = 2,
			YCbCr = 1,
			CMYK = 0,
			None = -1
		}

		public static void dumpBin(byte[] b)
		{
		}

		/// <summary>
		/// Returns null when the object has no data, and returns the raw bytes unchanged when there
		/// is no dictionary or no filter. Otherwise the output of each filter stage feeds the next.
		/// A failed JPX stage leaves null as the running buffer, and any later stage receives that
		/// null as its input.
		/// </summary>
		public static byte[] ByteDecoder(PDFObject o, PDFDocument doc)
		{
			byte[] result;
			if (o.Data == null)
			{
				result = null;
			}
			else
			{
				byte[] deco = o.Data;
				if (o.Dictionary == null)
				{
					result = deco;
				}
				else
				{
					string filter = doc.findFilter(o.Dictionary);
					if (filter == null)
					{
						result = deco;
					}
					else
					{
						// An array filter is flattened into one name path. For example,
						// "[/FlateDecode /DCTDecode]" loses its brackets and spaces to give
						// "/FlateDecode/DCTDecode", then loses the leading slash, and splits on
						// '/' into FlateDecode then DCTDecode. A single "/FlateDecode" yields one
						// entry.
						if (PDFUtils.StartsWith(filter, '['))
						{
							filter = filter.Substring(1, filter.Length - 2).Replace(" ", "");
						}
						if (PDFUtils.StartsWith(filter, '/'))
						{
							filter = filter.Substring(1);
						}
						string[] codecs = filter.Split('/');
						PDFDictionary[] decodeParms = null;
						// A /DecodeParms value written as an indirect reference such as "12 0 R"
						// splits into three parts and resolves to that object's dictionary as the
						// only entry. Any other form uses the dictionary's own parsed DecodeParms
						// array.
						string decparms = o.Dictionary["/DecodeParms"];
						if (decparms != null)
						{
							decparms = decparms.Trim(new char[]
							{
								'[',
								']'
							});
							string[] parts = decparms.Split(' ');
							if (parts.Length == 3 && parts[2].ToUpper() == "R")
							{
								int id = PDFUtils.IntParseFast(parts[0]);
								PDFDictionary item = doc.getDictionaryFromID(id);
								List<PDFDictionary> list = new List<PDFDictionary>();
								list.Add(item);
								decodeParms = list.ToArray();
							}
							else
							{
								decodeParms = o.Dictionary.DecodeParms;
							}
						}
						// Stages with no matching parameter entry get an empty dictionary, so each
						// filter can index parms without a null check.
						PDFDictionary parms = (decodeParms != null) ? decodeParms[0] : new PDFDictionary("<<>>");
						for (int i = 0; i < codecs.Length; i++)
						{
							if (decodeParms != null)
							{
								parms = (i < decodeParms.Length) ? decodeParms[i] : new PDFDictionary("<<>>");
							}
							string codec = codecs[i];
							if (codec != null)
							{
								switch (codec)
								{
								case "LZWDecode":
								case "LZW":
									{
										// LZW data is still decoded when PDF/A checking is on; the
										// document is only marked non-conforming and the error is
										// recorded.
										bool checkPDFA = doc.CheckPDFA;
										if (checkPDFA)
										{
											doc.PDFA = false;
											doc.PDFA_Errors_Add(PDFAErrorMsg.LZWDecodeShallNotBePermitted);
										}
										deco = PDFObjectDecoder.LZWDecode(deco, parms);
										break;
									}
								case "RunLengthDecode":
								case "RL":
									deco = PDFObjectDecoder.RunLengthDecode(deco);
									break;
								case "FlateDecode":
								case "Fl":
									deco = PDFObjectDecoder.FlateDecode(deco);
									break;
								case "JBIG2Decode":
								case "JBIG2":
									deco = PDFObjectDecoder.JBIG2Decode(deco, parms, doc, o.Dictionary);
									break;
								case "JPXDecode":
								case "JPX":
									// Both a missing OpenJPEG library and any decoder exception
									// end here, setting the stage result to null rather than
									// propagating.
									try
									{
										if (ExternalDLLs.isOpenJpegAvailable())
										{
											deco = PDFObjectDecoder.JPEG2000Decoder(deco, doc, o);
										}
										else
										{
											throw new ImageFormatException("jpx");
										}
									}
									catch
									{
										deco = null;
									}
									break;
								case "DCTDecode":
								case "DCT":
									// Only JPEG data tagged /DeviceCMYK is converted, into BMP
									// bytes. Other JPEG streams pass through still encoded.
									if (o.Dictionary.ColorSpace == "/DeviceCMYK")
									{
										deco = PDFObjectDecoder.YCCKDecode(deco, o.Dictionary);
									}
									break;
								case "CCITTFaxDecode":
								case "CCF":
									deco = PDFObjectDecoder.CCITTFaxDecode(deco, o, parms, doc);
									break;
								case "ASCII85Decode":
								case "A85":
									deco = ASCII85Codec.Decode(deco);
									break;
								case "ASCIIHexDecode":
								case "AHx":
									deco = ASCIIHexCodec.Decode(deco);
									break;
								case "Crypt":
									throw new DecoderException("Encryption decode not implemented");
								}
							}
							// Prediction is undone after every stage whose parameters have
							// Predictor 10 or above; values below 10 are ignored here. A missing
							// BitsPerComponent (-1) or a Colors value below 1 falls back to the
							// stream dictionary.
							if (decodeParms != null && parms.Predictor >= 10)
							{
								int bpc = parms.BitsPerComponent;
								if (bpc == -1)
								{
									bpc = o.Dictionary.BitsPerComponent;
								}
								int colors = parms.Colors;
								if (colors < 1)
								{
									colors = o.Dictionary.Colors;
								}
								// When Colors is still unset, the component count is guessed from
								// substrings of /ColorSpace, checked in this order: Indexed,
								// Separation or any "/G" give 1, DeviceRGB gives 3, DeviceGray
								// gives 1, and DeviceCMYK gives 4. If none match, colors stays
								// below 1.
								if (colors < 1 && !o.Dictionary.IsType("/XRef"))
								{
									if (o.Dictionary.ColorSpace.IndexOf("/Indexed") > -1 || o.Dictionary.ColorSpace.IndexOf("/Separation") > -1 || o.Dictionary.ColorSpace.IndexOf("/G") > -1)
									{
										colors = 1;
									}
									else
									{
										if (o.Dictionary.ColorSpace.IndexOf("DeviceRGB") > -1)
										{
											colors = 3;
										}
										else
										{
											if (o.Dictionary.ColorSpace.IndexOf("DeviceGray") > -1)
											{
												colors = 1;
											}
											else
											{
												if (o.Dictionary.ColorSpace.IndexOf("DeviceCMYK") > -1)
												{
													colors = 4;
												}
											}
										}
									}
								}
								// Cross-reference streams are skipped here because XrefDecode runs
								// its own DePredict, using the record length as the row width.
								if (!o.Dictionary.IsType("/XRef"))
								{
									deco = PDFObjectDecoder.DePredict(deco, doc.findWidth(o.Dictionary), colors, bpc);
								}
							}
						}
						result = deco;
					}
				}
			}
			return result;
		}

		private static byte[] scanICC(byte[] data)
		{
			int seqNo = -1;
			int max = data.Length - 2;
			int pos = 0;
			while (pos < max)
			{
				if (data[pos] != 255)
				{
					break;
				}
				byte marker = data[pos + 1];
				pos += 2;
				if (marker == 218)
				{
					pos = pos + ((data[pos] & 255) << 8) + (data[pos + 1] & 255);
					while (true)
					{
						while (pos < max)
						{
							byte current = data[pos];
							if ((current & 255) == 255 && data[pos + 1] != 0)
							{
								break;
							}
							pos++;
						}
						byte nextMarker = data[pos + 1];
						if (nextMarker < 208 || nextMarker > 215)
						{
							break;
						}
						pos += 2;
					}
				}
				else
				{
					if (marker == 226)
					{
						byte[] bytes = new byte[]
						{
							data[pos + 2],
							data[pos + 3],
							data[pos + 4],
							data[pos + 5],
							data[pos + 6],
							data[pos + 7],
							data[pos + 8],
							data[pos + 9],
							data[pos + 10],
							data[pos + 11],
							data[pos + 12]
						};
						string signature = Encoding.ASCII.GetString(bytes);
						if (signature == "ICC_PROFILE")
						{
							seqNo = data[pos + 13];
							break;
						}
					}
				}
			}
			return null;
		}

		private static PDFObjectDecoder.DCTInternal scanDCT(byte[] data)
		{
			bool adobe = false;
			int transformMode = -1;
			int len = data.Length - 2;
			int pos = 0;
			while (pos < len)
			{
				if (data[pos] == 255 && data[pos + 1] == 219)
				{
					break;
				}
				if (data[pos] == 255 && data[pos + 1] == 238)
				{
					pos += 2;
					byte[] bytes = new byte[]
					{
						data[pos + 2],
						data[pos + 3],
						data[pos + 4],
						data[pos + 5],
						data[pos + 6]
					};
					string signature = Encoding.ASCII.GetString(bytes);
					if (signature != "Adobe")
					{
						continue;
					}
					transformMode = data[pos + 13];
					adobe = true;
					break;
				}
				pos++;
			}
			PDFObjectDecoder.DCTInternal result;
			if (adobe)
			{
				result = PDFObjectDecoder.DCTInternal.YCCK;
			}
			else
			{
				switch (transformMode)
				{
				case 0:
					result = PDFObjectDecoder.DCTInternal.CMYK;
					break;
				case 1:
					result = PDFObjectDecoder.DCTInternal.YCbCr;
					break;
				case 2:
					result = PDFObjectDecoder.DCTInternal.YCCK;
					break;
				default:
					result = PDFObjectDecoder.DCTInternal.None;
					break;
				}
			}
			return result;
		}

		/// <summary>
		/// Works from the flag names that ImageFlags.ToString renders, so an image whose flags
		/// include ColorSpaceYcck or ColorSpaceCmyk counts as CMYK.
		/// </summary>
		public static bool IsCMYK(Image MyImage)
		{
			ImageFlags imageFlags = (ImageFlags)Enum.Parse(typeof(ImageFlags), MyImage.Flags.ToString());
			string text = imageFlags.ToString();
			bool result;
			if (text.IndexOf("Ycck") > -1 || text.IndexOf("Cmyk") > -1)
			{
				result = true;
			}
			else
			{
				result = false;
			}
			return result;
		}

		/// <summary>
		/// Copies the pixels into a new 24-bit RGB bitmap and disposes the input, so the caller
		/// must use only the returned bitmap afterwards.
		/// </summary>
		public static Bitmap ConvertCMYK(Bitmap bitmap)
		{
			Bitmap result = bitmap.Clone(new Rectangle(0, 0, bitmap.Width, bitmap.Height), PixelFormat.Format24bppRgb);
			PDFUtils.DisposeBitmap(ref bitmap);
			return result;
		}

		/// <summary>
		/// The color space is resolved through the document first. A color space containing
		/// /Indexed sets the third Decode argument, an exact /DeviceCMYK sets the second, and any
		/// other space passes both as false.
		/// </summary>
		private static byte[] JPEG2000Decoder(byte[] buff, PDFDocument doc, PDFObject o)
		{
			string colorSpace = doc.findColorSpace(ref o);
			byte[] result;
			if (colorSpace.IndexOf("/Indexed") > -1)
			{
				result = JPEG2000Wrapper.Decode(buff, false, true);
			}
			else
			{
				if (colorSpace == "/DeviceCMYK")
				{
					result = JPEG2000Wrapper.Decode(buff, true, false);
				}
				else
				{
					result = JPEG2000Wrapper.Decode(buff, false, false);
				}
			}
			return result;
		}

		/// <summary>
		/// A /Decode array starting [1 0] marks the data as inverted. That entry is then removed
		/// from the shared dictionary, so any code reading /Decode afterwards no longer sees it.
		/// </summary>
		private static byte[] YCCKDecode(byte[] ba, PDFDictionary dict)
		{
			byte[] decoded = null;
			bool inverted = false;
			if (dict.ContainsKey("/Decode"))
			{
				string decode = dict["/Decode"];
				string[] parts = (decode = decode.Substring(1, decode.Length - 2).Trim()).Split(new char[]
				{
					' '
				}, StringSplitOptions.RemoveEmptyEntries);
				if (PDFUtils.FloatParse(parts[0]) == 1f && PDFUtils.FloatParse(parts[1]) == 0f)
				{
					dict.Remove("/Decode");
					inverted = true;
				}
			}
			decoded = YCCKCodec.Decode(ba, inverted);
			byte[] result;
			if (decoded == null || decoded.Length == 0)
			{
				result = null;
			}
			else
			{
				// The codec output is loaded as an image, converted to 24-bit RGB if its flags
				// report CMYK or YCCK, and returned as BMP file bytes. The source stream is kept
				// reachable through the bitmap's Tag, because a GDI+ image loaded from a stream
				// needs that stream while it is in use.
				MemoryStream memoryStream = new MemoryStream(decoded);
				Bitmap bitmap = (Bitmap)Image.FromStream(memoryStream);
				bitmap.Tag = memoryStream;
				if (bitmap == null)
				{
					result = null;
				}
				else
				{
					Bitmap rgbBitmap = PDFObjectDecoder.IsCMYK(bitmap) ? PDFObjectDecoder.ConvertCMYK(bitmap) : bitmap;
					memoryStream = new MemoryStream();
					rgbBitmap.Save(memoryStream, ImageFormat.Bmp);
					memoryStream.Flush();
					PDFUtils.DisposeBitmap(ref rgbBitmap);
					result = memoryStream.ToArray();
				}
			}
			return result;
		}

		/// <summary>
		/// /JBIG2Globals holds an object reference. That object's stream is decoded through
		/// ByteDecoder with its own filters, and an empty result is treated as having no globals.
		/// </summary>
		private static byte[] JBIG2Decode(byte[] ba, PDFDictionary parms, PDFDocument doc, PDFDictionary dict)
		{
			byte[] globals = null;
			if (parms["/JBIG2Globals"] != null)
			{
				int objNum = PDFUtils.getObjectID(parms["/JBIG2Globals"]);
				PDFObject objectFromID = doc.getObjectFromID(objNum);
				globals = PDFObjectDecoder.ByteDecoder(objectFromID, doc);
				if (globals != null && globals.Length == 0)
				{
					globals = null;
				}
			}
			return JBig2Codec.Decode(ba, globals);
		}

		private static byte[] CCITTFaxDecode(byte[] b, PDFObject o, PDFDictionary parms, PDFDocument doc)
		{
			// The row width defaults to the image width and is replaced by /Columns when present.
			// /K may be an indirect object, whose text is fetched and stripped of newlines before
			// parsing; K stays 0 if that text does not parse.
			int columns = doc.findWidth(o.Dictionary);
			if (parms.ContainsKey("/Columns"))
			{
				PDFUtils.TryIntParseFast(parms["/Columns"], ref columns);
			}
			int height = doc.findHeight(o.Dictionary);
			bool blackIs1 = false;
			bool encodedByteAlign = false;
			int k = 0;
			int kId = 0;
			string kText;
			if (PDFUtils.isPDFObject(parms["/K"], out kId))
			{
				kText = doc.getObjectAsString(kId).Trim(new char[]
				{
					'\n'
				});
			}
			else
			{
				kText = parms["/K"];
			}
			PDFUtils.TryIntParseFast(kText, ref k);
			string value = parms["/BlackIs1"];
			if (value != null)
			{
				blackIs1 = bool.Parse(value);
			}
			value = parms["/EncodedByteAlign"];
			if (value != null)
			{
				encodedByteAlign = bool.Parse(value);
			}
			int damagedRows = 0;
			bool useEndOfLine = false;
			value = parms["/DamagedRowsBeforeError"];
			if (value != null)
			{
				PDFUtils.TryIntParseFast(value, ref damagedRows);
			}
			value = parms["/EndOfLine"];
			if (value != null)
			{
				useEndOfLine = bool.Parse(value);
			}
			byte[] decoded;
			// The damaged-rows limit is passed only when /EndOfLine is true and
			// /DamagedRowsBeforeError is positive. If decoding throws, it is retried once with the
			// byte-alignment flag flipped, and an exception from that retry propagates.
			try
			{
				if (useEndOfLine && damagedRows > 0)
				{
					decoded = CCITTCodec.Decode(b, k, columns, height, encodedByteAlign, damagedRows);
				}
				else
				{
					decoded = CCITTCodec.Decode(b, k, columns, height, encodedByteAlign);
				}
			}
			catch
			{
				decoded = CCITTCodec.Decode(b, k, columns, height, !encodedByteAlign);
			}
			// With BlackIs1 false, the default, every byte is inverted, so 0x0F becomes 0xF0 and
			// each pixel bit flips.
			if (!blackIs1)
			{
				for (int m = decoded.Length, n = 0; n < m; n++)
				{
					decoded[n] ^= byte.MaxValue;
				}
			}
			return decoded;
		}

		public static byte[] RunLengthDecode(byte[] b)
		{
			return RunLengthCodec.Decode(b);
		}

		private static byte[] LZWDecode(byte[] buff, PDFDictionary d)
		{
			MemoryStream input = new MemoryStream(buff);
			MemoryStream memoryStream = LZWDecoder.Decode(input, d);
			return memoryStream.ToArray();
		}

		/// <summary>
		/// The strict pass is tried first. If it fails, the lenient pass re-inflates from the start
		/// and returns the bytes produced before the error instead of null.
		/// </summary>
		public static byte[] FlateDecode(byte[] inp)
		{
			byte[] retVal = PDFObjectDecoder.FlateDecode(inp, true);
			if (retVal == null)
			{
				retVal = PDFObjectDecoder.FlateDecode(inp, false);
			}
			return retVal;
		}

		private static byte[] FlateDecode(byte[] inp, bool strict)
		{
			MemoryStream inputStream = new MemoryStream(inp);
			ZInflaterInputStream zInflaterInputStream = new ZInflaterInputStream(inputStream);
			MemoryStream memoryStream = new MemoryStream();
			// In lenient mode the single-byte buffer writes output as each byte is read, so the
			// catch block keeps everything read before the error. A strict failure discards all
			// output.
			byte[] buffer = new byte[strict ? 4092 : 1];
			byte[] result;
			try
			{
				int count;
				while ((count = zInflaterInputStream.Read(buffer, 0, buffer.Length)) > 0)
				{
					memoryStream.Write(buffer, 0, count);
				}
				zInflaterInputStream.Close();
				memoryStream.Close();
				result = memoryStream.ToArray();
			}
			catch
			{
				if (strict)
				{
					result = null;
				}
				else
				{
					result = memoryStream.ToArray();
				}
			}
			finally
			{
				inputStream.Dispose();
				zInflaterInputStream.Dispose();
				memoryStream.Dispose();
			}
			return result;
		}

		/// <summary>
		/// /W gives the byte widths of the three fields in each record. Its text is unwrapped from
		/// brackets, and runs of spaces are collapsed before splitting; for example, W [1 2 1]
		/// gives a record length of 4. Fewer than three widths, a negative width or a zero total
		/// throws. A total longer than the decoded data returns an empty table.
		/// </summary>
		public static PDFXref XrefDecode(PDFObject o, PDFDocument doc)
		{
			PDFXref xref = new PDFXref(o.Offset);
			xref.XReftype = PDFXref.XrefType.Stream;
			PDFDictionary parms = null;
			if (o.Dictionary.DecodeParms != null)
			{
				parms = o.Dictionary.DecodeParms[0];
			}
			string wText = o.Dictionary["/W"];
			wText = wText.Substring(1, wText.Length - 2).Trim();
			while (wText.IndexOf("  ") > -1)
			{
				wText = wText.Replace("  ", " ");
			}
			byte[] xrefData = PDFObjectDecoder.ByteDecoder(o, doc);
			int xrefLen = xrefData.Length;
			int[] objectIds = null;
			string[] wParts = wText.Split(' ');
			if (wParts.Length < 3)
			{
				throw new DecoderException("Invalid /W entry in cross-reference stream");
			}
			int[] widths = new int[]
			{
				PDFUtils.IntParseFast(wParts[0]),
				PDFUtils.IntParseFast(wParts[1]),
				PDFUtils.IntParseFast(wParts[2])
			};
			if (widths[0] < 0 || widths[1] < 0 || widths[2] < 0)
			{
				throw new DecoderException("Invalid /W entry in cross-reference stream");
			}
			long recordLengthLong = (long)widths[0] + (long)widths[1] + (long)widths[2];
			if (recordLengthLong == 0L)
			{
				throw new DecoderException("Invalid /W entry in cross-reference stream");
			}
			if (recordLengthLong > xrefLen)
			{
				return xref;
			}
			int recordLength = (int)recordLengthLong;
			// Predictor rows are one record wide, because DePredict(inp, columns) assumes one
			// 8-bit component, which makes the row length equal to columns.
			if (parms != null && parms.Predictor >= 10)
			{
				xrefData = PDFObjectDecoder.DePredict(xrefData, recordLength);
			}
			int maxEntries = xrefData.Length / recordLength;
			// /Index lists start/count pairs; for example, [10 3 20 2] expands to ids 10, 11, 12,
			// 20 and 21. The list stops at the number of whole records. An odd-length array is
			// ignored, and records then take sequential ids from 0.
			if (o.Dictionary.Contains("/Index"))
			{
				int[] indexArray = PDFUtils.PDFArrayToIntArray(o.Dictionary["/Index"]);
				if (indexArray.Length % 2 == 0)
				{
					List<int> list = new List<int>(Math.Min(indexArray.Length / 2, maxEntries));
					for (int i = 0; i < indexArray.Length && list.Count < maxEntries; i += 2)
					{
						list.Add(indexArray[i]);
						for (int j = 1; j < indexArray[i + 1] && list.Count < maxEntries; j++)
						{
							list.Add(indexArray[i] + j);
						}
					}
					objectIds = list.ToArray();
				}
			}
			int pos = 0;
			int entry = 0;
			// Fields are stored big-endian, so each field is reversed and zero-padded to four
			// bytes for BitConverter.ToInt32 on little-endian platforms. For example, with W [1 2
			// 1] the bytes 01 00 0F 00 give type 1, offset 15 and generation 0. Type defaults to 1
			// when the first width is 0, and trailing bytes short of a full record are ignored.
			while (pos <= xrefData.Length - recordLength)
			{
				byte[] record = new byte[recordLength];
				Array.Copy(xrefData, pos, record, 0, recordLength);
				byte[] field1 = new byte[widths[0]];
				Array.Copy(xrefData, pos, field1, 0, field1.Length);
				Array.Reverse(field1);
				byte[] field2 = new byte[widths[1]];
				Array.Copy(xrefData, pos + field1.Length, field2, 0, field2.Length);
				Array.Reverse(field2);
				byte[] field3 = new byte[widths[2]];
				Array.Copy(xrefData, pos + field1.Length + field2.Length, field3, 0, field3.Length);
				Array.Reverse(field3);
				int entryType = (widths[0] == 0) ? 1 : BitConverter.ToInt32(PDFObjectDecoder.pad(field1), 0);
				int offset = BitConverter.ToInt32(PDFObjectDecoder.pad(field2), 0);
				int generation = BitConverter.ToInt32(PDFObjectDecoder.pad(field3), 0);
				char deleted = 'n';
				// Type 0 marks a free entry ('f'), type 1 an in-use object ('n'), and type 2 an
				// object inside an object stream ('c'). For type 2, the stream number and index
				// land in the offset and generation slots. Unknown types stay 'n'.
				switch (entryType)
				{
				case 0:
					deleted = 'f';
					break;
				case 1:
					deleted = 'n';
					break;
				case 2:
					deleted = 'c';
					break;
				}
				if (objectIds != null && objectIds.Length > entry)
				{
					xref.AddEntry(objectIds[entry], new XrefEntry(offset, generation, deleted));
				}
				else
				{
					xref.AddEntry(entry, new XrefEntry(offset, generation, deleted));
				}
				pos += recordLength;
				entry++;
			}
			return xref;
		}

		/// <summary>
		/// Fields of up to 3 bytes are zero-extended to 4 after reversal, so the padding fills the
		/// high-order bytes; longer fields are returned as they are.
		/// </summary>
		private static byte[] pad(byte[] b)
		{
			byte[] result;
			if (b.Length > 3)
			{
				result = b;
			}
			else
			{
				byte[] padded = new byte[4];
				for (int i = 0; i < b.Length; i++)
				{
					padded[i] = b[i];
				}
				result = padded;
			}
			return result;
		}

		public static byte[] DePredict(byte[] inp, int columns)
		{
			return PDFObjectDecoder.DePredict(inp, columns, 1, 8);
		}

		/// <summary>
		/// Each row is one predictor byte followed by the row's pixel bytes, and byte values 0 to 4
		/// select the PNG filters None, Sub, Up, Average and Paeth. For example, 1 color at 1 bit
		/// and width 100 gives 1 byte per pixel and (100+7)/8 = 13 bytes per line; 3 colors at 8
		/// bits gives 3 and 300.
		/// </summary>
		public static byte[] DePredict(byte[] inp, int width, int colors, int bpc)
		{
			MemoryStream input = new MemoryStream(inp);
			MemoryStream output = new MemoryStream(inp.Length);
			int bytesPerPixel = (colors * bpc + 7) / 8;
			int bytesPerLine = (colors * width * bpc + 7) / 8;
			byte[] currentLine = new byte[bytesPerLine];
			byte[] previousLine = new byte[bytesPerLine];
			// A missing predictor byte or a stream error ends decoding and returns the rows
			// produced so far. A short final row shrinks bytesPerLine for that row.
			while (true)
			{
				int predictor = 0;
				try
				{
					predictor = input.ReadByte();
					if (predictor < 0)
					{
						return output.ToArray();
					}
					int read = 0;
					while (read < bytesPerLine)
					{
						int count = input.Read(currentLine, read, bytesPerLine - read);
						if (count <= 0)
						{
							bytesPerLine = read;
							break;
						}
						read += count;
					}
				}
				catch
				{
					return output.ToArray();
				}
				switch (predictor)
				{
				case 0:
					break;
				// Sub adds the byte one pixel to the left, and Up adds the byte above. The first
				// row's previous line is all zeros, so Up leaves that row unchanged.
				case 1:
					for (int i = bytesPerPixel; i < bytesPerLine; i++)
					{
						currentLine[i] += currentLine[i - bytesPerPixel];
					}
					break;
				case 2:
					for (int j = 0; j < bytesPerLine; j++)
					{
						currentLine[j] += previousLine[j];
					}
					break;
				// Average adds the floor of (left + up) / 2, with left taken as 0 for the first
				// pixel. All sums wrap modulo 256 through byte arithmetic.
				case 3:
				{
					for (int k = 0; k < bytesPerPixel; k++)
					{
						currentLine[k] += (byte)(previousLine[k] / 2);
					}
					for (int l = bytesPerPixel; l < bytesPerLine; l++)
					{
						currentLine[l] += (byte)(((currentLine[l - bytesPerPixel] & byte.MaxValue) + (previousLine[l] & byte.MaxValue)) / 2);
					}
					break;
				}
				// Paeth picks whichever of left, up and up-left is closest to left + up - upLeft,
				// preferring left and then up on ties. For example, left 10, up 20 and upLeft 15
				// give an estimate of 15 and distances 5, 5 and 0, so upLeft is chosen.
				case 4:
				{
					for (int m = 0; m < bytesPerPixel; m++)
					{
						currentLine[m] += previousLine[m];
					}
					for (int n = bytesPerPixel; n < bytesPerLine; n++)
					{
						int left = currentLine[n - bytesPerPixel] & byte.MaxValue;
						int up = previousLine[n] & byte.MaxValue;
						int upLeft = previousLine[n - bytesPerPixel] & byte.MaxValue;
						int estimate = left + up - upLeft;
						int distLeft = Math.Abs(estimate - left);
						int distUp = Math.Abs(estimate - up);
						int distUpLeft = Math.Abs(estimate - upLeft);
						int predicted;
						if (distLeft <= distUp && distLeft <= distUpLeft)
						{
							predicted = left;
						}
						else
						{
							if (distUp <= distUpLeft)
							{
								predicted = up;
							}
							else
							{
								predicted = upLeft;
							}
						}
						currentLine[n] += (byte)predicted;
					}
					break;
				}
				// Any other predictor byte throws, unlike the end-of-data cases, which return
				// partial output.
				default:
					throw new Exception("invalid predictor type");
				}
				output.Write(currentLine, 0, currentLine.Length);
				// Swapping the buffers keeps the decoded row as the previous row for the next pass
				// without copying.
				byte[] swap = previousLine;
				previousLine = currentLine;
				currentLine = swap;
				// Decoding stops once all input has been consumed and returns every decoded row.
				if (input.Position == input.Length)
				{
					return output.ToArray();
				}
			}
		}
	}
}
