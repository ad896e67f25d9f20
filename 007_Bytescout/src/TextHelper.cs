/*
 * Converts between bytes, numbers, dates and text, and edits operands inside a PdfStream's decoded
 * content. RewriteFileContent drives the editing path. It decodes the stream to a string,
 * optionally passes it through ReplaceTrailingNumber, then through InjectParameterValue, and
 * writes the result back into the same MemoryStream. ParseDate depends on NormalizeVersion to
 * reshape its input before DateTime.Parse.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

internal static class TextHelper
{
	/// <summary>
	/// Scans to a LF, CR or CRLF, then seeks back and rereads the scanned bytes, so the result
	/// keeps its terminator: "ab\r\ncd" yields "ab\r\n" and leaves the position at 'c'. Returns
	/// null only when nothing remains.
	/// </summary>
	public static string ReadAsciiLine(Stream buf)
	{
		long position = buf.Position;
		while (buf.Position < buf.Length)
		{
			byte b = (byte)buf.ReadByte();
			if (b == 10)
				break;
			// After a lone CR the peeked byte is pushed back, so the next call starts there.
			if (b == 13)
			{
				if ((byte)buf.ReadByte() != 10)
					buf.Seek(-1L, SeekOrigin.Current);
				break;
			}
		}
		int length = (int)(buf.Position - position);
		if (length == 0)
			return null;
		byte[] array = new byte[length];
		buf.Seek(position, SeekOrigin.Begin);
		buf.Read(array, 0, length);
		return ASCIIEncoding.ASCII.GetString(array, 0, length);
	}

	/// <summary>
	/// Writes up to eight decimal places, truncated rather than rounded, with trailing zeros
	/// dropped. For -3.25, integerPart is -3 and fraction is -25000000; both become positive, and
	/// the output is '-', "3", '.', "25".
	/// </summary>
	public static void WriteDouble(double doubleValue, Stream fileStream)
	{
		long integerPart = (long)doubleValue;
		int fraction = (int)((doubleValue - integerPart) * 1E+08);
		integerPart = AbsoluteLong(integerPart);
		fraction = AbsoluteInt(fraction);
		if (integerPart == 0L && fraction == 0)
		{
			fileStream.WriteByte(48);
			return;
		}
		byte[] arr = new byte[16];
		int count = 0;
		if (doubleValue < 0.0)
			fileStream.WriteByte(45);
		if (integerPart == 0L)
			fileStream.WriteByte(48);
		while (integerPart != 0L)
		{
			arr[count] = (byte)(integerPart % 10L + 48L);
			integerPart /= 10L;
			count++;
		}
		for (int i = 0; i < count; i++)
			fileStream.WriteByte(arr[count - i - 1]);
		if (fraction == 0)
			return;
		fileStream.WriteByte(46);
		// All eight digits are stored, least significant first, so leading fraction zeros survive:
		// 0.05 gives 5000000, stored as 0,0,0,0,0,0,5,0. Six zeros are skipped from the low end,
		// and ".05" is written.
		for (int i = 0; i < 8; i++)
		{
			arr[i] = (byte)(fraction % 10 + 48);
			fraction /= 10;
		}
		int trailingZeros = 0;
		for (int i = 0; i < 8 && arr[i] == 48; i++)
			trailingZeros++;
		for (int j = 0; j < 8 - trailingZeros; j++)
			fileStream.WriteByte(arr[7 - j]);
	}

	public static string FormatDecimal(double doubleValue)
	{
		// A fresh NumberFormatInfo fixes the decimal separator, whatever the current culture is.
		NumberFormatInfo numberFormat = new NumberFormatInfo();
		numberFormat.NumberDecimalSeparator = StringLookup.agku("", 58642);
		return doubleValue.ToString(StringLookup.agku("öóùøíô«", 61588), numberFormat);
	}

	/// <summary>
	/// Splits the value into its high and low byte and formats each one separately. A one-character
	/// result gets a prefix, so each half has at least two characters. For example, 4660 gives 18
	/// and 52.
	/// </summary>
	public static string FormatBytePair(ushort ucValue)
	{
		byte high = (byte)(ucValue / 256);
		byte low = (byte)(ucValue - high * 256);
		string result = "";
		string digits = high.ToString(StringLookup.agku("öÈ", 62552));
		if (digits.Length == 1)
			result = result + StringLookup.agku("¨", 62952) + digits;
		else
			result += digits;
		digits = low.ToString(StringLookup.agku("öÈ", 62552));
		if (digits.Length == 1)
			result = result + StringLookup.agku("¨", 62952) + digits;
		else
			result += digits;
		return result;
	}

	/// <summary>
	/// Any failure yields DateTime.MinValue: no regex match (null reaches Parse), a null input, a
	/// non-numeric group, or an unparsable result.
	/// </summary>
	public static DateTime ParseDate(string value)
	{
		DateTime result = DateTime.MinValue;
		try
		{
			result = DateTime.Parse(NormalizeVersion(value));
		}
		catch
		{
		}
		return result;
	}

	/// <summary>
	/// Appends the year, then month, day, hour, minute and second each padded to two digits (month
	/// 3 becomes "03"). A non-zero local offset follows as sign, hours, quote, minutes, quote, so
	/// +5:30 gives "+05'30'".
	/// </summary>
	public static string FormatDateStamp(DateTime value)
	{
		StringBuilder stringBuilder = new StringBuilder(StringLookup.agku("\"ÛçÔÍÓÔï¡¤­§²\"", 57602));
		stringBuilder.Append(value.Year.ToString());
		if (value.Month < 10)
			stringBuilder.Append('0');
		stringBuilder.Append(value.Month.ToString());
		if (value.Day < 10)
			stringBuilder.Append('0');
		stringBuilder.Append(value.Day.ToString());
		if (value.Hour < 10)
			stringBuilder.Append('0');
		stringBuilder.Append(value.Hour.ToString());
		if (value.Minute < 10)
			stringBuilder.Append('0');
		stringBuilder.Append(value.Minute.ToString());
		if (value.Second < 10)
			stringBuilder.Append('0');
		stringBuilder.Append(value.Second.ToString());
		TimeSpan utcOffset = TimeZone.CurrentTimeZone.GetUtcOffset(value);
		if (utcOffset != TimeSpan.Zero)
		{
			stringBuilder.Append(utcOffset > TimeSpan.Zero ? '+' : '-');
			utcOffset = utcOffset.Duration();
			if (utcOffset.Hours < 10)
				stringBuilder.Append('0');
			stringBuilder.Append(utcOffset.Hours.ToString());
			stringBuilder.Append('\'');
			if (utcOffset.Minutes < 10)
				stringBuilder.Append('0');
			stringBuilder.Append(utcOffset.Minutes.ToString());
			stringBuilder.Append('\'');
		}
		return stringBuilder.ToString();
	}

	/// <summary>
	/// Returns null when the pattern does not match. Missing groups default to 1 for the first
	/// three numbers and 0 for the next three. The output uses invariant formatting so
	/// DateTime.Parse reads it consistently. int.Parse throws on overflow, which ParseDate absorbs.
	/// </summary>
	internal static string NormalizeVersion(string strDate)
	{
		string text = null;
		Match match = Regex.Match(strDate, StringLookup.agku("X¶4ö1ú87qUíúëðú(ªâðÿ³Ì´¾­¿½ÎÌÇÆ°ÉÆ»Í¯h$h¥·¶ìóàïðôò¦§¥Â«ù¯ÀÞêâÐØÃ¯å÷à¢¸Å÷ðåäæµ¦§¦õÂñöÀÒîùí×ÏõÏ÷ÛÏåÎÈÇÛÉÉñµ¯¯ÖòËé­ú«µ­½¯²­°¬«®Ô°­µ¯¤¥°õ©´º®½¯­¢£³Ó²õâìÕïæÊøòöÈð°ùõÇ¯­­¬", 57868));
		if (match.Success)
		{
			Group obj = match.Groups[StringLookup.agku("\x20\x00\x02", 62676)];
			int value = obj.Success ? int.Parse(obj.Value) : 1;
			Group obj2 = match.Groups[StringLookup.agku("\x20\x00\x01", 61768)];
			int value2 = obj2.Success ? int.Parse(obj2.Value) : 1;
			Group obj3 = match.Groups[StringLookup.agku("\x20\x00\x03", 63374)];
			int value3 = obj3.Success ? int.Parse(obj3.Value) : 1;
			Group obj4 = match.Groups[StringLookup.agku("\x20\x00\x05", 59132)];
			int value4 = obj4.Success ? int.Parse(obj4.Value) : 0;
			Group obj5 = match.Groups[StringLookup.agku("\x20\x00\x06", 60446)];
			int value5 = obj5.Success ? int.Parse(obj5.Value) : 0;
			Group obj6 = match.Groups[StringLookup.agku("\x20\x00\b", 58447)];
			int value6 = obj6.Success ? int.Parse(obj6.Value) : 0;
			Group obj7 = match.Groups[StringLookup.agku("\x20\x00\x0e", 58049)];
			string empty = obj7.Success ? obj7.Value : "";
			Group obj8 = match.Groups[StringLookup.agku("\x20\x00\x10", 62302)];
			string empty2 = obj8.Success ? obj8.Value : "";
			Group obj9 = match.Groups[StringLookup.agku("\x20\x00\n", 62308)];
			string empty3 = obj9.Success ? obj9.Value : "";
			text = string.Format(CultureInfo.InvariantCulture, StringLookup.agku("°²§¦¶³±ã£¦¦¤ùµ§ï¦¢Î¹uüù°¯üý¯", 57973), value, value2, value3, value4, value5, value6);
			// A seventh group equal to the marker is appended unchanged; any other non-empty value
			// is formatted together with the last two groups.
			if (empty != "")
				text += (empty == StringLookup.agku("¨", 57985) ? StringLookup.agku("¨", 57985) : string.Format(CultureInfo.InvariantCulture, StringLookup.agku("¸µ­ì¹©¹é´®³Þ«©¹á©® ÈÖÁ«½¼¬Â«óÞ×â", 62098), empty, empty2, empty3));
		}
		return text;
	}

	private static int AbsoluteInt(int value)
	{
		if (value < 0)
			return -value;
		return value;
	}

	private static long AbsoluteLong(long value)
	{
		if (value < 0)
			return -value;
		return value;
	}

	/// <summary>
	/// Returns false for empty content or when either helper reports a missing start marker. The
	/// text is read and written back with Encoding.Default. The MemoryStream is truncated before
	/// writing, so shorter text leaves no old bytes behind.
	/// </summary>
	public static bool RewriteFileContent(PdfStream buf, string newVal, float tefValue, float harfNumber = -1f)
	{
		buf.ApplyFilters();
		MemoryStream memoryStream = buf.GetStream();
		string text = Encoding.Default.GetString(memoryStream.ToArray());
		if (text == "")
			return false;
		if (tefValue != 0f)
		{
			text = ReplaceTrailingNumber(text, tefValue);
			if (text == null)
				return false;
		}
		text = InjectParameterValue(text, newVal, harfNumber);
		if (text == null)
			return false;
		byte[] bytes = Encoding.Default.GetBytes(text);
		memoryStream.Position = 0L;
		memoryStream.SetLength(0L);
		memoryStream.Write(bytes, 0, bytes.Length);
		return true;
	}

	/// <summary>
	/// Returns null only when the start marker is missing. If neither the parenthesised form nor
	/// the bracketed form is found, the input comes back unchanged, and RewriteFileContent still
	/// reports success.
	/// </summary>
	public static string InjectParameterValue(string textOperand, string newVal, float harfNumber = -1f)
	{
		string text = textOperand;
		int num = text.IndexOf(StringLookup.agku("÷±ü»°", 61256));
		if (num == -1)
			return null;
		int num2 = text.IndexOf(StringLookup.agku("øÍ®«", 57870), num);
		// Searches backward from the end marker over the span after the start marker, so only a
		// match between the two counts.
		int num3 = num2 == -1 ? -1 : text.LastIndexOf(StringLookup.agku("áüú", 61903), num2, num2 - num);
		if (num3 > -1)
		{
			int num4 = text.IndexOf('(', num);
			int num5 = text.LastIndexOf(')', num3);
			if (num2 > -1 && num3 > -1 && num4 > -1 && num5 > -1 && num5 > num4)
			{
				// newVal replaces everything between the first '(' after the start marker and the
				// last ')' before the found marker.
				num4++;
				text = text.Remove(num4, num5 - num4);
				text = text.Insert(num4, newVal);
				if (harfNumber > 0f)
				{
					int num6 = text.IndexOf(StringLookup.agku("÷°±º¦¬±«²º", 61150), num, num4 - num);
					if (num6 == -1)
					{
						// With no existing marker, a new line carrying harfNumber is inserted just
						// before the '('.
						text = text.Insert(num4 - 2, Environment.NewLine + harfNumber.ToString(CultureInfo.InvariantCulture) + StringLookup.agku("¬©­¯«±", 60122) + Environment.NewLine);
					}
					else
					{
						int num7 = text.LastIndexOf(' ', num6 - 2);
						num7--;
						int num8 = num7;
						while (char.IsDigit(text[num8]) || text[num8] == '.')
						{
							num8--;
						}
						num8++;
						text = text.Remove(num8, num7 - num8);
						text = text.Insert(num8, harfNumber.ToString(CultureInfo.InvariantCulture));
					}
				}
				return text;
			}
			return textOperand;
		}
		// Second form: the contents between the last '[' and ']' before this marker are replaced
		// by newVal wrapped in a fixed prefix and suffix.
		int num9 = num2 == -1 ? -1 : text.IndexOf(StringLookup.agku("ù­®¶°·²", 57924), num, num2 - num);
		if (num9 > -1)
		{
			int num10 = text.LastIndexOf('[', num9);
			int num11 = text.LastIndexOf(']', num9);
			if (num2 > -1 && num9 > -1 && num10 > -1 && num11 > -1 && num11 > num10)
			{
				num10++;
				text = text.Remove(num10, num11 - num10);
				text = text.Insert(num10, StringLookup.agku("½¢ü£¥", 63408) + newVal + StringLookup.agku("¾¦ÿ°", 61479));
				return text;
			}
		}
		return textOperand;
	}

	/// <summary>
	/// Replaces the space-delimited token just before a marker that lies after the start marker: in
	/// "... 1.5 M", with M the marker, 1.5 becomes k. k is formatted with the current culture.
	/// Returns null without the start marker.
	/// </summary>
	public static string ReplaceTrailingNumber(string value, float k)
	{
		string text = value;
		int num = text.IndexOf(StringLookup.agku("·¸¦¾", 58711));
		if (num == -1)
			return null;
		int num2 = text.IndexOf(StringLookup.agku("´«¤«", 62474), num);
		int num3 = text.IndexOf(StringLookup.agku("³Ô´¤", 62940), num, num2 - num);
		if (num3 > -1)
		{
			int num4 = text.LastIndexOf(' ', num3);
			int num5 = num4 > 0 ? text.LastIndexOf(' ', num4 - 1) : -1;
			if (num > -1 && num2 > -1 && num3 > -1 && num4 > -1 && num5 > -1 && num4 > num5)
			{
				num5++;
				text = text.Remove(num5, num4 - num5);
				text = text.Insert(num5, k.ToString());
				return text;
			}
		}
		return value;
	}

	public static bool ContainsWideChar(string chrStr)
	{
		// Empty input gives false.
		return Enumerable.Any<char>(chrStr, (char chr) => chr > '\u00ff');
	}

	/// <summary>
	/// Counts exact, case-sensitive matches of ch.
	/// </summary>
	public static int CountChar(string path, char ch)
	{
		int count = 0;
		string text = path;
		for (int i = 0; i < text.Length; i++)
		{
			char c = text[i];
			if (ch == c)
				count++;
		}
		return count;
	}
}
