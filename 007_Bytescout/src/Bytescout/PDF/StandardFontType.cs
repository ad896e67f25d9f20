/*
 * Names the fourteen standard fonts, coded 0 to 13; the four styles of each family take
 * consecutive codes.
 */
namespace Bytescout.PDF
{
	public enum StandardFontType
	{
		ZapfDingbats = 13,
		Symbol = 12,
		CourierBoldOblique = 11,
		CourierOblique = 10,
		CourierBold = 9,
		Courier = 8,
		TimesBoldItalic = 7,
		TimesItalic = 6,
		TimesBold = 5,
		TimesRoman = 4,
		HelveticaBoldOblique = 3,
		HelveticaOblique = 2,
		HelveticaBold = 1,
		Helvetica = 0
	}
}
