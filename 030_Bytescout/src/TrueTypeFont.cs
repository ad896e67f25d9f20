/*
 * Measures, encodes and decodes text for a font whose metrics and encodings sit in a dictionary of
 * elements, with text held as two-byte glyph ids, high byte first. Character lookups go through
 * EnsureMaps, which builds a UnicodeMap and a LegacyEncodingMap on first use, and the Unicode map
 * is tried first. Widths come from a width array that is rescanned for every glyph, with a default
 * width as fallback, and are scaled by font size over 1000.
 */
using System.Drawing;
using System.Text;

internal class TrueTypeFont : FontBase
{
	private UnicodeMap _fmt31;
	private LegacyEncodingMap _sym;
	internal override string Name
	{
		get
		{
			FontNameRecord value = GetDictionary()[ResourceKeys.GetString("", 61345)] as FontNameRecord;
			if (value == null)
			{
				return "";
			}
			return value.GetText();
		}
	}
	internal override bool IsFixedPitch
	{
		get
		{
			return false;
		}
	}
	internal override bool IsVertical
	{
		get
		{
			return false;
		}
	}
	internal override Rectangle BoundingBox
	{
		get
		{
			return ReadBoundingBox();
		}
	}
	internal TrueTypeFont(ElementNode node)
		: base(node)
	{
		GetDictionary().Tag = this;
	}
	internal override float GetCharWidth(char c, float fontSize)
	{
		ushort num = GetGlyphId(c);
		// Widths are thousandths of the font size: width 500 at size 12 gives 6.
		return (float)GetGlyphWidth(num) * fontSize / 1000f;
	}
	internal override float GetBoxHeight(float fontSize)
	{
		Rectangle obj = BoundingBox;
		return (float)((float)obj.Height * fontSize) / 1000f;
	}
	internal override float MeasureString(string text, float fontSize)
	{
		if (!string.IsNullOrEmpty(text))
		{
			float num = 0f;
			for (int i = 0; i < text.Length; i++)
			{
				num += GetCharWidth(text[i], fontSize);
			}
			return num;
		}
		return 0f;
	}
	internal override float MeasureBytes(ByteString text, float fontSize)
	{
		byte[] array = text.GetBytes();
		float num = 0f;
		// Each byte pair is one glyph id: bytes 1 and 2 give 258. An odd trailing byte is ignored.
		for (int i = 0; i < array.Length - 1; i += 2)
		{
			byte high = array[i];
			byte low = array[i + 1];
			ushort glyphId = (ushort)(high * 256 + low);
			num += (float)GetGlyphWidth(glyphId);
		}
		return num * fontSize / 1000f;
	}
	internal override void SetText(string text)
	{
	}
	internal override ByteString EncodeString(string text)
	{
		if (!string.IsNullOrEmpty(text))
		{
			// A character that neither map knows is written as glyph 0; glyph 300 becomes bytes 1
			// and 44.
			byte[] array = new byte[text.Length * 2];
			for (int i = 0; i < text.Length; i++)
			{
				ushort num = GetGlyphId(text[i]);
				array[i * 2] = (byte)(num / 256);
				array[i * 2 + 1] = (byte)(num - array[i * 2] * 256);
			}
			return new ByteString(array, false);
		}
		return new ByteString(new byte[0], false);
	}
	internal override bool HasGlyph(char c)
	{
		return GetGlyphId(c) != 0;
	}
	internal override string DecodeString(ByteString text)
	{
		if (text == null)
		{
			return "";
		}
		EnsureMaps();
		byte[] array = text.GetBytes();
		StringBuilder stringBuilder = new StringBuilder(array.Length / 2 + 1);
		// For each glyph, tries the Unicode map's character, then its string when that character
		// is '\0', then the legacy map. A glyph that none of them maps adds nothing.
		for (int i = 0; i < array.Length - 1; i += 2)
		{
			ushort num = (ushort)(array[i] * 256 + array[i + 1]);
			char c = _fmt31.GetUnicode(num);
			if (c == '\0')
			{
				string unicodeText = _fmt31.GetUnicodeString(num);
				if (unicodeText == null)
				{
					c = _sym.GetUnicode(num);
					if (c != 0)
					{
						stringBuilder.Append(c);
					}
				}
				else
				{
					stringBuilder.Append(unicodeText);
				}
			}
			else
			{
				stringBuilder.Append(c);
			}
		}
		return stringBuilder.ToString();
	}
	internal override void Close()
	{
	}
	private Rectangle ReadBoundingBox()
	{
		try
		{
			// Follows a list entry, its first node and a nested node to a four-number list, and
			// takes those numbers as they are for X, Y, Width and Height. A missing entry or wrong
			// type throws, which yields an all-zero rectangle.
			ElementList descendants = GetDictionary()[ResourceKeys.GetString("", 63007)] as ElementList;
			ElementNode descendant = descendants[0] as ElementNode;
			ElementNode descriptor = descendant[ResourceKeys.GetString("", 63058)] as ElementNode;
			ElementList box = descriptor[ResourceKeys.GetString("", 57887)] as ElementList;
			Rectangle result = default(Rectangle);
			result.X = (int)(box[0] as FlagSet).GetValue();
			result.Y = (int)(box[1] as FlagSet).GetValue();
			result.Width = (int)(box[2] as FlagSet).GetValue();
			result.Height = (int)(box[3] as FlagSet).GetValue();
			return result;
		}
		catch
		{
			return default(Rectangle);
		}
	}
	private ElementList GetWidthArray()
	{
		if (GetDictionary()[ResourceKeys.GetString("", 58008)] is ElementList list && list != null && list[0] is ElementNode node)
		{
			return node[ResourceKeys.GetString("", 62013)] as ElementList;
		}
		return null;
	}
	private int GetDefaultWidth()
	{
		if (GetDictionary()[ResourceKeys.GetString("", 58424)] is FlagSet number && number != null)
		{
			return (int)number.GetValue();
		}
		return 1000;
	}
	/// <summary>
	/// Each group is either first, last, width for glyphs first through last, or a number followed
	/// by a list of widths for consecutive glyphs starting there. With [10 20 500 30 [400 410]],
	/// glyph 15 gets 500, glyph 31 gets 410, and uncovered glyphs get the default.
	/// </summary>
	private int GetGlyphWidth(ushort glyphId)
	{
		ElementList width = GetWidthArray();
		int num = GetDefaultWidth();
		if (width == null)
		{
			return num;
		}
		for (int i = 0; i < width.Count; i++)
		{
			if (width[i] is FlagSet)
			{
				FlagSet first = (FlagSet)width[i];
				// A group starting above the glyph ends the scan, since groups are taken to be in
				// ascending order.
				if (first.GetValue() > glyphId)
				{
					return num;
				}
				if (first != null && width[i + 1] is FlagSet)
				{
					FlagSet last = (FlagSet)width[i + 1];
					if (first.GetValue() <= glyphId && glyphId <= last.GetValue())
					{
						if (width[i + 2] is FlagSet rangeWidth)
						{
							return (int)rangeWidth.GetValue();
						}
						return num;
					}
					// Together with the loop increment, this steps past the three-number group.
					i += 2;
				}
				else if (width[i + 1] is ElementList)
				{
					int count = ((ElementList)width[i + 1]).Count;
					if (first.GetValue() <= glyphId && glyphId <= first.GetValue() + count)
					{
						int index = glyphId - (int)first.GetValue();
						if (((ElementList)width[i + 1])[index] is FlagSet glyphWidth)
						{
							return (int)glyphWidth.GetValue();
						}
						return num;
					}
					i++;
				}
			}
		}
		return num;
	}
	private void EnsureMaps()
	{
		// Both maps are created together once. A missing legacy entry still gives
		// LegacyEncodingMap(null), so _sym is always set after this block.
		if (_fmt31 == null)
		{
			_fmt31 = new UnicodeMap(GetDictionary()[ResourceKeys.GetString("", 62611)] as TableData);
			if (GetDictionary()[ResourceKeys.GetString("", 60747)] is ElementList list && list != null && list[0] is ElementNode node)
			{
				_sym = new LegacyEncodingMap(node[ResourceKeys.GetString("", 57486)]);
			}
			if (_sym == null)
			{
				_sym = new LegacyEncodingMap(null);
			}
		}
	}
	private ushort GetGlyphId(char c)
	{
		EnsureMaps();
		ushort num = _fmt31.GetGlyphId(c);
		if (num == 0)
		{
			num = _sym.GetGlyphId(c);
		}
		return num;
	}
}
