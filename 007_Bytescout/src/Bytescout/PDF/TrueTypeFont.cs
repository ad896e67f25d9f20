using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Text;

namespace Bytescout.PDF
{
	internal class TrueTypeFont : FontBackend
	{
		private ToUnicodeCMap _toUnicode;

		private PredefinedEncoding _encoding;

		private Dictionary<ushort, ushort> _widths;

		internal override string Name
		{
			get
			{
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
			return GetGlyphWidth(GetGlyphCode(c)) * fontSize / 1000f;
		}

		internal override float GetTextHeight(float fontSize)
		{
			Rectangle box = BoundingBox;
			float num = box.Height;
			if (num == 0f)
			{
				num = GetDescriptorHeight();
			}
			return num * fontSize / 1000f;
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
				width += GetCharWidth(text[i], fontSize);
			}
			return width;
		}

		internal override float MeasureWidth(PdfString text, float fontSize)
		{
			byte[] array = text.GetBytes();
			float width = 0f;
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
			for (int i = 0; i < array.Length - 1; i += 2)
			{
				ushort num = (ushort)(array[i] * 256 + array[i + 1]);
				char c = _toUnicode.GetCharForCode(num);
				if (c == '\0')
				{
					string str = _toUnicode.GetStringForCode(num);
					if (str == null)
					{
						c = _encoding.GetChar(num);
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
			for (int i = 0; i < widths.Count; i++)
			{
				PdfNumber first = widths[i] as PdfNumber;
				if (first == null)
				{
					continue;
				}
				IChainNode next = widths[i + 1];
				if (next is PdfNumber)
				{
					PdfNumber widthValue = widths[i + 2] as PdfNumber;
					if (widthValue != null)
					{
						ushort num = (ushort)widthValue.GetValue();
						ushort num2 = (ushort)first.GetValue();
						while (num2 <= (ushort)((PdfNumber)next).GetValue())
						{
							_widths.Add(num2, num);
							num2 = (ushort)(num2 + 1);
						}
					}
					i += 2;
					continue;
				}
				if (!(next is PdfArray))
				{
					continue;
				}
				ushort num3 = (ushort)first.GetValue();
				PdfArray list = (PdfArray)next;
				for (ushort num4 = 0; num4 < list.Count; num4 = (ushort)(num4 + 1))
				{
					PdfNumber value = list[num4] as PdfNumber;
					if (value != null)
					{
						_widths.Add((ushort)(num3 + num4), (ushort)value.GetValue());
					}
				}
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
			return 1000;
		}

		private int GetGlyphWidth(ushort code)
		{
			Dictionary<ushort, ushort> dictionary = GetWidths();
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
			reader.Position = 4;
			ushort num = (ushort)reader.ReadUInt16();
			_ = (ushort)reader.ReadUInt16();
			_ = (ushort)reader.ReadUInt16();
			_ = (ushort)reader.ReadUInt16();
			int num2 = -1;
			int num3 = -1;
			for (int i = 0; i < num; i++)
			{
				TableRecord record = new TableRecord();
				record.Read(reader);
				if (record.Tag == "head")
				{
					num2 = (int)record.Offset;
					num3 = (int)record.Length;
					break;
				}
			}
			CmapTable table = new CmapTable();
			table.Load(reader, num2, num3);
			return table;
		}
	}
	internal class OpaqueTable : FontTable
	{
		private byte[] _data;

		public override void Load(ByteTextReader reader, int offset, int length)
		{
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

		public static byte[] EncodeFormat4Subtable(CharMap map)
		{
			List<char> chars = map.Chars;
			chars.Sort();
			List<ushort> list = new List<ushort>();
			List<ushort> list2 = new List<ushort>();
			List<ushort> list3 = new List<ushort>();
			List<ushort> list4 = new List<ushort>();
			for (int i = 0; i < chars.Count; i++)
			{
				ushort num = (ushort)(map.GetGlyph(chars[i]) - chars[i] + 65536);
				list2.Add(chars[i]);
				list3.Add(num);
				list4.Add(0);
				int j = i;
				for (; j < chars.Count; j++)
				{
					if (j == chars.Count - 1 || chars[j] + 1 != chars[j + 1] || num != map.GetGlyph(chars[j + 1]) - chars[j + 1] + 65536)
					{
						break;
					}
				}
				i = j;
				list.Add(chars[i]);
			}
			list.Add(ushort.MaxValue);
			list2.Add(ushort.MaxValue);
			list3.Add(1);
			list4.Add(0);
			ushort num2 = (ushort)(list.Count * 2);
			ushort b = 0;
			ushort num3 = GetLargestPowerOfTwo((ushort)(num2 / 2), ref b);
			ushort num4 = (ushort)(2 * num3);
			ushort num5 = b;
			ushort num6 = (ushort)(num2 - num4);
			byte[] result;
			using (MemoryStream memoryStream = new MemoryStream())
			{
				memoryStream.Write(BigEndianConverter.GetBytesUInt16(num2), 0, 2);
				memoryStream.Write(BigEndianConverter.GetBytesUInt16(num4), 0, 2);
				memoryStream.Write(BigEndianConverter.GetBytesUInt16(num5), 0, 2);
				memoryStream.Write(BigEndianConverter.GetBytesUInt16(num6), 0, 2);
				for (int k = 0; k < list.Count; k++)
				{
					memoryStream.Write(BigEndianConverter.GetBytesUInt16(list[k]), 0, 2);
				}
				memoryStream.Write(BigEndianConverter.GetBytesUInt16(0), 0, 2);
				for (int l = 0; l < list2.Count; l++)
				{
					memoryStream.Write(BigEndianConverter.GetBytesUInt16(list2[l]), 0, 2);
				}
				for (int m = 0; m < list3.Count; m++)
				{
					memoryStream.Write(BigEndianConverter.GetBytesUInt16(list3[m]), 0, 2);
				}
				for (int n = 0; n < list4.Count; n++)
				{
					memoryStream.Write(BigEndianConverter.GetBytesUInt16(list4[n]), 0, 2);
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
			int num = _segCountX2 / 2;
			for (int i = 0; i < num; i++)
			{
				_endCodes.Add((ushort)reader.ReadUInt16());
			}
			_reservedPad = (ushort)reader.ReadUInt16();
			for (int j = 0; j < num; j++)
			{
				_startCodes.Add((ushort)reader.ReadUInt16());
			}
			for (int k = 0; k < num; k++)
			{
				_idDeltas.Add((ushort)reader.ReadUInt16());
			}
			for (int l = 0; l < num; l++)
			{
				_idRangeOffsets.Add((ushort)reader.ReadUInt16());
			}
			int num2 = 0;
			for (int m = 0; m < num - 1; m++)
			{
				if (_idRangeOffsets[m] != 0)
				{
					num2 += _endCodes[m] - _startCodes[m] + 1;
				}
			}
			for (int n = 0; n < num2; n++)
			{
				_glyphIds.Add((ushort)reader.ReadUInt16());
			}
		}

		public override ushort GetGlyphIndex(ushort code)
		{
			if (code == 65535)
			{
				return 0;
			}
			int num = _segCountX2 / 2;
			try
			{
				ushort num2 = FindSegment(code);
				if (_startCodes[num2] > code)
				{
					return 0;
				}
				ushort b = 0;
				if (_idRangeOffsets[num2] == 0)
				{
					b = (ushort)(code + _idDeltas[num2]);
				}
				else
				{
					int num3 = _idRangeOffsets[num2] + (code - _startCodes[num2]) * 2;
					int num4 = (num - num2) * 2;
					num3 -= num4;
					int index = num3 / 2;
					b = (ushort)(_glyphIds[index] + _idDeltas[num2]);
				}
				return b;
			}
			catch
			{
				return 0;
			}
		}

		private static ushort GetLargestPowerOfTwo(ushort value, ref ushort exponent)
		{
			ushort num = 1;
			ushort num2 = 0;
			while (num <= value)
			{
				num = (ushort)(num * 2);
				num2 = (ushort)(num2 + 1);
			}
			exponent = (ushort)(num2 - 1);
			return (ushort)(num / 2);
		}

		private ushort FindSegment(ushort code)
		{
			int num = _segCountX2 / 2;
			for (int i = 0; i < num; i++)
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

		public static byte[] EncodeFormat6Subtable(CharMap map)
		{
			MemoryStream memoryStream = new MemoryStream();
			List<char> chars = map.Chars;
			chars.Sort();
			ushort num = chars[0];
			memoryStream.Write(BigEndianConverter.GetBytesUInt16(num), 0, 2);
			ushort num2 = (ushort)(chars[chars.Count - 1] - chars[0] + 1);
			memoryStream.Write(BigEndianConverter.GetBytesUInt16(num2), 0, 2);
			ushort num3 = 0;
			for (int num4 = 0; num4 < num2; num4++)
			{
				if (num4 + num == chars[num3])
				{
					memoryStream.Write(BigEndianConverter.GetBytesUInt16(map.GetGlyph(chars[num3])), 0, 2);
					num3 = (ushort)(num3 + 1);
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

		public override void ReadHeader(ByteTextReader reader)
		{
			base.ReadHeader(reader);
			_firstCode = (ushort)reader.ReadUInt16();
			_entryCount = (ushort)reader.ReadUInt16();
			for (int num = 0; num < _entryCount; num++)
			{
				_glyphIds.Add((ushort)reader.ReadUInt16());
			}
		}

		public override ushort GetGlyphIndex(ushort code)
		{
			ushort num = GetIndex(code);
			if (num >= _entryCount)
			{
				return 0;
			}
			return _glyphIds[num];
		}

		private ushort GetIndex(ushort code)
		{
			if (code >= _firstCode)
			{
				return (ushort)(code - _firstCode);
			}
			return (ushort)(65535 - _firstCode + code);
		}
	}
}
