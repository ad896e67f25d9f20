/*
 * Turns the raw bytes of a Type 1 font into a PDF font backend: the constructor parses the bytes,
 * fills the font dictionary with encoding, width and descriptor entries, builds a char-to-code
 * map, and embeds the bytes as a stream. Measuring, glyph-string creation and glyph checks all
 * read that map or the widths array built during construction, so the constructor's steps must
 * finish before any of them run. Text is decoded back to plain characters lazily, through a
 * decoder that is cached on first use.
 */
using Bytescout.PDF;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Text;
internal class EmbeddedFont2 : FontBackend
{
	/// <summary>
	/// Maps each Unicode char to the single byte code the font uses for it; filled once by
	/// BuildCharMap.
	/// </summary>
	private readonly Dictionary<char, byte> _charCodes = new Dictionary<char, byte>();
	/// <summary>
	/// Created on the first ToPlainText call and reused afterwards.
	/// </summary>
	private CharDecoder _decoder;
	internal override string Name
	{
		get
		{
			PdfName2 name = GetDictionary()[StringLookup.Get("", 58011)] as PdfName2;
			return name.GetValue();
		}
	}
	internal override bool IsBold
	{
		get
		{
			return false;
		}
	}
	internal override bool IsItalic
	{
		get
		{
			// True when the numeric entry inside the nested dictionary is anything other than 0.
			PdfNumber angle = (GetDictionary()[StringLookup.Get("", 63564)] as PdfDictionary2)[StringLookup.Get("", 57457)] as PdfNumber;
			return angle.GetValue() != 0.0;
		}
	}
	internal override Rectangle BoundingBox
	{
		get
		{
			PdfArray box = (GetDictionary()[StringLookup.Get("", 62872)] as PdfDictionary2)[StringLookup.Get("", 61249)] as PdfArray;
			// The four array numbers are read in order as x, y, width and height and truncated to
			// int.
			int x = (int)(box[0] as PdfNumber).GetValue();
			int y = (int)(box[1] as PdfNumber).GetValue();
			int width = (int)(box[2] as PdfNumber).GetValue();
			int height = (int)(box[3] as PdfNumber).GetValue();
			return new Rectangle(x, y, width, height);
		}
	}
	internal EmbeddedFont2(byte[] fontData)
	{
		Type1FontParser parser = new Type1FontParser(new ByteTextReader(fontData));
		FillFontDictionary(parser);
		BuildCharMap(parser);
		PdfStream fontStream = new PdfStream();
		// The stream entry records the full byte length; the two entries that follow are stored as
		// 0.
		fontStream.Dictionary.Set(StringLookup.Get("", 59256), new PdfNumber(fontData.Length));
		fontStream.Dictionary.Set(StringLookup.Get("", 60705), new PdfNumber(0.0));
		fontStream.Dictionary.Set(StringLookup.Get("", 58901), new PdfNumber(0.0));
		Stream stream = fontStream.GetStream();
		// The bytes are written from position 0, so the stream holds exactly the font data.
		stream.Position = 0L;
		stream.Write(fontData, 0, fontData.Length);
		((PdfDictionary2)GetDictionary()[StringLookup.Get("", 62565)]).Set(StringLookup.Get("", 61251), fontStream);
		// Links the dictionary back to this backend.
		GetDictionary().Tag = this;
	}
	internal override void RegisterText(string text)
	{
	}
	internal override bool HasGlyph(char c)
	{
		return _charCodes.ContainsKey(c);
	}
	internal override float GetCharWidth(char c, float size)
	{
		byte code;
		// A char with no code in the map contributes no width.
		if (!_charCodes.TryGetValue(c, out code))
		{
			return 0f;
		}
		PdfNumber firstChar = GetDictionary()[StringLookup.Get("", 60444)] as PdfNumber;
		PdfArray widths = GetDictionary()[StringLookup.Get("", 60647)] as PdfArray;
		// The widths array starts at the first code, so code 67 with a first code of 65 reads
		// index 2.
		PdfNumber width = widths[code - (int)firstChar.GetValue()] as PdfNumber;
		if (width != null)
		{
			// Widths are in thousandths of the font size: 500 at size 12 gives 6.
			return (float)(width.GetValue() * (double)size / 1000.0);
		}
		return 0f;
	}
	internal override float GetTextHeight(float size)
	{
		Rectangle box = BoundingBox;
		float height = box.Height;
		// For example, a box height of 1000 at size 10 gives 10.
		return height * size / 1000f;
	}
	internal override float MeasureWidth(string text, float size)
	{
		float width = 0f;
		for (int i = 0; i < text.Length; i++)
		{
			width += GetCharWidth(text[i], size);
		}
		return width;
	}
	internal override float MeasureWidth(PdfString text, float size)
	{
		PdfArray widths = GetDictionary()[StringLookup.Get("", 62733)] as PdfArray;
		PdfNumber firstCharNumber = GetDictionary()[StringLookup.Get("", 58774)] as PdfNumber;
		int firstChar = 0;
		if (firstCharNumber != null)
		{
			firstChar = (int)firstCharNumber.GetValue();
		}
		// Each byte is one code, looked up in the widths array offset by the first code, which is
		// 0 when absent.
		byte[] bytes = text.GetBytes();
		float total = 0f;
		for (int i = 0; i < bytes.Length; i++)
		{
			PdfNumber width = widths[bytes[i] - firstChar] as PdfNumber;
			if (width != null)
			{
				total += (float)(width.GetValue() * (double)size / 1000.0);
			}
		}
		return total;
	}
	internal override PdfString CreateGlyphString(string text)
	{
		if (string.IsNullOrEmpty(text))
		{
			return new PdfString(new byte[0], false);
		}
		byte[] bytes = new byte[text.Length];
		for (int i = 0; i < text.Length; i++)
		{
			byte code;
			if (_charCodes.TryGetValue(text[i], out code))
			{
				bytes[i] = code;
			}
		}
		return new PdfString(bytes, false);
	}
	internal override string ToPlainText(PdfString text)
	{
		if (text == null)
		{
			return "";
		}
		if (_decoder == null)
		{
			// The decoder is built from a dictionary entry once and then reused.
			_decoder = new CharDecoder(GetDictionary()[StringLookup.Get("", 59989)]);
		}
		StringBuilder stringBuilder = new StringBuilder();
		byte[] bytes = text.GetBytes();
		for (int i = 0; i < bytes.Length; i++)
		{
			// Each byte is decoded on its own, with one lookup per code.
			stringBuilder.Append(_decoder.Decode(bytes[i]));
		}
		return stringBuilder.ToString();
	}
	internal override void Release()
	{
	}
	private void FillFontDictionary(Type1FontParser parser)
	{
		PdfDictionary2 dictionary = GetDictionary();
		dictionary.Set(StringLookup.Get("", 62102), new PdfName2(StringLookup.Get("", 57714)));
		dictionary.Set(StringLookup.Get("", 58418), new PdfName2(StringLookup.Get("", 60652)));
		dictionary.Set(StringLookup.Get("", 58242), new PdfName2(parser.Notice));
		// Encoding runs first because it stores the code bounds; widths and the descriptor follow.
		AddEncoding(parser);
		AddWidths(parser);
		AddFontDescriptor(parser);
	}
	private void AddFontDescriptor(Type1FontParser parser)
	{
		PdfDictionary2 descriptor = new PdfDictionary2();
		descriptor.Set(StringLookup.Get("", 62089), new PdfNumber(parser.FontBBox.Height));
		descriptor.Set(StringLookup.Get("", 58247), new PdfNumber(parser.FontBBox.Y));
		descriptor.Set(StringLookup.Get("", 59033), new PdfNumber(0.0));
		// The value 32 is a constant here, not taken from the parser.
		descriptor.Set(StringLookup.Get("", 61204), new PdfNumber(32.0));
		descriptor.Set(StringLookup.Get("", 59782), new PdfName2(parser.Notice));
		descriptor.Set(StringLookup.Get("", 61698), new PdfNumber(parser.LineThickness));
		descriptor.Set(StringLookup.Get("", 61607), new PdfNumber(0.0));
		descriptor.Set(StringLookup.Get("", 57999), new PdfName2(StringLookup.Get("", 57503)));
		// The descriptor's box copies the parser's bounding box fields in x, y, width, height
		// order.
		PdfArray box = new PdfArray();
		Rectangle bbox = parser.FontBBox;
		box.Add(new PdfNumber(bbox.X));
		box.Add(new PdfNumber(bbox.Y));
		box.Add(new PdfNumber(bbox.Width));
		box.Add(new PdfNumber(bbox.Height));
		descriptor.Set(StringLookup.Get("", 63212), box);
		GetDictionary().Set(StringLookup.Get("", 57503), descriptor);
	}
	private void AddWidths(Type1FontParser parser)
	{
		List<KeyValuePair<ushort, string>> encoding = parser.GetEncoding();
		Dictionary<string, int> charStrings = parser.GetCharStrings();
		PdfArray widths = new PdfArray();
		if (encoding != null)
		{
			int index = 0;
			// A leading code 0 is skipped, so the array starts at the next code.
			if (encoding[0].Key == 0)
			{
				index++;
			}
			int width = 0;
			int firstChar = encoding[index].Key;
			for (; index < encoding.Count; index++)
			{
				// Pads any gap in codes with zero widths; with keys 0, 65, 67, code 67 gets index
				// 2 after one zero pad.
				while (widths.Count < encoding[index].Key - firstChar)
				{
					widths.Add(new PdfNumber(0.0));
				}
				// A glyph name not found among the char strings gets width 0.
				if (!charStrings.TryGetValue(encoding[index].Value, out width))
				{
					widths.Add(new PdfNumber(0.0));
				}
				else
				{
					widths.Add(new PdfNumber(width));
				}
			}
		}
		else
		{
			int width = 0;
			// Without an encoding, every code from 32 to 254 gets one entry, so index equals code
			// minus 32.
			for (byte code = 32; code < 255; code++)
			{
				char c = ByteStringConverter.ToChar(code);
				string glyphName = CharCodes.GetGlyphName(c);
				if (!charStrings.TryGetValue(glyphName, out width))
				{
					widths.Add(new PdfNumber(0.0));
				}
				else
				{
					widths.Add(new PdfNumber(width));
				}
			}
		}
		GetDictionary().Set(StringLookup.Get("", 58566), widths);
	}
	private void AddEncoding(Type1FontParser parser)
	{
		List<KeyValuePair<ushort, string>> encoding = parser.GetEncoding();
		if (encoding == null)
		{
			GetDictionary().Set(StringLookup.Get("", 61276), new PdfName2(parser.FontName));
		}
		else
		{
			PdfDictionary2 encodingDictionary = new PdfDictionary2();
			encodingDictionary.Set(StringLookup.Get("", 62428), new PdfName2(StringLookup.Get("", 61276)));
			PdfArray differences = new PdfArray();
			// The differences array alternates code and glyph name, one pair per encoding entry.
			for (int i = 0; i < encoding.Count; i++)
			{
				differences.Add(new PdfNumber(encoding[i].Key));
				differences.Add(new PdfName2(encoding[i].Value));
			}
			encodingDictionary.Set(StringLookup.Get("", 60674), differences);
			GetDictionary().Set(StringLookup.Get("", 61276), encodingDictionary);
		}
		if (encoding == null)
		{
			GetDictionary().Set(StringLookup.Get("", 59368), new PdfNumber(32.0));
			GetDictionary().Set(StringLookup.Get("", 59438), new PdfNumber(255.0));
			return;
		}
		// With keys 0, 65 and 90, the stored bounds are 65 and 90.
		int firstChar = encoding[0].Key;
		if (firstChar == 0)
		{
			// Needs a second entry whenever the first code is 0.
			firstChar = encoding[1].Key;
		}
		GetDictionary().Set(StringLookup.Get("", 59368), new PdfNumber(firstChar));
		GetDictionary().Set(StringLookup.Get("", 59438), new PdfNumber(encoding[encoding.Count - 1].Key));
	}
	private void BuildCharMap(Type1FontParser parser)
	{
		List<KeyValuePair<ushort, string>> encoding = parser.GetEncoding();
		if (encoding != null)
		{
			for (int i = 0; i < encoding.Count; i++)
			{
				char c = CharCodes.GetChar(encoding[i].Value);
				// When two codes map to the same char, the first one in the encoding wins.
				if (!_charCodes.ContainsKey(c))
				{
					// The ushort code is cast to byte, keeping only its low eight bits.
					_charCodes.Add(c, (byte)encoding[i].Key);
				}
			}
			return;
		}
		// Without an encoding, codes 32 to 254 each map to the char from ByteStringConverter.
		for (byte code = 32; code < 255; code++)
		{
			char c = ByteStringConverter.ToChar(code);
			if (!_charCodes.ContainsKey(c))
			{
				_charCodes.Add(c, code);
			}
		}
	}
}
