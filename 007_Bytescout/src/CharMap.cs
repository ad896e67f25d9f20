using System.Collections.Generic;

/// <summary>
/// The characters used with an embedded font and their glyph ids: it encodes text as 2-byte
/// glyph ids, decodes them back, and lists the glyphs that the font subset must keep.
/// </summary>
internal class CharMap
{
	private readonly List<char> chars = new List<char>();

	private readonly Dictionary<char, ushort> glyphByChar = new Dictionary<char, ushort>();

	private readonly Dictionary<ushort, char> charByGlyph = new Dictionary<ushort, char>();

	private readonly List<ushort> glyphs = new List<ushort> { 0 };

	internal List<char> Chars => chars;

	internal bool Contains(char c)
	{
		return glyphByChar.ContainsKey(c);
	}

	internal void Add(char c, ushort glyph)
	{
		if (glyphByChar.ContainsKey(c))
			return;
		chars.Add(c);
		glyphByChar.Add(c, glyph);
		if (!charByGlyph.ContainsKey(glyph))
			charByGlyph.Add(glyph, c);
		AddGlyph(glyph);
	}

	internal void AddGlyph(ushort glyph)
	{
		if (!glyphs.Contains(glyph))
			glyphs.Add(glyph);
	}

	internal ushort GetGlyph(char c)
	{
		ushort glyph;
		return glyphByChar.TryGetValue(c, out glyph) ? glyph : (ushort)0;
	}

	internal ushort[] GetGlyphs()
	{
		List<ushort> sorted = new List<ushort>(glyphs);
		sorted.Sort();
		return sorted.ToArray();
	}

	internal PdfString Encode(string text)
	{
		byte[] data = new byte[text.Length * 2];
		for (int i = 0; i < text.Length; i++)
		{
			ushort glyph = GetGlyph(text[i]);
			data[i * 2] = (byte)(glyph >> 8);
			data[i * 2 + 1] = (byte)glyph;
		}
		return new PdfString(data, true);
	}

	internal string Decode(PdfString value)
	{
		byte[] data = value.GetBytes();
		System.Text.StringBuilder builder = new System.Text.StringBuilder();
		for (int i = 0; i + 1 < data.Length; i += 2)
		{
			char c;
			if (charByGlyph.TryGetValue((ushort)(data[i] * 256 + data[i + 1]), out c))
				builder.Append(c);
		}
		return builder.ToString();
	}
}
