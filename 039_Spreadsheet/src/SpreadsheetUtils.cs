/*
 * Static helpers for a spreadsheet engine, with no shared state, so each method can be called on
 * its own in any order. They cover turning cell values into doubles and ordering them, building
 * strings from Unicode code points, and checking cell addresses through CellAddress. They also map
 * between numeric country codes and CultureInfo objects, and handle splitting, color, unit and
 * text-width conversions. The last pair converts spreadsheet column letters to zero-based indexes
 * and back.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Globalization;
using System.Text;
using Bytescout.Spreadsheet;
using Bytescout.Spreadsheet.BaseClasses;

internal class SpreadsheetUtils
{
	public static bool TryConvertToDouble(object value, CultureInfo culture, out double result)
	{
		try
		{
			if (value is string)
			{
				try
				{
					// Accepts a sign, a decimal point, an exponent and thousands separators from
					// the given culture, so "1,234.5" under a comma-grouping culture gives 1234.5.
					result = double.Parse((string)value, NumberStyles.Float | NumberStyles.AllowThousands | NumberStyles.AllowLeadingSign, culture);
					return true;
				}
				catch (Exception)
				{
					// A string that is not a number is parsed as a date and stored as an OLE
					// Automation serial, so "2000-01-01" becomes 36526. If this parse also throws,
					// the outer catch returns false.
					result = DateTime.Parse((string)value, culture, DateTimeStyles.None).ToOADate();
					return true;
				}
			}
			// Non-string values such as numeric types, bool or IConvertible objects go through the
			// standard conversion. Anything it rejects lands in the catch below.
			result = Convert.ToDouble(value);
			return true;
		}
		catch (Exception)
		{
			result = 0.0;
			return false;
		}
	}

	/// <summary>Compare two objects</summary>
	/// <param name="obj1">First object to compare</param>
	/// <param name="obj2">Second object to compare</param>
	/// <returns>Return 0 if are equal. Return Int32.MinValue is object can't be compared. Return -1 if first is less than the second object, return 1 if the first is greater that the second.</returns>
	public static int CompareValues(object obj1, object obj2)
	{
		// NaN marks that an operand has not yet been given a numeric form. The later checks rely
		// on this to tell which stage each operand reached.
		double num1 = double.NaN;
		double num2 = double.NaN;
		string text1 = string.Empty;
		string text2 = string.Empty;
		// Every built-in numeric type, including decimal, is widened to double so that mixed types
		// such as int and float compare by value.
		if (!(!(obj1 is byte) && !(obj1 is sbyte) && !(obj1 is short) && !(obj1 is ushort) && !(obj1 is int) && !(obj1 is uint) && !(obj1 is long) && !(obj1 is ulong) && !(obj1 is float) && !(obj1 is double)) || obj1 is decimal)
		{
			num1 = Convert.ToDouble(obj1);
		}
		if (!(!(obj2 is byte) && !(obj2 is sbyte) && !(obj2 is short) && !(obj2 is ushort) && !(obj2 is int) && !(obj2 is uint) && !(obj2 is long) && !(obj2 is ulong) && !(obj2 is float) && !(obj2 is double)) || obj2 is decimal)
		{
			num2 = Convert.ToDouble(obj2);
		}
		// DateTime values join the numeric group as OA serials, so a date can be ordered against a
		// plain number such as 36526.
		if (obj1 is DateTime)
		{
			num1 = ((DateTime)obj1).ToOADate();
		}
		if (obj2 is DateTime)
		{
			num2 = ((DateTime)obj2).ToOADate();
		}
		// When both operands are numeric, the result comes from comparing the doubles and is -1, 0
		// or 1.
		if (!double.IsNaN(num1) && !double.IsNaN(num2))
		{
			return Comparer.Default.Compare(num1, num2);
		}
		// Exactly one operand is numeric here, for example 5 against "5" or 5 against true. Such
		// pairs are reported as not comparable rather than falling through to the bool or text
		// stages.
		if (!double.IsNaN(num1) || !double.IsNaN(num2))
		{
			return int.MinValue;
		}
		// Bools are considered only after the numeric stage, mapping true to 1 and false to 0, so
		// true against false returns 1.
		if (obj1 is bool)
		{
			num1 = (((bool)obj1) ? 1 : 0);
		}
		if (obj2 is bool)
		{
			num2 = (((bool)obj2) ? 1 : 0);
		}
		if (!double.IsNaN(num1) && !double.IsNaN(num2))
		{
			return Comparer.Default.Compare(num1, num2);
		}
		if (!double.IsNaN(num1) || !double.IsNaN(num2))
		{
			return int.MinValue;
		}
		// Operands that are neither numeric, dates nor bools are ordered by their ToString text
		// using the default comparer.
		text1 = obj1.ToString();
		text2 = obj2.ToString();
		return Comparer.Default.Compare(text1, text2);
	}

	/// <summary>
	/// Check if double value is not an integer.
	/// </summary>
	public static bool IsNonInteger(double value)
	{
		double whole;
		if (value < 0.0)
		{
			whole = Math.Floor(value) + 1.0;
		}
		else
		{
			whole = Math.Floor(value);
		}
		// Double.Epsilon is the smallest positive double, so for a non-negative value any
		// fractional part counts: 2.5 gives 0.5 and true, while 2.0 gives 0 and false.
		return value - whole > double.Epsilon;
	}

	public static string CodePointToString(int codePoint)
	{
		// Rejects values outside 0 to 0x10FFFF and the surrogate block 0xD800 to 0xDFFF, because a
		// lone surrogate is not a valid code point.
		if (codePoint < 0 || codePoint > 1114111 || (codePoint >= 55296 && codePoint <= 57343))
		{
			throw new ArgumentOutOfRangeException(StringTable3.GetString("", 63283), StringTable3.GetString("", 61162));
		}
		// Code points below 0x10000 fit in a single UTF-16 char.
		if (codePoint < 65536)
		{
			return char.ToString((char)codePoint);
		}
		// Builds a UTF-16 surrogate pair from the 20-bit remainder. For U+1F600, 128512 - 65536 =
		// 62976, which gives 61 and 512, so the pair is 0xD83D, 0xDE00.
		codePoint -= 65536;
		return new string(new char[2]
		{
			(char)(codePoint / 1024 + 55296),
			(char)(codePoint % 1024 + 56320)
		});
	}

	public static bool IsUnicodeEncoding(Encoding encoding)
	{
		// Encodes two sample chars, one ASCII control char and one Latin letter with a diacritic.
		char[] chars = new char[2] { '\a', 'ã' };
		int byteCount = encoding.GetByteCount(chars);
		// The result is true only when the two chars take one byte each. UTF-16 needs 4 bytes and
		// UTF-8 needs 3, so both return false.
		return byteCount == 2;
	}

	/// <summary>
	/// Determines whether [is range address] [the specified address].
	/// </summary>
	/// <param name="address">The address.</param>
	/// <returns>
	/// 	<c>true</c> if [is range address] [the specified address]; otherwise, <c>false</c>.
	/// </returns>
	public static bool IsValidCellAddress(string address)
	{
		try
		{
			// The address counts as valid exactly when parsing does not throw. Any exception type
			// is treated as invalid.
			CellAddress.GetCellAddress(address);
			return true;
		}
		catch (Exception)
		{
			return false;
		}
	}

	/// <summary>
	/// Determines whether [is range address] [the specified address].
	/// </summary>
	/// <param name="address">The address.</param>
	/// <returns>
	/// 	<c>true</c> if [is range address] [the specified address]; otherwise, <c>false</c>.
	/// </returns>
	public static bool TryGetCellAddress(string address, out CellAddress cellAddress)
	{
		try
		{
			cellAddress = CellAddress.GetCellAddress(address);
			return true;
		}
		catch (Exception)
		{
			// On failure the out parameter still receives a freshly constructed CellAddress, so
			// callers must check the return value.
			cellAddress = new CellAddress();
			cellAddress.IsEmpty();
			return false;
		}
	}

	/// <summary>
	/// Gets culture by its country code.
	/// </summary>
	/// <param name="code">The country code.</param>
	/// <returns>Instance of CultureInfo.</returns>
	public static CultureInfo GetCultureFromCode(ushort code)
	{
		// Each known country code maps to a fixed LCID. Several codes can share one LCID, as 212
		// and 216 both do with 6145.
		switch (code)
		{
			case 1:
				return new CultureInfo(1033);
			case 2:
				return new CultureInfo(4105);
			case 3:
				return new CultureInfo(10);
			case 7:
				return new CultureInfo(1049);
			case 20:
				return new CultureInfo(3073);
			case 27:
				return new CultureInfo(7177);
			case 30:
				return new CultureInfo(1032);
			case 31:
				return new CultureInfo(1043);
			case 32:
				return new CultureInfo(2067);
			case 33:
				return new CultureInfo(1036);
			case 34:
				return new CultureInfo(3082);
			case 36:
				return new CultureInfo(1038);
			case 39:
				return new CultureInfo(1040);
			case 40:
				return new CultureInfo(1048);
			case 41:
				return new CultureInfo(2055);
			case 43:
				return new CultureInfo(3079);
			case 44:
				return new CultureInfo(2057);
			case 45:
				return new CultureInfo(1030);
			case 46:
				return new CultureInfo(1053);
			case 47:
				return new CultureInfo(2068);
			case 48:
				return new CultureInfo(1045);
			case 49:
				return new CultureInfo(1031);
			case 51:
				return new CultureInfo(10250);
			case 52:
				return new CultureInfo(2058);
			case 54:
				return new CultureInfo(11274);
			case 55:
				return new CultureInfo(1046);
			case 56:
				return new CultureInfo(13322);
			case 57:
				return new CultureInfo(9226);
			case 58:
				return new CultureInfo(8202);
			case 60:
				return new CultureInfo(1086);
			case 61:
				return new CultureInfo(3081);
			case 62:
				return new CultureInfo(1057);
			case 63:
				return new CultureInfo(13321);
			case 64:
				return new CultureInfo(5129);
			case 65:
				return new CultureInfo(4100);
			case 66:
				return new CultureInfo(1054);
			case 81:
				return new CultureInfo(1041);
			case 82:
				return new CultureInfo(1042);
			case 84:
				return new CultureInfo(1066);
			case 86:
				return new CultureInfo(2052);
			case 90:
				return new CultureInfo(1055);
			case 91:
				return new CultureInfo(1081);
			case 92:
				return new CultureInfo(1056);
			case 212:
				return new CultureInfo(6145);
			case 213:
				return new CultureInfo(5121);
			case 216:
				return new CultureInfo(6145);
			case 218:
				return new CultureInfo(4097);
			case 254:
				return new CultureInfo(1089);
			case 263:
				return new CultureInfo(12297);
			case 298:
				return new CultureInfo(1080);
			case 351:
				return new CultureInfo(2070);
			case 352:
				return new CultureInfo(5132);
			case 353:
				return new CultureInfo(6153);
			case 354:
				return new CultureInfo(1039);
			case 355:
				return new CultureInfo(1052);
			case 358:
				return new CultureInfo(1035);
			case 359:
				return new CultureInfo(1026);
			case 370:
				return new CultureInfo(1063);
			case 371:
				return new CultureInfo(1062);
			case 372:
				return new CultureInfo(1061);
			case 374:
				return new CultureInfo(1067);
			case 375:
				return new CultureInfo(1059);
			case 377:
				return new CultureInfo(6156);
			case 380:
				return new CultureInfo(1058);
			case 381:
				return new CultureInfo(3098);
			case 385:
				return new CultureInfo(1050);
			case 386:
				return new CultureInfo(1060);
			case 389:
				return new CultureInfo(1071);
			case 420:
				return new CultureInfo(1029);
			case 421:
				return new CultureInfo(1051);
			case 423:
				return new CultureInfo(5127);
			case 501:
				return new CultureInfo(10249);
			case 502:
				return new CultureInfo(4106);
			case 503:
				return new CultureInfo(17418);
			case 504:
				return new CultureInfo(18442);
			case 505:
				return new CultureInfo(19466);
			case 506:
				return new CultureInfo(5130);
			case 507:
				return new CultureInfo(6154);
			case 591:
				return new CultureInfo(16394);
			case 593:
				return new CultureInfo(12298);
			case 596:
				return new CultureInfo(15370);
			case 598:
				return new CultureInfo(14346);
			case 673:
				return new CultureInfo(2110);
			case 852:
				return new CultureInfo(3076);
			case 853:
				return new CultureInfo(5124);
			case 886:
				return new CultureInfo(1028);
			case 960:
				return new CultureInfo(1125);
			case 961:
				return new CultureInfo(12289);
			case 962:
				return new CultureInfo(11265);
			case 963:
				return new CultureInfo(1114);
			case 964:
				return new CultureInfo(2049);
			case 965:
				return new CultureInfo(13313);
			case 966:
				return new CultureInfo(1025);
			case 967:
				return new CultureInfo(9217);
			case 968:
				return new CultureInfo(8193);
			case 971:
				return new CultureInfo(14337);
			case 972:
				return new CultureInfo(1037);
			case 973:
				return new CultureInfo(15361);
			case 974:
				return new CultureInfo(16385);
			case 976:
				return new CultureInfo(1104);
			case 981:
				return new CultureInfo(1065);
			case 994:
				return new CultureInfo(1068);
			case 995:
				return new CultureInfo(1079);
			case 996:
				return new CultureInfo(1088);
			case 998:
				return new CultureInfo(2115);
		}
		// Any code not listed falls back to the same LCID as code 1.
		return new CultureInfo(1033);
	}

	/// <summary>
	/// Gets the country code for the specified culture.
	/// </summary>
	/// <param name="culture">The CultureInfo object.</param>
	/// <returns>The country code.</returns>
	public static ushort GetCodeFromCulture(CultureInfo culture)
	{
		// Roughly the inverse of GetCultureFromCode. It matches both small language-only LCIDs and
		// full LCIDs, so many cultures collapse onto one code. Because of shared entries the round
		// trip is not always exact: 212 gives 6145, which maps back to 216.
		switch (culture.LCID)
		{
			case 1:
			case 14337:
				return 971;
			case 2:
			case 1026:
				return 359;
			case 3:
			case 10:
			case 45:
			case 86:
			case 1027:
			case 1069:
			case 1110:
			case 3082:
				// Eight LCIDs all land on code 34, and GetCultureFromCode(34) returns 3082, one of
				// them.
				return 34;
			case 4:
			case 2052:
			case 31748:
				return 86;
			case 5:
			case 1029:
				return 420;
			case 6:
			case 1030:
				return 45;
			case 7:
			case 1031:
				return 49;
			case 8:
			case 1032:
				return 30;
			case 11:
			case 1035:
			case 2077:
				return 358;
			case 12:
			case 1036:
				return 33;
			case 13:
			case 1037:
				return 972;
			case 14:
			case 1038:
				return 36;
			case 15:
			case 1039:
				return 354;
			case 16:
			case 1040:
				return 39;
			case 17:
			case 1041:
				return 81;
			case 18:
			case 1042:
				return 82;
			case 19:
			case 1043:
				return 31;
			case 20:
			case 1044:
			case 2068:
				return 47;
			case 21:
			case 1045:
				return 48;
			case 22:
			case 2070:
				return 351;
			case 24:
			case 1048:
				return 40;
			case 25:
			case 63:
			case 68:
			case 1049:
			case 1087:
			case 1092:
				return 7;
			case 26:
			case 1050:
				return 385;
			case 27:
			case 1051:
				return 421;
			case 28:
			case 1052:
				return 355;
			case 29:
			case 1053:
				return 46;
			case 30:
			case 1054:
				return 66;
			case 31:
			case 1055:
				return 90;
			case 32:
			case 1056:
				return 92;
			case 33:
			case 1057:
				return 62;
			case 34:
			case 1058:
				return 380;
			case 35:
			case 1059:
				return 375;
			case 36:
			case 1060:
				return 386;
			case 37:
			case 1061:
				return 372;
			case 38:
			case 1062:
				return 371;
			case 39:
			case 1063:
				return 370;
			case 41:
			case 1065:
				return 981;
			case 42:
			case 1066:
				return 84;
			case 43:
			case 1067:
				return 374;
			case 44:
			case 1068:
			case 2092:
				return 994;
			case 54:
			case 1078:
			case 7169:
			case 7177:
				return 27;
			case 55:
			case 1079:
				return 995;
			case 56:
			case 1080:
				return 298;
			case 57:
			case 70:
			case 71:
			case 73:
			case 74:
			case 75:
			case 78:
			case 79:
			case 87:
			case 1081:
			case 1094:
			case 1095:
			case 1097:
			case 1098:
			case 1099:
			case 1102:
			case 1103:
			case 1111:
				return 91;
			case 62:
			case 1086:
				return 60;
			case 64:
			case 1088:
				return 996;
			case 65:
			case 1089:
				return 254;
			case 67:
			case 1091:
			case 2115:
				return 998;
			case 80:
			case 1104:
				return 976;
			case 90:
			case 1114:
			case 10241:
				return 963;
			case 101:
			case 1125:
				return 960;
			case 1025:
				return 966;
			case 1028:
				return 886;
			case 1046:
				return 55;
			case 1071:
				return 389;
			case 2049:
				return 964;
			case 2055:
			case 2064:
			case 4108:
				return 41;
			case 2057:
				return 44;
			case 2058:
				return 52;
			case 2060:
			case 2067:
				return 32;
			case 2074:
			case 3098:
				return 381;
			case 2110:
				return 673;
			case 3073:
				return 20;
			case 3076:
				return 852;
			case 3079:
				return 43;
			case 3081:
				return 61;
			case 3084:
			case 4105:
				return 2;
			case 5121:
				return 213;
			case 4097:
				return 218;
			case 6145:
				return 216;
			case 8193:
				return 968;
			case 5124:
				return 853;
			case 4100:
				return 65;
			case 6153:
				return 353;
			case 5129:
				return 64;
			case 4103:
			case 5132:
				return 352;
			case 6156:
				return 377;
			case 5127:
				return 423;
			case 5130:
				return 506;
			case 7178:
			case 20490:
				return 3;
			case 4106:
				return 502;
			case 6154:
				return 507;
			case 8202:
				return 58;
			case 9217:
				return 967;
			case 9226:
				return 57;
			case 10249:
				return 501;
			case 10250:
				return 51;
			case 11265:
				return 962;
			case 11274:
				return 54;
			case 12289:
				return 961;
			case 12297:
				return 263;
			case 12298:
				return 593;
			case 13313:
				return 965;
			case 13321:
				return 63;
			case 13322:
				return 56;
			case 15361:
				return 973;
			case 15370:
				return 595;
			case 14346:
				return 598;
			case 16385:
				return 974;
			case 16394:
				return 591;
			case 17418:
				return 503;
			case 18442:
				return 504;
			case 19466:
				return 505;
		}
		// Unlisted LCIDs return 1, mirroring the fallback in GetCultureFromCode.
		return 1;
	}

	/// <summary>
	/// Split string using separators. Skip the empty words if requested. This method replace Split string.
	/// </summary>
	public static string[] SplitNonEmpty(string value, char[] separators, bool skipEmpty)
	{
		// String.Split keeps empty pieces between adjacent separators, so "a,,b" split on ','
		// gives "a", "" and "b". The loops below decide whether the empty one survives.
		string[] array = value.Split(separators);
		StringList list = new StringList();
		// With skipEmpty, "a,,b" yields "a" and "b", and an empty input yields an empty array,
		// since Split returns one empty piece.
		if (skipEmpty)
		{
			foreach (string text in array)
			{
				if (text != string.Empty)
				{
					list.Add(text);
				}
			}
		}
		else
		{
			foreach (string item in array)
			{
				list.Add(item);
			}
		}
		return list.ToArray();
	}

	/// <summary>
	/// Delegates to the System.Drawing translator, which produces an HTML color name or a #RRGGBB
	/// form.
	/// </summary>
	public static string ColorToHtml(Color color)
	{
		return ColorTranslator.ToHtml(color);
	}

	/// <summary>
	/// Delegates to the System.Drawing translator, which accepts #RRGGBB strings and color names.
	/// </summary>
	public static Color HtmlToColor(string html)
	{
		return ColorTranslator.FromHtml(html);
	}

	public static double InchesToPoints(double inches)
	{
		// Uses 72 points per inch, so 1.5 inches gives 108 points. PointsToInches divides by the
		// same factor.
		return inches * 72.0;
	}

	public static double PointsToInches(double points)
	{
		return points / 72.0;
	}

	public static bool ArraysEqual(byte[] first, byte[] second)
	{
		// Reference equality handles the same array and both-null in one step. The next check
		// makes one null against one non-null unequal.
		if (first == second)
		{
			return true;
		}
		if (first == null || second == null)
		{
			return false;
		}
		if (first.Length != second.Length)
		{
			return false;
		}
		for (int i = 0; i < first.Length; i++)
		{
			if (first[i] != second[i])
			{
				return false;
			}
		}
		return true;
	}

	public static int MeasureTextWidthPixels(string text, Font font)
	{
		int result;
		// A 1x1 bitmap exists only to supply a Graphics object for measuring. Both objects are
		// disposed after use.
		using (Bitmap bitmap = new Bitmap(1, 1))
		{
			using (Graphics graphics = Graphics.FromImage(bitmap))
			{
				graphics.PageUnit = GraphicsUnit.Pixel;
				// Measures in pixels and rounds the width to the nearest whole pixel.
				result = (int)Math.Round(graphics.MeasureString(text, font).Width);
			}
		}
		return result;
	}

	public static double MeasureTextWidthPoints(string text, Font font)
	{
		double result;
		using (Bitmap bitmap = new Bitmap(1, 1))
		{
			using (Graphics graphics = Graphics.FromImage(bitmap))
			{
				graphics.PageUnit = GraphicsUnit.Point;
				// The width is rounded and cast to int before widening back, so the returned point
				// value is always a whole number.
				result = (int)Math.Round(graphics.MeasureString(text, font).Width);
			}
		}
		return result;
	}

	public static string ColumnIndexToName(int index)
	{
		// Takes a zero-based column index, where 0 is "A". Negative indexes throw.
		if (index < 0)
		{
			throw new SpreadsheetReferenceException(StringTable3.GetString("", 60881));
		}
		// Switches to a one-based count, which the offset arithmetic below assumes.
		index++;
		string text = "";
		// Estimates the name length minus one as round(log26(25 * (n + 1))) - 1. For index 27, n =
		// 28 and log26(725) is about 2.02, so power is 1, meaning two letters.
		int power = Convert.ToInt32(Math.Log(Convert.ToDouble(25 * (Convert.ToDouble(index) + 1.0))) / Math.Log(26.0)) - 1;
		while (power >= 0)
		{
			// Counts the columns whose names have at most power letters: 0 for power 0, 26 for
			// power 1, 702 for power 2.
			int offset = Convert.ToInt32(Math.Pow(26.0, power + 1) - 1.0) / 25 - 1;
			if (index > offset)
			{
				// Emits the letter for this position. For n = 28, power 1 gives (28 - 26 - 1) / 26
				// % 26 = 0, which is 'A'. Power 0 gives 27 % 26 = 1, which is 'B', so the result
				// is "AB".
				text += ((char)((index - offset - 1) / Convert.ToInt32(Math.Pow(26.0, power)) % 26 + 65)).ToString();
			}
			power--;
		}
		return text;
	}

	public static ushort ColumnNameToIndex(string name)
	{
		// Names longer than three letters are rejected. "ZZZ" is the largest accepted name and
		// gives 18277, which fits in a ushort.
		if (name.Length > 3)
		{
			throw new SpreadsheetReferenceException(StringTable3.GetString("", 60502));
		}
		name = name.ToUpper();
		byte baseChar = 64;
		// The last letter contributes 0 to 25. The byte cast wraps characters below 'A' to large
		// values, so they fail the check below, as do characters above 'Z'.
		ushort result = (byte)((byte)name[name.Length - 1] - baseChar - 1);
		if (result > 25)
		{
			throw new SpreadsheetReferenceException(StringTable3.GetString("", 60502));
		}
		// The earlier letters count from 1 to 26 and are weighted by powers of 26. For "AB", 'B'
		// gives 1 and 'A' adds 1 * 26, for a result of 27, which matches ColumnIndexToName(27).
		for (int position = name.Length - 1; position > 0; position--)
		{
			int digit = (byte)name[position - 1] - baseChar;
			if (digit > 26)
			{
				throw new SpreadsheetReferenceException(StringTable3.GetString("", 60502));
			}
			result += (ushort)(digit * Math.Pow(26.0, name.Length - position));
		}
		return result;
	}
}
