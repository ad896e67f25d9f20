/// <summary>
/// Glyph widths of the standard fonts, one width table per font (the oblique and italic faces of
/// Courier and Helvetica share the widths of their upright faces).
/// </summary>
internal static class StandardFontMetrics
{
	internal static readonly ICharClassifier Courier = new CharCodeTable();

	internal static readonly ICharClassifier CourierBold = Courier;

	internal static readonly ICharClassifier CourierOblique = Courier;

	internal static readonly ICharClassifier CourierBoldOblique = Courier;

	internal static readonly ICharClassifier Helvetica = new CharTable();

	internal static readonly ICharClassifier HelveticaOblique = Helvetica;

	internal static readonly ICharClassifier HelveticaBold = new CharValueLookup();

	internal static readonly ICharClassifier HelveticaBoldOblique = HelveticaBold;

	internal static readonly ICharClassifier Times = new CharFlagTable();

	internal static readonly ICharClassifier TimesBold = new CharLookupTable();

	internal static readonly ICharClassifier TimesItalic = new CharCodeLookup();

	internal static readonly ICharClassifier TimesBoldItalic = new CharCodeTable2();

	internal static readonly ICharClassifier Symbol = new CharClassifier();

	internal static readonly ICharClassifier ZapfDingbats = new CharClassTable();
}
