/*
 * Maps between Unicode text and the one-byte character codes of a PDF simple font, and measures
 * text in it. Encoding goes through ToUnicodeCMap first and CharDecoder second; decoding tries the
 * CMap's single character, then its multi-character string, then the decoder. Widths come from the
 * font dictionary's Widths array, or from built-in standard-font metrics chosen by matching the
 * BaseFont name when that array is absent. The two encoding helpers are built lazily on first use
 * and then shared by every lookup, while the slant offset is computed once in the constructor.
 */
using System;
using System.Drawing;
using System.Text;
using Bytescout.PDF;

internal class SimpleFont : FontBackend
{
	/// <summary>
	/// Created together with _toUnicode by EnsureEncoding; a null _decoder means neither has been
	/// built yet.
	/// </summary>
	private CharDecoder _decoder;

	private ToUnicodeCMap _toUnicode;

	/// <summary>
	/// Extra width per unit of font size, added to every glyph width that GetCharWidth reads from
	/// the Widths array.
	/// </summary>
	private float _slantOffset = 0f;

	internal override string Name
	{
		get
		{
			// Returns the empty string when BaseFont is missing or not a name, so
			// TryGetStandardFont always gets a non-null string to lowercase.
			PdfName2 baseFont = GetDictionary()["BaseFont"] as PdfName2;
			if (baseFont != null)
			{
				return baseFont.GetValue();
			}
			return "";
		}
	}

	internal override bool IsBold => false;

	internal override bool IsItalic => false;

	internal override Rectangle BoundingBox => GetBoundingBox();

	internal SimpleFont(PdfDictionary2 dictionary)
		: base(dictionary)
	{
		GetDictionary().Tag = this;
		// Computed once here, so later changes to the FontDescriptor entries do not affect widths.
		_slantOffset = ComputeSlantOffset();
	}

	/// <summary>
	/// Returns |CapHeight/1000 × tan(ItalicAngle° / 6)|, or 0 when the descriptor or either number
	/// is missing. Example: CapHeight 700, ItalicAngle −12 gives 0.7 × tan(2°) ≈ 0.0244.
	/// </summary>
	private float ComputeSlantOffset()
	{
		float result = 0f;
		if (GetDictionary()["FontDescriptor"] != null)
		{
			PdfDictionary2 descriptor = GetDictionary()["FontDescriptor"] as PdfDictionary2;
			PdfNumber italicAngle = descriptor["ItalicAngle"] as PdfNumber;
			PdfNumber capHeight = descriptor["CapHeight"] as PdfNumber;
			if (italicAngle != null && capHeight != null)
			{
				result = (float)Math.Abs(capHeight.GetValue() / 1000.0 * Math.Tan(italicAngle.GetValue() * Math.PI / 180.0 / 6.0));
			}
		}
		return result;
	}

	internal override void RegisterText(string text)
	{
	}

	/// <summary>
	/// Produces one byte per character, each taken from EncodeChar, so the byte count always equals
	/// text.Length; null or empty text gives an empty string.
	/// </summary>
	internal override PdfString CreateGlyphString(string text)
	{
		byte[] array;
		if (!string.IsNullOrEmpty(text))
		{
			array = new byte[text.Length];
			for (int i = 0; i < text.Length; i++)
			{
				array[i] = EncodeChar(text[i]);
			}
		}
		else
		{
			array = new byte[0];
		}
		return new PdfString(array, false);
	}

	internal override bool HasGlyph(char c)
	{
		// Treats code 0 as "no glyph", because both encoding lookups report a missing character as
		// 0.
		return EncodeChar(c) != 0;
	}

	internal override string ToPlainText(PdfString value)
	{
		if (value == null)
		{
			return "";
		}
		// Must run before the loop, because _toUnicode and _decoder are used directly below.
		EnsureEncoding();
		byte[] array = value.GetBytes();
		StringBuilder stringBuilder = new StringBuilder(array.Length);
		for (int i = 0; i < array.Length; i++)
		{
			// Each byte is looked up as a full code; a CMap hit wins, then a CMap multi-character
			// string, then the decoder. A decoder result of 0 is dropped, so unmapped bytes
			// produce no output.
			char c = _toUnicode.GetCharForCode(array[i]);
			if (c == '\0')
			{
				string text = _toUnicode.GetStringForCode(array[i]);
				if (text == null)
				{
					c = _decoder.Decode(array[i]);
					if (c != 0)
					{
						stringBuilder.Append(c);
					}
				}
				else
				{
					stringBuilder.Append(text);
				}
			}
			else
			{
				stringBuilder.Append(c);
			}
		}
		return stringBuilder.ToString();
	}

	internal override void Release()
	{
	}

	internal override float GetTextHeight(float size)
	{
		// Scales the bounding-box height from 1000-unit glyph space; e.g. Height 900 at size 10
		// gives 9.
		return BoundingBox.Height * size / 1000f;
	}

	/// <summary>
	/// Sums GetCharWidth per character, so the slant offset is included once per character. Null or
	/// empty text gives 0.
	/// </summary>
	internal override float MeasureWidth(string text, float size)
	{
		float width = 0f;
		if (!string.IsNullOrEmpty(text))
		{
			for (int i = 0; i < text.Length; i++)
			{
				width += GetCharWidth(text[i], size);
			}
		}
		else
		{
			width = 0f;
		}
		return width;
	}

	/// <summary>
	/// Measures already-encoded bytes. Unlike GetCharWidth, no slant offset is added here, and the
	/// standard-font fallback decodes the bytes back to text before looking up metrics.
	/// </summary>
	internal override float MeasureWidth(PdfString value, float size)
	{
		PdfArray widths = GetDictionary()["Widths"] as PdfArray;
		if (widths != null)
		{
			byte[] array = value.GetBytes();
			float total = 0f;
			PdfNumber firstChar = GetDictionary()["FirstChar"] as PdfNumber;
			int first = 0;
			if (firstChar != null)
			{
				first = (int)firstChar.GetValue();
			}
			int i = 0;
			while (i < array.Length)
			{
				// Each byte is shifted by FirstChar to index Widths; e.g. FirstChar 32 and byte 65
				// read entry 33. A non-number entry adds nothing.
				PdfNumber width = widths[array[i] - first] as PdfNumber;
				if (width != null)
				{
					total += (float)width.GetValue();
				}
				i++;
			}
			// Scales the total from 1000-unit glyph space to the requested size; e.g. 1500 at size
			// 12 gives 18.
			return total * size / 1000f;
		}
		if (TryGetStandardFont(out StandardFonts font))
		{
			ICharClassifier metrics = GetStandardMetrics(font);
			float total = 0f;
			string text = ToPlainText(value);
			int j = 0;
			while (j < text.Length)
			{
				total += metrics.GetCharWidth(text[j]);
				j++;
			}
			return total * size / 1000f;
		}
		return 0f;
	}

	internal override float GetCharWidth(char c, float size)
	{
		PdfArray widths = GetDictionary()["Widths"] as PdfArray;
		if (widths != null)
		{
			PdfNumber firstChar = GetDictionary()["FirstChar"] as PdfNumber;
			int first = 0;
			if (firstChar != null)
			{
				first = (int)firstChar.GetValue();
			}
			// The character is first encoded to its font byte, then shifted by FirstChar to index
			// Widths.
			int index = EncodeChar(c);
			PdfNumber width = widths[index - first] as PdfNumber;
			if (width != null)
			{
				// Example: width 500 at size 12 with a 0.0244 slant offset gives 6 + 0.29 ≈ 6.29.
				return (float)(width.GetValue() * size / 1000.0 + _slantOffset * size);
			}
		}
		else
		{
			if (TryGetStandardFont(out StandardFonts font))
			{
				ICharClassifier metrics = GetStandardMetrics(font);
				return metrics.GetCharWidth(c) * size / 1000f;
			}
		}
		// Also reached when the Widths entry is not a number, or when the name matches no standard
		// font.
		return 0f;
	}

	private Rectangle GetBoundingBox()
	{
		PdfDictionary2 box = GetDictionary()["FontBBox"] as PdfDictionary2;
		if (box != null)
		{
			// Any of the four entries that is missing or not a number ends the reads in the catch
			// block, which returns the rectangle with only the fields set before that entry.
			PdfArray values = box[StringLookup.agku("", 62574)] as PdfArray;
			if (values != null)
			{
				Rectangle result = default(Rectangle);
				try
				{
					result.X = (int)((PdfNumber)values[0]).GetValue();
					result.Y = (int)((PdfNumber)values[1]).GetValue();
					result.Width = (int)((PdfNumber)values[2]).GetValue();
					result.Height = (int)((PdfNumber)values[3]).GetValue();
				}
				catch
				{
				}
				return result;
			}
		}
		if (TryGetStandardFont(out StandardFonts font))
		{
			return StandardFontBounds.GetBounds(font);
		}
		return default(Rectangle);
	}

	private bool TryGetStandardFont(out StandardFonts font)
	{
		// Matching is by lowercase substring of the BaseFont name. The first two checks return a
		// fixed font; otherwise bold and italic flags are combined with the first family substring
		// found, in the order tested.
		string text = Name.ToLower();
		if (text.Contains(StringLookup.agku("", 62610)))
		{
			font = StandardFonts.Symbol;
			return true;
		}
		if (text.Contains(StringLookup.agku("", 58766)))
		{
			font = StandardFonts.ZapfDingbats;
			return true;
		}
		bool isBold = text.Contains(StringLookup.agku("", 62432));
		bool isItalic = false;
		if (text.Contains(StringLookup.agku("", 62770)) || text.Contains(StringLookup.agku("", 60512)))
		{
			isItalic = true;
		}
		if (text.Contains(StringLookup.agku("", 60120)))
		{
			if (isBold && isItalic)
			{
				font = StandardFonts.CourierBoldOblique;
				return true;
			}
			if (isBold)
			{
				font = StandardFonts.CourierBold;
				return true;
			}
			if (isItalic)
			{
				font = StandardFonts.CourierOblique;
				return true;
			}
			font = StandardFonts.Courier;
			return true;
		}
		if (text.Contains(StringLookup.agku("", 58235)))
		{
			if (isBold && isItalic)
			{
				font = StandardFonts.HelveticaBoldOblique;
				return true;
			}
			if (isBold)
			{
				font = StandardFonts.HelveticaBold;
				return true;
			}
			if (isItalic)
			{
				font = StandardFonts.HelveticaOblique;
				return true;
			}
			font = StandardFonts.Helvetica;
			return true;
		}
		if (text.Contains(StringLookup.agku("", 58859)))
		{
			if (isBold && isItalic)
			{
				font = StandardFonts.TimesBoldItalic;
				return true;
			}
			if (isBold)
			{
				font = StandardFonts.TimesBold;
				return true;
			}
			if (isItalic)
			{
				font = StandardFonts.TimesItalic;
				return true;
			}
			font = StandardFonts.Times;
			return true;
		}
		// False with Helvetica as the out value, so callers fall through to a zero width or an
		// empty rectangle.
		font = StandardFonts.Helvetica;
		return false;
	}

	private ICharClassifier GetStandardMetrics(StandardFonts font)
	{
		switch (font)
		{
		case StandardFonts.TimesItalic:
			return StandardFontMetrics.TimesItalic;
		case StandardFonts.TimesBoldItalic:
			return StandardFontMetrics.TimesBoldItalic;
		case StandardFonts.TimesBold:
			return StandardFontMetrics.TimesBold;
		case StandardFonts.Times:
			return StandardFontMetrics.Times;
		case StandardFonts.Symbol:
			return StandardFontMetrics.Symbol;
		case StandardFonts.HelveticaOblique:
			return StandardFontMetrics.HelveticaOblique;
		case StandardFonts.HelveticaBoldOblique:
			return StandardFontMetrics.HelveticaBoldOblique;
		case StandardFonts.HelveticaBold:
			return StandardFontMetrics.HelveticaBold;
		case StandardFonts.Helvetica:
			return StandardFontMetrics.Helvetica;
		case StandardFonts.CourierOblique:
			return StandardFontMetrics.CourierOblique;
		case StandardFonts.CourierBoldOblique:
			return StandardFontMetrics.CourierBoldOblique;
		case StandardFonts.CourierBold:
			return StandardFontMetrics.CourierBold;
		case StandardFonts.Courier:
			return StandardFontMetrics.Courier;
		// Unreachable for the enum values listed above; any other value gets Helvetica metrics.
		default:
			return StandardFontMetrics.Helvetica;
		}
	}

	private void EnsureEncoding()
	{
		if (_decoder == null)
		{
			_decoder = new CharDecoder(GetDictionary()["Encoding"]);
			// A missing or non-stream ToUnicode entry yields a map whose lookups return 0 or null,
			// so the decoder handles every character.
			_toUnicode = new ToUnicodeCMap(GetDictionary()["ToUnicode"] as PdfStream);
		}
	}

	private byte EncodeChar(char c)
	{
		EnsureEncoding();
		// A CMap result of 0 counts as "not found" and falls back to the decoder. The cast to byte
		// keeps only the low 8 bits of a two-byte code.
		ushort code = _toUnicode.GetCodeForChar(c);
		if (code == 0)
		{
			code = _decoder.Encode(c);
		}
		return (byte)code;
	}
}
