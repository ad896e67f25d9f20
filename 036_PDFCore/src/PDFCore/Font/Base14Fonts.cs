/*
 * Resolves font names to the fourteen standard PDF font names and answers lookups against them:
 * per-font glyph metrics, and two fixed numeric tables. Each lookup first passes the input through
 * translate, which maps Arial, TimesNewRoman and hex-escaped spellings onto the standard names and
 * returns them with a leading slash, then strips that slash before matching. A name translate does
 * not know passes through as written, so the lookups end in their default branches and return null
 * or -1. CourierBoldOblique's metrics are built on the first read and cached in a field that later
 * reads share. The two predicates decide membership by whether getHeight returns something other
 * than -1.
 */
using PDFCore.Utils;

namespace PDFCore.Font
{
	internal partial class Base14Fonts
	{
		/// <summary>
		/// Returns the helveticaoblique field as it stands; unlike CourierBoldOblique, this getter
		/// builds and caches nothing itself.
		/// </summary>
		public PDFFontMetrics HelveticaOblique
		{
			get
			{
				return helveticaoblique;
			}
		}

		/// <summary>
		/// A plain read of the helveticaboldoblique field with no build step, as in
		/// HelveticaOblique.
		/// </summary>
		public PDFFontMetrics HelveticaBoldOblique
		{
			get
			{
				return helveticaboldoblique;
			}
		}

		/// <summary>
		/// Builds this font's metrics table on the first read and returns the same cached
		/// PDFFontMetrics instance on every later read, so all callers share one object rather than
		/// getting a fresh copy.
		/// </summary>
		public PDFFontMetrics CourierBoldOblique
		{
			get
			{
				// This non-null check is what makes the build run once; after the field is set,
				// the long Add sequence below is skipped.
				if (courierboldoblique != null)
				{
					return courierboldoblique;
				}


				// The table is filled in three runs: codes 32 to 126 without gaps, then selected
				// codes between 161 and 251, then glyphs passed with code -1.
				courierboldoblique = new PDFFontMetrics();
				// Each Add registers a width, a character code and a glyph name; every entry in
				// this font uses width 600, so text measured with these metrics gets the same
				// advance for each glyph.
				courierboldoblique.Add(600, 32, "/space");
				courierboldoblique.Add(600, 33, "/exclam");
				courierboldoblique.Add(600, 34, "/quotedbl");
				courierboldoblique.Add(600, 35, "/numbersign");
				courierboldoblique.Add(600, 36, "/dollar");
				courierboldoblique.Add(600, 37, "/percent");
				courierboldoblique.Add(600, 38, "/ampersand");
				courierboldoblique.Add(600, 39, "/quoteright");
				courierboldoblique.Add(600, 40, "/parenleft");
				courierboldoblique.Add(600, 41, "/parenright");
				courierboldoblique.Add(600, 42, "/asterisk");
				courierboldoblique.Add(600, 43, "/plus");
				courierboldoblique.Add(600, 44, "/comma");
				courierboldoblique.Add(600, 45, "/hyphen");
				courierboldoblique.Add(600, 46, "/period");
				courierboldoblique.Add(600, 47, "/slash");
				courierboldoblique.Add(600, 48, "/zero");
				courierboldoblique.Add(600, 49, "/one");
				courierboldoblique.Add(600, 50, "/two");
				courierboldoblique.Add(600, 51, "/three");
				courierboldoblique.Add(600, 52, "/four");
				courierboldoblique.Add(600, 53, "/five");
				courierboldoblique.Add(600, 54, "/six");
				courierboldoblique.Add(600, 55, "/seven");
				courierboldoblique.Add(600, 56, "/eight");
				courierboldoblique.Add(600, 57, "/nine");
				courierboldoblique.Add(600, 58, "/colon");
				courierboldoblique.Add(600, 59, "/semicolon");
				courierboldoblique.Add(600, 60, "/less");
				courierboldoblique.Add(600, 61, "/equal");
				courierboldoblique.Add(600, 62, "/greater");
				courierboldoblique.Add(600, 63, "/question");
				courierboldoblique.Add(600, 64, "/at");
				courierboldoblique.Add(600, 65, "/A");
				courierboldoblique.Add(600, 66, "/B");
				courierboldoblique.Add(600, 67, "/C");
				courierboldoblique.Add(600, 68, "/D");
				courierboldoblique.Add(600, 69, "/E");
				courierboldoblique.Add(600, 70, "/F");
				courierboldoblique.Add(600, 71, "/G");
				courierboldoblique.Add(600, 72, "/H");
				courierboldoblique.Add(600, 73, "/I");
				courierboldoblique.Add(600, 74, "/J");
				courierboldoblique.Add(600, 75, "/K");
				courierboldoblique.Add(600, 76, "/L");
				courierboldoblique.Add(600, 77, "/M");
				courierboldoblique.Add(600, 78, "/N");
				courierboldoblique.Add(600, 79, "/O");
				courierboldoblique.Add(600, 80, "/P");
				courierboldoblique.Add(600, 81, "/Q");
				courierboldoblique.Add(600, 82, "/R");
				courierboldoblique.Add(600, 83, "/S");
				courierboldoblique.Add(600, 84, "/T");
				courierboldoblique.Add(600, 85, "/U");
				courierboldoblique.Add(600, 86, "/V");
				courierboldoblique.Add(600, 87, "/W");
				courierboldoblique.Add(600, 88, "/X");
				courierboldoblique.Add(600, 89, "/Y");
				courierboldoblique.Add(600, 90, "/Z");
				courierboldoblique.Add(600, 91, "/bracketleft");
				courierboldoblique.Add(600, 92, "/backslash");
				courierboldoblique.Add(600, 93, "/bracketright");
				courierboldoblique.Add(600, 94, "/asciicircum");
				courierboldoblique.Add(600, 95, "/underscore");
				courierboldoblique.Add(600, 96, "/quoteleft");
				courierboldoblique.Add(600, 97, "/a");
				courierboldoblique.Add(600, 98, "/b");
				courierboldoblique.Add(600, 99, "/c");
				courierboldoblique.Add(600, 100, "/d");
				courierboldoblique.Add(600, 101, "/e");
				courierboldoblique.Add(600, 102, "/f");
				courierboldoblique.Add(600, 103, "/g");
				courierboldoblique.Add(600, 104, "/h");
				courierboldoblique.Add(600, 105, "/i");
				courierboldoblique.Add(600, 106, "/j");
				courierboldoblique.Add(600, 107, "/k");
				courierboldoblique.Add(600, 108, "/l");
				courierboldoblique.Add(600, 109, "/m");
				courierboldoblique.Add(600, 110, "/n");
				courierboldoblique.Add(600, 111, "/o");
				courierboldoblique.Add(600, 112, "/p");
				courierboldoblique.Add(600, 113, "/q");
				courierboldoblique.Add(600, 114, "/r");
				courierboldoblique.Add(600, 115, "/s");
				courierboldoblique.Add(600, 116, "/t");
				courierboldoblique.Add(600, 117, "/u");
				courierboldoblique.Add(600, 118, "/v");
				courierboldoblique.Add(600, 119, "/w");
				courierboldoblique.Add(600, 120, "/x");
				courierboldoblique.Add(600, 121, "/y");
				courierboldoblique.Add(600, 122, "/z");
				courierboldoblique.Add(600, 123, "/braceleft");
				courierboldoblique.Add(600, 124, "/bar");
				courierboldoblique.Add(600, 125, "/braceright");
				courierboldoblique.Add(600, 126, "/asciitilde");
				// Codes above 126 are not contiguous: values such as 176, 181, 190 and 209 to 224
				// get no entry, so a byte lookup on them in PDFFontMetrics.Width(byte[]) finds
				// nothing under that code and falls back to PDFGlyphs.bytesToGlyph.
				courierboldoblique.Add(600, 161, "/exclamdown");
				courierboldoblique.Add(600, 162, "/cent");
				courierboldoblique.Add(600, 163, "/sterling");
				courierboldoblique.Add(600, 164, "/fraction");
				courierboldoblique.Add(600, 165, "/yen");
				courierboldoblique.Add(600, 166, "/florin");
				courierboldoblique.Add(600, 167, "/section");
				courierboldoblique.Add(600, 168, "/currency");
				courierboldoblique.Add(600, 169, "/quotesingle");
				courierboldoblique.Add(600, 170, "/quotedblleft");
				courierboldoblique.Add(600, 171, "/guillemotleft");
				courierboldoblique.Add(600, 172, "/guilsinglleft");
				courierboldoblique.Add(600, 173, "/guilsinglright");
				courierboldoblique.Add(600, 174, "/fi");
				courierboldoblique.Add(600, 175, "/fl");
				courierboldoblique.Add(600, 177, "/endash");
				courierboldoblique.Add(600, 178, "/dagger");
				courierboldoblique.Add(600, 179, "/daggerdbl");
				courierboldoblique.Add(600, 180, "/periodcentered");
				courierboldoblique.Add(600, 182, "/paragraph");
				courierboldoblique.Add(600, 183, "/bullet");
				courierboldoblique.Add(600, 184, "/quotesinglbase");
				courierboldoblique.Add(600, 185, "/quotedblbase");
				courierboldoblique.Add(600, 186, "/quotedblright");
				courierboldoblique.Add(600, 187, "/guillemotright");
				courierboldoblique.Add(600, 188, "/ellipsis");
				courierboldoblique.Add(600, 189, "/perthousand");
				courierboldoblique.Add(600, 191, "/questiondown");
				courierboldoblique.Add(600, 193, "/grave");
				courierboldoblique.Add(600, 194, "/acute");
				courierboldoblique.Add(600, 195, "/circumflex");
				courierboldoblique.Add(600, 196, "/tilde");
				courierboldoblique.Add(600, 197, "/macron");
				courierboldoblique.Add(600, 198, "/breve");
				courierboldoblique.Add(600, 199, "/dotaccent");
				courierboldoblique.Add(600, 200, "/dieresis");
				courierboldoblique.Add(600, 202, "/ring");
				courierboldoblique.Add(600, 203, "/cedilla");
				courierboldoblique.Add(600, 205, "/hungarumlaut");
				courierboldoblique.Add(600, 206, "/ogonek");
				courierboldoblique.Add(600, 207, "/caron");
				courierboldoblique.Add(600, 208, "/emdash");
				courierboldoblique.Add(600, 225, "/AE");
				courierboldoblique.Add(600, 227, "/ordfeminine");
				courierboldoblique.Add(600, 232, "/Lslash");
				courierboldoblique.Add(600, 233, "/Oslash");
				courierboldoblique.Add(600, 234, "/OE");
				courierboldoblique.Add(600, 235, "/ordmasculine");
				courierboldoblique.Add(600, 241, "/ae");
				courierboldoblique.Add(600, 245, "/dotlessi");
				courierboldoblique.Add(600, 248, "/lslash");
				courierboldoblique.Add(600, 249, "/oslash");
				courierboldoblique.Add(600, 250, "/oe");
				courierboldoblique.Add(600, 251, "/germandbls");
				// Code -1 marks glyphs with no slot in the code range; PDFFontMetrics.Add walks
				// downward past keys already taken, so these entries land on -1, -2, -3 and so on
				// in the order listed: /Idieresis gets -1, /eacute -2, /abreve -3. Their widths
				// stay reachable by name through Width(string).
				courierboldoblique.Add(600, -1, "/Idieresis");
				courierboldoblique.Add(600, -1, "/eacute");
				courierboldoblique.Add(600, -1, "/abreve");
				courierboldoblique.Add(600, -1, "/uhungarumlaut");
				courierboldoblique.Add(600, -1, "/ecaron");
				courierboldoblique.Add(600, -1, "/Ydieresis");
				courierboldoblique.Add(600, -1, "/divide");
				courierboldoblique.Add(600, -1, "/Yacute");
				courierboldoblique.Add(600, -1, "/Acircumflex");
				courierboldoblique.Add(600, -1, "/aacute");
				courierboldoblique.Add(600, -1, "/Ucircumflex");
				courierboldoblique.Add(600, -1, "/yacute");
				courierboldoblique.Add(600, -1, "/scommaaccent");
				courierboldoblique.Add(600, -1, "/ecircumflex");
				courierboldoblique.Add(600, -1, "/Uring");
				courierboldoblique.Add(600, -1, "/Udieresis");
				courierboldoblique.Add(600, -1, "/aogonek");
				courierboldoblique.Add(600, -1, "/Uacute");
				courierboldoblique.Add(600, -1, "/uogonek");
				courierboldoblique.Add(600, -1, "/Edieresis");
				courierboldoblique.Add(600, -1, "/Dcroat");
				courierboldoblique.Add(600, -1, "/commaaccent");
				courierboldoblique.Add(600, -1, "/copyright");
				courierboldoblique.Add(600, -1, "/Emacron");
				courierboldoblique.Add(600, -1, "/ccaron");
				courierboldoblique.Add(600, -1, "/aring");
				courierboldoblique.Add(600, -1, "/Ncommaaccent");
				courierboldoblique.Add(600, -1, "/lacute");
				courierboldoblique.Add(600, -1, "/agrave");
				courierboldoblique.Add(600, -1, "/Tcommaaccent");
				courierboldoblique.Add(600, -1, "/Cacute");
				courierboldoblique.Add(600, -1, "/atilde");
				courierboldoblique.Add(600, -1, "/Edotaccent");
				courierboldoblique.Add(600, -1, "/scaron");
				courierboldoblique.Add(600, -1, "/scedilla");
				courierboldoblique.Add(600, -1, "/iacute");
				courierboldoblique.Add(600, -1, "/lozenge");
				courierboldoblique.Add(600, -1, "/Rcaron");
				courierboldoblique.Add(600, -1, "/Gcommaaccent");
				courierboldoblique.Add(600, -1, "/ucircumflex");
				courierboldoblique.Add(600, -1, "/acircumflex");
				courierboldoblique.Add(600, -1, "/Amacron");
				courierboldoblique.Add(600, -1, "/rcaron");
				courierboldoblique.Add(600, -1, "/ccedilla");
				courierboldoblique.Add(600, -1, "/Zdotaccent");
				courierboldoblique.Add(600, -1, "/Thorn");
				courierboldoblique.Add(600, -1, "/Omacron");
				courierboldoblique.Add(600, -1, "/Racute");
				courierboldoblique.Add(600, -1, "/Sacute");
				courierboldoblique.Add(600, -1, "/dcaron");
				courierboldoblique.Add(600, -1, "/Umacron");
				courierboldoblique.Add(600, -1, "/uring");
				courierboldoblique.Add(600, -1, "/threebaseior");
				courierboldoblique.Add(600, -1, "/Ograve");
				courierboldoblique.Add(600, -1, "/Agrave");
				courierboldoblique.Add(600, -1, "/Abreve");
				courierboldoblique.Add(600, -1, "/multiply");
				courierboldoblique.Add(600, -1, "/uacute");
				courierboldoblique.Add(600, -1, "/Tcaron");
				courierboldoblique.Add(600, -1, "/partialdiff");
				courierboldoblique.Add(600, -1, "/ydieresis");
				courierboldoblique.Add(600, -1, "/Nacute");
				courierboldoblique.Add(600, -1, "/icircumflex");
				courierboldoblique.Add(600, -1, "/Ecircumflex");
				courierboldoblique.Add(600, -1, "/adieresis");
				courierboldoblique.Add(600, -1, "/edieresis");
				courierboldoblique.Add(600, -1, "/cacute");
				courierboldoblique.Add(600, -1, "/nacute");
				courierboldoblique.Add(600, -1, "/umacron");
				courierboldoblique.Add(600, -1, "/Ncaron");
				courierboldoblique.Add(600, -1, "/Iacute");
				courierboldoblique.Add(600, -1, "/plusminus");
				courierboldoblique.Add(600, -1, "/brokenbar");
				courierboldoblique.Add(600, -1, "/registered");
				courierboldoblique.Add(600, -1, "/Gbreve");
				courierboldoblique.Add(600, -1, "/Idotaccent");
				courierboldoblique.Add(600, -1, "/summation");
				courierboldoblique.Add(600, -1, "/Egrave");
				courierboldoblique.Add(600, -1, "/racute");
				courierboldoblique.Add(600, -1, "/omacron");
				courierboldoblique.Add(600, -1, "/Zacute");
				courierboldoblique.Add(600, -1, "/Zcaron");
				courierboldoblique.Add(600, -1, "/greaterequal");
				courierboldoblique.Add(600, -1, "/Eth");
				courierboldoblique.Add(600, -1, "/Ccedilla");
				courierboldoblique.Add(600, -1, "/lcommaaccent");
				courierboldoblique.Add(600, -1, "/tcaron");
				courierboldoblique.Add(600, -1, "/eogonek");
				courierboldoblique.Add(600, -1, "/Uogonek");
				courierboldoblique.Add(600, -1, "/Aacute");
				courierboldoblique.Add(600, -1, "/Adieresis");
				courierboldoblique.Add(600, -1, "/egrave");
				courierboldoblique.Add(600, -1, "/zacute");
				courierboldoblique.Add(600, -1, "/iogonek");
				courierboldoblique.Add(600, -1, "/Oacute");
				courierboldoblique.Add(600, -1, "/oacute");
				courierboldoblique.Add(600, -1, "/amacron");
				courierboldoblique.Add(600, -1, "/sacute");
				courierboldoblique.Add(600, -1, "/idieresis");
				courierboldoblique.Add(600, -1, "/Ocircumflex");
				courierboldoblique.Add(600, -1, "/Ugrave");
				courierboldoblique.Add(600, -1, "/Delta");
				courierboldoblique.Add(600, -1, "/thorn");
				courierboldoblique.Add(600, -1, "/twobaseior");
				courierboldoblique.Add(600, -1, "/Odieresis");
				courierboldoblique.Add(600, -1, "/mu");
				courierboldoblique.Add(600, -1, "/igrave");
				courierboldoblique.Add(600, -1, "/ohungarumlaut");
				courierboldoblique.Add(600, -1, "/Eogonek");
				courierboldoblique.Add(600, -1, "/dcroat");
				courierboldoblique.Add(600, -1, "/threequarters");
				courierboldoblique.Add(600, -1, "/Scedilla");
				courierboldoblique.Add(600, -1, "/lcaron");
				courierboldoblique.Add(600, -1, "/Kcommaaccent");
				courierboldoblique.Add(600, -1, "/Lacute");
				courierboldoblique.Add(600, -1, "/trademark");
				courierboldoblique.Add(600, -1, "/edotaccent");
				courierboldoblique.Add(600, -1, "/Igrave");
				courierboldoblique.Add(600, -1, "/Imacron");
				courierboldoblique.Add(600, -1, "/Lcaron");
				courierboldoblique.Add(600, -1, "/onehalf");
				courierboldoblique.Add(600, -1, "/lessequal");
				courierboldoblique.Add(600, -1, "/ocircumflex");
				courierboldoblique.Add(600, -1, "/ntilde");
				courierboldoblique.Add(600, -1, "/Uhungarumlaut");
				courierboldoblique.Add(600, -1, "/Eacute");
				courierboldoblique.Add(600, -1, "/emacron");
				courierboldoblique.Add(600, -1, "/gbreve");
				courierboldoblique.Add(600, -1, "/onequarter");
				courierboldoblique.Add(600, -1, "/Scaron");
				courierboldoblique.Add(600, -1, "/Scommaaccent");
				courierboldoblique.Add(600, -1, "/Ohungarumlaut");
				courierboldoblique.Add(600, -1, "/degree");
				courierboldoblique.Add(600, -1, "/ograve");
				courierboldoblique.Add(600, -1, "/Ccaron");
				courierboldoblique.Add(600, -1, "/ugrave");
				courierboldoblique.Add(600, -1, "/radical");
				courierboldoblique.Add(600, -1, "/Dcaron");
				courierboldoblique.Add(600, -1, "/rcommaaccent");
				courierboldoblique.Add(600, -1, "/Ntilde");
				courierboldoblique.Add(600, -1, "/otilde");
				courierboldoblique.Add(600, -1, "/Rcommaaccent");
				courierboldoblique.Add(600, -1, "/Lcommaaccent");
				courierboldoblique.Add(600, -1, "/Atilde");
				courierboldoblique.Add(600, -1, "/Aogonek");
				courierboldoblique.Add(600, -1, "/Aring");
				courierboldoblique.Add(600, -1, "/Otilde");
				courierboldoblique.Add(600, -1, "/zdotaccent");
				courierboldoblique.Add(600, -1, "/Ecaron");
				courierboldoblique.Add(600, -1, "/Iogonek");
				courierboldoblique.Add(600, -1, "/kcommaaccent");
				courierboldoblique.Add(600, -1, "/minus");
				courierboldoblique.Add(600, -1, "/Icircumflex");
				courierboldoblique.Add(600, -1, "/ncaron");
				courierboldoblique.Add(600, -1, "/tcommaaccent");
				courierboldoblique.Add(600, -1, "/logicalnot");
				courierboldoblique.Add(600, -1, "/odieresis");
				courierboldoblique.Add(600, -1, "/udieresis");
				courierboldoblique.Add(600, -1, "/notequal");
				courierboldoblique.Add(600, -1, "/gcommaaccent");
				courierboldoblique.Add(600, -1, "/eth");
				courierboldoblique.Add(600, -1, "/zcaron");
				courierboldoblique.Add(600, -1, "/ncommaaccent");
				courierboldoblique.Add(600, -1, "/onebaseior");
				courierboldoblique.Add(600, -1, "/imacron");
				// Glyph names must stay unique across this list, because a second Add of the same
				// name makes Hashtable.Add throw ArgumentException, which would escape the getter
				// after the field was already assigned and leave it partly filled.
				courierboldoblique.Add(600, -1, "/Euro");

				return courierboldoblique;
			}
		}

		/// <summary>
		/// Returns the standard name without its slash: "Arial,Italic" becomes "/Helvetica-Oblique"
		/// in translate and then "Helvetica-Oblique"; an unknown name such as "/Foo" comes back as
		/// "Foo".
		/// </summary>
		public string getFontName(string bf)
		{
			string s = translate(bf);
			// translate always prefixes a slash, so this strip undoes it; BaseFont, getHeightD and
			// getHeight repeat the same two steps, so a change to translate is seen by all of
			// them.
			if (PDFUtils.StartsWith(s, '/'))
			{
				s = s.Substring(1);
			}

			return s;
		}

		/// <summary>
		/// Maps a font name to its metrics object through the same translate-then-strip
		/// normalization and returns null for anything outside the fourteen names, so callers need
		/// a null check before measuring.
		/// </summary>
		public PDFFontMetrics BaseFont(string s)
		{
			s = translate(s);
			if (PDFUtils.StartsWith(s, '/'))
			{
				s = s.Substring(1);
			}

			// Trace: BaseFont("TimesNewRoman,Bold") is rewritten to "Times-Bold" and returns
			// TimesBold, while "Calibri" stays "Calibri" and reaches the default branch.
			switch (s)
			{
				case "Times-Roman":
					return TimesRoman;
				case "Helvetica":
					return Helvetica;
				case "Courier":
				// CourierNew is matched here directly because translate has no case for it and
				// passes it through unchanged; "CourierNew,Bold", by contrast, is rewritten to
				// Courier-Bold by translate.
				case "CourierNew":
					return Courier;
				case "Symbol":
					return Symbol;
				case "Times-Bold":
					return TimesBold;
				case "Helvetica-Bold":
					return HelveticaBold;
				case "Courier-Bold":
					return CourierBold;
				case "ZapfDingbats":
					return ZapfDingbats;
				case "Times-Italic":
					return TimesItalic;
				case "Helvetica-Oblique":
					return HelveticaOblique;
				case "Courier-Oblique":
					return CourierOblique;
				case "Times-BoldItalic":
					return TimesBoldItalic;
				case "Helvetica-BoldOblique":
					return HelveticaBoldOblique;
				case "Courier-BoldOblique":
					return CourierBoldOblique;
				default:
					return null;
			}
		}

		/// <summary>
		/// Decides membership by the getHeight table alone, so a name counts as standard exactly
		/// when getHeight maps it, aliases such as "Arial" or "CourierNew" included.
		/// </summary>
		internal bool isBase14Font(string s)
		{
			// The null check runs before translate, so a null name returns false without being
			// normalized.
			if (s == null)
			{
				return false;
			}

			// -1 is the value getHeight returns for unknown names, and none of its real values is
			// -1, so this comparison separates known from unknown names.
			return getHeight(s) != -1;
		}

		/// <summary>
		/// Normalizes a font name to a standard name with a leading slash. A leading slash on the
		/// input is removed first so that "/Arial" and "Arial" hit the same case, and the result
		/// always starts with "/" because ret is seeded with it, even for unknown names.
		/// </summary>
		public static string translate(string s)
		{
			string ret = "/";
			if (PDFUtils.StartsWith(s, '/'))
				s = s.Substring(1);
			switch (s)
			{
				// Two alias families are folded in: comma-style names such as "Arial,Bold" and
				// "TimesNewRoman,Italic", and names written with the PDF name hex escape #2D in
				// place of the hyphen, such as "Helvetica#2DBold".
				case "CourierNew,Bold":
					ret += "Courier-Bold";
					break;
				case "Arial":
					ret += "Helvetica";
					break;
				case "Arial,Bold":
				// Escaped spellings are matched for Helvetica and Times names only; any other
				// escaped name goes through the default branch as written.
				case "Helvetica#2DBold":
					ret += "Helvetica-Bold";
					break;
				case "Helvetica#2DBoldOblique":
				case "Arial,BoldItalic":
					ret += "Helvetica-BoldOblique";
					break;
				case "Arial,Italic":
				case "Helvetica#2DOblique":
					ret += "Helvetica-Oblique";
					break;
				case "Times#2DRoman":
				case "TimesNewRoman":
					ret += "Times-Roman";
					break;
				case "Times#2DBold":
				case "TimesNewRoman,Bold":
					ret += "Times-Bold";
					break;
				case "TimesNewRoman,BoldItalic":
				case "Times#2DBoldItalic":
					ret += "Times-BoldItalic";
					break;
				case "TimesNewRoman,Italic":
				case "Times#2DItalic":
					ret += "Times-Italic";
					break;
				// Anything not listed, including names already in standard form such as
				// "Courier-Bold", is kept as is and only gains the slash, e.g. "Symbol" becomes
				// "/Symbol".
				default:
					ret += s;
					break;
			}

			return ret;
		}

		/// <summary>
		/// Returns a fixed per-font value for the fourteen standard names after the same
		/// normalization, and -1 for anything else. Its name set differs from getHeight's in one
		/// place: "CourierNew" has no case here, so getHeightD("CourierNew") returns -1 while
		/// getHeight returns 805.
		/// </summary>
		public double getHeightD(string s)
		{
			s = translate(s);
			if (PDFUtils.StartsWith(s, '/'))
			{
				s = s.Substring(1);
			}

			// Regular and oblique variants of Helvetica share values (225, and 228 for bold), and
			// every Courier variant returns 250.
			switch (s)
			{
				case "Times-Roman":
					return 218;
				case "Helvetica":
					return 225;
				case "Courier":
					return 250;
				case "Symbol":
					return 293;
				case "Times-Bold":
					return 218;
				case "Helvetica-Bold":
					return 228;
				case "Courier-Bold":
					return 250;
				case "ZapfDingbats":
					return 143;
				case "Times-Italic":
					return 217;
				case "Helvetica-Oblique":
					return 225;
				case "Courier-Oblique":
					return 250;
				case "Times-BoldItalic":
					return 218;
				case "Helvetica-BoldOblique":
					return 228;
				case "Courier-BoldOblique":
					return 250;
				default:
					return -1;
			}
		}

		/// <summary>
		/// Looks up a fixed per-font value after normalization and returns -1 for names outside the
		/// table; isBase14Font and isBase14FontAlike rely on that -1, so adding a name here makes
		/// both accept it. Trace: "/Arial,Bold" goes through translate to "/Helvetica-Bold", is
		/// stripped to "Helvetica-Bold", and returns 962.
		/// </summary>
		public double getHeight(string s)
		{
			s = translate(s);
			if (PDFUtils.StartsWith(s, '/'))
			{
				s = s.Substring(1);
			}

			switch (s)
			{
				case "Times-Roman":
					return 898;
				case "Helvetica":
					return 931;
				case "Courier":
				// CourierNew shares Courier's value; translate passes this name through unchanged,
				// so it has to be matched here directly.
				case "CourierNew":
					return 805;
				case "Symbol":
					return 1010;
				case "Times-Bold":
					return 935;
				case "Helvetica-Bold":
					return 962;
				case "Courier-Bold":
					return 801;
				case "ZapfDingbats":
					return 820;
				case "Times-Italic":
					return 883;
				case "Helvetica-Oblique":
					return 931;
				case "Courier-Oblique":
					return 805;
				case "Times-BoldItalic":
					return 921;
				case "Helvetica-BoldOblique":
					return 962;
				case "Courier-BoldOblique":
					return 801;
				default:
					return -1;
			}
		}

		/// <summary>
		/// Runs the same getHeight test as isBase14Font, so the two return the same answer for
		/// every input.
		/// </summary>
		internal bool isBase14FontAlike(string s)
		{
			if (s == null)
			{
				return false;
			}

			return getHeight(s) != -1;
		}
	}
}
