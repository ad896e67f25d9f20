/*
 * Reads TrueType font data for PDF text. TrueTypeFont measures text and converts between Unicode
 * characters and two-byte glyph codes using its PDF dictionary; the other classes parse and build
 * cmap subtables from raw font bytes. TrueTypeFont builds its ToUnicode map and fallback encoding
 * on the first code lookup and caches its parsed width table. FontTableReader finds the cmap
 * record in the table directory and passes its offset and length to CmapTable. CmapEncodingRecord
 * chooses a format 0, 4 or 6 subtable by peeking at the format field, and the format 4 and 6
 * classes can also encode a CharMap into big-endian subtable bytes.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Text;

namespace Bytescout.PDF
{
	internal class TrueTypeFont : FontBackend
	{
		/// <summary>
		/// Built by EnsureEncoding and stays null until the first glyph lookup or ToPlainText call.
		/// </summary>
		private ToUnicodeCMap _toUnicode;

		private PredefinedEncoding _encoding;

		/// <summary>
		/// Maps a glyph code to its width in thousandths of the font size. It is only assigned once
		/// a width array is found, so while that array is missing every call searches the
		/// dictionary again.
		/// </summary>
		private Dictionary<ushort, ushort> _widths;

		internal override string Name
		{
			get
			{
				// A missing entry, or one that is not a name, gives an empty string rather than
				// null.
				PdfName2 name = GetDictionary()[StringLookup.GetString("", 59241)] as PdfName2;
				if (name == null)
				{
					return "";
				}
				return name.GetValue();
			}
		}

		internal override bool IsBold => false;

		internal override bool IsItalic => false;

		internal override Rectangle BoundingBox => GetFontBoundingBox();

		internal TrueTypeFont(PdfDictionary2 dictionary)
			: base(dictionary)
		{
			GetDictionary().Tag = this;
		}

		internal override float GetCharWidth(char c, float fontSize)
		{
			// Widths are in thousandths of the font size: a width of 500 at size 12 gives 6.
			return GetGlyphWidth(GetGlyphCode(c)) * fontSize / 1000f;
		}

		internal override float GetTextHeight(float fontSize)
		{
			Rectangle box = BoundingBox;
			float height = box.Height;
			// GetFontBoundingBox returns an empty rectangle when any entry is missing, so a zero
			// height means the descriptor value is used instead.
			if (height == 0f)
			{
				height = GetDescriptorHeight();
			}
			return height * fontSize / 1000f;
		}

		internal override float MeasureWidth(string text, float fontSize)
		{
			if (string.IsNullOrEmpty(text))
			{
				return 0f;
			}
			float width = 0f;
			for (int i = 0; i < text.Length; i++)
			{
				// Every character goes through GetGlyphCode, so a character with no mapping is
				// measured with the width of code 0, or with the default width.
				width += GetCharWidth(text[i], fontSize);
			}
			return width;
		}

		internal override float MeasureWidth(PdfString text, float fontSize)
		{
			byte[] array = text.GetBytes();
			float width = 0f;
			// Reads big-endian byte pairs, and a trailing odd byte is ignored: bytes 0x01 0x02
			// give code 258. The result is scaled once, after the loop.
			for (int i = 0; i < array.Length - 1; i += 2)
			{
				ushort code = (ushort)(array[i] * 256 + array[i + 1]);
				width += GetGlyphWidth(code);
			}
			return width * fontSize / 1000f;
		}

		internal override void RegisterText(string text)
		{
		}

		internal override PdfString CreateGlyphString(string text)
		{
			if (string.IsNullOrEmpty(text))
			{
				return new PdfString(new byte[0], false);
			}
			// Two bytes per character, high byte first: code 258 is written as 1, 2. A character
			// with no mapping becomes 0x00 0x00.
			byte[] array = new byte[text.Length * 2];
			for (int i = 0; i < text.Length; i++)
			{
				ushort code = GetGlyphCode(text[i]);
				array[i * 2] = (byte)(code / 256);
				array[i * 2 + 1] = (byte)(code - array[i * 2] * 256);
			}
			return new PdfString(array, false);
		}

		internal override bool HasGlyph(char c)
		{
			// Both the ToUnicode map and the fallback encoding use code 0 to mean "no mapping".
			return GetGlyphCode(c) != 0;
		}

		internal override string ToPlainText(PdfString text)
		{
			if (text == null)
			{
				return "";
			}
			EnsureEncoding();
			byte[] array = text.GetBytes();
			StringBuilder builder = new StringBuilder(array.Length / 2 + 1);
			// For each code, lookups run in this order: one character from ToUnicode, then a
			// string from ToUnicode, then the fallback encoding. A code that resolves to '\0'
			// everywhere adds nothing.
			for (int i = 0; i < array.Length - 1; i += 2)
			{
				ushort code = (ushort)(array[i] * 256 + array[i + 1]);
				char c = _toUnicode.GetCharForCode(code);
				if (c == '\0')
				{
					string str = _toUnicode.GetStringForCode(code);
					if (str == null)
					{
						c = _encoding.GetChar(code);
						if (c != 0)
						{
							builder.Append(c);
						}
					}
					else
					{
						builder.Append(str);
					}
				}
				else
				{
					builder.Append(c);
				}
			}
			return builder.ToString();
		}

		internal override void Release()
		{
		}

		private float GetDescriptorHeight()
		{
			// A missing entry or a wrong type leaves a null that throws on the next access; the
			// catch turns this into 0.
			try
			{
				PdfArray array = GetDictionary()[StringLookup.GetString("", 61859)] as PdfArray;
				PdfDictionary2 font = array[0] as PdfDictionary2;
				PdfDictionary2 descriptor = font[StringLookup.GetString("", 63471)] as PdfDictionary2;
				PdfNumber value = descriptor[StringLookup.GetString("", 63460)] as PdfNumber;
				return (float)value.GetValue();
			}
			catch
			{
				return 0f;
			}
		}

		private Rectangle GetFontBoundingBox()
		{
			try
			{
				PdfArray array = GetDictionary()[StringLookup.GetString("", 59442)] as PdfArray;
				PdfDictionary2 font = array[0] as PdfDictionary2;
				PdfDictionary2 descriptor = font[StringLookup.GetString("", 57382)] as PdfDictionary2;
				PdfArray box = descriptor[StringLookup.GetString("", 57737)] as PdfArray;
				// The four numbers are copied, in order, into X, Y, Width and Height and truncated
				// to int.
				Rectangle rect = default(Rectangle);
				rect.X = (int)(box[0] as PdfNumber).GetValue();
				rect.Y = (int)(box[1] as PdfNumber).GetValue();
				rect.Width = (int)(box[2] as PdfNumber).GetValue();
				rect.Height = (int)(box[3] as PdfNumber).GetValue();
				return rect;
			}
			catch
			{
				Rectangle result = default(Rectangle);
				return result;
			}
		}

		private Dictionary<ushort, ushort> GetWidths()
		{
			if (_widths != null)
			{
				return _widths;
			}
			// Returns null without caching when any level of the path is missing.
			PdfArray array = GetDictionary()[StringLookup.GetString("", 58778)] as PdfArray;
			if (array == null)
			{
				return null;
			}
			PdfDictionary2 font = array[0] as PdfDictionary2;
			if (font == null)
			{
				return null;
			}
			PdfArray widths = font[StringLookup.GetString("", 62076)] as PdfArray;
			if (widths == null)
			{
				return null;
			}
			_widths = new Dictionary<ushort, ushort>();
			// Two entry forms are handled. "first last width" gives one width to each code in the
			// inclusive range, so 10 12 500 maps codes 10 to 12 to 500. "first [w1 w2]" gives
			// consecutive codes their own widths, so 20 [400 600] maps 20 to 400 and 21 to 600.
			for (int i = 0; i < widths.Count; i++)
			{
				PdfNumber first = widths[i] as PdfNumber;
				if (first == null)
				{
					// A non-number entry is skipped one position at a time.
					continue;
				}
				IChainNode next = widths[i + 1];
				if (next is PdfNumber)
				{
					PdfNumber widthValue = widths[i + 2] as PdfNumber;
					if (widthValue != null)
					{
						ushort width = (ushort)widthValue.GetValue();
						ushort code = (ushort)first.GetValue();
						while (code <= (ushort)((PdfNumber)next).GetValue())
						{
							// Dictionary.Add throws on a code that is already present, so
							// overlapping ranges make this call fail.
							_widths.Add(code, width);
							code = (ushort)(code + 1);
						}
					}
					// Moves past the last-code and width entries; the loop's increment then moves
					// to the next start code.
					i += 2;
					continue;
				}
				if (!(next is PdfArray))
				{
					continue;
				}
				ushort firstCode = (ushort)first.GetValue();
				PdfArray list = (PdfArray)next;
				for (ushort offset = 0; offset < list.Count; offset = (ushort)(offset + 1))
				{
					PdfNumber value = list[offset] as PdfNumber;
					if (value != null)
					{
						_widths.Add((ushort)(firstCode + offset), (ushort)value.GetValue());
					}
				}
				// Moves past the width array.
				i++;
			}
			return _widths;
		}

		private int GetDefaultWidth()
		{
			PdfNumber value = GetDictionary()[StringLookup.GetString("", 61115)] as PdfNumber;
			if (value != null)
			{
				return (int)value.GetValue();
			}
			// 1000 is used when the dictionary has no default-width number.
			return 1000;
		}

		private int GetGlyphWidth(ushort code)
		{
			Dictionary<ushort, ushort> dictionary = GetWidths();
			// The default is read from the dictionary on every call.
			int result = GetDefaultWidth();
			if (dictionary == null)
			{
				return result;
			}
			if (dictionary.ContainsKey(code))
			{
				return dictionary[code];
			}
			return result;
		}

		private void EnsureEncoding()
		{
			if (_toUnicode == null)
			{
				// The `_toUnicode` null check makes this body run only once. The fallback encoding
				// comes from an entry of the first dictionary in a nested array; if that path is
				// missing, an encoding built from null is used, so `_encoding` is never left null.
				_toUnicode = new ToUnicodeCMap(GetDictionary()[StringLookup.GetString("", 63597)] as PdfStream);
				PdfArray array = GetDictionary()[StringLookup.GetString("", 57531)] as PdfArray;
				if (array != null)
				{
					PdfDictionary2 font = array[0] as PdfDictionary2;
					if (font != null)
					{
						_encoding = new PredefinedEncoding(font[StringLookup.GetString("", 62988)]);
					}
				}
				if (_encoding == null)
				{
					_encoding = new PredefinedEncoding(null);
				}
			}
		}

		private ushort GetGlyphCode(char c)
		{
			EnsureEncoding();
			// A reverse ToUnicode lookup comes first, and 0 sends the character to the fallback
			// encoding.
			ushort code = _toUnicode.GetCodeForChar(c);
			if (code == 0)
			{
				code = _encoding.GetCode(c);
			}
			return code;
		}
	}
	internal static class FontTableReader
	{
		internal static bool IsValidTrueTypeHeader(byte[] data)
		{
			ByteTextReader reader = new ByteTextReader(data);
			uint version = (uint)reader.ReadUInt32();
			// Compares the first 32-bit value of the data against two accepted values.
			if (version == 65536 || version == 1953784678)
			{
				return true;
			}
			return false;
		}

		internal static bool IsOpenTypeHeader(byte[] data)
		{
			ByteTextReader reader = new ByteTextReader(data);
			if (reader.ReadUInt32() == 1330926671)
			{
				return true;
			}
			return false;
		}

		internal static CmapTable ReadCmapTable(ByteTextReader reader)
		{
			// Skips the 4-byte version and reads the table count; the next three 16-bit fields are
			// read only to advance past them. If no record is tagged "cmap", Load receives an
			// offset and length of -1.
			reader.Position = 4;
			ushort tableCount = (ushort)reader.ReadUInt16();
			_ = (ushort)reader.ReadUInt16();
			_ = (ushort)reader.ReadUInt16();
			_ = (ushort)reader.ReadUInt16();
			int tableOffset = -1;
			int tableLength = -1;
			for (int i = 0; i < tableCount; i++)
			{
				TableRecord record = new TableRecord();
				record.Read(reader);
				if (record.Tag == "cmap")
				{
					tableOffset = (int)record.Offset;
					tableLength = (int)record.Length;
					break;
				}
			}
			CmapTable table = new CmapTable();
			table.Load(reader, tableOffset, tableLength);
			return table;
		}
	}
	/// <summary>
	/// Keeps a table's raw bytes and returns them unchanged, whatever glyph list is passed to
	/// Serialize.
	/// </summary>
	internal class OpaqueTable : FontTable
	{
		private byte[] _data;

		public override void Load(ByteTextReader reader, int offset, int length)
		{
			// Rejects a negative length, an offset of 0, an offset past the data, and a range that
			// would run past the end.
			if (length < 0 || offset <= 0 || offset >= reader.Length || length > reader.Length - offset)
			{
				throw new Bytescout.PDF.PDFWrongFontFileException();
			}
			reader.Position = offset;
			_data = new byte[length];
			reader.ReadBytes(_data);
		}

		public override byte[] Serialize(ushort[] glyphs)
		{
			return _data;
		}
	}
	/// <summary>
	/// Reads the header fields shared by every subtable format. The base GetGlyphIndex maps every
	/// code to 0, which is also what subtables of unknown formats get.
	/// </summary>
	internal class CmapSubtable
	{
		private ushort _format;

		private ushort _length;

		private ushort _language;

		public virtual void ReadHeader(ByteTextReader reader)
		{
			_format = (ushort)reader.ReadUInt16();
			_length = (ushort)reader.ReadUInt16();
			_language = (ushort)reader.ReadUInt16();
		}

		public virtual ushort GetGlyphIndex(ushort code)
		{
			return 0;
		}
	}
	internal class CmapEncodingRecord
	{
		private ushort _platformId;

		private ushort _encodingId;

		private uint _offset;

		private CmapSubtable _subtable;

		public ushort PlatformId => _platformId;

		public ushort EncodingId => _encodingId;

		/// <summary>
		/// The subtable offset is relative to the cmap table start. The current position is saved,
		/// the format is peeked and the reader steps back 2 bytes so ReadHeader reads the format
		/// again, and the saved position is restored so the next record reads in sequence.
		/// </summary>
		public void ReadEncodingRecord(ByteTextReader reader, long tableOffset)
		{
			_platformId = (ushort)reader.ReadUInt16();
			_encodingId = (ushort)reader.ReadUInt16();
			_offset = (uint)reader.ReadUInt32();
			int position = reader.Position;
			reader.Position = (int)(tableOffset + _offset);
			_subtable = new CmapSubtable();
			int format = (ushort)reader.ReadUInt16();
			reader.Position -= 2;
			switch (format)
			{
			case 0:
				_subtable = new CmapFormat0();
				break;
			case 4:
				_subtable = new CmapFormat4();
				break;
			case 6:
				_subtable = new CmapFormat6();
				break;
			}
			if (_subtable != null)
			{
				_subtable.ReadHeader(reader);
			}
			reader.Position = position;
		}

		public ushort GetSubtableGlyphIndex(ushort code)
		{
			if (_subtable == null)
			{
				return 0;
			}
			return _subtable.GetGlyphIndex(code);
		}
	}
	internal class CmapFormat0 : CmapSubtable
	{
		/// <summary>
		/// One byte-sized glyph id for each code from 0 to 255.
		/// </summary>
		private readonly byte[] _glyphIds = new byte[256];

		public override void ReadHeader(ByteTextReader reader)
		{
			base.ReadHeader(reader);
			for (int i = 0; i < _glyphIds.Length; i++)
			{
				_glyphIds[i] = (byte)reader.ReadByte();
			}
		}

		public override ushort GetGlyphIndex(ushort code)
		{
			if (!IsInRange(code))
			{
				return 0;
			}
			return _glyphIds[code];
		}

		private bool IsInRange(ushort code)
		{
			return code < _glyphIds.Length;
		}
	}
	internal class CmapFormat4 : CmapSubtable
	{
		private ushort _segCountX2;

		private ushort _searchRange;

		private ushort _entrySelector;

		private ushort _rangeShift;

		private List<ushort> _endCodes = new List<ushort>();

		private ushort _reservedPad;

		private List<ushort> _startCodes = new List<ushort>();

		private List<ushort> _idDeltas = new List<ushort>();

		private List<ushort> _idRangeOffsets = new List<ushort>();

		private List<ushort> _glyphIds = new List<ushort>();

		/// <summary>
		/// Sorts the character list, then groups runs of consecutive characters that share the same
		/// glyph-minus-char delta. Example: 65 maps to 3 and 66 to 4, both with delta 65474, so
		/// they form segment 65..66; 68 maps to 9 with delta 65477 and forms segment 68..68. Every
		/// idRangeOffset is 0, so no glyph id array is written.
		/// </summary>
		public static byte[] EncodeFormat4Subtable(CharMap map)
		{
			List<char> chars = map.Chars;
			chars.Sort();
			List<ushort> endCodes = new List<ushort>();
			List<ushort> startCodes = new List<ushort>();
			List<ushort> idDeltas = new List<ushort>();
			List<ushort> idRangeOffsets = new List<ushort>();
			for (int i = 0; i < chars.Count; i++)
			{
				ushort delta = (ushort)(map.GetGlyph(chars[i]) - chars[i] + 65536);
				startCodes.Add(chars[i]);
				idDeltas.Add(delta);
				idRangeOffsets.Add(0);
				int j = i;
				for (; j < chars.Count; j++)
				{
					if (j == chars.Count - 1 || chars[j] + 1 != chars[j + 1] || delta != map.GetGlyph(chars[j + 1]) - chars[j + 1] + 65536)
					{
						break;
					}
				}
				i = j;
				endCodes.Add(chars[i]);
			}
			// The closing 0xFFFF segment with delta 1 maps 65535 to 0, because ushort arithmetic
			// wraps.
			endCodes.Add(ushort.MaxValue);
			startCodes.Add(ushort.MaxValue);
			idDeltas.Add(1);
			idRangeOffsets.Add(0);
			// For 3 segments: segCountX2 is 6, the largest power of two is 2 with exponent 1,
			// searchRange is 4 and rangeShift is 2.
			ushort segCountX2 = (ushort)(endCodes.Count * 2);
			ushort exponent = 0;
			ushort powerOfTwo = GetLargestPowerOfTwo((ushort)(segCountX2 / 2), ref exponent);
			ushort searchRange = (ushort)(2 * powerOfTwo);
			ushort entrySelector = exponent;
			ushort rangeShift = (ushort)(segCountX2 - searchRange);
			byte[] result;
			using (MemoryStream memoryStream = new MemoryStream())
			{
				// The output starts at segCountX2; no format, length or language fields are
				// written here.
				memoryStream.Write(BigEndianConverter.GetBytesUInt16(segCountX2), 0, 2);
				memoryStream.Write(BigEndianConverter.GetBytesUInt16(searchRange), 0, 2);
				memoryStream.Write(BigEndianConverter.GetBytesUInt16(entrySelector), 0, 2);
				memoryStream.Write(BigEndianConverter.GetBytesUInt16(rangeShift), 0, 2);
				for (int k = 0; k < endCodes.Count; k++)
				{
					memoryStream.Write(BigEndianConverter.GetBytesUInt16(endCodes[k]), 0, 2);
				}
				// The reserved pad word between the end codes and the start codes.
				memoryStream.Write(BigEndianConverter.GetBytesUInt16(0), 0, 2);
				for (int l = 0; l < startCodes.Count; l++)
				{
					memoryStream.Write(BigEndianConverter.GetBytesUInt16(startCodes[l]), 0, 2);
				}
				for (int m = 0; m < idDeltas.Count; m++)
				{
					memoryStream.Write(BigEndianConverter.GetBytesUInt16(idDeltas[m]), 0, 2);
				}
				for (int n = 0; n < idRangeOffsets.Count; n++)
				{
					memoryStream.Write(BigEndianConverter.GetBytesUInt16(idRangeOffsets[n]), 0, 2);
				}
				result = new byte[memoryStream.Length];
				memoryStream.Position = 0L;
				memoryStream.Read(result, 0, result.Length);
			}
			return result;
		}

		public override void ReadHeader(ByteTextReader reader)
		{
			base.ReadHeader(reader);
			_segCountX2 = (ushort)reader.ReadUInt16();
			_searchRange = (ushort)reader.ReadUInt16();
			_entrySelector = (ushort)reader.ReadUInt16();
			_rangeShift = (ushort)reader.ReadUInt16();
			// Arrays are read in order: end codes, pad, start codes, deltas, range offsets. The
			// glyph id count is the sum of the sizes of segments with a non-zero range offset, not
			// counting the last segment.
			int segCount = _segCountX2 / 2;
			for (int i = 0; i < segCount; i++)
			{
				_endCodes.Add((ushort)reader.ReadUInt16());
			}
			_reservedPad = (ushort)reader.ReadUInt16();
			for (int j = 0; j < segCount; j++)
			{
				_startCodes.Add((ushort)reader.ReadUInt16());
			}
			for (int k = 0; k < segCount; k++)
			{
				_idDeltas.Add((ushort)reader.ReadUInt16());
			}
			for (int l = 0; l < segCount; l++)
			{
				_idRangeOffsets.Add((ushort)reader.ReadUInt16());
			}
			int glyphIdCount = 0;
			for (int m = 0; m < segCount - 1; m++)
			{
				if (_idRangeOffsets[m] != 0)
				{
					glyphIdCount += _endCodes[m] - _startCodes[m] + 1;
				}
			}
			for (int n = 0; n < glyphIdCount; n++)
			{
				_glyphIds.Add((ushort)reader.ReadUInt16());
			}
		}

		public override ushort GetGlyphIndex(ushort code)
		{
			// 65535 maps to 0 directly.
			if (code == 65535)
			{
				return 0;
			}
			int segCount = _segCountX2 / 2;
			try
			{
				ushort segment = FindSegment(code);
				// FindSegment returns the first segment whose end code is at least the code, so a
				// start code above the code means the code falls in a gap.
				if (_startCodes[segment] > code)
				{
					return 0;
				}
				ushort glyph = 0;
				if (_idRangeOffsets[segment] == 0)
				{
					// The ushort cast wraps the sum: code 65 plus delta 65474 is 65539, which
					// becomes glyph 3.
					glyph = (ushort)(code + _idDeltas[segment]);
				}
				else
				{
					// The range offset is a byte offset from this segment's own range-offset slot.
					// Subtracting the bytes left in that array converts it into an offset into the
					// glyph id array. Example: 3 segments, segment 1, range offset 4, code one
					// past start: 4 + 2 - 4 = 2, which is index 1.
					int glyphOffset = _idRangeOffsets[segment] + (code - _startCodes[segment]) * 2;
					int bytesToGlyphIds = (segCount - segment) * 2;
					glyphOffset -= bytesToGlyphIds;
					int index = glyphOffset / 2;
					glyph = (ushort)(_glyphIds[index] + _idDeltas[segment]);
				}
				return glyph;
			}
			catch
			{
				return 0;
			}
		}

		/// <summary>
		/// Returns the largest power of two that is at most value, and sets exponent to its power.
		/// For value 5, power runs 1, 2, 4, 8 with count 3, giving exponent 2 and a result of 4.
		/// </summary>
		private static ushort GetLargestPowerOfTwo(ushort value, ref ushort exponent)
		{
			ushort power = 1;
			ushort count = 0;
			while (power <= value)
			{
				power = (ushort)(power * 2);
				count = (ushort)(count + 1);
			}
			exponent = (ushort)(count - 1);
			return (ushort)(power / 2);
		}

		/// <summary>
		/// A linear scan that throws when the code is above every end code; GetGlyphIndex catches
		/// this.
		/// </summary>
		private ushort FindSegment(ushort code)
		{
			int segCount = _segCountX2 / 2;
			for (int i = 0; i < segCount; i++)
			{
				if (_endCodes[i] >= code)
				{
					return (ushort)i;
				}
			}
			throw new Exception();
		}
	}
	internal class CmapFormat6 : CmapSubtable
	{
		private ushort _firstCode;

		private ushort _entryCount;

		private List<ushort> _glyphIds = new List<ushort>();

		/// <summary>
		/// The first code is the smallest character and the entry count spans up to the largest;
		/// gaps get glyph 0. Example: 97 maps to 5 and 99 maps to 7, which writes first code 97,
		/// count 3, then glyphs 5, 0, 7. An empty character list makes chars[0] throw.
		/// </summary>
		public static byte[] EncodeFormat6Subtable(CharMap map)
		{
			MemoryStream memoryStream = new MemoryStream();
			List<char> chars = map.Chars;
			chars.Sort();
			ushort firstCode = chars[0];
			memoryStream.Write(BigEndianConverter.GetBytesUInt16(firstCode), 0, 2);
			ushort entryCount = (ushort)(chars[chars.Count - 1] - chars[0] + 1);
			memoryStream.Write(BigEndianConverter.GetBytesUInt16(entryCount), 0, 2);
			ushort charIndex = 0;
			for (int offset = 0; offset < entryCount; offset++)
			{
				if (offset + firstCode == chars[charIndex])
				{
					memoryStream.Write(BigEndianConverter.GetBytesUInt16(map.GetGlyph(chars[charIndex])), 0, 2);
					charIndex = (ushort)(charIndex + 1);
				}
				else
				{
					memoryStream.Write(BigEndianConverter.GetBytesUInt16(0), 0, 2);
				}
			}
			byte[] array = new byte[memoryStream.Length];
			memoryStream.Position = 0L;
			memoryStream.Read(array, 0, array.Length);
			return array;
		}

		/// <summary>
		/// After the shared header come the first code, the entry count, and one glyph id per
		/// entry.
		/// </summary>
		public override void ReadHeader(ByteTextReader reader)
		{
			base.ReadHeader(reader);
			_firstCode = (ushort)reader.ReadUInt16();
			_entryCount = (ushort)reader.ReadUInt16();
			for (int i = 0; i < _entryCount; i++)
			{
				_glyphIds.Add((ushort)reader.ReadUInt16());
			}
		}

		public override ushort GetGlyphIndex(ushort code)
		{
			ushort index = GetIndex(code);
			if (index >= _entryCount)
			{
				return 0;
			}
			return _glyphIds[index];
		}

		private ushort GetIndex(ushort code)
		{
			if (code >= _firstCode)
			{
				return (ushort)(code - _firstCode);
			}
			// A code below the first code wraps to a large index: with first code 32, code 10
			// gives 65513. That index fails the entry-count check in GetGlyphIndex for any smaller
			// table and maps to 0.
			return (ushort)(65535 - _firstCode + code);
		}
	}
}
