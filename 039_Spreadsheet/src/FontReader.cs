/*
 * Builds a SpreadsheetFont from the child elements of a font element in an XmlReader. ReadFont
 * starts from fixed defaults (Tahoma, size 10, regular style, the system window-text colour, zero
 * charset and family, no underline or escapement) and lets each recognised child override one of
 * them, ignoring unknown elements. Colours are resolved through StyleConverter with the workbook
 * and default themes given to the constructor, and underline and vertical-alignment values are
 * parsed by the two static helpers.
 */
using System;
using System.Drawing;
using System.Xml;
using Bytescout.Spreadsheet;
using Bytescout.Spreadsheet.Constants;

internal class FontReader
{
    private EntryList _bookTheme = null;
    private Color[] _defaultTheme = null;

    public FontReader(EntryList bookTheme, Color[] defaultTheme)
    {
        _bookTheme = bookTheme;
        _defaultTheme = defaultTheme;
    }

    public SpreadsheetFont ReadFont(XmlReader reader)
    {
        string name = "Tahoma";
        float size = 10;
        FontStyle style = FontStyle.Regular;
        Color color = SystemColors.WindowText;
        byte charset = 0;
        byte family = 0;
        bool condense = false;
        bool extend = false;
        bool outline = false;
        bool shadow = false;
        FontUnderlineStyle underline = FontUnderlineStyle.None;
        FontEscapementType escapement = FontEscapementType.None;
        // An empty font element yields the defaults unchanged; otherwise reading stops once the
        // reader leaves the element's subtree, leaving it on the element's end tag.
        if (!reader.IsEmptyElement)
        {
            int depth = reader.Depth;
            while ((reader.Read()
                        && (reader.Depth > depth)))
            {
                if (reader.IsStartElement())
                {
                    string s = reader.LocalName;
                    switch (s)
                    {
                        case "b":
                            {
                                // Bold, italic and strikeout are OR-ed into the style, so they
                                // combine, e.g. b and i together give Bold | Italic.
                                style |= FontStyle.Bold;
                                break;
                            }
                        case "i":
                            {
                                style |= FontStyle.Italic;
                                break;
                            }
                        case "strike":
                            {
                                style |= FontStyle.Strikeout;
                                break;
                            }
                        case "condense":
                            {
                                condense = true;
                                break;
                            }
                        case "extend":
                            {
                                extend = true;
                                break;
                            }
                        case "u":
                            {
                                underline = ReadUnderlineStyle(reader);
                                break;
                            }
                        case "outline":
                            {
                                outline = true;
                                break;
                            }
                        case "shadow":
                            {
                                shadow = true;
                                break;
                            }
                        case "color":
                            {
                                color = StyleConverter.ReadColor(reader, _bookTheme, _defaultTheme);
                                break;
                            }
                        case "sz":
                            {
                                // Size is parsed with the invariant culture, so "10.5" reads as
                                // 10.5 whatever the current culture; a missing val throws.
                                size = float.Parse(reader.GetAttribute("val"), System.Globalization.CultureInfo.InvariantCulture);
                                break;
                            }
                        case "n":
                            {
                                // A missing val sets the name to null rather than keeping Tahoma.
                                name = reader.GetAttribute("val");
                                break;
                            }
                        case "vertAlign":
                            {
                                escapement = ReadEscapement(reader);
                                break;
                            }
                        case "charset":
                            {
                                // byte.Parse uses the current culture and throws on a missing
                                // value or one above 255.
                                charset = byte.Parse(reader.GetAttribute("val"));
                                break;
                            }
                        case "family":
                            {
                                family = byte.Parse(reader.GetAttribute("val"));
                                break;
                            }
                    }
                }
            }
        }
        return new SpreadsheetFont(name, size, style, color, charset, family, condense, extend, outline, shadow, escapement, underline);
    }

    static FontUnderlineStyle ReadUnderlineStyle(XmlReader xml)
    {
        string val = xml.GetAttribute("val");
        // A u element without val means single underline; any val given is passed to
        // StyleConverter.ParseUnderlineStyle.
        return val != null ? StyleConverter.ParseUnderlineStyle(val) : FontUnderlineStyle.Single;
    }

    static FontEscapementType ReadEscapement(XmlReader xml)
    {
        string escapement = xml.GetAttribute("val");
        if (escapement == null)
        {
            // Without val the result is the enum's zero value.
            return default(FontEscapementType);
        }
        switch (escapement)
        {
            case "baseline":
                return FontEscapementType.None;
            case "subscript":
                return FontEscapementType.Subscript;
            case "superscript":
                return FontEscapementType.Superscript;
        }
        // Any value other than the three recognised ones, such as "center", throws
        // OpenXMLParserException.
        throw new OpenXMLParserException("invalid font escapement");
    }
}
