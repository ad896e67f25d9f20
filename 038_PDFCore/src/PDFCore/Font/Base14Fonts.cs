/*
 * Builds the glyph metrics tables for two of the standard PDF fonts, Helvetica and Courier, the
 * first time each is requested, and returns the same table on every later request. Each property
 * getter checks its own cached field. While that field is still null, the getter creates a
 * PDFFontMetrics and fills it with one Add call per glyph, passing an advance width, a character
 * code and a glyph name written with PDF's leading slash. Glyphs that have a code in the encoding
 * come first, in ascending code order. Glyphs outside the encoding follow with code -1. Each
 * getter reads and writes only its own field, so either table can be built without the other.
 */
namespace PDFCore.Font
{
    internal partial class Base14Fonts
    {
        /// <summary>
        /// Returns the proportional Helvetica table. Widths vary by glyph, from 167 for /fraction
        /// up to 1015 for /at, so a string's width has to be summed glyph by glyph. Worked example
        /// in the usual AFM scale of 1000 units per em: "Hi" is 722 + 222 = 944 units, which at a
        /// 12 pt size is 944 × 12 / 1000 = 11.328 pt.
        /// </summary>
        public PDFFontMetrics Helvetica
        {
            get 
            {
                // Cache check. Once the table is built, this branch returns the very same
                // PDFFontMetrics object on every later call. Any change a caller makes to that
                // object is therefore seen by every later caller of this property.
                if (helvetica != null)
                {
                    return helvetica;
                }

                // Creates the empty table and stores it in the field. The Add calls below fill it
                // in place, and the getter returns this same object.
                helvetica = new PDFFontMetrics();

                // The arguments to Add are, in order, the advance width, the character code and
                // the glyph name. Codes 32 through 126 run without a gap and match ASCII, so a
                // printable ASCII character's code equals its char value. For example, 'A' is 65
                // and gets width 667. The trailing numbers count only the coded entries, from 0
                // here up to 148 at /germandbls.
                helvetica.Add(278, 32, "/space"); // 0
                helvetica.Add(278, 33, "/exclam"); // 1
                helvetica.Add(355, 34, "/quotedbl"); // 2
                helvetica.Add(556, 35, "/numbersign"); // 3
                helvetica.Add(556, 36, "/dollar"); // 4
                helvetica.Add(889, 37, "/percent"); // 5
                helvetica.Add(667, 38, "/ampersand"); // 6
                // Code 39 is named /quoteright and code 96 is named /quoteleft, following the
                // standard encoding's names rather than the ASCII apostrophe and grave. Both take
                // width 222 here, while the straight /quotesingle at code 169 takes 191.
                helvetica.Add(222, 39, "/quoteright"); // 7
                helvetica.Add(333, 40, "/parenleft"); // 8
                helvetica.Add(333, 41, "/parenright"); // 9
                helvetica.Add(389, 42, "/asterisk"); // 10
                helvetica.Add(584, 43, "/plus"); // 11
                helvetica.Add(278, 44, "/comma"); // 12
                helvetica.Add(333, 45, "/hyphen"); // 13
                helvetica.Add(278, 46, "/period"); // 14
                helvetica.Add(278, 47, "/slash"); // 15
                // All ten digits share width 556, so columns of figures line up at any size. For
                // example, "1234" measures 4 × 556 = 2224 units, and any other four-digit number
                // measures the same.
                helvetica.Add(556, 48, "/zero"); // 16
                helvetica.Add(556, 49, "/one"); // 17
                helvetica.Add(556, 50, "/two"); // 18
                helvetica.Add(556, 51, "/three"); // 19
                helvetica.Add(556, 52, "/four"); // 20
                helvetica.Add(556, 53, "/five"); // 21
                helvetica.Add(556, 54, "/six"); // 22
                helvetica.Add(556, 55, "/seven"); // 23
                helvetica.Add(556, 56, "/eight"); // 24
                helvetica.Add(556, 57, "/nine"); // 25
                helvetica.Add(278, 58, "/colon"); // 26
                helvetica.Add(278, 59, "/semicolon"); // 27
                helvetica.Add(584, 60, "/less"); // 28
                helvetica.Add(584, 61, "/equal"); // 29
                helvetica.Add(584, 62, "/greater"); // 30
                helvetica.Add(556, 63, "/question"); // 31
                // /at is the widest coded glyph in this table. It is also the only glyph whose
                // width is above 1000, so one glyph can be wider than a full em.
                helvetica.Add(1015, 64, "/at"); // 32
                helvetica.Add(667, 65, "/A"); // 33
                helvetica.Add(667, 66, "/B"); // 34
                helvetica.Add(722, 67, "/C"); // 35
                helvetica.Add(722, 68, "/D"); // 36
                helvetica.Add(667, 69, "/E"); // 37
                helvetica.Add(611, 70, "/F"); // 38
                helvetica.Add(778, 71, "/G"); // 39
                helvetica.Add(722, 72, "/H"); // 40
                // /I is the narrowest capital at 278. The widest capitals are /W at 944 and /M at
                // 833, so capitals alone span more than a factor of three.
                helvetica.Add(278, 73, "/I"); // 41
                helvetica.Add(500, 74, "/J"); // 42
                helvetica.Add(667, 75, "/K"); // 43
                helvetica.Add(556, 76, "/L"); // 44
                helvetica.Add(833, 77, "/M"); // 45
                helvetica.Add(722, 78, "/N"); // 46
                helvetica.Add(778, 79, "/O"); // 47
                helvetica.Add(667, 80, "/P"); // 48
                helvetica.Add(778, 81, "/Q"); // 49
                helvetica.Add(722, 82, "/R"); // 50
                helvetica.Add(667, 83, "/S"); // 51
                helvetica.Add(611, 84, "/T"); // 52
                helvetica.Add(722, 85, "/U"); // 53
                helvetica.Add(667, 86, "/V"); // 54
                helvetica.Add(944, 87, "/W"); // 55
                helvetica.Add(667, 88, "/X"); // 56
                helvetica.Add(667, 89, "/Y"); // 57
                helvetica.Add(611, 90, "/Z"); // 58
                helvetica.Add(278, 91, "/bracketleft"); // 59
                helvetica.Add(278, 92, "/backslash"); // 60
                helvetica.Add(278, 93, "/bracketright"); // 61
                helvetica.Add(469, 94, "/asciicircum"); // 62
                helvetica.Add(556, 95, "/underscore"); // 63
                helvetica.Add(222, 96, "/quoteleft"); // 64
                // Lowercase letters run from 97 to 122 without a gap, in the same order as ASCII.
                helvetica.Add(556, 97, "/a"); // 65
                helvetica.Add(556, 98, "/b"); // 66
                helvetica.Add(500, 99, "/c"); // 67
                helvetica.Add(556, 100, "/d"); // 68
                helvetica.Add(556, 101, "/e"); // 69
                helvetica.Add(278, 102, "/f"); // 70
                helvetica.Add(556, 103, "/g"); // 71
                helvetica.Add(556, 104, "/h"); // 72
                // /i, /j and /l are the narrowest lowercase letters at 222, and /m is the widest
                // at 833. Worked example: "ill" measures 222 × 3 = 666 units, while "mmm" measures
                // 833 × 3 = 2499 units, although both are three characters long.
                helvetica.Add(222, 105, "/i"); // 73
                helvetica.Add(222, 106, "/j"); // 74
                helvetica.Add(500, 107, "/k"); // 75
                helvetica.Add(222, 108, "/l"); // 76
                helvetica.Add(833, 109, "/m"); // 77
                helvetica.Add(556, 110, "/n"); // 78
                helvetica.Add(556, 111, "/o"); // 79
                helvetica.Add(556, 112, "/p"); // 80
                helvetica.Add(556, 113, "/q"); // 81
                helvetica.Add(333, 114, "/r"); // 82
                helvetica.Add(500, 115, "/s"); // 83
                helvetica.Add(278, 116, "/t"); // 84
                helvetica.Add(556, 117, "/u"); // 85
                helvetica.Add(500, 118, "/v"); // 86
                helvetica.Add(722, 119, "/w"); // 87
                helvetica.Add(500, 120, "/x"); // 88
                helvetica.Add(500, 121, "/y"); // 89
                helvetica.Add(500, 122, "/z"); // 90
                // The braces are 334 while the parentheses are 333. Glyphs that look alike are not
                // guaranteed to share a width, so each one is looked up on its own.
                helvetica.Add(334, 123, "/braceleft"); // 91
                helvetica.Add(260, 124, "/bar"); // 92
                helvetica.Add(334, 125, "/braceright"); // 93
                helvetica.Add(584, 126, "/asciitilde"); // 94
                // After /asciitilde at 126, the codes jump to 161. Codes 127 through 160 receive
                // no entry at all. The range 161 to 251 is sparse as well: for example, 176, 181,
                // 190 and 192 are skipped, so not every code in that range has an entry.
                helvetica.Add(333, 161, "/exclamdown"); // 95
                helvetica.Add(556, 162, "/cent"); // 96
                helvetica.Add(556, 163, "/sterling"); // 97
                helvetica.Add(167, 164, "/fraction"); // 98
                helvetica.Add(556, 165, "/yen"); // 99
                helvetica.Add(556, 166, "/florin"); // 100
                helvetica.Add(556, 167, "/section"); // 101
                helvetica.Add(556, 168, "/currency"); // 102
                // The straight apostrophe sits at code 169 rather than 39. At 191 it is narrower
                // than /quoteright.
                helvetica.Add(191, 169, "/quotesingle"); // 103
                helvetica.Add(333, 170, "/quotedblleft"); // 104
                helvetica.Add(556, 171, "/guillemotleft"); // 105
                helvetica.Add(333, 172, "/guilsinglleft"); // 106
                helvetica.Add(333, 173, "/guilsinglright"); // 107
                // The ligatures /fi and /fl each have one code and one width of their own. Each
                // width is 500, which equals /f plus /i or /f plus /l (278 + 222), so substituting
                // these ligatures leaves a Helvetica line's width unchanged.
                helvetica.Add(500, 174, "/fi"); // 108
                helvetica.Add(500, 175, "/fl"); // 109
                helvetica.Add(556, 177, "/endash"); // 110
                helvetica.Add(556, 178, "/dagger"); // 111
                helvetica.Add(556, 179, "/daggerdbl"); // 112
                helvetica.Add(278, 180, "/periodcentered"); // 113
                helvetica.Add(537, 182, "/paragraph"); // 114
                helvetica.Add(350, 183, "/bullet"); // 115
                helvetica.Add(222, 184, "/quotesinglbase"); // 116
                helvetica.Add(333, 185, "/quotedblbase"); // 117
                helvetica.Add(333, 186, "/quotedblright"); // 118
                helvetica.Add(556, 187, "/guillemotright"); // 119
                // /ellipsis is exactly one em wide at 1000, as are /perthousand, /emdash, /AE and
                // /OE among the coded entries.
                helvetica.Add(1000, 188, "/ellipsis"); // 120
                helvetica.Add(1000, 189, "/perthousand"); // 121
                helvetica.Add(611, 191, "/questiondown"); // 122
                // The spacing accents take codes 193 to 207, with 201 and 204 absent. Every one of
                // them is 333 wide in this font.
                helvetica.Add(333, 193, "/grave"); // 123
                helvetica.Add(333, 194, "/acute"); // 124
                helvetica.Add(333, 195, "/circumflex"); // 125
                helvetica.Add(333, 196, "/tilde"); // 126
                helvetica.Add(333, 197, "/macron"); // 127
                helvetica.Add(333, 198, "/breve"); // 128
                helvetica.Add(333, 199, "/dotaccent"); // 129
                helvetica.Add(333, 200, "/dieresis"); // 130
                helvetica.Add(333, 202, "/ring"); // 131
                helvetica.Add(333, 203, "/cedilla"); // 132
                helvetica.Add(333, 205, "/hungarumlaut"); // 133
                helvetica.Add(333, 206, "/ogonek"); // 134
                helvetica.Add(333, 207, "/caron"); // 135
                // After /emdash at 208, the next code is 225, so 209 through 224 have no entry.
                // Further gaps follow, such as 226 and 228 to 231.
                helvetica.Add(1000, 208, "/emdash"); // 136
                helvetica.Add(1000, 225, "/AE"); // 137
                helvetica.Add(370, 227, "/ordfeminine"); // 138
                helvetica.Add(556, 232, "/Lslash"); // 139
                helvetica.Add(778, 233, "/Oslash"); // 140
                helvetica.Add(1000, 234, "/OE"); // 141
                helvetica.Add(365, 235, "/ordmasculine"); // 142
                helvetica.Add(889, 241, "/ae"); // 143
                helvetica.Add(278, 245, "/dotlessi"); // 144
                helvetica.Add(611, 248, "/lslash"); // 145
                helvetica.Add(611, 249, "/oslash"); // 146
                helvetica.Add(944, 250, "/oe"); // 147
                // /germandbls is the last entry that has a code. Codes 252 to 255 get no entry.
                helvetica.Add(611, 251, "/germandbls"); // 148
                // From here to the end of the table, every glyph is added with code -1. This is
                // the AFM convention for a glyph that the font contains but the encoding does not
                // map. These entries are distinguished only by their names and widths, and they
                // follow no alphabetical or code order. There are 166 of them, so the table holds
                // 315 entries in all: 149 coded and 166 uncoded.
                helvetica.Add(278, -1, "/Idieresis");
                helvetica.Add(556, -1, "/eacute");
                helvetica.Add(556, -1, "/abreve");
                helvetica.Add(556, -1, "/uhungarumlaut");
                helvetica.Add(556, -1, "/ecaron");
                // Most accented letters repeat the width of their base letter. For example,
                // /Ydieresis is 667 like /Y, and /eacute is 556 like /e.
                helvetica.Add(667, -1, "/Ydieresis");
                helvetica.Add(584, -1, "/divide");
                helvetica.Add(667, -1, "/Yacute");
                helvetica.Add(667, -1, "/Acircumflex");
                helvetica.Add(556, -1, "/aacute");
                helvetica.Add(722, -1, "/Ucircumflex");
                helvetica.Add(500, -1, "/yacute");
                helvetica.Add(500, -1, "/scommaaccent");
                helvetica.Add(556, -1, "/ecircumflex");
                helvetica.Add(722, -1, "/Uring");
                helvetica.Add(722, -1, "/Udieresis");
                helvetica.Add(556, -1, "/aogonek");
                helvetica.Add(722, -1, "/Uacute");
                helvetica.Add(556, -1, "/uogonek");
                helvetica.Add(667, -1, "/Edieresis");
                helvetica.Add(722, -1, "/Dcroat");
                helvetica.Add(250, -1, "/commaaccent");
                helvetica.Add(737, -1, "/copyright");
                helvetica.Add(667, -1, "/Emacron");
                helvetica.Add(500, -1, "/ccaron");
                helvetica.Add(556, -1, "/aring");
                helvetica.Add(722, -1, "/Ncommaaccent");
                helvetica.Add(222, -1, "/lacute");
                helvetica.Add(556, -1, "/agrave");
                helvetica.Add(611, -1, "/Tcommaaccent");
                helvetica.Add(722, -1, "/Cacute");
                helvetica.Add(556, -1, "/atilde");
                helvetica.Add(667, -1, "/Edotaccent");
                helvetica.Add(500, -1, "/scaron");
                helvetica.Add(500, -1, "/scedilla");
                helvetica.Add(278, -1, "/iacute");
                // Symbols outside the encoding have their own widths, unrelated to any letter:
                // /lozenge is 471, /partialdiff is 476 and /summation is 600.
                helvetica.Add(471, -1, "/lozenge");
                helvetica.Add(722, -1, "/Rcaron");
                helvetica.Add(778, -1, "/Gcommaaccent");
                helvetica.Add(556, -1, "/ucircumflex");
                helvetica.Add(556, -1, "/acircumflex");
                helvetica.Add(667, -1, "/Amacron");
                helvetica.Add(333, -1, "/rcaron");
                helvetica.Add(500, -1, "/ccedilla");
                helvetica.Add(611, -1, "/Zdotaccent");
                helvetica.Add(667, -1, "/Thorn");
                helvetica.Add(778, -1, "/Omacron");
                helvetica.Add(722, -1, "/Racute");
                helvetica.Add(667, -1, "/Sacute");
                // Some accented letters do not match their base letter. /dcaron is 643 against 556
                // for /d, /lcaron is 299 against 222 for /l, and /tcaron is 317 against 278 for
                // /t. A width for an accented letter therefore cannot be derived from its base
                // letter.
                helvetica.Add(643, -1, "/dcaron");
                helvetica.Add(722, -1, "/Umacron");
                helvetica.Add(556, -1, "/uring");
                helvetica.Add(333, -1, "/threebaseior");
                helvetica.Add(778, -1, "/Ograve");
                helvetica.Add(667, -1, "/Agrave");
                helvetica.Add(667, -1, "/Abreve");
                // All the common operators measure 584, so they line up with each other and with
                // the coded /plus, /less, /equal and /greater. This includes /multiply, /divide,
                // /minus, /plusminus and /logicalnot. The comparison glyphs /lessequal,
                // /greaterequal and /notequal use 549.
                helvetica.Add(584, -1, "/multiply");
                helvetica.Add(556, -1, "/uacute");
                helvetica.Add(611, -1, "/Tcaron");
                helvetica.Add(476, -1, "/partialdiff");
                helvetica.Add(500, -1, "/ydieresis");
                helvetica.Add(722, -1, "/Nacute");
                helvetica.Add(278, -1, "/icircumflex");
                helvetica.Add(667, -1, "/Ecircumflex");
                helvetica.Add(556, -1, "/adieresis");
                helvetica.Add(556, -1, "/edieresis");
                helvetica.Add(500, -1, "/cacute");
                helvetica.Add(556, -1, "/nacute");
                helvetica.Add(556, -1, "/umacron");
                helvetica.Add(722, -1, "/Ncaron");
                helvetica.Add(278, -1, "/Iacute");
                helvetica.Add(584, -1, "/plusminus");
                helvetica.Add(260, -1, "/brokenbar");
                helvetica.Add(737, -1, "/registered");
                helvetica.Add(778, -1, "/Gbreve");
                helvetica.Add(278, -1, "/Idotaccent");
                helvetica.Add(600, -1, "/summation");
                helvetica.Add(667, -1, "/Egrave");
                helvetica.Add(333, -1, "/racute");
                helvetica.Add(556, -1, "/omacron");
                helvetica.Add(611, -1, "/Zacute");
                helvetica.Add(611, -1, "/Zcaron");
                helvetica.Add(549, -1, "/greaterequal");
                helvetica.Add(722, -1, "/Eth");
                helvetica.Add(722, -1, "/Ccedilla");
                helvetica.Add(222, -1, "/lcommaaccent");
                helvetica.Add(317, -1, "/tcaron");
                helvetica.Add(556, -1, "/eogonek");
                helvetica.Add(722, -1, "/Uogonek");
                helvetica.Add(667, -1, "/Aacute");
                helvetica.Add(667, -1, "/Adieresis");
                helvetica.Add(556, -1, "/egrave");
                helvetica.Add(500, -1, "/zacute");
                helvetica.Add(222, -1, "/iogonek");
                helvetica.Add(778, -1, "/Oacute");
                helvetica.Add(556, -1, "/oacute");
                helvetica.Add(556, -1, "/amacron");
                helvetica.Add(500, -1, "/sacute");
                helvetica.Add(278, -1, "/idieresis");
                helvetica.Add(778, -1, "/Ocircumflex");
                helvetica.Add(722, -1, "/Ugrave");
                // /Delta is 612 and /mu is 556. These Greek-named glyphs take widths independent
                // of the Latin letters around them.
                helvetica.Add(612, -1, "/Delta");
                helvetica.Add(556, -1, "/thorn");
                helvetica.Add(333, -1, "/twobaseior");
                helvetica.Add(778, -1, "/Odieresis");
                helvetica.Add(556, -1, "/mu");
                helvetica.Add(278, -1, "/igrave");
                helvetica.Add(556, -1, "/ohungarumlaut");
                helvetica.Add(667, -1, "/Eogonek");
                helvetica.Add(556, -1, "/dcroat");
                // The three fraction glyphs /onequarter, /onehalf and /threequarters all take 834.
                // That is less than the 1112 that two digits would take side by side.
                helvetica.Add(834, -1, "/threequarters");
                helvetica.Add(667, -1, "/Scedilla");
                helvetica.Add(299, -1, "/lcaron");
                helvetica.Add(667, -1, "/Kcommaaccent");
                helvetica.Add(556, -1, "/Lacute");
                helvetica.Add(1000, -1, "/trademark");
                helvetica.Add(556, -1, "/edotaccent");
                helvetica.Add(278, -1, "/Igrave");
                helvetica.Add(278, -1, "/Imacron");
                helvetica.Add(556, -1, "/Lcaron");
                helvetica.Add(834, -1, "/onehalf");
                helvetica.Add(549, -1, "/lessequal");
                helvetica.Add(556, -1, "/ocircumflex");
                helvetica.Add(556, -1, "/ntilde");
                helvetica.Add(722, -1, "/Uhungarumlaut");
                helvetica.Add(667, -1, "/Eacute");
                helvetica.Add(556, -1, "/emacron");
                helvetica.Add(556, -1, "/gbreve");
                helvetica.Add(834, -1, "/onequarter");
                helvetica.Add(667, -1, "/Scaron");
                helvetica.Add(667, -1, "/Scommaaccent");
                helvetica.Add(778, -1, "/Ohungarumlaut");
                // /degree is 400, which is wider than the coded spacing accents at 333, even
                // though it is also a raised mark.
                helvetica.Add(400, -1, "/degree");
                helvetica.Add(556, -1, "/ograve");
                helvetica.Add(722, -1, "/Ccaron");
                helvetica.Add(556, -1, "/ugrave");
                helvetica.Add(453, -1, "/radical");
                helvetica.Add(722, -1, "/Dcaron");
                helvetica.Add(333, -1, "/rcommaaccent");
                helvetica.Add(722, -1, "/Ntilde");
                helvetica.Add(556, -1, "/otilde");
                helvetica.Add(722, -1, "/Rcommaaccent");
                helvetica.Add(556, -1, "/Lcommaaccent");
                helvetica.Add(667, -1, "/Atilde");
                helvetica.Add(667, -1, "/Aogonek");
                helvetica.Add(667, -1, "/Aring");
                helvetica.Add(778, -1, "/Otilde");
                helvetica.Add(500, -1, "/zdotaccent");
                helvetica.Add(667, -1, "/Ecaron");
                helvetica.Add(278, -1, "/Iogonek");
                helvetica.Add(500, -1, "/kcommaaccent");
                helvetica.Add(584, -1, "/minus");
                helvetica.Add(278, -1, "/Icircumflex");
                helvetica.Add(556, -1, "/ncaron");
                helvetica.Add(278, -1, "/tcommaaccent");
                helvetica.Add(584, -1, "/logicalnot");
                helvetica.Add(556, -1, "/odieresis");
                helvetica.Add(556, -1, "/udieresis");
                helvetica.Add(549, -1, "/notequal");
                helvetica.Add(556, -1, "/gcommaaccent");
                helvetica.Add(556, -1, "/eth");
                helvetica.Add(500, -1, "/zcaron");
                helvetica.Add(556, -1, "/ncommaaccent");
                helvetica.Add(333, -1, "/onebaseior");
                helvetica.Add(278, -1, "/imacron");
                // /Euro is the final entry and has no code. Its width of 556 matches the digits,
                // so amounts written with it keep the same spacing as the figures.
                helvetica.Add(556, -1, "/Euro");


                // Returns the newly filled table. The field now holds this same reference, so the
                // next call takes the early return above instead of rebuilding.
                return helvetica; 
            }
        }

        /// <summary>
        /// Returns the Courier table, a fixed-pitch font in which every one of the 315 entries has
        /// width 600. Any string's width is therefore 600 times its glyph count. For example,
        /// "Hello" is 5 × 600 = 3000 units, which is 30 pt at a 10 pt size. The names and codes are
        /// listed in the same order as the Helvetica table, so both tables cover the same glyph
        /// names.
        /// </summary>
        public PDFFontMetrics Courier
        {
            get
            {
                // Uses the same cache pattern as Helvetica but with its own field. Building the
                // Courier table never builds the Helvetica table, and the reverse holds too.
                if (courier != null)
                {
                    return courier;
                }

                // Creates the empty Courier table and stores it in the field. The Add calls below
                // fill it in place.
                courier = new PDFFontMetrics();

                // Every width here is 600, yet each glyph still gets its own entry. As a result,
                // both tables hold the same set of name and code pairs, and a glyph present in one
                // font's table is present in the other.
                courier.Add(600, 32, "/space"); // 0
                courier.Add(600, 33, "/exclam"); // 1
                courier.Add(600, 34, "/quotedbl"); // 2
                courier.Add(600, 35, "/numbersign"); // 3
                courier.Add(600, 36, "/dollar"); // 4
                courier.Add(600, 37, "/percent"); // 5
                courier.Add(600, 38, "/ampersand"); // 6
                courier.Add(600, 39, "/quoteright"); // 7
                courier.Add(600, 40, "/parenleft"); // 8
                courier.Add(600, 41, "/parenright"); // 9
                courier.Add(600, 42, "/asterisk"); // 10
                courier.Add(600, 43, "/plus"); // 11
                courier.Add(600, 44, "/comma"); // 12
                courier.Add(600, 45, "/hyphen"); // 13
                courier.Add(600, 46, "/period"); // 14
                courier.Add(600, 47, "/slash"); // 15
                courier.Add(600, 48, "/zero"); // 16
                courier.Add(600, 49, "/one"); // 17
                courier.Add(600, 50, "/two"); // 18
                courier.Add(600, 51, "/three"); // 19
                courier.Add(600, 52, "/four"); // 20
                courier.Add(600, 53, "/five"); // 21
                courier.Add(600, 54, "/six"); // 22
                courier.Add(600, 55, "/seven"); // 23
                courier.Add(600, 56, "/eight"); // 24
                courier.Add(600, 57, "/nine"); // 25
                courier.Add(600, 58, "/colon"); // 26
                courier.Add(600, 59, "/semicolon"); // 27
                courier.Add(600, 60, "/less"); // 28
                courier.Add(600, 61, "/equal"); // 29
                courier.Add(600, 62, "/greater"); // 30
                courier.Add(600, 63, "/question"); // 31
                // Even /at, which is 1015 in Helvetica, is 600 here. Switching fonts can change a
                // line's width sharply: "@@" is 2030 units in Helvetica but 1200 in Courier.
                courier.Add(600, 64, "/at"); // 32
                courier.Add(600, 65, "/A"); // 33
                courier.Add(600, 66, "/B"); // 34
                courier.Add(600, 67, "/C"); // 35
                courier.Add(600, 68, "/D"); // 36
                courier.Add(600, 69, "/E"); // 37
                courier.Add(600, 70, "/F"); // 38
                courier.Add(600, 71, "/G"); // 39
                courier.Add(600, 72, "/H"); // 40
                courier.Add(600, 73, "/I"); // 41
                courier.Add(600, 74, "/J"); // 42
                courier.Add(600, 75, "/K"); // 43
                courier.Add(600, 76, "/L"); // 44
                courier.Add(600, 77, "/M"); // 45
                courier.Add(600, 78, "/N"); // 46
                courier.Add(600, 79, "/O"); // 47
                courier.Add(600, 80, "/P"); // 48
                courier.Add(600, 81, "/Q"); // 49
                courier.Add(600, 82, "/R"); // 50
                courier.Add(600, 83, "/S"); // 51
                courier.Add(600, 84, "/T"); // 52
                courier.Add(600, 85, "/U"); // 53
                courier.Add(600, 86, "/V"); // 54
                courier.Add(600, 87, "/W"); // 55
                courier.Add(600, 88, "/X"); // 56
                courier.Add(600, 89, "/Y"); // 57
                courier.Add(600, 90, "/Z"); // 58
                courier.Add(600, 91, "/bracketleft"); // 59
                courier.Add(600, 92, "/backslash"); // 60
                courier.Add(600, 93, "/bracketright"); // 61
                courier.Add(600, 94, "/asciicircum"); // 62
                courier.Add(600, 95, "/underscore"); // 63
                courier.Add(600, 96, "/quoteleft"); // 64
                // Lowercase takes the same width as uppercase here. Swapping case never changes a
                // Courier line's length, whereas in Helvetica "a" is 556 and "A" is 667.
                courier.Add(600, 97, "/a"); // 65
                courier.Add(600, 98, "/b"); // 66
                courier.Add(600, 99, "/c"); // 67
                courier.Add(600, 100, "/d"); // 68
                courier.Add(600, 101, "/e"); // 69
                courier.Add(600, 102, "/f"); // 70
                courier.Add(600, 103, "/g"); // 71
                courier.Add(600, 104, "/h"); // 72
                courier.Add(600, 105, "/i"); // 73
                courier.Add(600, 106, "/j"); // 74
                courier.Add(600, 107, "/k"); // 75
                courier.Add(600, 108, "/l"); // 76
                courier.Add(600, 109, "/m"); // 77
                courier.Add(600, 110, "/n"); // 78
                courier.Add(600, 111, "/o"); // 79
                courier.Add(600, 112, "/p"); // 80
                courier.Add(600, 113, "/q"); // 81
                courier.Add(600, 114, "/r"); // 82
                courier.Add(600, 115, "/s"); // 83
                courier.Add(600, 116, "/t"); // 84
                courier.Add(600, 117, "/u"); // 85
                courier.Add(600, 118, "/v"); // 86
                courier.Add(600, 119, "/w"); // 87
                courier.Add(600, 120, "/x"); // 88
                courier.Add(600, 121, "/y"); // 89
                courier.Add(600, 122, "/z"); // 90
                courier.Add(600, 123, "/braceleft"); // 91
                courier.Add(600, 124, "/bar"); // 92
                courier.Add(600, 125, "/braceright"); // 93
                courier.Add(600, 126, "/asciitilde"); // 94
                // The same jump from 126 to 161 and the same gaps in 161 to 251 occur here as in
                // Helvetica. Codes map to the same names in both tables.
                courier.Add(600, 161, "/exclamdown"); // 95
                courier.Add(600, 162, "/cent"); // 96
                courier.Add(600, 163, "/sterling"); // 97
                courier.Add(600, 164, "/fraction"); // 98
                courier.Add(600, 165, "/yen"); // 99
                courier.Add(600, 166, "/florin"); // 100
                courier.Add(600, 167, "/section"); // 101
                courier.Add(600, 168, "/currency"); // 102
                courier.Add(600, 169, "/quotesingle"); // 103
                courier.Add(600, 170, "/quotedblleft"); // 104
                courier.Add(600, 171, "/guillemotleft"); // 105
                courier.Add(600, 172, "/guilsinglleft"); // 106
                courier.Add(600, 173, "/guilsinglright"); // 107
                // Each ligature counts as one glyph at 600. That is half of the 1200 that /f plus
                // /i would take, so substituting ligatures shortens a Courier line, unlike in
                // Helvetica.
                courier.Add(600, 174, "/fi"); // 108
                courier.Add(600, 175, "/fl"); // 109
                courier.Add(600, 177, "/endash"); // 110
                courier.Add(600, 178, "/dagger"); // 111
                courier.Add(600, 179, "/daggerdbl"); // 112
                courier.Add(600, 180, "/periodcentered"); // 113
                courier.Add(600, 182, "/paragraph"); // 114
                courier.Add(600, 183, "/bullet"); // 115
                courier.Add(600, 184, "/quotesinglbase"); // 116
                courier.Add(600, 185, "/quotedblbase"); // 117
                courier.Add(600, 186, "/quotedblright"); // 118
                courier.Add(600, 187, "/guillemotright"); // 119
                courier.Add(600, 188, "/ellipsis"); // 120
                courier.Add(600, 189, "/perthousand"); // 121
                courier.Add(600, 191, "/questiondown"); // 122
                courier.Add(600, 193, "/grave"); // 123
                courier.Add(600, 194, "/acute"); // 124
                courier.Add(600, 195, "/circumflex"); // 125
                courier.Add(600, 196, "/tilde"); // 126
                courier.Add(600, 197, "/macron"); // 127
                courier.Add(600, 198, "/breve"); // 128
                courier.Add(600, 199, "/dotaccent"); // 129
                courier.Add(600, 200, "/dieresis"); // 130
                courier.Add(600, 202, "/ring"); // 131
                courier.Add(600, 203, "/cedilla"); // 132
                courier.Add(600, 205, "/hungarumlaut"); // 133
                courier.Add(600, 206, "/ogonek"); // 134
                courier.Add(600, 207, "/caron"); // 135
                // /emdash is 600 like everything else here, against 1000 in Helvetica. Dash-heavy
                // text is therefore relatively narrower in Courier.
                courier.Add(600, 208, "/emdash"); // 136
                courier.Add(600, 225, "/AE"); // 137
                courier.Add(600, 227, "/ordfeminine"); // 138
                courier.Add(600, 232, "/Lslash"); // 139
                courier.Add(600, 233, "/Oslash"); // 140
                courier.Add(600, 234, "/OE"); // 141
                courier.Add(600, 235, "/ordmasculine"); // 142
                courier.Add(600, 241, "/ae"); // 143
                courier.Add(600, 245, "/dotlessi"); // 144
                courier.Add(600, 248, "/lslash"); // 145
                courier.Add(600, 249, "/oslash"); // 146
                courier.Add(600, 250, "/oe"); // 147
                // This is the last coded entry, matching the Helvetica table's numbering up to
                // 148.
                courier.Add(600, 251, "/germandbls"); // 148
                // The uncoded glyphs start here with code -1, in the same order and with the same
                // 166 names as the Helvetica table.
                courier.Add(600, -1, "/Idieresis");
                courier.Add(600, -1, "/eacute");
                courier.Add(600, -1, "/abreve");
                courier.Add(600, -1, "/uhungarumlaut");
                courier.Add(600, -1, "/ecaron");
                courier.Add(600, -1, "/Ydieresis");
                courier.Add(600, -1, "/divide");
                courier.Add(600, -1, "/Yacute");
                courier.Add(600, -1, "/Acircumflex");
                courier.Add(600, -1, "/aacute");
                courier.Add(600, -1, "/Ucircumflex");
                courier.Add(600, -1, "/yacute");
                courier.Add(600, -1, "/scommaaccent");
                courier.Add(600, -1, "/ecircumflex");
                courier.Add(600, -1, "/Uring");
                courier.Add(600, -1, "/Udieresis");
                courier.Add(600, -1, "/aogonek");
                courier.Add(600, -1, "/Uacute");
                courier.Add(600, -1, "/uogonek");
                courier.Add(600, -1, "/Edieresis");
                courier.Add(600, -1, "/Dcroat");
                courier.Add(600, -1, "/commaaccent");
                courier.Add(600, -1, "/copyright");
                courier.Add(600, -1, "/Emacron");
                courier.Add(600, -1, "/ccaron");
                courier.Add(600, -1, "/aring");
                courier.Add(600, -1, "/Ncommaaccent");
                courier.Add(600, -1, "/lacute");
                courier.Add(600, -1, "/agrave");
                courier.Add(600, -1, "/Tcommaaccent");
                courier.Add(600, -1, "/Cacute");
                courier.Add(600, -1, "/atilde");
                courier.Add(600, -1, "/Edotaccent");
                courier.Add(600, -1, "/scaron");
                courier.Add(600, -1, "/scedilla");
                courier.Add(600, -1, "/iacute");
                courier.Add(600, -1, "/lozenge");
                courier.Add(600, -1, "/Rcaron");
                courier.Add(600, -1, "/Gcommaaccent");
                courier.Add(600, -1, "/ucircumflex");
                courier.Add(600, -1, "/acircumflex");
                courier.Add(600, -1, "/Amacron");
                courier.Add(600, -1, "/rcaron");
                courier.Add(600, -1, "/ccedilla");
                courier.Add(600, -1, "/Zdotaccent");
                courier.Add(600, -1, "/Thorn");
                courier.Add(600, -1, "/Omacron");
                courier.Add(600, -1, "/Racute");
                courier.Add(600, -1, "/Sacute");
                courier.Add(600, -1, "/dcaron");
                courier.Add(600, -1, "/Umacron");
                courier.Add(600, -1, "/uring");
                courier.Add(600, -1, "/threebaseior");
                courier.Add(600, -1, "/Ograve");
                courier.Add(600, -1, "/Agrave");
                courier.Add(600, -1, "/Abreve");
                // Operators that vary between 549 and 584 in Helvetica all share 600 here, as does
                // every other glyph.
                courier.Add(600, -1, "/multiply");
                courier.Add(600, -1, "/uacute");
                courier.Add(600, -1, "/Tcaron");
                courier.Add(600, -1, "/partialdiff");
                courier.Add(600, -1, "/ydieresis");
                courier.Add(600, -1, "/Nacute");
                courier.Add(600, -1, "/icircumflex");
                courier.Add(600, -1, "/Ecircumflex");
                courier.Add(600, -1, "/adieresis");
                courier.Add(600, -1, "/edieresis");
                courier.Add(600, -1, "/cacute");
                courier.Add(600, -1, "/nacute");
                courier.Add(600, -1, "/umacron");
                courier.Add(600, -1, "/Ncaron");
                courier.Add(600, -1, "/Iacute");
                courier.Add(600, -1, "/plusminus");
                courier.Add(600, -1, "/brokenbar");
                courier.Add(600, -1, "/registered");
                courier.Add(600, -1, "/Gbreve");
                courier.Add(600, -1, "/Idotaccent");
                courier.Add(600, -1, "/summation");
                courier.Add(600, -1, "/Egrave");
                courier.Add(600, -1, "/racute");
                courier.Add(600, -1, "/omacron");
                courier.Add(600, -1, "/Zacute");
                courier.Add(600, -1, "/Zcaron");
                courier.Add(600, -1, "/greaterequal");
                courier.Add(600, -1, "/Eth");
                courier.Add(600, -1, "/Ccedilla");
                courier.Add(600, -1, "/lcommaaccent");
                courier.Add(600, -1, "/tcaron");
                courier.Add(600, -1, "/eogonek");
                courier.Add(600, -1, "/Uogonek");
                courier.Add(600, -1, "/Aacute");
                courier.Add(600, -1, "/Adieresis");
                courier.Add(600, -1, "/egrave");
                courier.Add(600, -1, "/zacute");
                courier.Add(600, -1, "/iogonek");
                courier.Add(600, -1, "/Oacute");
                courier.Add(600, -1, "/oacute");
                courier.Add(600, -1, "/amacron");
                courier.Add(600, -1, "/sacute");
                courier.Add(600, -1, "/idieresis");
                courier.Add(600, -1, "/Ocircumflex");
                courier.Add(600, -1, "/Ugrave");
                courier.Add(600, -1, "/Delta");
                courier.Add(600, -1, "/thorn");
                courier.Add(600, -1, "/twobaseior");
                courier.Add(600, -1, "/Odieresis");
                courier.Add(600, -1, "/mu");
                courier.Add(600, -1, "/igrave");
                courier.Add(600, -1, "/ohungarumlaut");
                courier.Add(600, -1, "/Eogonek");
                courier.Add(600, -1, "/dcroat");
                // The fraction glyphs also take 600 here, the same as a single digit, whereas in
                // Helvetica they are 834.
                courier.Add(600, -1, "/threequarters");
                courier.Add(600, -1, "/Scedilla");
                courier.Add(600, -1, "/lcaron");
                courier.Add(600, -1, "/Kcommaaccent");
                courier.Add(600, -1, "/Lacute");
                courier.Add(600, -1, "/trademark");
                courier.Add(600, -1, "/edotaccent");
                courier.Add(600, -1, "/Igrave");
                courier.Add(600, -1, "/Imacron");
                courier.Add(600, -1, "/Lcaron");
                courier.Add(600, -1, "/onehalf");
                courier.Add(600, -1, "/lessequal");
                courier.Add(600, -1, "/ocircumflex");
                courier.Add(600, -1, "/ntilde");
                courier.Add(600, -1, "/Uhungarumlaut");
                courier.Add(600, -1, "/Eacute");
                courier.Add(600, -1, "/emacron");
                courier.Add(600, -1, "/gbreve");
                courier.Add(600, -1, "/onequarter");
                courier.Add(600, -1, "/Scaron");
                courier.Add(600, -1, "/Scommaaccent");
                courier.Add(600, -1, "/Ohungarumlaut");
                courier.Add(600, -1, "/degree");
                courier.Add(600, -1, "/ograve");
                courier.Add(600, -1, "/Ccaron");
                courier.Add(600, -1, "/ugrave");
                courier.Add(600, -1, "/radical");
                courier.Add(600, -1, "/Dcaron");
                courier.Add(600, -1, "/rcommaaccent");
                courier.Add(600, -1, "/Ntilde");
                courier.Add(600, -1, "/otilde");
                courier.Add(600, -1, "/Rcommaaccent");
                courier.Add(600, -1, "/Lcommaaccent");
                courier.Add(600, -1, "/Atilde");
                courier.Add(600, -1, "/Aogonek");
                courier.Add(600, -1, "/Aring");
                courier.Add(600, -1, "/Otilde");
                courier.Add(600, -1, "/zdotaccent");
                courier.Add(600, -1, "/Ecaron");
                courier.Add(600, -1, "/Iogonek");
                courier.Add(600, -1, "/kcommaaccent");
                courier.Add(600, -1, "/minus");
                courier.Add(600, -1, "/Icircumflex");
                courier.Add(600, -1, "/ncaron");
                courier.Add(600, -1, "/tcommaaccent");
                courier.Add(600, -1, "/logicalnot");
                courier.Add(600, -1, "/odieresis");
                courier.Add(600, -1, "/udieresis");
                courier.Add(600, -1, "/notequal");
                courier.Add(600, -1, "/gcommaaccent");
                courier.Add(600, -1, "/eth");
                courier.Add(600, -1, "/zcaron");
                courier.Add(600, -1, "/ncommaaccent");
                courier.Add(600, -1, "/onebaseior");
                courier.Add(600, -1, "/imacron");
                // /Euro is the last uncoded entry, bringing this table to the same 315 entries as
                // Helvetica.
                courier.Add(600, -1, "/Euro");


                // Returns the filled table. The field now keeps this reference, so later calls
                // return it without repeating the Add calls.
                return courier;
            }
        }
    }
}
