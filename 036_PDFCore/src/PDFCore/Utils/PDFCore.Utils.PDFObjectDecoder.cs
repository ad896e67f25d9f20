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

		public static byte[] ByteDecoder(PDFObject o, PDFDocument doc)
		{
			bool flag = o.Data == null;
			byte[] result;
			if (flag)
			{
				result = null;
			}
			else
			{
				byte[] array = o.Data;
				bool flag2 = o.Dictionary == null;
				if (flag2)
				{
					result = array;
				}
				else
				{
					string text = doc.findFilter(o.Dictionary);
					bool flag3 = text == null;
					if (flag3)
					{
						result = array;
					}
					else
					{
						bool flag4 = PDFUtils.StartsWith(text, '[');
						if (flag4)
						{
							text = text.Substring(1, text.Length - 2).Replace(" ", "");
						}
						bool flag5 = PDFUtils.StartsWith(text, '/');
						if (flag5)
						{
							text = text.Substring(1);
						}
						string[] array2 = text.Split('/');
						PDFDictionary[] array3 = null;
						string text2 = o.Dictionary["/DecodeParms"];
						bool flag6 = text2 != null;
						if (flag6)
						{
							text2 = text2.Trim(new char[]
							{
								'[',
								']'
							});
							string[] array4 = text2.Split(' ');
							bool flag7 = array4.Length == 3 && array4[2].ToUpper() == "R";
							if (flag7)
							{
								int id = PDFUtils.IntParseFast(array4[0]);
								PDFDictionary item = doc.getDictionaryFromID(id);
								List<PDFDictionary> list = new List<PDFDictionary>();
								list.Add(item);
								array3 = list.ToArray();
							}
							else
							{
								array3 = o.Dictionary.DecodeParms;
							}
						}
						PDFDictionary parms = (array3 != null) ? array3[0] : new PDFDictionary("<<>>");
						for (int i = 0; i < array2.Length; i++)
						{
							bool flag8 = array3 != null;
							if (flag8)
							{
								parms = (i < array3.Length) ? array3[i] : new PDFDictionary("<<>>");
							}
							string text3 = array2[i];
							if (text3 != null)
							{
								switch (text3)
								{
								case "LZWDecode":
								case "LZW":
									{
										bool checkPDFA = doc.CheckPDFA;
										if (checkPDFA)
										{
											doc.PDFA = false;
											doc.PDFA_Errors_Add(PDFAErrorMsg.LZWDecodeShallNotBePermitted);
										}
										array = PDFObjectDecoder.LZWDecode(array, parms);
										break;
									}
								case "RunLengthDecode":
								case "RL":
									array = PDFObjectDecoder.RunLengthDecode(array);
									break;
								case "FlateDecode":
								case "Fl":
									array = PDFObjectDecoder.FlateDecode(array);
									break;
								case "JBIG2Decode":
								case "JBIG2":
									array = PDFObjectDecoder.JBIG2Decode(array, parms, doc, o.Dictionary);
									break;
								case "JPXDecode":
								case "JPX":
									try
									{
										bool flag9 = ExternalDLLs.isOpenJpegAvailable();
										if (flag9)
										{
											array = PDFObjectDecoder.JPEG2000Decoder(array, doc, o);
										}
										else
										{
											throw new ImageFormatException("jpx");
										}
									}
									catch
									{
										array = null;
									}
									break;
								case "DCTDecode":
								case "DCT":
									bool flag10 = o.Dictionary.ColorSpace == "/DeviceCMYK";
									if (flag10)
									{
										array = PDFObjectDecoder.YCCKDecode(array, o.Dictionary);
									}
									break;
								case "CCITTFaxDecode":
								case "CCF":
									array = PDFObjectDecoder.CCITTFaxDecode(array, o, parms, doc);
									break;
								case "ASCII85Decode":
								case "A85":
									array = ASCII85Codec.Decode(array);
									break;
								case "ASCIIHexDecode":
								case "AHx":
									array = ASCIIHexCodec.Decode(array);
									break;
								case "Crypt":
									throw new DecoderException("Encryption decode not implemented");
								}
							}
							bool flag11 = array3 != null && parms.Predictor >= 10;
							if (flag11)
							{
								int num = parms.BitsPerComponent;
								bool flag12 = num == -1;
								if (flag12)
								{
									num = o.Dictionary.BitsPerComponent;
								}
								int num2 = parms.Colors;
								bool flag13 = num2 < 1;
								if (flag13)
								{
									num2 = o.Dictionary.Colors;
								}
								bool flag14 = num2 < 1 && !o.Dictionary.IsType("/XRef");
								if (flag14)
								{
									bool flag15 = o.Dictionary.ColorSpace.IndexOf("/Indexed") > -1 || o.Dictionary.ColorSpace.IndexOf("/Separation") > -1 || o.Dictionary.ColorSpace.IndexOf("/G") > -1;
									if (flag15)
									{
										num2 = 1;
									}
									else
									{
										bool flag16 = o.Dictionary.ColorSpace.IndexOf("DeviceRGB") > -1;
										if (flag16)
										{
											num2 = 3;
										}
										else
										{
											bool flag17 = o.Dictionary.ColorSpace.IndexOf("DeviceGray") > -1;
											if (flag17)
											{
												num2 = 1;
											}
											else
											{
												bool flag18 = o.Dictionary.ColorSpace.IndexOf("DeviceCMYK") > -1;
												if (flag18)
												{
													num2 = 4;
												}
											}
										}
									}
								}
								bool flag19 = !o.Dictionary.IsType("/XRef");
								if (flag19)
								{
									array = PDFObjectDecoder.DePredict(array, doc.findWidth(o.Dictionary), num2, num);
								}
							}
						}
						result = array;
					}
				}
			}
			return result;
		}

		private static byte[] scanICC(byte[] data)
		{
			int num = -1;
			int num2 = data.Length - 2;
			int num3 = 0;
			while (num3 < num2)
			{
				bool flag = data[num3] != 255;
				if (flag)
				{
					break;
				}
				byte b = data[num3 + 1];
				num3 += 2;
				bool flag2 = b == 218;
				if (flag2)
				{
					num3 = num3 + ((int)(data[num3] & 255) << 8) + (int)(data[num3 + 1] & 255);
					while (true)
					{
						while (num3 < num2)
						{
							byte b2 = data[num3];
							bool flag3 = (b2 & 255) == 255 && data[num3 + 1] != 0;
							if (flag3)
							{
								break;
							}
							num3++;
						}
						byte b3 = data[num3 + 1];
						bool flag4 = b3 < 208 || b3 > 215;
						if (flag4)
						{
							break;
						}
						num3 += 2;
					}
				}
				else
				{
					bool flag5 = b == 226;
					if (flag5)
					{
						byte[] bytes = new byte[]
						{
							data[num3 + 2],
							data[num3 + 3],
							data[num3 + 4],
							data[num3 + 5],
							data[num3 + 6],
							data[num3 + 7],
							data[num3 + 8],
							data[num3 + 9],
							data[num3 + 10],
							data[num3 + 11],
							data[num3 + 12]
						};
						string @string = Encoding.ASCII.GetString(bytes);
						bool flag6 = @string == "ICC_PROFILE";
						if (flag6)
						{
							num = (int)data[num3 + 13];
							break;
						}
					}
				}
			}
			return null;
		}

		private static PDFObjectDecoder.DCTInternal scanDCT(byte[] data)
		{
			bool flag = false;
			int num = -1;
			int num2 = data.Length - 2;
			int num3 = 0;
			while (num3 < num2)
			{
				bool flag2 = data[num3] == 255 && data[num3 + 1] == 219;
				if (flag2)
				{
					break;
				}
				bool flag3 = data[num3] == 255 && data[num3 + 1] == 238;
				if (flag3)
				{
					num3 += 2;
					byte[] bytes = new byte[]
					{
						data[num3 + 2],
						data[num3 + 3],
						data[num3 + 4],
						data[num3 + 5],
						data[num3 + 6]
					};
					string @string = Encoding.ASCII.GetString(bytes);
					bool flag4 = @string != "Adobe";
					if (flag4)
					{
						continue;
					}
					num = (int)data[num3 + 13];
					flag = true;
					break;
				}
				num3++;
			}
			bool flag5 = flag;
			PDFObjectDecoder.DCTInternal result;
			if (flag5)
			{
				result = PDFObjectDecoder.DCTInternal.YCCK;
			}
			else
			{
				switch (num)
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

		public static Bitmap ConvertCMYK(Bitmap bitmap)
		{
			Bitmap result = bitmap.Clone(new Rectangle(0, 0, bitmap.Width, bitmap.Height), PixelFormat.Format24bppRgb);
			PDFUtils.DisposeBitmap(ref bitmap);
			return result;
		}

		private static byte[] JPEG2000Decoder(byte[] buff, PDFDocument doc, PDFObject o)
		{
			string text = doc.findColorSpace(ref o);
			bool flag = text.IndexOf("/Indexed") > -1;
			byte[] result;
			if (flag)
			{
				result = JPEG2000Wrapper.Decode(buff, false, true);
			}
			else
			{
				bool flag2 = text == "/DeviceCMYK";
				if (flag2)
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

		private static byte[] YCCKDecode(byte[] ba, PDFDictionary dict)
		{
			byte[] result = null;
			bool flag = false;
			bool flag2 = dict.ContainsKey("/Decode");
			if (flag2)
			{
				string text = dict["/Decode"];
				string[] array = (text = text.Substring(1, text.Length - 2).Trim()).Split(new char[]
				{
					' '
				}, StringSplitOptions.RemoveEmptyEntries);
				bool flag3 = PDFUtils.FloatParse(array[0]) == 1f && PDFUtils.FloatParse(array[1]) == 0f;
				if (flag3)
				{
					dict.Remove("/Decode");
					flag = true;
				}
			}
			result = YCCKCodec.Decode(ba, flag);
			bool flag4 = result == null || result.Length == 0;
			byte[] result2;
			if (flag4)
			{
				result2 = null;
			}
			else
			{
				MemoryStream memoryStream = new MemoryStream(result);
				Bitmap bitmap = (Bitmap)Image.FromStream(memoryStream);
				bitmap.Tag = memoryStream;
				bool flag5 = bitmap == null;
				if (flag5)
				{
					result2 = null;
				}
				else
				{
					Bitmap bitmap2 = PDFObjectDecoder.IsCMYK(bitmap) ? PDFObjectDecoder.ConvertCMYK(bitmap) : bitmap;
					memoryStream = new MemoryStream();
					bitmap2.Save(memoryStream, ImageFormat.Bmp);
					memoryStream.Flush();
					PDFUtils.DisposeBitmap(ref bitmap2);
					result2 = memoryStream.ToArray();
				}
			}
			return result2;
		}

		private static byte[] JBIG2Decode(byte[] ba, PDFDictionary parms, PDFDocument doc, PDFDictionary dict)
		{
			byte[] array = null;
			bool flag = parms["/JBIG2Globals"] != null;
			if (flag)
			{
				int objNum = PDFUtils.getObjectID(parms["/JBIG2Globals"]);
				PDFObject objectFromID = doc.getObjectFromID(objNum);
				array = PDFObjectDecoder.ByteDecoder(objectFromID, doc);
				bool flag2 = array != null && array.Length == 0;
				if (flag2)
				{
					array = null;
				}
			}
			return JBig2Codec.Decode(ba, array);
		}

		private static byte[] CCITTFaxDecode(byte[] b, PDFObject o, PDFDictionary parms, PDFDocument doc)
		{
			int columns = doc.findWidth(o.Dictionary);
			bool flag = parms.ContainsKey("/Columns");
			if (flag)
			{
				PDFUtils.TryIntParseFast(parms["/Columns"], ref columns);
			}
			int num = doc.findHeight(o.Dictionary);
			bool flag2 = false;
			bool encodedByteAlign = false;
			int k = 0;
			int num2 = 0;
			string text;
			bool flag3 = PDFUtils.isPDFObject(parms["/K"], out num2);
			if (flag3)
			{
				text = doc.getObjectAsString(num2).Trim(new char[]
				{
					'\n'
				});
			}
			else
			{
				text = parms["/K"];
			}
			PDFUtils.TryIntParseFast(text, ref k);
			string text2 = parms["/BlackIs1"];
			bool flag4 = text2 != null;
			if (flag4)
			{
				flag2 = bool.Parse(text2);
			}
			text2 = parms["/EncodedByteAlign"];
			bool flag5 = text2 != null;
			if (flag5)
			{
				encodedByteAlign = bool.Parse(text2);
			}
			int num3 = 0;
			bool useEndOfLine = false;
			text2 = parms["/DamagedRowsBeforeError"];
			bool flag6 = text2 != null;
			if (flag6)
			{
				PDFUtils.TryIntParseFast(text2, ref num3);
			}
			text2 = parms["/EndOfLine"];
			bool flag7 = text2 != null;
			if (flag7)
			{
				useEndOfLine = bool.Parse(text2);
			}
			byte[] array;
			try
			{
				bool flag8 = useEndOfLine && num3 > 0;
				if (flag8)
				{
					array = CCITTCodec.Decode(b, k, columns, num, encodedByteAlign, num3);
				}
				else
				{
					array = CCITTCodec.Decode(b, k, columns, num, encodedByteAlign);
				}
			}
			catch
			{
				array = CCITTCodec.Decode(b, k, columns, num, !encodedByteAlign);
			}
			bool flag9 = !flag2;
			if (flag9)
			{
				for (int m = array.Length, n = 0; n < m; n++)
				{
					array[n] ^= byte.MaxValue;
				}
			}
			return array;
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

		public static byte[] FlateDecode(byte[] inp)
		{
			byte[] array = PDFObjectDecoder.FlateDecode(inp, true);
			bool flag = array == null;
			if (flag)
			{
				array = PDFObjectDecoder.FlateDecode(inp, false);
			}
			return array;
		}

		private static byte[] FlateDecode(byte[] inp, bool strict)
		{
			MemoryStream inputStream = new MemoryStream(inp);
			ZInflaterInputStream zInflaterInputStream = new ZInflaterInputStream(inputStream);
			MemoryStream memoryStream = new MemoryStream();
			byte[] array = new byte[strict ? 4092 : 1];
			byte[] result;
			try
			{
				int count;
				while ((count = zInflaterInputStream.Read(array, 0, array.Length)) > 0)
				{
					memoryStream.Write(array, 0, count);
				}
				zInflaterInputStream.Close();
				memoryStream.Close();
				result = memoryStream.ToArray();
			}
			catch
			{
				bool flag = strict;
				if (flag)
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

		public static PDFXref XrefDecode(PDFObject o, PDFDocument doc)
		{
			PDFXref pDFXref = new PDFXref(o.Offset);
			pDFXref.XReftype = PDFXref.XrefType.Stream;
			PDFDictionary pDFDictionary = null;
			bool flag = o.Dictionary.DecodeParms != null;
			if (flag)
			{
				pDFDictionary = o.Dictionary.DecodeParms[0];
			}
			string text = o.Dictionary["/W"];
			text = text.Substring(1, text.Length - 2).Trim();
			while (text.IndexOf("  ") > -1)
			{
				text = text.Replace("  ", " ");
			}
			byte[] array = PDFObjectDecoder.ByteDecoder(o, doc);
			int num = array.Length;
			int[] array2 = null;
			string[] array9 = text.Split(' ');
			if (array9.Length < 3)
			{
				throw new DecoderException("Invalid /W entry in cross-reference stream");
			}
			int[] array4 = new int[]
			{
				PDFUtils.IntParseFast(array9[0]),
				PDFUtils.IntParseFast(array9[1]),
				PDFUtils.IntParseFast(array9[2])
			};
			if (array4[0] < 0 || array4[1] < 0 || array4[2] < 0)
			{
				throw new DecoderException("Invalid /W entry in cross-reference stream");
			}
			long num6 = (long)array4[0] + (long)array4[1] + (long)array4[2];
			if (num6 == 0L)
			{
				throw new DecoderException("Invalid /W entry in cross-reference stream");
			}
			if (num6 > (long)num)
			{
				return pDFXref;
			}
			int num2 = (int)num6;
			bool flag4 = pDFDictionary != null && pDFDictionary.Predictor >= 10;
			if (flag4)
			{
				array = PDFObjectDecoder.DePredict(array, num2);
			}
			int num7 = array.Length / num2;
			bool flag2 = o.Dictionary.Contains("/Index");
			if (flag2)
			{
				int[] array3 = PDFUtils.PDFArrayToIntArray(o.Dictionary["/Index"]);
				bool flag3 = array3.Length % 2 == 0;
				if (flag3)
				{
					List<int> list = new List<int>(Math.Min(array3.Length / 2, num7));
					for (int i = 0; i < array3.Length && list.Count < num7; i += 2)
					{
						list.Add(array3[i]);
						for (int j = 1; j < array3[i + 1] && list.Count < num7; j++)
						{
							list.Add(array3[i] + j);
						}
					}
					array2 = list.ToArray();
				}
			}
			int num3 = 0;
			int num4 = 0;
			while (num3 <= array.Length - num2)
			{
				byte[] array5 = new byte[num2];
				Array.Copy(array, num3, array5, 0, num2);
				byte[] array6 = new byte[array4[0]];
				Array.Copy(array, num3, array6, 0, array6.Length);
				Array.Reverse(array6);
				byte[] array7 = new byte[array4[1]];
				Array.Copy(array, num3 + array6.Length, array7, 0, array7.Length);
				Array.Reverse(array7);
				byte[] array8 = new byte[array4[2]];
				Array.Copy(array, num3 + array6.Length + array7.Length, array8, 0, array8.Length);
				Array.Reverse(array8);
				int num5 = (array4[0] == 0) ? 1 : BitConverter.ToInt32(PDFObjectDecoder.pad(array6), 0);
				int offset = BitConverter.ToInt32(PDFObjectDecoder.pad(array7), 0);
				int generation = BitConverter.ToInt32(PDFObjectDecoder.pad(array8), 0);
				char deleted = 'n';
				switch (num5)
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
				bool flag5 = array2 != null && array2.Length > num4;
				if (flag5)
				{
					pDFXref.AddEntry(array2[num4], new XrefEntry(offset, generation, deleted));
				}
				else
				{
					pDFXref.AddEntry(num4, new XrefEntry(offset, generation, deleted));
				}
				num3 += num2;
				num4++;
			}
			return pDFXref;
		}

		private static byte[] pad(byte[] b)
		{
			bool flag = b.Length > 3;
			byte[] result;
			if (flag)
			{
				result = b;
			}
			else
			{
				byte[] array = new byte[4];
				for (int i = 0; i < b.Length; i++)
				{
					array[i] = b[i];
				}
				result = array;
			}
			return result;
		}

		public static byte[] DePredict(byte[] inp, int columns)
		{
			return PDFObjectDecoder.DePredict(inp, columns, 1, 8);
		}

		public static byte[] DePredict(byte[] inp, int width, int colors, int bpc)
		{
			MemoryStream inp2 = new MemoryStream(inp);
			MemoryStream memoryStream = new MemoryStream(inp.Length);
			int num = (colors * bpc + 7) / 8;
			int num2 = (colors * width * bpc + 7) / 8;
			byte[] array = new byte[num2];
			byte[] array2 = new byte[num2];
			while (true)
			{
				int predictor = 0;
				try
				{
					predictor = inp2.ReadByte();
					if (predictor < 0)
					{
						return memoryStream.ToArray();
					}
					int num4 = 0;
					while (num4 < num2)
					{
						int num5 = inp2.Read(array, num4, num2 - num4);
						if (num5 <= 0)
						{
							num2 = num4;
							break;
						}
						num4 += num5;
					}
				}
				catch
				{
					return memoryStream.ToArray();
				}
				switch (predictor)
				{
				case 0:
					break;
				case 1:
					for (int i = num; i < num2; i++)
					{
						array[i] += array[i - num];
					}
					break;
				case 2:
					for (int j = 0; j < num2; j++)
					{
						array[j] += array2[j];
					}
					break;
				case 3:
				{
					for (int k = 0; k < num; k++)
					{
						array[k] += (byte)((int)array2[k] / 2);
					}
					for (int l = num; l < num2; l++)
					{
						array[l] += (byte)(((int)(array[l - num] & byte.MaxValue) + (int)(array2[l] & byte.MaxValue)) / 2);
					}
					break;
				}
				case 4:
				{
					for (int m = 0; m < num; m++)
					{
						array[m] += array2[m];
					}
					for (int n = num; n < num2; n++)
					{
						int num6 = (int)(array[n - num] & byte.MaxValue);
						int num7 = (int)(array2[n] & byte.MaxValue);
						int num8 = (int)(array2[n - num] & byte.MaxValue);
						int num9 = num6 + num7 - num8;
						int num10 = Math.Abs(num9 - num6);
						int num11 = Math.Abs(num9 - num7);
						int num12 = Math.Abs(num9 - num8);
						int num13;
						if (num10 <= num11 && num10 <= num12)
						{
							num13 = num6;
						}
						else
						{
							if (num11 <= num12)
							{
								num13 = num7;
							}
							else
							{
								num13 = num8;
							}
						}
						array[n] += (byte)num13;
					}
					break;
				}
				default:
					throw new Exception("invalid predictor type");
				}
				memoryStream.Write(array, 0, array.Length);
				byte[] array3 = array2;
				array2 = array;
				array = array3;
				if (inp2.Position == inp2.Length)
				{
					return memoryStream.ToArray();
				}
			}
		}
	}
}
