/*
 * Parses a ToUnicode CMap stream into lookups between font codes and Unicode text, in both
 * directions. The constructor decodes the stream and scans its tokens; the two keyword-led
 * sections fill explicit code/char pairs, code ranges mapped to consecutive characters, and codes
 * mapped to multi-character strings. Lookups search the explicit pairs first, then the ranges,
 * returning 0 or null when nothing matches. A null stream leaves all three collections null, so
 * every lookup reports "not found".
 */
using System.Collections.Generic;

internal class ToUnicodeCMap
{
	/// <summary>
	/// One explicit mapping between a single Unicode character and one font code.
	/// </summary>
	private struct CharCodePair
	{
		public char Source;

		public ushort Code;

		public CharCodePair(char source, ushort code)
		{
			Source = source;
			Code = code;
		}
	}

	/// <summary>
	/// Maps the codes CodeStart..CodeEnd onto the characters RangeStart..RangeEnd one to one, so
	/// both spans have the same length.
	/// </summary>
	private struct CodeRange
	{
		public char RangeStart;

		public char RangeEnd;

		public ushort CodeStart;

		public ushort CodeEnd;

		public CodeRange(char rangeStart, char rangeEnd, ushort codeStart, ushort codeEnd)
		{
			RangeStart = rangeStart;
			RangeEnd = rangeEnd;
			CodeStart = codeStart;
			CodeEnd = codeEnd;
		}
	}

	private static string RangeSectionKeyword = StringLookup.agku("", 63078);

	private static string CharSectionKeyword = StringLookup.agku("", 60365);

	private List<CharCodePair> _pairs;

	private List<CodeRange> _ranges;

	/// <summary>
	/// Created only when a destination longer than one character is read; it stays null otherwise.
	/// </summary>
	private Dictionary<ushort, string> _strings;

	internal ToUnicodeCMap(PdfStream stream)
	{
		if (stream != null)
		{
			// The filters are applied and the position reset before parsing, so the parser reads
			// decoded bytes from the start.
			stream.ApplyFilters();
			stream.GetStream().Position = 0L;
			_pairs = new List<CharCodePair>();
			_ranges = new List<CodeRange>();
			PdfParser parser = new PdfParser(stream.GetStream(), null, null, 256);
			Parse(parser);
		}
	}

	/// <summary>
	/// Pairs are scanned linearly before ranges, so an explicit pair overrides a range covering the
	/// same character. Example: a range starting at char 0x41 with CodeStart 0x20 maps char 0x43 to
	/// code 0x22.
	/// </summary>
	internal ushort GetCodeForChar(char c)
	{
		if (_ranges == null)
		{
			return 0;
		}
		int count = _pairs.Count;
		int i = 0;
		while (true)
		{
			if (i < count)
			{
				if (_pairs[i].Source == c)
				{
					return _pairs[i].Code;
				}
				i++;
				continue;
			}
			count = _ranges.Count;
			for (int j = 0; j < count; j++)
			{
				CodeRange range = _ranges[j];
				if (range.RangeStart <= c && c <= range.RangeEnd)
				{
					return (ushort)(range.CodeStart + c - range.RangeStart);
				}
			}
			return 0;
		}
	}

	/// <summary>
	/// The same search in the reverse direction: code 0x22 in that range gives char 0x41 + 2 =
	/// 0x43.
	/// </summary>
	internal char GetCharForCode(ushort code)
	{
		if (_ranges == null)
		{
			return '\0';
		}
		int count = _pairs.Count;
		int i = 0;
		while (true)
		{
			if (i < count)
			{
				if (_pairs[i].Code == code)
				{
					return _pairs[i].Source;
				}
				i++;
				continue;
			}
			count = _ranges.Count;
			for (int j = 0; j < count; j++)
			{
				CodeRange range = _ranges[j];
				if (range.CodeStart <= code && code <= range.CodeEnd)
				{
					return (char)(range.RangeStart + code - range.CodeStart);
				}
			}
			return '\0';
		}
	}

	internal string GetStringForCode(ushort code)
	{
		if (_strings == null)
		{
			return null;
		}
		string value;
		if (_strings.TryGetValue(code, out value))
		{
			return value;
		}
		return null;
	}

	/// <summary>
	/// Tokens other than the two section keywords are skipped; parsing ends only when the parser
	/// reports end of stream (-1).
	/// </summary>
	private void Parse(PdfParser parser)
	{
		parser.CurrentByte = parser.ReadByte();
		while (true)
		{
			if (PdfParser.IsWhitespace(parser.CurrentByte))
			{
				parser.SkipWhitespace();
			}
			if (parser.CurrentByte == -1)
			{
				return;
			}
			parser.ReadTokenWithLookahead();
			if (parser.BufferEquals(RangeSectionKeyword))
			{
				ParseRanges(parser);
			}
			else if (parser.BufferEquals(CharSectionKeyword))
			{
				ParseChars(parser);
			}
		}
	}

	/// <summary>
	/// Returns a one- or two-byte hex code as an int, or −1 when the current byte does not start a
	/// hex string or the code has any other length. Trailing whitespace is skipped, so the next
	/// token is ready.
	/// </summary>
	private int ReadCode(PdfParser parser)
	{
		if (parser.CurrentByte != 60)
		{
			return -1;
		}
		int length = parser.ReadHexIntoBuffer();
		if (PdfParser.IsWhitespace(parser.CurrentByte))
		{
			parser.SkipWhitespace();
		}
		if (length == 1)
		{
			return parser.BufferFirstByte();
		}
		if (length == 2)
		{
			return parser.BufferShort();
		}
		return -1;
	}

	/// <summary>
	/// A one-byte result returns that byte and a two-byte result returns a 16-bit value, while any
	/// longer even length becomes a Unicode string in text with 0 returned. Odd lengths return −1,
	/// which stops the calling section.
	/// </summary>
	private int ReadDestination(PdfParser parser, out string text)
	{
		text = null;
		while (true)
		{
			if (parser.CurrentByte != 60)
			{
				return -1;
			}
			int length = parser.ReadHexIntoBuffer();
			if (PdfParser.IsWhitespace(parser.CurrentByte))
			{
				parser.SkipWhitespace();
			}
			if (length == 1)
			{
				break;
			}
			if (length == 2)
			{
				return parser.BufferShort();
			}
			if (length % 2 != 0)
			{
				return -1;
			}
			text = parser.BufferUnicodeString();
			return 0;
		}
		return parser.BufferFirstByte();
	}

	private void ParseRanges(PdfParser parser)
	{
		if (PdfParser.IsWhitespace(parser.CurrentByte))
		{
			parser.SkipWhitespace();
		}
		while (true)
		{
			if (parser.CurrentByte == 101)
			{
				return;
			}
			// Each entry holds a start and an end code, then either a bracketed list with one
			// destination per consecutive code, or a single starting character for the whole span.
			int start = ReadCode(parser);
			if (start < 0)
			{
				return;
			}
			int end = ReadCode(parser);
			if (end < 0)
			{
				return;
			}
			if (parser.CurrentByte == 91)
			{
				parser.SkipWhitespace();
				while (true)
				{
					if (parser.CurrentByte == 93)
					{
						parser.SkipWhitespace();
						break;
					}
					string text;
					int value = ReadDestination(parser, out text);
					if (value < 0)
					{
						return;
					}
					if (text != null)
					{
						EnsureStrings();
						_strings[(ushort)start] = text;
					}
					else
					{
						_pairs.Add(new CharCodePair((char)value, (ushort)start));
					}
					// Destinations in the list are given to codes start, start+1, and so on, with
					// no check against end.
					start++;
				}
				continue;
			}
			int ch = ReadCode(parser);
			if (ch < 0)
			{
				return;
			}
			// Example: codes 0x10..0x14 with starting character 0x61 map to characters 0x61..0x65.
			_ranges.Add(new CodeRange((char)ch, (char)(ch + end - start), (ushort)start, (ushort)end));
		}
	}

	private void ParseChars(PdfParser parser)
	{
		if (PdfParser.IsWhitespace(parser.CurrentByte))
		{
			parser.SkipWhitespace();
		}
		while (true)
		{
			if (parser.CurrentByte == 101)
			{
				return;
			}
			// Each entry is a source code followed by one destination; any malformed entry ends
			// the whole section.
			int code = ReadCode(parser);
			if (code < 0)
			{
				return;
			}
			string text;
			int value = ReadDestination(parser, out text);
			if (value < 0)
			{
				return;
			}
			if (text != null)
			{
				EnsureStrings();
				_strings[(ushort)code] = text;
			}
			else
			{
				_pairs.Add(new CharCodePair((char)value, (ushort)code));
			}
		}
	}

	private void EnsureStrings()
	{
		if (_strings == null)
		{
			_strings = new Dictionary<ushort, string>();
		}
	}
}
