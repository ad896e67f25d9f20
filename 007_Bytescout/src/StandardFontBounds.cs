using System.Drawing;
using Bytescout.PDF;

/// <summary>
/// Font bounding boxes of the standard fonts (left, bottom, right, top in 1/1000 em; the
/// rectangle's Width and Height hold right and top, as the font tables do), from the metrics of
/// the metric-compatible URW base 35 fonts.
/// </summary>
internal static class StandardFontBounds
{
	internal static Rectangle GetBounds(StandardFonts font)
	{
		switch (font)
		{
			case StandardFonts.Times: return new Rectangle(-168, -281, 1000, 1053);
			case StandardFonts.TimesBold: return new Rectangle(-168, -341, 1079, 1044);
			case StandardFonts.TimesItalic: return new Rectangle(-169, -270, 1085, 951);
			case StandardFonts.TimesBoldItalic: return new Rectangle(-200, -324, 1154, 972);
			case StandardFonts.Helvetica: return new Rectangle(-210, -299, 1032, 1075);
			case StandardFonts.HelveticaBold: return new Rectangle(-188, -307, 1069, 1070);
			case StandardFonts.HelveticaOblique: return new Rectangle(-144, -284, 1154, 1070);
			case StandardFonts.HelveticaBoldOblique: return new Rectangle(-144, -309, 1196, 1073);
			case StandardFonts.Courier: return new Rectangle(-161, -317, 761, 933);
			case StandardFonts.CourierBold: return new Rectangle(-161, -393, 761, 1007);
			case StandardFonts.CourierOblique: return new Rectangle(-161, -317, 792, 933);
			case StandardFonts.CourierBoldOblique: return new Rectangle(-161, -393, 844, 997);
			case StandardFonts.Symbol: return new Rectangle(-180, -293, 1090, 1010);
			case StandardFonts.ZapfDingbats: return new Rectangle(-1, -144, 981, 819);
			default: return default(Rectangle);
		}
	}
}
