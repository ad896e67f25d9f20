namespace Bytescout.PDF
{
	/// <summary>
	/// The fourteen standard fonts, numbered from 0 to 13.
	/// </summary>
	public enum StandardFonts
	{
		Times = 0,
		TimesBold = 1,
		TimesItalic = 2,
		TimesBoldItalic = 3,
		Helvetica = 4,
		HelveticaBold = 5,
		HelveticaOblique = 6,
		HelveticaBoldOblique = 7,
		Courier = 8,
		CourierBold = 9,
		CourierOblique = 10,
		CourierBoldOblique = 11,
		Symbol = 12,
		ZapfDingbats = 13,
	}
}
