/*
 * Maps file-name extensions to MIME types and provides text helpers for raw PDF data. ContentTypes
 * looks up extensions in the shared MimeTypesByExtension dictionary, falling back to MimeType when
 * no entry matches. TextHelpers reads ASCII lines from streams and writes numbers as ASCII bytes.
 * It also converts between DateTime and the "D:" date text, with TryParseDate going through
 * NormalizeTimestamp. RewriteDocument decodes a content stream to text, passes it through
 * ReplaceNumber and then ReplaceArgument, and writes the edited text back into the same stream.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Drawing;
using System.Drawing.Imaging;

static partial class ContentTypes
{
    /// <summary>
    /// Keys are extensions without the leading dot, such as "png". Several keys may share one
    /// value, which is why KeysForValue can yield more than one key.
    /// </summary>
    private static readonly Dictionary<string, string> MimeTypesByExtension;

    /// <summary>
    /// The null check throws at call time, but the Where/Select query is lazy. The dictionary is
    /// only scanned when the caller enumerates the result. Values are compared ignoring case.
    /// </summary>
    public static IEnumerable<string> KeysForValue(string imageType)
    {
        if (imageType == null)
            throw new ArgumentNullException("imageType");

        var images = MimeTypesByExtension
            .Where((imageFormat) => string.Equals(imageFormat.Value, imageType, StringComparison.OrdinalIgnoreCase))
            .Select((imageFormat) => imageFormat.Key);

        return images;
    }

    public static bool TryResolveShortName(string path, out string mimeType)
    {
        if (path == null)
        {
            mimeType = null;
            return false;
        }

        // The extension is everything after the last dot, so "photo.jpg" looks up "jpg". A path
        // ending in a dot, or with no dot, leaves mimeType null and returns false.
        var lastDot = path.LastIndexOf('.');
        if (lastDot != -1 && path.Length > lastDot + 1)
            return MimeTypesByExtension.TryGetValue(path.Substring(lastDot + 1), out mimeType);
        
        mimeType = null;

        return false;
    }

    /// <summary>
    /// Returns drawing mime type using file path extension. Returns the default type when related format not found.
    /// </summary>
    public static string ResolveShortName(string path)
    {
        if (path == null)
            throw new ArgumentNullException("path");

        string mimeType;
        // A null path throws here, whereas TryResolveShortName would just return false.
        if (!TryResolveShortName(path, out mimeType))
        {
            // Given extension is not supported, use the default type
            return MimeType;
        }

        return mimeType;
    }
}

// Helper class that provides several methods to work with raw PDF
// objects and streams.
static class TextHelpers
{
    // Reads line from given stream.
    public static string ReadLine(Stream input)
    {
        // Line start is remembered so the whole line can be re-read in one block after the scan
        // has found its end.
        long pos = input.Position;
        while (input.Position < input.Length)
        {
            byte ch = (byte)input.ReadByte();
            if (ch == '\n')
                break;
            if (ch == '\r')
            {
                ch = (byte)input.ReadByte();
                // For a lone CR, the extra byte read belongs to the next line, so the stream steps
                // back one byte.
                if (ch != '\n') // was it just a '\r' instead of a CRLF ?
                    input.Seek(-1, SeekOrigin.Current);
                break;
            }
        }
        // The count includes the terminator bytes. For "ab\r\ncd", the first call returns "ab\r\n"
        // and leaves the stream at offset 4. A zero count means the stream was already at its end,
        // so null is returned.
        int read = (int)(input.Position - pos);
        if (read == 0)
            return null;

        byte[] buf = new byte[read];
        input.Seek(pos, SeekOrigin.Begin);
        input.Read(buf, 0, read);
        return Encoding.ASCII.GetString(buf, 0, buf.Length);
    }

    // Writes given float into specified stream.
    public static void WriteDouble(double value, Stream stream)
    {
        long realPart = (long)value;
        // Up to eight fractional digits are kept by scaling by 10^8 and truncating. For -3.25,
        // realPart is -3 and fracPart is -25000000.
        int fracPart = (int)((value - realPart) * 100000000d);

        realPart = GetAbsoluteValue(realPart);
        fracPart = GetAbsoluteValue(fracPart);

        if (realPart == 0 && fracPart == 0)
        {
            stream.WriteByte((byte)'0');
            return;
        }

        byte[] buf = new byte[16];
        int bufIndex = 0;

        // The sign comes from value and not from realPart, because realPart truncates toward zero.
        // For -0.5, realPart is 0 and the output is "-0.5".
        if (value < 0)
        {
            stream.WriteByte((byte)'-');
        }

        if (realPart == 0)
            stream.WriteByte((byte)'0');
        while (realPart != 0)
        {
            buf[bufIndex] = (byte)('0' + (realPart % 10));
            realPart /= 10;
            bufIndex++;
        }

        for (int i = 0; i < bufIndex; i++)
            stream.WriteByte(buf[bufIndex - i - 1]);

        if (fracPart == 0)
            return;
        stream.WriteByte((byte)'.');
        // The eight fractional digits are stored least significant first, so leading zeros of the
        // fraction survive. For 0.05, fracPart is 5000000 and is written as "05".
        for (int i = 0; i < 8; i++)
        {
            buf[i] = (byte)('0' + (fracPart % 10));
            fracPart /= 10;
        }
        // Skip zeroes at the end of fractional part:
        int skip = 0;
        // Trailing zeros of the fraction sit at the front of buf. For 25000000, buf holds
        // 0,0,0,0,0,0,5,2, skip becomes 6, and only "25" is written.
        for (int i = 0; i < 8; i++)
        {
            if (buf[i] == '0')
                skip++;
            else
                break;
        }
        for (int i = 0; i < 8 - skip; i++)
        {
            stream.WriteByte(buf[7 - i]);
        }
    }

    // Converts given float into string.
    public static string FormatInvariant(double d)
    {
        NumberFormatInfo nfi = new NumberFormatInfo();
        nfi.NumberDecimalSeparator = ".";
        // The "#" pattern gives at most eight decimals and writes no digit for zero, so 0 yields
        // an empty string.
        return d.ToString("#.########", nfi);
    }

    // Converts given unsigned short value into string.
    public static string FormatVersion(ushort v)
    {
        // The high and low bytes are each written as two uppercase hex digits. For example, 260
        // splits into 1 and 4 and gives "0104".
        byte high = (byte)(v / 256);
        byte low = (byte)(v - high * 256);

        string s = "";

        string hex = high.ToString("X");
        if (hex.Length == 1)
            s = s + "0" + hex;
        else
            s += hex;
        hex = low.ToString("X");
        if (hex.Length == 1)
            s = s + "0" + hex;
        else
            s += hex;

        return s;
    }

    // Converts given string value into DateTime.
    public static DateTime TryParseDate(string value)
    {
        // Any failure returns DateTime.MinValue. This includes text with no four-digit run, where
        // NormalizeTimestamp gives null and DateTime.Parse throws.
        var result = DateTime.MinValue;
        try
        {
            result = DateTime.Parse(TextHelpers.NormalizeTimestamp(value));
        }
        catch
        {
        }
        return result;
    }

    // Converts given DateTime value into PDF format string.
    public static string FormatIso8601(DateTime datetime)
    {
        StringBuilder output = new StringBuilder("D:");

        output.Append(datetime.Year.ToString());

        if (datetime.Month < 10)
            output.Append('0');
        output.Append(datetime.Month.ToString());

        if (datetime.Day < 10)
            output.Append('0');
        output.Append(datetime.Day.ToString());

        if (datetime.Hour < 10)
            output.Append('0');
        output.Append(datetime.Hour.ToString());

        if (datetime.Minute < 10)
            output.Append('0');
        output.Append(datetime.Minute.ToString());

        if (datetime.Second < 10)
            output.Append('0');
        output.Append(datetime.Second.ToString());

        // The offset comes from the local time zone whatever the DateTime's Kind is. A zero offset
        // adds no suffix; otherwise a +5:30 offset appends "+05'30'".
        TimeSpan tv = TimeZone.CurrentTimeZone.GetUtcOffset(datetime);

        if (tv != TimeSpan.Zero)
        {
            output.Append(tv > TimeSpan.Zero ? '+' : '-');

            if (Math.Abs(tv.Hours) < 10)
                output.Append('0');
            output.Append(Math.Abs(tv.Hours).ToString());

            output.Append('\'');

            if (Math.Abs(tv.Minutes) < 10)
                output.Append('0');
            output.Append(Math.Abs(tv.Minutes).ToString());

            output.Append('\'');
        }

        return output.ToString();
    }

    // Converts formatted date string to given format.
    public static string ReformatDate(string dateString, string dateFormat)
    {
        DateTime tempDate = new DateTime();

        try
        {
            // Parsing is tried with the current culture first, and with US formats only if that
            // fails. Any exception, including from ToString with a bad format, returns the input
            // unchanged.
            if (DateTime.TryParse(dateString, out tempDate))
            {
                tempDate = Convert.ToDateTime(dateString);
            }
            else
            {
                tempDate = Convert.ToDateTime(dateString, System.Globalization.CultureInfo.GetCultureInfo("en-US").DateTimeFormat);
            }
            return tempDate.ToString(dateFormat);
        }
        catch (Exception)
        {
            return dateString;
        }
    }

    // Does the conversion magic on PDF date to ISO date
    internal static string NormalizeTimestamp(string date)
    {
        String iso8601 = null;

        // The pattern is not anchored, so a "D:" prefix is skipped and matching starts at the
        // first four digits. Every group after the year is optional.
        const string pdfDateFormat = @"(\d{4})(\d{2})?(\d{2})?(\d{2})?(\d{2})?(\d{2})?([-+Z]{1})?(\d{2})?(\d{2})?";
        Match match = System.Text.RegularExpressions.Regex.Match(date, pdfDateFormat);
        if (match.Success)
        {
            // Missing date parts default to 1 and missing time parts to 0. A bare four-digit year
            // gains "-01-01 00:00:00".
            int year = match.Groups[1].Success ? Int32.Parse(match.Groups[1].Value) : 1;
            int month = match.Groups[2].Success ? Int32.Parse(match.Groups[2].Value) : 1;
            int day = match.Groups[3].Success ? Int32.Parse(match.Groups[3].Value) : 1;
            int hour = match.Groups[4].Success ? Int32.Parse(match.Groups[4].Value) : 0;           // hour
            int minute = match.Groups[5].Success ? Int32.Parse(match.Groups[5].Value) : 0;         // min
            int second = match.Groups[6].Success ? Int32.Parse(match.Groups[6].Value) : 0;         // seconds

            Group tz = match.Groups[7];
            String timezone = tz.Success ? tz.Value : "";

            Group timezone_hour = match.Groups[8];
            String th = timezone_hour.Success ? timezone_hour.Value : "";

            Group timezone_min = match.Groups[9];
            String tm = timezone_min.Success ? timezone_min.Value : "";

            iso8601 = String.Format(CultureInfo.InvariantCulture, "{0:d4}-{1:d2}-{2:d2} {3:d2}:{4:d2}:{5:d2}", year, month, day, hour, minute, second);

            if (timezone != "")
            {
                // "Z" is copied as is; a sign is followed by the hour and minute groups joined
                // with a colon.
                iso8601 += timezone == "Z" ? "Z" : String.Format(CultureInfo.InvariantCulture, "{0}{1}:{2}", timezone, th, tm);
            }
        }

        return iso8601;
    }

    // Returns abs value for given integer.
    static int GetAbsoluteValue(int value)
    {
        if (value < 0)
        {
            return -value;
        }
        return value;
    }

    // Returns abs value for given long.
    static long GetAbsoluteValue(long value)
    {
        if (value < 0)
        {
            return -value;
        }
        return value;
    }

    // Replaces the image data (and optionally the height and width) in the given content stream.
    public static bool RewriteDocument(PdfStream pageContents, string inlineImageString, float height, float width = -1f)
    {
        // The text is decoded and re-encoded with Encoding.Default, so non-ASCII bytes depend on
        // the system code page.
        pageContents.amuu();
        var source = pageContents.amuv();
        var tempString = Encoding.Default.GetString(source.ToArray());

        if (tempString == "")
            return false;

        // A height of 0 skips the height edit. Either helper returning null aborts before the
        // stream is touched, leaving its content as it was.
        if (height != 0)
        {
            tempString = ReplaceNumber(tempString, height);

            if (tempString == null)
                return false;
        }
        tempString = ReplaceArgument(tempString, inlineImageString, width);

        if (tempString == null)
            return false;

        var stringInByteArray = Encoding.Default.GetBytes(tempString);
        // The stream is emptied before the edited bytes are written, so a shorter result leaves no
        // old bytes behind.
        source.Position = 0;
        source.SetLength(0);
        source.Write(stringInByteArray, 0, stringInByteArray.Length);

        // the end!
        return true;
    }

    // Replaces the inline image data or the image reference in the given content text.
    public static string ReplaceArgument(string text, string newImageString, float width = -1f)
    {
        const string BeginImageCommand = "BI";
        const string ImageCommand = "ID";
        const string EndImageCommand = "EI";

        // Text with no "BI" yields null, which RewriteDocument treats as failure. Every other path
        // returns text, edited or not.
        var indexBIC = text.IndexOf(BeginImageCommand);
        if (indexBIC == -1)
            return null;

        var indexIC = text.IndexOf(ImageCommand, indexBIC);
        // EI is searched backward from the ID position, over the indexIC - indexBIC characters
        // before it.
        var indexEIC = indexIC == -1 ? -1 : text.LastIndexOf(EndImageCommand, indexIC, indexIC - indexBIC);

        // the inline image string is found replace in it!
        if (indexEIC > -1)
        {
            // The inline data is the span between the first '(' after BI and the last ')' at or
            // before EI. The parentheses themselves are kept.
            var openIndex = text.IndexOf('(', indexBIC);
            var closeIndex = text.LastIndexOf(')', indexEIC);

            if (indexIC > -1 && indexEIC > -1 && openIndex > -1 && closeIndex > -1 && closeIndex > openIndex)
            {
                openIndex++;
                text = text.Remove(openIndex, closeIndex - openIndex);
                text = text.Insert(openIndex, newImageString);

                // Width is only edited when positive, so the default -1 leaves it untouched.
                if (width > 0)
                {
                    var widthIndex = text.IndexOf("", indexBIC, openIndex - indexBIC);
                    if (widthIndex == -1)
                    {
                        text = text.Insert(openIndex - 2, Environment.NewLine + width.ToString(CultureInfo.InvariantCulture) + "" + Environment.NewLine);
                    }
                    else
                    {
                        var numberEnd = text.LastIndexOf(' ', widthIndex - 2);
                        numberEnd--;
                        var numberStart = numberEnd;
                        // The scan walks left over digits and dots to find where the existing
                        // number starts, then puts the invariant-culture width in its place.
                        while (char.IsDigit(text[numberStart]) || text[numberStart] == '.')
                        {
                            numberStart--;
                        }
                        numberStart++;
                        text = text.Remove(numberStart, numberEnd - numberStart);
                        text = text.Insert(numberStart, width.ToString(CultureInfo.InvariantCulture));
                    }
                }

                return text;
            }

            return text;
        }

        // Without an EI match, the text is searched for "/Image/Do" between BI and ID. The
        // bracketed span before it is replaced by "/Im1/Image", the new string and "/Image/Do".
        var imageCByteIndex = indexIC == -1 ? -1 : text.IndexOf("/Image/Do", indexBIC, indexIC - indexBIC);

        if (imageCByteIndex > -1)
        {
            var CommandPosition = text.LastIndexOf('[', imageCByteIndex);
            var CommandQPositionTo = text.LastIndexOf(']', imageCByteIndex);

            if (indexIC > -1 && imageCByteIndex > -1 && CommandPosition > -1 && CommandQPositionTo > -1 && CommandQPositionTo > CommandPosition)
            {
                CommandPosition++;
                text = text.Remove(CommandPosition, CommandQPositionTo - CommandPosition);
                text = text.Insert(CommandPosition, "/Im1/Image" + newImageString + "/Image/Do");
                return text;
            }
        }

        return text;
    }

    // This method takes a content string and replaces the number before the command with the new height.
    public static string ReplaceNumber(string text, float height)
    {
        var startIndex = text.IndexOf("");
        if (startIndex == -1)
            return null;

        var endIndex = text.IndexOf("", startIndex);
        var cmCommandPosition = text.IndexOf("cm", startIndex, endIndex - startIndex);

        if (cmCommandPosition > -1)
        {
            // The token between the two spaces found before "cm" is replaced by the height. This
            // happens only when the second space lies strictly before the first; otherwise the
            // text is returned unchanged.
            var spaceBeforeCmCommandPosition = text.LastIndexOf(' ', cmCommandPosition);
            var spaceBeforeSpaceCmCommandPosition = text.LastIndexOf(' ', spaceBeforeCmCommandPosition);

            if (startIndex > -1 && endIndex > -1 && cmCommandPosition > -1 && spaceBeforeCmCommandPosition > -1 && spaceBeforeSpaceCmCommandPosition > -1 && spaceBeforeCmCommandPosition > spaceBeforeSpaceCmCommandPosition)
            {
                spaceBeforeSpaceCmCommandPosition++;
                text = text.Remove(spaceBeforeSpaceCmCommandPosition, spaceBeforeCmCommandPosition - spaceBeforeSpaceCmCommandPosition);
                text = text.Insert(spaceBeforeSpaceCmCommandPosition, height.ToString(CultureInfo.InvariantCulture));
                return text;
            }
        }

        return text;
    }

    // Returns true if a UTF-8 or Unicode character is included in the string
    public static bool ContainsWideChar(string s)
    {
        // True when any UTF-16 code unit is above 0xFF, meaning the text cannot be held one byte
        // per character in a Latin-1 range.
        bool isLargeFormatUsed = s.Any(c => c > 0xff);

        return isLargeFormatUsed;
    }

    // Returns the number of times a particular character occurs within the string.
    public static int CountChar(string str, char ch)
    {
        var intReturn = 0;

        // The match is exact and ordinal per char, with no case folding.
        foreach (char thisChar in str)
        {
            if (ch == thisChar)
                intReturn++;
        }

        return intReturn;
    }
}
