/*
 * Supplies a PDF font's metrics and descriptive properties: glyph widths, average and space
 * widths, heights, bold and italic flags, base-14 detection, embedded font file lookup and CSS
 * strings for HTML output. Most members read the font dictionary and its /FontDescriptor. A Type0
 * composite font forwards most queries to its descendant CIDFont, which is loaded on first use
 * from /DescendantFonts and cached in descendantfont. Width lookups fall through a chain: the
 * /Widths array indexed from /FirstChar, then base-14 metrics, then /MissingWidth, then an
 * embedded TrueType program. CID fonts instead use a table parsed once from /W, with /DW as the
 * fallback. Costly base-14 averages are cached per instance in fields where 0 means not yet
 * computed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using PDFCore.Rendering;
using Bytescout.PDFViewer;
using System.Globalization;
using PDFCore.Utils;
using System.Drawing.Text;
using System.Runtime.InteropServices;
using System.Drawing;
using System.IO;
using System.Collections;

namespace PDFCore.Font
{
    internal partial class PDFFont : PDFObject
    {
        public bool trycid;

        #region Support Methods
        public string getHTMLFontName()
        {
            // A missing /BaseFont leaves n empty, so none of the names below match and the method
            // returns Times. When present, the value carries its leading slash, which Substring(1)
            // removes.
            string name = Dictionary["/BaseFont"];
            string n="";
            string s="";

            if(name!=null)
            {
                n=name.Substring(1);
            }

            // Matching works on lowercase substrings, so subset prefixes and style suffixes do not
            // matter. For example, /ABCDEF+TimesNewRoman-Bold becomes abcdef+timesnewroman-bold,
            // which contains times and new and maps to Times New Roman.
            name = n.ToLower();
            // The branches are tested in this order and the first match wins, so a name containing
            // both times and arial maps to a Times family.
            if (name.Contains("times"))
            {
                if (name.Contains("new"))
                {
                    s += "Times New Roman";
                }
                else
                {
                    s += "Times";
                }
            }
            else if (name.Contains("arial"))
            {
                // Narrow is checked before black, so a name containing both becomes Arial Narrow.
                if (name.Contains("narrow"))
                {
                    s += "Arial Narrow";
                }
                else if (name.Contains("black"))
                {
                    s += "Arial Black";
                }
                else
                {
                    s += "Arial";
                }
            }
            else if (name.Contains("helvetica"))
            {
                s += "Helvetica";
            }
            else if (name.Contains("verdana"))
            {
                s += "Verdana";
            }
            else if (name.Contains("courier"))
            {
                if (name.Contains("new"))
                {
                    s += "Courier New";
                }
                else
                {
                    s += "Courier";
                }
            }
            else if (name.Contains("avant") && name.Contains("garde"))
            {
                s = "Avantgarde";
            }
            else if (name.Contains("lucida"))
            {
                // A Lucida name that has neither sans plus typewriter nor console leaves s empty,
                // so the caller gets an empty family name instead of the Times default.
                if (name.Contains("sans") && name.Contains("typewriter"))
                {
                    s += "Lucida Sans Typewriter";
                }
                else if (name.Contains("console"))
                {
                    s = "Lucida Console";
                }
            }
            else if (name.Contains("symbol"))
            {
                s += "Symbol";
            }
            else if (name.Contains("dingbats"))
            {
                // Any name containing dingbats, such as ZapfDingbats, is mapped to the Webdings
                // family.
                s += "Webdings";
            }
            else if (name.Contains("tahoma"))
            {
                s += "Tahoma";
            }
            else
            {
                // Every unrecognised name falls back to Times.
                s += "Times";
            }

            return s;
        }

        public string getHTMLFontCSS()
        {
            // Wraps the mapped family in a CSS declaration such as font-family:'Courier New';. The
            // quotes keep multi-word names intact.
            return "font-family:'" + getHTMLFontName() + "';";
        }
        /// <summary>
        /// A Type0 font takes the name from its descendant through the lazily loading
        /// DescendantFont property. Other types return the raw /BaseFont value, leading slash
        /// included, or null when it is absent.
        /// </summary>
        public string BaseFont
        {
            get
            {
                if (Type == FontType.Type0)
                {
                    return DescendantFont.BaseFont;
                }

                return Dictionary["/BaseFont"];
            }
        }
        /// <summary>
        /// Returns an empty string rather than a normal style, so the result can always be appended
        /// to a style attribute. getFontWeightCSS below works the same way for bold.
        /// </summary>
        public string getFontStyleCSS()
        {
            if(isItalic)
            {
                return "font-style:italic;";
            }
            return "";
        }
        public string getFontWeightCSS()
        {
             if(isBold)
            {
                return "font-weight:bold;";
            }
            return "";
        }

        /// <summary>
        /// Unlike BaseFont, this normalises base-14 names through Base14Fonts.getFontName. A Type0
        /// font without /DescendantFonts answers Times-Roman instead of delegating.
        /// </summary>
        public string BaseFontName {
            get {
                if (Type == FontType.Type0)
                {
                    // The descendant is loaded at most once. Every Type0 branch in this class
                    // repeats this null check, so whichever member runs first performs the load
                    // and later members reuse descendantfont.
                    if (descendantfont == null)
                    {
                        if (Dictionary["/DescendantFonts"] != null)
                        {
                            getDescendant(Dictionary["/DescendantFonts"]);
                        }
                        else
                        {
                            return "Times-Roman";
                        }
                    }
                    return descendantfont.BaseFontName;
                }

                if (Dictionary["/BaseFont"] != null)
                {
                    if (m_Base14Fonts.isBase14Font(Dictionary["/BaseFont"]))
                    {
                        return m_Base14Fonts.getFontName(Dictionary["/BaseFont"]);
                    }
                    else
                    {
                        return Dictionary["/BaseFont"];
                    }
                }
                else
                {
                    return null;
                }
            }
        }
        /// <summary>
        /// A font counts as base 14 only when its /BaseFont is a standard name and getFontFileID
        /// finds no FontFile, FontFile2 or FontFile3. An embedded Helvetica therefore reports
        /// false.
        /// </summary>
        public bool isBase14Font
        {
            get {
                if (Type == FontType.Type0)
                {
                    if (descendantfont == null)
                    {
                        if (Dictionary["/DescendantFonts"] != null)
                        {
                            getDescendant(Dictionary["/DescendantFonts"]);
                        }
                        else
                        {
                            return false;
                        }
                    }
                    return descendantfont.isBase14Font;
                }
        
                return (Dictionary["/BaseFont"] != null) && m_Base14Fonts.isBase14Font(Dictionary["/BaseFont"]) && (getFontFileID()==-1);
            }
        }
        /// <summary>
        /// True only for a font whose /CIDSystemInfo has Registry (Adobe), Ordering (Identity), and
        /// a /Supplement that is present and not 0. Type0 fonts ask their descendant.
        /// </summary>
        public bool shift29
        {
            get {
                if (Type == FontType.Type0)
                {
                    if (descendantfont == null)
                    {
                        if (Dictionary["/DescendantFonts"] != null)
                        {
                            getDescendant(Dictionary["/DescendantFonts"]);
                        }
                        else
                        {
                            return false;
                        }
                    }
                    return descendantfont.shift29;
                }

                if (Dictionary["/CIDSystemInfo"] != null)
                {
                    PDFDictionary info = new PDFDictionary(Dictionary["/CIDSystemInfo"]);
                    // The comparisons are made against the literal-string text including its
                    // parentheses, so (Adobe) matches while any other spelling of the same string
                    // does not.
                    return (info["/Registry"] == "(Adobe)") && (info["/Ordering"] == "(Identity)") && (info["/Supplement"] != null && info["/Supplement"] != "0");
                }
                else
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Reads the integer /Flags bit set from the font descriptor, delegating to the descendant
        /// for Type0 fonts. A missing descriptor, a missing entry or a Type0 font without
        /// descendants gives 0.
        /// </summary>
        private int getFontFlags()
        {
            if (Type == FontType.Type0)
            {
                if (descendantfont == null)
                {
                    if (Dictionary["/DescendantFonts"] != null)
                    {
                        getDescendant(Dictionary["/DescendantFonts"]);
                    }
                    else
                    {
                        return 0;
                    }
                }

                return descendantfont.getFontFlags();
            }

            if (fontdescriptor != null && fontdescriptor["/Flags"]!=null)
            {
                return PDFUtils.IntParseFast(fontdescriptor["/Flags"]);    
            }
            return 0;
        }

        /// <summary>
        /// Returns the object number of the embedded font program, or -1 when there is none.
        /// isBase14Font relies on this -1 to tell standard fonts from embedded ones.
        /// </summary>
        public int getFontFileID()
        {
            if (Type == FontType.Type0)
            {
                if (descendantfont == null)
                {
                    if (Dictionary["/DescendantFonts"] != null)
                    {
                        getDescendant(Dictionary["/DescendantFonts"]);
                    }
                    else
                    {
                        return -1;
                    }
                }

                return descendantfont.getFontFileID();
            }

            if (fontdescriptor == null)
            {
                return -1;
            }

            // actually - there should be only one of FontFile, FontFile2 and FontFile3
            // and we have to choose the one which is not null
            string strFontFileId = fontdescriptor["/FontFile"];

            // The keys are probed in the order FontFile, FontFile2, FontFile3, and the first one
            // present is used.
            if (strFontFileId == null)
            {
                strFontFileId = fontdescriptor["/FontFile2"];
            }

            if (strFontFileId == null)
            {
                strFontFileId = fontdescriptor["/FontFile3"];
            }

            if (strFontFileId != null)
            {
                // The value is an indirect reference such as 12 0 R. Only the object number, 12
                // here, is parsed, and the generation number is dropped.
                strFontFileId = strFontFileId.Trim().Split(' ')[0];
                return PDFUtils.IntParseFast(strFontFileId);
            }

            return -1;
        }

        /// <summary>
        /// Looks up the object numbered by getFontFileID and returns the bytes that
        /// PDFObjectDecoder.ByteDecoder produces for it.
        /// </summary>
        public byte[] getFontFile()
        {
            PDFObject obj = doc.getObjectFromID(getFontFileID());
            return PDFObjectDecoder.ByteDecoder(obj, doc);
        }

        /// <summary>
        /// Maps character codes to replacement glyphs. getWidth measures an entry only when its
        /// value is a string or a byte array; any other type leaves the width unknown.
        /// </summary>
        public Hashtable Differences
        {
            get { return differences; }
        }

        public Hashtable DifferencesNames
        {
            get { return differencesnames; }
        }

        public Hashtable CharSet
        {
            get { return charset; }
        }

        internal PDFDictionary FontDescriptor
        {
            get { return fontdescriptor; }
        }

        public int FirstChar
        {
            get { return firstchar; }
        }


        /// <summary>
        /// Recomputed on every read through getSpaceWidth, unlike AverageWidth, which caches.
        /// </summary>
        public double SpaceWidth
        {
            get { return getSpaceWidth(); }            
        }


        /// <summary>
        /// Bold is inferred only from the substring bold in /BaseFont, ignoring case; the
        /// descriptor /Flags are not consulted. The descendant is asked only when /BaseFont is
        /// absent and the font is Type0.
        /// </summary>
        public bool isBold {

            get {
                if (Dictionary["/BaseFont"] == null)
                {
                    if (Type == FontType.Type0)
                    {
                        if (descendantfont == null)
                        {
                            if (Dictionary["/DescendantFonts"] != null)
                            {
                                getDescendant(Dictionary["/DescendantFonts"]);
                            }
                            else
                            {
                                return false;
                            }
                        }

                        return descendantfont.isBold;
                    }
                   
                    return false;
                }
                string t = Dictionary["/BaseFont"].ToLower();
                if (t.IndexOf("bold") > -1)
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Both italic and oblique in /BaseFont count, so Helvetica-Oblique reports true.
        /// </summary>
        public bool isItalic {
            get {
                if (Dictionary["/BaseFont"] == null)
                {
                    if (Type == FontType.Type0)
                    {
                        if (descendantfont == null)
                        {
                            if (Dictionary["/DescendantFonts"] != null)
                            {
                                getDescendant(Dictionary["/DescendantFonts"]);
                            }
                            else
                            {
                                return false;
                            }
                        }

                        return descendantfont.isItalic;
                    }
                   
                    return false;
                }
        
                if ((Dictionary["/BaseFont"].ToLower().IndexOf("italic") > -1) || (Dictionary["/BaseFont"].ToLower().IndexOf("oblique") > -1))
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Set by setType from /Subtype. The width, height and average methods switch on it to
        /// choose their lookup path.
        /// </summary>
        public FontType Type
        {
            get { return fonttype; }
            set { fonttype = value; }
        }

        public Hashtable CharProcs
        {
            get { return charprocs; }
        }
        #endregion

        /// <summary>
        /// Accepts only an optional sign, digits and a decimal point in the invariant culture. So
        /// 0.5 and -12 parse, but surrounding spaces, thousands separators or exponents throw
        /// FormatException.
        /// </summary>
        private double FloatParse(string floatString)
        {
            return Double.Parse(floatString, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, NumberFormatInfo.InvariantInfo);
        }

        /// <summary>
        /// The two-byte buffer {0, 32} makes getWidth compute character code 32, the space. For
        /// Type0 fonts the same two bytes are passed on to the descendant.
        /// </summary>
        public double getSpaceWidth()
        {
            double spacewidth;
            byte[] ba = new byte[2];
            ba[1] = (byte) (' ');
            spacewidth = getWidth(ba);

            // A zero or negative result, including the -1 getWidth returns when nothing is known,
            // is replaced by 80 percent of the average width. With an average of 500 that gives
            // 400.
            if (spacewidth <= 0)
            {
                spacewidth = averageWidth() * 0.8f ;
            }
            return spacewidth;
        }

        public double getCharWidth(char[] intext)
        {
            // ASCII encoding turns each character above 127 into a question mark before the width
            // lookup, so only codes 0 to 127 are measured as themselves.
            byte[] ba = System.Text.Encoding.ASCII.GetBytes(intext);
            double spacewidth = getWidth(ba);

            if (spacewidth <= 0)
            {
                spacewidth = averageWidth() * 0.8f;
            }
            return spacewidth;
        }

        private void getDescendant(string s)
        {
            int objid = -1;

            // A value that does not start with [ is taken as a reference such as 7 0 R. It is
            // replaced by the referenced object's text, which is then treated as the array.
            if (!s.StartsWith("["))
            {
                //its an object
                objid = PDFUtils.IntParseFast(s.Split(' ')[0]);
                s = doc.ExpandObject(objid);
            }
            // Drops the first character, the opening bracket. So [12 0 R] becomes 12 0 R] and
            // [<<...>>] becomes <<...>>].
            s = s.Substring(1).Trim();
            if (!s.StartsWith("<"))
            {
                try
                {
                    // The first token is the descendant's object number: 12 0 R] yields 12. If
                    // parsing throws, objid keeps its earlier value, either -1 or the number of
                    // the referenced array.
                    objid = PDFUtils.IntParseFast(s.Split(' ')[0]);
                }
                catch
                {
                    // sometimes /DescendantFonts is an array of references without [ ] 
                    // brackets around it - in this case we could get exception here
                    // hence - just ignore it
                }
            }
            PDFObject obj = null;
            // An inline dictionary is wrapped in a detached PDFObject that has no document
            // reference. Otherwise the descendant object is fetched from the document by number.
            if (s.StartsWith("<"))
            {
                obj = new PDFObject(-1, objid, new PDFDictionary(s), null);
            }
            else
            {
                obj = doc.getObjectFromID(objid);
            }
            // The descendant shares this font's document and unknown-character setting.
            descendantfont = new PDFFont(obj, doc, unknownchar);
        }

        private Hashtable differencesnames = new Hashtable();

        /// <summary>
        /// Returns the magnitude of the lower bound of the font bounding box, or base-14 metrics
        /// when the name is a standard one. A Type0 font with no descendants returns 1.5 times the
        /// Times-Roman average width, the same estimate getHeight uses.
        /// </summary>
        public double getHeightD()
        {
            if ((Type==FontType.Type0) && (descendantfont==null))
            {
                if (Dictionary["/DescendantFonts"] != null)
                {
                    getDescendant(Dictionary["/DescendantFonts"]);
                }
                else
                {
                    //It's very very common case. 
                    //Thus we use cached result and can avoid extracting Base 14 font metrics
                    //each timeb we need it. This is done to optimize processing time               
                    if (_cachedAllGlyphsAvrageWidth == 0)
                    {
                        // Zero means not yet computed. The Times-Roman average is fetched once and
                        // kept for later calls on this instance.
                        _cachedAllGlyphsAvrageWidth = m_Base14Fonts.BaseFont("Times-Roman").getAvgWidth();
                    }

                    return _cachedAllGlyphsAvrageWidth * 1.5f;
                }
                return descendantfont.getHeightD();
            }
            // Base-14 names are checked on the raw /BaseFont value here, without the hex-escape
            // decoding that getHeight performs.
            if (Dictionary["/BaseFont"] != null)
            {
                string name =Dictionary["/BaseFont"];
                if (m_Base14Fonts.isBase14Font(name))
                {
                    return m_Base14Fonts.getHeightD(name);
                }
            }

            double height = 0;
            string desc = (fontdescriptor != null) ? fontdescriptor["/FontBBox"] : null;
            if (desc == null)
                desc = Dictionary["/FontBBox"];

            // The bounding box may be an indirect reference; getObjectAsStringFromString turns it
            // into array text before parsing.
            desc = doc.getObjectAsStringFromString(desc);
            if (desc != null)
            {
                // FontBBox is [llx lly urx ury], so for [-166 -225 1000 931] cp[1] is -225 and the
                // method returns 225.
                float[] cp = PDFUtils.PDFArrayToFloatArray(desc);
                height = cp[1];
                return Math.Abs(height);
            }

            return height;
        }


        /// <summary>
        /// Get height of font
        /// </summary>
        public double getHeight()
        {
            // Height sources are tried in this order: descendant, base-14 metrics, /Ascent,
            // /CapHeight, /XHeight, the top of /FontBBox, 1.5 times the average width, and finally
            // 1. Each source is accepted only when it yields a positive number. Each descriptor
            // key falls back to the same key in the font dictionary.
            if ((Type==FontType.Type0) && (descendantfont==null))
            {
                if (Dictionary["/DescendantFonts"] != null)
                {
                    getDescendant(Dictionary["/DescendantFonts"]);
                }
                else
                {
                    //It's very very common case. 
                    //Thus we use cached result and can avoid extracting Base 14 font metrics
                    //each timeb we need it. This is done to optimize processing time               
                    if (_cachedAllGlyphsAvrageWidth == 0)
                    {
                        _cachedAllGlyphsAvrageWidth = m_Base14Fonts.BaseFont("Times-Roman").getAvgWidth();
                    }

                    return _cachedAllGlyphsAvrageWidth * 1.5f;
                }
                return descendantfont.getHeight();
            }

            if (Dictionary["/BaseFont"] != null)
            {
                string name =Dictionary["/BaseFont"];
                //encoding base 16 prefixes in font names, eg #20Times#20New#20Roman
                string newname = PDFUtils.DecodeHexEncodedString(name);
                if (name != newname)
                {
                    Dictionary["/BaseFont"] = newname;
                    name = newname;
                }
                if (m_Base14Fonts.isBase14Font(name))
                {
                    return m_Base14Fonts.getHeight(name);
                }
            }

            double height = 0;
            string ascentString = (fontdescriptor != null) ? fontdescriptor["/Ascent"] : null;
            if (ascentString == null)
                ascentString = Dictionary["/Ascent"];

            if (ascentString != null)
            {
                // A zero or negative ascent falls through to the next source.
                height = PDFUtils.FloatParse( ascentString );
            }

            if (height > 0)
                return height;

            //we have not set height, try another
            string capheightString = (fontdescriptor != null) ? fontdescriptor["/CapHeight"] : null;
            if (capheightString == null)
                capheightString = Dictionary["/CapHeight"];

            if (capheightString != null)
            {
                height = PDFUtils.FloatParse(capheightString);
            }

            if (height > 0)
                return height;

            string xheightString = (fontdescriptor != null) ? fontdescriptor["/XHeight"] : null;
            if (xheightString == null)
                xheightString = Dictionary["/XHeight"];

            if (xheightString != null)
            {
                height = PDFUtils.FloatParse(xheightString);
            }

            if (height > 0)
                return height;

            //we have not set height, try another still
            string desc = (fontdescriptor != null) ? fontdescriptor["/FontBBox"] : null;
            if (desc==null)
		        desc=Dictionary["/FontBBox"];

            if (desc != null)
            {
                // Strips the surrounding brackets and collapses repeated spaces so Split yields
                // just the four numbers. For example, [ -166 -225 1000 931 ] becomes -166 -225
                // 1000 931, and cp[3] gives 931.
                desc = desc.Substring(1, desc.Length - 2).Trim();
                while (desc.IndexOf("  ") > -1)
                {
                    desc = desc.Replace("  ", " ");
                }

                string[] cp = desc.Split(' ');
                height = PDFUtils.FloatParse(cp[3]);
                // A box whose top is 0 uses the magnitude of its bottom instead.
                if (height == 0)
                {
                    height = Math.Abs(PDFUtils.FloatParse(cp[1]));
                }
            }

            if (height > 0)
                return height;

            //we have not set height, must approximate
            height =  averageWidth()*1.5f;
                      
            // With an average width of 500 the estimate is 750.
            if (height > 0)
                return height;

            // A zero estimate gives 1. Only a negative estimate, which a negative /MissingWidth
            // can produce, reaches the exception.
            if (height==0)
            {
                return 1;
            }

            throw new Exception("no height data for this font");
        }

        /// <summary>
        /// Caches averageWidth in _cachedAverageWidth. Because 0 marks the cache as empty, a font
        /// whose average is 0 is recomputed on every read.
        /// </summary>
        public double AverageWidth
        {
            get
            {
                if (_cachedAverageWidth == 0)
                {
                    _cachedAverageWidth = averageWidth();
                }

                return _cachedAverageWidth;
            }
        }


        /// <summary>
        /// Gets the average width of this font
        /// </summary>
        public float averageWidth()
        {
        	// Type0 fonts use their descendant or, without one, the Times-Roman average. Simple
        	// fonts try /Widths, then base-14 metrics, then /MissingWidth. CID fonts try /W, then
        	// /DW. The result is 0 when nothing is known.
        	switch(fonttype)
        	{
        		case (FontType.Type0):
                    if (descendantfont == null)
                    {
                        if (Dictionary["/DescendantFonts"] != null)
                        {
                            getDescendant(Dictionary["/DescendantFonts"]);
                            return descendantfont.averageWidth();
                        }
                        else
                        {
                            //It's very very common case. 
                            //Thus we use cached result and can avoid extracting Base 14 font metrics
                            //each timeb we need it. This is done to optimize processing time
                            if (_cachedAllGlyphsAvrageWidth == 0)
                            {
                                _cachedAllGlyphsAvrageWidth = m_Base14Fonts.BaseFont("Times-Roman").getAvgWidth();
                            }

                            return _cachedAllGlyphsAvrageWidth;
                        }
        			}

                    // With the descendant already loaded, its own average is returned.
                    float measuredWidth = descendantfont.averageWidth();
                    
                    return measuredWidth;
                default:
                    float avgwidth = -1;
                    // Averages only the nonzero /Widths entries. For 500, 0 and 250, the sum 750
                    // is divided by 2, giving 375. If every entry is 0, k stays 0 and the result
                    // is 0 rather than -1, so the base-14 and /MissingWidth fallbacks are skipped.
                    if ((firstchar != -1) && (lastchar != -1) && widths.Count>0)
                    {
                        avgwidth = 0;
                        int k = 0;

                        foreach (float avg in widths)
                        {
                            if (avg != 0)
                            {
                                k++;
                                avgwidth += avg;
                            }
                        }
                        if (k != 0)
                        {
                            avgwidth /= k;
                        }
                    }

                    if (avgwidth == -1)
                    {
                        //try and pull from base fonts
                        if (Dictionary["/BaseFont"] != null)
                        {
                            string fontName = Dictionary["/BaseFont"];

                            //remove leading characters or it wont match base14
                            if (fontName.IndexOf("+") > -1)
                            {
                                // Keeps only the text before the first plus sign; a name without
                                // one is used unchanged.
                                fontName = fontName.Substring(0, fontName.IndexOf("+"));
                            }
                            if (m_Base14Fonts.isBase14Font(fontName))
                            {
                                //It's very very common case. 
                                //Thus we use cached result and can avoid extracting Base 14 font metrics
                                //each timeb we need it. This is done to optimize processing time
                                if (_cachedAllGlyphsAvrageWidth == 0)
                                {
                                    // The cache field is shared with the Type0 and height paths,
                                    // so the first value stored on this instance is the one
                                    // reused.
                                    _cachedAllGlyphsAvrageWidth = m_Base14Fonts.BaseFont(fontName).getAvgWidth();
                                }
                                avgwidth = _cachedAllGlyphsAvrageWidth;
                            }
                        }
                    }

                    if (avgwidth == -1)
                    {
                        // /MissingWidth is parsed with only sign and decimal-point styles allowed,
                        // so an exponent or surrounding space throws.
                        if (fontdescriptor != null && fontdescriptor["/MissingWidth"] != null)
                        {
                            //use missing width object
                            return float.Parse(fontdescriptor["/MissingWidth"], NumberStyles.AllowDecimalPoint | NumberStyles.AllowLeadingSign, NumberFormatInfo.InvariantInfo);
                        }
                        else
                        {
                            avgwidth = 0;
                        }
                    }

                    return avgwidth;

                case (FontType.CIDFontType0):
                case (FontType.CIDFontType2):
                    float avg1 = -1;

                    // Averages the widths parsed from /W, counting each CID of a range separately.
                    // A range of 100 CIDs at width 1000 therefore weighs 100 times as much as a
                    // single entry.
                    if (Dictionary["/W"] != null)
                    {
                        avg1 = 0;
                        if (CIDW == null)
                        {
                            // The /W table is parsed once and cached in CIDW, which getWidth also
                            // reads.
                            parseCIDW(Dictionary["/W"]);
                        }

                        int k = 0;
                        foreach (DictionaryEntry cidwVal in CIDW)
                        {
                            float val = 0;
                            // Values are boxed int or double depending on how parseCIDW stored
                            // them; Convert.ToSingle accepts both.
                            val = System.Convert.ToSingle(cidwVal.Value);

                            if (val != 0)
                            {
                                avg1 += val;
                                k++;
                            }
                        }
                        if (k != 0)
                        {
                            avg1 /= k;
                        }
                        else
                        {
                            // When no width is nonzero, the result is reset to -1 so that /DW is
                            // tried next.
                            avg1 = -1;
                        }
                    }
                    if (avg1 == -1)
                    {
                        if (Dictionary["/DW"] != null)
                        {
                            avg1 = PDFUtils.FloatParse(Dictionary["/DW"]);
                        }
                    }
                    if (avg1 == -1)
                    {
                        avg1 = 0;
                    }

                    return avg1;
        	}

        }

        /// <summary>
        /// Loads and caches the descendant on first access, or returns null when there is no
        /// /DescendantFonts entry. It does not check Type, so any font carrying that entry gets a
        /// descendant.
        /// </summary>
        public PDFFont DescendantFont
        {
            get
            {
                if (descendantfont == null)
                {
                    if (Dictionary["/DescendantFonts"] != null)
                    {
                        getDescendant(Dictionary["/DescendantFonts"]);
                    }
                    else
                    {
                        return null;
                    }
                }

                return descendantfont;
            }
        }

        /// <summary>
        /// Measures one character code. It returns -1 when no source knows the code, and 0 after
        /// loading an embedded TrueType program.
        /// </summary>
        public float getWidth(byte[] ba)
        {
            byte[] ba1 = new byte[4];
            // Reversing, copying up to four bytes and reversing back reads the last four bytes as
            // a big-endian integer on a little-endian machine, and leaves the caller's array
            // unchanged. {0x01, 0x02} becomes {0x02, 0x01, 0, 0}, so tj is 258; {0, 32} gives 32.
            Array.Reverse(ba);
            Array.Copy(ba, 0, ba1, 0, Math.Min(4, ba.Length));
            Array.Reverse(ba);
            int tj = BitConverter.ToInt32(ba1, 0);

            switch (fonttype)
            {
                case FontType.Type0:
                {

                    if (descendantfont == null)
                    {
                        if (Dictionary["/DescendantFonts"] != null)
                        {
                            getDescendant(Dictionary["/DescendantFonts"]);
                        }
                        else {
                            //case - DescendantFonts is not defined for Type0 Font
                            //no we could not process further
                            //use alternative calculations

                            if (_cachedAllGlyphsAvrageWidth == 0)
                            {
                                _cachedAllGlyphsAvrageWidth = m_Base14Fonts.BaseFont("Times-Roman").getAvgWidth();
                            }

                            return _cachedAllGlyphsAvrageWidth;
                        }
                    }

                    // CIDFont descendants take the raw code bytes and look them up in /W. Other
                    // descendants get the bytes produced by this font's Decode.
                    if(descendantfont.Type==FontType.CIDFontType0 || descendantfont.Type==FontType.CIDFontType2)
                    {
                        return descendantfont.getWidth(ba);
                    }

                    FontDecode fd = Decode(ba);
                    return descendantfont.getWidth(fd.Bytes);
                }
                case FontType.Type1:
                case FontType.Type3:
                case FontType.TrueType:
                case FontType.Type1C:
                default:
                {
                    float w = -1;

                    // /Widths is indexed from /FirstChar: with FirstChar 32, code 65 reads
                    // widths[33]. Codes outside FirstChar..LastChar skip this lookup.
                    if (firstchar != -1 && lastchar != -1)
                    {
                        if (tj >= firstchar && tj <= lastchar)
                        {
                            if (widths.Count != 0)
                            {
                                w = (float)widths[tj - firstchar];
                            }
                        }
                    }

                    if (w == -1)
                    {
                        //try and pull from base fonts
                        if (Dictionary["/BaseFont"] != null)
                        {

                            string fontName = Dictionary["/BaseFont"];

                            //remove leading characters or it wont match base14
                            if (fontName.IndexOf("+") > -1)
                            {
                                fontName = fontName.Substring(0, fontName.IndexOf("+"));
                            }
                            // Base-14 metrics apply only when no font file is embedded, as
                            // isBase14Font requires. fontName, cut at the first plus sign, selects
                            // the metrics.
                            if (isBase14Font)
                            {
                                // A /Differences entry for this code names the glyph directly, as
                                // a string or as bytes, and that glyph is measured.
                                if (differences[tj] != null)
                                {
                                    if (differences[tj].GetType()==typeof(string))
                                    {
                                        w = m_Base14Fonts.BaseFont(fontName).Width((string)differences[tj]);
                                    }
                                    else if(differences[tj].GetType()==typeof(byte[]))
                                    {
                                        w = m_Base14Fonts.BaseFont(fontName).Width((byte[])differences[tj]);
                                    }
                                }
                                else
                                {
                                    // Without a difference entry, a single byte gives its own
                                    // value, and two bytes combine big-endian, so {0x00, 0x41}
                                    // gives 65; longer inputs give 0. unEncode turns the code into
                                    // a character, which the metrics look up by its UTF-16
                                    // big-endian bytes.
                                    int ccnv = 0;
                                    if (ba.Length == 1) ccnv = ba[0];
                                    if (ba.Length == 2) {
                                        ccnv = (ba[0] << 8);
                                        ccnv |= ba[1];
                                    }

                                    char ucs2c = unEncode(Convert.ToChar(ccnv));
                                    w = m_Base14Fonts.BaseFont(fontName).Width(System.Text.Encoding.BigEndianUnicode.GetBytes(
                                        ucs2c.ToString()
                                        ));

                                }
                            }
                        }
                    }
                    if (w == -1)
                    {
                        // /MissingWidth returns at once, before the embedded-font step is reached.
                        if (fontdescriptor != null && fontdescriptor["/MissingWidth"] != null)
                        {
                            //use missing width object
                            return float.Parse(fontdescriptor["/MissingWidth"], NumberStyles.AllowDecimalPoint | NumberStyles.AllowLeadingSign, NumberFormatInfo.InvariantInfo);
                        }
                    }

                    //try and get width using embedded font
                    if (w == -1)
                    {
                        // When only an embedded TrueType program is left, it is loaded into
                        // privateFonts if the collection is still empty, and 0 is returned.
                        // Callers such as getSpaceWidth then fall back to the average width.
                        if (fontdescriptor != null && fontdescriptor["/FontFile2"] != null)
                        {
                            if (privateFonts.Families.Length == 0)
                            {
                                string fontFileId = fontdescriptor["/FontFile2"];

                                int objeNum = PDFUtils.IntParseFast(fontFileId.Split(' ')[0]);
                                PDFObject obj = doc.getObjectFromID(objeNum);
                                byte[] buf = PDFObjectDecoder.ByteDecoder(obj, doc);

                                // The font data is copied to unmanaged memory because
                                // AddMemoryFont takes a pointer. memFont holds the block, since
                                // GDI+ reads from it while the collection is in use. If adding
                                // fails, the block is freed and memFont is reset.
                                memFont = Marshal.AllocCoTaskMem(buf.Length);
                                Marshal.Copy(buf, 0, memFont, buf.Length);
                                try
                                {
                                    privateFonts.AddMemoryFont(memFont, buf.Length);
                                }
                                catch
                                {
                                    Marshal.FreeCoTaskMem(memFont);
                                    memFont = IntPtr.Zero;
                                }
                            }
                            return 0;
                        }
                    }

                    // Reached with -1 when no source applied. getSpaceWidth and getCharWidth treat
                    // any value of 0 or below as unknown.
                    return w;
                }
                case FontType.CIDFontType0:
                case FontType.CIDFontType2:
                {
                    float w = -1;
                    // CID widths come from /W, then the default /DW, then 0.
                    if (Dictionary["/W"] != null)
                    {
                        if (CIDW == null)
                        {
                            parseCIDW(Dictionary["/W"]);
                        }

                        // parseCIDW stores a key as int or double depending on how the CID token
                        // was written. A boxed int and a boxed double are never equal as Hashtable
                        // keys, so both forms are tried: 5, then 5.0.
                        object obj = CIDW[tj];
                        if (obj == null)
                        {
                            obj = CIDW[(double) tj];
                        }

                        if (obj != null)
                        {
                            w = Convert.ToSingle(obj);
                        }
                    }
                    if (w == -1)
                    {
                        if (Dictionary["/DW"] != null)
                        {
                            w = PDFUtils.FloatParse(Dictionary["/DW"]);
                        }
                    }

                    if (w == -1)
                    {
                        w = 0;
                    }

                    return w;
                }
            }
        }

        /// <summary>
        /// Builds CIDW from a /W array, which mixes two forms. In c [w1 w2 ...], consecutive widths
        /// are assigned starting at CID c. In cfirst clast w, every CID in the range gets the same
        /// width. Keys and values are stored as int when both the CID and width tokens are whole
        /// numbers, and as double otherwise.
        /// </summary>
        private void parseCIDW(string s)
        {
            string[] strtok = PDFUtils.SplitStringIntoTokens(s);
            string tok = "";
            if (strtok.Length >= 3)
            {
                int j=2;
                bool found = false;
                // Searches from the end for the last R token. When it is found with two tokens
                // before it, those name an object whose text is read in place of s.
                for (int i = strtok.Length - 1; i >= 0; i--)
                {
                    if (strtok[i] == "R")
                    {
                        j = i;
                        found = true;
                        break;
                    }
                }

                if (found && j >= 2)
                {
                    int obj = PDFUtils.IntParseFast(strtok[j - 2]);
                    int offset = doc.getOffsetFromID(obj);
                    // A negative offset means the object has no file offset, so the document's
                    // object streams are searched for it. Otherwise the stream is positioned at
                    // the object and its header read.
                    if (offset < 0)
                    {
                        foreach (PDFObjectStm oss in doc.objstmobjects)
                        {
                            if (oss.Contains(obj.ToString()))
                            {
                                s = oss[obj.ToString()];
                                break;
                            }
                        }
                    }
                    else
                    {
                        doc.docstream.Seek(offset, SeekOrigin.Begin);
                        PDFDictionary tdict = null;
                        s = doc.ReadObjectHeader(out obj, out tdict);
                    }

                    s = PDFUtils.NormalizeStringBeforeTokenizing(s);
                    // Tokens before the reference are prepended to the fetched text in their
                    // original order, without separators.
                    if (j - 2> 0)
                    {
                        for (int i = j - 3; i >= 0; i--)
                        {
                            s = strtok[i] + s;
                        }
                    }
                }
            }
            s = PDFUtils.NormalizeStringBeforeTokenizing(s);
            CIDW = new Hashtable();

            // Removing spaces next to brackets lets the scanner treat a space as a separator
            // between numbers and a bracket as a group boundary. For example, [1 [500 600] 10 12
            // 300] becomes [1[500 600]10 12 300].
            while (s.IndexOf("[ ") > -1)
            {
                s = s.Replace("[ ", "[");
            }
            while (s.IndexOf(" [") > -1)
            {
                s = s.Replace(" [", "[");
            }

            while (s.IndexOf(" ]") > -1)
            {
                s = s.Replace(" ]", "]");
            }
            while (s.IndexOf("] ") > -1)
            {
                s = s.Replace("] ", "]");
            }

            // Scanning starts at index 1, past the outer opening bracket. cnt marks the start of
            // the current token and sum its length.
            int cnt = 1;
            int sum = 0;
            bool floatw = false;
            bool floatr = false;
            bool floata = false;
            bool endofrun = false;
            double wcid = 0;
            double rend = 0;
            double adv;
            // CIDs are limited to the range 0..65535
            const double maxCid = 65535;

            while (cnt < s.Length)
            {
                // Closing brackets between groups are skipped.
                if (s[cnt] == ']')
                {
                    cnt++;
                    continue;
                }

                while (cnt + sum < s.Length && s[cnt + sum] != ' ' && s[cnt + sum] != '[')
                {
                    sum++;
                }

                // A token that runs to the end of the text without a terminator ends the parse, so
                // a trailing lone number adds nothing.
                if (cnt + sum >= s.Length)
                {
                    break;
                }

                // The character that ends the first number decides the form: a space means a range
                // cfirst clast w, and a bracket means a width list.
                if (s[cnt + sum] == ' ')
                {
                    endofrun = true;
                }
                else
                {
                    endofrun = false;
                }

                tok = s.Substring(cnt, sum);
                floatw = PDFUtils.IsFloat(tok);
                // For [1[500 600]10 12 300], the first token 1 ends at a bracket, so widths 500
                // and 600 go to CIDs 1 and 2. The next token 10 ends at a space, so 12 and 300
                // give CIDs 10 through 12 width 300.
                wcid = PDFUtils.FloatParse(tok);

                cnt += sum+ 1;
                sum = 0;

                if (endofrun)
                {
                    while (cnt + sum < s.Length && s[cnt + sum] != ' ')
                    {
                        sum++;
                    }
                    if (cnt + sum >= s.Length)
                    {
                        break;
                    }
                    tok = s.Substring(cnt, sum);
                    floatr = PDFUtils.IsFloat(tok);
                    rend = PDFUtils.FloatParse(tok);
                    cnt += sum+ 1;
                    sum = 0;

                    while (cnt + sum < s.Length && s[cnt + sum] != ' ' && s[cnt + sum] != ']')
                    {
                        sum++;
                    }
                    tok = s.Substring(cnt, sum);
                    floata = PDFUtils.IsFloat(tok);
                    adv = PDFUtils.FloatParse(tok);
            
                    cnt += sum + 1;
                    sum = 0;

                    // Clamping the range to 0..65535 limits the loop to at most 65536 CIDs, even
                    // for a negative start or a huge end.
                    if (wcid < 0)
                    {
                        wcid = 0;
                    }
                    if (rend > maxCid)
                    {
                        rend = maxCid;
                    }

                    for (; wcid <= rend; wcid++)
                    {
                        // Add throws ArgumentException when the CID already has a width. The int
                        // and mixed cases of the list form below assign through the indexer and
                        // overwrite instead.
                        if (floatw && floata)
                        {
                            CIDW.Add(wcid, adv);
                        }
                        else if (!floatw && !floata)
                        {
                            CIDW.Add((int) wcid, (int) adv);
                        }
                        else
                        {
                            CIDW.Add(wcid, adv);
                        }
                    }
                }
                else
                {
                    while (cnt + sum < s.Length && s[cnt + sum] != ' ' && s[cnt + sum] != ']')
                    {
                        sum++;
                    }

                    // Reads widths one at a time, giving each to the next consecutive CID, until
                    // the character after a width is the closing bracket.
                    do
                    {
                        while (cnt + sum < s.Length && s[cnt + sum] != ' ' && s[cnt + sum] != ']')
                        {
                            sum++;
                        }
                        tok = s.Substring(cnt, sum);
                        floata = PDFUtils.IsFloat(tok);
                        adv = PDFUtils.FloatParse(tok);
                        
                        cnt += sum + 1;
                        sum = 0;

                        if (floatw && floata)
                        {
                            CIDW.Add(wcid, adv);
                        }
                        else if (!floatw && !floata)
                        {
                            CIDW[(int) wcid] = (int) adv;
                        }
                        else
                        {
                            CIDW[wcid] = adv;
                        }

                        wcid++;
                    } while (cnt - 1 < s.Length && s[cnt-1] != ']');
                }
            }
        }

        /// <summary>
        /// Receives the embedded TrueType program loaded by getWidth. An empty Families array makes
        /// getWidth try loading again.
        /// </summary>
        PrivateFontCollection privateFonts = new PrivateFontCollection();

        private Hashtable charprocs = new Hashtable();
        private Hashtable differences = new Hashtable();
        private Hashtable charset = new Hashtable();
        /// <summary>
        /// -1 marks /FirstChar and /LastChar as absent; the width lookups then skip /Widths.
        /// </summary>
        private int firstchar = -1;
        private int lastchar = -1;
        /// <summary>
        /// Widths from /Widths, where entry i belongs to code FirstChar + i. getWidth casts each
        /// entry to float.
        /// </summary>
        private ArrayList widths = new ArrayList();

        /// <summary>
        /// Each instance creates its own Base14Fonts for standard names and their metrics.
        /// </summary>
        private Base14Fonts m_Base14Fonts = new Base14Fonts();

        /// <summary>
        /// Creates a font with no document whose dictionary holds only /Encoding /StandardEncoding.
        /// doc stays null, and fonttype keeps its default value.
        /// </summary>
        public PDFFont(string unknown)
            : base(0, 0, new PDFDictionary("<</Encoding /StandardEncoding>>"), null)
        {
            // Scales glyph units by 0.001 on both axes, so 1000 glyph units equal one text-space
            // unit.
            fontmatrix = new PDFMatrix();
            fontmatrix[0][0] = 0.001f;
        	fontmatrix[1][1]=0.001f;

            unknownchar = unknown;
        }
		#region PDF 1.7 Specification Page 639
		/// <summary>
		/// Maps /Subtype to fonttype; a missing or unrecognised subtype becomes TrueType. Type1C
		/// detection reads fontdescriptor and doc, so both must be set before this is called.
		/// </summary>
		public void setType()
        {
            string ss = Dictionary["/Subtype"];
            if (ss != null)
            {
                switch (ss)
                {
                    case "/MMType1":
                        fonttype = FontType.MMType1;
                        return;
                    case "/TrueType":
                        fonttype = FontType.TrueType;
                        return;
                    case "/Type0":
                        fonttype = FontType.Type0;
                        return;
                    case "/Type3":
                        fonttype = FontType.Type3;
                        return;
                    case "/CIDFontType0":
                        fonttype = FontType.CIDFontType0;
                        return;
                    case "/CIDFontType2":
                        fonttype = FontType.CIDFontType2;
                        return;
                    case "/Type1":
                        fonttype = FontType.Type1;

                        //we need to check for Type1C
                        //if there is /FontFile3 element with /Subtype being /Type1C - the font is Type1C

                        if (fontdescriptor != null && fontdescriptor["/FontFile3"] != null)
                        {
                            // /FontFile3 holds a reference such as 20 0 R. A stream with /Subtype
                            // /Type1C makes the font Type1C, and any other subtype leaves it
                            // Type1.
                            int id = PDFUtils.IntParseFast(fontdescriptor["/FontFile3"].Split(' ')[0]);
                            PDFObject obj = doc.getObjectFromID(id);
                            if (obj.Dictionary["/Subtype"] == "/Type1C")
                            {
                                fonttype = FontType.Type1C;
                            }
                        }
                        return;
                    default:
                        fonttype = FontType.TrueType;
                        return;
                }
            }
			fonttype =FontType.TrueType;
			return;
		
		}
        #endregion

        /// <summary>
        /// Creates Base14 or non-embedded Type1 font by specified name
        /// </summary>
        /// <param name="fontName">
        /// Font Name to query. Examples of the names:
        /// 
        /// Base14
        /// "Times-Roman"
        /// "Times-Bold"
        /// "Times-Italic"
        /// "Times-BoldItalic"
        /// "Helvetica"
        /// "Helvetica-Bold"
        /// "Helvetica-Oblique"
        /// "Helvetica-BoldOblique"
        /// "Courier"
        /// "Courier-Bold"
        /// "Courier-Oblique"
        /// "Courier-BoldOblique"
        /// "Symbol"
        /// "ZapfDingbats"
        /// </param>
        /// <param name="unknown">
        /// Unknown character handling
        /// </param>
        internal static PDFFont CreateBase14Font(string fontName, PDFDocument doc, string unknown)
        {
            // Builds a detached object with ids -1 whose dictionary declares a Type1 font with
            // WinAnsiEncoding. fontName is given without a leading slash, for example
            // Helvetica-Bold.
            var newObj = new PDFObject(-1, -1, 
                new PDFDictionary("<</BaseFont/" + fontName + "/Encoding/WinAnsiEncoding/Type/Font/Subtype/Type1>>"), null);
            var result = new PDFFont( newObj, doc, unknown);
            
            return result;
        }

        /// <summary>
        /// Unmanaged copy of the embedded font program handed to privateFonts; IntPtr.Zero when no
        /// block is held.
        /// </summary>
        private IntPtr memFont;
        public PDFMatrix fontmatrix;
        private FontType fonttype;
        /// <summary>
        /// The Type0 font's CIDFont, null until a member first needs it.
        /// </summary>
        private PDFFont descendantfont;
        private PDFDocument doc;

        /// <summary>
        /// These tables are static, so they are shared by every font instance.
        /// </summary>
        private static Hashtable pdfencoding;
        private static Hashtable winencoding;
        private static Hashtable macromanencoding;
        private static Hashtable stdencoding;
        private static Hashtable macexpertencoding;

        private PDFCmap tounicode;
        private byte[] toUnicode;

        public PDFDictionary encoding;
        public PDFObject CIDToGLIDObj;
        private Hashtable CustomCIDtoGLIDMap;
        private byte LastUsedIndexInCustomCIDtoGLIDMap;
        private PDFDictionary fontdescriptor;

        /// <summary>
        /// Width per CID parsed from /W, keyed by int or double; null until parseCIDW runs.
        /// </summary>
        private Hashtable CIDW;

        public int fontflags;
        private string unknownchar;

        /// <summary>
        /// Both caches treat 0 as not computed yet.
        /// </summary>
        private double _cachedAverageWidth = 0.0;
        private float _cachedAllGlyphsAvrageWidth = 0;

        public PDFObject encodingObj;

    }
}
