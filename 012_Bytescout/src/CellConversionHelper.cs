/*
 * Static helpers that convert between spreadsheet cell representations and .NET values: text to
 * numbers or OLE Automation date numbers, code points to UTF-16 strings, numeric codes to and from
 * CultureInfo, color strings to Color, inches to points, and zero-based column indices to and from
 * letter names. The methods share no state and can be called in any order; each stands alone. Most
 * report bad input by returning false or throwing an ArgumentException or
 * SpreadsheetReferenceException. The text measurement methods build a throwaway 1x1 bitmap on
 * every call to get a Graphics context.
 */
using System;
using System.Text;
using System.Drawing;
using System.Drawing.Text;
using System.Globalization;

using Bytescout.Spreadsheet;
using Bytescout.Spreadsheet.BaseClasses;

internal partial class CellConversionHelper
{
	/// <summary>
	/// Parse string or object, removing false negatives
	/// </summary>
	/// <param name="v">string value</param>
	/// <param name="c">culture info</param>
	/// <param name="result">result of parse</param>
	/// <returns>result of parse</returns>
	public static bool TryConvertToDouble(Object v, CultureInfo c, out double result)
	{
		// Any exception from the attempts below, including a failed date parse or an object that
		// cannot be converted, lands in the outer catch, which sets result to 0.0 and returns
		// false.
		try
		{
			if (v is string)
			{
				try
				{
					// These styles use the given culture's separators and accept signs, thousands
					// groups and exponents, so "1,234.5e2" parses in an English culture. Currency
					// symbols, parentheses and hex are not accepted, so "$5" throws here and moves
					// on to the date attempt.
					result = double.Parse((string) v, NumberStyles.AllowLeadingWhite | NumberStyles.AllowTrailingWhite | NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint | NumberStyles.AllowThousands | NumberStyles.AllowExponent, c);
				}
				catch (Exception)
				{
					// A string that is not a number is retried as a date in the same culture. It
					// is stored as its OLE Automation date number, which is whole days plus a
					// fraction for the time of day.
					result = DateTime.Parse((string) v, c, DateTimeStyles.None).ToOADate();
				}
			}
			else
			{
				result = Convert.ToDouble(v);
			}

			return true;
		}
		catch (Exception)
		{
			result = 0.0;
			return false;
		}
	}

	public static bool HasFractionalPart(double d)
	{
		double d2;

		// The value is compared with its whole part. For d = 3.25, Math.Floor gives 3 and the
		// difference 0.25 exceeds double.Epsilon, so the result is true. For 3.0 the difference is
		// 0 and the result is false.
		if (d >= 0)
		{
			d2 = Math.Floor(d);
		}
		else
		{
			d2 = Math.Floor(d) + 1;
		}

		// double.Epsilon is the smallest positive double, so any positive difference counts as a
		// fractional part.
		if ((d - d2) > double.Epsilon)
			return true;

		return false;
	}

	/// <summary>
	/// Converts a Unicode scalar value to its UTF-16 form. Values below zero, in the surrogate
	/// range D800 to DFFF, or above 10FFFF are rejected with ArgumentOutOfRangeException.
	/// </summary>
	public static string CodePointToString(int charCode)
	{
		if (charCode < 0x0 || charCode >= 0xD800 && charCode <= 0xDFFF || charCode > 0x10FFFF)
		{
			throw new ArgumentOutOfRangeException("charCode");
		}

		// Code points below 0x10000 fit in a single char.
		if (charCode < 0x10000)
		{
			return Char.ToString((char)charCode);
		}

		// Worked example: 0x1F600 minus 0x10000 is 0xF600. Its top ten bits (0xF600 >> 10 = 0x3D)
		// give the high surrogate 0xD83D, and its low ten bits (0xF600 % 0x400 = 0x200) give the
		// low surrogate 0xDE00.
		charCode -= 0x10000;

		char[] chars = new char[2];
		chars[0] = (char)((charCode >> 10) + 0xD800);
		chars[1] = (char)((charCode % 0x0400) + 0xDC00);

		return new string(chars);
	}

	/// <summary>
	/// Probes the encoding by counting the bytes it needs for a fixed two-character sample. Exactly
	/// 2 bytes returns true; any other count returns false.
	/// </summary>
	public static bool IsDoubleByteEncoding(System.Text.Encoding enc)
	{
		char[] gbk_c = new char[2];

		gbk_c[0] = (char)0x07;
		gbk_c[1] = (char)0xE3;


		if (2 == enc.GetByteCount(gbk_c))
		{
			return true;
		}

		return false;
	}


	/// <summary>
	/// Returns true exactly when CellAddress.GetCellAddress parses s without throwing. Any
	/// exception type counts as an invalid address.
	/// </summary>
	public static bool IsValidCellAddress(string s)
	{
		try
		{
			CellAddress c = CellAddress.GetCellAddress(s);
			return true;
		}
		catch (Exception)
		{
		}

		return false;
	}

	/// <summary>
	/// Runs the same test as IsValidCellAddress but also hands back the parsed address. On failure,
	/// c is a newly constructed CellAddress, so the out parameter is assigned on both paths.
	/// </summary>
	public static bool TryGetCellAddress(string s, out CellAddress c)
	{
		try
		{
			c = CellAddress.GetCellAddress(s);
			return true;
		}
		catch (Exception)
		{
		}

		c = new CellAddress();
		c.IsEmpty();
		return false;
	}

	/// <summary>
	/// Maps a numeric code to a CultureInfo built from a Windows LCID. Codes 212 and 216 build the
	/// same LCID. Any code not listed falls back to LCID 1033, which is the same culture that case
	/// 1 builds, since 0x0409 equals 1033.
	/// </summary>
	public static CultureInfo ToCulture(ushort cp)
	{
		switch (cp)
		{
			case 1: return new CultureInfo(0x0409);
			case 2: return new CultureInfo(0x1009);
			case 3: return new CultureInfo(0x000A);
			case 7: return new CultureInfo(0x0419);
			case 20: return new CultureInfo(0x0C01);
			case 27: return new CultureInfo(0x1C09);
			case 30: return new CultureInfo(0x0408);
			case 31: return new CultureInfo(0x0413);
			case 32: return new CultureInfo(0x0813);
			case 33: return new CultureInfo(0x040C);
			case 34: return new CultureInfo(0x0C0A);
			case 36: return new CultureInfo(0x040E);
			case 39: return new CultureInfo(0x0410);
			case 40: return new CultureInfo(0x0418);
			case 41: return new CultureInfo(0x0807);
			case 43: return new CultureInfo(0x0C07);
			case 44: return new CultureInfo(0x0809);
			case 45: return new CultureInfo(0x0406);
			case 46: return new CultureInfo(0x041D);
			case 47: return new CultureInfo(0x0814);
			case 48: return new CultureInfo(0x0415);
			case 49: return new CultureInfo(0x0407);
			case 51: return new CultureInfo(0x280A);
			case 52: return new CultureInfo(0x080A);
			case 54: return new CultureInfo(0x2C0A);
			case 55: return new CultureInfo(0x0416);
			case 56: return new CultureInfo(0x340A);
			case 57: return new CultureInfo(0x240A);
			case 58: return new CultureInfo(0x200A);
			case 60: return new CultureInfo(0x043E);
			case 61: return new CultureInfo(0x0C09);
			case 62: return new CultureInfo(0x0421);
			case 63: return new CultureInfo(0x3409);
			case 64: return new CultureInfo(0x1409);
			case 65: return new CultureInfo(0x1004);
			case 66: return new CultureInfo(0x041E);
			case 81: return new CultureInfo(0x0411);
			case 82: return new CultureInfo(0x0412);
			case 84: return new CultureInfo(0x042A);
			case 86: return new CultureInfo(0x0804);
			case 90: return new CultureInfo(0x041F);
			case 91: return new CultureInfo(0x0439);
			case 92: return new CultureInfo(0x0420);
			case 212: return new CultureInfo(0x1801);
			case 213: return new CultureInfo(0x1401);
			case 216: return new CultureInfo(0x1801);
			case 218: return new CultureInfo(0x1001);
			case 254: return new CultureInfo(0x0441);
			case 263: return new CultureInfo(0x3009);
			case 298: return new CultureInfo(0x0438);
			case 351: return new CultureInfo(0x0816);
			case 352: return new CultureInfo(0x140C);
			case 353: return new CultureInfo(0x1809);
			case 354: return new CultureInfo(0x040F);
			case 355: return new CultureInfo(0x041C);
			case 358: return new CultureInfo(0x040B);
			case 359: return new CultureInfo(0x0402);
			case 370: return new CultureInfo(0x0427);
			case 371: return new CultureInfo(0x0426);
			case 372: return new CultureInfo(0x0425);
			case 374: return new CultureInfo(0x042B);
			case 375: return new CultureInfo(0x0423);
			case 377: return new CultureInfo(0x180C);
			case 380: return new CultureInfo(0x0422);
			case 381: return new CultureInfo(0x0C1A);
			case 385: return new CultureInfo(0x041A);
			case 386: return new CultureInfo(0x0424);
			case 389: return new CultureInfo(0x042F);
			case 420: return new CultureInfo(0x0405);
			case 421: return new CultureInfo(0x041B);
			case 423: return new CultureInfo(0x1407);
			case 501: return new CultureInfo(0x2809);
			case 502: return new CultureInfo(0x100A);
			case 503: return new CultureInfo(0x440A);
			case 504: return new CultureInfo(0x480A);
			case 505: return new CultureInfo(0x4C0A);
			case 506: return new CultureInfo(0x140A);
			case 507: return new CultureInfo(0x180A);
			case 591: return new CultureInfo(0x400A);
			case 593: return new CultureInfo(0x300A);
			case 595: return new CultureInfo(0x3C0A);
			case 598: return new CultureInfo(0x380A);
			case 673: return new CultureInfo(0x083E);
			case 852: return new CultureInfo(0x0C04);
			case 853: return new CultureInfo(0x1404);
			case 886: return new CultureInfo(0x0404);
			case 960: return new CultureInfo(0x0465);
			case 961: return new CultureInfo(0x3001);
			case 962: return new CultureInfo(0x2C01);
			case 963: return new CultureInfo(0x045A);
			case 964: return new CultureInfo(0x0801);
			case 965: return new CultureInfo(0x3401);
			case 966: return new CultureInfo(0x0401);
			case 967: return new CultureInfo(0x2401);
			case 968: return new CultureInfo(0x2001);
			case 971: return new CultureInfo(0x3801);
			case 972: return new CultureInfo(0x040D);
			case 973: return new CultureInfo(0x3C01);
			case 974: return new CultureInfo(0x4001);
			case 976: return new CultureInfo(0x0450);
			case 981: return new CultureInfo(0x0429);
			case 994: return new CultureInfo(0x042C);
			case 995: return new CultureInfo(0x0437);
			case 996: return new CultureInfo(0x0440);
			case 998: return new CultureInfo(0x0843);
		}

		return new CultureInfo(1033);
	}

	/// <summary>
	/// Works in the reverse direction of ToCulture, keyed on c.LCID, and covers both neutral
	/// language IDs (below 0x100) and specific LCIDs. Many LCIDs share one code, so a round trip
	/// need not return the starting culture. For example, 0x0403 gives 34, and ToCulture(34) builds
	/// 0x0C0A.
	/// </summary>
	public static ushort GetLanguageCode(CultureInfo c)
	{
		switch (c.LCID)
		{
			case 0x01: return 971;
			case 0x02: return 359;
			case 0x03: return 34;
			case 0x04: return 86;
			case 0x05: return 420;
			case 0x06: return 45;
			case 0x07: return 49;
			case 0x08: return 30;
			case 0x0A: return 34;
			case 0x0B: return 358;
			case 0x0C: return 33;
			case 0x0D: return 972;
			case 0x0E: return 36;
			case 0x0F: return 354;
			case 0x10: return 39;
			case 0x11: return 81;
			case 0x12: return 82;
			case 0x13: return 31;
			case 0x14: return 47;
			case 0x15: return 48;
			case 0x16: return 351;
			case 0x18: return 40;
			case 0x19: return 7;
			case 0x1A: return 385;
			case 0x1B: return 421;
			case 0x1C: return 355;
			case 0x1D: return 46;
			case 0x1E: return 66;
			case 0x1F: return 90;
			case 0x20: return 92;
			case 0x21: return 62;
			case 0x22: return 380;
			case 0x23: return 375;
			case 0x24: return 386;
			case 0x25: return 372;
			case 0x26: return 371;
			case 0x27: return 370;
			case 0x29: return 981;
			case 0x2A: return 84;
			case 0x2B: return 374;
			case 0x2C: return 994;
			case 0x2D: return 34;
			case 0x2F: return 389;
			case 0x36: return 27;
			case 0x37: return 995;
			case 0x38: return 298;
			case 0x39: return 91;
			case 0x3E: return 60;
			case 0x3F: return 7;
			case 0x40: return 996;
			case 0x41: return 254;
			case 0x43: return 998;
			case 0x44: return 7;
			case 0x46: return 91;
			case 0x47: return 91;
			case 0x49: return 91;
			case 0x4A: return 91;
			case 0x4B: return 91;
			case 0x4E: return 91;
			case 0x4F: return 91;
			case 0x50: return 976;
			case 0x56: return 34;
			case 0x57: return 91;
			case 0x5A: return 963;
			case 0x65: return 960;
			case 0x0401: return 966;
			case 0x0402: return 359;
			case 0x0403: return 34;
			case 0x0404: return 886;
			case 0x0405: return 420;
			case 0x0406: return 45;
			case 0x0407: return 49;
			case 0x0408: return 30;
			case 0x040B: return 358;
			case 0x040C: return 33;
			case 0x040D: return 972;
			case 0x040E: return 36;
			case 0x040F: return 354;
			case 0x0410: return 39;
			case 0x0411: return 81;
			case 0x0412: return 82;
			case 0x0413: return 31;
			case 0x0414: return 47;
			case 0x0415: return 48;
			case 0x0416: return 55;
			case 0x0418: return 40;
			case 0x0419: return 7;
			case 0x041A: return 385;
			case 0x041B: return 421;
			case 0x041C: return 355;
			case 0x041D: return 46;
			case 0x041E: return 66;
			case 0x041F: return 90;
			case 0x0420: return 92;
			case 0x0421: return 62;
			case 0x0422: return 380;
			case 0x0423: return 375;
			case 0x0424: return 386;
			case 0x0425: return 372;
			case 0x0426: return 371;
			case 0x0427: return 370;
			case 0x0429: return 981;
			case 0x042A: return 84;
			case 0x042B: return 374;
			case 0x042C: return 994;
			case 0x042D: return 34;
			case 0x042F: return 389;
			case 0x0436: return 27;
			case 0x0437: return 995;
			case 0x0438: return 298;
			case 0x0439: return 91;
			case 0x043E: return 60;
			case 0x043F: return 7;
			case 0x0440: return 996;
			case 0x0441: return 254;
			case 0x0443: return 998;
			case 0x0444: return 7;
			case 0x0446: return 91;
			case 0x0447: return 91;
			case 0x0449: return 91;
			case 0x044A: return 91;
			case 0x044B: return 91;
			case 0x044E: return 91;
			case 0x044F: return 91;
			case 0x0450: return 976;
			case 0x0456: return 34;
			case 0x0457: return 91;
			case 0x045A: return 963;
			case 0x0465: return 960;
			case 0x0801: return 964;
			case 0x0804: return 86;
			case 0x0807: return 41;
			case 0x0809: return 44;
			case 0x080A: return 52;
			case 0x080C: return 32;
			case 0x0810: return 41;
			case 0x0813: return 32;
			case 0x0814: return 47;
			case 0x0816: return 351;
			case 0x081A: return 381;
			case 0x081D: return 358;
			case 0x082C: return 994;
			case 0x083E: return 673;
			case 0x0843: return 998;
			case 0x0C01: return 20;
			case 0x0C04: return 852;
			case 0x0C07: return 43;
			case 0x0C09: return 61;
			case 0x0C0A: return 34;
			case 0x0C0C: return 2;
			case 0x0C1A: return 381;
			case 0x1001: return 218;
			case 0x1004: return 65;
			case 0x1007: return 352;
			case 0x1009: return 2;
			case 0x100A: return 502;
			case 0x100C: return 41;
			case 0x1401: return 213;
			case 0x1404: return 853;
			case 0x1407: return 423;
			case 0x1409: return 64;
			case 0x140A: return 506;
			case 0x140C: return 352;
			case 0x1801: return 216;
			case 0x1809: return 353;
			case 0x180A: return 507;
			case 0x180C: return 377;
			case 0x1C01: return 27;
			case 0x1C09: return 27;
			case 0x1C0A: return 3;
			case 0x2001: return 968;
			case 0x200A: return 58;
			case 0x2401: return 967;
			case 0x240A: return 57;
			case 0x2801: return 963;
			case 0x2809: return 501;
			case 0x280A: return 51;
			case 0x2C01: return 962;
			case 0x2C0A: return 54;
			case 0x3001: return 961;
			case 0x3009: return 263;
			case 0x300A: return 593;
			case 0x3401: return 965;
			case 0x3409: return 63;
			case 0x340A: return 56;
			case 0x3801: return 971;
			case 0x380A: return 598;
			case 0x3C01: return 973;
			case 0x3C0A: return 595;
			case 0x4001: return 974;
			case 0x400A: return 591;
			case 0x440A: return 503;
			case 0x480A: return 504;
			case 0x4C0A: return 505;
			case 0x500A: return 3;
			case 0x7C04: return 86;
		}

		// Unmapped LCIDs return 1, which ToCulture turns back into LCID 0x0409.
		return 1;
	}

	/// <summary>
	/// Splits on any of the characters in c. With removeEmpty set, zero-length pieces produced by
	/// adjacent or edge separators are dropped, so "a,,b," with a comma separator gives ["a","b"]
	/// instead of ["a","","b",""].
	/// </summary>
	public static string[] SplitStrings(string s, char[] c, bool removeEmpty)
	{
		string[] a = s.Split(c);
		StringList ea = new StringList();

		if (!removeEmpty)
		{
			return a;
		}
		foreach (string x in a)
		{
			if (x != string.Empty)
				ea.Add(x);
		}

		return ea.ToArray();
	}

	/// <summary>
	/// Drops the alpha channel and writes each component as two uppercase hex digits. For example,
	/// R=255, G=128, B=0 gives "#FF8000".
	/// </summary>
	public static string ColorToHex(System.Drawing.Color c)
	{
		string str_color = "";
		str_color = "#" + c.R.ToString("X2") + c.G.ToString("X2") + c.B.ToString("X2");
		return str_color;
	}

	public static System.Drawing.Color ParseColor(string s)
	{
		// A null or empty string is treated as no color rather than as an error.
		if (s == null || s.Length == 0)
			return Color.Empty;

		// A string starting with '#' is parsed as hex only when its length is 4 or 7. Any other
		// length falls through to the name lookup below, which then fails.
		if (s[0] == '#')
		{
			// A non-hex digit makes Convert.ToInt32 throw FormatException, which this method does
			// not catch.
			if (s.Length == 7)
				return Color.FromArgb(Convert.ToInt32(s.Substring(1, 2), 16), Convert.ToInt32(s.Substring(3, 2), 16), Convert.ToInt32(s.Substring(5, 2), 16));
			else if (s.Length == 4)
			{
				// In the short form each digit is doubled, so "#F80" reads as FF, 88, 00.
				string r = s[1].ToString();
				string g = s[2].ToString();
				string b = s[3].ToString();

				return Color.FromArgb(Convert.ToInt32(r + r, 16), Convert.ToInt32(g + g, 16), Convert.ToInt32(b + b, 16));
			}
		}

		Color c;
		// Names in this switch are matched case-insensitively and mapped to SystemColors. The name
		// "gray" is mapped to Color.LightGray, not Color.Gray.
		switch (s.ToLower())
		{
			case "activeborder":		return SystemColors.ActiveBorder;
			case "activecaption":		return SystemColors.ActiveCaption;
			case "appworkspace":		return SystemColors.AppWorkspace;
			case "background":			return SystemColors.Desktop;
			case "btnface":				return SystemColors.Control;
			case "buttonface":			return SystemColors.Control;
			case "btnhighlight":		return SystemColors.ControlLightLight;
			case "btnshadow":			return SystemColors.ControlDark;
			case "btntext":				return SystemColors.ControlText;
			case "captiontext":			return SystemColors.ActiveCaptionText;
			case "graytext":			return SystemColors.GrayText;
			case "highlight":			return SystemColors.Highlight;
			case "highlighttext":		return SystemColors.HighlightText;
			case "inactiveborder":		return SystemColors.InactiveBorder;
			case "inactivecaption":		return SystemColors.InactiveCaption;
			case "inactivecaptiontext": return SystemColors.InactiveCaptionText;
			case "info":				return SystemColors.Info;
			case "menu":				return SystemColors.Menu;
			case "menutext":			return SystemColors.MenuText;
			case "scrollbar":			return SystemColors.ScrollBar;
			case "threeddarkshadow":	return SystemColors.ControlDarkDark;
			case "buttonhighlight":		return SystemColors.ControlLight;
			case "window":				return SystemColors.Window;
			case "windowframe":			return SystemColors.WindowFrame;
			case "windowtext":			return SystemColors.WindowText;
			case "gray":				return Color.LightGray;
		}

		try
		{
			// Any other string is looked up by reflection as a static Color property, which is
			// case-sensitive, so "Red" resolves but "red" does not. When no such property exists,
			// GetProperty returns null and the call throws, which is reported as
			// ArgumentException.
			c = (Color) typeof(Color).GetProperty(s).GetValue(null, null);
		}
		catch
		{
			throw new ArgumentException("Invalid color string");
		}
		return c;
	}

	public static double InchesToPoints(double s)
	{
		// There are 72 points per inch, so 1.5 inches is 108 points.
		return s * 72.0;
	}

	public static double PointsToInches(double s)
	{
		return s / 72.0;
	}

	public static bool ByteArraysEqual(byte[] a, byte[] b)
	{
		// The same reference counts as equal, and that includes both arrays being null. After
		// that, one null, a length mismatch or the first differing byte returns false.
		if (a == b)
			return true;

		if (a == null || b == null)
			return false;

		if (a.Length != b.Length)
			return false;

		for (int i = 0; i < a.Length; i++)
		{
			if (a[i] != b[i])
				return false;
		}

		return true;
	}

	public static int MeasureTextWidth(string s, Font f)
	{
		using (Bitmap vbmp = new Bitmap(1, 1))
		using (Graphics g = Graphics.FromImage(vbmp))
		{
			// The width comes back in the device units of the bitmap's Graphics, which are pixels
			// at its resolution. It is rounded with Math.Round, whose default sends .5 to the
			// nearest even integer.
			return (int) Math.Round(g.MeasureString(s, f).Width);
		}
	}

	public static double MeasureTextWidthInPoints(string s, Font f)
	{
		using (Bitmap vbmp = new Bitmap(1, 1))
		using (Graphics g = Graphics.FromImage(vbmp))
		{
			double w = g.MeasureString(s, f).Width;

			// Converts the measured width to points by scaling with 72 over the horizontal DPI. At
			// 96 DPI, 96 pixels become 72 points.
			w *= (72.0f / g.DpiX);
			return w;
		}
	}

	/// <summary>
	/// Converts a zero-based column index to letters: 0 gives "A", 25 gives "Z" and 26 gives "AA".
	/// A negative index throws.
	/// </summary>
	public static string ToColumnName(int a)
	{
		int first;
		string res;

		if (a < 0)
			throw new SpreadsheetReferenceException("Column value should be >= 0");

		// Switches to a one-based count so the arithmetic below works with A = 1.
		a++;
		res = string.Empty;
		int max;
		// The log term estimates the highest letter position. Worked for input 26: a becomes 27,
		// log base 26 of 25 × 28 = 700 is about 2.01, that rounds to 2, and so i starts at 1.
		for (int i = Convert.ToInt32(Math.Log((25.0 * (Convert.ToDouble(a)+ 1.0)), 26)) - 1; i >= 0; i--)
		{
			// first is the number of columns that have at most i letters, computed as (26^(i+1) −
			// 1) / 25 − 1. For a = 27 and i = 1, first is 26, and (27 − 26 − 1) / 26 % 26 = 0
			// gives 'A'. At i = 0, first is 0, and (27 − 1) % 26 = 0 gives another 'A', so the
			// result is "AA".
			first = Convert.ToInt32(Math.Pow(26, i + 1) - 1) / 25 - 1;
			max = first;
			// A position adds a letter only when a exceeds the number of columns with at most i
			// letters.
			if (a > max)
				res += (char) ((a - max - 1) / Convert.ToInt32(Math.Pow(26, i)) % 26 + 65);
		}
        return res;
	}

	/// <summary>
	/// Converts a column name back to its index, case-insensitively. "AB" gives 1 × 26 from the
	/// loop plus 'B' − 'A' − ... = 1 for the last letter, so the result is 27, the inverse of
	/// ToColumnName(27).
	/// </summary>
	public static ushort FromColumnName(string col)
	{
		col = col.ToUpper();

		byte coloffset = 64;
		ushort Cell_Num = 0;

		// Every letter except the last is counted one-based (A = 1) and weighted by 26 raised to
		// its distance from the end. The last letter is added zero-based below.
		for (int i = col.Length - 1; i > 0; i--)
		{
			int curColVal = ((byte) col[i - 1] - coloffset);
			if (curColVal > 26)
				throw new SpreadsheetReferenceException("Out of Range exception");

			Cell_Num += (ushort) (curColVal * Math.Pow(26, col.Length - i));
		}

		// An empty string fails here with IndexOutOfRangeException. Characters below 'A' wrap
		// around in the byte cast to values above 25, so they throw just like letters past 'Z'.
		byte lowest_byte = (byte) ((byte) col[col.Length - 1]
		                   - coloffset - 1);
		if (lowest_byte > 25)
			throw new SpreadsheetReferenceException("Out of Range exception");

		Cell_Num += lowest_byte;

		return Cell_Num;
	}
}
