/*
 * Gives font metrics and fixed per-font numbers for a set of fourteen font names. The
 * CourierBoldOblique property builds its width table on first read and caches it. Each lookup
 * method first passes the name through translate, which maps aliases and escaped names to a
 * canonical name with one leading slash. The method then strips that slash and switches on the
 * result. BaseFont returns a metrics object, getHeight and getHeightD return a constant per name,
 * and isBase14Font tests membership through getHeight's -1 result. BaseFont, getHeight and
 * getHeightD list the same fourteen names, and they must stay in step, or isBase14Font and
 * BaseFont will disagree about which names are known.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using System.Security.Cryptography;
using System.Security.Permissions;
using PDFCore.Utils;

namespace PDFCore.Font
{
    partial class Base14Fonts
    {
        /// <summary>
        /// These get-only auto-properties can be set only by a constructor or an initializer of
        /// this class. They are not built lazily here the way CourierBoldOblique is.
        /// </summary>
        public PDFFontMetrics HelveticaOblique { get; }
        public PDFFontMetrics HelveticaBoldOblique { get; }
        /// <summary>
        /// On the first read this builds the table, giving every glyph the width 600. Later reads
        /// return the same cached object. Because all widths are equal, Width(string) gives 600 for
        /// any glyph listed and -1 only for names not listed.
        /// </summary>
        public PDFFontMetrics CourierBoldOblique
        {
            get
            {
                // A null field means the table has not been built yet. Any later read returns the
                // stored instance, so callers share one object.
                if (courierboldoblique != null)
                    return courierboldoblique;

                // The table is filled completely before it is stored in the field, so no caller
                // sees it half-built through this property.
                PDFFontMetrics metrics = new PDFFontMetrics();
                // Each Add records code to name and name to width. For example, Add(600, 65, "/A")
                // makes a byte lookup of 65 resolve to "/A", and Width("/A") then gives 600.
                metrics.Add(600, 32, "/space");
                metrics.Add(600, 33, "/exclam");
                metrics.Add(600, 34, "/quotedbl");
                metrics.Add(600, 35, "/numbersign");
                metrics.Add(600, 36, "/dollar");
                metrics.Add(600, 37, "/percent");
                metrics.Add(600, 38, "/ampersand");
                metrics.Add(600, 39, "/quoteright");
                metrics.Add(600, 40, "/parenleft");
                metrics.Add(600, 41, "/parenright");
                metrics.Add(600, 42, "/asterisk");
                metrics.Add(600, 43, "/plus");
                metrics.Add(600, 44, "/comma");
                metrics.Add(600, 45, "/hyphen");
                metrics.Add(600, 46, "/period");
                metrics.Add(600, 47, "/slash");
                metrics.Add(600, 48, "/zero");
                metrics.Add(600, 49, "/one");
                metrics.Add(600, 50, "/two");
                metrics.Add(600, 51, "/three");
                metrics.Add(600, 52, "/four");
                metrics.Add(600, 53, "/five");
                metrics.Add(600, 54, "/six");
                metrics.Add(600, 55, "/seven");
                metrics.Add(600, 56, "/eight");
                metrics.Add(600, 57, "/nine");
                metrics.Add(600, 58, "/colon");
                metrics.Add(600, 59, "/semicolon");
                metrics.Add(600, 60, "/less");
                metrics.Add(600, 61, "/equal");
                metrics.Add(600, 62, "/greater");
                metrics.Add(600, 63, "/question");
                metrics.Add(600, 64, "/at");
                metrics.Add(600, 65, "/A");
                metrics.Add(600, 66, "/B");
                metrics.Add(600, 67, "/C");
                metrics.Add(600, 68, "/D");
                metrics.Add(600, 69, "/E");
                metrics.Add(600, 70, "/F");
                metrics.Add(600, 71, "/G");
                metrics.Add(600, 72, "/H");
                metrics.Add(600, 73, "/I");
                metrics.Add(600, 74, "/J");
                metrics.Add(600, 75, "/K");
                metrics.Add(600, 76, "/L");
                metrics.Add(600, 77, "/M");
                metrics.Add(600, 78, "/N");
                metrics.Add(600, 79, "/O");
                metrics.Add(600, 80, "/P");
                metrics.Add(600, 81, "/Q");
                metrics.Add(600, 82, "/R");
                metrics.Add(600, 83, "/S");
                metrics.Add(600, 84, "/T");
                metrics.Add(600, 85, "/U");
                metrics.Add(600, 86, "/V");
                metrics.Add(600, 87, "/W");
                metrics.Add(600, 88, "/X");
                metrics.Add(600, 89, "/Y");
                metrics.Add(600, 90, "/Z");
                metrics.Add(600, 91, "/bracketleft");
                metrics.Add(600, 92, "/backslash");
                metrics.Add(600, 93, "/bracketright");
                metrics.Add(600, 94, "/asciicircum");
                metrics.Add(600, 95, "/underscore");
                metrics.Add(600, 96, "/quoteleft");
                metrics.Add(600, 97, "/a");
                metrics.Add(600, 98, "/b");
                metrics.Add(600, 99, "/c");
                metrics.Add(600, 100, "/d");
                metrics.Add(600, 101, "/e");
                metrics.Add(600, 102, "/f");
                metrics.Add(600, 103, "/g");
                metrics.Add(600, 104, "/h");
                metrics.Add(600, 105, "/i");
                metrics.Add(600, 106, "/j");
                metrics.Add(600, 107, "/k");
                metrics.Add(600, 108, "/l");
                metrics.Add(600, 109, "/m");
                metrics.Add(600, 110, "/n");
                metrics.Add(600, 111, "/o");
                metrics.Add(600, 112, "/p");
                metrics.Add(600, 113, "/q");
                metrics.Add(600, 114, "/r");
                metrics.Add(600, 115, "/s");
                metrics.Add(600, 116, "/t");
                metrics.Add(600, 117, "/u");
                metrics.Add(600, 118, "/v");
                metrics.Add(600, 119, "/w");
                metrics.Add(600, 120, "/x");
                metrics.Add(600, 121, "/y");
                metrics.Add(600, 122, "/z");
                metrics.Add(600, 123, "/braceleft");
                metrics.Add(600, 124, "/bar");
                metrics.Add(600, 125, "/braceright");
                metrics.Add(600, 126, "/asciitilde");
                // The codes skip from 126 to 161 and leave gaps after that, such as 176, 181 and
                // 190. A byte code in a gap finds no entry and goes to the glyph-name fallback in
                // Width(byte[]).
                metrics.Add(600, 161, "/exclamdown");
                metrics.Add(600, 162, "/cent");
                metrics.Add(600, 163, "/sterling");
                metrics.Add(600, 164, "/fraction");
                metrics.Add(600, 165, "/yen");
                metrics.Add(600, 166, "/florin");
                metrics.Add(600, 167, "/section");
                metrics.Add(600, 168, "/currency");
                metrics.Add(600, 169, "/quotesingle");
                metrics.Add(600, 170, "/quotedblleft");
                metrics.Add(600, 171, "/guillemotleft");
                metrics.Add(600, 172, "/guilsinglleft");
                metrics.Add(600, 173, "/guilsinglright");
                metrics.Add(600, 174, "/fi");
                metrics.Add(600, 175, "/fl");
                metrics.Add(600, 177, "/endash");
                metrics.Add(600, 178, "/dagger");
                metrics.Add(600, 179, "/daggerdbl");
                metrics.Add(600, 180, "/periodcentered");
                metrics.Add(600, 182, "/paragraph");
                metrics.Add(600, 183, "/bullet");
                metrics.Add(600, 184, "/quotesinglbase");
                metrics.Add(600, 185, "/quotedblbase");
                metrics.Add(600, 186, "/quotedblright");
                metrics.Add(600, 187, "/guillemotright");
                metrics.Add(600, 188, "/ellipsis");
                metrics.Add(600, 189, "/perthousand");
                metrics.Add(600, 191, "/questiondown");
                metrics.Add(600, 193, "/grave");
                metrics.Add(600, 194, "/acute");
                metrics.Add(600, 195, "/circumflex");
                metrics.Add(600, 196, "/tilde");
                metrics.Add(600, 197, "/macron");
                metrics.Add(600, 198, "/breve");
                metrics.Add(600, 199, "/dotaccent");
                metrics.Add(600, 200, "/dieresis");
                metrics.Add(600, 202, "/ring");
                metrics.Add(600, 203, "/cedilla");
                metrics.Add(600, 205, "/hungarumlaut");
                metrics.Add(600, 206, "/ogonek");
                metrics.Add(600, 207, "/caron");
                metrics.Add(600, 208, "/emdash");
                metrics.Add(600, 225, "/AE");
                metrics.Add(600, 227, "/ordfeminine");
                metrics.Add(600, 232, "/Lslash");
                metrics.Add(600, 233, "/Oslash");
                metrics.Add(600, 234, "/OE");
                metrics.Add(600, 235, "/ordmasculine");
                metrics.Add(600, 241, "/ae");
                metrics.Add(600, 245, "/dotlessi");
                metrics.Add(600, 248, "/lslash");
                metrics.Add(600, 249, "/oslash");
                metrics.Add(600, 250, "/oe");
                metrics.Add(600, 251, "/germandbls");
                // From here on every code is -1. Add steps each one down to the first free
                // negative key, so these glyphs get -1, -2, -3 and so on in call order. They can
                // be found by name without taking a real code. The nth such entry probes n keys.
                // Reordering these lines changes only their keys, not their widths. Adding a glyph
                // name twice makes Add throw.
                metrics.Add(600, -1, "/Idieresis");
                metrics.Add(600, -1, "/eacute");
                metrics.Add(600, -1, "/abreve");
                metrics.Add(600, -1, "/uhungarumlaut");
                metrics.Add(600, -1, "/ecaron");
                metrics.Add(600, -1, "/Ydieresis");
                metrics.Add(600, -1, "/divide");
                metrics.Add(600, -1, "/Yacute");
                metrics.Add(600, -1, "/Acircumflex");
                metrics.Add(600, -1, "/aacute");
                metrics.Add(600, -1, "/Ucircumflex");
                metrics.Add(600, -1, "/yacute");
                metrics.Add(600, -1, "/scommaaccent");
                metrics.Add(600, -1, "/ecircumflex");
                metrics.Add(600, -1, "/Uring");
                metrics.Add(600, -1, "/Udieresis");
                metrics.Add(600, -1, "/aogonek");
                metrics.Add(600, -1, "/Uacute");
                metrics.Add(600, -1, "/uogonek");
                metrics.Add(600, -1, "/Edieresis");
                metrics.Add(600, -1, "/Dcroat");
                metrics.Add(600, -1, "/commaaccent");
                metrics.Add(600, -1, "/copyright");
                metrics.Add(600, -1, "/Emacron");
                metrics.Add(600, -1, "/ccaron");
                metrics.Add(600, -1, "/aring");
                metrics.Add(600, -1, "/Ncommaaccent");
                metrics.Add(600, -1, "/lacute");
                metrics.Add(600, -1, "/agrave");
                metrics.Add(600, -1, "/Tcommaaccent");
                metrics.Add(600, -1, "/Cacute");
                metrics.Add(600, -1, "/atilde");
                metrics.Add(600, -1, "/Edotaccent");
                metrics.Add(600, -1, "/scaron");
                metrics.Add(600, -1, "/scedilla");
                metrics.Add(600, -1, "/iacute");
                metrics.Add(600, -1, "/lozenge");
                metrics.Add(600, -1, "/Rcaron");
                metrics.Add(600, -1, "/Gcommaaccent");
                metrics.Add(600, -1, "/ucircumflex");
                metrics.Add(600, -1, "/acircumflex");
                metrics.Add(600, -1, "/Amacron");
                metrics.Add(600, -1, "/rcaron");
                metrics.Add(600, -1, "/ccedilla");
                metrics.Add(600, -1, "/Zdotaccent");
                metrics.Add(600, -1, "/Thorn");
                metrics.Add(600, -1, "/Omacron");
                metrics.Add(600, -1, "/Racute");
                metrics.Add(600, -1, "/Sacute");
                metrics.Add(600, -1, "/dcaron");
                metrics.Add(600, -1, "/Umacron");
                metrics.Add(600, -1, "/uring");
                metrics.Add(600, -1, "/threebaseior");
                metrics.Add(600, -1, "/Ograve");
                metrics.Add(600, -1, "/Agrave");
                metrics.Add(600, -1, "/Abreve");
                metrics.Add(600, -1, "/multiply");
                metrics.Add(600, -1, "/uacute");
                metrics.Add(600, -1, "/Tcaron");
                metrics.Add(600, -1, "/partialdiff");
                metrics.Add(600, -1, "/ydieresis");
                metrics.Add(600, -1, "/Nacute");
                metrics.Add(600, -1, "/icircumflex");
                metrics.Add(600, -1, "/Ecircumflex");
                metrics.Add(600, -1, "/adieresis");
                metrics.Add(600, -1, "/edieresis");
                metrics.Add(600, -1, "/cacute");
                metrics.Add(600, -1, "/nacute");
                metrics.Add(600, -1, "/umacron");
                metrics.Add(600, -1, "/Ncaron");
                metrics.Add(600, -1, "/Iacute");
                metrics.Add(600, -1, "/plusminus");
                metrics.Add(600, -1, "/brokenbar");
                metrics.Add(600, -1, "/registered");
                metrics.Add(600, -1, "/Gbreve");
                metrics.Add(600, -1, "/Idotaccent");
                metrics.Add(600, -1, "/summation");
                metrics.Add(600, -1, "/Egrave");
                metrics.Add(600, -1, "/racute");
                metrics.Add(600, -1, "/omacron");
                metrics.Add(600, -1, "/Zacute");
                metrics.Add(600, -1, "/Zcaron");
                metrics.Add(600, -1, "/greaterequal");
                metrics.Add(600, -1, "/Eth");
                metrics.Add(600, -1, "/Ccedilla");
                metrics.Add(600, -1, "/lcommaaccent");
                metrics.Add(600, -1, "/tcaron");
                metrics.Add(600, -1, "/eogonek");
                metrics.Add(600, -1, "/Uogonek");
                metrics.Add(600, -1, "/Aacute");
                metrics.Add(600, -1, "/Adieresis");
                metrics.Add(600, -1, "/egrave");
                metrics.Add(600, -1, "/zacute");
                metrics.Add(600, -1, "/iogonek");
                metrics.Add(600, -1, "/Oacute");
                metrics.Add(600, -1, "/oacute");
                metrics.Add(600, -1, "/amacron");
                metrics.Add(600, -1, "/sacute");
                metrics.Add(600, -1, "/idieresis");
                metrics.Add(600, -1, "/Ocircumflex");
                metrics.Add(600, -1, "/Ugrave");
                metrics.Add(600, -1, "/Delta");
                metrics.Add(600, -1, "/thorn");
                metrics.Add(600, -1, "/twobaseior");
                metrics.Add(600, -1, "/Odieresis");
                metrics.Add(600, -1, "/mu");
                metrics.Add(600, -1, "/igrave");
                metrics.Add(600, -1, "/ohungarumlaut");
                metrics.Add(600, -1, "/Eogonek");
                metrics.Add(600, -1, "/dcroat");
                metrics.Add(600, -1, "/threequarters");
                metrics.Add(600, -1, "/Scedilla");
                metrics.Add(600, -1, "/lcaron");
                metrics.Add(600, -1, "/Kcommaaccent");
                metrics.Add(600, -1, "/Lacute");
                metrics.Add(600, -1, "/trademark");
                metrics.Add(600, -1, "/edotaccent");
                metrics.Add(600, -1, "/Igrave");
                metrics.Add(600, -1, "/Imacron");
                metrics.Add(600, -1, "/Lcaron");
                metrics.Add(600, -1, "/onehalf");
                metrics.Add(600, -1, "/lessequal");
                metrics.Add(600, -1, "/ocircumflex");
                metrics.Add(600, -1, "/ntilde");
                metrics.Add(600, -1, "/Uhungarumlaut");
                metrics.Add(600, -1, "/Eacute");
                metrics.Add(600, -1, "/emacron");
                metrics.Add(600, -1, "/gbreve");
                metrics.Add(600, -1, "/onequarter");
                metrics.Add(600, -1, "/Scaron");
                metrics.Add(600, -1, "/Scommaaccent");
                metrics.Add(600, -1, "/Ohungarumlaut");
                metrics.Add(600, -1, "/degree");
                metrics.Add(600, -1, "/ograve");
                metrics.Add(600, -1, "/Ccaron");
                metrics.Add(600, -1, "/ugrave");
                metrics.Add(600, -1, "/radical");
                metrics.Add(600, -1, "/Dcaron");
                metrics.Add(600, -1, "/rcommaaccent");
                metrics.Add(600, -1, "/Ntilde");
                metrics.Add(600, -1, "/otilde");
                metrics.Add(600, -1, "/Rcommaaccent");
                metrics.Add(600, -1, "/Lcommaaccent");
                metrics.Add(600, -1, "/Atilde");
                metrics.Add(600, -1, "/Aogonek");
                metrics.Add(600, -1, "/Aring");
                metrics.Add(600, -1, "/Otilde");
                metrics.Add(600, -1, "/zdotaccent");
                metrics.Add(600, -1, "/Ecaron");
                metrics.Add(600, -1, "/Iogonek");
                metrics.Add(600, -1, "/kcommaaccent");
                metrics.Add(600, -1, "/minus");
                metrics.Add(600, -1, "/Icircumflex");
                metrics.Add(600, -1, "/ncaron");
                metrics.Add(600, -1, "/tcommaaccent");
                metrics.Add(600, -1, "/logicalnot");
                metrics.Add(600, -1, "/odieresis");
                metrics.Add(600, -1, "/udieresis");
                metrics.Add(600, -1, "/notequal");
                metrics.Add(600, -1, "/gcommaaccent");
                metrics.Add(600, -1, "/eth");
                metrics.Add(600, -1, "/zcaron");
                metrics.Add(600, -1, "/ncommaaccent");
                metrics.Add(600, -1, "/onebaseior");
                metrics.Add(600, -1, "/imacron");
                metrics.Add(600, -1, "/Euro");

                // The field is set before returning so that later reads skip the whole build.
                courierboldoblique = metrics;
                return courierboldoblique;
            }
        }

        /// <summary>
        /// The name is translated and then its leading slash is removed. For example, "/Arial,Bold"
        /// becomes "/Helvetica-Bold" in translate and is returned as "Helvetica-Bold".
        /// </summary>
        public string getFontName(string bf) {

            string t = translate(bf);

            // translate builds its result starting from "/", so this strip leaves the bare
            // canonical name.
            if (PDFUtils.StartsWith(t, '/'))
                return t.Substring(1);
            else
                return t;
        }

        /// <summary>
        /// Returns the metrics object for a font name after alias translation, or null when the
        /// name is not one of the fourteen listed.
        /// </summary>
        public PDFFontMetrics BaseFont(string s) {

            // After this step "Arial", "/Arial" and "Helvetica" all select the same case below.
            s = translate(s);
            if (PDFUtils.StartsWith(s, '/'))
                s = s.Substring(1);


            // Matching is exact and case-sensitive. A property such as CourierBoldOblique may
            // build its table on this first access.
            switch (s) {
                case "Times-Roman": return TimesRoman;
                case "Helvetica": return Helvetica;
                case "Courier": return Courier;
                case "Symbol": return Symbol;
                case "Times-Bold": return TimesBold;
                case "Helvetica-Bold": return HelveticaBold;
                case "Courier-Bold": return CourierBold;
                case "ZapfDingbats": return ZapfDingbats;
                case "Times-Italic": return TimesItalic;
                case "Helvetica-Oblique": return HelveticaOblique;
                case "Courier-Oblique": return CourierOblique;
                case "Times-BoldItalic": return TimesBoldItalic;
                case "Helvetica-BoldOblique": return HelveticaBoldOblique;
                case "Courier-BoldOblique": return CourierBoldOblique;
            }

            // Any other name falls through to here, so callers must check for null before using
            // the metrics.
            return null;
        }

        /// <summary>
        /// A null name is rejected here, before translate runs. Other names count as members when
        /// getHeight knows them. For example, "Arial,Italic" becomes Helvetica-Oblique and gives
        /// 931, so the result is true. An unknown name such as "Verdana" gives -1, so the result is
        /// false.
        /// </summary>
        public bool isBase14Font(string s) {
            if (s == null) return false;
            // This relies on getHeight returning -1 only for unknown names. Every listed value is
            // positive, so the test cannot misfire on a known font.
            return getHeight(s) != -1;
        }

        /// <summary>
        /// This method is static, so callers can use it without an instance. It removes at most one
        /// leading slash, maps known aliases to a canonical name, and always returns a string that
        /// begins with "/".
        /// </summary>
        public static string translate(string s) {

            // The result starts as "/" and the name is appended to it. Callers that strip one
            // leading slash therefore always get the bare name back.
            string r = "/";

            // Only one slash is removed. "//Arial" keeps "/Arial", which matches no case and comes
            // back as "//Arial", so the later lookups do not find it.
            if (PDFUtils.StartsWith(s, '/'))
                s = s.Substring(1);

            // "#2D" is the PDF name escape for a hyphen, so "Times#2DRoman" is the escaped
            // spelling of Times-Roman. The comma-suffixed names map style variants onto the
            // matching canonical names.
            switch (s) {
                case "Times#2DRoman":
                case "TimesNewRoman":
                    r += "Times-Roman";
                    break;
                case "Helvetica":
                case "Arial":
                    r += "Helvetica";
                    break;
                case "Helvetica#2DBold":
                case "Arial,Bold":
                    r += "Helvetica-Bold";
                    break;
                case "Helvetica#2DBoldOblique":
                case "Arial,BoldItalic":
                    r += "Helvetica-BoldOblique";
                    break;
                case "Helvetica#2DOblique":
                case "Arial,Italic":
                    r += "Helvetica-Oblique";
                    break;
                case "Times#2DBold":
                case "TimesNewRoman,Bold":
                    r += "Times-Bold";
                    break;
                case "Times#2DBoldItalic":
                case "TimesNewRoman,BoldItalic":
                    r += "Times-BoldItalic";
                    break;
                case "Times#2DItalic":
                case "TimesNewRoman,Italic":
                    r += "Times-Italic";
                    break;
                // Names not listed, including names that are already canonical such as
                // "Courier-Bold", are kept as they are after the slash is re-added. A canonical
                // name therefore still matches the later switches.
                default:
                    r += s;
                    break;
            }
            return r;
        }

        /// <summary>
        /// Returns a fixed per-font constant for the canonical name. For example, "/Arial" is
        /// translated to "Helvetica", which gives 225. Its values differ from getHeight's for the
        /// same name, so the two are not interchangeable.
        /// </summary>
        public double getHeightD(string s) {
            s = translate(s);

            if (PDFUtils.StartsWith(s, '/'))
                s = s.Substring(1);

            // The same fourteen names as in BaseFont and getHeight. A name added to one of these
            // switches should be added to the others.
            switch (s) {

                case "Times-Roman": return 218;
                case "Helvetica": return 225;
                case "Courier": return 250;
                case "Symbol": return 293;
                case "Times-Bold": return 218;
                case "Helvetica-Bold": return 228;
                case "Courier-Bold": return 250;
                case "ZapfDingbats": return 143;
                case "Times-Italic": return 217;
                case "Helvetica-Oblique": return 225;
                case "Courier-Oblique": return 250;
                case "Times-BoldItalic": return 218;
                case "Helvetica-BoldOblique": return 228;
                case "Courier-BoldOblique": return 250;

            }

            // -1 means the name is not known. Check for it before using the value in any
            // calculation.
            return -1;
        }

        /// <summary>
        /// Returns a second fixed per-font constant, which isBase14Font also uses as its membership
        /// test. For example, "TimesNewRoman,Bold" is translated to "Times-Bold", which gives 935.
        /// </summary>
        public double getHeight(string s) {
            s = translate(s);

            if (PDFUtils.StartsWith(s, '/'))
                s = s.Substring(1);

            switch (s) {

                case "Times-Roman": return 898;
                case "Helvetica": return 931;
                case "Courier": return 805;
                case "Symbol": return 1010;
                case "Times-Bold": return 935;
                case "Helvetica-Bold": return 962;
                case "Courier-Bold": return 801;
                case "ZapfDingbats": return 820;
                case "Times-Italic": return 883;
                case "Helvetica-Oblique": return 931;
                case "Courier-Oblique": return 805;
                case "Times-BoldItalic": return 921;
                case "Helvetica-BoldOblique": return 962;
                case "Courier-BoldOblique": return 801;

            }

            // This -1 is what makes isBase14Font return false, so a known font must never be given
            // -1 here.
            return -1;
        }
    }
}
