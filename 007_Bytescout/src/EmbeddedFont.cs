/*
 * Wraps a font program parsed from raw bytes as a text backend that measures, encodes and embeds
 * text. RegisterText fills the shared charMap with each character used and the glyphs the font
 * gives for it. CreateGlyphString, ToPlainText and HasGlyph all answer from that map. Widths come
 * from the font in units per 1000 and are scaled by the point size. Release must come after all
 * RegisterText calls, because the widths array, the glyph-to-char stream and the embedded table
 * subset are all built from whatever charMap holds at that moment.
 */
using Bytescout.PDF;
using System.Drawing;
using System.IO;
using System.Text;

internal class EmbeddedFont : FontBackend
{
	private readonly TrueTypeFont2 font;
	/// <summary>
	/// Shared by encoding, decoding, the widths array, the mapping stream and subset writing, so
	/// its contents at Release decide what the output covers.
	/// </summary>
	private readonly CharMap charMap;

	internal override string Name { get { return font.FamilyName; } }
	internal override Rectangle BoundingBox { get { return font.FontBoundingBox; } }
	internal override bool IsBold { get { return font.HasLongOffsets; } }
	internal override bool IsItalic { get { return font.LeftBound != 0; } }

	public EmbeddedFont(byte[] data, bool reserved1, bool reserved2, uint offset)
	{
		// The two header checks are tried in order; the second parser reads the whole data at
		// offset 0, so the offset argument only reaches the first.
		if (FontTableReader.IsValidTrueTypeHeader(data))
			font = new TrueTypeFont2(data, offset);
		else if (FontTableReader.IsOpenTypeHeader(data))
			font = new TrueTypeFontFile(data);
		charMap = new CharMap();
		GetDictionary().Tag = this;
	}

	private IChainNode BuildToUnicodeStream()
	{
		StringBuilder builder = new StringBuilder();
		builder.Append(StringLookup.agku("", 61154));
		builder.Append(StringLookup.agku("", 59794));
		builder.Append(StringLookup.agku("", 60460));
		builder.Append(StringLookup.agku("", 63234));
		builder.Append(StringLookup.agku("", 60053));
		builder.Append(StringLookup.agku("", 59094));
		builder.Append(StringLookup.agku("", 62737));
		builder.Append(StringLookup.agku("", 58389));
		builder.Append(StringLookup.agku("", 61120));
		builder.Append(StringLookup.agku("", 58785));
		builder.Append(StringLookup.agku("", 63714));
		builder.Append(StringLookup.agku("", 57682));
		// The count comes first and matches the entries the loop writes: three registered chars
		// give "3" followed by three entries.
		builder.Append(charMap.Chars.Count.ToString() + StringLookup.agku("", 59141));
		for (int n = 0; n < charMap.Chars.Count; n++)
		{
			builder.Append(StringLookup.agku("", 60775));
			// Each entry gives the glyph code and then the char code, each formatted by
			// FormatBytePair and wrapped in the same pair of delimiter strings.
			builder.Append(TextHelper.FormatBytePair(charMap.GetGlyph(charMap.Chars[n])));
			builder.Append(StringLookup.agku("", 61020));
			builder.Append(StringLookup.agku("", 60775));
			builder.Append(TextHelper.FormatBytePair(charMap.Chars[n]));
			builder.Append(StringLookup.agku("", 61020));
			builder.Append(StringLookup.agku("", 62466));
		}
		builder.Append(StringLookup.agku("", 62150));
		builder.Append(StringLookup.agku("", 62345));
		builder.Append(StringLookup.agku("", 62483));
		builder.Append(StringLookup.agku("", 59090));

		MemoryStream stream = new MemoryStream();
		byte[] bytes = Encoding.ASCII.GetBytes(builder.ToString());
		stream.Write(bytes, 0, bytes.Length);
		PdfDictionary2 dictionary = new PdfDictionary2();
		return new PdfStream(dictionary, stream);
	}

	internal override PdfString CreateGlyphString(string text)
	{
		return charMap.Encode(text);
	}

	internal override string ToPlainText(PdfString value)
	{
		return charMap.Decode(value);
	}

	internal override float GetTextHeight(float size)
	{
		float ascent = font.Ascent;
		// Font values are in units per 1000, so an ascent of 800 at size 12 gives 9.6.
		return ascent * size / 1000f;
	}

	internal override float MeasureWidth(string text, float size)
	{
		float width = 0f;
		for (int n = 0; n < text.Length; n++)
			width += font.GetCharWidth(text[n]);
		return width * size / 1000f;
	}

	internal override float MeasureWidth(PdfString value, float size)
	{
		float width = 0f;
		byte[] bytes = value.GetBytes();
		// The bytes are read as big-endian two-byte glyph codes, so the value must hold whole
		// pairs, as CreateGlyphString produces; bytes 0x01 0x2C give glyph 300.
		for (int n = 0; n < bytes.Length; n += 2)
		{
			ushort glyph = (ushort)(bytes[n] * 256 + bytes[n + 1]);
			width += font.GetGlyphWidth(glyph);
		}
		return width * size / 1000f;
	}

	internal override float GetCharWidth(char c, float size)
	{
		float width = font.GetCharWidth(c);
		return width * size / 1000f;
	}

	internal override bool HasGlyph(char c)
	{
		return charMap.Contains(c);
	}

	/// <summary>
	/// Everything written here is built from charMap as it stands now, so text registered later is
	/// missing from widths, mapping and embedded tables.
	/// </summary>
	internal override void Release()
	{
		PdfDictionary2 dictionary = GetDictionary();
		dictionary.Set(StringLookup.agku("", 63187), new PdfName2(font.FamilyName));
		dictionary.Set(StringLookup.agku("", 57772), new PdfName2(StringLookup.agku("", 62531)));
		dictionary.Set(StringLookup.agku("", 62809), new PdfName2(StringLookup.agku("", 63379)));
		dictionary.Set(StringLookup.agku("", 61017), new PdfName2(StringLookup.agku("", 58403)));
		dictionary.Set(StringLookup.agku("", 58758), BuildDescendantFonts());
		dictionary.Set(StringLookup.agku("", 62609), BuildToUnicodeStream());
	}

	internal override void RegisterText(string text)
	{
		for (int n = 0; n < text.Length; n++)
		{
			// Chars that are already mapped are skipped, so repeated text adds no duplicate
			// entries.
			if (!charMap.Contains(text[n]))
			{
				ushort[] glyphs = font.GetGlyphData(text[n]);
				// Null means the font has no glyph for the char, which then stays unmapped, and
				// HasGlyph keeps returning false for it.
				if (glyphs != null)
				{
					// Only the first glyph is tied to the char; any further glyphs are added to
					// charMap without a char.
					charMap.Add(text[n], glyphs[0]);
					for (int m = 1; m < glyphs.Length; m++)
						charMap.AddGlyph(glyphs[m]);
				}
			}
		}
	}

	private IChainNode BuildWidths()
	{
		PdfArray widths = new PdfArray();
		// The array alternates a glyph id with a one-element width array for each registered char
		// in Chars order, so glyph 36 with width 722 adds 36 [722].
		for (int n = 0; n < charMap.Chars.Count; n++)
		{
			char c = charMap.Chars[n];
			int glyph = charMap.GetGlyph(c);
			widths.Add(new PdfNumber(glyph));
			PdfArray width = new PdfArray();
			width.Add(new PdfNumber(font.GetGlyphWidth(glyph)));
			widths.Add(width);
		}
		return widths;
	}

	private IChainNode BuildDescendantFonts()
	{
		PdfDictionary2 descendant = new PdfDictionary2();
		descendant.Set(StringLookup.agku("", 57800), new PdfName2(font.FamilyName));
		PdfDictionary2 info = new PdfDictionary2();
		// The info dictionary holds two ASCII strings and the number 0.
		info.Set(StringLookup.agku("", 59129), new PdfString(Encoding.ASCII.GetBytes(StringLookup.agku("", 60018)), false));
		info.Set(StringLookup.agku("", 60535), new PdfString(Encoding.ASCII.GetBytes(StringLookup.agku("", 61815)), false));
		info.Set(StringLookup.agku("", 58457), new PdfNumber(0d));
		descendant.Set(StringLookup.agku("", 60429), info);
		descendant.Set(StringLookup.agku("", 62340), new PdfName2(StringLookup.agku("", 60018)));
		descendant.Set(StringLookup.agku("", 57898), new PdfNumber(font.DefaultAdvanceWidth));
		descendant.Set(StringLookup.agku("", 63509), BuildFontDescriptor());
		descendant.Set(StringLookup.agku("", 60666), new PdfName2(StringLookup.agku("", 57561)));
		descendant.Set(StringLookup.agku("", 57908), new PdfName2(StringLookup.agku("", 62788)));
		descendant.Set(StringLookup.agku("", 59241), BuildWidths());
		// The single descendant dictionary is wrapped in a one-element array.
		PdfArray array = new PdfArray();
		array.Add(descendant);
		return array;
	}

	private PdfDictionary2 BuildFontDescriptor()
	{
		PdfDictionary2 descriptor = new PdfDictionary2();
		descriptor.Set(StringLookup.agku("", 61707), new PdfNumber(font.Ascent));
		descriptor.Set(StringLookup.agku("", 60899), new PdfNumber(font.Descent));
		descriptor.Set(StringLookup.agku("", 61512), new PdfNumber(0d));
		descriptor.Set(StringLookup.agku("", 59855), new PdfNumber(32d));
		descriptor.Set(StringLookup.agku("", 58837), new PdfName2(font.FamilyName));
		descriptor.Set(StringLookup.agku("", 62213), new PdfNumber(font.LeftBound));
		descriptor.Set(StringLookup.agku("", 61895), new PdfNumber(font.DefaultAdvanceWidth));
		descriptor.Set(StringLookup.agku("", 61492), new PdfNumber(0d));
		descriptor.Set(StringLookup.agku("", 57913), new PdfName2(StringLookup.agku("", 59650)));
		PdfArray bounds = new PdfArray();
		Rectangle box = font.FontBoundingBox;
		// The box components are added in the order X, Y, Width, Height.
		bounds.Add(new PdfNumber(box.X));
		bounds.Add(new PdfNumber(box.Y));
		bounds.Add(new PdfNumber(box.Width));
		bounds.Add(new PdfNumber(box.Height));
		descriptor.Set(StringLookup.agku("", 61494), bounds);
		PdfDictionary2 streamDictionary = new PdfDictionary2();
		MemoryStream stream = new MemoryStream();
		// Only glyphs held by charMap are passed, so the embedded tables cover registered text
		// alone; the length entry is set after writing, so it matches the bytes written.
		font.WriteFontTables(stream, charMap.GetGlyphs(), charMap);
		streamDictionary.Set(StringLookup.agku("", 63439), new PdfNumber(stream.Length));
		descriptor.Set(StringLookup.agku("", 61900), new PdfStream(streamDictionary, stream));
		return descriptor;
	}
}
