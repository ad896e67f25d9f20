using PDFCore.Utils;

namespace PDFCore.Font
{
	/// <summary>
	/// Widths of the standard-14 faces that have no table above, as "width code name" triples
	/// (code -1: no code in the built-in encoding). Facts from the metric-compatible URW base35
	/// fonts (AFM files of Debian fonts-urw-base35).
	/// </summary>
	internal partial class Base14Fonts
	{
		private PDFFontMetrics helveticabold;
		public PDFFontMetrics HelveticaBold
		{
			get
			{
				if (helveticabold == null)
					helveticabold = Build(HelveticaBoldData);
				return helveticabold;
			}
		}
		private const string HelveticaBoldData =
			"278 32 space 333 33 exclam 474 34 quotedbl 556 35 numbersign 556 36 dollar 889 37 percent 722 38 ampersand " +
			"278 39 quoteright 333 40 parenleft 333 41 parenright 389 42 asterisk 584 43 plus 278 44 comma 333 45 hyphen " +
			"278 46 period 278 47 slash 556 48 zero 556 49 one 556 50 two 556 51 three 556 52 four 556 53 five 556 54 six " +
			"556 55 seven 556 56 eight 556 57 nine 333 58 colon 333 59 semicolon 584 60 less 584 61 equal 584 62 greater " +
			"611 63 question 975 64 at 722 65 A 722 66 B 722 67 C 722 68 D 667 69 E 611 70 F 778 71 G 722 72 H 278 73 I " +
			"556 74 J 722 75 K 611 76 L 833 77 M 722 78 N 778 79 O 667 80 P 778 81 Q 722 82 R 667 83 S 611 84 T 722 85 U " +
			"667 86 V 944 87 W 667 88 X 667 89 Y 611 90 Z 333 91 bracketleft 278 92 backslash 333 93 bracketright " +
			"584 94 asciicircum 556 95 underscore 278 96 quoteleft 556 97 a 611 98 b 556 99 c 611 100 d 556 101 e 333 102 f " +
			"611 103 g 611 104 h 278 105 i 278 106 j 556 107 k 278 108 l 889 109 m 611 110 n 611 111 o 611 112 p 611 113 q " +
			"389 114 r 556 115 s 333 116 t 611 117 u 556 118 v 778 119 w 556 120 x 556 121 y 500 122 z 389 123 braceleft " +
			"280 124 bar 389 125 braceright 584 126 asciitilde 333 161 exclamdown 556 162 cent 556 163 sterling " +
			"278 164 fraction 556 165 yen 556 166 florin 556 167 section 556 168 currency 238 169 quotesingle " +
			"500 170 quotedblleft 556 171 guillemotleft 333 172 guilsinglleft 333 173 guilsinglright 611 174 fi 611 175 fl " +
			"556 177 endash 556 178 dagger 556 179 daggerdbl 278 180 periodcentered 556 182 paragraph 350 183 bullet " +
			"278 184 quotesinglbase 500 185 quotedblbase 500 186 quotedblright 556 187 guillemotright 1000 188 ellipsis " +
			"1000 189 perthousand 611 191 questiondown 333 193 grave 333 194 acute 333 195 circumflex 333 196 tilde " +
			"333 197 macron 333 198 breve 333 199 dotaccent 333 200 dieresis 333 202 ring 333 203 cedilla " +
			"333 205 hungarumlaut 333 206 ogonek 333 207 caron 1000 208 emdash 1000 225 AE 370 227 ordfeminine " +
			"611 232 Lslash 778 233 Oslash 1000 234 OE 365 235 ordmasculine 889 241 ae 278 245 dotlessi 278 248 lslash " +
			"611 249 oslash 944 250 oe 611 251 germandbls 722 -1 Aacute 722 -1 Abreve 722 -1 Acircumflex 722 -1 Adieresis " +
			"722 -1 Agrave 722 -1 Amacron 722 -1 Aogonek 722 -1 Aring 722 -1 Atilde 722 -1 Cacute 722 -1 Ccaron " +
			"722 -1 Ccedilla 722 -1 Dcaron 722 -1 Dcroat 612 -1 Delta 667 -1 Eacute 667 -1 Ecaron 667 -1 Ecircumflex " +
			"667 -1 Edieresis 667 -1 Edotaccent 667 -1 Egrave 667 -1 Emacron 667 -1 Eogonek 722 -1 Eth 556 -1 Euro " +
			"778 -1 Gbreve 778 -1 Gcommaaccent 278 -1 Iacute 278 -1 Icircumflex 278 -1 Idieresis 278 -1 Idotaccent " +
			"278 -1 Igrave 278 -1 Imacron 278 -1 Iogonek 722 -1 Kcommaaccent 611 -1 Lacute 611 -1 Lcaron " +
			"611 -1 Lcommaaccent 722 -1 Nacute 722 -1 Ncaron 722 -1 Ncommaaccent 722 -1 Ntilde 778 -1 Oacute " +
			"778 -1 Ocircumflex 778 -1 Odieresis 778 -1 Ograve 778 -1 Ohungarumlaut 778 -1 Omacron 778 -1 Otilde " +
			"722 -1 Racute 722 -1 Rcaron 722 -1 Rcommaaccent 667 -1 Sacute 667 -1 Scaron 667 -1 Scedilla " +
			"667 -1 Scommaaccent 611 -1 Tcaron 611 -1 Tcommaaccent 667 -1 Thorn 722 -1 Uacute 722 -1 Ucircumflex " +
			"722 -1 Udieresis 722 -1 Ugrave 722 -1 Uhungarumlaut 722 -1 Umacron 722 -1 Uogonek 722 -1 Uring 667 -1 Yacute " +
			"667 -1 Ydieresis 611 -1 Zacute 611 -1 Zcaron 611 -1 Zdotaccent 556 -1 aacute 556 -1 abreve 556 -1 acircumflex " +
			"556 -1 adieresis 556 -1 agrave 556 -1 amacron 556 -1 aogonek 556 -1 aring 556 -1 atilde 280 -1 brokenbar " +
			"556 -1 cacute 556 -1 ccaron 556 -1 ccedilla 737 -1 copyright 743 -1 dcaron 611 -1 dcroat 400 -1 degree " +
			"584 -1 divide 556 -1 eacute 556 -1 ecaron 556 -1 ecircumflex 556 -1 edieresis 556 -1 edotaccent 556 -1 egrave " +
			"556 -1 emacron 556 -1 eogonek 611 -1 eth 611 -1 gbreve 611 -1 gcommaaccent 549 -1 greaterequal 278 -1 iacute " +
			"278 -1 icircumflex 278 -1 idieresis 278 -1 igrave 278 -1 imacron 278 -1 iogonek 556 -1 kcommaaccent " +
			"278 -1 lacute 400 -1 lcaron 278 -1 lcommaaccent 549 -1 lessequal 584 -1 logicalnot 494 -1 lozenge 584 -1 minus " +
			"611 -1 mu 584 -1 multiply 611 -1 nacute 611 -1 ncaron 611 -1 ncommaaccent 549 -1 notequal 611 -1 ntilde " +
			"611 -1 oacute 611 -1 ocircumflex 611 -1 odieresis 611 -1 ograve 611 -1 ohungarumlaut 611 -1 omacron " +
			"834 -1 onehalf 834 -1 onequarter 611 -1 otilde 494 -1 partialdiff 584 -1 plusminus 389 -1 racute " +
			"549 -1 radical 389 -1 rcaron 389 -1 rcommaaccent 737 -1 registered 556 -1 sacute 556 -1 scaron 556 -1 scedilla " +
			"556 -1 scommaaccent 996 -1 summation 389 -1 tcaron 333 -1 tcommaaccent 611 -1 thorn 834 -1 threequarters " +
			"1000 -1 trademark 611 -1 uacute 611 -1 ucircumflex 611 -1 udieresis 611 -1 ugrave 611 -1 uhungarumlaut " +
			"611 -1 umacron 611 -1 uogonek 611 -1 uring 556 -1 yacute 556 -1 ydieresis 500 -1 zacute 500 -1 zcaron " +
			"500 -1 zdotaccent ";

		private PDFFontMetrics helveticaoblique = Build(HelveticaobliqueData);
		private const string HelveticaobliqueData =
			"278 32 space 278 33 exclam 355 34 quotedbl 556 35 numbersign 556 36 dollar 889 37 percent 667 38 ampersand " +
			"222 39 quoteright 333 40 parenleft 333 41 parenright 389 42 asterisk 584 43 plus 278 44 comma 333 45 hyphen " +
			"278 46 period 278 47 slash 556 48 zero 556 49 one 556 50 two 556 51 three 556 52 four 556 53 five 556 54 six " +
			"556 55 seven 556 56 eight 556 57 nine 278 58 colon 278 59 semicolon 584 60 less 584 61 equal 584 62 greater " +
			"556 63 question 1015 64 at 667 65 A 667 66 B 722 67 C 722 68 D 667 69 E 611 70 F 778 71 G 722 72 H 278 73 I " +
			"500 74 J 667 75 K 556 76 L 833 77 M 722 78 N 778 79 O 667 80 P 778 81 Q 722 82 R 667 83 S 611 84 T 722 85 U " +
			"667 86 V 944 87 W 667 88 X 667 89 Y 611 90 Z 278 91 bracketleft 278 92 backslash 278 93 bracketright " +
			"469 94 asciicircum 556 95 underscore 222 96 quoteleft 556 97 a 556 98 b 500 99 c 556 100 d 556 101 e 278 102 f " +
			"556 103 g 556 104 h 222 105 i 222 106 j 500 107 k 222 108 l 833 109 m 556 110 n 556 111 o 556 112 p 556 113 q " +
			"333 114 r 500 115 s 278 116 t 556 117 u 500 118 v 722 119 w 500 120 x 500 121 y 500 122 z 334 123 braceleft " +
			"260 124 bar 334 125 braceright 584 126 asciitilde 333 161 exclamdown 556 162 cent 556 163 sterling " +
			"278 164 fraction 556 165 yen 556 166 florin 556 167 section 556 168 currency 191 169 quotesingle " +
			"333 170 quotedblleft 556 171 guillemotleft 333 172 guilsinglleft 333 173 guilsinglright 500 174 fi 500 175 fl " +
			"556 177 endash 556 178 dagger 556 179 daggerdbl 278 180 periodcentered 537 182 paragraph 350 183 bullet " +
			"222 184 quotesinglbase 333 185 quotedblbase 333 186 quotedblright 556 187 guillemotright 1000 188 ellipsis " +
			"1000 189 perthousand 611 191 questiondown 333 193 grave 333 194 acute 333 195 circumflex 333 196 tilde " +
			"333 197 macron 333 198 breve 333 199 dotaccent 333 200 dieresis 333 202 ring 333 203 cedilla " +
			"333 205 hungarumlaut 333 206 ogonek 333 207 caron 1000 208 emdash 1000 225 AE 370 227 ordfeminine " +
			"556 232 Lslash 778 233 Oslash 1000 234 OE 365 235 ordmasculine 889 241 ae 278 245 dotlessi 222 248 lslash " +
			"611 249 oslash 944 250 oe 611 251 germandbls 667 -1 Aacute 667 -1 Abreve 667 -1 Acircumflex 667 -1 Adieresis " +
			"667 -1 Agrave 667 -1 Amacron 667 -1 Aogonek 667 -1 Aring 667 -1 Atilde 722 -1 Cacute 722 -1 Ccaron " +
			"722 -1 Ccedilla 722 -1 Dcaron 722 -1 Dcroat 612 -1 Delta 667 -1 Eacute 667 -1 Ecaron 667 -1 Ecircumflex " +
			"667 -1 Edieresis 667 -1 Edotaccent 667 -1 Egrave 667 -1 Emacron 667 -1 Eogonek 722 -1 Eth 556 -1 Euro " +
			"778 -1 Gbreve 778 -1 Gcommaaccent 278 -1 Iacute 278 -1 Icircumflex 278 -1 Idieresis 278 -1 Idotaccent " +
			"278 -1 Igrave 278 -1 Imacron 278 -1 Iogonek 667 -1 Kcommaaccent 556 -1 Lacute 556 -1 Lcaron " +
			"556 -1 Lcommaaccent 722 -1 Nacute 722 -1 Ncaron 722 -1 Ncommaaccent 722 -1 Ntilde 778 -1 Oacute " +
			"778 -1 Ocircumflex 778 -1 Odieresis 778 -1 Ograve 778 -1 Ohungarumlaut 778 -1 Omacron 778 -1 Otilde " +
			"722 -1 Racute 722 -1 Rcaron 722 -1 Rcommaaccent 667 -1 Sacute 667 -1 Scaron 667 -1 Scedilla " +
			"667 -1 Scommaaccent 611 -1 Tcaron 611 -1 Tcommaaccent 667 -1 Thorn 722 -1 Uacute 722 -1 Ucircumflex " +
			"722 -1 Udieresis 722 -1 Ugrave 722 -1 Uhungarumlaut 722 -1 Umacron 722 -1 Uogonek 722 -1 Uring 667 -1 Yacute " +
			"667 -1 Ydieresis 611 -1 Zacute 611 -1 Zcaron 611 -1 Zdotaccent 556 -1 aacute 556 -1 abreve 556 -1 acircumflex " +
			"556 -1 adieresis 556 -1 agrave 556 -1 amacron 556 -1 aogonek 556 -1 aring 556 -1 atilde 260 -1 brokenbar " +
			"500 -1 cacute 500 -1 ccaron 500 -1 ccedilla 737 -1 copyright 643 -1 dcaron 556 -1 dcroat 400 -1 degree " +
			"584 -1 divide 556 -1 eacute 556 -1 ecaron 556 -1 ecircumflex 556 -1 edieresis 556 -1 edotaccent 556 -1 egrave " +
			"556 -1 emacron 556 -1 eogonek 556 -1 eth 556 -1 gbreve 556 -1 gcommaaccent 549 -1 greaterequal 278 -1 iacute " +
			"278 -1 icircumflex 278 -1 idieresis 278 -1 igrave 278 -1 imacron 222 -1 iogonek 500 -1 kcommaaccent " +
			"222 -1 lacute 299 -1 lcaron 222 -1 lcommaaccent 549 -1 lessequal 584 -1 logicalnot 471 -1 lozenge 584 -1 minus " +
			"556 -1 mu 584 -1 multiply 556 -1 nacute 556 -1 ncaron 556 -1 ncommaaccent 549 -1 notequal 556 -1 ntilde " +
			"556 -1 oacute 556 -1 ocircumflex 556 -1 odieresis 556 -1 ograve 556 -1 ohungarumlaut 556 -1 omacron " +
			"834 -1 onehalf 834 -1 onequarter 556 -1 otilde 476 -1 partialdiff 584 -1 plusminus 333 -1 racute " +
			"453 -1 radical 333 -1 rcaron 333 -1 rcommaaccent 737 -1 registered 500 -1 sacute 500 -1 scaron 500 -1 scedilla " +
			"500 -1 scommaaccent 996 -1 summation 317 -1 tcaron 278 -1 tcommaaccent 556 -1 thorn 834 -1 threequarters " +
			"1000 -1 trademark 556 -1 uacute 556 -1 ucircumflex 556 -1 udieresis 556 -1 ugrave 556 -1 uhungarumlaut " +
			"556 -1 umacron 556 -1 uogonek 556 -1 uring 500 -1 yacute 500 -1 ydieresis 500 -1 zacute 500 -1 zcaron " +
			"500 -1 zdotaccent ";

		private PDFFontMetrics helveticaboldoblique = Build(HelveticaboldobliqueData);
		private const string HelveticaboldobliqueData =
			"278 32 space 333 33 exclam 474 34 quotedbl 556 35 numbersign 556 36 dollar 889 37 percent 722 38 ampersand " +
			"278 39 quoteright 333 40 parenleft 333 41 parenright 389 42 asterisk 584 43 plus 278 44 comma 333 45 hyphen " +
			"278 46 period 278 47 slash 556 48 zero 556 49 one 556 50 two 556 51 three 556 52 four 556 53 five 556 54 six " +
			"556 55 seven 556 56 eight 556 57 nine 333 58 colon 333 59 semicolon 584 60 less 584 61 equal 584 62 greater " +
			"611 63 question 975 64 at 722 65 A 722 66 B 722 67 C 722 68 D 667 69 E 611 70 F 778 71 G 722 72 H 278 73 I " +
			"556 74 J 722 75 K 611 76 L 833 77 M 722 78 N 778 79 O 667 80 P 778 81 Q 722 82 R 667 83 S 611 84 T 722 85 U " +
			"667 86 V 944 87 W 667 88 X 667 89 Y 611 90 Z 333 91 bracketleft 278 92 backslash 333 93 bracketright " +
			"584 94 asciicircum 556 95 underscore 278 96 quoteleft 556 97 a 611 98 b 556 99 c 611 100 d 556 101 e 333 102 f " +
			"611 103 g 611 104 h 278 105 i 278 106 j 556 107 k 278 108 l 889 109 m 611 110 n 611 111 o 611 112 p 611 113 q " +
			"389 114 r 556 115 s 333 116 t 611 117 u 556 118 v 778 119 w 556 120 x 556 121 y 500 122 z 389 123 braceleft " +
			"280 124 bar 389 125 braceright 584 126 asciitilde 333 161 exclamdown 556 162 cent 556 163 sterling " +
			"278 164 fraction 556 165 yen 556 166 florin 556 167 section 556 168 currency 238 169 quotesingle " +
			"500 170 quotedblleft 556 171 guillemotleft 333 172 guilsinglleft 333 173 guilsinglright 611 174 fi 611 175 fl " +
			"556 177 endash 556 178 dagger 556 179 daggerdbl 278 180 periodcentered 556 182 paragraph 350 183 bullet " +
			"278 184 quotesinglbase 500 185 quotedblbase 500 186 quotedblright 556 187 guillemotright 1000 188 ellipsis " +
			"1000 189 perthousand 611 191 questiondown 333 193 grave 333 194 acute 333 195 circumflex 333 196 tilde " +
			"333 197 macron 333 198 breve 333 199 dotaccent 333 200 dieresis 333 202 ring 333 203 cedilla " +
			"333 205 hungarumlaut 333 206 ogonek 333 207 caron 1000 208 emdash 1000 225 AE 370 227 ordfeminine " +
			"611 232 Lslash 778 233 Oslash 1000 234 OE 365 235 ordmasculine 889 241 ae 278 245 dotlessi 278 248 lslash " +
			"611 249 oslash 944 250 oe 611 251 germandbls 722 -1 Aacute 722 -1 Abreve 722 -1 Acircumflex 722 -1 Adieresis " +
			"722 -1 Agrave 722 -1 Amacron 722 -1 Aogonek 722 -1 Aring 722 -1 Atilde 722 -1 Cacute 722 -1 Ccaron " +
			"722 -1 Ccedilla 722 -1 Dcaron 722 -1 Dcroat 612 -1 Delta 667 -1 Eacute 667 -1 Ecaron 667 -1 Ecircumflex " +
			"667 -1 Edieresis 667 -1 Edotaccent 667 -1 Egrave 667 -1 Emacron 667 -1 Eogonek 722 -1 Eth 556 -1 Euro " +
			"778 -1 Gbreve 778 -1 Gcommaaccent 278 -1 Iacute 278 -1 Icircumflex 278 -1 Idieresis 278 -1 Idotaccent " +
			"278 -1 Igrave 278 -1 Imacron 278 -1 Iogonek 722 -1 Kcommaaccent 611 -1 Lacute 611 -1 Lcaron " +
			"611 -1 Lcommaaccent 722 -1 Nacute 722 -1 Ncaron 722 -1 Ncommaaccent 722 -1 Ntilde 778 -1 Oacute " +
			"778 -1 Ocircumflex 778 -1 Odieresis 778 -1 Ograve 778 -1 Ohungarumlaut 778 -1 Omacron 778 -1 Otilde " +
			"722 -1 Racute 722 -1 Rcaron 722 -1 Rcommaaccent 667 -1 Sacute 667 -1 Scaron 667 -1 Scedilla " +
			"667 -1 Scommaaccent 611 -1 Tcaron 611 -1 Tcommaaccent 667 -1 Thorn 722 -1 Uacute 722 -1 Ucircumflex " +
			"722 -1 Udieresis 722 -1 Ugrave 722 -1 Uhungarumlaut 722 -1 Umacron 722 -1 Uogonek 722 -1 Uring 667 -1 Yacute " +
			"667 -1 Ydieresis 611 -1 Zacute 611 -1 Zcaron 611 -1 Zdotaccent 556 -1 aacute 556 -1 abreve 556 -1 acircumflex " +
			"556 -1 adieresis 556 -1 agrave 556 -1 amacron 556 -1 aogonek 556 -1 aring 556 -1 atilde 280 -1 brokenbar " +
			"556 -1 cacute 556 -1 ccaron 556 -1 ccedilla 737 -1 copyright 743 -1 dcaron 611 -1 dcroat 400 -1 degree " +
			"584 -1 divide 556 -1 eacute 556 -1 ecaron 556 -1 ecircumflex 556 -1 edieresis 556 -1 edotaccent 556 -1 egrave " +
			"556 -1 emacron 556 -1 eogonek 611 -1 eth 611 -1 gbreve 611 -1 gcommaaccent 549 -1 greaterequal 278 -1 iacute " +
			"278 -1 icircumflex 278 -1 idieresis 278 -1 igrave 278 -1 imacron 278 -1 iogonek 556 -1 kcommaaccent " +
			"278 -1 lacute 400 -1 lcaron 278 -1 lcommaaccent 549 -1 lessequal 584 -1 logicalnot 494 -1 lozenge 584 -1 minus " +
			"611 -1 mu 584 -1 multiply 611 -1 nacute 611 -1 ncaron 611 -1 ncommaaccent 549 -1 notequal 611 -1 ntilde " +
			"611 -1 oacute 611 -1 ocircumflex 611 -1 odieresis 611 -1 ograve 611 -1 ohungarumlaut 611 -1 omacron " +
			"834 -1 onehalf 834 -1 onequarter 611 -1 otilde 494 -1 partialdiff 584 -1 plusminus 389 -1 racute " +
			"549 -1 radical 389 -1 rcaron 389 -1 rcommaaccent 737 -1 registered 556 -1 sacute 556 -1 scaron 556 -1 scedilla " +
			"556 -1 scommaaccent 996 -1 summation 389 -1 tcaron 333 -1 tcommaaccent 611 -1 thorn 834 -1 threequarters " +
			"1000 -1 trademark 611 -1 uacute 611 -1 ucircumflex 611 -1 udieresis 611 -1 ugrave 611 -1 uhungarumlaut " +
			"611 -1 umacron 611 -1 uogonek 611 -1 uring 556 -1 yacute 556 -1 ydieresis 500 -1 zacute 500 -1 zcaron " +
			"500 -1 zdotaccent ";

		private PDFFontMetrics courierbold;
		public PDFFontMetrics CourierBold
		{
			get
			{
				if (courierbold == null)
					courierbold = Build(CourierBoldData);
				return courierbold;
			}
		}
		private const string CourierBoldData =
			"600 32 space 600 33 exclam 600 34 quotedbl 600 35 numbersign 600 36 dollar 600 37 percent 600 38 ampersand " +
			"600 39 quoteright 600 40 parenleft 600 41 parenright 600 42 asterisk 600 43 plus 600 44 comma 600 45 hyphen " +
			"600 46 period 600 47 slash 600 48 zero 600 49 one 600 50 two 600 51 three 600 52 four 600 53 five 600 54 six " +
			"600 55 seven 600 56 eight 600 57 nine 600 58 colon 600 59 semicolon 600 60 less 600 61 equal 600 62 greater " +
			"600 63 question 600 64 at 600 65 A 600 66 B 600 67 C 600 68 D 600 69 E 600 70 F 600 71 G 600 72 H 600 73 I " +
			"600 74 J 600 75 K 600 76 L 600 77 M 600 78 N 600 79 O 600 80 P 600 81 Q 600 82 R 600 83 S 600 84 T 600 85 U " +
			"600 86 V 600 87 W 600 88 X 600 89 Y 600 90 Z 600 91 bracketleft 600 92 backslash 600 93 bracketright " +
			"600 94 asciicircum 600 95 underscore 600 96 quoteleft 600 97 a 600 98 b 600 99 c 600 100 d 600 101 e 600 102 f " +
			"600 103 g 600 104 h 600 105 i 600 106 j 600 107 k 600 108 l 600 109 m 600 110 n 600 111 o 600 112 p 600 113 q " +
			"600 114 r 600 115 s 600 116 t 600 117 u 600 118 v 600 119 w 600 120 x 600 121 y 600 122 z 600 123 braceleft " +
			"600 124 bar 600 125 braceright 600 126 asciitilde 600 161 exclamdown 600 162 cent 600 163 sterling " +
			"600 164 fraction 600 165 yen 600 166 florin 600 167 section 600 168 currency 600 169 quotesingle " +
			"600 170 quotedblleft 600 171 guillemotleft 600 172 guilsinglleft 600 173 guilsinglright 600 174 fi 600 175 fl " +
			"600 177 endash 600 178 dagger 600 179 daggerdbl 600 180 periodcentered 600 182 paragraph 600 183 bullet " +
			"600 184 quotesinglbase 600 185 quotedblbase 600 186 quotedblright 600 187 guillemotright 600 188 ellipsis " +
			"600 189 perthousand 600 191 questiondown 600 193 grave 600 194 acute 600 195 circumflex 600 196 tilde " +
			"600 197 macron 600 198 breve 600 199 dotaccent 600 200 dieresis 600 202 ring 600 203 cedilla " +
			"600 205 hungarumlaut 600 206 ogonek 600 207 caron 600 208 emdash 600 225 AE 600 227 ordfeminine 600 232 Lslash " +
			"600 233 Oslash 600 234 OE 600 235 ordmasculine 600 241 ae 600 245 dotlessi 600 248 lslash 600 249 oslash " +
			"600 250 oe 600 251 germandbls 600 -1 Aacute 600 -1 Abreve 600 -1 Acircumflex 600 -1 Adieresis 600 -1 Agrave " +
			"600 -1 Amacron 600 -1 Aogonek 600 -1 Aring 600 -1 Atilde 600 -1 Cacute 600 -1 Ccaron 600 -1 Ccedilla " +
			"600 -1 Dcaron 600 -1 Dcroat 600 -1 Delta 600 -1 Eacute 600 -1 Ecaron 600 -1 Ecircumflex 600 -1 Edieresis " +
			"600 -1 Edotaccent 600 -1 Egrave 600 -1 Emacron 600 -1 Eogonek 600 -1 Eth 600 -1 Euro 600 -1 Gbreve " +
			"600 -1 Gcommaaccent 600 -1 Iacute 600 -1 Icircumflex 600 -1 Idieresis 600 -1 Idotaccent 600 -1 Igrave " +
			"600 -1 Imacron 600 -1 Iogonek 600 -1 Kcommaaccent 600 -1 Lacute 600 -1 Lcaron 600 -1 Lcommaaccent " +
			"600 -1 Nacute 600 -1 Ncaron 600 -1 Ncommaaccent 600 -1 Ntilde 600 -1 Oacute 600 -1 Ocircumflex " +
			"600 -1 Odieresis 600 -1 Ograve 600 -1 Ohungarumlaut 600 -1 Omacron 600 -1 Otilde 600 -1 Racute 600 -1 Rcaron " +
			"600 -1 Rcommaaccent 600 -1 Sacute 600 -1 Scaron 600 -1 Scedilla 600 -1 Scommaaccent 600 -1 Tcaron " +
			"600 -1 Tcommaaccent 600 -1 Thorn 600 -1 Uacute 600 -1 Ucircumflex 600 -1 Udieresis 600 -1 Ugrave " +
			"600 -1 Uhungarumlaut 600 -1 Umacron 600 -1 Uogonek 600 -1 Uring 600 -1 Yacute 600 -1 Ydieresis 600 -1 Zacute " +
			"600 -1 Zcaron 600 -1 Zdotaccent 600 -1 aacute 600 -1 abreve 600 -1 acircumflex 600 -1 adieresis 600 -1 agrave " +
			"600 -1 amacron 600 -1 aogonek 600 -1 aring 600 -1 atilde 600 -1 brokenbar 600 -1 cacute 600 -1 ccaron " +
			"600 -1 ccedilla 600 -1 copyright 600 -1 dcaron 600 -1 dcroat 600 -1 degree 600 -1 divide 600 -1 eacute " +
			"600 -1 ecaron 600 -1 ecircumflex 600 -1 edieresis 600 -1 edotaccent 600 -1 egrave 600 -1 emacron " +
			"600 -1 eogonek 600 -1 eth 600 -1 gbreve 600 -1 gcommaaccent 600 -1 greaterequal 600 -1 iacute " +
			"600 -1 icircumflex 600 -1 idieresis 600 -1 igrave 600 -1 imacron 600 -1 iogonek 600 -1 kcommaaccent " +
			"600 -1 lacute 600 -1 lcaron 600 -1 lcommaaccent 600 -1 lessequal 600 -1 logicalnot 600 -1 lozenge 600 -1 minus " +
			"600 -1 mu 600 -1 multiply 600 -1 nacute 600 -1 ncaron 600 -1 ncommaaccent 600 -1 notequal 600 -1 ntilde " +
			"600 -1 oacute 600 -1 ocircumflex 600 -1 odieresis 600 -1 ograve 600 -1 ohungarumlaut 600 -1 omacron " +
			"600 -1 onehalf 600 -1 onequarter 600 -1 otilde 600 -1 partialdiff 600 -1 plusminus 600 -1 racute " +
			"600 -1 radical 600 -1 rcaron 600 -1 rcommaaccent 600 -1 registered 600 -1 sacute 600 -1 scaron 600 -1 scedilla " +
			"600 -1 scommaaccent 600 -1 summation 600 -1 tcaron 600 -1 tcommaaccent 600 -1 thorn 600 -1 threequarters " +
			"600 -1 trademark 600 -1 uacute 600 -1 ucircumflex 600 -1 udieresis 600 -1 ugrave 600 -1 uhungarumlaut " +
			"600 -1 umacron 600 -1 uogonek 600 -1 uring 600 -1 yacute 600 -1 ydieresis 600 -1 zacute 600 -1 zcaron " +
			"600 -1 zdotaccent ";

		private PDFFontMetrics courieroblique;
		public PDFFontMetrics CourierOblique
		{
			get
			{
				if (courieroblique == null)
					courieroblique = Build(CourierObliqueData);
				return courieroblique;
			}
		}
		private const string CourierObliqueData =
			"600 32 space 600 33 exclam 600 34 quotedbl 600 35 numbersign 600 36 dollar 600 37 percent 600 38 ampersand " +
			"600 39 quoteright 600 40 parenleft 600 41 parenright 600 42 asterisk 600 43 plus 600 44 comma 600 45 hyphen " +
			"600 46 period 600 47 slash 600 48 zero 600 49 one 600 50 two 600 51 three 600 52 four 600 53 five 600 54 six " +
			"600 55 seven 600 56 eight 600 57 nine 600 58 colon 600 59 semicolon 600 60 less 600 61 equal 600 62 greater " +
			"600 63 question 600 64 at 600 65 A 600 66 B 600 67 C 600 68 D 600 69 E 600 70 F 600 71 G 600 72 H 600 73 I " +
			"600 74 J 600 75 K 600 76 L 600 77 M 600 78 N 600 79 O 600 80 P 600 81 Q 600 82 R 600 83 S 600 84 T 600 85 U " +
			"600 86 V 600 87 W 600 88 X 600 89 Y 600 90 Z 600 91 bracketleft 600 92 backslash 600 93 bracketright " +
			"600 94 asciicircum 600 95 underscore 600 96 quoteleft 600 97 a 600 98 b 600 99 c 600 100 d 600 101 e 600 102 f " +
			"600 103 g 600 104 h 600 105 i 600 106 j 600 107 k 600 108 l 600 109 m 600 110 n 600 111 o 600 112 p 600 113 q " +
			"600 114 r 600 115 s 600 116 t 600 117 u 600 118 v 600 119 w 600 120 x 600 121 y 600 122 z 600 123 braceleft " +
			"600 124 bar 600 125 braceright 600 126 asciitilde 600 161 exclamdown 600 162 cent 600 163 sterling " +
			"600 164 fraction 600 165 yen 600 166 florin 600 167 section 600 168 currency 600 169 quotesingle " +
			"600 170 quotedblleft 600 171 guillemotleft 600 172 guilsinglleft 600 173 guilsinglright 600 174 fi 600 175 fl " +
			"600 177 endash 600 178 dagger 600 179 daggerdbl 600 180 periodcentered 600 182 paragraph 600 183 bullet " +
			"600 184 quotesinglbase 600 185 quotedblbase 600 186 quotedblright 600 187 guillemotright 600 188 ellipsis " +
			"600 189 perthousand 600 191 questiondown 600 193 grave 600 194 acute 600 195 circumflex 600 196 tilde " +
			"600 197 macron 600 198 breve 600 199 dotaccent 600 200 dieresis 600 202 ring 600 203 cedilla " +
			"600 205 hungarumlaut 600 206 ogonek 600 207 caron 600 208 emdash 600 225 AE 600 227 ordfeminine 600 232 Lslash " +
			"600 233 Oslash 600 234 OE 600 235 ordmasculine 600 241 ae 600 245 dotlessi 600 248 lslash 600 249 oslash " +
			"600 250 oe 600 251 germandbls 600 -1 Aacute 600 -1 Abreve 600 -1 Acircumflex 600 -1 Adieresis 600 -1 Agrave " +
			"600 -1 Amacron 600 -1 Aogonek 600 -1 Aring 600 -1 Atilde 600 -1 Cacute 600 -1 Ccaron 600 -1 Ccedilla " +
			"600 -1 Dcaron 600 -1 Dcroat 600 -1 Delta 600 -1 Eacute 600 -1 Ecaron 600 -1 Ecircumflex 600 -1 Edieresis " +
			"600 -1 Edotaccent 600 -1 Egrave 600 -1 Emacron 600 -1 Eogonek 600 -1 Eth 600 -1 Euro 600 -1 Gbreve " +
			"600 -1 Gcommaaccent 600 -1 Iacute 600 -1 Icircumflex 600 -1 Idieresis 600 -1 Idotaccent 600 -1 Igrave " +
			"600 -1 Imacron 600 -1 Iogonek 600 -1 Kcommaaccent 600 -1 Lacute 600 -1 Lcaron 600 -1 Lcommaaccent " +
			"600 -1 Nacute 600 -1 Ncaron 600 -1 Ncommaaccent 600 -1 Ntilde 600 -1 Oacute 600 -1 Ocircumflex " +
			"600 -1 Odieresis 600 -1 Ograve 600 -1 Ohungarumlaut 600 -1 Omacron 600 -1 Otilde 600 -1 Racute 600 -1 Rcaron " +
			"600 -1 Rcommaaccent 600 -1 Sacute 600 -1 Scaron 600 -1 Scedilla 600 -1 Scommaaccent 600 -1 Tcaron " +
			"600 -1 Tcommaaccent 600 -1 Thorn 600 -1 Uacute 600 -1 Ucircumflex 600 -1 Udieresis 600 -1 Ugrave " +
			"600 -1 Uhungarumlaut 600 -1 Umacron 600 -1 Uogonek 600 -1 Uring 600 -1 Yacute 600 -1 Ydieresis 600 -1 Zacute " +
			"600 -1 Zcaron 600 -1 Zdotaccent 600 -1 aacute 600 -1 abreve 600 -1 acircumflex 600 -1 adieresis 600 -1 agrave " +
			"600 -1 amacron 600 -1 aogonek 600 -1 aring 600 -1 atilde 600 -1 brokenbar 600 -1 cacute 600 -1 ccaron " +
			"600 -1 ccedilla 600 -1 copyright 600 -1 dcaron 600 -1 dcroat 600 -1 degree 600 -1 divide 600 -1 eacute " +
			"600 -1 ecaron 600 -1 ecircumflex 600 -1 edieresis 600 -1 edotaccent 600 -1 egrave 600 -1 emacron " +
			"600 -1 eogonek 600 -1 eth 600 -1 gbreve 600 -1 gcommaaccent 600 -1 greaterequal 600 -1 iacute " +
			"600 -1 icircumflex 600 -1 idieresis 600 -1 igrave 600 -1 imacron 600 -1 iogonek 600 -1 kcommaaccent " +
			"600 -1 lacute 600 -1 lcaron 600 -1 lcommaaccent 600 -1 lessequal 600 -1 logicalnot 600 -1 lozenge 600 -1 minus " +
			"600 -1 mu 600 -1 multiply 600 -1 nacute 600 -1 ncaron 600 -1 ncommaaccent 600 -1 notequal 600 -1 ntilde " +
			"600 -1 oacute 600 -1 ocircumflex 600 -1 odieresis 600 -1 ograve 600 -1 ohungarumlaut 600 -1 omacron " +
			"600 -1 onehalf 600 -1 onequarter 600 -1 otilde 600 -1 partialdiff 600 -1 plusminus 600 -1 racute " +
			"600 -1 radical 600 -1 rcaron 600 -1 rcommaaccent 600 -1 registered 600 -1 sacute 600 -1 scaron 600 -1 scedilla " +
			"600 -1 scommaaccent 600 -1 summation 600 -1 tcaron 600 -1 tcommaaccent 600 -1 thorn 600 -1 threequarters " +
			"600 -1 trademark 600 -1 uacute 600 -1 ucircumflex 600 -1 udieresis 600 -1 ugrave 600 -1 uhungarumlaut " +
			"600 -1 umacron 600 -1 uogonek 600 -1 uring 600 -1 yacute 600 -1 ydieresis 600 -1 zacute 600 -1 zcaron " +
			"600 -1 zdotaccent ";

		private PDFFontMetrics timesroman;
		public PDFFontMetrics TimesRoman
		{
			get
			{
				if (timesroman == null)
					timesroman = Build(TimesRomanData);
				return timesroman;
			}
		}
		private const string TimesRomanData =
			"250 32 space 333 33 exclam 408 34 quotedbl 500 35 numbersign 500 36 dollar 833 37 percent 778 38 ampersand " +
			"333 39 quoteright 333 40 parenleft 333 41 parenright 500 42 asterisk 564 43 plus 250 44 comma 333 45 hyphen " +
			"250 46 period 278 47 slash 500 48 zero 500 49 one 500 50 two 500 51 three 500 52 four 500 53 five 500 54 six " +
			"500 55 seven 500 56 eight 500 57 nine 278 58 colon 278 59 semicolon 564 60 less 564 61 equal 564 62 greater " +
			"444 63 question 921 64 at 722 65 A 667 66 B 667 67 C 722 68 D 611 69 E 556 70 F 722 71 G 722 72 H 333 73 I " +
			"389 74 J 722 75 K 611 76 L 889 77 M 722 78 N 722 79 O 556 80 P 722 81 Q 667 82 R 556 83 S 611 84 T 722 85 U " +
			"722 86 V 944 87 W 722 88 X 722 89 Y 611 90 Z 333 91 bracketleft 278 92 backslash 333 93 bracketright " +
			"469 94 asciicircum 500 95 underscore 333 96 quoteleft 444 97 a 500 98 b 444 99 c 500 100 d 444 101 e 333 102 f " +
			"500 103 g 500 104 h 278 105 i 278 106 j 500 107 k 278 108 l 778 109 m 500 110 n 500 111 o 500 112 p 500 113 q " +
			"333 114 r 389 115 s 278 116 t 500 117 u 500 118 v 722 119 w 500 120 x 500 121 y 444 122 z 480 123 braceleft " +
			"200 124 bar 480 125 braceright 541 126 asciitilde 333 161 exclamdown 500 162 cent 500 163 sterling " +
			"167 164 fraction 500 165 yen 500 166 florin 500 167 section 500 168 currency 180 169 quotesingle " +
			"444 170 quotedblleft 500 171 guillemotleft 333 172 guilsinglleft 333 173 guilsinglright 556 174 fi 556 175 fl " +
			"500 177 endash 500 178 dagger 500 179 daggerdbl 250 180 periodcentered 453 182 paragraph 350 183 bullet " +
			"333 184 quotesinglbase 444 185 quotedblbase 444 186 quotedblright 500 187 guillemotright 1000 188 ellipsis " +
			"1000 189 perthousand 444 191 questiondown 333 193 grave 333 194 acute 333 195 circumflex 333 196 tilde " +
			"333 197 macron 333 198 breve 333 199 dotaccent 333 200 dieresis 333 202 ring 333 203 cedilla " +
			"333 205 hungarumlaut 333 206 ogonek 333 207 caron 1000 208 emdash 889 225 AE 276 227 ordfeminine " +
			"611 232 Lslash 722 233 Oslash 889 234 OE 310 235 ordmasculine 667 241 ae 278 245 dotlessi 278 248 lslash " +
			"500 249 oslash 722 250 oe 500 251 germandbls 722 -1 Aacute 722 -1 Abreve 722 -1 Acircumflex 722 -1 Adieresis " +
			"722 -1 Agrave 722 -1 Amacron 722 -1 Aogonek 722 -1 Aring 722 -1 Atilde 667 -1 Cacute 667 -1 Ccaron " +
			"667 -1 Ccedilla 722 -1 Dcaron 722 -1 Dcroat 667 -1 Delta 611 -1 Eacute 611 -1 Ecaron 611 -1 Ecircumflex " +
			"611 -1 Edieresis 611 -1 Edotaccent 611 -1 Egrave 611 -1 Emacron 611 -1 Eogonek 722 -1 Eth 500 -1 Euro " +
			"722 -1 Gbreve 722 -1 Gcommaaccent 333 -1 Iacute 333 -1 Icircumflex 333 -1 Idieresis 333 -1 Idotaccent " +
			"333 -1 Igrave 333 -1 Imacron 333 -1 Iogonek 722 -1 Kcommaaccent 611 -1 Lacute 611 -1 Lcaron " +
			"611 -1 Lcommaaccent 722 -1 Nacute 722 -1 Ncaron 722 -1 Ncommaaccent 722 -1 Ntilde 722 -1 Oacute " +
			"722 -1 Ocircumflex 722 -1 Odieresis 722 -1 Ograve 722 -1 Ohungarumlaut 722 -1 Omacron 722 -1 Otilde " +
			"667 -1 Racute 667 -1 Rcaron 667 -1 Rcommaaccent 556 -1 Sacute 556 -1 Scaron 556 -1 Scedilla " +
			"556 -1 Scommaaccent 611 -1 Tcaron 611 -1 Tcommaaccent 556 -1 Thorn 722 -1 Uacute 722 -1 Ucircumflex " +
			"722 -1 Udieresis 722 -1 Ugrave 722 -1 Uhungarumlaut 722 -1 Umacron 722 -1 Uogonek 722 -1 Uring 722 -1 Yacute " +
			"722 -1 Ydieresis 611 -1 Zacute 611 -1 Zcaron 611 -1 Zdotaccent 444 -1 aacute 444 -1 abreve 444 -1 acircumflex " +
			"444 -1 adieresis 444 -1 agrave 444 -1 amacron 444 -1 aogonek 444 -1 aring 444 -1 atilde 200 -1 brokenbar " +
			"444 -1 cacute 444 -1 ccaron 444 -1 ccedilla 760 -1 copyright 608 -1 dcaron 500 -1 dcroat 400 -1 degree " +
			"564 -1 divide 444 -1 eacute 444 -1 ecaron 444 -1 ecircumflex 444 -1 edieresis 444 -1 edotaccent 444 -1 egrave " +
			"444 -1 emacron 444 -1 eogonek 500 -1 eth 500 -1 gbreve 500 -1 gcommaaccent 1000 -1 greaterequal 278 -1 iacute " +
			"278 -1 icircumflex 278 -1 idieresis 278 -1 igrave 278 -1 imacron 278 -1 iogonek 500 -1 kcommaaccent " +
			"278 -1 lacute 378 -1 lcaron 278 -1 lcommaaccent 1000 -1 lessequal 564 -1 logicalnot 574 -1 lozenge " +
			"564 -1 minus 500 -1 mu 564 -1 multiply 500 -1 nacute 500 -1 ncaron 500 -1 ncommaaccent 1000 -1 notequal " +
			"500 -1 ntilde 500 -1 oacute 500 -1 ocircumflex 500 -1 odieresis 500 -1 ograve 500 -1 ohungarumlaut " +
			"500 -1 omacron 750 -1 onehalf 750 -1 onequarter 500 -1 otilde 500 -1 partialdiff 564 -1 plusminus " +
			"333 -1 racute 722 -1 radical 333 -1 rcaron 333 -1 rcommaaccent 760 -1 registered 389 -1 sacute 389 -1 scaron " +
			"389 -1 scedilla 389 -1 scommaaccent 1000 -1 summation 389 -1 tcaron 278 -1 tcommaaccent 500 -1 thorn " +
			"750 -1 threequarters 980 -1 trademark 500 -1 uacute 500 -1 ucircumflex 500 -1 udieresis 500 -1 ugrave " +
			"500 -1 uhungarumlaut 500 -1 umacron 500 -1 uogonek 500 -1 uring 500 -1 yacute 500 -1 ydieresis 444 -1 zacute " +
			"444 -1 zcaron 444 -1 zdotaccent ";

		private PDFFontMetrics timesbold;
		public PDFFontMetrics TimesBold
		{
			get
			{
				if (timesbold == null)
					timesbold = Build(TimesBoldData);
				return timesbold;
			}
		}
		private const string TimesBoldData =
			"250 32 space 333 33 exclam 555 34 quotedbl 500 35 numbersign 500 36 dollar 1000 37 percent 833 38 ampersand " +
			"333 39 quoteright 333 40 parenleft 333 41 parenright 500 42 asterisk 570 43 plus 250 44 comma 333 45 hyphen " +
			"250 46 period 278 47 slash 500 48 zero 500 49 one 500 50 two 500 51 three 500 52 four 500 53 five 500 54 six " +
			"500 55 seven 500 56 eight 500 57 nine 333 58 colon 333 59 semicolon 570 60 less 570 61 equal 570 62 greater " +
			"500 63 question 930 64 at 722 65 A 667 66 B 722 67 C 722 68 D 667 69 E 611 70 F 778 71 G 778 72 H 389 73 I " +
			"500 74 J 778 75 K 667 76 L 944 77 M 722 78 N 778 79 O 611 80 P 778 81 Q 722 82 R 556 83 S 667 84 T 722 85 U " +
			"722 86 V 1000 87 W 722 88 X 722 89 Y 667 90 Z 333 91 bracketleft 278 92 backslash 333 93 bracketright " +
			"581 94 asciicircum 500 95 underscore 333 96 quoteleft 500 97 a 556 98 b 444 99 c 556 100 d 444 101 e 333 102 f " +
			"500 103 g 556 104 h 278 105 i 333 106 j 556 107 k 278 108 l 833 109 m 556 110 n 500 111 o 556 112 p 556 113 q " +
			"444 114 r 389 115 s 333 116 t 556 117 u 500 118 v 722 119 w 500 120 x 500 121 y 444 122 z 394 123 braceleft " +
			"220 124 bar 394 125 braceright 520 126 asciitilde 333 161 exclamdown 500 162 cent 500 163 sterling " +
			"167 164 fraction 500 165 yen 500 166 florin 500 167 section 500 168 currency 278 169 quotesingle " +
			"500 170 quotedblleft 500 171 guillemotleft 333 172 guilsinglleft 333 173 guilsinglright 556 174 fi 556 175 fl " +
			"500 177 endash 500 178 dagger 500 179 daggerdbl 250 180 periodcentered 540 182 paragraph 350 183 bullet " +
			"333 184 quotesinglbase 500 185 quotedblbase 500 186 quotedblright 500 187 guillemotright 1000 188 ellipsis " +
			"1000 189 perthousand 500 191 questiondown 333 193 grave 333 194 acute 333 195 circumflex 333 196 tilde " +
			"333 197 macron 333 198 breve 333 199 dotaccent 333 200 dieresis 333 202 ring 333 203 cedilla " +
			"333 205 hungarumlaut 333 206 ogonek 333 207 caron 1000 208 emdash 1000 225 AE 300 227 ordfeminine " +
			"667 232 Lslash 778 233 Oslash 1000 234 OE 330 235 ordmasculine 722 241 ae 278 245 dotlessi 278 248 lslash " +
			"500 249 oslash 722 250 oe 556 251 germandbls 722 -1 Aacute 722 -1 Abreve 722 -1 Acircumflex 722 -1 Adieresis " +
			"722 -1 Agrave 722 -1 Amacron 722 -1 Aogonek 722 -1 Aring 722 -1 Atilde 722 -1 Cacute 722 -1 Ccaron " +
			"722 -1 Ccedilla 722 -1 Dcaron 722 -1 Dcroat 667 -1 Delta 667 -1 Eacute 667 -1 Ecaron 667 -1 Ecircumflex " +
			"667 -1 Edieresis 667 -1 Edotaccent 667 -1 Egrave 667 -1 Emacron 667 -1 Eogonek 722 -1 Eth 500 -1 Euro " +
			"778 -1 Gbreve 778 -1 Gcommaaccent 389 -1 Iacute 389 -1 Icircumflex 389 -1 Idieresis 389 -1 Idotaccent " +
			"389 -1 Igrave 389 -1 Imacron 389 -1 Iogonek 778 -1 Kcommaaccent 667 -1 Lacute 667 -1 Lcaron " +
			"667 -1 Lcommaaccent 722 -1 Nacute 722 -1 Ncaron 722 -1 Ncommaaccent 722 -1 Ntilde 778 -1 Oacute " +
			"778 -1 Ocircumflex 778 -1 Odieresis 778 -1 Ograve 778 -1 Ohungarumlaut 778 -1 Omacron 778 -1 Otilde " +
			"722 -1 Racute 722 -1 Rcaron 722 -1 Rcommaaccent 556 -1 Sacute 556 -1 Scaron 556 -1 Scedilla " +
			"556 -1 Scommaaccent 667 -1 Tcaron 667 -1 Tcommaaccent 611 -1 Thorn 722 -1 Uacute 722 -1 Ucircumflex " +
			"722 -1 Udieresis 722 -1 Ugrave 722 -1 Uhungarumlaut 722 -1 Umacron 722 -1 Uogonek 722 -1 Uring 722 -1 Yacute " +
			"722 -1 Ydieresis 667 -1 Zacute 667 -1 Zcaron 667 -1 Zdotaccent 500 -1 aacute 500 -1 abreve 500 -1 acircumflex " +
			"500 -1 adieresis 500 -1 agrave 500 -1 amacron 500 -1 aogonek 500 -1 aring 500 -1 atilde 220 -1 brokenbar " +
			"444 -1 cacute 444 -1 ccaron 444 -1 ccedilla 747 -1 copyright 711 -1 dcaron 556 -1 dcroat 400 -1 degree " +
			"570 -1 divide 444 -1 eacute 444 -1 ecaron 444 -1 ecircumflex 444 -1 edieresis 444 -1 edotaccent 444 -1 egrave " +
			"444 -1 emacron 444 -1 eogonek 500 -1 eth 500 -1 gbreve 500 -1 gcommaaccent 1000 -1 greaterequal 278 -1 iacute " +
			"278 -1 icircumflex 278 -1 idieresis 278 -1 igrave 278 -1 imacron 278 -1 iogonek 556 -1 kcommaaccent " +
			"278 -1 lacute 425 -1 lcaron 278 -1 lcommaaccent 1000 -1 lessequal 570 -1 logicalnot 574 -1 lozenge " +
			"570 -1 minus 556 -1 mu 570 -1 multiply 556 -1 nacute 556 -1 ncaron 556 -1 ncommaaccent 1000 -1 notequal " +
			"556 -1 ntilde 500 -1 oacute 500 -1 ocircumflex 500 -1 odieresis 500 -1 ograve 500 -1 ohungarumlaut " +
			"500 -1 omacron 750 -1 onehalf 750 -1 onequarter 500 -1 otilde 500 -1 partialdiff 570 -1 plusminus " +
			"444 -1 racute 722 -1 radical 444 -1 rcaron 444 -1 rcommaaccent 747 -1 registered 389 -1 sacute 389 -1 scaron " +
			"389 -1 scedilla 389 -1 scommaaccent 1000 -1 summation 464 -1 tcaron 333 -1 tcommaaccent 556 -1 thorn " +
			"750 -1 threequarters 1000 -1 trademark 556 -1 uacute 556 -1 ucircumflex 556 -1 udieresis 556 -1 ugrave " +
			"556 -1 uhungarumlaut 556 -1 umacron 556 -1 uogonek 556 -1 uring 500 -1 yacute 500 -1 ydieresis 444 -1 zacute " +
			"444 -1 zcaron 444 -1 zdotaccent ";

		private PDFFontMetrics timesbolditalic;
		public PDFFontMetrics TimesBoldItalic
		{
			get
			{
				if (timesbolditalic == null)
					timesbolditalic = Build(TimesBoldItalicData);
				return timesbolditalic;
			}
		}
		private const string TimesBoldItalicData =
			"250 32 space 389 33 exclam 555 34 quotedbl 500 35 numbersign 500 36 dollar 833 37 percent 778 38 ampersand " +
			"333 39 quoteright 333 40 parenleft 333 41 parenright 500 42 asterisk 570 43 plus 250 44 comma 333 45 hyphen " +
			"250 46 period 278 47 slash 500 48 zero 500 49 one 500 50 two 500 51 three 500 52 four 500 53 five 500 54 six " +
			"500 55 seven 500 56 eight 500 57 nine 333 58 colon 333 59 semicolon 570 60 less 570 61 equal 570 62 greater " +
			"500 63 question 832 64 at 667 65 A 667 66 B 667 67 C 722 68 D 667 69 E 667 70 F 722 71 G 778 72 H 389 73 I " +
			"500 74 J 667 75 K 611 76 L 889 77 M 722 78 N 722 79 O 611 80 P 722 81 Q 667 82 R 556 83 S 611 84 T 722 85 U " +
			"667 86 V 889 87 W 667 88 X 611 89 Y 611 90 Z 333 91 bracketleft 278 92 backslash 333 93 bracketright " +
			"570 94 asciicircum 500 95 underscore 333 96 quoteleft 500 97 a 500 98 b 444 99 c 500 100 d 444 101 e 333 102 f " +
			"500 103 g 556 104 h 278 105 i 278 106 j 500 107 k 278 108 l 778 109 m 556 110 n 500 111 o 500 112 p 500 113 q " +
			"389 114 r 389 115 s 278 116 t 556 117 u 444 118 v 667 119 w 500 120 x 444 121 y 389 122 z 348 123 braceleft " +
			"220 124 bar 348 125 braceright 570 126 asciitilde 389 161 exclamdown 500 162 cent 500 163 sterling " +
			"167 164 fraction 500 165 yen 500 166 florin 500 167 section 500 168 currency 278 169 quotesingle " +
			"500 170 quotedblleft 500 171 guillemotleft 333 172 guilsinglleft 333 173 guilsinglright 556 174 fi 556 175 fl " +
			"500 177 endash 500 178 dagger 500 179 daggerdbl 250 180 periodcentered 500 182 paragraph 350 183 bullet " +
			"333 184 quotesinglbase 500 185 quotedblbase 500 186 quotedblright 500 187 guillemotright 1000 188 ellipsis " +
			"1000 189 perthousand 500 191 questiondown 333 193 grave 333 194 acute 333 195 circumflex 333 196 tilde " +
			"333 197 macron 333 198 breve 333 199 dotaccent 333 200 dieresis 333 202 ring 333 203 cedilla " +
			"333 205 hungarumlaut 333 206 ogonek 333 207 caron 1000 208 emdash 944 225 AE 266 227 ordfeminine " +
			"611 232 Lslash 722 233 Oslash 944 234 OE 300 235 ordmasculine 722 241 ae 278 245 dotlessi 278 248 lslash " +
			"500 249 oslash 722 250 oe 500 251 germandbls 667 -1 Aacute 667 -1 Abreve 667 -1 Acircumflex 667 -1 Adieresis " +
			"667 -1 Agrave 667 -1 Amacron 667 -1 Aogonek 667 -1 Aring 667 -1 Atilde 667 -1 Cacute 667 -1 Ccaron " +
			"667 -1 Ccedilla 722 -1 Dcaron 722 -1 Dcroat 667 -1 Delta 667 -1 Eacute 667 -1 Ecaron 667 -1 Ecircumflex " +
			"667 -1 Edieresis 667 -1 Edotaccent 667 -1 Egrave 667 -1 Emacron 667 -1 Eogonek 722 -1 Eth 500 -1 Euro " +
			"722 -1 Gbreve 722 -1 Gcommaaccent 389 -1 Iacute 389 -1 Icircumflex 389 -1 Idieresis 389 -1 Idotaccent " +
			"389 -1 Igrave 389 -1 Imacron 389 -1 Iogonek 667 -1 Kcommaaccent 611 -1 Lacute 611 -1 Lcaron " +
			"611 -1 Lcommaaccent 722 -1 Nacute 722 -1 Ncaron 722 -1 Ncommaaccent 722 -1 Ntilde 722 -1 Oacute " +
			"722 -1 Ocircumflex 722 -1 Odieresis 722 -1 Ograve 722 -1 Ohungarumlaut 722 -1 Omacron 722 -1 Otilde " +
			"667 -1 Racute 667 -1 Rcaron 667 -1 Rcommaaccent 556 -1 Sacute 556 -1 Scaron 556 -1 Scedilla " +
			"556 -1 Scommaaccent 611 -1 Tcaron 611 -1 Tcommaaccent 611 -1 Thorn 722 -1 Uacute 722 -1 Ucircumflex " +
			"722 -1 Udieresis 722 -1 Ugrave 722 -1 Uhungarumlaut 722 -1 Umacron 722 -1 Uogonek 722 -1 Uring 611 -1 Yacute " +
			"611 -1 Ydieresis 611 -1 Zacute 611 -1 Zcaron 611 -1 Zdotaccent 500 -1 aacute 500 -1 abreve 500 -1 acircumflex " +
			"500 -1 adieresis 500 -1 agrave 500 -1 amacron 500 -1 aogonek 500 -1 aring 500 -1 atilde 220 -1 brokenbar " +
			"444 -1 cacute 444 -1 ccaron 444 -1 ccedilla 747 -1 copyright 626 -1 dcaron 500 -1 dcroat 400 -1 degree " +
			"570 -1 divide 444 -1 eacute 444 -1 ecaron 444 -1 ecircumflex 444 -1 edieresis 444 -1 edotaccent 444 -1 egrave " +
			"444 -1 emacron 444 -1 eogonek 500 -1 eth 500 -1 gbreve 500 -1 gcommaaccent 1000 -1 greaterequal 278 -1 iacute " +
			"278 -1 icircumflex 278 -1 idieresis 278 -1 igrave 278 -1 imacron 278 -1 iogonek 500 -1 kcommaaccent " +
			"278 -1 lacute 406 -1 lcaron 278 -1 lcommaaccent 1000 -1 lessequal 606 -1 logicalnot 574 -1 lozenge " +
			"606 -1 minus 576 -1 mu 570 -1 multiply 556 -1 nacute 556 -1 ncaron 556 -1 ncommaaccent 1000 -1 notequal " +
			"556 -1 ntilde 500 -1 oacute 500 -1 ocircumflex 500 -1 odieresis 500 -1 ograve 500 -1 ohungarumlaut " +
			"500 -1 omacron 750 -1 onehalf 750 -1 onequarter 500 -1 otilde 500 -1 partialdiff 570 -1 plusminus " +
			"389 -1 racute 722 -1 radical 389 -1 rcaron 389 -1 rcommaaccent 747 -1 registered 389 -1 sacute 389 -1 scaron " +
			"389 -1 scedilla 389 -1 scommaaccent 1000 -1 summation 387 -1 tcaron 278 -1 tcommaaccent 500 -1 thorn " +
			"750 -1 threequarters 1000 -1 trademark 556 -1 uacute 556 -1 ucircumflex 556 -1 udieresis 556 -1 ugrave " +
			"556 -1 uhungarumlaut 556 -1 umacron 556 -1 uogonek 556 -1 uring 444 -1 yacute 444 -1 ydieresis 389 -1 zacute " +
			"389 -1 zcaron 389 -1 zdotaccent ";

		private PDFFontMetrics zapfdingbats;
		public PDFFontMetrics ZapfDingbats
		{
			get
			{
				if (zapfdingbats == null)
					zapfdingbats = Build(ZapfDingbatsData);
				return zapfdingbats;
			}
		}
		private const string ZapfDingbatsData =
			"278 32 space 974 33 a1 961 34 a2 974 35 a202 980 36 a3 719 37 a4 789 38 a5 790 39 a119 791 40 a118 690 41 a117 " +
			"960 42 a11 939 43 a12 549 44 a13 855 45 a14 911 46 a15 933 47 a16 911 48 a105 945 49 a17 974 50 a18 755 51 a19 " +
			"846 52 a20 762 53 a21 761 54 a22 571 55 a23 677 56 a24 763 57 a25 760 58 a26 759 59 a27 754 60 a28 494 61 a6 " +
			"552 62 a7 537 63 a8 577 64 a9 692 65 a10 786 66 a29 788 67 a30 788 68 a31 790 69 a32 793 70 a33 794 71 a34 " +
			"816 72 a35 823 73 a36 789 74 a37 841 75 a38 823 76 a39 833 77 a40 816 78 a41 831 79 a42 923 80 a43 744 81 a44 " +
			"723 82 a45 749 83 a46 790 84 a47 792 85 a48 695 86 a49 776 87 a50 768 88 a51 792 89 a52 759 90 a53 707 91 a54 " +
			"708 92 a55 682 93 a56 701 94 a57 826 95 a58 815 96 a59 789 97 a60 789 98 a61 707 99 a62 687 100 a63 " +
			"696 101 a64 689 102 a65 786 103 a66 787 104 a67 713 105 a68 791 106 a69 785 107 a70 791 108 a71 873 109 a72 " +
			"761 110 a73 762 111 a74 762 112 a203 759 113 a75 759 114 a204 892 115 a76 892 116 a77 788 117 a78 784 118 a79 " +
			"438 119 a81 138 120 a82 277 121 a83 415 122 a84 392 123 a97 392 124 a98 668 125 a99 668 126 a100 390 128 a89 " +
			"390 129 a90 317 130 a93 317 131 a94 276 132 a91 276 133 a92 509 134 a205 509 135 a85 410 136 a206 410 137 a86 " +
			"234 138 a87 234 139 a88 334 140 a95 334 141 a96 732 161 a101 544 162 a102 544 163 a103 910 164 a104 " +
			"667 165 a106 760 166 a107 760 167 a108 776 168 a112 595 169 a111 694 170 a110 626 171 a109 788 172 a120 " +
			"788 173 a121 788 174 a122 788 175 a123 788 176 a124 788 177 a125 788 178 a126 788 179 a127 788 180 a128 " +
			"788 181 a129 788 182 a130 788 183 a131 788 184 a132 788 185 a133 788 186 a134 788 187 a135 788 188 a136 " +
			"788 189 a137 788 190 a138 788 191 a139 788 192 a140 788 193 a141 788 194 a142 788 195 a143 788 196 a144 " +
			"788 197 a145 788 198 a146 788 199 a147 788 200 a148 788 201 a149 788 202 a150 788 203 a151 788 204 a152 " +
			"788 205 a153 788 206 a154 788 207 a155 788 208 a156 788 209 a157 788 210 a158 788 211 a159 894 212 a160 " +
			"838 213 a161 1016 214 a163 458 215 a164 748 216 a196 924 217 a165 748 218 a192 918 219 a166 927 220 a167 " +
			"928 221 a168 928 222 a169 834 223 a170 873 224 a171 828 225 a172 924 226 a173 924 227 a162 917 228 a174 " +
			"930 229 a175 931 230 a176 463 231 a177 883 232 a178 836 233 a179 836 234 a193 867 235 a180 867 236 a199 " +
			"696 237 a181 696 238 a200 874 239 a182 874 241 a201 760 242 a183 946 243 a184 771 244 a197 865 245 a185 " +
			"771 246 a194 888 247 a198 967 248 a186 888 249 a195 831 250 a187 873 251 a188 927 252 a189 970 253 a190 " +
			"918 254 a191 278 -1 .notdef ";

		private PDFFontMetrics helvetica;
		private PDFFontMetrics courier;
		private PDFFontMetrics courierboldoblique;
		private PDFFontMetrics symbol;
		// Times-Italic's table, filled by TimesItalic (010 FontMetricsProvider.cs)
		private PDFFontMetrics metrics;

		private static PDFFontMetrics Build(string data)
		{
			PDFFontMetrics metrics = new PDFFontMetrics();
			string[] parts = data.Split(new char[] { ' ' }, System.StringSplitOptions.RemoveEmptyEntries);
			for (int i = 0; i + 2 < parts.Length; i += 3)
				metrics.Add(PDFUtils.IntParseFast(parts[i]), PDFUtils.IntParseFast(parts[i + 1]), "/" + parts[i + 2]);
			return metrics;
		}
	}
}
