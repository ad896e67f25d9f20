/*
 * Reads a CMap's text into a SortedByteMap of code bytes to output bytes, then decodes character
 * codes byte by byte against it. The constructor normalizes line breaks and parses the header
 * values and code space. It parses the bfrange, cidchar, cidrange and bfchar sections into the map
 * and then sorts it once; lookups depend on that sort, since the map uses binary search. ReadCode
 * keeps state across calls in pendingBytes, codeOffset and lastFirstByte, so the bytes of one
 * string must be fed in order through a single instance. Reverse lookups use the map's value
 * index, which is built on first use.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

internal class CMapParser
{
	/// <summary>
	/// Entries from all sections are appended here in parse order and sorted once at the end of the
	/// constructor.
	/// </summary>
	private SortedByteMap map = new SortedByteMap();

	/// <summary>
	/// Bytes per code, taken from the first codespacerange bound. It stays 0 when no code space is
	/// declared, and then ReadCode never completes a code.
	/// </summary>
	private int codeByteLength;

	/// <summary>
	/// Bytes of the current code, collected by ReadCode until codeByteLength is reached.
	/// </summary>
	private List<byte> pendingBytes = new List<byte>();

	/// <summary>
	/// Amount added to a code's first byte when the exact code is missing from the map; it is kept
	/// between calls so later codes reuse the shift.
	/// </summary>
	private int codeOffset;

	/// <summary>
	/// First byte of the last code that was resolved; a smaller first byte later resets codeOffset
	/// to 0.
	/// </summary>
	private int lastFirstByte;

	private string name;

	/// <summary>
	/// Digit read after /CMapType; the value 2 makes ReadCode return incomplete bytes instead of
	/// null.
	/// </summary>
	internal int cMapType;

	internal int CodeByteLength => codeByteLength;

	public string Name
	{
		get
		{
			return name;
		}
		set
		{
			name = value;
		}
	}

	public CMapParser(string cmap)
	{
		cmap = NormalizeLineBreaks(cmap);
		Parse(cmap);
		map.SortEntries();
	}

	/// <summary>
	/// Looks up a one-byte code and returns null when it is absent.
	/// </summary>
	public byte[] GetValueOfByte(byte code)
	{
		return map[new byte[1]
		{
			code
		}];
	}

	public byte[] GetValue(byte[] code)
	{
		return map[code];
	}

	/// <summary>
	/// Reverse lookup for a single output byte, searched as the two-byte value {0, value}; returns
	/// the key of one matching entry, or null.
	/// </summary>
	public byte[] GetCodeOfByte(byte value)
	{
		return map.FindKeyByValue(new byte[2]
		{
			0,
			value
		});
	}

	public byte[] GetCodeOfValue(byte[] value)
	{
		return map.FindKeyByValue(value);
	}

	/// <summary>
	/// Returns null until codeByteLength bytes are collected. Type 2 instead returns the lone byte
	/// as {0, code}, and the byte stays pending. A complete code is looked up as is, then with
	/// codeOffset added to its first byte. For one-byte codes only, the byte and codeOffset are
	/// then raised one step at a time up to 255. Example: the map holds only 0x05 and 0x03 arrives.
	/// 0x03 misses, so the loop tries 0x04 and then 0x05, returns its value and leaves codeOffset
	/// at 2 for the next code.
	/// </summary>
	public ByteBuffer ReadCode(byte code)
	{
		pendingBytes.Add(code);
		byte[] buffer;
		if (pendingBytes.Count != codeByteLength)
		{
			if (cMapType == 2)
			{
				buffer = new byte[2]
				{
					0,
					code
				};
				return new ByteBuffer(buffer, buffer.Length / 2);
			}
			return null;
		}
		buffer = map[pendingBytes.ToArray()];
		// firstByte keeps the unshifted byte, because pendingBytes[0] is changed below.
		byte firstByte = pendingBytes[0];
		if (buffer == null)
		{
			// A first byte lower than the last resolved one starts a new run, so the carried
			// offset is dropped.
			if (pendingBytes[0] < lastFirstByte)
			{
				codeOffset = 0;
				lastFirstByte = 0;
			}
			// The byte cast wraps, so 0xFE plus an offset of 3 becomes 0x01.
			pendingBytes[0] = (byte)(pendingBytes[0] + codeOffset);
			buffer = map[pendingBytes.ToArray()];
		}
		if (buffer != null)
		{
			lastFirstByte = firstByte;
		}
		while (buffer == null && pendingBytes.Count == 1 && codeOffset < 255)
		{
			codeOffset++;
			if (pendingBytes.Count == 1)
			{
				pendingBytes[0] = (byte)(pendingBytes[0] + 1);
			}
			buffer = map[pendingBytes.ToArray()];
		}
		if (buffer != null)
		{
			lastFirstByte = firstByte;
		}
		// When no entry is found, the raw code bytes are returned and the offset starts again from
		// 0.
		if (buffer == null)
		{
			codeOffset = 0;
			buffer = pendingBytes.ToArray();
		}
		pendingBytes.Clear();
		return new ByteBuffer(buffer, buffer.Length / 2);
	}

	/// <summary>
	/// Each section between the markers is split on whitespace and read as key/value token pairs. A
	/// space is added after each '&gt;' so glued tokens like &lt;01&gt;&lt;02&gt; come apart. The
	/// loop expects an even token count and a closing marker after each opening one.
	/// </summary>
	private void ParseCidChars(string text, string beginMarker, string endMarker)
	{
		int start = text.IndexOf(beginMarker);
		while (start > -1)
		{
			int end = text.IndexOf(endMarker, start);
			byte[] value = null;
			byte[] key = null;
			string[] tokens = text.Substring(start + beginMarker.Length, end - start - beginMarker.Length).Replace(">", "> ").Split(new char[4]
			{
				'\n',
				'\r',
				'\t',
				' '
			}, StringSplitOptions.RemoveEmptyEntries);
			for (int j = 0; j < tokens.Length; j += 2)
			{
				key = ParseHex(tokens[j]);
				value = ParseHex(tokens[j + 1]);
				map.Add(key, value);
			}
			start = text.IndexOf(beginMarker, end);
		}
	}

	/// <summary>
	/// Each section is read as triples: low, high, value. Every code from low through high is
	/// added, with the value raised by one per code. For example, &lt;10&gt; &lt;12&gt; 100 adds
	/// keys 10, 11 and 12 with the value and its next two successors. If low and high differ in
	/// length, or low is greater, only low is added.
	/// </summary>
	private void ParseCidRanges(string text, string beginMarker, string endMarker)
	{
		int start = text.IndexOf(beginMarker);
		while (start > -1)
		{
			int end = text.IndexOf(endMarker, start);
			byte[] key = null;
			byte[] low = null;
			byte[] high = null;
			byte[] value = null;
			string[] tokens = text.Substring(start + beginMarker.Length, end - start - beginMarker.Length).Replace(">", "> ").Split(new char[4]
			{
				'\n',
				'\r',
				'\t',
				' '
			}, StringSplitOptions.RemoveEmptyEntries);
			for (int j = 0; j < tokens.Length; j += 3)
			{
				low = ParseHex(tokens[j]);
				high = ParseHex(tokens[j + 1]);
				value = ParseHex(tokens[j + 2]);
				key = new byte[low.Length];
				Array.Copy(low, 0, key, 0, key.Length);
				map.Add(key, value);
				if (IsAscendingRange(low, high))
				{
					while (!BytesEqual(low, high))
					{
						low = Increment(low);
						key = new byte[low.Length];
						Array.Copy(low, 0, key, 0, key.Length);
						value = Increment(value);
						map.Add(key, value);
					}
				}
			}
			start = text.IndexOf(beginMarker, end);
		}
	}

	/// <summary>
	/// Scans each section character by character. In each entry the first hex token is low and the
	/// second is high; the next is either one value or, inside brackets, a list of values. A single
	/// value goes to low and is incremented for each following code up to high: &lt;20&gt;
	/// &lt;22&gt; &lt;0041&gt; maps 20, 21 and 22 to 0041, 0042 and 0043. low and high are then
	/// cleared for the next entry.
	/// </summary>
	private void ParseBfRanges(string text, string beginMarker, string endMarker)
	{
		int start = text.IndexOf(beginMarker);
		while (start > -1)
		{
			int end = text.IndexOf(endMarker, start);
			string section = text.Substring(start + beginMarker.Length, end - start - beginMarker.Length);
			bool inHex = false;
			bool inArray = false;
			StringBuilder stringBuilder = new StringBuilder(8);
			byte[] low = null;
			byte[] high = null;
			byte[] value = null;
			List<byte[]> arrayValues = new List<byte[]>();
			for (int i = 0; i < section.Length; i++)
			{
				if (section[i] == '<')
				{
					inHex = true;
				}
				else if (section[i] == '>')
				{
					inHex = false;
					if (low == null)
					{
						// The collected digits are wrapped in angle brackets so that ParseHex
						// takes its hex path.
						low = ParseHex("<" + stringBuilder.ToString() + ">");
					}
					else if (high == null)
					{
						high = ParseHex("<" + stringBuilder.ToString() + ">");
					}
					else if (inArray)
					{
						arrayValues.Add(ParseHex("<" + stringBuilder.ToString() + ">"));
					}
					else
					{
						value = ParseHex("<" + stringBuilder.ToString() + ">");
						map.Add(low, value);
						if (IsAscendingRange(low, high))
						{
							while (!BytesEqual(low, high))
							{
								low = Increment(low);
								value = Increment(value);
								map.Add(low, value);
							}
						}
						low = null;
						high = null;
						value = null;
					}
					stringBuilder = new StringBuilder(8);
				}
				else if (section[i] == '[')
				{
					inArray = true;
				}
				else if (section[i] == ']')
				{
					// Array values go to consecutive codes starting at low. Afterwards low must
					// equal high or be one past it; otherwise the exception stops parsing.
					inArray = false;
					for (int k = 0; k < arrayValues.Count; k++)
					{
						map.Add(low, arrayValues[k]);
						low = Increment(low);
					}
					if (!BytesEqual(low, high) && !BytesEqual(low, Increment(high)))
					{
						throw new Exception();
					}
					low = null;
					high = null;
					value = null;
					arrayValues.Clear();
				}
				else if (inHex)
				{
					stringBuilder.Append(section[i]);
				}
			}
			start = text.IndexOf(beginMarker, end);
		}
	}

	/// <summary>
	/// Parses in a fixed order: the Ordering name, CMapType, the code space, then the bfrange,
	/// cidchar, cidrange and bfchar sections. Entries from later sections are appended beside
	/// earlier ones, not merged, so a code defined twice has two entries.
	/// </summary>
	private void Parse(string cmap)
	{
		int orderingIndex = cmap.IndexOf("/Ordering");
		if (orderingIndex > -1)
		{
			// Skips the nine characters of /Ordering and takes the text between the next
			// parentheses as the name.
			orderingIndex = cmap.IndexOf('(', orderingIndex + 9);
			int closeIndex = cmap.IndexOf(')', orderingIndex);
			Name = cmap.Substring(orderingIndex + 1, closeIndex - orderingIndex - 1);
		}
		int typeIndex = cmap.IndexOf("/CMapType");
		if (typeIndex > -1)
		{
			// The type digit is expected one character after /CMapType; a '(' or a line break
			// there moves the read one character further. int.Parse throws if that character is
			// not a digit.
			char c = cmap[typeIndex + 10];
			string text = c.ToString();
			if (text == "(" || text == "\n")
			{
				c = cmap[typeIndex + 11];
				text = c.ToString();
			}
			cMapType = int.Parse(text);
		}
		List<string> list = new List<string>();
		int rangeStart = cmap.IndexOf("begincodespacerange");
		if (rangeStart > -1)
		{
			int rangeEnd = cmap.IndexOf("endcodespacerange");
			// Finds the token just before begincodespacerange; int.Parse throws if it is not an
			// integer.
			int countStart = cmap.LastIndexOfAny(new char[2]
			{
				'\n',
				' '
			}, rangeStart - 2) + 1;
			int.Parse(cmap.Substring(countStart, rangeStart - countStart - 1));
			string rangeText = cmap.Substring(rangeStart, rangeEnd - rangeStart);
			bool inHex = false;
			StringBuilder stringBuilder = new StringBuilder(8);
			// Collects the text of every <...> token in the code space. Only the first token sets
			// codeByteLength, so <0000> gives 2 bytes.
			for (int j = 0; j < rangeText.Length; j++)
			{
				if (rangeText[j] == '<')
				{
					inHex = true;
				}
				else if (rangeText[j] == '>')
				{
					inHex = false;
					list.Add(stringBuilder.ToString());
					stringBuilder = new StringBuilder(8);
				}
				else if (inHex)
				{
					stringBuilder.Append(rangeText[j]);
				}
			}
			if (list.Count > 0)
			{
				codeByteLength = ParseHex("<" + list[0] + ">").Length;
			}
		}
		ParseBfRanges(cmap, "beginbfrange", "endbfrange");
		ParseCidChars(cmap, "begincidchar", "endcidchar");
		ParseCidRanges(cmap, "begincidrange", "endcidrange");
		// bfchar sections alternate key and value tokens; a section with no closing marker ends
		// the scan.
		int charStart = cmap.IndexOf("beginbfchar");
		while (charStart > -1)
		{
			int charEnd = cmap.IndexOf("endbfchar", charStart);
			if (charEnd == -1)
			{
				break;
			}
			string charText = cmap.Substring(charStart, charEnd - charStart);
			bool inHex = false;
			StringBuilder stringBuilder2 = new StringBuilder(8);
			byte[] key = null;
			for (int l = 0; l < charText.Length; l++)
			{
				if (charText[l] == '<')
				{
					inHex = true;
				}
				else if (charText[l] == '>')
				{
					inHex = false;
					if (key == null)
					{
						key = ParseHex("<" + stringBuilder2.ToString() + ">");
					}
					else
					{
						map.Add(key, ParseHex("<" + stringBuilder2.ToString() + ">"));
						key = null;
					}
					stringBuilder2 = new StringBuilder(8);
				}
				else if (inHex)
				{
					stringBuilder2.Append(charText[l]);
				}
			}
			charStart = cmap.IndexOf("beginbfchar", charEnd);
		}
	}

	/// <summary>
	/// Converts every line break to \r\n and moves bfchar and endcmap keywords that touch a token
	/// or a space onto their own lines. A '&gt;' that starts a line is pulled back onto the end of
	/// the previous token. The last step normalizes the breaks again, because the replacements
	/// insert bare \n.
	/// </summary>
	private string NormalizeLineBreaks(string text)
	{
		text = text.Replace("\r\n", "\n").Replace("\r", "\n").Replace("\n", "\r\n");
		text = text.Replace("beginbfchar<", "beginbfchar\n<");
		text = text.Replace(">endbfchar", ">\nendbfchar");
		text = text.Replace(">endcmap", ">\nendcmap");
		text = text.Replace("endcmap ", "endcmap\n");
		text = text.Replace(" endcmap", "\nendcmap");
		text = text.Replace(" endbfchar", "\nendbfchar");
		text = text.Replace("\r\n> <", "> <");
		text = text.Replace("\r\n><", ">\r\n<");
		text = text.Replace("\r\n>\r\n", ">\r\n");
		text = text.Replace("\r\n>\n", ">\r\n");
		text = text.Replace("\r\n> \r\n", ">\r\n");
		text = text.Replace("\r\n", "\n").Replace("\r", "\n").Replace("\n", "\r\n");
		return text;
	}

	private bool BytesEqual(byte[] first, byte[] second)
	{
		int firstLength = first.Length;
		int secondLength = second.Length;
		if (firstLength != secondLength)
		{
			return false;
		}
		for (int i = 0; i < first.Length; i++)
		{
			if (first[i] == second[i])
			{
				continue;
			}
			return false;
		}
		return true;
	}

	/// <summary>
	/// Compares equal-length arrays from the first byte on and returns true when low is not greater
	/// than high. Equal arrays count as ascending; arrays of different lengths never do.
	/// </summary>
	private bool IsAscendingRange(byte[] low, byte[] high)
	{
		if (low.Length != high.Length)
		{
			return false;
		}
		for (int i = 0; i < low.Length; i++)
		{
			if (low[i] != high[i])
			{
				return low[i] < high[i];
			}
		}
		return true;
	}

	/// <summary>
	/// Returns a new array holding source plus one, big-endian, with carry: 00 FF becomes 01 00,
	/// and FF FF wraps to 00 00 without growing. The input is left unchanged, so keys already added
	/// to the map are not altered.
	/// </summary>
	private byte[] Increment(byte[] source)
	{
		byte[] array = new byte[source.Length];
		Array.Copy(source, 0, array, 0, array.Length);
		bool carry = true;
		for (int i = array.Length - 1; i >= 0; i--)
		{
			if (!carry)
			{
				break;
			}
			carry = (array[i] + 1 == 256);
			array[i] = (byte)((array[i] + 1) & 0xFF);
		}
		return array;
	}

	/// <summary>
	/// Text that does not start with '&lt;' goes through ImageKinds.aevq, and bytes are taken from
	/// BitConverter.GetBytes of the result and reversed. One byte is kept when the text is a single
	/// character, two otherwise. Hex text has its spaces removed, passes through ImageKinds.afbj
	/// and is read two digits at a time. A trailing odd digit becomes its own byte, '&gt;&lt;'
	/// pairs are skipped, and pairs that byte.Parse rejects are dropped silently.
	/// </summary>
	private byte[] ParseHex(string text)
	{
		text = text.Trim();
		if (!ImageKinds.aexh(text, '<'))
		{
			byte[] array = (text.Length <= 1) ? new byte[1] : new byte[2];
			Array.Copy(BitConverter.GetBytes(ImageKinds.aevq(text)), 0, array, 0, array.Length);
			Array.Reverse(array);
			return array;
		}
		List<byte> list = new List<byte>();
		text = text.Replace(" ", "");
		text = ImageKinds.afbj(text);
		for (int i = 0; i < text.Length; i += 2)
		{
			try
			{
				int length = 2;
				if (i + 2 > text.Length)
				{
					length = 1;
				}
				string pair = text.Substring(i, length);
				if (length == 2 && pair[0] == '>' && pair[1] == '<')
				{
					continue;
				}
				list.Add(byte.Parse(text.Substring(i, length), NumberStyles.AllowHexSpecifier));
			}
			catch
			{
			}
		}
		return list.ToArray();
	}
}
