/*
 * Models a PDF font dictionary and turns it into widths, heights, CSS style hints and Unicode text
 * for the rest of the library. The constructor reads the font object's keys, resolving indirect
 * references through the owning PDFDocument, and then calls setType and getFontFlags. For Type0
 * (composite) fonts, most members build the descendant CID font from /DescendantFonts on first use
 * through getDescendant and delegate to it. Decode turns one content-stream byte into big-endian
 * UTF-16 bytes by trying, in a fixed order, /Differences, a named simple encoding table,
 * Identity-H, the ToUnicode CMap and an encoding CMap. getWidth and averageWidth fall back from
 * /Widths or /W to Base14 metrics, /MissingWidth and /DW. The static constructor fills the shared
 * encoding tables that the decoding methods read.
 */
using System;
using System.IO;
using System.Text;
using System.Collections;
using System.Globalization;
using System.Windows.Forms;

using PDFCore;
using PDFCore.Utils;
using System.Collections;
using PDFCore.Rendering;
using System.Collections;


namespace PDFCore.Font {
internal partial class PDFFont : PDFObject {
    private IntPtr memFont;
    internal bool UseCustomCIDtoGLIDMap = false;
    internal bool UseCustomUnicodePrivateAreaForGlyphs = false;
    /// <summary>
    /// Maps glyph space to text space. Both constructors default it to a 0.001 scale on both axes,
    /// and the main constructor replaces it with the six numbers of /FontMatrix when the font or
    /// its descriptor gives one.
    /// </summary>
    public PDFMatrix fontmatrix;
    private FontType fonttype;
    /// <summary>
    /// Built on first need from /DescendantFonts by getDescendant. It stays null for non-Type0
    /// fonts and for Type0 fonts without that key, which is why every member that delegates to it
    /// checks for null first.
    /// </summary>
    private PDFFont descendantfont;
    private PDFDocument doc;
    /// <summary>
    /// Static code-to-Unicode tables, filled once in the static constructor and shared by all
    /// instances. Keys are int byte codes; values are two-byte big-endian UTF-16 code units, which
    /// Decode returns as one character and unEncode reads with BigEndianUnicode.
    /// </summary>
    private static Hashtable pdfencoding;
    private static Hashtable winencoding;
    private static Hashtable macromanencoding;
    private static Hashtable stdencoding;
    private static Hashtable macexpertencoding;
    /// <summary>
    /// Per-CID widths parsed from /W on the first width query. Keys are int when both the CID and
    /// its width were written as integers and double otherwise, so getWidth tries both key types.
    /// </summary>
    private Hashtable CIDW;
    private byte[] toUnicode;
    /// <summary>
    /// Set only when /Encoding is an inline dictionary or an indirect reference. A plain name such
    /// as /WinAnsiEncoding leaves it null; that name is compared as a string in Decode and
    /// unEncode.
    /// </summary>
    public PDFDictionary encoding;
    /// <summary>
    /// Parsed from the referenced encoding stream when its dictionary has /Type /CMap. Decode(byte)
    /// falls back to it late in its chain, and Decode(byte[]) uses nothing else.
    /// </summary>
    private PDFCmap encodingCmap;
    /// <summary>
    /// Object behind an indirect /CIDToGIDMap. The constructor replaces its Data with the decoded
    /// stream bytes when Data is non-empty.
    /// </summary>
    public PDFObject CIDToGLIDObj;
    /// <summary>
    /// Maps a character code, stored as uint, to a glyph index, also uint. CheckCustomCIDtoGLIDMap
    /// creates it lazily, so it stays null until one of the custom-map methods runs.
    /// </summary>
    private Hashtable CustomCIDtoGLIDMap;
    /// <summary>
    /// Glyph index passed to the latest CustomCIDtoGLIDMapAdd, or the value given to
    /// SetLastUsedIndexInCustomCIDtoGLIDMap; it starts at 0.
    /// </summary>
    private uint LastUsedIndexInCustomCIDtoGLIDMap;
    private PDFDictionary fontdescriptor;
    /// <summary>
    /// Parsed ToUnicode CMap, read from an indirect /ToUnicode stream as ASCII text. When it is
    /// non-null it drives Encode and several branches of Decode.
    /// </summary>
    internal PDFCmap tounicode;
    /// <summary>
    /// Copied from the descriptor's /Flags by getFontFlags at the end of the constructor; 0 when
    /// absent.
    /// </summary>
    public int fontflags;
    /// <summary>
    /// Replacement text for codes that cannot be mapped. An empty string makes Decode return the
    /// raw byte, passing true as the third FontDecode argument, instead of the replacement's UTF-16
    /// bytes.
    /// </summary>
    private string unknownchar;
    /// <summary>
    /// Cached Base14 average width. Zero doubles as "not computed yet", so a real zero average is
    /// looked up again on every call.
    /// </summary>
    private float _cachedAllGlyphsAvrageWidth;
    public PDFObject encodingObj;

    /// <summary>
    /// Picks a CSS family by case-insensitive substring tests on /BaseFont in a fixed order, so the
    /// first matching branch wins. For example "/ABCDEF+TimesNewRoman-Bold" lowers to
    /// "abcdef+timesnewroman-bold", matches "times" and then "new", and yields "Times New Roman". A
    /// name that matches nothing falls back to "Times".
    /// </summary>
    public string getHTMLFontName() {
      string btName = this.Dictionary["/BaseFont"];
      string lowBtName = "";
      string htmlFontName = "";

      if ( btName != null )
        lowBtName = btName.Substring(1);
      lowBtName = lowBtName.ToLower();

      if ( PDFUtils.FastIndexOf(lowBtName, "times") > -1 ) {
        if ( PDFUtils.FastIndexOf(lowBtName, "new") > -1 ) {
          htmlFontName += "Times New Roman";
        } else {
          htmlFontName += "Times";
        }
      } else if (  PDFUtils.FastIndexOf(lowBtName, "arial") > -1  ) {
        if (  PDFUtils.FastIndexOf(lowBtName, "narrow") > -1   ) {
          htmlFontName += "Arial Narrow";
        } else if (  PDFUtils.FastIndexOf(lowBtName, "black") > -1   ) {
          htmlFontName += "Arial Black";
        } else {
          htmlFontName += "Arial";
        }
      } else if (  PDFUtils.FastIndexOf(lowBtName, "helvetica") > -1   ) {
        htmlFontName += "Helvetica";
      } else if (  PDFUtils.FastIndexOf(lowBtName, "verdana") > -1   ) {
        htmlFontName += "Verdana";
      } else if (  PDFUtils.FastIndexOf(lowBtName, "courier") > -1   ) {
        if (  PDFUtils.FastIndexOf(lowBtName, "new") > -1   ) {
          htmlFontName += "Courier New";
        } else {
          htmlFontName += "Courier";
        }
      } else if (  PDFUtils.FastIndexOf(lowBtName, "avant") > -1 && PDFUtils.FastIndexOf(lowBtName, "garde") > -1   ) {
        htmlFontName = "Avantgarde";
      } else if (  PDFUtils.FastIndexOf(lowBtName, "lucida") > -1   ) {
        // A Lucida name matching neither inner test leaves htmlFontName at its initial empty
        // string, so the method returns "".
        if (  PDFUtils.FastIndexOf(lowBtName, "sans") > -1 && PDFUtils.FastIndexOf(lowBtName, "typewriter") > -1   ) {
          htmlFontName += "Lucida Sans Typewriter";
        } else if (  PDFUtils.FastIndexOf(lowBtName, "console") > -1   ) {
          htmlFontName = "Lucida Console";
        }
      } else if (  PDFUtils.FastIndexOf(lowBtName, "symbol") > -1   ) {
        htmlFontName += "Symbol";
      } else if (  PDFUtils.FastIndexOf(lowBtName, "dingbats") > -1   ) {
        htmlFontName += "Webdings";
      } else if (  PDFUtils.FastIndexOf(lowBtName, "tahoma") > -1   ) {
        htmlFontName += "Tahoma";
      } else {
        htmlFontName += "Times";
      }
      return htmlFontName;
    }

    public string getHTMLFontCSS() {
      // Wraps the family name in single quotes, e.g. "font-family:'Arial Narrow';".
      return "font-family:'" + this.getHTMLFontName() + "';";
    }

    /// <summary>
    /// returns base font name of font. if it's a type0 it uses the 
    /// descedant font name, while returning basefontname as done it the
    /// descendant font
    /// </summary>
    public string BaseFont {
      get {
        if ( this.Type == FontType.Type0 ) {
          return this.DescendantFont.BaseFont;
        }
        // Returns the raw /BaseFont value, leading slash included; for a non-Type0 font without
        // the key this is null.
        return this.Dictionary["/BaseFont"];
      }
    }    
        
    public string getFontStyleCSS() {
      if ( this.isItalic ) {
        return "font-style:italic;";
      }
      return "";
    }

    public string getFontWeightCSS() {
      if ( this.isBold ) {
        return "font-weight:bold;";
      }
      return "";
    }
        
    /// <summary>
    /// Unlike BaseFont, this passes Base14 names through m_Base14Fonts.getFontName and returns
    /// "Times-Roman" for a Type0 font that has no /DescendantFonts. A non-Type0 font without
    /// /BaseFont gives null.
    /// </summary>
    public string BaseFontName {
      get {
        if ( this.Type == FontType.Type0 ) {
          if ( this.descendantfont == null ) {
            if ( Dictionary["/DescendantFonts"] != null ) {
              getDescendant(Dictionary["/DescendantFonts"]);
            } else 
              return "Times-Roman";
          }
          return this.descendantfont.BaseFontName;
        }
        if ( Dictionary["/BaseFont"] != null ) {
          if ( m_Base14Fonts.isBase14Font(Dictionary["/BaseFont"])) {
            return m_Base14Fonts.getFontName(Dictionary["/BaseFont"]);
          } else {
            return Dictionary["/BaseFont"];
          }
        } else {
          return null;
        }
      }
    }

    public bool isBase14Font {
      get {
        if ( this.Type == FontType.Type0 ) {
          if ( this.descendantfont == null ) {
            if ( Dictionary["/DescendantFonts"] != null ) {
              getDescendant(Dictionary["/DescendantFonts"]);
            } else
              return false;
          }

          return this.descendantfont.isBase14Font;
        }

        // A font counts as Base14 only when its name is in the Base14 list and getFontFileID
        // returns -1, meaning the descriptor references none of /FontFile, /FontFile2 or
        // /FontFile3.
        return Dictionary["/BaseFont"] != null && 
          ( m_Base14Fonts.isBase14Font(Dictionary["/BaseFont"] ) &&
          this.getFontFileID () == -1 );
      }
    }

    public bool isBase14FontALike {
      get {
        if ( this.Type == FontType.Type0 ) {
          if ( this.descendantfont == null ) {
            if ( Dictionary["/DescendantFonts"] != null ) {
              getDescendant(Dictionary["/DescendantFonts"]);
            } else
              return false;
          }

          return this.descendantfont.isBase14FontALike;
        }

        // Looser than isBase14Font: any named font without an embedded font file counts, whether
        // or not the name is in the Base14 list.
        return Dictionary["/BaseFont"] != null && 
          ( this.getFontFileID () == -1 );
      }
    }

    public bool useGliphID {
      get {
        if ( this.Type == FontType.Type0 ) {
          if ( this.descendantfont == null ) {
            if ( Dictionary["/DescendantFonts"] != null ) {
              getDescendant(Dictionary["/DescendantFonts"]);
            } else
              return false;
          }
          return this.descendantfont.useGliphID;
        }
        // CID fonts that carry /CIDSystemInfo report true. Decode's Identity-H branch requires
        // this before it maps bytes through the Identity_H table.
        if ( this.Type == FontType.CIDFontType0 || this.Type == FontType.CIDFontType2 ) {

          if ( Dictionary["/CIDSystemInfo"] != null ) {
            return true;
          }
        }
        return false;
      }
    }

    /// <summary>
    /// Parses /Flags from the descriptor, delegating for Type0 fonts. Returns 0 when there is no
    /// descriptor, no /Flags, or a Type0 font has no descendants.
    /// </summary>
    private int getFontFlags() {
      if ( Type == FontType.Type0) {
        if ( this.descendantfont == null ) {
          if ( Dictionary["/DescendantFonts"] != null ) {
            getDescendant(Dictionary["/DescendantFonts"]);
          } else
            return 0;
        }
        return descendantfont.getFontFlags();
      }
      if ( fontdescriptor != null && fontdescriptor["/Flags"] != null ) {
        return PDFUtils.IntParseFast(fontdescriptor["/Flags"]);
      } else
        return 0;
    }

    /// <summary>
    /// Returns the object number of the embedded font program, or -1 when there is none. The keys
    /// /FontFile, /FontFile2 and /FontFile3 are tried in that order and the first present one wins.
    /// </summary>
    public int getFontFileID() {
      if ( Type == FontType.Type0) {
        if ( this.descendantfont == null ) {
          if ( Dictionary["/DescendantFonts"] != null ) {
            getDescendant(Dictionary["/DescendantFonts"]);
          } else
            return -1;
        }
        return descendantfont.getFontFileID();
      }

      if ( fontdescriptor == null ) {
        return -1;
      }

      string sFontFile = fontdescriptor["/FontFile"];

      if ( sFontFile == null ) {
        sFontFile = fontdescriptor["/FontFile2"];
      }

      if ( sFontFile == null ) {
        sFontFile = fontdescriptor["/FontFile3"];
      }

      if ( sFontFile != null ) {
        // The value is an indirect reference, so only its first token is kept: "12 0 R" gives 12.
        sFontFile = sFontFile.Trim().Split(' ')[0];
        return PDFUtils.IntParseFast(sFontFile);
      } else 
        return -1;
    }

    /// <summary>
    /// Fetches the object numbered by getFontFileID and returns the bytes produced by
    /// PDFObjectDecoder.ByteDecoder. The -1 that getFontFileID returns when no file exists is
    /// passed straight to doc.getObjectFromID.
    /// </summary>
    public byte[] getFontFile() {
      PDFObject Substream = doc.getObjectFromID(getFontFileID());

      return PDFObjectDecoder.ByteDecoder(Substream, doc);
    }

    public Hashtable Differences {
      get {
        // Keys are int character codes. Values come from mapGlyph: a byte[] of UTF-16 bytes when
        // the glyph name is known, otherwise the glyph name string itself, so readers must test
        // the type.
        return differences;
      }
    }

    public Hashtable DifferencesNames {
        get {
            // Raw glyph names from /Differences, keyed by the same codes as Differences.
            return differencesnames;
        }
    }

    public Hashtable CharSet {
      get {
        // Glyph names from the descriptor's /CharSet, keyed from FirstChar upward in the order
        // they appear.
        return charset;
      }
    }
     
    internal PDFCmap EncodingCmap {
      get {
        return encodingCmap;
      }
    }

    internal PDFDictionary FontDescriptor {
        get {
            return fontdescriptor;
        }
    }

    public int FirstChar {
      get {
        return this.firstchar;
      }
    }
        

    public double SpaceWidth {
      get {
        return getSpaceWidth();
      }
    }
        

    public bool isBold {
      get {
        if ( Dictionary["/BaseFont"] == null ) {
          if ( Type == FontType.Type0) {
            if ( this.descendantfont == null ) {
              if ( Dictionary["/DescendantFonts"] != null ) {
                getDescendant(Dictionary["/DescendantFonts"]);
              } else
                return false;
            }
            return descendantfont.isBold;
          }
          return false;
        }

        string lowBaseFont = Dictionary["/BaseFont"].ToLower();
        return lowBaseFont.IndexOf("bold", StringComparison.Ordinal) > -1 ||
          lowBaseFont.IndexOf("black", StringComparison.Ordinal) > -1;
      }
        
    }

    public bool isItalic {
      get {
        if ( Dictionary["/BaseFont"] == null ) {
          if ( Type == FontType.Type0) {
            if ( this.descendantfont == null ) {
              if ( Dictionary["/DescendantFonts"] != null ) {
                getDescendant(Dictionary["/DescendantFonts"]);
              } else
                return false;
            }
            return descendantfont.isItalic;
          }
          return false;
        }

        string lowBaseFont = Dictionary["/BaseFont"].ToLower();
        return lowBaseFont.IndexOf("italic", StringComparison.Ordinal) > -1 ||
          lowBaseFont.IndexOf("oblique", StringComparison.Ordinal) > -1;
      }
        
    }

    public FontType Type {
      get {
        return fonttype;
      }
      set {
        fonttype = value;
      }
    }

    public Hashtable CharProcs {
      get {
        return charprocs;
      }
    }

    private double FloatParse(string floatString) {
      return double.Parse( floatString,
        NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint,
        NumberFormatInfo.InvariantInfo);
    }

    public double getSpaceWidth() {
      // Measures the code 0x20 passed as the two bytes {0, 0x20}, which getWidth reads as 32.
      double space = getWidth(new byte[]{0,0x20});
      if ( this.fonttype == FontType.Type0 && this.descendantfont != null ) {
        if ( this.descendantfont.Type == FontType.CIDFontType0 || 
          this.descendantfont.Type == FontType.CIDFontType2 ) {
          // For a Type0 font over a CID font with a ToUnicode CMap of type 2 and an encoding CMap
          // of type 1, the space is looked up in the ToUnicode CMap with getValueByKeyOrNull and
          // the result is measured by the descendant instead.
          if ( this.tounicode != null && this.tounicode.CMapType == 2 &&
            this.encoding != null && this.EncodingCmap.CMapType == 1) {
            byte[] bCID = this.tounicode.getValueByKeyOrNull(0x20);
            if ( bCID != null ) {
              space = this.descendantfont.getWidth(bCID);
            }
          }
        }
      }
      // A zero or negative width counts as missing and is replaced by 80% of the average width,
      // e.g. an average of 500 gives 400.
      if ( space <= 0 )
        space = this.averageWidth() * 0.8f;
      return space;
    }

    public double getCharWidth(char[] intext) {
      // Encoding.ASCII turns every non-ASCII character into '?', so the measured code is 63 for
      // such input. getWidth reads up to the last four bytes as one big-endian code.
      byte[] ba = System.Text.Encoding.ASCII.GetBytes(intext);
      double charWidth = getWidth(ba);
      if ( charWidth <= 0 )
        charWidth = this.averageWidth() * 0.8f;
      return charWidth;
    }

    /// <summary>
    /// Builds the descendant from /DescendantFonts, which may be an inline array such as "[12 0 R]"
    /// or a reference to an array object. Only the first array element is used, either as an inline
    /// dictionary or as an object number. The new PDFFont constructor then parses the descendant
    /// completely.
    /// </summary>
    private void getDescendant(string s) {
      int objID = -1;
      s = PDFUtils.ShrinkPDFComments(s);
      // A value not starting with '[' is a reference to the array, so the referenced object's text
      // replaces it before the array is cut out.
      if ( !PDFUtils.StartsWith(s, '[') ) {
        objID = PDFUtils.IntParseFast(s.Split(' ')[0]);
        s = doc.ExpandObject(objID);
      }
      string sss = s;
      // The descendants array must be present; its absence raises a PDFException.
      if ( !PDFUtils.findAndCutInlineArray(s, out sss) ) {
        throw new PDFException("PDF font descendants array parsing error");
      }
      s = PDFUtils.StripSquareBrackets(sss);
      if ( !PDFUtils.StartsWith(s, '<') ) {
        // If the first element's object number does not parse, objID keeps its earlier value: -1,
        // or the number of the array object expanded above.
        try {
          objID = PDFUtils.IntParseFast(s.Split(' ')[0]);
        } catch { }
      }

      PDFObject o = null;
      if ( PDFUtils.StartsWith(s, '<') ) {
        o = new PDFObject(-1, objID, new PDFDictionary(s), null);
      } else {
        o = doc.getObjectFromID(objID);
      }

      this.descendantfont = new PDFFont(o, doc, this.unknownchar);

    }
         
    /// <summary>
    /// Measures height from /FontBBox's second number, the lower y, as an absolute value: "[-166
    /// -225 1000 931]" gives 225. Base14 names use the built-in table instead, and a Type0 font
    /// without descendants returns 1.5 times the Times-Roman average width.
    /// </summary>
    public double getHeightD() {
      if ( this.Type == FontType.Type0 && this.descendantfont == null ) {
        if ( Dictionary["/DescendantFonts"] != null ) {
          getDescendant(Dictionary["/DescendantFonts"]);
        } else { // probably base 14 font
          if ( this._cachedAllGlyphsAvrageWidth == 0 ) {
            this._cachedAllGlyphsAvrageWidth = m_Base14Fonts.BaseFont("Times-Roman").getAvgWidth();
          }
          return this._cachedAllGlyphsAvrageWidth * 1.5f;
        }

        return this.descendantfont.getHeightD();
      }

      double capHeight;

      if ( Dictionary["/BaseFont"] != null ) {
        string basefont = Dictionary["/BaseFont"];
        if ( m_Base14Fonts.isBase14Font(basefont) ) {
          return m_Base14Fonts.getHeightD(basefont);
        }
      }

      capHeight = 0;

      string sAscent = null;
      sAscent = this.fontdescriptor != null ? this.fontdescriptor["/FontBBox"] : null;

      if ( sAscent == null ) {
        sAscent = Dictionary["/FontBBox"];
      }

      // Resolves the bounding box through the document in case it is stored as an indirect object
      // rather than inline.
      sAscent = doc.getObjectAsStringFromString(sAscent);

      if ( sAscent != null ) {
        float[] fontBBox = PDFUtils.PDFArrayToFloatArray(sAscent);
        capHeight = fontBBox[1];
        return Math.Abs(capHeight);
      }

      return capHeight;
    }
        /// <summary>
        /// Returns the first positive value in this order: Base14 table height, /Ascent,
        /// /CapHeight, /XHeight, the /FontBBox top (or the absolute bottom when the top is 0), 1.5
        /// times the average width, and finally 1. Each lookup checks the descriptor first and then
        /// the font dictionary.
        /// </summary>
        public double getHeight() {
          if ( this.Type == FontType.Type0 && this.descendantfont == null ) {
            if ( Dictionary["/DescendantFonts"] != null ) {
              getDescendant(Dictionary["/DescendantFonts"]);
            } else { // probably base 14 font
              if ( this._cachedAllGlyphsAvrageWidth == 0 ) {
                this._cachedAllGlyphsAvrageWidth = m_Base14Fonts.BaseFont("Times-Roman").getAvgWidth();
              }
              return this._cachedAllGlyphsAvrageWidth * 1.5f;
            }

            return this.descendantfont.getHeight();
          }

          double capHeight;

          if ( Dictionary["/BaseFont"] != null ) {
            string basefont = Dictionary["/BaseFont"];
            // The decoded name is written back into the dictionary, so later reads of /BaseFont by
            // other members see it too.
            string hexDecodedBaseFont = PDFUtils.DecodeHexEncodedString(basefont);
            if ( basefont != hexDecodedBaseFont ) {
              // support for eg. /XYIVICG+#40#4f#4c...#29 basefont notation
              Dictionary["/BaseFont"] = hexDecodedBaseFont;
              basefont = hexDecodedBaseFont;
            }

            if ( m_Base14Fonts.isBase14Font(basefont) ) {
              return m_Base14Fonts.getHeight(basefont);
            }
          }

          capHeight = 0;

          string sAscent = null;
          sAscent = this.fontdescriptor != null ? this.fontdescriptor["/Ascent"] : null;

          if ( sAscent == null ) {
            sAscent = Dictionary["/Ascent"];
          }
                   
          if ( sAscent != null ) {
            capHeight = PDFUtils.FloatParse(sAscent);
          }

          if ( capHeight > 0 )
            return capHeight;
          
          string sCapHeight = null;
          sCapHeight = this.fontdescriptor != null ? this.fontdescriptor["/CapHeight"] : null;

          if ( sCapHeight == null ) {
            sCapHeight = Dictionary["/CapHeight"];
          }

          if ( sCapHeight != null ) {
            capHeight = PDFUtils.FloatParse(sCapHeight);
          }

          if ( capHeight > 0 )
            return capHeight;

          string sXHeight = null;
          sXHeight = this.fontdescriptor != null ? this.fontdescriptor["/XHeight"] : null;

          if ( sXHeight == null ) {
            sXHeight = Dictionary["/XHeight"];
          }

          if ( sXHeight != null ) {
            capHeight = PDFUtils.FloatParse(sXHeight);
          }

          if ( capHeight > 0 )
            return capHeight;


          string sBBox = null;
          sBBox = this.fontdescriptor != null ? this.fontdescriptor["/FontBBox"] : null;

          if ( sBBox == null ) {
            sBBox = Dictionary["/FontBBox"];
          }

          // /FontBBox may be an indirect reference; the object's text is fetched, then the square
          // brackets are stripped and the numbers split on spaces.
          if ( sBBox != null ) {
            // some files store it as an object reference
            int objID = 0;
            bool isObject = PDFUtils.isPDFObject(sBBox, out objID);

            if (isObject)
                sBBox = doc.getObjectAsString(objID).Trim();
            
            sBBox = sBBox.Substring(1, sBBox.Length - 2).Trim(); 

            string[] bbox = sBBox.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);

            // Index 3 is the upper y of "llx lly urx ury": "[-166 -225 1000 931]" gives 931.
            capHeight = PDFUtils.FloatParse(bbox[3]);

            if (capHeight == 0){
              capHeight = Math.Abs(PDFUtils.FloatParse(bbox[1]));
            }
          }

          if ( capHeight > 0 )
            return capHeight;

          // e.g. an average width of 500 gives a height of 750.
          capHeight = this.averageWidth() * 1.5f;

          if ( capHeight > 0 )
            return capHeight;

          if ( capHeight == 0 ) return 1;

          // Reached only when averageWidth is negative, e.g. when it returns a negative
          // /MissingWidth.
          throw new Exception("no height data for this font");
        }

    private double _cachedAverageWidth = 0;
    /// <summary>
    /// Caches averageWidth. Zero is the "not cached" marker, so a font whose average is 0
    /// recomputes it on every access.
    /// </summary>
    public double AverageWidth {
      get {
        if ( this._cachedAverageWidth == 0 ) {
          this._cachedAverageWidth = this.averageWidth();
        }
        return this._cachedAverageWidth;
      }
    }
    /// <summary>
    /// Type0 fonts delegate to the descendant, or fall back to the Times-Roman average when there
    /// is none. Simple fonts average the non-zero /Widths entries; CID fonts average the non-zero
    /// /W values with /DW as fallback.
    /// </summary>
    public float averageWidth() {
      switch ( this.fonttype ) {
        case FontType.Type0: {
          if ( this.descendantfont == null ) {
            if ( Dictionary["/DescendantFonts"] != null ) {
              getDescendant(Dictionary["/DescendantFonts"]);
              return this.descendantfont.averageWidth();
            } else { // probably base 14 font
              if ( this._cachedAllGlyphsAvrageWidth == 0 ) {
                this._cachedAllGlyphsAvrageWidth = m_Base14Fonts.BaseFont("Times-Roman").getAvgWidth();
              }
              return this._cachedAllGlyphsAvrageWidth;
            }
          } else {
            return this.descendantfont.averageWidth();
          }
        }
        case FontType.Type1:
        case FontType.Type3:
        case FontType.TrueType:
        case FontType.Type1C:
        default: {
          float avgWidth = -1;

          // /Widths counts only when both /FirstChar and /LastChar were present. All-zero widths
          // leave numChars at 0, so avgWidth becomes 0, not -1, and the Base14 and /MissingWidth
          // fallbacks below are skipped.
          if ( this.firstchar != -1 && this.lastchar != -1 &&
            this.widths.Count > 0 ) {
            float numChars = 0f;
            int numCharsWithWidth = 0;
            // e.g. widths [500 0 250]: two non-zero entries sum to 750, giving an average of 375.
            foreach (float wth in this.widths) {
              if ( wth != 0 ) {
                numCharsWithWidth++;
                numChars += wth;
              }
            }
            if ( numCharsWithWidth != 0 )
              numChars /= numCharsWithWidth;
            avgWidth = numChars;
          }
          if ( avgWidth == -1 && this.Dictionary["/BaseFont"] != null ) {
            string baseFont = this.Dictionary["/BaseFont"];
            if ( baseFont.IndexOf("+") > -1 ) {
              baseFont = baseFont.Substring(0, baseFont.IndexOf("+"));
            }
            if ( m_Base14Fonts.isBase14Font(baseFont ) ) {
              if ( this._cachedAllGlyphsAvrageWidth == 0 ) {
                this._cachedAllGlyphsAvrageWidth = m_Base14Fonts.BaseFont(baseFont).getAvgWidth();
              }
              avgWidth = this._cachedAllGlyphsAvrageWidth;
            }
          }
          if ( avgWidth == -1 ) {
            // /MissingWidth is returned directly, bypassing the step that turns a remaining -1
            // into 0.
            if ( this.fontdescriptor != null &&
              this.fontdescriptor["/MissingWidth"] != null )
              return float.Parse( this.fontdescriptor["/MissingWidth"],
                NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint,
                NumberFormatInfo.InvariantInfo);
            avgWidth = 0;
          }
          return avgWidth;
        }
        case FontType.CIDFontType0:
        case FontType.CIDFontType2: {
          float avgWidth = -1;

          // avgWidth is reset to 0 as the accumulator; if no non-zero width is found it goes back
          // to -1 so /DW is consulted. For example "[1 3 600]" gives CIDs 1 to 3 a width of 600
          // and an average of 600.
          if ( Dictionary["/W"] != null ) {
            avgWidth = 0;
            if ( CIDW == null ) {
              parseCIDW(Dictionary["/W"]);
            }

            int numCharsWithWidth = 0;
            foreach (DictionaryEntry charwidth in this.CIDW) {
              float currentCharWidth = 0;
              currentCharWidth = Convert.ToSingle(charwidth.Value);
              if ( currentCharWidth != 0 ) {
                avgWidth += currentCharWidth;
                numCharsWithWidth++;
              }
            }
            if ( numCharsWithWidth != 0 )
              avgWidth /= numCharsWithWidth;
            else
              avgWidth = -1;
          }

          if ( avgWidth == -1 && Dictionary["/DW"] != null ) {
            avgWidth = PDFUtils.FloatParse(Dictionary["/DW"]);
          }
          if ( avgWidth == -1 ) {
            avgWidth = 0;
          }
          return avgWidth;
        }
      }
    }
    /// <summary>
    /// Lazily builds the descendant. Returns null when /DescendantFonts is absent, so callers must
    /// handle null.
    /// </summary>
    public PDFFont DescendantFont {
      get {
        if ( this.descendantfont == null ) {
          if ( this.Dictionary["/DescendantFonts"] != null ) {
            getDescendant(this.Dictionary["/DescendantFonts"]);
          } else
            return null;
        }

        return this.descendantfont;
      }
    }

    public float getWidth(byte[] ba) {
      // assuming a little endian system
      // normalize byte array to little endian
      byte[] b = new byte[4];
      // ba belongs to the caller and is used again below, so it is reversed back after copying. Up
      // to the last four bytes are read as one big-endian code: {0x00,0x20} becomes b={0x20,0,0,0}
      // and chr=32; {0x01,0x02} gives 258.
      System.Array.Reverse(ba);
      System.Array.Copy(ba, 0, b, 0, Math.Min(4, ba.Length));
      System.Array.Reverse(ba);
      int chr = System.BitConverter.ToInt32(b, 0); 

      switch ( this.fonttype ) {
        case FontType.Type0: {
          if ( this.descendantfont == null ) {
            if ( this.Dictionary["/DescendantFonts"] != null ) {
              getDescendant(this.Dictionary["/DescendantFonts"]);
            } else { // probably base 14 font
              if ( this._cachedAllGlyphsAvrageWidth == 0 ) {
                this._cachedAllGlyphsAvrageWidth = m_Base14Fonts.BaseFont("Times-Roman").getAvgWidth();
              }
              return this._cachedAllGlyphsAvrageWidth;
            }
          } 
          if ( this.descendantfont.Type == FontType.CIDFontType0 ||
            this.descendantfont.Type == FontType.CIDFontType2 ) {
            // For UniGB-UCS2 encodings, codes below 127 are turned into a two-byte CID of chr
            // minus 31, so 32 becomes 1 and 65 becomes 34, before the descendant measures them.
            if ( this.Dictionary["/Encoding"] != null && chr < 127) {
              if ( this.Dictionary["/Encoding"] == "/UniGB-UCS2-H" ||
                this.Dictionary["/Encoding"] == "/UniGB-UCS2-V" ) {
                // GB low range CID starts at 0x20
                byte[] newba = new byte[]{0x0,(byte)(chr - 31)};
                ba = newba;
              }
            }
            return this.descendantfont.getWidth(ba);
          } else {
            // A descendant that is not a CID font measures the bytes after this font's own Decode,
            // so the width lookup sees decoded codes rather than raw ones.
            FontDecode fd = this.DecodeArray(ba);
            return this.descendantfont.getWidth(fd.Bytes);
          }
        }
        case FontType.Type1:
        case FontType.Type3:
        case FontType.TrueType:
        case FontType.Type1C:
        default: {
          float width = -1;

          // Index into /Widths relative to /FirstChar: with FirstChar 32, code 65 reads
          // widths[33]. Codes outside FirstChar..LastChar fall through to the later fallbacks.
          if ( this.firstchar != -1 && this.lastchar != -1 && chr >= this.firstchar &&
            chr <= this.lastchar && this.widths.Count != 0 ) {
            width = (float)this.widths[chr - this.firstchar];
          }
          if ( width == -1 && this.Dictionary["/BaseFont"] != null ) {
            string baseFont = this.Dictionary["/BaseFont"];
            if ( baseFont.IndexOf("+") > -1 ) {
              baseFont = baseFont.Substring(0, baseFont.IndexOf("+"));
            }
            if ( this.isBase14Font ) {
              // For Base14 fonts a /Differences entry is measured by glyph name or by its mapped
              // bytes. Otherwise one or two input bytes form the code, which unEncode maps through
              // the font's encoding before the Unicode character is measured.
              if ( this.differences[chr] != null ) {
                if ( this.differences[chr].GetType() == typeof(string) ) {
                  width = this.m_Base14Fonts.BaseFont(baseFont).Width((string)this.differences[chr]);
                } else
                  if ( this.differences[chr].GetType() == typeof(byte[]) ) {
                    width = this.m_Base14Fonts.BaseFont(baseFont).Width((byte[])this.differences[chr]);
                  }
              } else {
                int intChar = 0;
                if ( ba.Length == 1 ) { // ansi char code
                  intChar = ba[0];
                } else if ( ba.Length == 2 ) { // utf-16 big endian /unicode
                  intChar = ba[0] << 8;
                  intChar |= ba[1];
                }
                char c = this.unEncode(Convert.ToChar(intChar));
                width = this.m_Base14Fonts.BaseFont(baseFont).Width(Encoding.BigEndianUnicode.GetBytes(c.ToString()));
              }
            }
          }
          if ( width == -1 && this.fontdescriptor != null &&
            this.fontdescriptor["/MissingWidth"] != null )
            return float.Parse( this.fontdescriptor["/MissingWidth"],
              NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint,
              NumberFormatInfo.InvariantInfo);
          // An embedded TrueType program (/FontFile2) with no width for the code yields 0. Other
          // unresolved codes return -1, which callers such as getSpaceWidth treat as missing.
          if ( width == -1 && this.fontdescriptor != null &&
            this.fontdescriptor["/FontFile2"] != null ) {
            return 0;
          }
          return width;
        }
        case FontType.CIDFontType0:
        case FontType.CIDFontType2: {
          float width = -1;

          if ( Dictionary["/W"] != null ) {
            if ( CIDW == null ) {
              parseCIDW(Dictionary["/W"]);
            }
            // parseCIDW stores double keys whenever a number had a decimal point, so the int key
            // is tried first and the double key second.
            object _cw = CIDW[chr];
            if ( _cw == null )
              _cw = CIDW[(double)chr];
            if ( _cw != null ) {
              width = Convert.ToSingle(_cw);
            }
          }
          if ( width == -1 && Dictionary["/DW"] != null ) {
            width = PDFUtils.FloatParse(Dictionary["/DW"]);
          }
          if ( width == -1 ) {
            width = 0;
          }
          return width;
        }
      }
    }

    /// <summary>
    /// Parses a /W array into CIDW. It first splices in the text of indirect references, then reads
    /// both W forms: "c [w1 w2 ...]" gives consecutive CIDs from c, and "first last w" gives one
    /// width to a whole range.
    /// </summary>
    private void parseCIDW(string s) {
      while ( s.IndexOf('R') > 0 ) {
        string[] tok = PDFUtils.SplitStringIntoTokens(s);
        if ( tok.Length >= 3 ) {
          int refOffset = 2;
          bool foundRef = false;
          // The last "R" token marks the reference; its object number sits two tokens earlier.
          for ( int i = tok.Length - 1; i >= 0; i-- ) {
            if ( tok[i] == "R" ) {
              refOffset = i;
              foundRef = true;
              break;
            }
          }
          if ( foundRef ) {
            int objno = PDFUtils.IntParseFast(tok[refOffset - 2]);
            int offset = doc.getOffsetFromID(objno);
            // A negative offset means the object is inside a compressed object stream, so the
            // object streams are searched; otherwise the document stream is repositioned and the
            // object read at that offset.
            if ( offset < 0 ) {
              foreach (PDFObjectStm obwmstm in doc.objstmobjects) {
                if ( obwmstm.Contains(objno.ToString()) ) {
                  s = obwmstm[objno.ToString()];
                  break;
                }
              }
            } else {
              doc.docstream.Seek(offset, SeekOrigin.Begin);
              PDFDictionary Dictionary;
              s = doc.ReadObjectHeader(out objno, out Dictionary);
            }
            s = PDFUtils.NormalizeStringBeforeTokenizing(s);
            string rebuild = "";
            // Rebuilds the string with tokens before refOffset-2 and after refOffset kept, and the
            // "n g R" triple replaced by the object text. For "12 0 R" alone, i=0 splices the text
            // and i+=2 skips "0" and "R".
            for ( int i = 0; i < tok.Length; i++ ) {
              if ( refOffset - i - 2 > 0 || i - refOffset > 0 ) {
                rebuild += " " + tok[i];
              } else {
                rebuild += s;
                i += 2;
              }
            }
            s = rebuild;
          }
        }
      }

      s = PDFUtils.NormalizeStringBeforeTokenizing(s);
      CIDW = new Hashtable();

      // Spaces next to brackets are removed so the scanner can tell the two forms apart by the
      // character that ends a number: "[1 [500 600] 3 5 400]" becomes "[1[500 600]3 5 400]".
      while ( PDFUtils.FastIndexOf(s,"[ ") > -1 )
        s = s.Replace("[ ", "[");
      while ( PDFUtils.FastIndexOf(s," [") > -1 )
        s = s.Replace(" [", "[");
      while ( PDFUtils.FastIndexOf(s," ]") > -1 )
        s = s.Replace(" ]", "]");
      while ( PDFUtils.FastIndexOf(s,"] ") > -1 )
        s = s.Replace("] ", "]");
      // pos starts at 1 to skip the opening bracket of the whole array.
      int pos = 1;
      int len;
      double start;
      double end;
      double value;
      bool sisfloat;
      bool visfloat;
      bool eisfloat;
      bool gotSecondValue;

      while ( pos < s.Length ) {
        // A ']' closes a nested array already consumed or ends the outer array, so it is stepped
        // over.
        if ( s[pos] == ']' ) {
          pos++;
          continue;
        }
        len = 0;
        while ( true ) {
          if ( s[pos + len] == ' ' || s[pos + len] == '[' ) break;
          len++;
        }
        // A number ending in a space starts the "first last w" form; a number ending in '[' starts
        // the "c [w...]" form. In the example, "1" ends at '[' and "3" ends at a space.
        gotSecondValue = s[pos + len] == ' '; 
        string ss = s.Substring(pos, len);
        sisfloat = PDFUtils.IsFloat(ss);
        start = PDFUtils.FloatParse(ss);
        pos += len + 1;
        len = 0;
        if ( gotSecondValue ) {
          // c_first c_last w
          while ( s[pos + len] != ' ' )
            len++;
          ss = s.Substring(pos, len);
          visfloat = PDFUtils.IsFloat(ss);
          end = PDFUtils.FloatParse(ss);
          pos += len + 1;

          len = 0;
          while ( true ) {
            if ( s[pos + len] == ' ' || s[pos + len] == ']' ) break;
            len++;
          }
          ss = s.Substring(pos, len);
          eisfloat = PDFUtils.IsFloat(ss);
          value = PDFUtils.FloatParse(ss);
          pos += len + 1;
          len = 0;

          // CIDs are limited to the range 0..65535
          const double maxCID = 65535;
          // Clamping bounds the range loop; with start 3 and end 5 it adds CIDs 3, 4 and 5.
          if ( start < 0 )
            start = 0;
          if ( end > maxCID )
            end = maxCID;

          for ( ; start <= end; start++ ) {
            // Integer keys are used only when both the start CID and the width parsed as integers.
            // In this form the first definition of a CID wins, because existing keys are skipped.
            if ( sisfloat == false && eisfloat == false ) {
              if ( !CIDW.ContainsKey((int)start) )
                CIDW.Add((int)start, (int)value);
            } else {
              if ( !CIDW.ContainsKey(start) )
                CIDW.Add(start, value);
            }
          }
        } else {
          // c [w1 w2 ... wn]
          do {
            // Reads widths until one ends with ']', assigning them to start, start+1 and so on:
            // "1[500 600]" sets CID 1 to 500 and CID 2 to 600.
            while ( true ) {
              if ( s[pos + len] == ' ' || s[pos + len] == ']' ) break;
              len++;
            }
            ss = s.Substring(pos, len);
            eisfloat = PDFUtils.IsFloat(ss);
            value = PDFUtils.FloatParse(ss);
            pos += len + 1;
            len = 0;

            // In this form a later entry overwrites an earlier int or mixed key, while the
            // all-float case uses Add, which throws on a repeated key.
            if ( sisfloat && eisfloat )
              CIDW.Add(start, value);
            else if ( sisfloat == false && eisfloat == false ) {
              CIDW[(int)start] = (int)value;
            } else {
              CIDW[start] = value;
            }
            start++;
          } while ( s[pos - 1] != ']' );
        }
      }
    }

    /// <summary>
    /// Filled by the constructor from /Differences; see DifferencesNames.
    /// </summary>
    private Hashtable differencesnames = new Hashtable();
    /// <summary>
    /// Glyph names mapped to the object numbers of their /CharProcs streams.
    /// </summary>
    private Hashtable charprocs = new Hashtable();
    private Hashtable differences = new Hashtable();
    private Hashtable charset = new Hashtable();
    /// <summary>
    /// -1 means /FirstChar or /LastChar was absent; the width code checks both before it indexes
    /// widths.
    /// </summary>
    private int firstchar = -1;
    private int lastchar = -1;
    /// <summary>
    /// /Widths entries as parsed numbers, indexed by character code minus firstchar.
    /// </summary>
    private ArrayList widths = new ArrayList();

    private Base14Fonts m_Base14Fonts = new Base14Fonts();
        
    /// <summary>
    /// Builds a bare font with /StandardEncoding and the default 0.001 scale. It has no document,
    /// descriptor, widths or CMaps, so decoding goes through the StandardEncoding branch.
    /// </summary>
    public PDFFont(string unknown) :
      base(0, 0, new PDFDictionary("<</Encoding /StandardEncoding>>"),null) {
      this.fontmatrix = new PDFMatrix();
      this.fontmatrix[0,0] = .001f;
      this.fontmatrix[1,1] = .001f;
      this.unknownchar = unknown;
    }

    /// <summary>
    /// Maps /Subtype to FontType; a missing or unknown subtype is treated as TrueType. It must run
    /// after the descriptor is loaded, because Type1C detection reads /FontFile3, and before
    /// getFontFlags, which branches on Type.
    /// </summary>
    public void setType() {
      switch (Dictionary["/Subtype"]) {
        case "/MMType1":
          fonttype = FontType.MMType1;
          break;
        case "/Type1":
          fonttype = FontType.Type1;
          // A Type1 font whose /FontFile3 stream has /Subtype /Type1C is reclassified as Type1C.
          if ( fontdescriptor != null && fontdescriptor["/FontFile3"] != null ) {
            int ob = PDFUtils.IntParseFast(fontdescriptor["/FontFile3"].Split(' ')[0]);
            PDFObject oo = doc.getObjectFromID(ob);
            if ( oo.Dictionary["/Subtype"] == "/Type1C" ) {
              fonttype = FontType.Type1C;
            }
          }
          break;
        case "/TrueType":
          fonttype = FontType.TrueType;
          break;
        case "/Type0":
          fonttype = FontType.Type0;
          break;
        case "/Type3":
          fonttype = FontType.Type3;
          break;
        case "/CIDFontType0":
          fonttype = FontType.CIDFontType0;
          break;
        case "/CIDFontType2":
          fonttype = FontType.CIDFontType2;
          break;
        default:
          fonttype = FontType.TrueType;
          break;
      }
    }

    /// <summary>
    /// Synthesizes a Type1 font dictionary with WinAnsiEncoding for the given name. With no
    /// descriptor, getFontFileID returns -1, so isBase14Font depends only on the name.
    /// </summary>
    internal static PDFFont CreateBase14Font(string fontName, PDFDocument doc, string unknown) {
      PDFObject fontObject = new PDFObject(
        -1,
        -1,
        new PDFDictionary("<</BaseFont/" + fontName + "/Encoding/WinAnsiEncoding/Type/Font/Subtype/Type1>>"),
        null);

      return new PDFFont(fontObject, doc, unknown);
    }

    /// <summary>
    /// Parses the font object in a fixed order. The descriptor is read before /CharSet, /FontMatrix
    /// and setType, which depend on it, and /FirstChar is read before /CharSet, whose keys start
    /// there. setType and getFontFlags come last.
    /// </summary>
    public PDFFont(PDFObject o, PDFDocument doc, string unknown) : 
      base(o.Offset, o.Id, o.Dictionary,o.Data) {
      
      this.doc = doc;
      this.unknownchar = unknown;

      if ( o.Dictionary["/FirstChar"] != null ) {
        string sFirstC = o.Dictionary["/FirstChar"];
        // Only the first token is kept, so any text after the number is ignored.
        sFirstC = PDFUtils.SplitStringIntoTokens(sFirstC)[0];
        firstchar = PDFUtils.IntParseFast(sFirstC);
      }

      if ( o.Dictionary["/LastChar"] != null ) {
        string sLastC = o.Dictionary["/LastChar"];
        sLastC = PDFUtils.SplitStringIntoTokens(sLastC)[0];
        lastchar = PDFUtils.IntParseFast(sLastC);
      }

      if ( o.Dictionary["/ToUnicode"] != null ) {
        string tu = o.Dictionary["/ToUnicode"];
        int toUnicodeObjId = 0;
        // Only the indirect form is handled; an inline value fails to parse as an object number
        // and leaves tounicode null.
        if ( PDFUtils.TryIntParseFast(tu.Split(' ')[0], ref toUnicodeObjId) ) {
          PDFObject tuo = doc.getObjectFromID(toUnicodeObjId);
          string tuc = System.Text.Encoding.ASCII.GetString(
            PDFObjectDecoder.ByteDecoder(tuo, doc));
          tounicode = new PDFCmap(tuc);
        }
      }

      if ( o.Dictionary["/FontDescriptor"] != null ) {
        string fd = o.Dictionary["/FontDescriptor"];

        if ( !PDFUtils.StartsWith(fd, '<')  ) {
          int id = PDFUtils.IntParseFast(fd.Split(' ')[0]);
          int offset = doc.getOffsetFromID(id);
          // A negative offset means the descriptor lives in a compressed object stream. Otherwise
          // the document stream is repositioned and ReadObjectHeader fills fontdescriptor through
          // its out parameter.
          if ( offset < 0 ) {
            foreach (PDFObjectStm p in doc.objstmobjects) {
              if ( p.Contains(id.ToString()) ) {
                string ww = p[id.ToString()];
                fontdescriptor = new PDFDictionary(ww);
                break;
              }
            }
          } else {
            doc.docstream.Seek(offset, SeekOrigin.Begin);
            fd = doc.ReadObjectHeader(out id, out fontdescriptor);
          }
        } else {
          fontdescriptor = new PDFDictionary(fd);
        }

        if ( fontdescriptor != null && fontdescriptor["/CharSet"] != null && 
          fontdescriptor["/CharSet"] != "()" ) {
          string sCharSet = fontdescriptor["/CharSet"];
          // A hex /CharSet is decoded first. With a "feff" prefix each four hex digits form one
          // UTF-16BE character; otherwise each two hex digits form one character: "<2F412F42>"
          // becomes "/A/B".
          if ( PDFUtils.StartsWith(sCharSet, '<') ) {
            string fixSCS = sCharSet.Substring(1, sCharSet.Length - 2).ToLower();

            if ( PDFUtils.StartsWith(fixSCS, "feff") ) {
              // remove UNICODE Byte Identifier
              fixSCS = fixSCS.Substring(4);
              // and UNICODE, go back to ANSI (and residing codes, i.e. CP1252)
              sCharSet = "";
              for ( int i = 0; i < fixSCS.Length; i += 4 ) {
                sCharSet += System.Text.Encoding.BigEndianUnicode.GetString(
                  new byte[]{
                            Convert.ToByte(fixSCS.Substring(i,2),16),
                            Convert.ToByte(fixSCS.Substring(i+2,2),16)
                        }
                );
              }
            } else if ( PDFUtils.StartsWith(fixSCS, "fffe") ||
              PDFUtils.StartsWith(fixSCS, "efbbbf") ) {
              // Other byte-order marks are rejected with an exception.
              throw new Exception("unicoded charstring bytes");
            } else {
              sCharSet = "";

              for ( int i = 0; i < fixSCS.Length; i += 2 ) {
                sCharSet += Convert.ToChar(Convert.ToByte(
                    fixSCS.Substring(i, 2), 16)).ToString();
              }
            }
          }
          if ( PDFUtils.StartsWith(sCharSet, '(') )
            sCharSet = sCharSet.Substring(1, sCharSet.Length - 2);
          // After the parentheses and spaces are removed, the leading '/' is dropped and the rest
          // split on '/': "/A/B" gives "A" at firstchar and "B" at firstchar+1.
          sCharSet = sCharSet.Replace(" ", "");
          sCharSet = sCharSet.Substring(1);
          string[] chrs = sCharSet.Split('/');
          for ( int i = 0; i < chrs.Length; i++ ) {
            charset.Add(i + firstchar, chrs[i]);
          }
        }
      }

      if ( o.Dictionary["/Widths"] != null ) {
        string w = o.Dictionary["/Widths"];

        // An indirect /Widths is expanded to its array text before the brackets are cut away.
        if ( !PDFUtils.StartsWith(w, '[') ) {
          int ob = PDFUtils.IntParseFast(w.Split(' ')[0]);
          w = doc.ExpandObject(ob).Trim();
        }
        string ss = w;
        if ( !PDFUtils.findAndCutInlineArray(w, out ss) ) {
          new PDFException("PDF Font parsing: no widths array found");
        }
        ss = PDFUtils.StripSquareBrackets(ss);
        // Entries are split on spaces and newlines and parsed in order, so widths[0] belongs to
        // /FirstChar.
        string[] wData = ss.Split(new char[]{' ','\n'}, 
          StringSplitOptions.RemoveEmptyEntries);

        foreach ( string wii in wData ) {
          widths.Add(PDFUtils.FloatParse(wii));
        }
      }

      string FontMatrix = null;

      if ( o.Dictionary["/FontMatrix"] != null ) {
        FontMatrix = o.Dictionary["/FontMatrix"];
      } else if ( fontdescriptor != null && 
        fontdescriptor["/FontMatrix"] != null ) { // CIDFonts
        FontMatrix = fontdescriptor["/FontMatrix"];
      }

      fontmatrix = new PDFMatrix();

      if ( FontMatrix == null ) {
        fontmatrix[0,0] = 0.001f;
        fontmatrix[1,1] = 0.001f;
      } else {

        // Strips the brackets and reads the six numbers a b c d e f of the matrix, e.g. "[0.001 0
        // 0 0.001 0 0]". Fewer than six numbers makes the parts indexing throw.
        FontMatrix = FontMatrix.Substring(1, FontMatrix.Length - 2).Trim();

        string[] parts = FontMatrix.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);

        fontmatrix[0,0] = PDFUtils.FloatParse(parts[0]);
        fontmatrix[0,1] = PDFUtils.FloatParse(parts[1]);
        fontmatrix[1,0] = PDFUtils.FloatParse(parts[2]);
        fontmatrix[1,1] = PDFUtils.FloatParse(parts[3]);
        fontmatrix[2,0] = PDFUtils.FloatParse(parts[4]);
        fontmatrix[2,1] = PDFUtils.FloatParse(parts[5]);

      }

      if ( o.Dictionary["/CharProcs"] != null ) {
        PDFDictionary chars = null;
        string charproc = o.Dictionary["/CharProcs"];
        int objid = -1;

        // /CharProcs may be an indirect dictionary. Only entries whose values are references are
        // kept, as glyph name to object number.
        if ( PDFUtils.isPDFObject(charproc, out objid) ) {
          chars = doc.getDictionaryFromID(objid);
        } else {
          chars = new PDFDictionary(charproc);
        }

        foreach (DictionaryEntry dE in chars) {
          if ( PDFUtils.isPDFObject((string)dE.Value, out objid) ) {
            charprocs.Add((string)dE.Key, objid);
          }
        }

      }
     

      // The ToUnicode stream is decoded again here and its raw bytes kept in toUnicode, alongside
      // the parsed CMap built earlier.
      if ( o.Dictionary["/ToUnicode"] != null ) {
        string tu = o.Dictionary["/ToUnicode"];
        int id = 0;
        if ( PDFUtils.TryIntParseFast(tu.Split(' ')[0], ref id) ) {
          PDFObject to = doc.getObjectFromID(id);
          toUnicode = PDFObjectDecoder.ByteDecoder(to, doc);
        }
      }

      if ( o.Dictionary["/CIDToGIDMap"] != null ) {
        string CIDToGIDMap = o.Dictionary["/CIDToGIDMap"];
        // Only the indirect stream form is loaded; a name value such as /Identity leaves
        // CIDToGLIDObj null.
        if ( PDFUtils.EndsWith(CIDToGIDMap, " R") ) {
          this.CIDToGLIDObj = doc.getObjectFromID(PDFUtils.IntParseFast(CIDToGIDMap.Split(' ')[0]));
          if ( this.CIDToGLIDObj.Data != null && this.CIDToGLIDObj.Data.Length > 0 ) {
            this.CIDToGLIDObj.Data = PDFObjectDecoder.ByteDecoder(this.CIDToGLIDObj, doc);
          }
        }
      }

      // An inline dictionary or a reference fills encoding; a plain name leaves encoding null and
      // is matched by string later.
      if ( o.Dictionary["/Encoding"] != null ) {
        string enc = o.Dictionary["/Encoding"];
        if ( PDFUtils.StartsWith(enc, '<') ) {
          encoding = new PDFDictionary(enc);
        } else if ( PDFUtils.EndsWith(enc, " R") ) {

          encodingObj = doc.getObjectFromID(
            PDFUtils.IntParseFast(enc.Split(' ')[0]));

          encoding = encodingObj.Dictionary;
        }

        if ( encoding != null && encoding["/Differences"] != null ) {
          string diff = encoding["/Differences"];
          int objID = -1;

          // /Differences may be indirect. Leading whitespace of the object text is dropped before
          // the brackets are stripped.
          if ( PDFUtils.isPDFObject(diff, out objID) ) {
            diff = doc.getObjectAsString(objID);
            if ( diff[0] < 33 ) // whitespace, "\r\n"
              diff = diff.Substring(1, diff.Length - 1).Trim();
          }

          if ( PDFUtils.StartsWith(diff, '[') ) {
            diff = diff.Substring(1, diff.Length - 2).Trim();
          }

          diff = diff.Replace("\r", " ").Replace("\n", " ");
          // Adding a space before each '/' separates names written back to back, so "[32/space/a
          // 65/A]" splits into 32, /space, /a, 65, /A.
          diff = diff.Replace("/", " /");
          string[] diffs = diff.Split(new char[]{' '}, 
            StringSplitOptions.RemoveEmptyEntries);

          int beginChar = 0;
          // A number sets the running code and each name takes the current code and then advances
          // it: the example gives 32=/space, 33=/a and 65=/A. Names before any number start at
          // code 0.
          foreach (string s in diffs) {
            if ( PDFUtils.TryIntParseFast(s, ref beginChar) ) {
              continue;
            }
            differences[beginChar] =
              mapGlyph(s);
            differencesnames[beginChar] = s;
            beginChar++;
          }
        } else if ( encoding != null && encoding["/Type"] == "/CMap" ) {
          // Reads the CMap text from encodingObj, so this branch needs the indirect form of
          // /Encoding.
          string s = System.Text.Encoding.ASCII.GetString(
            PDFObjectDecoder.ByteDecoder(encodingObj, doc));
          encodingCmap = new PDFCmap(s);
        }
      }

      this.setType();
      this.fontflags = this.getFontFlags();
    }


        /// <summary>
        /// Hashtable.Add throws when the same character is added twice; the last used index is
        /// updated only after a successful add.
        /// </summary>
        public void CustomCIDtoGLIDMapAdd(char c, uint index)
        {
            CheckCustomCIDtoGLIDMap();
            this.CustomCIDtoGLIDMap.Add((uint)c, index);
            this.LastUsedIndexInCustomCIDtoGLIDMap = index;
        }

        public uint CustomCIDtoGLIDMapGetLastUsedIndex()
        {
            return this.LastUsedIndexInCustomCIDtoGLIDMap;
        }

        public void SetLastUsedIndexInCustomCIDtoGLIDMap(byte value)
        {
            this.LastUsedIndexInCustomCIDtoGLIDMap = value;
        }

        /// <summary>
        /// Returns 0 for an unknown character, so a stored index of 0 and a missing entry give the
        /// same result.
        /// </summary>
        public uint CustomCIDtoGLIDMapFindCharIndex(char c)
        {
            CheckCustomCIDtoGLIDMap();
            object obj = this.CustomCIDtoGLIDMap[(uint)c];
            if (obj == null)
                return 0;
            else
                return (uint)obj;
        }

        /// <summary>
        /// Creates the map on first use; every other custom-map method that reads or writes it
        /// calls this first.
        /// </summary>
        public void CheckCustomCIDtoGLIDMap()
        {
            if (this.CustomCIDtoGLIDMap == null)
            {
                this.CustomCIDtoGLIDMap = new Hashtable();
            }
        }

    /// <summary>
    /// Encodes ASCII text to font codes. Without a ToUnicode CMap the ASCII bytes pass through
    /// unchanged. With one, each byte goes through Encode(byte) and the pieces are concatenated,
    /// with character counts summed.
    /// </summary>
    internal FontDecode Encode(string input) {
      byte[] bas = System.Text.Encoding.ASCII.GetBytes(input);
      if ( this.tounicode == null ) {
        return new FontDecode(bas, bas.Length);
      }
      FontDecode fd = new FontDecode(null, 0);
      foreach (byte ba in bas) {
        FontDecode buf = this.Encode(ba);
        if ( buf != null ) {
          // The first non-empty piece is adopted as is; later pieces are appended by copying both
          // arrays into a new one.
          if ( fd.Bytes == null || fd.Charcount == 0 ) {
            fd.Bytes = buf.Bytes;
            fd.Charcount = buf.Charcount;
          } else {
            fd.Charcount += buf.Charcount;
            byte[] bzta = new byte[fd.Bytes.Length + buf.Bytes.Length];
            System.Array.Copy(fd.Bytes, 0, bzta, 0, fd.Bytes.Length);
            System.Array.Copy(buf.Bytes, 0, bzta, fd.Bytes.Length, buf.Bytes.Length);
            fd.Bytes = bzta;
          }
        }
      }
      return fd;
    }

    /// <summary>
    /// Decodes each byte with Decode(byte) and concatenates the UTF-16 results the same way
    /// Encode(string) does. Null results are skipped and add nothing.
    /// </summary>
    private FontDecode DecodeArray(byte[] ba) { 
      FontDecode fd = new FontDecode(null, 0);
      foreach (byte bi in ba) {
        FontDecode buf = this.Decode(bi);
        if ( buf != null ) {
          if ( fd.Bytes == null || fd.Charcount == 0 ) {
            fd.Bytes = buf.Bytes;
            fd.Charcount = buf.Charcount;
          } else {
            fd.Charcount += buf.Charcount;
            byte[] bzta = new byte[fd.Bytes.Length + buf.Bytes.Length];
            System.Array.Copy(fd.Bytes, 0, bzta, 0, fd.Bytes.Length);
            System.Array.Copy(buf.Bytes, 0, bzta, fd.Bytes.Length, buf.Bytes.Length);
            fd.Bytes = bzta;
          }
        }
      }
      return fd;
    }

    /// <summary>
    /// Accepts two bytes, or up to three when _3byte is set, and rejects the surrogate range 0xD800
    /// to 0xDFFF and values above 0x10FFFF. {0x00,0x41} passes, {0xD8,0x00} fails, and a single
    /// byte always fails.
    /// </summary>
    private static bool unicodeRangeCheck(byte[] ba, bool _3byte) {
      if ( _3byte && ba.Length > 3 ) return false;
      if ( !_3byte && ba.Length > 2 ) return false;
      if ( ba.Length < 2 ) return false;

      int value = 0;
      foreach (byte b in ba) {
        value = (value << 8) + b;
      }
      if ( value > 0xD7FF && value < 0xE000 ) return false;
      if ( _3byte && value > 0x10FFFF ) return false;
      return true;
    }

    /// <summary>
    /// Only uppercase hex digits pass, so "/uni00e9" is rejected. An empty string passes, but its
    /// empty byte array then fails unicodeRangeCheck.
    /// </summary>
    private static bool validHex(string s) {
      string allowedChars = "0123456789ABCDEF";
      string us = s;
      foreach (char c in us) {
        if ( allowedChars.IndexOf(c) < 0 ) 
          return false;
      }
      return true;
    }

    /// <summary>
    /// Maps one byte to big-endian UTF-16 bytes, with Charcount set to the byte length divided by
    /// 2. The first matching branch wins: /Differences, the named encoding tables, Identity-H,
    /// Base14 without /Encoding, KSC, the encoding CMap, and then the ToUnicode CMap. A null result
    /// adds nothing to DecodeArray.
    /// </summary>
    public FontDecode Decode(byte b) {
      byte[] result;
      int code = Convert.ToInt32(b);

      if(differences[code] != null) {
        if (differences[code].GetType() == typeof(string)) {
            // Apply ToUnicode to decode if it is available and font is not a base14 font
            if(tounicode != null && !m_Base14Fonts.isBase14Font(Dictionary["/BaseFont"])) {
                result = tounicode.getOrNull(b);
                if (result != null ) {
                    return new FontDecode(result, result.Length / 2);
                }
            }
            string str = (string)differences[code];

            // /uni in differences, indicates that the following numbers are hex
            if (PDFUtils.StartsWith(str, "/uni") && validHex(str.Substring(4))) {
                byte[] ba = PDFUtils.HexToBytes(str.Substring(4));
                // If the hex part is valid but out of range, the remaining else-if tests are
                // skipped and the raw byte is returned at the end of this branch.
                if(unicodeRangeCheck(ba,false)) {
                    return new FontDecode(ba,1);
                }
            }

            // /u in differences, indicates that the following numbers are hex
            // and in the range of 0 - 10FFFF
            else if (PDFUtils.StartsWith(str, "/u") && validHex(str.Substring(2))) {
                byte[] ba = PDFUtils.HexToBytes(str.Substring(2));
                if(unicodeRangeCheck(ba,true)) {
                    return new FontDecode(ba,1);
                }
            }
            // If the differences is a single character, return it
            // For example /C shall return the char C
            else if (str.Length == 2) {
                // e.g. "/C" yields the UTF-16 bytes of "C", one character.
                byte[] ba = Encoding.BigEndianUnicode.GetBytes(str.Substring(1));
                return new FontDecode(ba, 1);
            }

            // Base14 with Glyph name not found in differences
            // first, look up the glyph name, and use that to lookup the unicode code
            else if (m_Base14Fonts.isBase14Font(Dictionary["/BaseFont"])) {
                byte[] ba = PDFGlyphs.glyphToBytes(str);
                if (ba != null) {
                    return new FontDecode(ba, ba.Length / 2);
                }
                // If the glyph isn't found there, then it is an unencoded character
                // return it unencoded, or return the unknown char
                else if (unknownchar.Length == 0) {
                    return new FontDecode (new byte[]{0,Convert.ToByte(b)}, 1, true);
                } else {
                    ba = Encoding.BigEndianUnicode.GetBytes (unknownchar);
                    return new FontDecode (ba, ba.Length / 2);
                }
            }
            // Names that matched no rule yield the byte itself as a two-byte UTF-16 value.
            return new FontDecode(new byte[]{0,Convert.ToByte(b)},1);
        }
        else {
            if(tounicode != null && !m_Base14Fonts.isBase14Font(Dictionary["/BaseFont"])) {
            result = tounicode.getOrNull(b);
            if (result != null ) {
                return new FontDecode(result, result.Length / 2);
            }
        }
            // Byte[] entries were already mapped by mapGlyph when the /Differences array was
            // parsed.
            result = (byte[]) differences[code];
            return new FontDecode(result, result.Length / 2);
        }
      } else if ( Dictionary["/Encoding"] == "/WinAnsiEncoding" || 
        encoding != null&& encoding["/BaseEncoding"] == "/WinAnsiEncoding" ) {
        // Codes missing from the table that are above 32 take the entry stored for code 149; codes
        // up to 32 give the raw byte or unknownchar.
        byte[] ba = (byte[])winencoding[code];
        if ( ba != null ) {
          result = ba;
        } else {
          if ( code > 32) // default to an unencoded char
            result = (byte[])winencoding[149];
          else if ( this.unknownchar.Length == 0 ) {
            return new FontDecode(new byte[]{b}, 1, true);
          } else {
            result = System.Text.Encoding.BigEndianUnicode.GetBytes(unknownchar.ToString());
          }
        }
        return new FontDecode(result, result.Length / 2);
      } else if ( Dictionary["/Encoding"] == "/PDFDocEncoding" || 
        encoding != null && encoding["/BaseEncoding"] == "/PDFDocEncoding" ) {
        byte[] ba = (byte[])pdfencoding[code];
        if ( ba != null ) {
          result = ba;
        } else {
          if ( unknownchar.Length == 0 ) {
            return new FontDecode(new byte[]{b}, 1, true);
          } else {
            result = System.Text.Encoding.BigEndianUnicode.GetBytes(this.unknownchar.ToString());
          }
        }
        return new FontDecode(result, result.Length / 2);
      } else if ( Dictionary["/Encoding"] == "/MacRomanEncoding" || 
        encoding != null && encoding["/BaseEncoding"] == "/MacRomanEncoding" ) {
        byte[] ba = (byte[])macromanencoding[code];
        if ( ba != null ) {
          result = ba;
        } else {
          if ( unknownchar.Length == 0 ) {
            return new FontDecode(new byte[]{b}, 1, true);
          } else {
            result = System.Text.Encoding.BigEndianUnicode.GetBytes(unknownchar.ToString());
          }
        }
        return new FontDecode(result, result.Length / 2);
      } else if ( Dictionary["/Encoding"] == "/MacExpertEncoding" || 
        encoding != null && encoding["/BaseEncoding"] == "/MacExpertEncoding" ) {
        byte[] ba = (byte[])macexpertencoding[code];
        if ( ba != null ) {
          result = ba;
        } else {
          if ( unknownchar.Length == 0 ) {
            return new FontDecode(new byte[]{b}, 1, true);
          } else {
            result = System.Text.Encoding.BigEndianUnicode.GetBytes(unknownchar.ToString());
          }
        }
        return new FontDecode(result, result.Length / 2);
      } else if ( Dictionary["/Encoding"] == "/StandardEncoding" || 
        encoding != null && encoding["/BaseEncoding"] == "/StandardEncoding" ) {
        byte[] ba = (byte[])stdencoding[code];
        if ( ba != null ) {
          result = ba;
        } else {
          if ( unknownchar.Length == 0 ) {
            return new FontDecode(new byte[]{b}, 1, true);
          } else {
            result = System.Text.Encoding.BigEndianUnicode.GetBytes(unknownchar.ToString());
          }
        }
        return new FontDecode(result, result.Length / 2);
      } else if ( Dictionary["/Encoding"] == "/Identity-H" && 
        this.encoding == null && this.tounicode == null &&
        this.DescendantFont.useGliphID && this.getFontFileID () == -1 ) {
        try {
          string CIDSysteminfo = DescendantFont.Dictionary["/CIDSystemInfo"];
          int objectId;
          PDFDictionary CIDD = null;
          if ( PDFUtils.isPDFObject(CIDSysteminfo, out objectId) ) {
            CIDD = doc.getObjectFromID(objectId).Dictionary;
          } else {
            CIDD = new PDFDictionary(CIDSysteminfo);
          }
          if ( CIDD["/Registry"] == "(Adobe)" &&
            CIDD["/Ordering"] == "(Identity)" &&
            CIDD["/Supplement"] != null &&
            CIDD["/Supplement"] == "0" ) {
            byte[] ba = System.BitConverter.GetBytes(GliphIDToUnicode.Identity_H[ b ]);
            // BitConverter yields little-endian bytes on such systems; reversing gives the
            // big-endian order the other results use.
            System.Array.Reverse(ba);
            return new FontDecode(ba,1);
          } else
            return new FontDecode(new byte[]{0,0}, 1);

        } catch ( Exception ) {
          return new FontDecode(new byte[]{0,0}, 1);
        }
      } else if ( Dictionary["/Encoding"] == null 
                    && m_Base14Fonts.isBase14Font(Dictionary["/BaseFont"]) ){
        // A null result from feed is passed on, and a result with no characters becomes the raw
        // byte or unknownchar.
        if ( this.tounicode != null ) {
          FontDecode fd = this.tounicode.feed(b);
          if ( fd == null ) {
            return null;
          }
          if ( fd.Charcount == 0 ) {
            if ( unknownchar.Length == 0 ) {
              return new FontDecode(new byte[] { b },1, true);
            } else {
              return new FontDecode(System.Text.Encoding.BigEndianUnicode.GetBytes(unknownchar.ToString()),1);
            }
          } else {
            return fd;
          }
        } else {
          return new FontDecode(new byte[] { 0, b }, 1);
        }
      } else if ( Dictionary["/Encoding"] != null && 
        Dictionary["/Encoding"].IndexOf("/KSC") == 0 ) {
        // Bytes of KSC-encoded fonts are returned raw, marked with true as the third argument.
        return new FontDecode(new byte[] { b }, 1, true);
      } else if(encodingCmap != null) {
          byte[] cmapResult = encodingCmap.getOrNull(b);
          if(cmapResult != null) {
              return new FontDecode(cmapResult, cmapResult.Length / 2);
          }
          else {
              return null;
          }
      } else if ( tounicode == null ) {
        // Simple fonts without a ToUnicode CMap use the PDFDocEncoding table; other font types get
        // the raw byte or unknownchar.
        if ( m_Base14Fonts.isBase14Font(Dictionary["/BaseFont"]) ||
          this.Type == FontType.Type1 || this.Type == FontType.Type1C ||
          this.Type == FontType.TrueType ) {
          byte[] ba = (byte[])pdfencoding[code];
          if ( ba != null ) {
            result = ba;
          } else {
            if ( this.unknownchar.Length == 0 ) {
              return new FontDecode(new byte[]{b}, 1, true);
            } else {
              result = System.Text.Encoding.BigEndianUnicode.GetBytes(this.unknownchar);
            }
          }
          return new FontDecode(result, result.Length / 2);
        } else {
          if ( this.unknownchar.Length == 0 ) {
            return new FontDecode(new byte[]{b}, 1, true);
          } else {
            return new FontDecode(System.Text.Encoding.BigEndianUnicode.GetBytes(this.unknownchar.ToString()), 1);
          }
        }

      } else {
        // Last resort: the ToUnicode CMap's feed. Its null and zero-count results are handled as
        // in the Base14 branch above.
        FontDecode fd = tounicode.feed(b);
        if ( fd == null ) {
          return null;
        }
        if ( fd.Charcount == 0 ) {
          if ( unknownchar.Length == 0 ) {
            return new FontDecode(new byte[]{b}, 1, true);
          } else {
            return new FontDecode(System.Text.Encoding.BigEndianUnicode.GetBytes(this.unknownchar.ToString()), 1);
          }
        } else {
          return fd;
        }
      }
    }

    //encide throught encoding (byte reading cmap file)
    public FontDecode Decode(byte[] ba) {
      // Looks up the whole byte sequence in the encoding CMap. Returns null when there is no such
      // CMap or no mapping, so callers must check.
      if(encodingCmap != null) {
          byte[] result = encodingCmap.getOrNull(ba);
          if(result != null) {
              return new FontDecode(result, result.Length / 2);
          }
          else {
              return null;
          }
      }
      return null;
    }

    //encode throught ToUnicode (byte reading cmap file)
    public FontDecode ToUnicode(byte[] ba) {
        // Looks up the whole byte sequence in the ToUnicode CMap; returns null when there is no
        // CMap or no mapping.
        if( tounicode != null ) {
            byte[] result = tounicode.getOrNull(ba);
            if( result != null ) {
                return new FontDecode(result, result.Length / 2);
            }
        }
        return null;
     }

    /// <summary>
    /// Looks the byte up with getValueByKeyOrNull, as getSpaceWidth does for the space; an unmapped
    /// byte stays itself. Charcount is the byte length, not half of it as in Decode.
    /// </summary>
    internal FontDecode Encode(byte b) {
      byte[] result;
      int code = Convert.ToInt32(b);
      if ( tounicode != null ) {
        result = tounicode.getValueByKeyOrNull(b);
        if ( result == null )
          result = new[] { b };
        if ( result != null ) {
          return new FontDecode(result, result.Length);
        }
      }
      return new FontDecode(new[] { b }, 1);
    }

    /// <summary>
    /// Resolves a glyph name to UTF-16 bytes, first through PDFGlyphs and then by reading a
    /// "/uniXXXX" suffix as hex. Unresolved names are returned as strings, which Decode and
    /// getWidth tell apart by type.
    /// </summary>
    private object mapGlyph(string s) {
      byte[] ba = PDFGlyphs.glyphToBytes(s);
      if ( ba == null && PDFUtils.StartsWith(s, "/uni") && validHex(s.Substring(4))) {
        ba = PDFUtils.HexToBytes(s.Substring(4));
      }
      if ( ba == null ) {
        return s;
      } else {
        return ba;
      }
    }

    /// <summary>
    /// Tries the StandardEncoding table and then MacRomanEncoding, returning the first UTF-16
    /// character of the match or c unchanged.
    /// </summary>
    public char stdUnencode(char c) {
      int code = Convert.ToInt32(c);
      byte[] result = (byte[])stdencoding[code];
      if ( result != null ) {
        return Encoding.BigEndianUnicode.GetString(result)[0];
      }
      result = (byte[])macromanencoding[code];
      if ( result != null ) {
        return Encoding.BigEndianUnicode.GetString(result)[0];
      }
      return c;
    }

    /// <summary>
    /// Maps a character code to Unicode through the font's named encoding. Type0 fonts delegate to
    /// the descendant. Codes missing from the chosen table, codes above 255 and fonts with no
    /// matching branch return c unchanged.
    /// </summary>
    public char unEncode(char c) {
      int code = Convert.ToInt32(c);
      char result = c;

            if(Type== FontType.Type0 && DescendantFont!=null){
                  return DescendantFont.unEncode(c);
            }

      if ( Dictionary["/Encoding"] == "/WinAnsiEncoding" || 
        encoding != null && encoding["/BaseEncoding"] == "/WinAnsiEncoding" ) {
        byte[] ba = (byte[])winencoding[code];
        if ( ba != null ) {
          result = Encoding.BigEndianUnicode.GetString(ba)[0];
        }
      } else if ( Dictionary["/Encoding"] == "/PDFDocEncoding" || 
        encoding != null && encoding["/BaseEncoding"] == "/PDFDocEncoding" ) {
        byte[] ba = (byte[])pdfencoding[code];
        if ( ba != null ) {
          result = Encoding.BigEndianUnicode.GetString(ba)[0];
        }
      } else if ( Dictionary["/Encoding"] == "/MacRomanEncoding" || 
        encoding != null && encoding["/BaseEncoding"] == "/MacRomanEncoding" ) {
        byte[] ba = (byte[])macromanencoding[code];
        if ( ba != null ) {
          result = Encoding.BigEndianUnicode.GetString(ba)[0];
        }
      } else if ( Dictionary["/Encoding"] == "/MacExpertEncoding" || 
        encoding != null && encoding["/BaseEncoding"] == "/MacExpertEncoding" ) {
        byte[] ba = (byte[])macexpertencoding[code];
        if ( ba != null ) {
          result = Encoding.BigEndianUnicode.GetString(ba)[0];
        }
      } else if ( Dictionary["/Encoding"] == "/StandardEncoding" || 
        encoding != null && encoding["/BaseEncoding"] == "/StandardEncoding" ) {
        byte[] ba = (byte[])stdencoding[code];
        if ( ba != null ) {
          result = Encoding.BigEndianUnicode.GetString(ba)[0];
        }
      } else if ( this.isBase14Font && Dictionary["/Encoding"] == null &&
        this.BaseFontName.ToLower().IndexOf("zapfdingbats") < 0 &&
        this.BaseFontName.ToLower().IndexOf("symbol") < 0 ) {
        byte[] ba = (byte[])stdencoding[code];
        if ( ba != null ) {
          result = Encoding.BigEndianUnicode.GetString(ba)[0];
        }
      } else if ( Dictionary["/Encoding"] != null && 
        Dictionary["/Encoding"].IndexOf("/KSC") == 0 ) {
        result = Convert.ToChar(CP949.Table[code]);
      }
      return result;
    }

    /// <summary>
    /// Fills the five shared tables once, before the class is first used. Each value is a high byte
    /// and a low byte of one UTF-16 code unit. Hashtable.Add throws on a repeated key, so the loops
    /// and single entries of a table must never cover the same code.
    /// </summary>
    static PDFFont() {
      // MacExpertEncoding
      macexpertencoding = new Hashtable();
      macexpertencoding.Add(235, new byte[]{0, 100});
      macexpertencoding.Add(234, new byte[]{0, 115});
      macexpertencoding.Add(233, new byte[]{0, 105});
      macexpertencoding.Add(230, new byte[]{0, 116});
      macexpertencoding.Add(229, new byte[]{0, 114});
      macexpertencoding.Add(228, new byte[]{0, 101});
      macexpertencoding.Add(226, new byte[]{0, 48});
      macexpertencoding.Add(225, new byte[]{0, 57});
      macexpertencoding.Add(224, new byte[]{0, 55});
      macexpertencoding.Add(223, new byte[]{0, 54});
      macexpertencoding.Add(222, new byte[]{0, 53});
      macexpertencoding.Add(221, new byte[]{0, 52});
      macexpertencoding.Add(220, new byte[]{0, 179});
      macexpertencoding.Add(219, new byte[]{0, 178});
      macexpertencoding.Add(218, new byte[]{0, 185});
      macexpertencoding.Add(216, new byte[]{0, 255});
      macexpertencoding.Add(214, new byte[]{0, 161});
      macexpertencoding.Add(209, new byte[]{0, 45});
      macexpertencoding.Add(208, new byte[]{32, 18});
      macexpertencoding.Add(207, new byte[]{0, 111});
      macexpertencoding.Add(201, new byte[]{0, 184});
      macexpertencoding.Add(194, new byte[]{1, 66});
      macexpertencoding.Add(193, new byte[]{0, 49});
      macexpertencoding.Add(192, new byte[]{0, 191});
      macexpertencoding.Add(191, new byte[]{0, 248});
      macexpertencoding.Add(190, new byte[]{0, 230});
      macexpertencoding.Add(189, new byte[]{1, 126});
      macexpertencoding.Add(188, new byte[]{0, 48});
      macexpertencoding.Add(187, new byte[]{0, 57});
      macexpertencoding.Add(185, new byte[]{0, 254});
      macexpertencoding.Add(182, new byte[]{0, 36});
      macexpertencoding.Add(180, new byte[]{0, 253});
      macexpertencoding.Add(179, new byte[]{0, 46});
      macexpertencoding.Add(178, new byte[]{0, 44});
      macexpertencoding.Add(176, new byte[]{0, 53});
      macexpertencoding.Add(175, new byte[]{0, 111});
      macexpertencoding.Add(174, new byte[]{2, 199});
      macexpertencoding.Add(172, new byte[]{0, 168});
      macexpertencoding.Add(170, new byte[]{0, 50});
      macexpertencoding.Add(169, new byte[]{0, 162});
      macexpertencoding.Add(167, new byte[]{1, 97});
      macexpertencoding.Add(166, new byte[]{0, 55});
      macexpertencoding.Add(165, new byte[]{0, 56});
      macexpertencoding.Add(164, new byte[]{0, 54});
      macexpertencoding.Add(163, new byte[]{0, 51});
      macexpertencoding.Add(162, new byte[]{0, 52});
      macexpertencoding.Add(161, new byte[]{0, 56});
      macexpertencoding.Add(159, new byte[]{0, 252});
      macexpertencoding.Add(158, new byte[]{0, 251});
      macexpertencoding.Add(157, new byte[]{0, 249});
      macexpertencoding.Add(156, new byte[]{0, 250});
      macexpertencoding.Add(155, new byte[]{0, 245});
      macexpertencoding.Add(154, new byte[]{0, 246});
      macexpertencoding.Add(153, new byte[]{0, 244});
      macexpertencoding.Add(152, new byte[]{0, 242});
      macexpertencoding.Add(151, new byte[]{0, 243});
      macexpertencoding.Add(150, new byte[]{0, 241});
      macexpertencoding.Add(149, new byte[]{0, 239});
      macexpertencoding.Add(148, new byte[]{0, 238});
      macexpertencoding.Add(147, new byte[]{0, 236});
      macexpertencoding.Add(146, new byte[]{0, 237});
      macexpertencoding.Add(145, new byte[]{0, 235});
      macexpertencoding.Add(144, new byte[]{0, 234});
      macexpertencoding.Add(143, new byte[]{0, 232});
      macexpertencoding.Add(142, new byte[]{0, 233});
      macexpertencoding.Add(141, new byte[]{0, 231});
      macexpertencoding.Add(140, new byte[]{0, 229});
      macexpertencoding.Add(139, new byte[]{0, 227});
      macexpertencoding.Add(138, new byte[]{0, 228});
      macexpertencoding.Add(137, new byte[]{0, 226});
      macexpertencoding.Add(136, new byte[]{0, 224});
      macexpertencoding.Add(135, new byte[]{0, 225});
      macexpertencoding.Add(130, new byte[]{0, 162});
      macexpertencoding.Add(129, new byte[]{0, 97});
      macexpertencoding.Add(126, new byte[]{2, 220});
      macexpertencoding.Add(125, new byte[]{0, 82});
      macexpertencoding.Add(124, new byte[]{0, 49});
      macexpertencoding.Add(123, new byte[]{32, 161});
      // Codes 96 to 122 map to themselves with a zero high byte; the entries on either side cover
      // the neighbouring codes singly.
      for ( int i = 96; i <= 122; i++ )
        macexpertencoding.Add(i, new byte[]{0, (byte)i});
      macexpertencoding.Add(95, new byte[]{0, 45});
      macexpertencoding.Add(94, new byte[]{2, 198});
      macexpertencoding.Add(93, new byte[]{0, 41});
      macexpertencoding.Add(91, new byte[]{0, 40});
      macexpertencoding.Add(90, new byte[]{251, 4});
      macexpertencoding.Add(89, new byte[]{251, 3});
      macexpertencoding.Add(88, new byte[]{0, 102});
      macexpertencoding.Add(87, new byte[]{251, 1});
      macexpertencoding.Add(86, new byte[]{251, 0});
      macexpertencoding.Add(79, new byte[]{33, 84});
      macexpertencoding.Add(78, new byte[]{33, 83});
      macexpertencoding.Add(77, new byte[]{33, 94});
      macexpertencoding.Add(76, new byte[]{33, 93});
      macexpertencoding.Add(75, new byte[]{33, 92});
      macexpertencoding.Add(74, new byte[]{33, 91});
      macexpertencoding.Add(73, new byte[]{0, 190});
      macexpertencoding.Add(72, new byte[]{0, 189});
      macexpertencoding.Add(71, new byte[]{0, 188});
      macexpertencoding.Add(68, new byte[]{0, 240});
      macexpertencoding.Add(63, new byte[]{0, 63});
      macexpertencoding.Add(61, new byte[]{32, 20});
      for ( int i = 48; i <= 59; i++ )
        macexpertencoding.Add(i, new byte[]{0, (byte)i});
      macexpertencoding.Add(47, new byte[]{32, 68});
      macexpertencoding.Add(46, new byte[]{0, 46});
      macexpertencoding.Add(45, new byte[]{0, 45});
      macexpertencoding.Add(44, new byte[]{0, 44});
      macexpertencoding.Add(43, new byte[]{0, 46});
      macexpertencoding.Add(42, new byte[]{0, 50});
      macexpertencoding.Add(41, new byte[]{0, 41});
      macexpertencoding.Add(40, new byte[]{0, 40});
      macexpertencoding.Add(39, new byte[]{0, 180});
      macexpertencoding.Add(38, new byte[]{0, 38});
      macexpertencoding.Add(37, new byte[]{0, 36});
      macexpertencoding.Add(36, new byte[]{0, 36});
      macexpertencoding.Add(35, new byte[]{0, 162});
      macexpertencoding.Add(34, new byte[]{2, 221});
      macexpertencoding.Add(33, new byte[]{0, 33});
      macexpertencoding.Add(32, new byte[]{0, 32});
      macexpertencoding.Add(251, new byte[]{2, 218});
      macexpertencoding.Add(250, new byte[]{2, 217});
      macexpertencoding.Add(249, new byte[]{0, 46});
      macexpertencoding.Add(248, new byte[]{0, 44});
      macexpertencoding.Add(247, new byte[]{0, 109});
      macexpertencoding.Add(246, new byte[]{32, 127});
      macexpertencoding.Add(245, new byte[]{0, 98});
      macexpertencoding.Add(244, new byte[]{0, 175});
      macexpertencoding.Add(243, new byte[]{2, 216});
      macexpertencoding.Add(242, new byte[]{2, 219});
      macexpertencoding.Add(241, new byte[]{0, 108});

      // StandardEncoding
      stdencoding = new Hashtable();
      stdencoding.Add(235, new byte[]{0, 186});
      stdencoding.Add(234, new byte[]{1, 82});
      stdencoding.Add(233, new byte[]{0, 216});
      stdencoding.Add(227, new byte[]{0, 170});
      stdencoding.Add(225, new byte[]{0, 198});
      stdencoding.Add(208, new byte[]{32, 20});
      stdencoding.Add(207, new byte[]{2, 199});
      stdencoding.Add(206, new byte[]{2, 219});
      stdencoding.Add(205, new byte[]{2, 221});
      stdencoding.Add(203, new byte[]{0, 184});
      stdencoding.Add(202, new byte[]{2, 218});
      stdencoding.Add(200, new byte[]{0, 168});
      stdencoding.Add(199, new byte[]{2, 217});
      stdencoding.Add(198, new byte[]{2, 216});
      stdencoding.Add(197, new byte[]{0, 175});
      stdencoding.Add(196, new byte[]{2, 220});
      stdencoding.Add(195, new byte[]{2, 198});
      stdencoding.Add(194, new byte[]{0, 180});
      stdencoding.Add(193, new byte[]{0, 96});
      stdencoding.Add(191, new byte[]{0, 191});
      stdencoding.Add(189, new byte[]{32, 48});
      stdencoding.Add(188, new byte[]{32, 38});
      stdencoding.Add(187, new byte[]{0, 187});
      stdencoding.Add(186, new byte[]{32, 29});
      stdencoding.Add(185, new byte[]{32, 30});
      stdencoding.Add(184, new byte[]{32, 26});
      stdencoding.Add(183, new byte[]{32, 34});
      stdencoding.Add(182, new byte[]{0, 182});
      stdencoding.Add(180, new byte[]{0, 183});
      stdencoding.Add(179, new byte[]{32, 33});
      stdencoding.Add(178, new byte[]{32, 32});
      stdencoding.Add(177, new byte[]{32, 19});
      stdencoding.Add(175, new byte[]{251, 2});
      stdencoding.Add(174, new byte[]{251, 1});
      stdencoding.Add(173, new byte[]{32, 58});
      stdencoding.Add(172, new byte[]{32, 57});
      stdencoding.Add(171, new byte[]{0, 171});
      stdencoding.Add(170, new byte[]{32, 28});
      stdencoding.Add(169, new byte[]{0, 39});
      stdencoding.Add(168, new byte[]{0, 164});
      stdencoding.Add(167, new byte[]{0, 167});
      stdencoding.Add(166, new byte[]{1, 146});
      stdencoding.Add(165, new byte[]{0, 165});
      stdencoding.Add(164, new byte[]{32, 68});
      stdencoding.Add(163, new byte[]{0, 163});
      stdencoding.Add(162, new byte[]{0, 162});
      stdencoding.Add(161, new byte[]{0, 161});
      // The range 32 to 126 is covered by three loops around codes 39 and 96, which get their own
      // entries instead of the identity mapping.
      for ( int i = 97; i <= 126; i++ )
        stdencoding.Add(i, new byte[]{0, (byte)i});
      stdencoding.Add(96, new byte[]{32, 24});
      for ( int i = 40; i <= 95; i++ )
        stdencoding.Add(i, new byte[]{0, (byte)i});
      stdencoding.Add(39, new byte[]{32, 25});
      for ( int i = 32; i <= 38; i++ )
        stdencoding.Add(i, new byte[]{0, (byte)i});
      stdencoding.Add(251, new byte[]{0, 223});
      stdencoding.Add(250, new byte[]{1, 83});
      stdencoding.Add(249, new byte[]{0, 248});
      stdencoding.Add(245, new byte[]{1, 49});
      stdencoding.Add(241, new byte[]{0, 230});

      // MacRomanEncoding
      macromanencoding = new Hashtable();
      macromanencoding.Add(255, new byte[]{2, 199});
      macromanencoding.Add(254, new byte[]{2, 219});
      macromanencoding.Add(253, new byte[]{2, 221});
      macromanencoding.Add(252, new byte[]{0, 184});
      macromanencoding.Add(251, new byte[]{2, 218});
      macromanencoding.Add(250, new byte[]{2, 217});
      macromanencoding.Add(249, new byte[]{2, 216});
      macromanencoding.Add(248, new byte[]{0, 175});
      macromanencoding.Add(247, new byte[]{2, 220});
      macromanencoding.Add(246, new byte[]{2, 198});
      macromanencoding.Add(245, new byte[]{1, 49});
      macromanencoding.Add(244, new byte[]{0, 217});
      macromanencoding.Add(243, new byte[]{0, 219});
      macromanencoding.Add(242, new byte[]{0, 218});
      macromanencoding.Add(241, new byte[]{0, 210});
      macromanencoding.Add(239, new byte[]{0, 212});
      macromanencoding.Add(238, new byte[]{0, 211});
      macromanencoding.Add(237, new byte[]{0, 204});
      macromanencoding.Add(236, new byte[]{0, 207});
      macromanencoding.Add(235, new byte[]{0, 206});
      macromanencoding.Add(234, new byte[]{0, 205});
      macromanencoding.Add(233, new byte[]{0, 200});
      macromanencoding.Add(232, new byte[]{0, 203});
      macromanencoding.Add(231, new byte[]{0, 193});
      macromanencoding.Add(230, new byte[]{0, 202});
      macromanencoding.Add(229, new byte[]{0, 194});
      macromanencoding.Add(228, new byte[]{32, 48});
      macromanencoding.Add(227, new byte[]{32, 30});
      macromanencoding.Add(226, new byte[]{32, 26});
      macromanencoding.Add(225, new byte[]{0, 183});
      macromanencoding.Add(224, new byte[]{32, 33});
      macromanencoding.Add(223, new byte[]{251, 2});
      macromanencoding.Add(222, new byte[]{251, 1});
      macromanencoding.Add(221, new byte[]{32, 58});
      macromanencoding.Add(220, new byte[]{32, 57});
      macromanencoding.Add(218, new byte[]{32, 68});
      macromanencoding.Add(217, new byte[]{1, 120});
      macromanencoding.Add(216, new byte[]{0, 255});
      macromanencoding.Add(214, new byte[]{0, 247});
      macromanencoding.Add(213, new byte[]{32, 25});
      macromanencoding.Add(212, new byte[]{32, 24});
      macromanencoding.Add(211, new byte[]{32, 29});
      macromanencoding.Add(210, new byte[]{32, 28});
      macromanencoding.Add(209, new byte[]{32, 20});
      macromanencoding.Add(208, new byte[]{32, 19});
      macromanencoding.Add(207, new byte[]{1, 83});
      macromanencoding.Add(206, new byte[]{1, 82});
      macromanencoding.Add(205, new byte[]{0, 213});
      macromanencoding.Add(204, new byte[]{0, 195});
      macromanencoding.Add(203, new byte[]{0, 192});
      macromanencoding.Add(202, new byte[]{0, 32});
      macromanencoding.Add(201, new byte[]{32, 38});
      macromanencoding.Add(200, new byte[]{0, 187});
      macromanencoding.Add(199, new byte[]{0, 171});
      macromanencoding.Add(196, new byte[]{1, 146});
      macromanencoding.Add(194, new byte[]{0, 172});
      macromanencoding.Add(193, new byte[]{0, 161});
      macromanencoding.Add(192, new byte[]{0, 191});
      macromanencoding.Add(191, new byte[]{0, 248});
      macromanencoding.Add(190, new byte[]{0, 230});
      macromanencoding.Add(188, new byte[]{0, 186});
      macromanencoding.Add(187, new byte[]{0, 170});
      macromanencoding.Add(181, new byte[]{0, 181});
      macromanencoding.Add(180, new byte[]{0, 165});
      macromanencoding.Add(177, new byte[]{0, 177});
      macromanencoding.Add(175, new byte[]{0, 216});
      macromanencoding.Add(174, new byte[]{0, 198});
      macromanencoding.Add(172, new byte[]{0, 168});
      macromanencoding.Add(171, new byte[]{0, 180});
      macromanencoding.Add(170, new byte[]{33, 34});
      macromanencoding.Add(169, new byte[]{0, 169});
      macromanencoding.Add(168, new byte[]{0, 174});
      macromanencoding.Add(167, new byte[]{0, 223});
      macromanencoding.Add(166, new byte[]{0, 182});
      macromanencoding.Add(165, new byte[]{32, 34});
      macromanencoding.Add(164, new byte[]{0, 167});
      macromanencoding.Add(163, new byte[]{0, 163});
      macromanencoding.Add(162, new byte[]{0, 162});
      macromanencoding.Add(161, new byte[]{0, 176});
      macromanencoding.Add(160, new byte[]{32, 32});
      macromanencoding.Add(159, new byte[]{0, 252});
      macromanencoding.Add(158, new byte[]{0, 251});
      macromanencoding.Add(157, new byte[]{0, 249});
      macromanencoding.Add(156, new byte[]{0, 250});
      macromanencoding.Add(155, new byte[]{0, 245});
      macromanencoding.Add(154, new byte[]{0, 246});
      macromanencoding.Add(153, new byte[]{0, 244});
      macromanencoding.Add(152, new byte[]{0, 242});
      macromanencoding.Add(151, new byte[]{0, 243});
      macromanencoding.Add(150, new byte[]{0, 241});
      macromanencoding.Add(149, new byte[]{0, 239});
      macromanencoding.Add(148, new byte[]{0, 238});
      macromanencoding.Add(147, new byte[]{0, 236});
      macromanencoding.Add(146, new byte[]{0, 237});
      macromanencoding.Add(145, new byte[]{0, 235});
      macromanencoding.Add(144, new byte[]{0, 234});
      macromanencoding.Add(143, new byte[]{0, 232});
      macromanencoding.Add(142, new byte[]{0, 233});
      macromanencoding.Add(141, new byte[]{0, 231});
      macromanencoding.Add(140, new byte[]{0, 229});
      macromanencoding.Add(139, new byte[]{0, 227});
      macromanencoding.Add(138, new byte[]{0, 228});
      macromanencoding.Add(137, new byte[]{0, 226});
      macromanencoding.Add(136, new byte[]{0, 224});
      macromanencoding.Add(135, new byte[]{0, 225});
      macromanencoding.Add(134, new byte[]{0, 220});
      macromanencoding.Add(133, new byte[]{0, 214});
      macromanencoding.Add(132, new byte[]{0, 209});
      macromanencoding.Add(131, new byte[]{0, 201});
      macromanencoding.Add(130, new byte[]{0, 199});
      macromanencoding.Add(129, new byte[]{0, 197});
      macromanencoding.Add(128, new byte[]{0, 196});
      // Codes 32 to 126 map to themselves with a zero high byte; code 27 is the only entry below
      // that range.
      for ( int i = 32; i <= 126; i++ )
        macromanencoding.Add(i, new byte[]{0, (byte)i});
      macromanencoding.Add(27, new byte[]{0, 164});

      // WinAnsiEncoding
      winencoding = new Hashtable();
      // The upper range is split into two loops around code 173, which gets its own entry.
      for ( int i = 174; i <= 255; i++ )
        winencoding.Add(i, new byte[]{0, (byte)i});
      winencoding.Add(173, new byte[]{0, 45});
      for ( int i = 161; i <= 172; i++ )
        winencoding.Add(i, new byte[]{0, (byte)i});
      winencoding.Add(160, new byte[]{0, 32});
      winencoding.Add(159, new byte[]{1, 120});
      winencoding.Add(158, new byte[]{1, 126});
      winencoding.Add(156, new byte[]{1, 83});
      winencoding.Add(155, new byte[]{32, 58});
      winencoding.Add(154, new byte[]{1, 97});
      winencoding.Add(153, new byte[]{33, 34});
      winencoding.Add(152, new byte[]{2, 220});
      winencoding.Add(151, new byte[]{32, 20});
      winencoding.Add(150, new byte[]{32, 19});
      winencoding.Add(149, new byte[]{32, 34});
      winencoding.Add(148, new byte[]{32, 29});
      winencoding.Add(147, new byte[]{32, 28});
      winencoding.Add(146, new byte[]{32, 25});
      winencoding.Add(145, new byte[]{32, 24});
      winencoding.Add(142, new byte[]{1, 125});
      winencoding.Add(140, new byte[]{1, 82});
      winencoding.Add(139, new byte[]{32, 57});
      winencoding.Add(138, new byte[]{1, 96});
      winencoding.Add(137, new byte[]{32, 48});
      winencoding.Add(136, new byte[]{2, 198});
      winencoding.Add(135, new byte[]{32, 33});
      winencoding.Add(134, new byte[]{32, 32});
      winencoding.Add(133, new byte[]{32, 38});
      winencoding.Add(132, new byte[]{32, 30});
      winencoding.Add(131, new byte[]{1, 146});
      winencoding.Add(130, new byte[]{32, 26});
      winencoding.Add(128, new byte[]{32, 172});
      for ( int i = 32; i <= 126; i++ )
        winencoding.Add(i, new byte[]{0, (byte)i});
      // Codes 13 and 10 receive the same two bytes that the loop above gives code 32.
      winencoding.Add(13, new byte[]{0, 32});
      winencoding.Add(10, new byte[]{0, 32});

      // PDFDocEncoding
      pdfencoding = new Hashtable();
      // bullet
      pdfencoding.Add(128, new byte[]{32, 34});
      // Two identity loops cover most of the upper half; codes 129 to 160 are listed one by one
      // between them.
      for ( int i = 174; i <= 255; i++ )
        pdfencoding.Add(i, new byte[]{0, (byte)i});
      for ( int i = 161; i <= 172; i++ )
        pdfencoding.Add(i, new byte[]{0, (byte)i});
      pdfencoding.Add(160, new byte[]{32, 172});
      pdfencoding.Add(158, new byte[]{1, 126});
      pdfencoding.Add(157, new byte[]{1, 97});
      pdfencoding.Add(156, new byte[]{1, 83});
      pdfencoding.Add(155, new byte[]{1, 66});
      pdfencoding.Add(154, new byte[]{1, 49});
      pdfencoding.Add(153, new byte[]{1, 125});
      pdfencoding.Add(152, new byte[]{1, 120});
      pdfencoding.Add(151, new byte[]{1, 96});
      pdfencoding.Add(150, new byte[]{1, 82});
      pdfencoding.Add(149, new byte[]{1, 65});
      pdfencoding.Add(148, new byte[]{251, 2});
      pdfencoding.Add(147, new byte[]{251, 1});
      pdfencoding.Add(146, new byte[]{33, 34});
      pdfencoding.Add(145, new byte[]{32, 26});
      pdfencoding.Add(144, new byte[]{32, 25});
      pdfencoding.Add(143, new byte[]{32, 24});
      pdfencoding.Add(142, new byte[]{32, 29});
      pdfencoding.Add(141, new byte[]{32, 28});
      pdfencoding.Add(140, new byte[]{32, 30});
      pdfencoding.Add(139, new byte[]{32, 48});
      pdfencoding.Add(138, new byte[]{34, 18});
      pdfencoding.Add(137, new byte[]{32, 58});
      pdfencoding.Add(136, new byte[]{32, 57});
      pdfencoding.Add(135, new byte[]{32, 68});
      pdfencoding.Add(134, new byte[]{1, 146});
      pdfencoding.Add(133, new byte[]{32, 19});
      pdfencoding.Add(132, new byte[]{32, 20});
      pdfencoding.Add(131, new byte[]{32, 38});
      pdfencoding.Add(130, new byte[]{32, 33});
      pdfencoding.Add(129, new byte[]{32, 32});
      // Codes 32 to 126 map to themselves; codes 24 to 31 below them have individual entries.
      for ( int i = 32; i <= 126; i++ )
        pdfencoding.Add(i, new byte[]{0, (byte)i});
      pdfencoding.Add(31, new byte[]{2, 220});
      pdfencoding.Add(30, new byte[]{2, 218});
      pdfencoding.Add(29, new byte[]{2, 219});
      pdfencoding.Add(28, new byte[]{2, 221});
      pdfencoding.Add(27, new byte[]{2, 217});
      pdfencoding.Add(26, new byte[]{2, 198});
      pdfencoding.Add(25, new byte[]{2, 199});
      pdfencoding.Add(24, new byte[]{2, 216});
    }
  }

}
