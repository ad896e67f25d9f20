/*
 * Estimates how much each indirect object will grow when cross-reference streams are rewritten
 * with shifted offsets, and returns one [object offset, growth] pair per object in list order. A
 * cross-reference stream whose /W array gives the offset field fewer than 4 bytes is re-encoded
 * with a 4-byte offset field. Each entry is packed big-endian, offsets past a shift point are
 * moved, and the PNG predictor and Flate compression are applied as the dictionary asks. The two
 * methods share this encoding and differ only in how shifts are supplied: a list of shift records,
 * or one threshold with one amount.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security;

internal class PdfXrefStreamWriter
{
	/// <summary>
	/// Each shift record is read with index 0 as its position and index 3 as its amount. Every
	/// record whose position lies below an entry's offset adds its amount, so the shifts
	/// accumulate.
	/// </summary>
	public static List<long[]> CollectXrefStreamOffsets(ref List<PdfIndirectObject> objects, List<long[]> shifts, PdfSerializer serializer)
	{
		List<long[]> result = new List<long[]>();
		foreach (PdfIndirectObject obj in objects)
		{
			PdfIndirectObject.PdfStreamFlags flags = obj.Flags;
			if (flags == PdfIndirectObject.PdfStreamFlags.XrefStream)
			{
				string widthText = obj.Dictionary["/W"];
				widthText = widthText.Substring(1, widthText.Length - 2).Trim();
				while (widthText.IndexOf("  ") > -1)
				{
					widthText = widthText.Replace("  ", " ");
				}
				// Only the second /W width is tested. An offset field that is already 4 bytes or
				// wider keeps its encoding, and the object gets the fixed 20 below.
				if (PdfUtil.ParseInt(widthText.Split(new char[]
				{
					' '
				})[1]) < 4)
				{
					widthText = obj.Dictionary["/W"];
					widthText = widthText.Substring(1, widthText.Length - 2).Trim();
					while (widthText.IndexOf("  ") > -1)
					{
						widthText = widthText.Replace("  ", " ");
					}
					uint[] widths = new uint[3];
					widths[0] = (uint)PdfUtil.ParseInt(widthText.Split(new char[]
					{
						' '
					})[0]);
					// The offset field is widened to 4 bytes whatever /W held, so any uint offset
					// fits.
					widths[1] = 4U;
					widths[2] = (uint)PdfUtil.ParseInt(widthText.Split(new char[]
					{
						' '
					})[2]);
					uint rowWidth = widths[0] + widths[1] + widths[2];
					MemoryStream buffer = new MemoryStream();
					foreach (PdfXrefEntry entry in obj.XrefEntries)
					{
						byte[] typeBytes = new byte[widths[0]];
						byte[] offsetBytes = new byte[widths[1]];
						byte[] generationBytes = new byte[widths[2]];
						// A type width of 0 writes no type byte; after the reverse the type byte sits
						// last, so a width of 2 with type 1 is written as 00 01.
						if (typeBytes.Length > 0)
						{
							typeBytes[0] = entry.TypeByte;
						}
						Array.Reverse(typeBytes);
						uint value = (uint)entry.Generation;
						for (int i = 0; i < generationBytes.Length; i++)
						{
							generationBytes[i] = (byte)(value & 255U);
							value >>= 8;
						}
						// Bytes are filled low byte first and then reversed, which gives
						// big-endian order: generation 258 at width 2 becomes 01 02.
						Array.Reverse(generationBytes);
						value = (uint)entry.Offset;
						// Example: an entry at offset 1000 with shifts {500,…,12} and {800,…,5}
						// lies past both positions, so 1017 is written. Entries whose Type is 'c'
						// keep their stored value.
						foreach (long[] shift in shifts)
						{
							if (entry.Type != 'c' && (long)(uint)entry.Offset > shift[0])
							{
								value = (uint)(value + shift[3]);
							}
						}
						for (int j = 0; j < offsetBytes.Length; j++)
						{
							offsetBytes[j] = (byte)(value & 255U);
							value >>= 8;
						}
						// 1017 at width 4 is written as 00 00 03 F9.
						Array.Reverse(offsetBytes);
						buffer.Write(typeBytes, 0, typeBytes.Length);
						buffer.Write(offsetBytes, 0, offsetBytes.Length);
						buffer.Write(generationBytes, 0, generationBytes.Length);
					}
					string filter = serializer.StreamHelper.GetFilterName(obj.Dictionary);
					int predictor = -1;
					if (obj.Dictionary.DecodeParams != null)
					{
						// Only the first decode-parameter set supplies the predictor. Values of 10
						// and above select PNG prediction over rows of rowWidth bytes.
						predictor = obj.Dictionary.DecodeParams[0].Predictor;
					}
					// Prediction runs before compression, the reverse of decoding, where Flate is
					// undone first and the predictor second.
					if (predictor >= 10)
					{
						buffer = PdfSerializer.ApplyPngPredictor(buffer.ToArray(), rowWidth);
					}
					if (filter == "/FlateDecode")
					{
						MemoryStream compressed = new MemoryStream();
						FlateCompressionStream deflater = new FlateCompressionStream(compressed, 5);
						deflater.Write(buffer.ToArray(), 0, (int)buffer.Length);
						deflater.Finish();
						buffer = compressed;
					}
					// Growth is the new encoded size minus the stream length the dictionary
					// currently declares. For example, 120 new bytes against a declared 90 gives
					// 30, which is recorded as 50 once the fixed 20 is added.
					int length = (int)buffer.Length;
					buffer.Close();
					length -= serializer.StreamHelper.GetStreamLength(obj.Dictionary);
					result.Add(new long[]
					{
						obj.Offset,
						(long)(length + 20)
					});
				}
				else
				{
					result.Add(new long[]
					{
						obj.Offset,
						20L
					});
				}
			}
			else
			{
				result.Add(new long[]
				{
					obj.Offset,
					10L
				});
			}
		}
		return result;
	}

	/// <summary>
	/// Uses the same encoding as CollectXrefStreamOffsets, but adds one amount to every entry not
	/// of Type 'c' whose offset exceeds threshold, so shifts do not accumulate. The list passed by
	/// ref is only iterated.
	/// </summary>
	public static List<long[]> CollectXrefStreamOffsetsShifted(ref List<PdfIndirectObject> objects, long threshold, PdfSerializer serializer, int shift)
	{
		List<long[]> result = new List<long[]>();
		foreach (PdfIndirectObject obj in objects)
		{
			switch (obj.Flags)
			{
			case PdfIndirectObject.PdfStreamFlags.XrefStream:
			{
				string widthText = obj.Dictionary["/W"];
				widthText = widthText.Substring(1, widthText.Length - 2).Trim();
				while (widthText.IndexOf("  ") > -1)
				{
					widthText = widthText.Replace("  ", " ");
				}
				if (PdfUtil.ParseInt(widthText.Split(new char[]
				{
					' '
				})[1]) < 4)
				{
					widthText = obj.Dictionary["/W"];
					widthText = widthText.Substring(1, widthText.Length - 2).Trim();
					while (widthText.IndexOf("  ") > -1)
					{
						widthText = widthText.Replace("  ", " ");
					}
					uint[] widths = new uint[3];
					widths[0] = (uint)PdfUtil.ParseInt(widthText.Split(new char[]
					{
						' '
					})[0]);
					widths[1] = (uint)PdfUtil.ParseInt(widthText.Split(new char[]
					{
						' '
					})[1]);
					// This branch is entered only when the width is below 4, so the clamp always
					// yields 4.
					widths[1] = ((widths[1] < 4U) ? 4U : widths[1]);
					widths[2] = (uint)PdfUtil.ParseInt(widthText.Split(new char[]
					{
						' '
					})[2]);
					uint rowWidth = widths[0] + widths[1] + widths[2];
					MemoryStream buffer = new MemoryStream();
					foreach (PdfXrefEntry entry in obj.XrefEntries)
					{
						byte[] typeBytes = new byte[widths[0]];
						byte[] offsetBytes = new byte[widths[1]];
						byte[] generationBytes = new byte[widths[2]];
						if (typeBytes.Length > 0)
						{
							typeBytes[0] = entry.TypeByte;
						}
						Array.Reverse(typeBytes);
						uint value = (uint)entry.Generation;
						for (int i = 0; i < generationBytes.Length; i++)
						{
							generationBytes[i] = (byte)(value & 255U);
							value >>= 8;
						}
						Array.Reverse(generationBytes);
						value = (uint)entry.Offset;
						if (entry.Type != 'c')
						{
							// Example: threshold 500 with shift 12 turns offset 1000 into 1012,
							// while offset 500 stays unchanged because the test is strict.
							if ((long)value > threshold)
							{
								value += (uint)shift;
							}
						}
						for (int j = 0; j < offsetBytes.Length; j++)
						{
							offsetBytes[j] = (byte)(value & 255U);
							value >>= 8;
						}
						Array.Reverse(offsetBytes);
						buffer.Write(typeBytes, 0, typeBytes.Length);
						buffer.Write(offsetBytes, 0, offsetBytes.Length);
						buffer.Write(generationBytes, 0, generationBytes.Length);
					}
					string filter = serializer.StreamHelper.GetFilterName(obj.Dictionary);
					int predictor = -1;
					if (obj.Dictionary.DecodeParams != null)
					{
						predictor = obj.Dictionary.DecodeParams[0].Predictor;
					}
					if (predictor >= 10)
					{
						buffer = PdfSerializer.ApplyPngPredictor(buffer.ToArray(), rowWidth);
					}
					if (filter == "/FlateDecode")
					{
						MemoryStream compressed = new MemoryStream();
						FlateCompressionStream deflater = new FlateCompressionStream(compressed, 5);
						deflater.Write(buffer.ToArray(), 0, (int)buffer.Length);
						deflater.Finish();
						buffer = compressed;
					}
					int length = (int)buffer.Length;
					buffer.Close();
					length -= serializer.StreamHelper.GetStreamLength(obj.Dictionary);
					result.Add(new long[]
					{
						obj.Offset,
						(long)(length + 20)
					});
				}
				else
				{
					result.Add(new long[]
					{
						obj.Offset,
						20L
					});
				}
				break;
			}
			// Objects other than cross-reference streams get a fixed 10.
			default:
				result.Add(new long[]
				{
					obj.Offset,
					10L
				});
				break;
			}
		}
		return result;
	}
}
