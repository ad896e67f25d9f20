/*
 * Reads a font program from a ByteTextReader and extracts header values and per-glyph widths.
 * Construction runs Parse. Parse first finds the bounds of the encrypted section by searching
 * backwards for two marker strings. It then scans the clear text before that section for the
 * notice, thickness, bounding box and either an encoding table or a name. Finally it decrypts the
 * section and walks its glyph entries, decoding each glyph program with its own key. Malformed
 * structure raises PDFWrongFontFileException.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Text;

namespace Bytescout.PDF
{
	internal class Type1FontParser
	{
		/// <summary>
		/// Locates one subroutine's encrypted bytes inside the decrypted buffer. Offset is the
		/// first byte after the separator, and Length is the byte count declared before it.
		/// </summary>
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

		/// <summary>
		/// Position where the encrypted section begins, 7 bytes past the last match of its marker.
		/// It is also the upper bound for every clear-text key search.
		/// </summary>
		private int eexecStart;

		/// <summary>
		/// First holds the position of the closing marker, then the section length derived from it.
		/// </summary>
		private int eexecLength;

		private string notice = "";

		private int lineThickness = 0;

		private Rectangle fontBBox = Rectangle.Empty;

		private string fontName;

		/// <summary>
		/// Stays null when the font gives a name instead of an array. Otherwise it holds one entry
		/// per code/name pair in file order, with duplicates kept.
		/// </summary>
		private List<KeyValuePair<ushort, string>> encoding = null;

		/// <summary>
		/// Null until the first glyph program calls a subroutine. ReadSubroutines fills it once,
		/// and every later glyph reuses it.
		/// </summary>
		private Subroutine[] subroutines;

		/// <summary>
		/// Maps each glyph name to its width; Add throws on a repeated name.
		/// </summary>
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

		/// <summary>
		/// Accepts data whose first byte is '%' (37) or 128. An empty array throws
		/// IndexOutOfRangeException, because b[0] is read unchecked.
		/// </summary>
		internal static bool IsValidHeader(byte[] b)
		{
			if (b[0] != 37 && b[0] != 128)
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Both later steps rely on eexecStart and eexecLength, so LocateEncryptedSection must run
		/// first.
		/// </summary>
		private void Parse(ByteTextReader b)
		{
			LocateEncryptedSection(b);
			ParseFontInfo(b);
			DecryptPrivateSection(b);
		}

		private void LocateEncryptedSection(ByteTextReader b)
		{
			// Places the reader at the end of the data before both LastIndexOfRange searches.
			int i = b.Length;
			b.Position = i;
			eexecLength = b.LastIndexOfRange(StringLookup.agku("ג࠰؅⁳", 58354));
			eexecStart = b.LastIndexOfRange(StringLookup.agku("ג࠰؅ⅳ", 58895));
			// A match at index 0 is treated the same as no match.
			if (eexecLength <= 0 || eexecStart <= 0)
			{
				throw new PDFWrongFontFileException();
			}
			eexecStart += 7;
			// Example: markers at 100 and 1200 give eexecStart 107 and eexecLength 1200 - 107 -
			// 519 = 574.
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
			// Only the clear-text range [0, eexecStart) is searched. A missing key, or a value not
			// starting with '(', leaves a fixed fallback string.
			int keyIndex = b.IndexOfRange(StringLookup.agku("⅗ࢁ⍍㉔", 61448), 0, eexecStart);
			if (keyIndex <= 0)
			{
				notice = StringLookup.agku("ֳࢱञ⁕⨶", 62405);
				return;
			}
			b.Position = keyIndex + 9;
			b.SkipWhitespace();
			if (b.PeekByte() != 40)
			{
				notice = StringLookup.agku("ֳࢱञ⁕⨶", 62405);
				return;
			}
			StringBuilder stringBuilder = new StringBuilder();
			// Skips the '(' and copies bytes one per char until ')', end of data (-1) or a zero
			// byte.
			b.Position++;
			while (b.PeekByte() != 41 && b.PeekByte() != -1 && b.PeekByte() != 0)
			{
				stringBuilder.Append((char)b.ReadByte());
			}
			notice = stringBuilder.ToString();
		}

		private void ParseLineThickness(ByteTextReader b)
		{
			int keyIndex = b.IndexOfRange(StringLookup.agku("࣏ᦦ⏱㉐", 58187), 0, eexecStart);
			if (keyIndex <= 0)
			{
				return;
			}
			b.Position = keyIndex + 12;
			b.SkipWhitespace();
			b.ReadToken();
			float thickness = (float)b.TokenSink.ParseDouble(out bool parsed);
			// Truncates toward zero, so 12.7 gives 12 and -0.5 gives 0.
			lineThickness = (int)thickness;
		}

		private void ParseFontBBox(ByteTextReader b)
		{
			int keyIndex = b.IndexOfRange(StringLookup.agku("⅛⁉ᶗ㉅", 60524), 0, eexecStart);
			if (keyIndex <= 0)
			{
				return;
			}
			b.Position = keyIndex + 9;
			b.SkipWhitespace();
			// Accepts '{' or '[' before the four numbers; anything else leaves fontBBox as
			// Rectangle.Empty.
			if (b.PeekByte() != 123 && b.PeekByte() != 91)
			{
				return;
			}
			b.Position++;
			b.ReadToken();
			int x = (int)b.TokenSink.ParseDouble(out bool parsed);
			b.ReadToken();
			int y = (int)b.TokenSink.ParseDouble(out parsed);
			b.ReadToken();
			int width = (int)b.TokenSink.ParseDouble(out parsed);
			b.ReadToken();
			int height = (int)b.TokenSink.ParseDouble(out parsed);
			// The four numbers go into X, Y, Width and Height in file order, each truncated to
			// int.
			fontBBox = new Rectangle(x, y, width, height);
		}

		private void ParseEncoding(ByteTextReader b)
		{
			int keyIndex = b.IndexOfRange(StringLookup.agku("⁝ᦦᜱ᯳", 63704), 0, eexecStart);
			if (keyIndex <= 0)
			{
				throw new PDFWrongFontFileException();
			}
			b.Position = keyIndex + 9;
			b.SkipWhitespace();
			b.ReadToken();
			ByteNumberSpan token = b.TokenSink;
			token.ParseInteger(out bool isNumber);
			// A non-numeric token is kept as fontName and leaves encoding null.
			if (!isNumber)
			{
				fontName = token.ToString();
				return;
			}
			// Skips one token, saves the position and reads the next. If that token already
			// matches the entry keyword, the reader rewinds so the entry loop reads it again.
			// Otherwise tokens are skipped until the keyword appears, and an empty token fails.
			b.ReadToken();
			int savedPosition = b.Position;
			b.ReadToken();
			if (token.MatchesText(StringLookup.agku("ג㌲ज᝸⁙", 57722)))
			{
				b.Position = savedPosition;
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
			// Each entry is read as a keyword, an integer code, '/' plus a glyph name, and a
			// closing keyword. Other tokens are skipped, and the terminating keyword returns.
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
				int code = token.ParseInteger(out bool parsed);
				if (!parsed)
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
				// The cast to ushort wraps codes outside 0..65535, so -1 becomes 65535.
				encoding.Add(new KeyValuePair<ushort, string>((ushort)code, value));
			}
		}

		private void DecryptPrivateSection(ByteTextReader b)
		{
			b.Position = eexecStart;
			byte[] array;
			// The key is passed by ref, so each byte's output depends on every byte before it.
			ushort key = 55665;
			// Any first byte other than 128 means hex text. Digit pairs are decoded, and the first
			// four decrypted bytes only advance the key. With 128, six bytes are skipped and the
			// rest decrypts byte for byte.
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
				int index = 0;
				while (b.Position <= eexecStart + eexecLength)
				{
					byte value = ReadHexByte(b);
					array[index] = Decrypt(value, ref key);
					index++;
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

		/// <summary>
		/// Each entry is a '/' name, a byte count, a keyword, one separator byte, that many
		/// encrypted bytes, and a closing keyword. The method returns true only when a token not
		/// starting with '/' matches the end keyword.
		/// </summary>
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
				string glyphName = reader.TokenSink.ToString();
				reader.ReadToken();
				int length = reader.TokenSink.ParseInteger(out bool parsed);
				if (!parsed)
				{
					return false;
				}
				reader.ReadToken();
				if (!reader.TokenSink.MatchesText(StringLookup.agku("⤱᝺⁝⁖", 63528)) && !reader.TokenSink.MatchesText(StringLookup.agku("ג᝷ⅱ᙮", 60644)))
				{
					return false;
				}
				// Skips the separator so the reader sits on the first encrypted byte.
				reader.Position++;
				int width = 0;
				// A glyph whose program yields no width is stored with 0.
				ReadGlyphWidth(reader, length, ref width);
				charStrings.Add(glyphName, width);
				reader.SkipWhitespace();
				reader.ReadToken();
				if (!reader.TokenSink.MatchesText(StringLookup.agku("ג᝷ⅱ᙮", 62449)) && !reader.TokenSink.MatchesText(StringLookup.agku("ג᝷ⅱ᙮", 62133)))
				{
					return false;
				}
				reader.SkipWhitespace();
			}
		}

		private bool ReadGlyphWidth(ByteTextReader b, int length, ref int width)
		{
			return ReadGlyphWidth(b, length, ref width, 0);
		}

		/// <summary>
		/// Decrypts a program of length bytes with a fresh key and keeps the last decoded number.
		/// Code 13 returns that number as the width. Code 10 uses it as a subroutine index and
		/// recurses, and a width found there ends this call too. Other codes below 32 are skipped.
		/// </summary>
		private bool ReadGlyphWidth(ByteTextReader b, int length, ref int width, int depth)
		{
			// Limits subroutine nesting to ten levels.
			if (depth > 10)
			{
				throw new PDFWrongFontFileException();
			}
			ushort key = 4330;
			// The first four decrypted bytes are discarded, so the loop starts at offset 4.
			for (int i2 = 0; i2 < 4; i2++)
			{
				Decrypt(b.ReadByte(), ref key);
			}
			int number = 0;
			for (int offset = 4; offset < length; offset++)
			{
				byte code = Decrypt(b.ReadByte(), ref key);
				if (code >= 32)
				{
					number = DecodeNumber(code, ref key, b, ref offset);
				}
				else if (code == 10)
				{
					// Saved because loading the table and recursing both move the reader.
					int position = b.Position;
					if (subroutines == null)
					{
						ReadSubroutines(b);
					}
					if (number < 0 || number >= subroutines.Length)
					{
						throw new PDFWrongFontFileException();
					}
					Subroutine subroutine = subroutines[number];
					b.Position = subroutine.Offset;
					if (ReadGlyphWidth(b, subroutine.Length, ref number, depth + 1))
					{
						width = number;
						b.Position = position;
						b.Position += length - offset;
						return true;
					}
					b.Position = position;
				}
				else if (code == 13)
				{
					// Example: length 20 with code 13 at offset 9 moves the reader 11 bytes
					// forward.
					b.Position += length - offset;
					width = number;
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Finds the key in the decrypted buffer and skips 12 bytes past it. It then reads tokens
		/// up to the marker keyword, leaving the reader on the first entry. A match at 0 or an
		/// empty token returns false.
		/// </summary>
		private bool SeekCharStrings(ByteTextReader b)
		{
			b.Position = 0;
			int keyIndex = b.IndexOf(StringLookup.agku("ג⌲ᝡ″", 59134));
			if (keyIndex <= 0)
			{
				return false;
			}
			b.Position = keyIndex + 12;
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

		/// <summary>
		/// Examples: 139 gives 0, 247 followed by decrypted 10 gives 118, and 251 followed by 10
		/// gives -118. 255 reads four more bytes as a big-endian 32-bit value. offset grows by the
		/// extra bytes so the caller's loop stays aligned.
		/// </summary>
		private int DecodeNumber(byte b, ref ushort key, ByteTextReader reader, ref int offset)
		{
			int value;
			if (b >= 32 && b <= 246)
			{
				value = b - 139;
			}
			else if (b >= 247 && b <= 250)
			{
				value = (b - 247) * 256 + 108 + Decrypt(reader.ReadByte(), ref key);
				offset++;
			}
			else if (b >= 251 && b <= 254)
			{
				value = -(b - 251) * 256 - 108 - Decrypt(reader.ReadByte(), ref key);
				offset++;
			}
			else
			{
				value = (Decrypt(reader.ReadByte(), ref key) & 0xFF) << 24;
				value |= (Decrypt(reader.ReadByte(), ref key) & 0xFF) << 16;
				value |= (Decrypt(reader.ReadByte(), ref key) & 0xFF) << 8;
				value |= (Decrypt(reader.ReadByte(), ref key) & 0xFF);
				offset += 4;
			}
			return value;
		}

		private byte ReadHexByte(ByteTextReader b)
		{
			// Whitespace may precede each digit, including between the two. For example, '4' then
			// 'F' gives 4*16+15 = 79.
			while (ByteTextReader.IsWhitespace(b.PeekByte()))
			{
				b.Position++;
			}
			byte high = (byte)b.ReadByte();
			if (!IsHexDigit(high))
			{
				throw new PDFWrongFontFileException();
			}
			while (ByteTextReader.IsWhitespace(b.PeekByte()))
			{
				b.Position++;
			}
			byte low = (byte)b.ReadByte();
			if (!IsHexDigit(low))
			{
				throw new PDFWrongFontFileException();
			}
			byte highValue = HexValue(high);
			byte lowValue = HexValue(low);
			return (byte)(highValue * 16 + lowValue);
		}

		private byte Decrypt(int b, ref ushort key)
		{
			// Output is the input XORed with the key's high byte. The key advances from the
			// encrypted input byte, and the ushort cast keeps only the low 16 bits.
			byte result = (byte)(b ^ (key >> 8));
			key = (ushort)((b + key) * 52845 + 22719);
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
			// Returns 0 for non-hex bytes; ReadHexByte checks IsHexDigit before calling this.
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

		/// <summary>
		/// Searches the whole decrypted buffer from its start and reads a count and a keyword. Each
		/// entry must then give a keyword, its own index, a byte length, and one token plus a
		/// separator byte. The raw bytes follow, and the reader skips them after recording their
		/// offset.
		/// </summary>
		private void ReadSubroutines(ByteTextReader b)
		{
			b.Position = 0;
			int keyIndex = b.IndexOf(StringLookup.agku("྆ϴ᙮Ⅻ㉅", 60426));
			b.Position = keyIndex + 6;
			b.SkipWhitespace();
			ByteNumberSpan token = b.TokenSink;
			b.ReadToken();
			int count = token.ParseInteger(out bool parsed);
			// Bounding count by the buffer length stops a corrupt count from allocating an
			// oversized array.
			if (!parsed || count < 0 || count > b.Length)
			{
				throw new PDFWrongFontFileException();
			}
			b.ReadToken();
			if (!token.MatchesText(StringLookup.agku("ࣁऱ⁑⁉", 59311)))
			{
				throw new PDFWrongFontFileException();
			}
			b.SkipWhitespace();
			subroutines = new Subroutine[count];
			for (int i = 0; i < count; i++)
			{
				b.ReadToken();
				if (!token.MatchesText(StringLookup.agku("⅐ᅱ⁗", 59767)))
				{
					throw new PDFWrongFontFileException();
				}
				b.ReadToken();
				int index = token.ParseInteger(out parsed);
				// Entries must appear in index order, 0 to count - 1.
				if (!parsed || index != i)
				{
					throw new PDFWrongFontFileException();
				}
				b.SkipWhitespace();
				b.ReadToken();
				int length = token.ParseInteger(out parsed);
				if (!parsed)
				{
					throw new PDFWrongFontFileException();
				}
				b.SkipWhitespace();
				b.ReadToken();
				b.Position++;
				subroutines[i] = new Subroutine(b.Position, length);
				b.Position += length;
				b.ReadToken();
				b.SkipWhitespace();
			}
		}
	}
}
