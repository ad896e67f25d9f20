/*
 * Maps a font name string to one of the fourteen standard font styles by substring tests. It then
 * passes that choice to the enum overload of Get to obtain the font's bytes, so the string
 * overload only selects the font and the byte lookup sits in the enum overload.
 */
using System;

namespace PDFCore.Font
{
    class Base14Loader
    {

        /// <summary>
        /// ZapfDingbats is the first member, so it is the enum's default value as well as the
        /// string lookup's fallback.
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
        /// Families are tested in the order times, courier, helvetica, symbol, so the first family
        /// substring found wins. The tests are case-sensitive and only lowercase substrings match,
        /// a null name throws, and any other name, including an empty string, falls through to
        /// ZapfDingbats.
        /// </summary>
        public static byte[] Get(String s)
        {
            byte[] b = null;
            if (s.IndexOf("times") > -1)
            {
                if (s.IndexOf("bold") > -1)
                {
                    if (s.IndexOf("italic") > -1)
                        b = Get(FontNames.TimesBoldItalic);
                    else
                        b = Get(FontNames.TimesBold);
                }
                else if (s.IndexOf("italic") > -1)
                    b = Get(FontNames.TimesItalic);
                else
                    b = Get(FontNames.Times);
            }
            else if (s.IndexOf("courier") > -1)
            {
                if (s.IndexOf("bold") > -1)
                {
                    // Courier and Helvetica styles key on "oblique", not "italic":
                    // "courier-boldoblique" gives CourierBoldItalic, while "courier-italic" gives
                    // plain Courier.
                    if (s.IndexOf("oblique") > -1)
                        b = Get(FontNames.CourierBoldItalic);
                    else
                        b = Get(FontNames.CourierBold);
                }
                else
                    if (s.IndexOf("oblique") > -1)
                        b = Get(FontNames.CourierItalic);
                    else
                        b = Get(FontNames.Courier);
            }
            else if (s.IndexOf("helvetica") > -1)
            {
                if (s.IndexOf("bold") > -1)
                {
                    if (s.IndexOf("oblique") > -1)
                        b = Get(FontNames.HelveticaBoldItalic);
                    else
                        b = Get(FontNames.HelveticaBold);
                }
                else
                    if (s.IndexOf("oblique") > -1)
                        b = Get(FontNames.HelveticaItalic);
                    else
                        b = Get(FontNames.Helvetica);
            }
            else if (s.IndexOf("symbol") > -1)
                b = Get(FontNames.Symbol);
            else
                b = Get(FontNames.ZapfDingbats);

            return b;
        }


        public static byte[] Get(FontNames name)
        {
            return null;
        }
    }
}
