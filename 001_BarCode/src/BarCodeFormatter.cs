/*
 * Turns barcode symbology values, fonts, booleans, flag enums, colors, margins and file paths into
 * display text, and parses a font descriptor string back into a Font. All literal text comes from
 * StringDecoder.Decode, so the methods here only decide which key each case uses and which values
 * fill each format string. The class holds no state, and each result depends only on the arguments
 * and the decoder. ParseFontDescriptor splits on '|' and expects three fields in the order
 * FormatFontDescriptor supplies them: family, size, style.
 */
using System;
using System.Text;
using System.Windows.Forms;
using System.IO;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;

using Bytescout.BarCode;

/// <summary>
/// Static and without fields, so every method can be called from any thread or form without setup
/// or ordering.
/// </summary>
internal static class BarCodeFormatter
{
    /// <summary>
    /// Each symbology maps to a title key, and many symbologies share one: 63338 alone serves
    /// thirteen cases, so titles group symbologies rather than tell them apart. Any value without a
    /// case, including 6, 33 and 29, which name the same key explicitly, gets the default key
    /// 63477.
    /// </summary>
    public static string GetSymbologyTitle(SymbologyType symbology)
    {
        switch (symbology)
        {
            case (SymbologyType)17:
                return StringDecoder.Decode("", 63338);
            case (SymbologyType)11:
                return StringDecoder.Decode("", 63018);
            case (SymbologyType)6:
                return StringDecoder.Decode("", 63477);
            case (SymbologyType)0:
                return StringDecoder.Decode("", 63338);
            case (SymbologyType)1:
                return StringDecoder.Decode("", 63338);
            case (SymbologyType)8:
                return StringDecoder.Decode("", 63338);
            case (SymbologyType)15:
                return StringDecoder.Decode("", 63338);
            case (SymbologyType)23:
                return StringDecoder.Decode("", 60311);
            case (SymbologyType)24:
                return StringDecoder.Decode("", 61286);
            case (SymbologyType)30:
                return StringDecoder.Decode("", 63338);
            case (SymbologyType)19:
                return StringDecoder.Decode("", 60240);
            case (SymbologyType)9:
                return StringDecoder.Decode("", 62597);
            case (SymbologyType)34:
                return StringDecoder.Decode("", 59065);
            case (SymbologyType)32:
                return StringDecoder.Decode("", 59753);
            case (SymbologyType)33:
                return StringDecoder.Decode("", 63477);
            case (SymbologyType)4:
                return StringDecoder.Decode("", 60990);
            case (SymbologyType)20:
                return StringDecoder.Decode("", 60731);
            case (SymbologyType)37:
                return StringDecoder.Decode("", 59645);
            case (SymbologyType)7:
                return StringDecoder.Decode("", 60990);
            case (SymbologyType)5:
                return StringDecoder.Decode("", 62415);
            case (SymbologyType)10:
                return StringDecoder.Decode("", 57416);
            case (SymbologyType)35:
                return StringDecoder.Decode("", 63338);
            case (SymbologyType)36:
                return StringDecoder.Decode("", 63338);
            case (SymbologyType)25:
                return StringDecoder.Decode("", 58376);
            case (SymbologyType)27:
                return StringDecoder.Decode("", 63018);
            case (SymbologyType)13:
                return StringDecoder.Decode("", 63338);
            case (SymbologyType)14:
                return StringDecoder.Decode("", 63338);
            case (SymbologyType)18:
                return StringDecoder.Decode("", 61290);
            case (SymbologyType)2:
                return StringDecoder.Decode("", 57885);
            case (SymbologyType)26:
                return StringDecoder.Decode("", 62819);
            case (SymbologyType)16:
                return StringDecoder.Decode("", 63338);
            case (SymbologyType)55:
                return StringDecoder.Decode("", 59645);
            case (SymbologyType)29:
                return StringDecoder.Decode("", 63477);
            case (SymbologyType)31:
                return StringDecoder.Decode("", 58770);
            case (SymbologyType)28:
                return StringDecoder.Decode("", 63422);
            case (SymbologyType)3:
                return StringDecoder.Decode("", 61290);
            case (SymbologyType)12:
                return StringDecoder.Decode("", 58865);
            case (SymbologyType)21:
                return StringDecoder.Decode("", 58908);
            case (SymbologyType)22:
                return StringDecoder.Decode("", 58318);
            case (SymbologyType)38:
                return StringDecoder.Decode("", 58399);
            case (SymbologyType)39:
                return StringDecoder.Decode("", 60287);
            // Values 40 through 43 fall through to one shared title key.
            case (SymbologyType)40:
            case (SymbologyType)41:
            case (SymbologyType)42:
            case (SymbologyType)43:
                return StringDecoder.Decode("", 58161);
            case (SymbologyType)44:
                return StringDecoder.Decode("", 59868);
            case (SymbologyType)45:
            case (SymbologyType)46:
                return StringDecoder.Decode("", 59125);
            case (SymbologyType)47:
                return StringDecoder.Decode("", 59201);
            case (SymbologyType)48:
                return StringDecoder.Decode("", 60568);
            case (SymbologyType)49:
                return StringDecoder.Decode("", 62652);
            case (SymbologyType)50:
                return StringDecoder.Decode("", 59473);
            case (SymbologyType)51:
                return StringDecoder.Decode("", 60704);
            case (SymbologyType)52:
                return StringDecoder.Decode("", 60990);
            case (SymbologyType)53:
                return StringDecoder.Decode("", 62597);
            case (SymbologyType)54:
                return StringDecoder.Decode("", 59473);
            default:
                return StringDecoder.Decode("", 63477);
        }
    }

    /// <summary>
    /// Unlike the title lookup, every listed symbology has its own key here. Values without a case
    /// (5, 6, 11, 13, 15, 17, 18, 25, 26, 38, 39, 47, 48 and 49) fall to the default branch and
    /// show their raw enum identifier.
    /// </summary>
    public static string GetSymbologyName(SymbologyType symbology)
    {
        switch (symbology)
        {
            case (SymbologyType)0:
                return StringDecoder.Decode("", 60831);
            case (SymbologyType)1:
                return StringDecoder.Decode("", 59555);
            case (SymbologyType)8:
                return StringDecoder.Decode("", 60598);
            case (SymbologyType)23:
                return StringDecoder.Decode("", 61197);
            case (SymbologyType)24:
                return StringDecoder.Decode("", 62329);
            case (SymbologyType)30:
                return StringDecoder.Decode("", 60912);
            case (SymbologyType)19:
                return StringDecoder.Decode("", 62729);
            case (SymbologyType)9:
                return StringDecoder.Decode("", 59887);
            case (SymbologyType)34:
                return StringDecoder.Decode("", 57732);
            case (SymbologyType)32:
                return StringDecoder.Decode("", 61550);
            case (SymbologyType)33:
                return StringDecoder.Decode("", 61247);
            case (SymbologyType)4:
                return StringDecoder.Decode("", 61970);
            case (SymbologyType)20:
                return StringDecoder.Decode("", 57661);
            case (SymbologyType)37:
                return StringDecoder.Decode("", 59646);
            case (SymbologyType)7:
                return StringDecoder.Decode("", 60101);
            case (SymbologyType)10:
                return StringDecoder.Decode("", 62251);
            case (SymbologyType)35:
                return StringDecoder.Decode("", 58492);
            case (SymbologyType)36:
                return StringDecoder.Decode("", 58275);
            case (SymbologyType)27:
                return StringDecoder.Decode("", 57628);
            case (SymbologyType)14:
                return StringDecoder.Decode("", 63091);
            case (SymbologyType)2:
                return StringDecoder.Decode("", 61719);
            case (SymbologyType)16:
                return StringDecoder.Decode("", 63207);
            case (SymbologyType)55:
                return StringDecoder.Decode("", 61844);
            case (SymbologyType)29:
                return StringDecoder.Decode("", 63226);
            case (SymbologyType)31:
                return StringDecoder.Decode("", 62647);
            case (SymbologyType)28:
                return StringDecoder.Decode("", 58140);
            case (SymbologyType)3:
                return StringDecoder.Decode("", 62271);
            case (SymbologyType)12:
                return StringDecoder.Decode("", 62752);
            case (SymbologyType)21:
                return StringDecoder.Decode("", 58595);
            case (SymbologyType)22:
                return StringDecoder.Decode("", 57362);
            case (SymbologyType)40:
                return StringDecoder.Decode("", 59280);
            case (SymbologyType)41:
                return StringDecoder.Decode("", 58374);
            case (SymbologyType)42:
                return StringDecoder.Decode("", 58175);
            case (SymbologyType)43:
                return StringDecoder.Decode("", 60805);
            case (SymbologyType)44:
                return StringDecoder.Decode("", 59547);
            case (SymbologyType)45:
                return StringDecoder.Decode("", 59645);
            case (SymbologyType)46:
                return StringDecoder.Decode("", 57934);
            case (SymbologyType)50:
                return StringDecoder.Decode("", 61993);
            case (SymbologyType)51:
                return StringDecoder.Decode("", 61798);
            case (SymbologyType)52:
                return StringDecoder.Decode("", 62333);
            case (SymbologyType)53:
                return StringDecoder.Decode("", 61582);
            case (SymbologyType)54:
                return StringDecoder.Decode("", 59812);
            default:
                // Enum.GetName returns null for a value that has no named member, so a cast
                // integer outside the enum gives callers a null name instead of text.
                return Enum.GetName(typeof(SymbologyType), symbology);
        }
    }

    /// <summary>
    /// The size uses SizeInPoints, so a font built in pixels is stored in points. It is written
    /// with the invariant culture, so 10.5 pt becomes "10.5" and not "10,5" under a comma-decimal
    /// culture, and ParseFontDescriptor can read it back. The style goes through enum ToString, so
    /// Bold plus Italic is written as "Bold, Italic".
    /// </summary>
    internal static string FormatFontDescriptor(Font font)
    {
        return string.Format(StringDecoder.Decode("", 59156),
            font.FontFamily.Name,
            font.SizeInPoints.ToString(CultureInfo.InvariantCulture),
            font.Style);
    }

    /// <summary>
    /// A null descriptor throws. Only a wrong field count falls back to the default font at 18
    /// points. A family name that contains '|' changes the count and also triggers the fallback.
    /// </summary>
    internal static Font ParseFontDescriptor(string descriptor)
    {
        string[] parts = descriptor.Split('|');
        if (parts.Length != 3)
        {
            return new Font(StringDecoder.Decode("", 59665), 18f);
        }
        // Parsing errors are not caught: a size that is not a number makes float.Parse throw, and
        // an unknown style name makes Enum.Parse throw. Enum.Parse accepts the comma list written
        // for combined styles, so "Bold, Italic" reads back as both flags.
        return new Font(parts[0],
            float.Parse(parts[1], CultureInfo.InvariantCulture),
            (FontStyle)Enum.Parse(typeof(FontStyle), parts[2]));
    }

    /// <summary>
    /// True for exactly these ten values and false for everything else. Most of them (17, 15, 35,
    /// 36, 13, 14, 16) share the 63338 title key, while 37, 55 and 47 do not.
    /// </summary>
    internal static bool IsSpecialSymbology(SymbologyType symbology)
    {
        return symbology == (SymbologyType)17
            || symbology == (SymbologyType)15
            || symbology == (SymbologyType)37
            || symbology == (SymbologyType)35
            || symbology == (SymbologyType)36
            || symbology == (SymbologyType)13
            || symbology == (SymbologyType)14
            || symbology == (SymbologyType)16
            || symbology == (SymbologyType)55
            || symbology == (SymbologyType)47;
    }

    /// <summary>
    /// false and true each map to a fixed key.
    /// </summary>
    internal static string BoolToDisplayText(bool value)
    {
        if (!value)
        {
            return StringDecoder.Decode("", 59708);
        }
        return StringDecoder.Decode("", 59057);
    }

    /// <summary>
    /// Same mapping as BoolToDisplayText, but with its own pair of keys, so two wordings of a
    /// yes/no value are available.
    /// </summary>
    internal static string BoolToAltDisplayText(bool value)
    {
        if (!value)
        {
            return StringDecoder.Decode("", 58439);
        }
        return StringDecoder.Decode("", 59207);
    }

    /// <summary>
    /// Relies on enum ToString, which lists combined flag members as names separated by ", ". Each
    /// name is trimmed of the space after its comma, prefixed with the type name and a decoded
    /// separator, and joined by a decoded joiner that is never added after the last item. Example:
    /// FontStyle Bold|Italic gives "Bold, Italic", which splits into two items, each starting with
    /// "FontStyle", with one joiner between them. FontStyle.Regular (zero) gives a single item. A
    /// null reference-type value throws.
    /// </summary>
    internal static string DescribeFlags<T>(T value)
    {
        StringBuilder builder = new StringBuilder();
        string[] flags = value.ToString().Split(',');
        for (int i = 0; i < flags.Length; i++)
        {
            string flag = flags[i].Trim();
            // typeof(T) is the static type argument, so a value passed through an object-typed T
            // shows "Object" and not the enum's name.
            builder.Append(typeof(T).Name);
            builder.Append(StringDecoder.Decode("", 63293));
            builder.Append(flag);
            if (i < flags.Length - 1)
            {
                builder.Append(StringDecoder.Decode("", 58121));
            }
        }
        return builder.ToString();
    }

    /// <summary>
    /// Same construction as DescribeFlags, but with its own separator and joiner keys, so the two
    /// differ only in punctuation text.
    /// </summary>
    internal static string DescribeFlagsAlt<T>(T value)
    {
        StringBuilder builder = new StringBuilder();
        string[] flags = value.ToString().Split(',');
        for (int i = 0; i < flags.Length; i++)
        {
            string flag = flags[i].Trim();
            builder.Append(typeof(T).Name);
            builder.Append(StringDecoder.Decode("", 59041));
            builder.Append(flag);
            if (i < flags.Length - 1)
            {
                builder.Append(StringDecoder.Decode("", 58738));
            }
        }
        return builder.ToString();
    }

    /// <summary>
    /// Uses font.Size, which is in the font's own unit and not always points, unlike
    /// FormatFontDescriptor. string.Format formats it with the current culture, so this text is for
    /// display and is not meant to be parsed back.
    /// </summary>
    internal static string FormatFontWithFlags(Font font)
    {
        return string.Format(StringDecoder.Decode("", 63234), font.Name, font.Size, DescribeFlags(font.Style));
    }

    /// <summary>
    /// Same values and order as FormatFontWithFlags, with its own format key and the alternate flag
    /// wording.
    /// </summary>
    internal static string FormatFontWithFlagsAlt(Font font)
    {
        return string.Format(StringDecoder.Decode("", 63530), font.Name, font.Size, DescribeFlagsAlt(font.Style));
    }

    /// <summary>
    /// A Color built with FromArgb is not named even if its RGB matches a known color, so it takes
    /// the numeric branch. Alpha is never written, so a half-transparent color prints the same as
    /// an opaque one.
    /// </summary>
    internal static string ColorToString(Color color)
    {
        if (color.IsNamedColor)
        {
            return StringDecoder.Decode("", 58064) + color.Name;
        }
        // The components fill the format in R, G, B order, each as a byte from 0 to 255.
        return string.Format(StringDecoder.Decode("", 60896), color.R, color.G, color.B);
    }

    /// <summary>
    /// The values always fill the format in Left, Top, Right, Bottom order. MarginsToAltString
    /// keeps that order, so the two differ only in their format text.
    /// </summary>
    internal static string MarginsToString(Margins margins)
    {
        return string.Format(StringDecoder.Decode("", 60902), margins.Left, margins.Top, margins.Right, margins.Bottom);
    }

    internal static string MarginsToAltString(Margins margins)
    {
        return string.Format(StringDecoder.Decode("", 60347), margins.Left, margins.Top, margins.Right, margins.Bottom);
    }

    /// <summary>
    /// Chooses the ImageFormat from the extension only; the file's contents are never read.
    /// </summary>
    public static ImageFormat GetImageFormatFromPath(string path)
    {
        string extension = Path.GetExtension(path);
        // Path.GetExtension returns null only for a null path. A path with no extension gives an
        // empty string, which matches none of the keys below and also ends at PNG.
        if (extension == null)
        {
            return ImageFormat.Png;
        }

        extension = extension.ToLowerInvariant();
        if (extension == StringDecoder.Decode("", 58963))
        {
            return ImageFormat.Bmp;
        }
        if (extension == StringDecoder.Decode("", 59715))
        {
            return ImageFormat.Gif;
        }
        // JPEG and TIFF each accept either of two keys. Every other check compares against a
        // single key.
        if (extension == StringDecoder.Decode("", 61883) || extension == StringDecoder.Decode("", 59714))
        {
            return ImageFormat.Jpeg;
        }
        if (extension == StringDecoder.Decode("", 61714))
        {
            return ImageFormat.Png;
        }
        if (extension == StringDecoder.Decode("", 59016) || extension == StringDecoder.Decode("", 61761))
        {
            return ImageFormat.Tiff;
        }
        // Any extension that is not recognised is saved as PNG, the same as a null extension.
        return ImageFormat.Png;
    }
}
