/*
 * Picks one of the fourteen standard PDF faces from a font name by plain substring tests and hands
 * the chosen enum member to the enum overload of Get, returning whatever bytes that overload
 * yields. The family is tested first, in the order times, courier, helvetica, symbol, and the
 * first match wins. The weight and slant are tested only after that. IndexOf here is
 * case-sensitive, so callers must pass the name in lower case or no family will match.
 */
using System;
namespace PDFCore.Font
{
    using PDFCore.Utils;
    // Loads the 14 Base fonts.
    internal class Base14Loader
    {
        /// <summary>
        /// Fourteen faces, named as family plus style; the Italic members also cover the Oblique
        /// styles that Get(String) looks for in Courier and Helvetica names.
        /// </summary>
        internal enum FontNames
        {
            ZapfDingbats,
            Times,
            TimesBold,
            TimesItalic,
            TimesBoldItalic,
            Courier,
            CourierBold,
            CourierItalic,
            CourierBoldItalic,
            Helvetica,
            HelveticaBold,
            HelveticaItalic,
            HelveticaBoldItalic,
            Symbol
        }

        /// <summary>
        /// Example: "helvetica-boldoblique" contains "helvetica", "bold" and "oblique", so it
        /// resolves to HelveticaBoldItalic. A null argument throws NullReferenceException on the
        /// first IndexOf call.
        /// </summary>
        public static byte[] Get(String s)
        {
            byte[] ret = null;

            if (s.IndexOf("times") > -1)
            {
                if (s.IndexOf("bold") > -1)
                {
                    if (s.IndexOf("italic") > -1)
                    {
                        ret = Get(FontNames.TimesBoldItalic);
                    }
                    else
                    {
                        ret = Get(FontNames.TimesBold);
                    }
                }
                else if (s.IndexOf("italic") > -1)
                {
                    ret = Get(FontNames.TimesItalic);
                }
                else
                {
                    ret = Get(FontNames.Times);
                }
            }
            else if (s.IndexOf("courier") > -1)
            {
                // For Courier and Helvetica the slant keyword tested is "oblique", not "italic",
                // so "courier-italic" resolves to plain Courier.
                if (s.IndexOf("bold") > -1)
                {
                    if (s.IndexOf("oblique") > -1)
                    {
                        ret = Get(FontNames.CourierBoldItalic);
                    }
                    else
                    {
                        ret = Get(FontNames.CourierBold);
                    }
                }
                else if (s.IndexOf("oblique") > -1)
                {
                    ret = Get(FontNames.CourierItalic);
                }
                else
                {
                    ret = Get(FontNames.Courier);
                }
            }
            else if (s.IndexOf("helvetica") > -1)
            {
                if (s.IndexOf("bold") > -1)
                {
                    if (s.IndexOf("oblique") > -1)
                    {
                        ret = Get(FontNames.HelveticaBoldItalic);
                    }
                    else
                    {
                        ret = Get(FontNames.HelveticaBold);
                    }
                }
                else if (s.IndexOf("oblique") > -1)
                {
                    ret = Get(FontNames.HelveticaItalic);
                }
                else
                {
                    ret = Get(FontNames.Helvetica);
                }
            }
            else if (s.IndexOf("symbol") > -1)
            {
                ret = Get(FontNames.Symbol);
            }
            else
            {
                // Any name matching none of the four families, including an empty string or
                // upper-case input, falls through to ZapfDingbats.
                ret = Get(FontNames.ZapfDingbats);
            }

            return ret;
        }

        public static byte[] Get(FontNames name)
        {
            return null;
        }
    }
}
