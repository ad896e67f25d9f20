/*
 * Converts between CSV text and string arrays or object rows, following the delimiter, quote,
 * newline and null-value rules in a CsvOptions instance. ReadRows streams records lazily from a
 * StreamReader and rebuilds line endings with settings.NewLine, so quoted values can span lines.
 * ReadRow instead joins physical lines until TryParseLine reports that every quote has closed. On
 * the writing side, ToCsvRecords reflects over public fields and then public properties, and all
 * output goes through AppendValues, which quotes and delimits each value. A null settings argument
 * is replaced by the shared CsvOptions.Default wherever it is read.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;

internal static class CsvFile
{
    public const char CommaChar = ',';
    public const char QuoteChar = '"';
    public const char TabChar = '\t';
    public const char EscapeChar = '"';

    /// <summary>
    /// Nothing is read until enumeration starts. Each yielded array is a fresh copy, so clearing
    /// values afterwards leaves returned rows intact. data holds the unconsumed text with
    /// settings.NewLine appended to every physical line, because ReadLine strips the original
    /// ending. That appended NewLine is what ends a record.
    /// </summary>
    internal static IEnumerable<string[]> ReadRows(StreamReader textReader, CsvOptions settings = null)
    {
        if (settings == null)
            settings = CsvOptions.Default;

        string data = "";

        // Starts at -1 because the loop increments pos before reading, so the first character
        // examined is index 0.
        int pos = -1;

        List<string> values = new List<string>();
        StringBuilder currentValue = new StringBuilder();
        while ((pos < data.Length) || (!textReader.EndOfStream))
        {
            pos++;
            if (pos >= data.Length)
            {
                data = data + textReader.ReadLine() + settings.NewLine;
            }
            char c = data[pos];
            // A record ends at the appended NewLine only outside quotes, because quoted text is
            // consumed by the inner loop below and never reaches this test.
            if (string.Equals(data.Substring(pos, settings.NewLine.Length), settings.NewLine))
            {
                values.Add(currentValue.ToString());
                string[] ret = values.ToArray();
                yield return ret;
                values.Clear();
                currentValue.Length = 0;
                if (textReader.EndOfStream)
                    yield break;
                // Drops the consumed record from the buffer: if only the terminator remained, it
                // starts fresh with the next line, otherwise it keeps the rest. pos is reset to -1
                // so the next pass begins at index 0.
                if ((pos + settings.NewLine.Length) >= data.Length)
                {
                    data = textReader.ReadLine() + settings.NewLine;
                }
                else
                {
                    data = data.Substring(pos + settings.NewLine.Length);
                }
                pos = -1;
            }
            else if (c == settings.Quote && currentValue.Length == 0)
            {
                // A quote opens a quoted value only as the value's first character; later quotes
                // are plain text. escapeIndex stays negative while the closing quote is still
                // being sought.
                int escapeIndex = -1;
                while (escapeIndex < 0)
                {
                    escapeIndex = data.IndexOf(settings.Quote, pos + 1);
                    if (escapeIndex < 0)
                    {
                        // No closing quote on this line: the rest is kept, including the appended
                        // NewLine, so the line break survives inside the value, and then the next
                        // line is loaded.
                        currentValue.Append(data.Substring(pos + 1));
                        pos = -1;
                        string nextLine = textReader.ReadLine();
                        if (string.IsNullOrEmpty(nextLine) && textReader.EndOfStream)
                            break;
                        else
                            data = nextLine + settings.NewLine;
                    }
                    else
                    {
                        currentValue.Append(data.Substring(pos + 1, escapeIndex - pos - 1));
                        pos = escapeIndex;
                        // Two quotes in a row become one literal quote, so "a""b" yields a"b, and
                        // the search resumes past the second quote. Otherwise pos rests on the
                        // closing quote and the outer increment steps past it.
                        if ((escapeIndex + 1 < data.Length) && (data[escapeIndex + 1] == settings.Quote))
                        {
                            currentValue.Append(settings.Quote);
                            pos++;
                            escapeIndex = -1;
                        }
                        else
                        {
                            break;
                        }
                    }
                }
            }
            else if (c == settings.Delimiter)
            {
                // A space followed by a quote after the delimiter, as in a, "b", skips the space
                // so that b is read as a quoted value rather than as literal text.
                CsvFile.AddValue(values, currentValue, settings);
                if ((pos + 2) <= (data.Length - 1))
                {
                    if (data[pos + 1].Equals(' ') && data[pos + 2].Equals(settings.Quote))
                        pos++;
                }
            }
            else
            {
                currentValue.Append(c);
            }
        }
    }

    /// <summary>
    /// Reads one record that may span several physical lines. Each new line is joined to the
    /// earlier ones with settings.NewLine and the whole text is reparsed until all quotes close. If
    /// the stream ends first, the last partial parse is returned, or null if nothing was read.
    /// </summary>
    internal static string[] ReadRow(StreamReader reader, CsvOptions settings = null)
    {
        if (settings == null)
            settings = CsvOptions.Default;
        StringBuilder builder = new StringBuilder();
        string[] ret = null;
        bool success = false;
        while (!reader.EndOfStream)
        {
            builder.Append(reader.ReadLine());
            string rawRow = builder.ToString();
            success = CsvFile.TryParseLine(rawRow, out ret, settings);
            if (success)
                return ret;
            builder.Append(settings.NewLine);
        }
        return ret;
    }

    internal static string[] ParseLine(string rawRow, CsvOptions settings = null)
    {
        string[] ret;
        CsvFile.TryParseLine(rawRow, out ret, settings);
        return ret;
    }

    /// <summary>
    /// Returns false when a quoted value never closes, giving the values parsed so far with the
    /// unclosed remainder as the last one. For example, a,"x""y" gives a and x"y.
    /// </summary>
    internal static bool TryParseLine(string rawRow, out string[] ret, CsvOptions settings = null)
    {
        if (settings == null)
            settings = CsvOptions.Default;
        List<string> values = new List<string>();
        StringBuilder currentValue = new StringBuilder();
        int pos = 0;
        while (pos < rawRow.Length)
        {
            char c = rawRow[pos];
            if (c == settings.Quote && currentValue.Length == 0)
            {
                while (true)
                {
                    int escapeIndex = rawRow.IndexOf(settings.Quote, pos + 1);
                    if (escapeIndex < 0)
                    {
                        currentValue.Append(rawRow.Substring(pos + 1));
                        values.Add(currentValue.ToString());
                        ret = values.ToArray();
                        return (false);
                    }
                    currentValue.Append(rawRow.Substring(pos + 1, escapeIndex - pos - 1));
                    pos = escapeIndex;
                    if ((escapeIndex + 1 < rawRow.Length) && (rawRow[escapeIndex + 1] == settings.Quote))
                    {
                        currentValue.Append(settings.Quote);
                        pos += 1;
                    }
                    else
                    {
                        break;
                    }
                }
            }
            else if (c == settings.Delimiter)
            {
                CsvFile.AddValue(values, currentValue, settings);
                if ((pos + 2) <= (rawRow.Length - 1))
                {
                    if (rawRow[pos + 1].Equals(' ') && rawRow[pos + 2].Equals(settings.Quote))
                        pos++;
                }
            }
            else
            {
                currentValue.Append(c);
            }
            pos++;
        }
        // Always stores the last value, so an empty string gives one empty field and "a," gives a
        // and an empty string.
        CsvFile.AddValue(values, currentValue, settings);
        ret = values.ToArray();
        return true;
    }

    /// <summary>
    /// With UseNullValue set, text equal to NullValue under ordinal comparison becomes null, even
    /// if it was quoted in the input. Clearing currentValue lets the caller reuse the builder.
    /// </summary>
    private static void AddValue(List<string> values, StringBuilder currentValue, CsvOptions settings)
    {
        string currentValueString = currentValue.ToString();
        if (settings.UseNullValue)
        {
            if (string.Equals(currentValueString, settings.NullValue, StringComparison.Ordinal))
                values.Add(null);
            else
                values.Add(currentValueString);
        }
        else
        {
            values.Add(currentValueString);
        }
        currentValue.Length = 0;
    }

    internal static string ToCsvRecord(this IEnumerable<object> source, CsvOptions settings = null)
    {
        StringBuilder builder = new StringBuilder();
        CsvFile.AppendValues(builder, source, settings);
        return builder.ToString();
    }

    /// <summary>
    /// Null items add no values but still get a line ending, which produces an empty line. Header
    /// and value columns line up because both take GetFields and then GetProperties of typeof(T).
    /// </summary>
    internal static string ToCsvRecords<T>(IEnumerable<T> source, CsvOptions settings = null) where T : class, new()
    {
        if (settings == null)
            settings = CsvOptions.Default;
        StringBuilder builder = new StringBuilder();
        if (settings.WriteHeader)
        {
            CsvFile.AppendHeaderNames(builder, typeof(T), settings);
            builder.Append(settings.NewLine);
        }
        foreach (T item in source)
        {
            CsvFile.AppendObjectValues<T>(builder, item, settings);
            builder.Append(settings.NewLine);
        }
        return builder.ToString();
    }

    internal static void AppendHeaderNames(this StringBuilder builder, Type type, CsvOptions settings = null)
    {
        if (settings == null)
            settings = CsvOptions.Default;
        FieldInfo[] fields = type.GetFields();
        PropertyInfo[] properties = type.GetProperties();
        List<object> vals = new List<object>();
        foreach (FieldInfo field in fields)
            vals.Add(field.Name);
        foreach (PropertyInfo property in properties)
            vals.Add(property.Name);
        CsvFile.AppendValues(builder, vals, settings);
    }

    internal static void AppendObjectValues<T>(this StringBuilder builder, T item, CsvOptions settings = null) where T : class, new()
    {
        if (item == null)
            return;
        if (settings == null)
            settings = CsvOptions.Default;
        Type type = typeof(T);
        FieldInfo[] fields = type.GetFields();
        PropertyInfo[] properties = type.GetProperties();
        List<object> vals = new List<object>();
        foreach (FieldInfo field in fields)
            vals.Add(field.GetValue(item));
        foreach (PropertyInfo property in properties)
            vals.Add(property.GetValue(item, null));
        CsvFile.AppendValues(builder, vals, settings);
    }

    /// <summary>
    /// Each value is followed by the delimiter, and the final one is removed at the end. A value is
    /// quoted when AlwaysQuote is set or it contains the delimiter, the quote or '\n', with inner
    /// quotes doubled, so He said "hi" becomes "He said ""hi""". An empty string becomes two quotes
    /// only when both AlwaysQuote and QuoteEmpty are set.
    /// </summary>
    private static void AppendValues(this StringBuilder builder, IEnumerable<object> values, CsvOptions settings = null)
    {
        if (settings == null)
            settings = CsvOptions.Default;
        string escapeString = settings.Quote.ToString();
        char[] escapeChars = { settings.Delimiter, settings.Quote, '\n' };
        // When this is false, a value containing settings.NewLine is not quoted for that reason
        // alone; only the characters in escapeChars trigger quoting.
        bool checkForSeperatorString = !(settings.NewLine.Contains(StringTable3.GetString("", 60889)));
        foreach (object val in values)
        {
            if (val == null)
            {
                if (settings.UseNullValue)
                {
                    builder.Append(settings.NullValue);
                    builder.Append(settings.Delimiter);
                }
            }
            else
            {
                string value = val.ToString();
                if (value.Length > 0)
                {
                    if ((settings.AlwaysQuote || value.IndexOfAny(escapeChars) >= 0)
                                || (checkForSeperatorString && value.Contains(settings.NewLine)))
                    {
                        builder.Append(escapeString);
                        builder.Append(value.Replace(escapeString, escapeString + escapeString));
                        builder.Append(escapeString);
                    }
                    else
                    {
                        builder.Append(value);
                    }
                }
                else if (settings.AlwaysQuote && settings.QuoteEmpty)
                {
                    builder.Append(escapeString);
                    builder.Append(escapeString);
                }
                builder.Append(settings.Delimiter);
            }
        }
        // Removes the delimiter that follows the last value.
        builder.Length -= 1;
    }
}
