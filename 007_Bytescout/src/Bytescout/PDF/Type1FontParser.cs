using System;
using System.Collections.Generic;
using System.Drawing;
using System.Text;

namespace Bytescout.PDF
{
	internal class Type1FontParser
	{
		private struct Subroutine
		{
			public int Offset;

			public int Length;

			public Subroutine(int b, int i)
			{
				Offset = b;
				Length = i;
			}
		}

		private int eexecStart;

		private int eexecLength;

		private string notice = "";

		private int lineThickness = 0;

		private Rectangle fontBBox = Rectangle.Empty;

		private string fontName;

		private List<KeyValuePair<ushort, string>> encoding = null;

		private Subroutine[] subroutines;

		private Dictionary<string, int> charStrings = null;

		internal string Notice
		{
			get
			{
				return notice;
			}
		}

		internal Rectangle FontBBox
		{
			get
			{
				return fontBBox;
			}
		}

		internal int LineThickness
		{
			get
			{
				return lineThickness;
			}
		}

		internal string FontName
		{
			get
			{
				return fontName;
			}
		}

		internal Type1FontParser(ByteTextReader b)
		{
			Parse(b);
		}

		internal List<KeyValuePair<ushort, string>> GetEncoding()
		{
			return encoding;
		}

		internal Dictionary<string, int> GetCharStrings()
		{
			return charStrings;
		}

		internal static bool IsValidHeader(byte[] b)
		{
			if (b[0] != 37 && b[0] != 128)
			{
				return false;
			}
			return true;
		}

		private void Parse(ByteTextReader b)
		{
			LocateEncryptedSection(b);
			ParseFontInfo(b);
			DecryptPrivateSection(b);
		}

		private void LocateEncryptedSection(ByteTextReader b)
		{
			int i = b.Length;
			b.Position = i;
			eexecLength = b.LastIndexOfRange(StringLookup.agku("ג࠰؅⁳", 58354));
			eexecStart = b.LastIndexOfRange(StringLookup.agku("ג࠰؅ⅳ", 58895));
			if (eexecLength <= 0 || eexecStart <= 0)
			{
				throw new PDFWrongFontFileException();
			}
			eexecStart += 7;
			eexecLength = eexecLength - eexecStart - 519;
		}

		private void ParseFontInfo(ByteTextReader b)
		{
			ParseNotice(b);
			ParseLineThickness(b);
			ParseFontBBox(b);
			ParseEncoding(b);
		}

		private void ParseNotice(ByteTextReader b)
		{
			int num = b.IndexOfRange(StringLookup.agku("⅗ࢁ⍍㉔", 61448), 0, eexecStart);
			if (num <= 0)
			{
				notice = StringLookup.agku("ֳࢱञ⁕⨶", 62405);
				return;
			}
			b.Position = num + 9;
			b.SkipWhitespace();
			if (b.PeekByte() != 40)
			{
				notice = StringLookup.agku("ֳࢱञ⁕⨶", 62405);
				return;
			}
			StringBuilder stringBuilder = new StringBuilder();
			b.Position++;
			while (b.PeekByte() != 41 && b.PeekByte() != -1 && b.PeekByte() != 0)
			{
				stringBuilder.Append((char)b.ReadByte());
			}
			notice = stringBuilder.ToString();
		}

		private void ParseLineThickness(ByteTextReader b)
		{
			int num = b.IndexOfRange(StringLookup.agku("࣏ᦦ⏱㉐", 58187), 0, eexecStart);
			if (num <= 0)
			{
				return;
			}
			b.Position = num + 12;
			b.SkipWhitespace();
			b.ReadToken();
			float num3 = (float)b.TokenSink.ParseDouble(out bool b2);
			lineThickness = (int)num3;
		}

		private void ParseFontBBox(ByteTextReader b)
		{
			int num = b.IndexOfRange(StringLookup.agku("⅛⁉ᶗ㉅", 60524), 0, eexecStart);
			if (num <= 0)
			{
				return;
			}
			b.Position = num + 9;
			b.SkipWhitespace();
			if (b.PeekByte() != 123 && b.PeekByte() != 91)
			{
				return;
			}
			b.Position++;
			b.ReadToken();
			int x = (int)b.TokenSink.ParseDouble(out bool b2);
			b.ReadToken();
			int y = (int)b.TokenSink.ParseDouble(out b2);
			b.ReadToken();
			int width = (int)b.TokenSink.ParseDouble(out b2);
			b.ReadToken();
			int height = (int)b.TokenSink.ParseDouble(out b2);
			fontBBox = new Rectangle(x, y, width, height);
		}

		private void ParseEncoding(ByteTextReader b)
		{
			int num = b.IndexOfRange(StringLookup.agku("⁝ᦦᜱ᯳", 63704), 0, eexecStart);
			if (num <= 0)
			{
				throw new PDFWrongFontFileException();
			}
			b.Position = num + 9;
			b.SkipWhitespace();
			b.ReadToken();
			ByteNumberSpan token = b.TokenSink;
			token.ParseInteger(out bool b2);
			if (!b2)
			{
				fontName = token.ToString();
				return;
			}
			b.ReadToken();
			int num2 = b.Position;
			b.ReadToken();
			if (token.MatchesText(StringLookup.agku("ג㌲ज᝸⁙", 57722)))
			{
				b.Position = num2;
			}
			else
			{
				while (true)
				{
					b.ReadToken();
					if (token.MatchesText(StringLookup.agku("ג㌲ज᝸⁙", 61977)))
					{
						break;
					}
					if (token.MatchesText(""))
					{
						throw new PDFWrongFontFileException();
					}
				}
				b.SkipWhitespace();
			}
			encoding = new List<KeyValuePair<ushort, string>>();
			while (true)
			{
				b.ReadToken();
				if (token.MatchesText(StringLookup.agku("ג᝺ज᝸⁙", 58050)))
				{
					return;
				}
				if (!token.MatchesText(StringLookup.agku("ג㌲ज᝸⁙", 57722)))
				{
					if (token.MatchesText(""))
					{
						throw new PDFWrongFontFileException();
					}
					continue;
				}
				b.SkipWhitespace();
				b.ReadToken();
				int num4 = token.ParseInteger(out bool b3);
				if (!b3)
				{
					throw new PDFWrongFontFileException();
				}
				b.SkipWhitespace();
				if (b.PeekByte() != 47)
				{
					throw new PDFWrongFontFileException();
				}
				b.Position++;
				b.ReadToken();
				string value = token.ToString();
				b.SkipWhitespace();
				b.ReadToken();
				if (!token.MatchesText(StringLookup.agku("ג⌱ज᝸⁛⁖ⴡ", 62435)))
				{
					throw new PDFWrongFontFileException();
				}
				b.SkipWhitespace();
				encoding.Add(new KeyValuePair<ushort, string>((ushort)num4, value));
			}
		}

		private void DecryptPrivateSection(ByteTextReader b)
		{
			b.Position = eexecStart;
			byte[] array;
			ushort key = 55665;
			if (b.PeekByte() != 128)
			{
				if (eexecLength < 8)
				{
					throw new PDFWrongFontFileException();
				}
				array = new byte[eexecLength - 8];
				for (int i = 0; i < 4; i++)
				{
					Decrypt(ReadHexByte(b), ref key);
				}
				int i2 = 0;
				while (b.Position <= eexecStart + eexecLength)
				{
					byte value = ReadHexByte(b);
					array[i2] = Decrypt(value, ref key);
					i2++;
				}
			}
			else
			{
				if (eexecLength < 6)
				{
					throw new PDFWrongFontFileException();
				}
				b.Position += 6;
				array = new byte[eexecLength - 6];
				for (int j = 0; j < array.Length; j++)
				{
					array[j] = Decrypt(b.ReadByte(), ref key);
				}
			}
			if (!ParseCharStrings(array))
			{
				throw new PDFWrongFontFileException();
			}
		}

		private bool ParseCharStrings(byte[] b)
		{
			ByteTextReader reader = new ByteTextReader(b);
			if (!SeekCharStrings(reader))
			{
				return false;
			}
			charStrings = new Dictionary<string, int>();
			while (true)
			{
				if (reader.PeekByte() != 47)
				{
					reader.ReadToken();
					if (reader.TokenSink.MatchesText(StringLookup.agku("ג⌱ज᝸⁙", 60850)))
					{
						return true;
					}
					return false;
				}
				reader.Position++;
				reader.ReadToken();
				string text = reader.TokenSink.ToString();
				reader.ReadToken();
				int num = reader.TokenSink.ParseInteger(out bool b2);
				if (!b2)
				{
					return false;
				}
				reader.ReadToken();
				if (!reader.TokenSink.MatchesText(StringLookup.agku("⤱᝺⁝⁖", 63528)) && !reader.TokenSink.MatchesText(StringLookup.agku("ג᝷ⅱ᙮", 60644)))
				{
					return false;
				}
				reader.Position++;
				int i2 = 0;
				ReadGlyphWidth(reader, num, ref i2);
				charStrings.Add(text, i2);
				reader.SkipWhitespace();
				reader.ReadToken();
				if (!reader.TokenSink.MatchesText(StringLookup.agku("ג᝷ⅱ᙮", 62449)) && !reader.TokenSink.MatchesText(StringLookup.agku("ג᝷ⅱ᙮", 62133)))
				{
					return false;
				}
				reader.SkipWhitespace();
			}
		}

		private bool ReadGlyphWidth(ByteTextReader b, int i, ref int k)
		{
			return ReadGlyphWidth(b, i, ref k, 0);
		}

		private bool ReadGlyphWidth(ByteTextReader b, int i, ref int k, int depth)
		{
			if (depth > 10)
			{
				throw new PDFWrongFontFileException();
			}
			ushort key = 4330;
			for (int i2 = 0; i2 < 4; i2++)
			{
				Decrypt(b.ReadByte(), ref key);
			}
			int num2 = 0;
			for (int num3 = 4; num3 < i; num3++)
			{
				byte b2 = Decrypt(b.ReadByte(), ref key);
				if (b2 >= 32)
				{
					num2 = DecodeNumber(b2, ref key, b, ref num3);
				}
				else if (b2 == 10)
				{
					int position = b.Position;
					if (subroutines == null)
					{
						ReadSubroutines(b);
					}
					if (num2 < 0 || num2 >= subroutines.Length)
					{
						throw new PDFWrongFontFileException();
					}
					Subroutine subroutine = subroutines[num2];
					b.Position = subroutine.Offset;
					if (ReadGlyphWidth(b, subroutine.Length, ref num2, depth + 1))
					{
						k = num2;
						b.Position = position;
						b.Position += i - num3;
						return true;
					}
					b.Position = position;
				}
				else if (b2 == 13)
				{
					b.Position += i - num3;
					k = num2;
					return true;
				}
			}
			return false;
		}

		private bool SeekCharStrings(ByteTextReader b)
		{
			b.Position = 0;
			int num2 = b.IndexOf(StringLookup.agku("ג⌲ᝡ″", 59134));
			if (num2 <= 0)
			{
				return false;
			}
			b.Position = num2 + 12;
			while (true)
			{
				b.ReadToken();
				if (b.TokenSink.MatchesText(StringLookup.agku("ג⁣ᝫ⁔⨴⨶", 62893)))
				{
					break;
				}
				if (b.TokenSink.MatchesText(""))
				{
					return false;
				}
			}
			b.SkipWhitespace();
			return true;
		}

		private int DecodeNumber(byte b, ref ushort i, ByteTextReader k, ref int o)
		{
			int num;
			if (b >= 32 && b <= 246)
			{
				num = b - 139;
			}
			else if (b >= 247 && b <= 250)
			{
				num = (b - 247) * 256 + 108 + Decrypt(k.ReadByte(), ref i);
				o++;
			}
			else if (b >= 251 && b <= 254)
			{
				num = -(b - 251) * 256 - 108 - Decrypt(k.ReadByte(), ref i);
				o++;
			}
			else
			{
				num = (Decrypt(k.ReadByte(), ref i) & 0xFF) << 24;
				num |= (Decrypt(k.ReadByte(), ref i) & 0xFF) << 16;
				num |= (Decrypt(k.ReadByte(), ref i) & 0xFF) << 8;
				num |= (Decrypt(k.ReadByte(), ref i) & 0xFF);
				o += 4;
			}
			return num;
		}

		private byte ReadHexByte(ByteTextReader b)
		{
			while (ByteTextReader.IsWhitespace(b.PeekByte()))
			{
				b.Position++;
			}
			byte b2 = (byte)b.ReadByte();
			if (!IsHexDigit(b2))
			{
				throw new PDFWrongFontFileException();
			}
			while (ByteTextReader.IsWhitespace(b.PeekByte()))
			{
				b.Position++;
			}
			byte b3 = (byte)b.ReadByte();
			if (!IsHexDigit(b3))
			{
				throw new PDFWrongFontFileException();
			}
			byte b4 = HexValue(b2);
			byte b5 = HexValue(b3);
			return (byte)(b4 * 16 + b5);
		}

		private byte Decrypt(int b, ref ushort i)
		{
			byte result = (byte)(b ^ (i >> 8));
			i = (ushort)((b + i) * 52845 + 22719);
			return result;
		}

		private byte HexValue(byte b)
		{
			if (b >= 48 && b <= 57)
			{
				return (byte)(b - 48);
			}
			if (b >= 97 && b <= 102)
			{
				return (byte)(b - 97 + 10);
			}
			if (b >= 65 && b <= 70)
			{
				return (byte)(b - 65 + 10);
			}
			return 0;
		}

		private bool IsHexDigit(byte b)
		{
			if (b >= 48 && b <= 57)
			{
				return true;
			}
			if (b >= 97 && b <= 102)
			{
				return true;
			}
			if (b >= 65 && b <= 70)
			{
				return true;
			}
			return false;
		}

		private void ReadSubroutines(ByteTextReader b)
		{
			b.Position = 0;
			int num = b.IndexOf(StringLookup.agku("྆ϴ᙮Ⅻ㉅", 60426));
			b.Position = num + 6;
			b.SkipWhitespace();
			ByteNumberSpan token = b.TokenSink;
			b.ReadToken();
			int num2 = token.ParseInteger(out bool b2);
			if (!b2 || num2 < 0 || num2 > b.Length)
			{
				throw new PDFWrongFontFileException();
			}
			b.ReadToken();
			if (!token.MatchesText(StringLookup.agku("ࣁऱ⁑⁉", 59311)))
			{
				throw new PDFWrongFontFileException();
			}
			b.SkipWhitespace();
			subroutines = new Subroutine[num2];
			for (int i = 0; i < num2; i++)
			{
				b.ReadToken();
				if (!token.MatchesText(StringLookup.agku("⅐ᅱ⁗", 59767)))
				{
					throw new PDFWrongFontFileException();
				}
				b.ReadToken();
				int num3 = token.ParseInteger(out b2);
				if (!b2 || num3 != i)
				{
					throw new PDFWrongFontFileException();
				}
				b.SkipWhitespace();
				b.ReadToken();
				int num4 = token.ParseInteger(out b2);
				if (!b2)
				{
					throw new PDFWrongFontFileException();
				}
				b.SkipWhitespace();
				b.ReadToken();
				b.SkipWhitespace();
				subroutines[i] = new Subroutine(b.Position, num4);
				b.Position += num4;
				b.ReadToken();
				b.SkipWhitespace();
			}
		}
	}
}
