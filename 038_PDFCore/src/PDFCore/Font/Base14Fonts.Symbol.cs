
/*
 * Supplies glyph metrics for the standard Symbol font as a PDFFontMetrics table that is built on
 * first use and then cached. On its first read, the Symbol getter fills the table with one Add
 * call per glyph, each passing a width, a character code and a glyph name. It stores the table in
 * the symbol field, so later reads return that same object. The entries cover codes 32 to 126 and
 * 160 to 254, plus one entry with code -1.
 */
namespace PDFCore.Font
{
    /// <summary>
    /// Contains the Information about the fonts built into a PDF.
    /// </summary>
    internal partial class Base14Fonts
    {
        /// <summary>
        /// Gets font metrics for the Symbol font.
        /// </summary>
        public PDFFontMetrics Symbol 
        {
            // The table is built inside the getter, so its 190 Add calls run only when Symbol is
            // read; a Base14Fonts instance whose Symbol is never read never builds it.
            get
            {
                // Once the field is set it is returned unchanged, so every reader after the first
                // shares one PDFFontMetrics instance and sees any change another reader makes to
                // it.
                if (symbol != null)
                    return symbol;

                symbol = new PDFFontMetrics();
                // Argument order is width, code, name. The second value is the byte that selects
                // the glyph and follows ASCII positions here (32 space, 48 zero). The first value
                // is the advance width in PDF's 1000-unit glyph space, so with width × size ÷ 1000
                // this 250 space is 3 points wide at 12 points.
                symbol.Add(250,32,"/space");
                symbol.Add(333,33,"/exclam");
                symbol.Add(713,34,"/universal");
                symbol.Add(500,35,"/numbersign");
                symbol.Add(549,36,"/existential");
                symbol.Add(833,37,"/percent");
                symbol.Add(778,38,"/ampersand");
                symbol.Add(439,39,"/suchthat");
                symbol.Add(333,40,"/parenleft");
                symbol.Add(333,41,"/parenright");
                symbol.Add(500,42,"/asteriskmath");
                symbol.Add(549,43,"/plus");
                symbol.Add(250,44,"/comma");
                symbol.Add(549,45,"/minus");
                symbol.Add(250,46,"/period");
                symbol.Add(278,47,"/slash");
                symbol.Add(500,48,"/zero");
                symbol.Add(500,49,"/one");
                symbol.Add(500,50,"/two");
                symbol.Add(500,51,"/three");
                symbol.Add(500,52,"/four");
                symbol.Add(500,53,"/five");
                symbol.Add(500,54,"/six");
                symbol.Add(500,55,"/seven");
                symbol.Add(500,56,"/eight");
                symbol.Add(500,57,"/nine");
                symbol.Add(278,58,"/colon");
                symbol.Add(278,59,"/semicolon");
                symbol.Add(549,60,"/less");
                symbol.Add(549,61,"/equal");
                symbol.Add(549,62,"/greater");
                symbol.Add(444,63,"/question");
                symbol.Add(549,64,"/congruent");
                // From 65 onward, the uppercase ASCII slots hold Greek capitals placed by sound or
                // shape rather than alphabet order; for example, 67 is Chi and 70 is Phi, where
                // ASCII has C and F.
                symbol.Add(722,65,"/Alpha");
                symbol.Add(667,66,"/Beta");
                symbol.Add(722,67,"/Chi");
                symbol.Add(612,68,"/Delta");
                symbol.Add(611,69,"/Epsilon");
                symbol.Add(763,70,"/Phi");
                symbol.Add(603,71,"/Gamma");
                symbol.Add(722,72,"/Eta");
                symbol.Add(333,73,"/Iota");
                // Some slots hold variant forms: 74 is theta1 and 86 is sigma1, where ASCII has J
                // and V.
                symbol.Add(631,74,"/theta1");
                symbol.Add(722,75,"/Kappa");
                symbol.Add(686,76,"/Lambda");
                symbol.Add(889,77,"/Mu");
                symbol.Add(722,78,"/Nu");
                symbol.Add(722,79,"/Omicron");
                symbol.Add(768,80,"/Pi");
                symbol.Add(741,81,"/Theta");
                symbol.Add(556,82,"/Rho");
                symbol.Add(592,83,"/Sigma");
                symbol.Add(611,84,"/Tau");
                symbol.Add(690,85,"/Upsilon");
                symbol.Add(439,86,"/sigma1");
                symbol.Add(768,87,"/Omega");
                symbol.Add(645,88,"/Xi");
                symbol.Add(795,89,"/Psi");
                symbol.Add(611,90,"/Zeta");
                symbol.Add(333,91,"/bracketleft");
                // Code 92, the ASCII backslash position, holds the therefore sign at 863, much
                // wider than the 333 brackets on either side of it.
                symbol.Add(863,92,"/therefore");
                symbol.Add(333,93,"/bracketright");
                symbol.Add(658,94,"/perpendicular");
                symbol.Add(500,95,"/underscore");
                symbol.Add(500,96,"/radicalex");
                symbol.Add(631,97,"/alpha");
                symbol.Add(549,98,"/beta");
                symbol.Add(549,99,"/chi");
                symbol.Add(494,100,"/delta");
                symbol.Add(439,101,"/epsilon");
                symbol.Add(521,102,"/phi");
                symbol.Add(411,103,"/gamma");
                symbol.Add(603,104,"/eta");
                symbol.Add(329,105,"/iota");
                symbol.Add(603,106,"/phi1");
                symbol.Add(549,107,"/kappa");
                symbol.Add(549,108,"/lambda");
                symbol.Add(576,109,"/mu");
                symbol.Add(521,110,"/nu");
                symbol.Add(549,111,"/omicron");
                symbol.Add(549,112,"/pi");
                symbol.Add(521,113,"/theta");
                symbol.Add(549,114,"/rho");
                symbol.Add(603,115,"/sigma");
                symbol.Add(439,116,"/tau");
                symbol.Add(576,117,"/upsilon");
                symbol.Add(713,118,"/omega1");
                symbol.Add(686,119,"/omega");
                symbol.Add(493,120,"/xi");
                symbol.Add(686,121,"/psi");
                symbol.Add(494,122,"/zeta");
                symbol.Add(480,123,"/braceleft");
                symbol.Add(200,124,"/bar");
                symbol.Add(480,125,"/braceright");
                symbol.Add(549,126,"/similar");
                // Codes 127 to 159 get no entries, so the table jumps from 126 straight to 160,
                // where the upper half of the byte range begins with the Euro sign.
                symbol.Add(750,160,"/Euro");
                symbol.Add(620,161,"/Upsilon1");
                symbol.Add(247,162,"/minute");
                symbol.Add(549,163,"/lessequal");
                symbol.Add(167,164,"/fraction");
                symbol.Add(713,165,"/infinity");
                symbol.Add(500,166,"/florin");
                symbol.Add(753,167,"/club");
                symbol.Add(753,168,"/diamond");
                symbol.Add(753,169,"/heart");
                symbol.Add(753,170,"/spade");
                // Arrow widths pair by direction: the horizontal arrows at 172 and 174 are 987 and
                // the vertical ones at 173 and 175 are 603. The two-headed arrow at 171 is widest
                // at 1042, a width shared with the double arrow at 219.
                symbol.Add(1042,171,"/arrowboth");
                symbol.Add(987,172,"/arrowleft");
                symbol.Add(603,173,"/arrowup");
                symbol.Add(987,174,"/arrowright");
                symbol.Add(603,175,"/arrowdown");
                symbol.Add(400,176,"/degree");
                symbol.Add(549,177,"/plusminus");
                symbol.Add(411,178,"/second");
                symbol.Add(549,179,"/greaterequal");
                symbol.Add(549,180,"/multiply");
                symbol.Add(713,181,"/proportional");
                symbol.Add(494,182,"/partialdiff");
                symbol.Add(460,183,"/bullet");
                symbol.Add(549,184,"/divide");
                symbol.Add(549,185,"/notequal");
                symbol.Add(549,186,"/equivalence");
                symbol.Add(549,187,"/approxequal");
                // Ellipsis here and the horizontal arrow extender at 190 are the only entries
                // exactly 1000 wide, the full width of the 1000-unit space.
                symbol.Add(1000,188,"/ellipsis");
                symbol.Add(603,189,"/arrowvertex");
                symbol.Add(1000,190,"/arrowhorizex");
                symbol.Add(658,191,"/carriagereturn");
                symbol.Add(823,192,"/aleph");
                symbol.Add(686,193,"/Ifraktur");
                symbol.Add(795,194,"/Rfraktur");
                symbol.Add(987,195,"/weierstrass");
                symbol.Add(768,196,"/circlemultiply");
                symbol.Add(768,197,"/circleplus");
                symbol.Add(823,198,"/emptyset");
                symbol.Add(768,199,"/intersection");
                symbol.Add(768,200,"/union");
                symbol.Add(713,201,"/properbaseset");
                symbol.Add(713,202,"/reflexbaseset");
                symbol.Add(713,203,"/notsubset");
                symbol.Add(713,204,"/propersubset");
                symbol.Add(713,205,"/reflexsubset");
                symbol.Add(713,206,"/element");
                symbol.Add(713,207,"/notelement");
                symbol.Add(768,208,"/angle");
                symbol.Add(713,209,"/gradient");
                symbol.Add(790,210,"/registerserif");
                symbol.Add(790,211,"/copyrightserif");
                symbol.Add(890,212,"/trademarkserif");
                symbol.Add(823,213,"/product");
                symbol.Add(549,214,"/radical");
                symbol.Add(250,215,"/dotmath");
                symbol.Add(713,216,"/logicalnot");
                symbol.Add(603,217,"/logicaland");
                symbol.Add(603,218,"/logicalor");
                symbol.Add(1042,219,"/arrowdblboth");
                symbol.Add(987,220,"/arrowdblleft");
                symbol.Add(603,221,"/arrowdblup");
                symbol.Add(987,222,"/arrowdblright");
                symbol.Add(603,223,"/arrowdbldown");
                symbol.Add(494,224,"/lozenge");
                symbol.Add(329,225,"/angleleft");
                symbol.Add(790,226,"/registersans");
                symbol.Add(790,227,"/copyrightsans");
                symbol.Add(786,228,"/trademarksans");
                symbol.Add(713,229,"/summation");
                // Codes 230 to 254 are pieces for building tall delimiters: top, extender and
                // bottom parts, plus a mid part for braces. Each set shares one width (384 for
                // parentheses and brackets, 494 for braces), so pieces stacked on top of each
                // other line up.
                symbol.Add(384,230,"/parenlefttp");
                symbol.Add(384,231,"/parenleftex");
                symbol.Add(384,232,"/parenleftbt");
                symbol.Add(384,233,"/bracketlefttp");
                symbol.Add(384,234,"/bracketleftex");
                symbol.Add(384,235,"/bracketleftbt");
                symbol.Add(494,236,"/bracelefttp");
                symbol.Add(494,237,"/braceleftmid");
                symbol.Add(494,238,"/braceleftbt");
                symbol.Add(494,239,"/braceex");
                // Code 240 has no entry, so the left and right delimiter pieces sit on either side
                // of a gap. The integral at 242 is 274 wide, far narrower than its 686 top,
                // extender and bottom pieces at 243 to 245.
                symbol.Add(329,241,"/angleright");
                symbol.Add(274,242,"/integral");
                symbol.Add(686,243,"/integraltp");
                symbol.Add(686,244,"/integralex");
                symbol.Add(686,245,"/integralbt");
                symbol.Add(384,246,"/parenrighttp");
                symbol.Add(384,247,"/parenrightex");
                symbol.Add(384,248,"/parenrightbt");
                symbol.Add(384,249,"/bracketrighttp");
                symbol.Add(384,250,"/bracketrightex");
                symbol.Add(384,251,"/bracketrightbt");
                symbol.Add(494,252,"/bracerighttp");
                symbol.Add(494,253,"/bracerightmid");
                symbol.Add(494,254,"/bracerightbt");
                // This entry has code -1, outside the 0 to 255 range used by the other 189
                // entries, so no byte value equals it; it adds a width and a name without a code
                // slot.
                symbol.Add(790,-1,"/apple");

                // The return comes after every Add call, so the first reader receives the complete
                // 190-entry table rather than a partly filled one.
                return symbol;
            }
        }
    }
}
