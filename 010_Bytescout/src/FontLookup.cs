/*
 * Maps a font name to one of fourteen standard fonts by substring tests and returns whatever
 * GetFontData gives for that font. The family is chosen first, then bold, then the slant word.
 */
using System;

internal class FontLookup
{
	public static byte[] GetStandardFontData(string fontName)
	{
		byte[] afm = null;
		// The tests are case-sensitive, so names must be lowercase. For example,
		// "times-bolditalic" gives TimesBoldItalic, while "Times-Bold" matches no family and falls
		// through to Default.
		if (fontName.IndexOf("times") > -1)
			if (fontName.IndexOf("bold") > -1)
				if (fontName.IndexOf("italic") > -1)
					afm = FontLookup.GetFontData(StandardFont.TimesBoldItalic);
				else
					afm = FontLookup.GetFontData(StandardFont.TimesBold);
			else
				if (fontName.IndexOf("italic") > -1)
					afm = FontLookup.GetFontData(StandardFont.TimesItalic);
				else
					afm = FontLookup.GetFontData(StandardFont.TimesRoman);
		else if (fontName.IndexOf("courier") > -1)
			if (fontName.IndexOf("bold") > -1)
				if (fontName.IndexOf("oblique") > -1)
					afm = FontLookup.GetFontData(StandardFont.CourierBoldOblique);
				else
					afm = FontLookup.GetFontData(StandardFont.CourierBold);
			else
				if (fontName.IndexOf("oblique") > -1)
					afm = FontLookup.GetFontData(StandardFont.CourierOblique);
				else
					afm = FontLookup.GetFontData(StandardFont.Courier);
		else if (fontName.IndexOf("helvetica") > -1)
			if (fontName.IndexOf("bold") > -1)
				if (fontName.IndexOf("oblique") > -1)
					afm = FontLookup.GetFontData(StandardFont.HelveticaBoldOblique);
				else
					afm = FontLookup.GetFontData(StandardFont.HelveticaBold);
			else
				if (fontName.IndexOf("oblique") > -1)
					afm = FontLookup.GetFontData(StandardFont.HelveticaOblique);
				else
					afm = FontLookup.GetFontData(StandardFont.Helvetica);
		else if (fontName.IndexOf("symbol") > -1)
			afm = FontLookup.GetFontData(StandardFont.Symbol);
		else
			afm = FontLookup.GetFontData(StandardFont.Default);
		return afm;
	}

	public static byte[] GetFontData(StandardFont afm)
	{
		return null;
	}

	/// <summary>
	/// Default is 0, the value used when no family substring matches.
	/// </summary>
	internal enum StandardFont
	{
		Default = 0,
		TimesRoman = 1,
		TimesBold = 2,
		TimesItalic = 3,
		TimesBoldItalic = 4,
		Courier = 5,
		CourierBold = 6,
		CourierOblique = 7,
		CourierBoldOblique = 8,
		Helvetica = 9,
		HelveticaBold = 10,
		HelveticaOblique = 11,
		HelveticaBoldOblique = 12,
		Symbol = 13
	}
}
