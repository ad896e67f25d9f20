/*
 * Settings read by CsvFile for both parsing and writing. The constructor sets comma, double quote,
 * the platform newline, header writing and no null mapping, and three shared presets are built
 * from it.
 */
using System;
using System.Collections.Generic;

internal class CsvOptions
{
    public char Delimiter { get; set; }
    public char Quote { get; set; }
    public string NewLine { get; set; }
    public bool AlwaysQuote { get; set; }
    public bool QuoteEmpty { get; set; }
    public bool UseNullValue { get; set; }
    public string NullValue { get; set; }
    public bool WriteHeader { get; set; }
    public List<string> Headers { get; set; }
    public bool SkipBlankLines { get; set; }
    public bool TrimWhitespace { get; set; }

    public CsvOptions()
    {
        Delimiter = ',';
        Quote = '"';
        AlwaysQuote = false;
        QuoteEmpty = true;

        NewLine = Environment.NewLine;
        NullValue = null;
        UseNullValue = false;
        SkipBlankLines = true;
        Headers = null;
        WriteHeader = true;
    }

    /// <summary>
    /// The presets are shared mutable instances: changing one affects every caller that uses it,
    /// including calls that pass null settings and so get Default.
    /// </summary>
    public static readonly CsvOptions Default = new CsvOptions();

    public static readonly CsvOptions NullValueOptions = new CsvOptions() { UseNullValue = true, NullValue = StringTable3.GetString("", 59478) };

    public static readonly CsvOptions TabOptions = new CsvOptions() { Delimiter = '\t' };
}
