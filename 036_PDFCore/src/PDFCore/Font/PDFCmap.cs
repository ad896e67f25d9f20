/*
 * Decodes PDF character codes through a CMap source string. The constructor tidies line breaks and
 * parses the codespace, bfrange, cidrange and bfchar sections into a Chartable. It then sorts that
 * table by key so lookups work. feed takes the stream one byte at a time and returns a value once
 * a full code length is reached. Between calls it keeps the partial code and an offset learned
 * from earlier misses, so one instance should decode one byte stream in order.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace PDFCore.Font
{
	internal class PDFCmap
	{
		private Chartable charmap = new Chartable();
		/// <summary>
		/// Byte length of the first codespace bound; stays 0 when the source has no codespace
		/// range.
		/// </summary>
		private int codelength;

		private List<byte> code = new List<byte>();
		/// <summary>
		/// Amount added to a single-byte code after a miss; it carries over to later bytes until a
		/// lower code resets it.
		/// </summary>
		private int charIndexOffset;
		private int lastExtractedCharIndex;
		internal int CMapType;

		public PDFCmap(string s)
		{
			s = RepairInputCMapSource(s);

			parse(s);
			charmap.Sort();
		}

		public byte[] getOrNull(byte b)
		{
			return charmap[new byte[] {b}];
		}

		public byte[] getOrNull(byte[] bb)
		{
			return charmap[bb];
		}

		/// <summary>
		/// Reverse lookup: returns the code whose mapped value is the two bytes {0, b}, or null.
		/// </summary>
		public byte[] getValueByKeyOrNull(byte b)
		{
			return charmap.getKeyByValue(new byte[] {0, b});
		}

		public FontDecode feed(byte b)
		{
			code.Add(b);
			if (code.Count == codelength)
			{
				byte[] val = charmap[code.ToArray()];

				byte cc = code[0];

				if (val == null)
				{
					// A code below the last one that decoded drops the learned offset before it is
					// applied.
					if (code[0] < lastExtractedCharIndex)
					{
						charIndexOffset = 0;
						lastExtractedCharIndex = 0;
					}
					code[0] = (byte) (code[0] + charIndexOffset);
					val = charmap[code.ToArray()];
				}

				// Only single-byte codes are shifted. If byte 0x41 is missing but 0x42 is mapped,
				// the offset becomes 1. A following 0x43 that is not mapped itself is then retried
				// as 0x44.
				while (val == null && code.Count == 1 && charIndexOffset < 255)
				{
					charIndexOffset++;

					if (code.Count == 1)
					{
						code[0] = (byte) (code[0] + 1);
					}

					val = charmap[code.ToArray()];
				}
				if (val != null)
				{
					lastExtractedCharIndex = cc;
				}

				if (val == null)
				{
					// With no match, the raw code bytes are returned as the decoded value.
					val = code.ToArray();
				}

				code.Clear();

				// The count is half the byte length, so a two-byte value counts as one character
				// and a single raw byte as zero.
				return new FontDecode(val, val.Length / 2);
			}

			// Bytes short of a full code return null, except in a type 2 CMap, which answers each
			// byte at once as {0, b} counting one character.
			if (CMapType == 2)
			{
				return new FontDecode(new byte[] {0, b}, 1);
			}

			return null;
		}

		/// <summary>
		/// Reads begincidrange blocks as triples of start code, end code and first CID. For
		/// example, &lt;0020&gt; &lt;007e&gt; 1 maps 0x0020 to {0x00, 0x01} through 0x007E to
		/// {0x00, 0x5F}. Triples whose ends differ in length or run backwards are skipped.
		/// </summary>
		private void cidrangeparse(string s, string beginrange, string endrange)
		{
			int ix = s.IndexOf(beginrange);
			while (ix > -1)
			{
				int ix2 = s.IndexOf(endrange, ix);
				string rangestmt = s.Substring(ix + beginrange.Length, ix2 - ix - beginrange.Length);
				byte[] startCode = null;
				byte[] endCode = null;
				byte[] val = null;
				byte[] key = null;

				string[] codeRangeTokens = rangestmt.Split(new char[] {'\n', '\r', '\t', ' '}, StringSplitOptions.RemoveEmptyEntries);

				for (int i = 0; i < codeRangeTokens.Length; i += 3)
				{
					startCode = getBytesFromToken(codeRangeTokens[i]);
					endCode = getBytesFromToken(codeRangeTokens[i + 1]);
					val = getBytesFromToken(codeRangeTokens[i + 2]);

					if (!isOrderedRange(startCode, endCode))
					{
						continue;
					}

					key = new byte[startCode.Length];
					Array.Copy(startCode, 0, key, 0, key.Length);

					charmap.Add(key, val);

					while (!sameBytes(startCode, endCode))
					{
						startCode = incrementArray(startCode);
						key = new byte[startCode.Length];
						Array.Copy(startCode, 0, key, 0, key.Length);
						val = incrementArray(val);
						charmap.Add(key, val);
					}
				}

				ix = s.IndexOf(beginrange, ix2);
			}
		}

		/// <summary>
		/// Scans beginbfrange blocks character by character, collecting hex between angle brackets.
		/// Three tokens give a start, an end and a first value that is incremented across the
		/// range. A bracketed list after start and end instead assigns its entries to consecutive
		/// codes.
		/// </summary>
		private void rangeparse(string s, string beginrange, string endrange)
		{
			int ix = s.IndexOf(beginrange);
			while (ix > -1)
			{
				int ix2 = s.IndexOf(endrange, ix);

				string rangestmt = s.Substring(ix + beginrange.Length, ix2 - ix - beginrange.Length);

				bool b = false;
				bool a = false;
				StringBuilder sb = new StringBuilder(8);

				byte[] startCode = null;
				byte[] endCode = null;
				byte[] val = null;
				List<byte[]> varray = new List<byte[]>();

				for (int i = 0; i < rangestmt.Length; i++)
				{
					if (rangestmt[i] == '<')
					{
						b = true;
					}
					else if (rangestmt[i] == '>')
					{
						b = false;
						if (startCode == null)
						{
							startCode = getBytesFromToken("<" + sb + ">");
						}
						else if (endCode == null)
						{
							endCode = getBytesFromToken("<" + sb + ">");
						}
						else
						{
							if (a)
							{
								varray.Add(getBytesFromToken("<" + sb + ">"));
							}
							else
							{
								val = getBytesFromToken("<" + sb + ">");
								if (isOrderedRange(startCode, endCode))
								{
									charmap.Add(startCode, val);
									while (!sameBytes(startCode, endCode))
									{
										startCode = incrementArray(startCode);
										val = incrementArray(val);
										charmap.Add(startCode, val);
									}
								}
								startCode = null;
								endCode = null;
								val = null;
							}
						}
						sb = new StringBuilder(8);
					}
					else if (rangestmt[i] == '[')
					{
						a = true;
					}
					else if (rangestmt[i] == ']')
					{
						a = false;
						for (int j = 0; j < varray.Count; j++)
						{
							charmap.Add(startCode, varray[j]);
							startCode = incrementArray(startCode);
						}
						// After the list, the next code must be the end code or one past it. For
						// <01> <03> [<41> <42> <43>] it is 04 and passes; two entries leave 03 and
						// also pass; any other count throws.
						if (!sameBytes(startCode, endCode) && !sameBytes(startCode, incrementArray(endCode)))
						{
							throw new Exception(); //mismatch
						}
						startCode = null;
						endCode = null;
						val = null;
						varray.Clear();
					}
					else if (b)
					{
						sb.Append(rangestmt[i]);
					}
				}

				ix = s.IndexOf(beginrange, ix2);
			}
		}

		private void parse(string s)
		{
			int cmapTypeIx = s.IndexOf("/CMapType");
			if (cmapTypeIx > -1)
			{
				// "/CMapType" is nine characters, so offset 10 skips one separator to reach the
				// digit, and a '(' or newline there moves one further. Only a single digit is
				// read.
				var typeDef = s[cmapTypeIx + 10];

				if (typeDef == '(' || typeDef == '\n')
				{
					typeDef = s[cmapTypeIx + 11];
				}

				CMapType = int.Parse(typeDef.ToString());
			}

			List<string> hexCodesMinMax = new List<string>();

			int codespaceix = s.IndexOf("begincodespacerange");
			if (codespaceix > -1)
			{
				int codespaceix2 = s.IndexOf("endcodespacerange");

				int lineIx = s.LastIndexOfAny(new char[] {'\n', ' '}, codespaceix - 2) + 1;

				int hexCodeLength = int.Parse(s.Substring(lineIx, codespaceix - lineIx - 1));

				string codespace = s.Substring(codespaceix, codespaceix2 - codespaceix);

				bool a = false;
				StringBuilder sb = new StringBuilder(8);
				for (int i = 0; i < codespace.Length; i++)
				{
					if (codespace[i] == '<')
					{
						a = true;
					}
					else if (codespace[i] == '>')
					{
						a = false;
						hexCodesMinMax.Add(sb.ToString());
						sb = new StringBuilder(8);
					}
					else if (a)
					{
						sb.Append(codespace[i]);
					}
				}

				if (hexCodesMinMax.Count > 0)
				{
					// Code length is the byte count of the first bound: <00> gives 1, <0000> gives
					// 2.
					codelength = getBytesFromToken("<" + hexCodesMinMax[0] + ">").Length;
				}
			}

			// All sections append to one table. A code listed more than once keeps every entry,
			// and a lookup may return any of them.
			rangeparse(s, "beginbfrange", "endbfrange");
			cidrangeparse(s, "begincidrange", "endcidrange");

			int ix = s.IndexOf("beginbfchar");
			while (ix > -1)
			{
				int ix2 = s.IndexOf("endbfchar", ix);
				if (ix2 == -1)
				{
					break;
				}
				string bfcharstmt = s.Substring(ix, ix2 - ix);

				bool b = false;

				StringBuilder sb = new StringBuilder(8);

				byte[] keyCode = null;
				byte[] val = null;

				for (int i = 0; i < bfcharstmt.Length; i++)
				{
					if (bfcharstmt[i] == '<')
					{
						b = true;
					}
					else if (bfcharstmt[i] == '>')
					{
						b = false;
						if (keyCode == null)
						{
							keyCode = getBytesFromToken("<" + sb + ">");
						}
						else
						{
							charmap.Add(keyCode, getBytesFromToken("<" + sb + ">"));
							keyCode = null;
						}
						sb = new StringBuilder(8);
					}
					else if (b)
					{
						sb.Append(bfcharstmt[i]);
					}
				}

				ix = s.IndexOf("beginbfchar", ix2);
			}
		}

		private void CharMapAdd(string line, ref byte[] start, byte[] end, Chartable charmap)
		{
			string[] parts = line.Trim().Split(new char[] {' '});

			for (int h = 0; h < parts.Length; h++)
			{
				string part = parts[h];

				if (part == "]")
				{
					break;
				}

				charmap.Add(start, getBytesFromToken(part));

				if (sameBytes(start, end))
				{
					break;
				}

				start = incrementArray(start);
			}
		}

		/// <summary>
		/// Line endings are made CRLF and keywords glued to brackets are split onto their own
		/// lines. A '&gt;' that begins a line is pulled back onto the previous one, so "&lt;0041",
		/// CRLF, "&gt;" becomes "&lt;0041&gt;".
		/// </summary>
		private string RepairInputCMapSource(string s)
		{
			s = s.Replace("\r\n", "\n").Replace("\r", "\n").Replace("\n", "\r\n");
			s = s.Replace("beginbfchar<", "beginbfchar\n<");
			s = s.Replace(">endbfchar", ">\nendbfchar");
			s = s.Replace(">endcmap", ">\nendcmap");
			s = s.Replace("endcmap ", "endcmap\n");
			s = s.Replace(" endcmap", "\nendcmap");
			s = s.Replace(" endbfchar", "\nendbfchar");
			s = s.Replace("\r\n> <", "> <");
			s = s.Replace("\r\n><", ">\r\n<");
			s = s.Replace("\r\n>\r\n", ">\r\n");
			s = s.Replace("\r\n>\n", ">\r\n");
			s = s.Replace("\r\n> \r\n", ">\r\n");
			s = s.Replace("\r\n", "\n").Replace("\r", "\n").Replace("\n", "\r\n");
			return s;
		}


		private bool isOrderedRange(byte[] start, byte[] end)
		{
			if (start == null || end == null || start.Length != end.Length)
			{
				return false;
			}
			for (int i = 0; i < start.Length; i++)
			{
				if (start[i] != end[i])
				{
					return start[i] < end[i];
				}
			}
			return true;
		}

		private bool sameBytes(byte[] b1, byte[] b2)
		{
			if (b1.Length != b2.Length)
			{
				return false;
			}
			for (int i = 0; i < b1.Length; i++)
			{
				if (b1[i] != b2[i])
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Returns a new big-endian array one higher, carrying leftward: {0x00, 0xFF} becomes
		/// {0x01, 0x00}, and {0xFF} wraps to {0x00}.
		/// </summary>
		private byte[] incrementArray(byte[] val)
		{
			byte[] o = new byte[val.Length];
			Array.Copy(val, 0, o, 0, o.Length);
			bool carry = true;
			for (int i = o.Length - 1; i >= 0; i--)
			{
				if (!carry)
				{
					break;
				}
				carry = o[i] + 1 == 256;
				o[i] = (byte) ((o[i] + 1) & 0xff);
			}
			return o;
		}

		/// <summary>
		/// Hex tokens give one byte per two digits; an odd final digit becomes its own byte
		/// (&lt;ABC&gt; gives {0xAB, 0x0C}), and pairs that fail to parse are skipped. Other tokens
		/// are read as decimal and stored as two big-endian bytes.
		/// </summary>
		private byte[] getBytesFromToken(string s)
		{
			s = s.Trim();
			if (Utils.PDFUtils.StartsWith(s, '<'))
			{
				List<byte> l = new List<byte>();

				s = s.Replace(" ", "");
				s = Utils.PDFUtils.StripAngleBrackets(s);

				for (int i = 0; i < s.Length; i += 2)
				{
					try
					{
						int dl = 2;

						if (i + 2 > s.Length) //if the string length is odd, take only single character
						{
							dl = 1;
						}

						var d = s.Substring(i, dl);

						if (dl == 2 && d[0] == '>' && d[1] == '<')
							continue;

						l.Add((byte) int.Parse(s.Substring(i, dl), System.Globalization.NumberStyles.AllowHexSpecifier));
					}
					catch
					{
					}
				}
				return l.ToArray();
			}
			// On a little-endian machine, 300 gives {0x2C, 0x01, ...}; keeping two bytes and
			// reversing them yields {0x01, 0x2C}.
			byte[] result = new byte[2];
			int i2 = Utils.PDFUtils.IntParseFast(s);
			byte[] tmp = BitConverter.GetBytes(i2);
			Array.Copy(tmp, 0, result, 0, result.Length);
			Array.Reverse(result);
			return result;
		}
	}
}
