/*
 * Converts between a small HTML-like markup for rich cell text and spreadsheet font runs.
 * EncodeMarkup and ParseRuns both walk the markup with the same three-state scanner. Each splits
 * every tag into space-separated tokens and applies b, i, s, u, sub, sup and big attributes to a
 * running font. EncodeMarkup emits binary run records whose font indexes come from the font table
 * held by the instance, while ParseRuns returns parallel lists of text segments and fonts.
 * InsertTags goes the other way, wrapping plain-text runs in tags that FontToCode builds from
 * fonts in that same table, and StripMarkup drops every tag and keeps only the text.
 */
using System;
using System.Drawing;
using Bytescout.Spreadsheet;
using Constants = Bytescout.Spreadsheet.Constants;

/// <summary>
/// Holds one font table, given to the constructor, that both the encoder (font to index) and
/// InsertTags (index to font) consult, so run indexes written by an instance are read back against
/// the same table.
/// </summary>
internal class RichTextEncoder
{
    public RichTextEncoder(FontTable fontTable)
    {
        m_FontTable = fontTable;
    }

    #region Text Encoder/Decoder

    /// <summary>
    /// Builds a formatting-run buffer for markup text. Each time the first plain character after
    /// one or more tags is reached, four bytes are appended: a UInt16 holding that character's
    /// offset in the tag-free text, then a UInt16 font index from GetFontOffset. Both values go
    /// through BitConverter, so byte order is the platform's. Example: "ab&lt;b&gt;cd" yields one
    /// record, offset 2 with the index of the bold font.
    /// </summary>
    public byte[] EncodeMarkup(string text, SpreadsheetFont defaultFont)
    {
        // lstFormat collects the records in the order runs appear and is the only output.
        ByteWriter lstFormat = new ByteWriter();

        // Scanning starts in Text, so characters before the first tag are counted in s but get no
        // record of their own.
        ParseState parse = ParseState.Text;
        SpreadsheetFont font = new SpreadsheetFont(defaultFont);
        // The stack starts with a copy of the default font so that closing tags can always step
        // back to an earlier state, down to the default.
        FontBuilder m_lstFont = new FontBuilder();
        m_lstFont.Push(new SpreadsheetFont(font));
        // s is never cleared, so its length is always the number of plain characters seen so far,
        // which is exactly the start offset written for each run.
        string s = "";
        // quote flips on each double quote inside a tag so that spaces between quotes stay part of
        // one token; it is not reset between tags.
        bool quote = false;
        // tagParse holds the tokens of the tag being read: the tag name first, then one entry per
        // attribute.
        StringList tagParse = new StringList();
        for (int pos = 0; pos < text.Length; pos++)
        {
            switch (parse)
            {
                case ParseState.Text:
                    // A '<' starts a new tag and discards the tokens of the previous one.
                    if (text[pos] == '<')
                    {
                        parse = ParseState.Tag;
                        tagParse.Clear();
                    }
                    else
                    {
                        s += text.Substring(pos, 1);
                    }
                    break;

                case ParseState.Tag:
                    if (text[pos] == '>')
                    {
                        parse = ParseState.ClosingTag;

                        // Only the tag name is lowercased; attribute names and values are compared
                        // as written, so "FACE=Arial" is not recognised.
                        tagParse[0] = tagParse[0].ToLower();
                        //find the tags within
                        switch (tagParse[0])
                        {
                            case "b":
                                // Style flags are ORed onto the current style, so nested tags
                                // accumulate: <b><i> gives bold and italic.
                                font = new SpreadsheetFont(font, font.Font.Style | FontStyle.Bold);
                                break;
                            case "i":
                                font = new SpreadsheetFont(font, font.Font.Style | FontStyle.Italic);
                                break;
                            case "s":
                                font = new SpreadsheetFont(font, font.Font.Style | FontStyle.Strikeout);
                                break;
                            case "u":
                                // The token "accounting" after u selects the double underline
                                // style; any other second token, or none, gives single.
                                if (tagParse.Count2 > 1 && tagParse[1] == "accounting")
                                    font = new SpreadsheetFont(font, Constants.FontUnderlineStyle.Double);
                                else
                                    font = new SpreadsheetFont(font, Constants.FontUnderlineStyle.Single);
                                break;
                            case "sub":
                                font = new SpreadsheetFont(font, Constants.FontEscapementType.Subscript);
                                break;
                            case "sup":
                                font = new SpreadsheetFont(font, Constants.FontEscapementType.Superscript);
                                break;
                            case "big":
                                // Here big starts from a font built only from the current font
                                // name and height, then applies each attribute token in turn, so a
                                // later token of the same kind overrides an earlier one.
                                font = new SpreadsheetFont(font.FontName, font.Height);
                                if (tagParse.Count2 > 1)
                                {
                                    for (int i = 1; i < tagParse.Count2; i++)
                                    {
                                        string attval = tagParse[i];
                                        //parse out attribute name
                                        string[] attattr = CellConversionHelper.SplitStrings(attval, new char[] { '=', ':' }, true);
                                        switch (attattr[0])
                                        {
                                            case "face":
                                                if (attattr.Length > 1)
                                                    font = new SpreadsheetFont(font, attattr[1]);
                                                break;

                                            case "color":
                                                {
                                                    Color c;

                                                    if (attattr.Length > 1)
                                                    {
                                                        //parse color
                                                        if (attattr[1].Length > 4 && attattr[1].Substring(0, 4) == "RGB(")
                                                        {
                                                            string htmlcolor = attattr[1].Substring(4, attattr[1].Length - 5);
                                                            string[] lstcolor = htmlcolor.Split(new char[] { ',' });

                                                            byte r = byte.Parse(lstcolor[0], System.Globalization.NumberStyles.HexNumber);
                                                            byte g = byte.Parse(lstcolor[1], System.Globalization.NumberStyles.HexNumber);
                                                            byte b = byte.Parse(lstcolor[2], System.Globalization.NumberStyles.HexNumber);

                                                            c = Color.FromArgb(r, g, b);
                                                        }
                                                        else
                                                        {
                                                            // Any other colour form is handed to
                                                            // CellConversionHelper.ParseColor.
                                                            c = CellConversionHelper.ParseColor(attattr[1]);
                                                        }
                                                        font = new SpreadsheetFont(font, c);
                                                    }
                                                }
                                                break;

                                            case "size":
                                                if (attattr.Length > 1)
                                                {
                                                    // A value ending in "px" has the suffix removed and
                                                    // the number used as the size, so "12px" gives 12.
                                                    if (attattr[1].Length >= 2 && attattr[1].Substring(attattr[1].Length - 2, 2) == "px")
                                                    {
                                                        attattr[1] = attattr[1].Substring(0, attattr[1].Length - 2);
                                                    }
                                                    else
                                                    {
                                                        // Otherwise the named sizes map to fixed numbers,
                                                        // and anything else, including a bare number such as
                                                        // "16", falls to 10.
                                                        switch (attattr[1])
                                                        {
                                                            case "xx-small":
                                                                attattr[1] = "8.3";
                                                                break;
                                                            case "x-small":
                                                                attattr[1] = "10";
                                                                break;
                                                            case "small":
                                                                attattr[1] = "12";
                                                                break;
                                                            case "medium":
                                                                attattr[1] = "14";
                                                                break;
                                                            case "large":
                                                                attattr[1] = "18";
                                                                break;
                                                            case "x-large":
                                                                attattr[1] = "24";
                                                                break;
                                                            default:
                                                                attattr[1] = "10";
                                                                break;
                                                        }
                                                    }
                                                    font = new SpreadsheetFont(font, (float)Convert.ToDouble(attattr[1]));
                                                }
                                                break;
                                        }
                                    }
                                }
                                break;
                        }

                        // Any tag whose name begins with '/' pops one level regardless of its
                        // name, and the font is rebuilt from the new top of the stack. The switch
                        // above has no closing cases, so the stack alone undoes formatting: </b>
                        // after <b><i> returns to the state before <i>.
                        if (tagParse[0][0] == '/')
                        {
                            m_lstFont.Pop();
                            font = new SpreadsheetFont(m_lstFont.Peek(), m_lstFont.Peek().Font.Style);
                        }
                        else
                        {
                            // Every opening tag, recognised or not, pushes the resulting font,
                            // which keeps pushes and pops paired one to one with tags.
                            m_lstFont.Push(new SpreadsheetFont(font, font.Font.Style));
                        }
                    }
                    else
                    {
                        // Inside a tag, double quotes are left out of the tokens and only flip
                        // quoting.
                        if (text[pos] == '"')
                        {
                            //omit it
                            quote = !quote;
                        }
                        else
                            if (text[pos] == ' ' && !quote)
                            {
                                // An unquoted space begins a new token, so several spaces in a row
                                // produce empty tokens.
                                tagParse.Add("");
                            }
                            else
                            {
                                // The first character of a tag creates the first token when no
                                // space has done so already.
                                if (tagParse.Count2 == 0)
                                    tagParse.Add("");
                                tagParse[tagParse.Count2 - 1] = tagParse[tagParse.Count2 - 1] + text.Substring(pos, 1);
                            }
                    }
                    break;

                case ParseState.ClosingTag:
                    // A '<' straight after '>' means adjacent tags; no record is written between
                    // them, so the formatting from both applies to the next text.
                    if (text[pos] == '<')
                    {
                        parse = ParseState.Tag;
                        tagParse.Clear();
                    }
                    else
                    {
                        // The record holds s.Length before this character is appended, which is
                        // the run's start offset.
                        byte[] OutData = new byte[2];
                        BitConverter.GetBytes((UInt16)s.Length).CopyTo(OutData, 0);
                        lstFormat.AddRange(OutData);
                        // The two-byte buffer is reused for the index; the offset bytes were
                        // already appended to lstFormat, so overwriting the buffer leaves the
                        // record intact.
                        BitConverter.GetBytes(GetFontOffset(font)).CopyTo(OutData, 0);
                        lstFormat.AddRange(OutData);
                        parse = ParseState.Text;
                        s += text.Substring(pos, 1);
                    }
                    break;
            }
        }

        return lstFormat.ToArray();
    }

    /// <summary>
    /// Splits markup into parallel lists: outList receives each text segment and outFormat the font
    /// in force for it, so entry n of one belongs with entry n of the other. Unlike EncodeMarkup
    /// there is no font stack; each closing tag clears only its own attribute, and segments are
    /// stored as text rather than offsets. Example: "ab&lt;b&gt;cd&lt;/b&gt;" gives segments "ab"
    /// and "cd" with the default font and a bold font.
    /// </summary>
    public static void ParseRuns(string text, SpreadsheetFont defaultFont,
                                    out StringList outList,
                                        out FontTable outFormat)
    {
        outList = new StringList();
        outFormat = new FontTable();

        SpreadsheetFont font = new SpreadsheetFont(defaultFont);
        string s = "";
        bool quote = false;
        StringList tagParse = new StringList();

        //text before the first tag keeps the default font
        int pos = 0;
        // Scans to the first '<'; everything before it becomes the first segment, paired with a
        // copy of the default font.
        while (pos < text.Length && text[pos] != '<')
            pos++;
        if (pos > 0)
        {
            outFormat.AddFont(new SpreadsheetFont(font));
            outList.Add(text.Substring(0, pos));
        }
        else
        {
            // When the text opens with a tag, formatting starts from a font made by the
            // parameterless constructor rather than from defaultFont.
            font = new SpreadsheetFont();
        }

        // The scan resumes in the Tag state one character past the '<' found above. With no '<' at
        // all, pos passes the end and the loop does not run, leaving just the one segment; empty
        // input leaves both lists empty.
        ParseState parse = ParseState.Tag;
        for (pos++; pos < text.Length; pos++)
        {
            switch (parse)
            {
                case ParseState.Text:
                    if (text[pos] == '<')
                    {
                        parse = ParseState.Tag;
                        tagParse.Clear();
                        // The segment collected since the last tag is stored when the next tag
                        // opens. Its font was already added when the segment began, which keeps
                        // the two lists aligned.
                        outList.Add(s);
                        s = "";
                    }
                    else
                    {
                        s += text.Substring(pos, 1);
                    }
                    break;

                case ParseState.Tag:
                    if (text[pos] == '>')
                    {
                        parse = ParseState.ClosingTag;

                        tagParse[0] = tagParse[0].ToLower();
                        //find the tags within
                        switch (tagParse[0])
                        {
                            case "b":
                                font = new SpreadsheetFont(font, font.Font.Style | FontStyle.Bold);
                                break;
                            case "/b":
                                // A closing tag masks out only its own flag and keeps the other
                                // three, so "<b><i>x</b>y" leaves y italic.
                                font = new SpreadsheetFont(font, font.Font.Style & (FontStyle.Italic | FontStyle.Underline | FontStyle.Strikeout));
                                break;
                            case "i":
                                font = new SpreadsheetFont(font, font.Font.Style | FontStyle.Italic);
                                break;
                            case "/i":
                                font = new SpreadsheetFont(font, font.Font.Style & (FontStyle.Bold | FontStyle.Underline | FontStyle.Strikeout));
                                break;
                            case "s":
                                font = new SpreadsheetFont(font, font.Font.Style | FontStyle.Strikeout);
                                break;
                            case "/s":
                                font = new SpreadsheetFont(font, font.Font.Style & (FontStyle.Bold | FontStyle.Italic | FontStyle.Underline));
                                break;
                            case "u":
                                if (tagParse.Count2 > 1 && tagParse[1] == "accounting")
                                    font = new SpreadsheetFont(font, Constants.FontUnderlineStyle.Double);
                                else
                                    font = new SpreadsheetFont(font, Constants.FontUnderlineStyle.Single);
                                break;
                            case "/u":
                                // A closing underline sets the style to None whatever kind was
                                // opened; likewise, both /sub and /sup clear escapement.
                                font = new SpreadsheetFont(font, Constants.FontUnderlineStyle.None);
                                break;
                            case "sub":
                                font = new SpreadsheetFont(font, Constants.FontEscapementType.Subscript);
                                break;
                            case "sup":
                                font = new SpreadsheetFont(font, Constants.FontEscapementType.Superscript);
                                break;
                            case "/sub":
                            case "/sup":
                                font = new SpreadsheetFont(font, Constants.FontEscapementType.None);
                                break;
                            case "/big":
                                // /big takes the font two entries back in outFormat, the one
                                // before the current run's, and keeps the present style,
                                // escapement and underline; with fewer than two entries it uses
                                // defaultFont. Only the table is consulted, not the position of
                                // the matching big tag.
                                if (outFormat.Count > 1)
                                {
                                    //use the previous fontset - reverse
                                    font = new SpreadsheetFont(outFormat[outFormat.Count - 2], font.Style, font.Escapement, font.Underline);
                                }
                                else
                                {
                                    font = new SpreadsheetFont(defaultFont, font.Style, font.Escapement, font.Underline);
                                }
                                break;
                            case "big":
                                // Here big applies its attributes to the current font as it
                                // stands, unlike EncodeMarkup, which rebuilds it from name and
                                // height first.
                                if (tagParse.Count2 > 1)
                                {
                                    for (int i = 1; i < tagParse.Count2; i++)
                                    {
                                        string attval = tagParse[i];
                                        //parse out attribute name
                                        string[] attattr = CellConversionHelper.SplitStrings(attval, new char[] { '=', ':' }, true);
                                        switch (attattr[0])
                                        {
                                            case "face":
                                                if (attattr.Length > 1)
                                                    font = new SpreadsheetFont(font, attattr[1]);
                                                break;

                                            case "color":
                                                {
                                                    Color c;

                                                    if (attattr.Length > 1)
                                                    {
                                                        //parse color
                                                        if (attattr[1].Length > 4 && attattr[1].Substring(0, 4) == "RGB(")
                                                        {
                                                            string htmlcolor = attattr[1].Substring(4, attattr[1].Length - 5);
                                                            string[] lstcolor = htmlcolor.Split(new char[] { ',' });

                                                            byte r = byte.Parse(lstcolor[0], System.Globalization.NumberStyles.HexNumber);
                                                            byte g = byte.Parse(lstcolor[1], System.Globalization.NumberStyles.HexNumber);
                                                            byte b = byte.Parse(lstcolor[2], System.Globalization.NumberStyles.HexNumber);

                                                            c = Color.FromArgb(r, g, b);
                                                        }
                                                        else
                                                        {
                                                            c = CellConversionHelper.ParseColor(attattr[1]);
                                                        }
                                                        font = new SpreadsheetFont(font, c);
                                                    }
                                                }
                                                break;

                                            case "size":
                                                if (attattr.Length > 1)
                                                {
                                                    if (attattr[1].Length >= 2 && attattr[1].Substring(attattr[1].Length - 2, 2) == "px")
                                                    {
                                                        attattr[1] = attattr[1].Substring(0, attattr[1].Length - 2);
                                                    }
                                                    else
                                                    {
                                                        switch (attattr[1])
                                                        {
                                                            case "xx-small":
                                                                attattr[1] = "8.3";
                                                                break;
                                                            case "x-small":
                                                                attattr[1] = "10";
                                                                break;
                                                            case "small":
                                                                attattr[1] = "12";
                                                                break;
                                                            case "medium":
                                                                attattr[1] = "14";
                                                                break;
                                                            case "large":
                                                                attattr[1] = "18";
                                                                break;
                                                            case "x-large":
                                                                attattr[1] = "24";
                                                                break;
                                                            default:
                                                                attattr[1] = "10";
                                                                break;
                                                        }
                                                    }
                                                    font = new SpreadsheetFont(font, (float)Convert.ToDouble(attattr[1]));
                                                }
                                                break;
                                        }
                                    }
                                }
                                break;
                        }
                    }
                    else
                    {
                        if (text[pos] == '"')
                        {
                            //omit it
                            quote = !quote;
                        }
                        else
                            if (text[pos] == ' ' && !quote)
                            {
                                tagParse.Add("");
                            }
                            else
                            {
                                if (tagParse.Count2 == 0)
                                    tagParse.Add("");
                                tagParse[tagParse.Count2 - 1] = tagParse[tagParse.Count2 - 1] + text.Substring(pos, 1);
                            }
                    }
                    break;

                case ParseState.ClosingTag:
                    if (text[pos] == '<')
                    {
                        parse = ParseState.Tag;
                        tagParse.Clear();
                    }
                    else
                    {
                        // The font in force when the first character after a tag arrives is
                        // recorded for the segment that starts here; adjacent tags add nothing, so
                        // their effects combine.
                        outFormat.AddFont(font);
                        parse = ParseState.Text;
                        s += text.Substring(pos, 1);
                    }
                    break;
            }
        }

        // Text after the last tag becomes the final segment.
        if (s != "")
            outList.Add(s);

        // If the font table ended up shorter than the segment list, the current font is added once
        // so that the last segment has a font.
        if (outFormat.Count < outList.Count2)
            outFormat.AddFont(font);
    }

    /// <summary>
    /// Rebuilds markup from plain text and runs. In each fmt entry, Low is the start offset of a
    /// run and High an index into the font table; the run lasts until the next entry's Low or the
    /// end of the text, so entries must be in ascending Low order and within the text. Text before
    /// the first run is wrapped in tags for defaultFont. Example: "Hello world" with one entry {Low
    /// 6, High 3} gives default tags around "Hello " followed by font 3's tags around "world". With
    /// no entries, the result is the empty string, not the text.
    /// </summary>
    public string InsertTags(string text, WordPair[] fmt, SpreadsheetFont defaultFont)
    {
        string s = "";
        if (fmt.Length > 0)
        {
            StringList lstdefault = FontToCode(defaultFont);
            s = lstdefault[0];
            // When the first run starts at offset 0, this wraps an empty string in the default
            // tags.
            s = s + text.Substring(0, fmt[0].Low);
            s = s + lstdefault[1];
        }

        for (int i = 0; i < fmt.Length; i++)
        {
            // FontToCode returns the opening text in element 0 and the closing text in element 1.
            StringList lsttag = FontToCode(m_FontTable[fmt[i].High]);
            s += lsttag[0];                                                 // Start tag
            if (i == fmt.Length - 1)
            {
                s += text.Substring(fmt[i].Low);
            }
            else
            {
                s += text.Substring(fmt[i].Low, fmt[i + 1].Low - fmt[i].Low);
            }

            s += lsttag[1];                                                 // End tag
        }

        return s;
    }

    /// <summary>
    /// Resolves a font to its index in the instance's table through GetFontIndex; the UInt16 result
    /// goes straight into the run records.
    /// </summary>
    private ushort GetFontOffset(SpreadsheetFont font)
    {
        return m_FontTable.GetFontIndex(font);
    }

    /// <summary>
    /// Produces the opening and closing tag text for one font as a two-element list. The opening
    /// text starts with the size in px, the colour as hex from CellConversionHelper.ColorToHex and
    /// the family name, concatenated in the order written, followed by one tag for each active
    /// style. Each closing tag is inserted at position 0 of the end text, so closing tags come out
    /// in reverse order of opening, ahead of the initial "&lt;/": bold plus italic gives
    /// "&lt;b&gt;&lt;i&gt;" and "&lt;/i&gt;&lt;/b&gt;&lt;/".
    /// </summary>
    private StringList FontToCode(SpreadsheetFont font)
    {
        string startTag = "<";
        string endTag = "</";

        startTag = startTag + " font-size:" + font.Font.Size.ToString() + "px";

        startTag = startTag + ";color:" + CellConversionHelper.ColorToHex(font.FontColor);

        startTag = startTag + "font-family:" + font.Font.Name + ";";
        startTag += "span style='";

        if ((font.Font.Style & FontStyle.Bold) == FontStyle.Bold)
        {
            startTag += "<b>";
            endTag = endTag.Insert(0, "</b>");
        }

        if ((font.Font.Style & FontStyle.Italic) == FontStyle.Italic)
        {
            startTag += "<i>";
            endTag = endTag.Insert(0, "</i>");
        }

        if ((font.Font.Style & FontStyle.Strikeout) == FontStyle.Strikeout)
        {
            startTag += "<s>";
            endTag = endTag.Insert(0, "</s>");
        }

        if (font.Underline != Constants.FontUnderlineStyle.None)
        {
            // Double and double-accounting underline both become a u tag with a 2px border; any
            // other style that is not None gives a plain <u>.
            if (font.Underline == Constants.FontUnderlineStyle.Double || font.Underline == Constants.FontUnderlineStyle.DoubleAccounting)
                startTag += "<u border='2px'>";
            else
                startTag += "<u>";

            endTag = endTag.Insert(0, "</u>");
        }

        // Only subscript and superscript produce a tag; any other escapement that is not None adds
        // nothing.
        if (font.Escapement != Constants.FontEscapementType.None)
        {
            if (font.Escapement == Constants.FontEscapementType.Subscript)
            {
                startTag += "<sub>";
                endTag = endTag.Insert(0, "</sub>");
            }
            else
            {
                if (font.Escapement == Constants.FontEscapementType.Superscript)
                {
                    startTag += "<sup>";
                    endTag = endTag.Insert(0, "</sup>");
                }
            }
        }

        StringList lsttag = new StringList();
        lsttag.Add(startTag);
        lsttag.Add(endTag);
        return lsttag;
    }

    /// <summary>
    /// Removes everything from each '&lt;' to the next '&gt;' and returns the remaining characters,
    /// so "a&lt;b&gt;c&lt;/b&gt;d" gives "acd". A '&gt;' outside a tag is kept as text, and an
    /// unclosed '&lt;' drops the rest of the string. No tokenising is done, so quotes inside a tag
    /// do not protect a '&gt;'.
    /// </summary>
    public static string StripMarkup(string str)
    {
        string newText = "";
        ParseState parse = ParseState.Text;
        for (int pos = 0; pos < str.Length; pos++)
        {
            switch (parse)
            {
                case ParseState.Text:
                    if (str[pos] == '<')
                    {
                        parse = ParseState.Tag;
                    }
                    else
                    {
                        newText += str.Substring(pos, 1);
                    }
                    break;

                case ParseState.Tag:
                    if (str[pos] == '>')
                    {
                        parse = ParseState.ClosingTag;
                    }
                    //ignore content between <>'s
                    break;

                // Here ClosingTag acts like Text, except that a tag directly after '>' is
                // recognised at once.
                case ParseState.ClosingTag:
                    if (str[pos] == '<')
                    {
                        parse = ParseState.Tag;
                    }
                    else
                    {
                        parse = ParseState.Text;
                        newText += str.Substring(pos, 1);
                    }
                    break;
            }
        }
        return newText;
    }

    /// <summary>
    /// Scanner states shared by the three parsers: Text between tags, Tag from '&lt;' up to '&gt;',
    /// and ClosingTag for the position right after a '&gt;', where the parser decides whether text
    /// starts a new run or another tag follows. ClosingTag does not mean a tag beginning with '/'.
    /// </summary>
    private enum ParseState
    {
        Text,
        Tag,
        ClosingTag
    };

    #endregion Text Encoder/Decoder
    /// <summary>
    /// Font table supplied at construction: EncodeMarkup resolves indexes in it, and InsertTags
    /// reads fonts from it by index.
    /// </summary>
    private FontTable m_FontTable;
}
