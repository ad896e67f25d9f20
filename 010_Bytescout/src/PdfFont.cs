/*
 * Reads a PDF font dictionary and answers questions about widths, style and text mapping. The
 * constructor parses /FirstChar, /LastChar, /Widths, /FontMatrix, /FontDescriptor, /ToUnicode,
 * /CharProcs, /CIDToGIDMap and /Encoding (with /Differences) into fields. It then sets the font
 * type from /Subtype and reads the descriptor flags. Width queries (GetCharWidth, GetAverageWidth,
 * GetSpaceWidth) and style queries (IsBold, IsItalic) use those fields and fall back to
 * standard-font metrics; a Type0 font forwards them to a descendant font that is loaded from
 * /DescendantFonts the first time it is needed. Text mapping (GetGlyphBytes, MapToUnicode,
 * ConvertWithCMaps, GetUnicodeChar) turns character codes into big-endian UTF-16 bytes, trying in
 * turn Differences names, ToUnicode and encoding CMaps, and five static code tables filled by the
 * static constructor. Several answers are cached in fields on first read, so later changes to the
 * dictionary do not change them.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Text;

/// <summary>
/// Wraps a font dictionary, whose entries are read through Dictionary, and answers width, style and
/// text-mapping questions for it. A Type0 font defers most questions to a descendant font, which is
/// loaded lazily from /DescendantFonts.
/// </summary>
internal class PdfFont : PdfDictionary3
{
    /// <summary>
    /// Read by GetSpaceWidth, which falls back to half the average width instead of 0.8 of it when
    /// this is set. Also read by the CID branch of GetCharWidth, which then does not use /DW for
    /// code 32.
    /// </summary>
    internal bool HasNarrowSpaceWidth;
    /// <summary>
    /// Maps each code listed in /Differences to its glyph-name token, leading '/' included. Filled
    /// only by the constructor.
    /// </summary>
    private System.Collections.Hashtable glyphNames = new System.Collections.Hashtable();
    private System.IntPtr nativeHandle;
    /// <summary>
    /// Maps each /CharProcs glyph name to the integer that isPDFObject returns for its entry.
    /// Filled by the constructor.
    /// </summary>
    private System.Collections.Hashtable charProcs = new System.Collections.Hashtable();
    internal bool hasEmbeddedData;
    internal bool isStyleCached;
    /// <summary>
    /// Set by each constructor. When no /FontMatrix is found, it is a diagonal 0.001 scale;
    /// otherwise it holds the six numbers read from the array.
    /// </summary>
    public Matrix3 FontMatrix;
    /// <summary>
    /// Set by ParseSubtype or by the Type setter. Nearly every member switches on it, and the Type0
    /// case forwards to descendantFont.
    /// </summary>
    private PDFCore.Font.FontType fontType;
    /// <summary>
    /// Stays null until LoadDescendantFont runs. Each Type0 branch tests it and loads on demand.
    /// </summary>
    private PdfFont descendantFont;
    /// <summary>
    /// Used to resolve object numbers into objects and decoded streams. The string constructor
    /// never sets it.
    /// </summary>
    private PdfDocument3 document;
    /// <summary>
    /// The five static tables below are filled once by the static constructor and are shared by
    /// every instance. Each maps an integer code to a two-byte big-endian UTF-16 value; a code that
    /// is not listed looks up as null, and the caller then takes its fallback.
    /// </summary>
    private static System.Collections.Hashtable pdfDocTable;
    private static System.Collections.Hashtable winAnsiTable;
    private static System.Collections.Hashtable macRomanTable;
    private static System.Collections.Hashtable standardTable;
    private static System.Collections.Hashtable macExpertTable;
    /// <summary>
    /// Maps a code from /Differences to the result of GetGlyphData. That is a byte[] when the name
    /// could be resolved, otherwise the name string itself. Readers test GetType() to tell the two
    /// apart.
    /// </summary>
    private System.Collections.Hashtable charCodeNames = new System.Collections.Hashtable();
    /// <summary>
    /// Maps firstChar + i to the i-th name in the descriptor's /CharSet. With no /FirstChar, the
    /// keys start at -1.
    /// </summary>
    private System.Collections.Hashtable charSetNames = new System.Collections.Hashtable();
    /// <summary>
    /// Built by ParseCidWidths from /W the first time a CID width is needed. Keys are int when both
    /// the CID and width tokens are integers and double otherwise, so lookups try both key types.
    /// </summary>
    private System.Collections.Hashtable cidWidths;
    /// <summary>
    /// The decoded bytes of the /ToUnicode stream, kept apart from the parsed toUnicodeCMap.
    /// </summary>
    private byte[] toUnicodeData;
    /// <summary>
    /// The /Encoding dictionary: either inline or the dictionary of the referenced encoding object.
    /// It is null when /Encoding is a plain name.
    /// </summary>
    public PdfDictionary2 EncodingDict;
    /// <summary>
    /// Set from a CMap-stream encoding or from the bundled /UniKS-UCS2-H resource. It is the first
    /// stage of ConvertWithCMaps and a fallback in GetGlyphBytes.
    /// </summary>
    private CMapParser encodingCMap;
    /// <summary>
    /// Second stage of ConvertWithCMaps. Only the /UniKS-UCS2-H branch of the constructor sets it.
    /// </summary>
    private CMapParser unicodeCMap;
    /// <summary>
    /// For /Identity, in either its name or its stream form, the object's aoyy is replaced by a
    /// one-byte array. Otherwise aoyy holds the decoded stream bytes.
    /// </summary>
    public PdfDictionary3 CidToGidMap;
    /// <summary>
    /// Created lazily by EnsureCharMap. Keys are uint character values and values are the offsets
    /// given to MapCharCode.
    /// </summary>
    private System.Collections.Hashtable charMap;
    /// <summary>
    /// Holds the last offset given to MapCharCode or SetPendingValue.
    /// </summary>
    private uint pendingValue = 0u;
    private PdfDictionary2 fontDescriptor;
    private PdfDictionary2 cidSystemInfo;
    /// <summary>
    /// Parsed from the decoded /ToUnicode stream, read as ASCII text. It stays null when /ToUnicode
    /// is absent or its first token is not an integer.
    /// </summary>
    internal CMapParser toUnicodeCMap;
    /// <summary>
    /// -1 means the entry is absent. GetCharWidth and GetAverageWidth use the /Widths table only
    /// when both firstChar and lastChar are set.
    /// </summary>
    private int firstChar = -1;
    private int lastChar = -1;
    /// <summary>
    /// Floats from /Widths in order. The width for code c is at index c - firstChar.
    /// </summary>
    private System.Collections.ArrayList widths = new System.Collections.ArrayList();
    /// <summary>
    /// Set from the descriptor /Flags at the end of the main constructor, or 0 when there are none.
    /// </summary>
    public int FontFlags;
    /// <summary>
    /// Text used in place of a code that cannot be mapped. When it is empty, GetGlyphBytes returns
    /// the raw code byte with the third ByteBuffer argument set to true.
    /// </summary>
    private string replacementText = "";
    /// <summary>
    /// Style caches: -1 means not yet computed, 0 means false and 1 means true. Once set, later
    /// calls return the cached answer.
    /// </summary>
    private sbyte boldState = -1;
    private sbyte italicState = -1;
    private float[] fontBBox = null;
    /// <summary>
    /// 0 means not computed. A font whose average really is 0 recomputes it on every AverageWidth
    /// read.
    /// </summary>
    private double averageWidth = 0;
    /// <summary>
    /// Cache shared by GetDescent, GetAverageWidth and GetCharWidth. Whichever runs first fills it,
    /// either from the Times-Roman metrics or, in the simple-font path of GetAverageWidth, from the
    /// named standard font.
    /// </summary>
    private float defaultWidth = 0.0F;
    /// <summary>
    /// 0 means not computed, as with averageWidth.
    /// </summary>
    private double maxWidth = 0;
    /// <summary>
    /// Set by the constructor when /Encoding ends with "-V".
    /// </summary>
    private bool isVertical;
    private FontMetricsProvider metrics = new FontMetricsProvider();
    /// <summary>
    /// Set only when /Encoding is an indirect reference. The CMap branch of the constructor decodes
    /// its stream.
    /// </summary>
    public PdfDictionary3 EncodingObject;

    /// <summary>
    /// Picks a family name by lowercase substring tests on /BaseFont, in a fixed order where the
    /// first match wins. For example, "/ABCDEF+TimesNewRomanPS-BoldMT" contains "times" and "new",
    /// so it gives "Times New Roman". Without /BaseFont the result is an empty string, and a name
    /// that matches no test gives "Times".
    /// </summary>
    public string GetFamilyName()
    {
        if (this.Dictionary["/BaseFont"] is var temp && temp != null)
        {
            string res = "";
            // Drops the first character, the leading '/' of the PDF name, before matching.
            string fontName = temp.Substring(1);
            var fontNameLower = fontName.ToLower();

            // "times" is tested before every other family, so a name that contains both "times"
            // and "arial" gives a Times family.
            if (fontNameLower.IndexOf("times") > -1) // Times, TimesNewRoman
            {
                if (fontNameLower.IndexOf("new") > -1)
                {
                    res += "Times New Roman";
                }
                else
                {
                    res += "Times";
                }
            }
            else if (fontNameLower.IndexOf("arial") > -1)
            {
                // "narrow" is tested before "black", so "ArialNarrow-Black" gives "Arial Narrow".
                if (fontNameLower.IndexOf("narrow") > -1)
                {
                    res += "Arial Narrow";
                }
                else if (fontNameLower.IndexOf("black") > -1)
                {
                    res += "Arial Black";
                }
                else
                    res += "Arial";
            }
            else if (fontNameLower.IndexOf("helvetica") > -1)
            {
                res += "Helvetica";
            }
            else if (fontNameLower.IndexOf("verdana") > -1)
            {
                res += "Verdana";
            }
            else if (fontNameLower.IndexOf("courier") > -1)
            {
                if (fontNameLower.IndexOf("new") > -1)
                {
                    res += "Courier New";
                }
                else
                {
                    res += "Courier";
                }
            }
            else if (fontNameLower.IndexOf("avant") > -1 && fontNameLower.IndexOf("garde") > -1)
            {
                // Both "avant" and "garde" must appear. This branch assigns with '=' while the
                // others append, but res is still empty at this point, so the outcome is the same.
                res = "Avantgarde";
            }
            else if (fontNameLower.IndexOf("lucida") > -1)
            {
                // A Lucida name with neither the sans-typewriter pair nor "console" leaves res
                // empty, so the method returns "" for it.
                if (fontNameLower.IndexOf("sans") > -1 && fontNameLower.IndexOf("typewriter") > -1) // LucidaSansTypewriterRegular
                    res += "Lucida Sans Typewriter";
                else if (fontNameLower.IndexOf("console") > -1)
                {
                    res = "Lucida Console";
                }
            }
            else if (fontNameLower.IndexOf("symbol") > -1)
            {
                res += "Symbol";
            }
            else if (fontNameLower.IndexOf("dingbats") > -1)
            {
                // Any name that contains "dingbats" is given the family "Webdings".
                res += "Webdings";
            }
            else if (fontNameLower.IndexOf("tahoma") > -1)
                res += "Tahoma";
            else
                res += "Times";
            return res;
        }

        return "";
    }

    /// <summary>
    /// Wraps the family in a CSS declaration; for example "Arial" gives font-family:'Arial';. A
    /// font without /BaseFont gives font-family:'';.
    /// </summary>
    public string GetCssFontFamily()
    {
        return "font-family:'" + this.GetFamilyName() + "';";
    }

    /// <summary>
    /// For Type0, reading DescendantFont may parse /DescendantFonts on the spot. When that yields a
    /// font, its name is returned in place of the Type0 font's own /BaseFont.
    /// </summary>
    public string BaseFontName
    {
        get
        {
            switch (this.fontType)
            {
                case PDFCore.Font.FontType.Type0:
                    if (this.DescendantFont != null)
                        return this.DescendantFont.BaseFontName;
                    else
                        return this.Dictionary["/BaseFont"];
            }

            return this.Dictionary["/BaseFont"];
        }
    }

    /// <summary>
    /// Returns an empty string or a CSS italic declaration, depending on IsItalic, which may read
    /// the embedded font file on its first call.
    /// </summary>
    public string GetCssItalic()
    {
        if (this.IsItalic)
        {
            return "font-style:italic;";
        }

        return "";
    }

    /// <summary>
    /// Same pattern as GetCssItalic, using IsBold.
    /// </summary>
    public string GetCssBold()
    {
        if (this.IsBold)
        {
            return "font-weight:bold;";
        }

        return "";
    }

    /// <summary>
    /// A Type0 font reports its descendant's name, and "Times-Roman" when it has no
    /// /DescendantFonts. A name that metrics knows as a standard font goes through
    /// StripLeadingSlash. Other names are returned as stored, and a font without /BaseFont gives
    /// null.
    /// </summary>
    public string PostScriptName
    {
        get
        {
            switch (this.Type)
            {
                case PDFCore.Font.FontType.Type0:
                    // This lazy-load pattern recurs in the Type0 branches below. The descendant is
                    // parsed on first use, and LoadDescendantFont throws ContentParseException
                    // when the descendants array cannot be parsed.
                    if (this.descendantFont == null)
                    {
                        if (this.Dictionary["/DescendantFonts"] != null)
                        {
                            this.LoadDescendantFont(this.Dictionary["/DescendantFonts"]);
                        }
                        else
                        {
                            return "Times-Roman";
                        }
                    }

                    return this.descendantFont.PostScriptName;
            }

            if (this.Dictionary["/BaseFont"] != null)
            {
                if (this.metrics.IsStandardFont(this.Dictionary["/BaseFont"]))
                    return this.metrics.StripLeadingSlash(this.Dictionary["/BaseFont"]);
                else
                {
                    return this.Dictionary["/BaseFont"];
                }
            }
            else
            {
                return null;
            }
        }
    }

    /// <summary>
    /// True only when metrics knows the base name and the descriptor has no font file entry, so a
    /// font with a standard name but an embedded program counts as non-standard. For Type0 the
    /// descendant decides, and no /DescendantFonts means false.
    /// </summary>
    public bool IsStandardFont
    {
        get
        {
            switch (this.Type)
            {
                case PDFCore.Font.FontType.Type0:
                    if (this.descendantFont == null)
                    {
                        if (this.Dictionary["/DescendantFonts"] != null)
                        {
                            this.LoadDescendantFont(this.Dictionary["/DescendantFonts"]);
                        }
                        else
                        {
                            return false;
                        }
                    }

                    return this.descendantFont.IsStandardFont;
            }

            if (this.Dictionary["/BaseFont"] != null)
            {
                if (this.metrics.IsStandardFont(this.Dictionary["/BaseFont"]))
                    return this.GetFontFileNumber() == -1;
                else
                    return false;
            }
            else
            {
                return false;
            }
        }
    }

    /// <summary>
    /// True when /BaseFont exists and the descriptor names no /FontFile, /FontFile2 or /FontFile3.
    /// A font without /BaseFont reports false, even though nothing is embedded.
    /// </summary>
    public bool IsNotEmbedded
    {
        get
        {
            switch (this.Type)
            {
                case PDFCore.Font.FontType.Type0:
                    if (this.descendantFont == null)
                    {
                        if (this.Dictionary["/DescendantFonts"] != null)
                        {
                            this.LoadDescendantFont(this.Dictionary["/DescendantFonts"]);
                        }
                        else
                        {
                            return false;
                        }
                    }

                    return this.descendantFont.IsNotEmbedded;
            }

            if (this.Dictionary["/BaseFont"] != null)
            {
                return this.GetFontFileNumber() == -1;
            }
            else
            {
                return false;
            }
        }
    }

    /// <summary>
    /// Only CIDFontType0 and CIDFontType2 fonts can answer true. A Type0 font asks its descendant.
    /// </summary>
    public bool HasCidSystemInfo
    {
        get
        {
            switch (this.Type)
            {
                case PDFCore.Font.FontType.Type0:
                    if (this.descendantFont == null)
                    {
                        if (this.Dictionary["/DescendantFonts"] != null)
                        {
                            this.LoadDescendantFont(this.Dictionary["/DescendantFonts"]);
                        }
                        else
                        {
                            return false;
                        }
                    }

                    return this.descendantFont.HasCidSystemInfo;
            }

            if ((this.Type == PDFCore.Font.FontType.CIDFontType0 || this.Type == PDFCore.Font.FontType.CIDFontType2) &&
                this.Dictionary["/CIDSystemInfo"] != null)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
    }

    /// <summary>
    /// Called at the end of the main constructor. For a Type0 font with /DescendantFonts, this
    /// means the descendant is loaded during construction.
    /// </summary>
    private int ReadFontFlags()
    {
        switch (this.Type)
        {
            case PDFCore.Font.FontType.Type0:
                if (this.descendantFont == null)
                {
                    if (this.Dictionary["/DescendantFonts"] != null)
                    {
                        this.LoadDescendantFont(this.Dictionary["/DescendantFonts"]);
                    }
                    else
                    {
                        return 0;
                    }
                }

                return this.descendantFont.ReadFontFlags();
        }

        if (this.fontDescriptor != null && this.fontDescriptor["/Flags"] != null)
        {
            return PdfValueParser.IntParseFast(this.fontDescriptor["/Flags"]);
        }
        else
        {
            return 0;
        }
    }

    /// <summary>
    /// Returns the object number of the embedded font program, or -1 when there is none. /FontFile,
    /// /FontFile2 and /FontFile3 are tried in that order, and only the first token of the reference
    /// is kept: "14 0 R" gives 14.
    /// </summary>
    public int GetFontFileNumber()
    {
        string fileName;

        switch (this.Type)
        {
            case PDFCore.Font.FontType.Type0:
                if (this.descendantFont == null)
                {
                    if (this.Dictionary["/DescendantFonts"] != null)
                    {
                        this.LoadDescendantFont(this.Dictionary["/DescendantFonts"]);
                    }
                    else
                    {
                        return -1;
                    }
                }

                return this.descendantFont.GetFontFileNumber();
        }

        if (this.fontDescriptor == null)
            return -1;
        fileName = this.fontDescriptor["/FontFile"];
        if (fileName == null)
            fileName = this.fontDescriptor["/FontFile2"];
        if (fileName == null)
            fileName = this.fontDescriptor["/FontFile3"];
        if (fileName != null)
        {
            fileName = fileName.Trim().Split(new char[] {' ', '\n'})[0];
            return PdfValueParser.IntParseFast(fileName);
        }

        return -1;
    }

    /// <summary>
    /// Only positive object numbers are fetched and decoded. -1, meaning not embedded, and 0 both
    /// give an empty array.
    /// </summary>
    public byte[] GetFontFileBytes()
    {
        int srcObjId = this.GetFontFileNumber();
        byte[] fdata;

        if (srcObjId > 0)
        {
            var srcFontObj = this.document.getObjectFromID(srcObjId);
            fdata = StreamFilters.DecodeStream(srcFontObj, this.document);

            return fdata;
        }

        return new byte[0];
    }

    public System.Collections.Hashtable CharCodeNames
    {
        get { return this.charCodeNames; }
    }

    public System.Collections.Hashtable GlyphNames
    {
        get { return this.glyphNames; }
    }

    public System.Collections.Hashtable CharSetNames
    {
        get { return this.charSetNames; }
    }

    internal CMapParser PrimaryCMap
    {
        get { return this.encodingCMap; }
    }

    internal PdfDictionary2 FontDescriptor
    {
        get { return this.fontDescriptor; }
    }

    internal PdfDictionary2 CidSystemInfo
    {
        get { return this.cidSystemInfo; }
    }

    public int FirstChar
    {
        get { return this.firstChar; }
    }

    public double SpaceWidth
    {
        get { return this.GetSpaceWidth(); }
    }

    /// <summary>
    /// Loads the embedded font program into a SharpFont face and reads its style flags. An empty
    /// program, or any exception from SharpFont, gives false with style None. The face and library
    /// are disposed in finally whether loading succeeded or not.
    /// </summary>
    private bool embeddedFontStyle(out SharpFont.StyleFlags style)
    {
        style = SharpFont.StyleFlags.None;
        byte[] buf;

        buf = this.GetFontFileBytes();

        if (buf.Length == 0)
        {
            return false;
        }

        bool res = false;
        SharpFont.Library lib = null;
        SharpFont.Face fnt = null;

        try
        {
            lib = new SharpFont.Library();
            fnt = new SharpFont.Face(lib, buf, 0);
            style = fnt.StyleFlags;
            res = true;
        }
        catch
        {
        }
        finally
        {
            if (fnt != null)
                fnt.Dispose();
            lib.Dispose();
        }

        return res;
    }

    /// <summary>
    /// Non-Type0 fonts decide from the /BaseFont name only; unlike IsItalic, they do not read the
    /// embedded program here. Type0 fonts first ask the embedded program, through the descendant's
    /// font file, and then the descendant. The answer is cached in boldState.
    /// </summary>
    public bool IsBold
    {
        get
        {
            if (this.boldState > -1)
                return this.boldState > 0;

            if (this.Dictionary["/BaseFont"] == null)
            {
                switch (this.Type)
                {
                    case PDFCore.Font.FontType.Type0:
                        if (this.descendantFont == null)
                            if (this.Dictionary["/DescendantFonts"] != null)
                            {
                                this.LoadDescendantFont(this.Dictionary["/DescendantFonts"]);
                            }
                            else
                            {
                                boldState = 0;
                                return false;
                            }

                        // The test is exact equality with Bold. A face whose flags are Bold|Italic
                        // does not match here, so the answer then comes from the descendant.
                        SharpFont.StyleFlags tmp0 = SharpFont.StyleFlags.None;
                        if (this.embeddedFontStyle(out tmp0))
                        {
                            if (tmp0 == SharpFont.StyleFlags.Bold)
                            {
                                boldState = 1;
                                return true;
                            }
                        }

                        // The descendant's IsBold is read twice. The second read comes from the
                        // descendant's own boldState cache.
                        boldState = this.descendantFont.IsBold ? (sbyte) 1 : (sbyte) 0;
                        return this.descendantFont.IsBold;
                }

                // A non-Type0 font without /BaseFont is taken as not bold.
                boldState = 0;
                return false;
            }
            else
            {
                if (this.Type == PDFCore.Font.FontType.Type0)
                {
                    if (this.descendantFont == null)
                        if (this.Dictionary["/DescendantFonts"] != null)
                        {
                            this.LoadDescendantFont(this.Dictionary["/DescendantFonts"]);
                        }
                        else
                        {
                            boldState = 0;
                            return false;
                        }

                    SharpFont.StyleFlags tmp0 = SharpFont.StyleFlags.None;
                    if (this.embeddedFontStyle(out tmp0))
                    {
                        if (tmp0 == SharpFont.StyleFlags.Bold)
                        {
                            boldState = 1;
                            return true;
                        }
                    }

                    boldState = this.descendantFont.IsBold ? (sbyte) 1 : (sbyte) 0;
                    return this.descendantFont.IsBold;
                }

                // Substring test on the lowercase name: "/Arial-BoldMT" contains "bold", so it
                // gives 1, and "/Arial-Black" contains "black", so it also gives 1.
                var fontNameLower = this.Dictionary["/BaseFont"].ToLower();

                this.boldState = (sbyte) ((fontNameLower.IndexOf("bold", StringComparison.Ordinal) > -1 ||
                                           fontNameLower.IndexOf("black", StringComparison.Ordinal) > -1)
                    ? 1
                    : 0);
            }

            return this.boldState > 0;
        }
    }

    /// <summary>
    /// Cached in italicState. A font without /BaseFont goes to its descendant when it is Type0 and
    /// is otherwise not italic. Every font with /BaseFont, Type0 included, first asks the embedded
    /// program for exactly Italic and then looks for "italic" or "oblique" in its own name.
    /// </summary>
    public bool IsItalic
    {
        get
        {
            if (this.italicState > -1)
                return this.italicState > 0;

            if (this.Dictionary["/BaseFont"] == null)
            {
                switch (this.Type)
                {
                    case PDFCore.Font.FontType.Type0:
                        if (this.descendantFont == null)
                            if (this.Dictionary["/DescendantFonts"] != null)
                            {
                                this.LoadDescendantFont(this.Dictionary["/DescendantFonts"]);
                            }
                            else
                            {
                                italicState = 0;
                                return false;
                            }

                        var tmpf2 = SharpFont.StyleFlags.None;
                        if (this.embeddedFontStyle(out tmpf2))
                        {
                            if (tmpf2 == SharpFont.StyleFlags.Italic)
                            {
                                italicState = 1;
                                return true;
                            }
                        }

                        italicState = this.descendantFont.IsItalic ? (sbyte) 1 : (sbyte) 0;
                        return this.descendantFont.IsItalic;
                }

                italicState = 0;
                return false;
            }

            // GetFontFileBytes forwards to the descendant for Type0, so a Type0 font with
            // /BaseFont checks the descendant's embedded program here.
            var tmpf = SharpFont.StyleFlags.None;
            if (this.embeddedFontStyle(out tmpf))
            {
                if (tmpf == SharpFont.StyleFlags.Italic)
                {
                    italicState = 1;
                    return true;
                }
            }

            var fontNameLower = this.Dictionary["/BaseFont"].ToLower();
            this.italicState = (sbyte) ((fontNameLower.IndexOf("italic", StringComparison.Ordinal) > -1 ||
                                         fontNameLower.IndexOf("oblique", StringComparison.Ordinal) > -1)
                ? 1
                : 0);

            return this.italicState == 1;
        }
    }

    /// <summary>
    /// Changing this changes the branch taken by every width, style and mapping member.
    /// </summary>
    public PDFCore.Font.FontType Type
    {
        get { return this.fontType; }
        set { this.fontType = value; }
    }

    public System.Collections.Hashtable CharProcs
    {
        get { return this.charProcs; }
    }

    /// <summary>
    /// Starts from the two-byte code 0x0020. For a Type0 font over a CID descendant, it can instead
    /// look up which code the ToUnicode CMap maps to U+0020 and ask the descendant for that width.
    /// A result of zero or less is replaced by a share of the average width: with an average of
    /// 500, that is 400, or 250 when HasNarrowSpaceWidth is set.
    /// </summary>
    public double GetSpaceWidth()
    {
        double tmp;

        tmp = this.GetCharWidth(new byte[] {0, 32});

        switch (this.fontType)
        {
            case PDFCore.Font.FontType.Type0:
                if (this.descendantFont != null)
                {
                    // This path needs a type-2 ToUnicode CMap, an /Encoding dictionary and a
                    // type-1 primary CMap. Then the space is found by reverse lookup rather than
                    // assumed to be code 32.
                    if ((this.descendantFont.Type == PDFCore.Font.FontType.CIDFontType0 ||
                         this.descendantFont.Type == PDFCore.Font.FontType.CIDFontType2) && this.toUnicodeCMap != null &&
                        this.toUnicodeCMap.CMapType == 2 && this.EncodingDict != null && this.PrimaryCMap.CMapType == 1)
                    {
                        byte[] b = this.toUnicodeCMap.ReverseLookupByte(32);
                        if (b != null)
                            tmp = this.descendantFont.GetCharWidth(b);
                    }
                }

                break;
        }

        if (tmp <= 0)
        {
            if (this.HasNarrowSpaceWidth)
                tmp = this.GetAverageWidth() * 0.5f;
            else
                tmp = this.GetAverageWidth() * 0.8f;
        }

        return tmp;
    }

    /// <summary>
    /// The ASCII bytes of all the characters are passed together as one code, not measured one by
    /// one. "A" gives code 65, and a non-ASCII character becomes '?' under Encoding.ASCII. A zero
    /// or negative width falls back to 0.8 of the average width.
    /// </summary>
    public double GetTextWidth(char[] b)
    {
        byte[] a1 = Encoding.ASCII.GetBytes(b);
        double tmp;

        tmp = this.GetCharWidth(a1);

        if (tmp <= 0)
        {
            tmp = this.GetAverageWidth() * 0.8f;
        }

        return tmp;
    }

    /// <summary>
    /// Takes the /DescendantFonts value after PdfValueParser.grf. When it is not an array, its
    /// first token is an object number whose text is fetched. The array's first entry is either an
    /// inline dictionary or a reference. The resulting descendant shares this font's document and
    /// replacement text.
    /// </summary>
    private void LoadDescendantFont(string s)
    {
        int objId = -1;
        s = PdfValueParser.grf(s);

        if (!PdfValueParser.StartsWith(s, '['))
        {
            objId = PdfValueParser.IntParseFast(s.Split(new char[] {' ', '\n'})[0]);
            s = this.document.getObjectAsString(objId);
        }

        string temp = s;
        // A value that gsb cannot read as an array stops loading with an exception, and
        // descendantFont stays null.
        if (!PdfValueParser.gsb(s, out temp))
            throw new ContentParseException("PDF font descendants array parsing error");
        s = PdfValueParser.gny(temp);

        // A reference entry yields its object number. When parsing fails, objId keeps its earlier
        // value: -1, or the array's own object number.
        if (!PdfValueParser.StartsWith(s, '<'))
        {
            try
            {
                objId = PdfValueParser.IntParseFast(s.Split(new char[] {' ', '\n'})[0]);
            }
            catch
            {
            }
        }

        PdfDictionary3 tmp = null;
        if (PdfValueParser.StartsWith(s, '<'))
        {
            // An inline descendant dictionary is wrapped without a stream. objId is -1 when both
            // the array and the dictionary were inline.
            tmp = new PdfDictionary3(-1, objId, new PdfDictionary2(s), null);
        }
        else
        {
            tmp = this.document.getObjectFromID(objId);
        }

        this.descendantFont = new PdfFont(tmp, this.document, this.replacementText);
    }

    /// <summary>
    /// A Type0 font without descendants returns 1.5 times the Times-Roman average width. For a
    /// standard base font it returns the metrics average width. Otherwise it returns the absolute
    /// value of the second /FontBBox number, taken from the descriptor or else from the font
    /// dictionary: "[-166 -225 1000 931]" gives 225. No box gives 0.
    /// </summary>
    public double GetDescent()
    {
        switch (this.Type)
        {
            case PDFCore.Font.FontType.Type0:
                if (this.descendantFont == null)
                    if (this.Dictionary["/DescendantFonts"] != null)
                    {
                        this.LoadDescendantFont(this.Dictionary["/DescendantFonts"]);
                    }
                    else
                    {
                        if (this.defaultWidth == 0)
                        {
                            defaultWidth = this.metrics.GetStandardFont("Times-Roman").AverageWidth();
                        }

                        return this.defaultWidth * 1.5f;
                    }

                return this.descendantFont.GetDescent();
        }

        if (this.Dictionary["/BaseFont"] != null)
        {
            var fontName = this.Dictionary["/BaseFont"];
            if (this.metrics.IsStandardFont(fontName))
                return this.metrics.GetAverageWidth(fontName);
        }

        double maxh = 0;
        string tmp = this.fontDescriptor != null ? this.fontDescriptor["/FontBBox"] : null;
        if (tmp == null)
            tmp = this.Dictionary["/FontBBox"];
        tmp = this.document.gdh(tmp);
        if (tmp != null)
        {
            float[] bb = PdfValueParser.goa(tmp);

            maxh = bb[1];
        }

        return System.Math.Abs(maxh);
    }

    /// <summary>
    /// Reads /FontBBox from the font dictionary only, not from the descriptor. Indirect references
    /// are followed until isPDFObject no longer matches. The parsed array is cached, but an absent
    /// entry is looked up again on each read and gives null.
    /// </summary>
    internal float[] FontBBox
    {
        get
        {
            string temp = this.Dictionary["/FontBBox"];
            int temp1;

            if (this.fontBBox == null)
            {
                if (temp != null)
                {
                    while (PdfValueParser.isPDFObject(temp, out temp1))
                    {
                        temp = this.document.gce(temp1).Trim();
                    }

                    if (temp != null)
                        this.fontBBox = PdfValueParser.goa(temp);
                }
            }

            return this.fontBBox;
        }
    }

    /// <summary>
    /// Caches GetAverageWidth. Because 0 means not computed, a font whose average is 0 recomputes
    /// it on every read.
    /// </summary>
    public double AverageWidth
    {
        get
        {
            if (this.averageWidth == 0)
            {
                this.averageWidth = this.GetAverageWidth();
            }

            return this.averageWidth;
        }
    }

    /// <summary>
    /// CID fonts: the mean of the positive /W widths; if there are none, /DW; then the descriptor
    /// /AvgWidth; otherwise 0. Simple fonts: the mean of the nonzero /Widths entries; otherwise the
    /// standard-font average; then /MissingWidth; otherwise 0. Type0 fonts ask the descendant, or
    /// use the Times-Roman average when there is none.
    /// </summary>
    public float GetAverageWidth()
    {
        switch (this.Type)
        {
            case PDFCore.Font.FontType.Type0:
                if (this.descendantFont == null)
                    if (this.Dictionary["/DescendantFonts"] != null)
                    {
                        this.LoadDescendantFont(this.Dictionary["/DescendantFonts"]);
                    }
                    else
                    {
                        if (this.defaultWidth == 0)
                        {
                            defaultWidth = this.metrics.GetStandardFont("Times-Roman").AverageWidth();
                        }

                        return this.defaultWidth;
                    }

                return this.descendantFont.GetAverageWidth();
        }

        float val = -1f;

        switch (this.Type)
        {
            case PDFCore.Font.FontType.CIDFontType0:
            case PDFCore.Font.FontType.CIDFontType2:
                if (this.Dictionary["/W"] != null)
                {
                    val = 0;
                    // cidWidths is built only once, here or in GetCharWidth, and then reused.
                    if (this.cidWidths == null)
                        this.ParseCidWidths(this.Dictionary["/W"]);
                    var count = 0;
                    foreach (System.Collections.DictionaryEntry de in this.cidWidths)
                    {
                        float tmpw = 0f;

                        tmpw = Convert.ToSingle(de.Value);

                        // Zero and negative widths are left out of the mean. For example, entries
                        // 500, 0 and 700 average to (500 + 700) / 2 = 600.
                        if (tmpw != 0 && tmpw > 0)
                        {
                            val += tmpw;
                            count++;
                        }
                    }

                    // When no positive width is found, val goes back to -1 so that the /DW and
                    // /AvgWidth fallbacks are tried.
                    if (count != 0) val /= count;
                    else val = -1f;
                }

                if (val == -1f && this.Dictionary["/DW"] != null)
                {
                    val = PdfValueParser.FloatParse(Dictionary["/DW"]);
                }

                if (val == -1f && this.fontDescriptor != null && this.fontDescriptor["/AvgWidth"] != null) val = PdfValueParser.FloatParse(this.fontDescriptor["/AvgWidth"]);
                if (val == -1f)
                {
                    val = 0;
                }

                break;

            default:
                var max_width = -1f;
                // If every /Widths entry is 0, avg stays 0 and max_width becomes 0 instead of -1,
                // so none of the later fallbacks run.
                if (this.firstChar != -1 && this.lastChar != -1 && this.widths.Count > 0)
                {
                    var avg = 0f;
                    int acnt = 0;

                    foreach (float wid in this.widths)
                    {
                        if (wid != 0)
                        {
                            acnt++;
                            avg += wid;
                        }
                    }

                    if (acnt != 0) avg /= acnt;
                    max_width = avg;
                }

                if (max_width == -1f && this.Dictionary["/BaseFont"] != null)
                {
                    var temp = this.Dictionary["/BaseFont"];
                    // Keeps only the text before the first '+'. The metrics lookup then uses that
                    // part of the name.
                    if (temp.IndexOf("+") > -1) temp = temp.Substring(0, temp.IndexOf("+"));
                    if (this.metrics.IsStandardFont(temp))
                    {
                        if (this.defaultWidth == 0)
                        {
                            this.defaultWidth = this.metrics.GetStandardFont(temp).AverageWidth();
                        }

                        max_width = this.defaultWidth;
                    }
                }

                if (max_width == -1f)
                {
                    if (this.fontDescriptor != null && this.fontDescriptor["/MissingWidth"] != null)
                    {
                        // /MissingWidth is returned directly. It is parsed invariantly, allowing
                        // only a leading sign and a decimal point.
                        return float.Parse(this.fontDescriptor["/MissingWidth"],
                            NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint,
                            NumberFormatInfo.InvariantInfo);
                    }
                    else
                        max_width = 0;
                }

                return max_width;
        }

        return val;
    }

    /// <summary>
    /// Walks the chain of already-loaded descendants through the field, not the property, and takes
    /// the first /MaxWidth it finds. The font's own descriptor is not consulted, so a font with no
    /// loaded descendant reports 0 and searches again on the next read.
    /// </summary>
    public double MaxWidth
    {
        get
        {
            if (this.maxWidth == 0)
            {
                for (var fnt = this.descendantFont; fnt != null; fnt = fnt.descendantFont)
                {
                    if (fnt.fontDescriptor != null && fnt.fontDescriptor["/MaxWidth"] != null)
                    {
                        this.maxWidth = PdfValueParser.FloatParse(fnt.fontDescriptor["/MaxWidth"]);
                        break;
                    }
                }
            }

            return this.maxWidth;
        }
    }

    /// <summary>
    /// Any font type with /DescendantFonts is loaded on first access. Without that entry the result
    /// is null.
    /// </summary>
    public PdfFont DescendantFont
    {
        get
        {
            if (this.descendantFont == null)
            {
                if (this.Dictionary["/DescendantFonts"] != null)
                {
                    this.LoadDescendantFont((string) this.Dictionary["/DescendantFonts"]);
                }
                else
                    return null;
            }

            return this.descendantFont;
        }
    }

    public bool IsVertical
    {
        get => this.isVertical;
        set => this.isVertical = value;
    }

    /// <summary>
    /// Reads the last four or fewer bytes of the code as a big-endian number. The array is reversed
    /// into bb, which BitConverter reads little-endian on a little-endian machine, and then
    /// reversed back so the caller's array is unchanged. {0x01, 0x02} gives 258, and {0, 32} gives
    /// 32.
    /// </summary>
    public float GetCharWidth(byte[] a)
    {
        byte[] bb = new byte[4];

        Array.Reverse(a);
        Array.Copy(a, 0, bb, 0, Math.Min(4, a.Length));
        Array.Reverse(a);

        int cid = BitConverter.ToInt32(bb, 0);

        switch (this.fontType)
        {
            // A Type0 font without descendants reports the Times-Roman average for every code.
            case PDFCore.Font.FontType.Type0:
                if (this.descendantFont == null)
                    if (this.Dictionary["/DescendantFonts"] != null)
                    {
                        this.LoadDescendantFont(this.Dictionary["/DescendantFonts"]);
                    }
                    else
                    {
                        if (this.defaultWidth == 0)
                        {
                            defaultWidth = this.metrics.GetStandardFont("Times-Roman").AverageWidth();
                        }
                        return this.defaultWidth;
                    }

                if (this.descendantFont.Type == PDFCore.Font.FontType.CIDFontType0 || this.descendantFont.Type == PDFCore.Font.FontType.CIDFontType2)
                {
                    // For the listed Unicode CMap encodings and codes below 127, the code is
                    // replaced by the two bytes {0, cid - 31} before the descendant is asked. Code
                    // 65 becomes {0, 34}.
                    if (this.Dictionary["/Encoding"] != null && cid < 127)
                    {
                        if (this.Dictionary["/Encoding"] == "/UniGB-UCS2-H" ||
                            this.Dictionary["/Encoding"] == "/UniGB-UCS2-V" ||
                            this.Dictionary["/Encoding"] == "/UniKS-UTF16-H" ||
                            this.Dictionary["/Encoding"] == "/UniKS-UCS2-H" ||
                            this.Dictionary["/Encoding"] == "/UniGB-UTF16-H"
                        )
                        {
                            byte[] newb = new byte[]
                            {
                                0, (byte) (cid - 31)
                            };
                            a = newb;
                        }
                    }

                    return this.descendantFont.GetCharWidth(a);
                }
                else
                {
                    // For a descendant that is not a CID font, each byte is first mapped through
                    // this font's GetGlyphBytes. The concatenated bytes become the code given to
                    // the descendant.
                    var res = this.EncodeCidBytes(a);
                    return this.descendantFont.GetCharWidth(res.Data);
                }
            case PDFCore.Font.FontType.CIDFontType0:
            case PDFCore.Font.FontType.CIDFontType2:
                float width = -1;
                if (this.Dictionary["/W"] != null)
                {
                    if (this.cidWidths == null)
                        this.ParseCidWidths(this.Dictionary["/W"]);
                    // Both key types are tried because ParseCidWidths stores int keys for integer
                    // tokens and double keys otherwise.
                    object entry = this.cidWidths[cid];
                    if (entry == null)
                        entry = this.cidWidths[(double) cid];
                    if (entry != null)
                        width = Convert.ToSingle(entry);
                }

                // With no /W entry, this named font answers 0 for codes below 4352 instead of
                // using /DW.
                if (width == -1f && this.PostScriptName == "/HYGoThic-Medium" && cid < 4352)
                {
                    return 0;
                }

                // Code 32 skips /DW when HasNarrowSpaceWidth is set, and then falls to 0.
                if (width == -1f && (!this.HasNarrowSpaceWidth || cid != 32) && this.Dictionary["/DW"] != null)
                {
                    width = PdfValueParser.FloatParse(this.Dictionary["/DW"]);
                }

                if (width == -1f)
                    width = 0;

                return width;
            case PDFCore.Font.FontType.Type1:
            case PDFCore.Font.FontType.Type3:
            case PDFCore.Font.FontType.TrueType:
            case PDFCore.Font.FontType.Type1C:
            default:
                float val = -1;
                if (this.firstChar != -1 && this.lastChar != -1)
                {
                    // Index = code - firstChar. With firstChar 32 and 95 widths, code 40 reads
                    // widths[8]. An index exactly one past the end reuses the last entry, and
                    // anything further falls through to the fallbacks.
                    if (cid >= this.firstChar && cid <= this.lastChar && this.widths.Count != 0)
                    {
                        int w_ndx = cid - firstChar;
                        if (w_ndx < this.widths.Count)
                            val = (float) this.widths[w_ndx];
                        else if (w_ndx == this.widths.Count)
                            val = (float) this.widths[w_ndx - 1];
                    }
                }

                if (val == -1f && this.Dictionary["/BaseFont"] != null)
                {
                    var temp = this.Dictionary["/BaseFont"];
                    if (temp.IndexOf("+") > -1) temp = temp.Substring(0, temp.IndexOf("+"));
                    // Uses the IsStandardFont property, which also requires that no font file is
                    // embedded. The metrics lookup uses temp, the part of the name before any '+'.
                    if (this.IsStandardFont)
                    {
                        // A name from /Differences, or the bytes resolved from it, is looked up in
                        // the standard metrics. Other codes are first converted by GetUnicodeChar.
                        if (this.charCodeNames[cid] != null)
                        {
                            if (this.charCodeNames[cid].GetType() == typeof(string))
                                val = this.metrics.GetStandardFont(temp).GetWidth((string) this.charCodeNames[cid]);
                            else if (this.charCodeNames[cid].GetType() == typeof(byte[]))
                                val = this.metrics.GetStandardFont(temp).ResolveWidth((byte[]) this.charCodeNames[cid]);
                        }
                        else
                        {
                            int cc = 0;
                            // One byte is used as it is, and two bytes form a big-endian value.
                            // Any other length leaves cc at 0.
                            if (a.Length == 1)
                                cc = a[0];
                            else if (a.Length == 2)
                            {
                                cc = a[0] << 8;
                                cc |= a[1];
                            }

                            char c1 = this.GetUnicodeChar(Convert.ToChar(cc));
                            val = this.metrics.GetStandardFont(temp).ResolveWidth(Encoding.BigEndianUnicode.GetBytes(c1.ToString()));
                        }
                    }
                }

                // /MissingWidth is returned before -1 can be, parsed the same way as in
                // GetAverageWidth.
                if (val == -1f && this.fontDescriptor != null && this.fontDescriptor["/MissingWidth"] != null)
                {
                    return float.Parse(this.fontDescriptor["/MissingWidth"],
                        NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint,
                        NumberFormatInfo.InvariantInfo);
                }

                // A TrueType program (/FontFile2) with no other width source gives 0. Otherwise -1
                // is returned, and GetSpaceWidth and GetTextWidth treat that like any value of
                // zero or less.
                if (val == -1f && this.fontDescriptor != null && this.fontDescriptor["/FontFile2"] != null)
                {
                    return 0;
                }

                return val;
        }
    }

    /// <summary>
    /// First inlines indirect references in the /W text, then fills cidWidths from its two entry
    /// forms. The list form "c [w1 w2 ...]" gives consecutive CIDs from c, and the range form "c1
    /// c2 w" gives every CID from c1 to c2 the same width.
    /// </summary>
    private void ParseCidWidths(string s)
    {
        int count;
        int last;
        double first, lastCid, width;
        bool firstIsReal, widthIsReal, isRange;

        // Each pass finds the last "R" token. The object number two tokens before it is read
        // through document.gdd and gog, and the three tokens "id gen R" are replaced by that
        // object's text. The loop stops once no 'R' remains after position 0.
        while (s.IndexOf('R') > 0)
        {
            var arr = PdfValueParser.gof(s);
            if (arr.Length >= 3)
            {
                var refIndex = 2;
                var end = false;
                for (var i = arr.Length - 1; i >= 0; i--)
                {
                    if (arr[i] == "R")
                    {
                        refIndex = i;
                        end = true;
                        break;
                    }
                }

                if (end)
                {
                    var id01 = PdfValueParser.IntParseFast(arr[refIndex - 2]);
                    PdfDictionary2 obj = null;
                    var data = this.document.gdd(id01, out obj);
                    s = PdfValueParser.gog(data);
                    var res = "";
                    for (var i = 0; i < arr.Length; i++)
                    {
                        // Copies the tokens before id and after R unchanged. At the id token it
                        // inserts the object's text and skips the generation number and the R.
                        if (refIndex - i - 2 > 0 || (i - refIndex > 0))
                        {
                            res += " " + arr[i];
                        }
                        else
                        {
                            res += " " + s;
                            i += 2;
                        }
                    }

                    s = res;
                }
            }
        }

        s = PdfValueParser.gog(s);

        this.cidWidths = new System.Collections.Hashtable();

        // Removes spaces next to brackets, so that every number ends at a space or a bracket. For
        // example, "[ 1 [ 500 600 ] 10 20 300 ]" becomes "[1[500 600]10 20 300]".
        while (PdfValueParser.FastIndexOf(s, "[ ") > -1)
            s = s.Replace("[ ", "[");
        while (PdfValueParser.FastIndexOf(s, " [") > -1)
            s = s.Replace(" [", "[");
        while (PdfValueParser.FastIndexOf(s, " ]") > -1)
            s = s.Replace(" ]", "]");
        while (PdfValueParser.FastIndexOf(s, "] ") > -1)
            s = s.Replace("] ", "]");

        // Starts at 1 to skip the outer '['.
        count = 1;
        last = 0;
        first = 0;
        lastCid = 0;
        width = 0;
        firstIsReal = false;
        widthIsReal = false;
        isRange = false;

        // Tracing "[1[500 600]10 20 300]": "1" ends at '[', so this is the list form, giving 1 →
        // 500 and 2 → 600. Then "10" ends at a space, so this is the range form, giving CIDs 10 to
        // 20 → 300. The index then reaches the end of the string.
        while (count < s.Length)
        {
            if (s[count] == ']')
            {
                count++;
                continue;
            }

            // The character after the first token decides the form: a space means range, and '['
            // means list.
            while (s[count + last] != ' ' && s[count + last] != '[')
                last++;
            isRange = s[count + last] == ' '; // "first last width" form
            var kk = s.Substring(count, last);
            firstIsReal = PdfValueParser.gou(kk);
            first = PdfValueParser.FloatParse(kk);
            count += last + 1;
            last = 0;

            if (isRange)
            {
                while (s[count + last] != ' ')
                    last++;
                kk = s.Substring(count, last);
                lastCid = PdfValueParser.FloatParse(kk);
                count += last + 1;
                last = 0;
                while (s[count + last] != ' ' && s[count + last] != ']')
                    last++;
                kk = s.Substring(count, last);
                widthIsReal = PdfValueParser.gou(kk);
                width = PdfValueParser.FloatParse(kk);
                count += last + 1;
                last = 0;
                // Range starts are clamped at 0, and the loop stops at 65535 even when lastCid is
                // higher.
                if (first < 0)
                    first = 0;
                for (; first <= lastCid && first <= ushort.MaxValue; first++)
                {
                    // In the range form an existing key is kept, so the first width given for a
                    // CID wins. int keys are used only when both the CID and width tokens are
                    // integers by gou.
                    if (!firstIsReal && !widthIsReal)
                    {
                        if (!this.cidWidths.ContainsKey((int) first))
                            this.cidWidths.Add((int) first, (int) width);
                    }
                    else
                    {
                        if (!this.cidWidths.ContainsKey(first))
                            this.cidWidths.Add(first, width);
                    }
                }

                continue;
            }

            bool end;
            do
            {
                while (s[count + last] != ' ' && s[count + last] != ']')
                    last++;
                kk = s.Substring(count, last);
                widthIsReal = PdfValueParser.gou(kk);
                width = PdfValueParser.FloatParse(kk);
                count += last + 1;
                last = 0;

                // In the list form, real-real pairs use Add, which throws on a key that already
                // exists. Integer pairs overwrite through the indexer, so the last width wins.
                // Mixed pairs use double keys.
                if (firstIsReal & widthIsReal)
                {
                    this.cidWidths.Add(first, width);
                }
                else if (!firstIsReal && !widthIsReal)
                {
                    this.cidWidths[(int) first] = (int) width;
                }
                else
                    this.cidWidths[first] = width;
                first++;

                // After a width is read, count is one past its terminator. A ']' there ends the
                // list.
                end = s[count - 1] == ']';
            } while (!end);
        }
    }

    /// <summary>
    /// Builds a minimal font whose only dictionary entry is /StandardEncoding, with no document and
    /// a 0.001 FontMatrix. Nothing else is parsed, so fontType keeps its default value and the
    /// width tables stay empty.
    /// </summary>
    public PdfFont(string s) : base(0, 0, new PdfDictionary2("<</Encoding /StandardEncoding>>"), null)
    {
        this.FontMatrix = new Matrix3();
        this.FontMatrix[0, 0] = 0.001f;
        this.FontMatrix[1, 1] = 0.001f;
        this.replacementText = s;
    }

    /// <summary>
    /// Maps /Subtype onto the font type. A /Type1 font whose /FontFile3 stream has /Subtype /Type1C
    /// becomes Type1C, which needs fontDescriptor and document to be set first. A missing or
    /// unknown subtype is treated as TrueType.
    /// </summary>
    public void ParseSubtype()
    {
        switch (this.Dictionary["/Subtype"])
        {
            case "/Type1":
                this.fontType = PDFCore.Font.FontType.Type1;

                if (this.fontDescriptor != null && this.fontDescriptor["/FontFile3"] != null)
                {
                    int fontID = PdfValueParser.IntParseFast(this.fontDescriptor["/FontFile3"].Split(new char[] {' ', '\n'})[0]);
                    PdfDictionary3 ffile = this.document.getObjectFromID(fontID);
                    if ((string) ffile.Dictionary["/Subtype"] == "/Type1C")
                        this.fontType = PDFCore.Font.FontType.Type1C;
                }

                break;
            case "/MMType1":
                this.fontType = PDFCore.Font.FontType.MMType1;
                break;
            case "/Type3":
                this.fontType = PDFCore.Font.FontType.Type3;
                break;
            case "/TrueType":
                this.fontType = PDFCore.Font.FontType.TrueType;
                break;
            case "/Type0":
                this.fontType = PDFCore.Font.FontType.Type0;
                break;
            case "/CIDFontType0":
                this.fontType = PDFCore.Font.FontType.CIDFontType0;
                break;
            case "/CIDFontType2":
                this.fontType = PDFCore.Font.FontType.CIDFontType2;
                break;
            default:
                this.fontType = PDFCore.Font.FontType.TrueType;
                break;
        }
    }

    /// <summary>
    /// Builds an in-memory Type1 font dictionary with WinAnsiEncoding and object numbers of -1. For
    /// example, "Helvetica" gives /BaseFont/Helvetica. ff becomes the replacement text.
    /// </summary>
    internal static PdfFont CreateStandard(string BaseFont, PdfDocument3 p, string ff)
    {
        PdfDictionary3 fakef = new PdfDictionary3(-1, -1, new PdfDictionary2("<</BaseFont/" + BaseFont + "/Encoding/WinAnsiEncoding/Type/Font/Subtype/Type1>>"),
            null);

        return new PdfFont(fakef, p, ff);
    }

    /// <summary>
    /// Parses the dictionary in a fixed order. /FirstChar and /LastChar come first because the
    /// ToUnicode byte length and the /CharSet keys depend on them. The descriptor comes before
    /// ParseSubtype and ReadFontFlags, which read it. /Encoding is parsed before ParseSubtype, so
    /// the GetGlyphData calls made while parsing /Differences still see the default fontType.
    /// </summary>
    public PdfFont(PdfDictionary3 o, PdfDocument3 p, string ff) : base(o.aoyv, o.aoyw, o.Dictionary, o.aoyy)
    {
        int temp;

        this.document = p;
        this.replacementText = ff;

        if (o.Dictionary == null)
            throw new ContentParseException(string.Format("Can not create font object id {0}", o.aoyw));

        if (o.Dictionary["/FirstChar"] != null)
        {
            var fch = o.Dictionary["/FirstChar"];
            // Only the first token of the value is parsed.
            fch = PdfValueParser.gof(fch)[0];
            this.firstChar = PdfValueParser.IntParseFast(fch);
        }

        if (o.Dictionary["/LastChar"] != null)
        {
            var lch = o.Dictionary["/LastChar"];
            lch = PdfValueParser.gof(lch)[0];
            this.lastChar = PdfValueParser.IntParseFast(lch);
        }

        if (o.Dictionary["/ToUnicode"] != null)
        {
            var z = o.Dictionary["/ToUnicode"];
            var uid = 0;
            // Only the first token of the value is used as the object number. A value that does
            // not parse as an integer leaves the font without a ToUnicode CMap.
            if (PdfValueParser.TryIntParseFast(z.Split(new char[] {' ', '\n'})[0], ref uid))
            {
                PdfDictionary3 unobj = p.getObjectFromID(uid);
                byte[] unc = StreamFilters.DecodeStream(unobj, p);
                if (unc != null)
                {
                    string sdata = Encoding.ASCII.GetString(unc);
                    this.toUnicodeCMap = new CMapParser(sdata);
                    // When /LastChar is below 256, the ToUnicode CMap is told to read one-byte
                    // codes.
                    if (this.lastChar != -1 && this.lastChar < 256)
                        this.toUnicodeCMap.CodeByteLength = 1;
                }
            }
        }

        if (o.Dictionary["/FontDescriptor"] != null)
        {
            var fd = o.Dictionary["/FontDescriptor"];
            // The descriptor is either an inline dictionary or a reference whose first token is
            // the object number.
            if (!PdfValueParser.StartsWith(fd, '<'))
            {
                int fdid = PdfValueParser.IntParseFast(fd.Split(new char[] {' ', '\n'})[0]);
                this.fontDescriptor = p.getDictionaryFromID(fdid);
            }
            else
                this.fontDescriptor = new PdfDictionary2(fd);

            // "()" counts as empty. A hex string with a "feff" prefix is decoded four hex digits
            // per UTF-16BE character. A string with an "fffe" or "efbbbf" prefix throws. Any other
            // hex string is decoded two digits per character, and a literal string has its
            // parentheses stripped.
            if (this.fontDescriptor["/CharSet"] != null && this.fontDescriptor["/CharSet"] != "()")
            {
                var cs = this.fontDescriptor["/CharSet"];
                if (PdfValueParser.StartsWith(cs, '<'))
                {
                    var fs = cs.Substring(1, cs.Length - 2).ToLower();
                    if (PdfValueParser.StartsWith(fs, "feff"))
                    {
                        fs = fs.Substring(4);
                        cs = "";
                        for (var i = 0; i < fs.Length; i += 4)
                        {
                            byte[] b = new byte[2];
                            b[0] = Convert.ToByte(fs.Substring(i, 2), 16);
                            b[1] = Convert.ToByte(fs.Substring(i + 2, 2), 16);
                            cs += System.Text.Encoding.BigEndianUnicode.GetString(b);
                        }
                    }
                    else
                    {
                        if (PdfValueParser.StartsWith(fs, "fffe") || PdfValueParser.StartsWith(fs, "efbbbf"))
                            throw new System.Exception("unicoded charstring bytes");
                        cs = "";
                        for (var i = 0; i < fs.Length; i += 2)
                            cs += Convert.ToChar(Convert.ToByte(fs.Substring(i, 2), 16));
                    }
                }
                else if (PdfValueParser.StartsWith(cs, '('))
                    cs = cs.TrimStart('(').TrimEnd(')');

                // Spaces are removed and the first character, the leading '/', is dropped before
                // splitting. "(/A/B/C)" gives A, B and C under keys firstChar, firstChar + 1 and
                // firstChar + 2.
                cs = cs.Replace(" ", "");
                cs = cs.Substring(1);
                var tmp = cs.Split('/');
                for (var i = 0; i < tmp.Length; i++)
                {
                    this.charSetNames.Add(i + firstChar, tmp[i]);
                }
            }
        }

        if (o.Dictionary["/Widths"] != null)
        {
            var w = o.Dictionary["/Widths"];
            // A /Widths value that is not an inline array is a reference. Its first token is the
            // object number, and that object's text is parsed instead.
            if (!PdfValueParser.StartsWith(w, '['))
            {
                int idw = PdfValueParser.IntParseFast(w.Split(new char[] {' ', '\n'})[0]);
                w = p.getObjectAsString(idw).Trim();
            }

            string temprw = w;
            if (!PdfValueParser.gsb(w, out temprw))
                new ContentParseException("PDF Font parsing: no widths array found");
            w = PdfValueParser.gny(temprw);

            // Every token is parsed as a float and appended, so index i holds the width of code
            // firstChar + i.
            var wss = w.Split(new char[] {' ', '\n'}, StringSplitOptions.RemoveEmptyEntries);
            foreach (var w1 in wss)
                this.widths.Add(PdfValueParser.FloatParse(w1));
        }

        // /FontMatrix in the font dictionary takes precedence over one in the descriptor.
        string tmpfm = null;
        if (o.Dictionary["/FontMatrix"] != null)
            tmpfm = o.Dictionary["/FontMatrix"];
        else if (this.fontDescriptor != null && this.fontDescriptor["/FontMatrix"] != null)
            tmpfm = this.fontDescriptor["/FontMatrix"];
        this.FontMatrix = new Matrix3();

        if (tmpfm == null)
        {
            this.FontMatrix[0, 0] = 0.001f;
            this.FontMatrix[1, 1] = 0.001f;
        }
        else
        {
            // Strips the brackets and reads six numbers a b c d e f into [0,0], [0,1], [1,0],
            // [1,1], [2,0] and [2,1]. For example, "[0.001 0 0 0.001 0 0]" gives the same scale as
            // the default.
            tmpfm = tmpfm.Substring(1, tmpfm.Length - 2).Trim();
            var tmfm = tmpfm.Split(new char[] {' '}, StringSplitOptions.RemoveEmptyEntries);
            this.FontMatrix[0, 0] = PdfValueParser.FloatParse(tmfm[0]);
            this.FontMatrix[0, 1] = PdfValueParser.FloatParse(tmfm[1]);
            this.FontMatrix[1, 0] = PdfValueParser.FloatParse(tmfm[2]);
            this.FontMatrix[1, 1] = PdfValueParser.FloatParse(tmfm[3]);
            this.FontMatrix[2, 0] = PdfValueParser.FloatParse(tmfm[4]);
            this.FontMatrix[2, 1] = PdfValueParser.FloatParse(tmfm[5]);
        }

        // Maps each glyph name to the value that isPDFObject gives for its entry. Entries for which isPDFObject
        // fails are not stored.
        if (o.Dictionary["/CharProcs"] != null)
        {
            PdfDictionary2 pd = null;
            var charProc = o.Dictionary["/CharProcs"];
            int ct;
            // /CharProcs is either a reference to a dictionary or an inline dictionary.
            if ((PdfValueParser.isPDFObject(charProc, out temp)))
                pd = p.getDictionaryFromID(temp);
            else
                pd = new PdfDictionary2(charProc);
            foreach (System.Collections.DictionaryEntry de in pd)
                if (PdfValueParser.isPDFObject((string) de.Value, out ct))
                    this.charProcs.Add((string) de.Key, ct);
        }

        if (o.Dictionary["/ToUnicode"] != null)
        {
            var tu = o.Dictionary["/ToUnicode"];
            var uid = 0;
            // The same /ToUnicode stream is decoded again here to keep the raw bytes in
            // toUnicodeData.
            if (PdfValueParser.TryIntParseFast(tu.Split(new char[] {' ', '\n'})[0], ref uid))
            {
                PdfDictionary3 ou = p.getObjectFromID(uid);
                this.toUnicodeData = StreamFilters.DecodeStream(ou, p);
            }
        }

        if (o.Dictionary["/CIDToGIDMap"] != null)
        {
            var cidtogid = o.Dictionary["/CIDToGIDMap"];
            // A reference is resolved. When the object has stream bytes, they are decoded, and if
            // the text from gox trims to "/Identity", they are replaced by a single byte.
            if (PdfValueParser.EndsWith(cidtogid, " R"))
            {
                this.CidToGidMap = p.getObjectFromID(PdfValueParser.IntParseFast(cidtogid.Split(new char[] {' ', '\n'})[0]));
                if (this.CidToGidMap.aoyy != null && this.CidToGidMap.aoyy.Length > 0)
                {
                    this.CidToGidMap.aoyy = StreamFilters.DecodeStream(this.CidToGidMap, p);
                    var tif = PdfValueParser.gox(this.CidToGidMap.aoyy).Trim();
                    if (tif == "/Identity")
                        this.CidToGidMap.aoyy = new byte[1];
                }
            }
            else if (cidtogid.Trim() == "/Identity")
            {
                // The name /Identity gives a synthetic object with no dictionary and one byte of
                // data, the same shape as the stream case above.
                this.CidToGidMap = new PdfDictionary3(0, 0, null, new byte[1]);
            }
        }

        if (o.Dictionary["/Encoding"] != null)
        {
            var r = o.Dictionary["/Encoding"];
            // A name or reference ending in "-V" marks the font as vertical.
            if (PdfValueParser.EndsWith(r, "-V"))
                this.IsVertical = true;
            if (PdfValueParser.StartsWith(r, '<'))
            {
                this.EncodingDict = new PdfDictionary2(r);
            }
            else if (PdfValueParser.EndsWith(r, " R"))
            {
                this.EncodingObject = p.getObjectFromID(PdfValueParser.IntParseFast(r.Split(new char[] {' ', '\n'})[0]));
                this.EncodingDict = this.EncodingObject.Dictionary;
            }
            else
            {
                // Only /UniKS-UCS2-H loads bundled CMaps. The resource names are built from the
                // executing assembly's name plus a suffix, passed through gnc, and parsed into
                // encodingCMap and unicodeCMap. Other names are stored nowhere here; readers
                // compare Dictionary["/Encoding"] directly.
                if (o.Dictionary["/Encoding"] == "/UniKS-UCS2-H")
                {
                    string tmpr128 = ".CMap.UniKS-UCS2-H_gz";
                    string tmpr129 = System.Reflection.Assembly.GetExecutingAssembly().GetName().Name;
                    string tmpr130 = PdfValueParser.gnc(tmpr129 + tmpr128);
                    this.encodingCMap = new CMapParser(tmpr130);
                    tmpr128 = ".CMap.Adobe-Korea1-UCS2_gz";
                    tmpr130 = PdfValueParser.gnc(tmpr129 + tmpr128);
                    this.unicodeCMap = new CMapParser(tmpr130);
                }
            }

            if (this.EncodingDict != null && this.EncodingDict["/Differences"] != null)
            {
                var differ = this.EncodingDict["/Differences"];
                // A referenced /Differences array is fetched with gce. A leading character below
                // '!' is dropped before the brackets are stripped.
                if (PdfValueParser.isPDFObject(differ, out int nd))
                {
                    differ = p.gce(nd);
                    if (differ[0] < '!')
                        differ = differ.Substring(1, differ.Length - 1).Trim();
                }

                if (PdfValueParser.StartsWith(differ, '['))
                    differ = differ.Substring(1, differ.Length - 2).Trim();
                differ = differ.Replace("\n", " ");
                // Putting a space before each '/' splits names written back to back. For example,
                // "[32/space/exclam 65/A]" gives 32 → /space, 33 → /exclam and 65 → /A.
                differ = differ.Replace("/", " /");
                var difs = differ.Split(new char[] {' '}, StringSplitOptions.RemoveEmptyEntries);
                var xx = 0;
                foreach (var d1 in difs)
                {
                    // Tokens that TryIntParseFast accepts reset xx. Every other token is a glyph name and is
                    // stored with its leading '/'.
                    if (!PdfValueParser.TryIntParseFast(d1, ref xx))
                    {
                        this.charCodeNames[xx] = this.GetGlyphData(d1);
                        this.glyphNames[xx] = d1;
                        xx++;
                    }
                }
            }
            else if (this.EncodingDict != null && this.EncodingDict["/Type"] == "/CMap")
            {
                var cm = Encoding.ASCII.GetString(StreamFilters.DecodeStream(this.EncodingObject, p));
                this.encodingCMap = new CMapParser(cm);
                if (this.EncodingDict["/CIDSystemInfo"] != null)
                {
                    int fdid = -1;
                    if (PdfValueParser.isPDFObject(this.EncodingDict["/CIDSystemInfo"], out fdid))
                    {
                        PdfDictionary3 fwo = p.getObjectFromID(fdid);
                        this.cidSystemInfo = fwo.Dictionary;
                    }
                    else
                    {
                        this.cidSystemInfo = new PdfDictionary2(this.EncodingDict["/CIDSystemInfo"]);
                    }
                }
            }
        }

        // Runs after the descriptor has been loaded, because the Type1C check reads /FontFile3.
        // ReadFontFlags then switches on the type set here.
        this.ParseSubtype();

        this.FontFlags = this.ReadFontFlags();
    }

    /// <summary>
    /// Hashtable.Add throws for a character that is already mapped, so each source character can be
    /// mapped only once. The offset is also kept as the pending value.
    /// </summary>
    public void MapCharCode(char src, uint off)
    {
        if (this.charMap == null)
            this.EnsureCharMap();
        this.charMap.Add((uint) src, off);
        this.pendingValue = off;
    }

    public uint GetPendingValue()
    {
        return this.pendingValue;
    }

    public void SetPendingValue(byte off)
    {
        this.pendingValue = off;
    }

    /// <summary>
    /// Returns 0 for an unmapped character, which cannot be told apart from a character mapped to
    /// 0.
    /// </summary>
    public uint GetCharCode(char val)
    {
        if (this.charMap == null)
            this.EnsureCharMap();
        var tmp = this.charMap[(uint) val];
        if (tmp == null)
            return 0;
        return (uint) tmp;
    }

    public void EnsureCharMap()
    {
        if (this.charMap == null)
            this.charMap = new System.Collections.Hashtable();
    }

    /// <summary>
    /// Converts the text to ASCII bytes. Without a ToUnicode CMap they are returned as they are,
    /// with Offset equal to their length. Otherwise each byte goes through MapByteToUnicode and the
    /// results are appended, summing their Offsets. With CodeByteLength 2 and no entries, "AB"
    /// becomes {0,65,0,66} with Offset 4.
    /// </summary>
    internal ByteBuffer EncodeText(string ss)
    {
        byte[] data1 = Encoding.ASCII.GetBytes(ss);

        if (this.toUnicodeCMap == null)
            return new ByteBuffer(data1, data1.Length);

        byte[] data = data1;
        ByteBuffer res = new ByteBuffer(null, 0);
        for (var i = 0; i < data.Length; i++)
        {
            byte b = data[i];
            ByteBuffer val = this.MapByteToUnicode(b);
            if (val != null)
            {
                if (res.Data == null || res.Offset == 0)
                {
                    res.Data = val.Data;
                    res.Offset = val.Offset;
                }
                else
                {
                    res.Offset += val.Offset;
                    var arr = new byte[res.Data.Length + val.Data.Length];
                    Array.Copy(res.Data, 0, arr, 0, res.Data.Length);
                    Array.Copy(val.Data, 0, arr, res.Data.Length, val.Data.Length);
                    res.Data = arr;
                }
            }
        }

        return res;
    }

    /// <summary>
    /// Maps each byte with GetGlyphBytes and appends the results, summing Offsets. Null results are
    /// skipped. While the running Offset is still 0, the next result replaces the data instead of
    /// being appended.
    /// </summary>
    private ByteBuffer EncodeCidBytes(byte[] data)
    {
        ByteBuffer res = new ByteBuffer(null, 0);
        foreach (byte b in data)
        {
            ByteBuffer val = this.GetGlyphBytes(b);
            if (val != null)
            {
                if (res.Data == null || res.Offset == 0)
                {
                    res.Data = val.Data;
                    res.Offset = val.Offset;
                }
                else
                {
                    res.Offset += val.Offset;
                    var arr = new byte[res.Data.Length + val.Data.Length];
                    Array.Copy(res.Data, 0, arr, 0, res.Data.Length);
                    Array.Copy(val.Data, 0, arr, res.Data.Length, val.Data.Length);
                    res.Data = arr;
                }
            }
        }

        return res;
    }

    /// <summary>
    /// Reads the bytes as a big-endian number. A UTF-16 value must be exactly 2 bytes, and a utf32
    /// value 2 or 3 bytes. Values from 0xD800 to 0xDFFF are rejected, and a utf32 value above
    /// 0x10FFFF is rejected. For example, {0xD8, 0x00} gives 0xD800 and returns false.
    /// </summary>
    private static bool IsValidUnicode(byte[] data, bool utf32)
    {
        if (utf32 && data.Length > 3)
            return false;
        if (!utf32 && data.Length > 2)
            return false;
        if (data.Length < 2)
            return false;

        int n = 0;
        foreach (var b in data)
            n = (n << 8) | b;

        if (n > 0xD7FF && n < 0xe000)
            return false;

        return !(utf32 && n > 0x10ffff);
    }

    /// <summary>
    /// Accepts only uppercase hex digits, so a name such as "/uni00e9" is not treated as hex.
    /// </summary>
    private static bool IsHexString(string s)
    {
        string hexdigits = "0123456789ABCDEF";

        foreach (var c in s)
        {
            if (hexdigits.IndexOf(c) < 0)
                return false;
        }

        return true;
    }

    /// <summary>
    /// Maps one code byte to UTF-16BE. It tries, in order: the /Differences entry; the named base
    /// encodings; Identity-H; a standard font without /Encoding; /KSC encodings; a one-byte
    /// ToUnicode CMap; the encoding CMap; ZapfDingbats; a pdfDocTable or replacement fallback when
    /// there is no ToUnicode CMap; and finally ToUnicode MatchCode. A null result means the code
    /// could not be mapped.
    /// </summary>
    public ByteBuffer GetGlyphBytes(byte ib)
    {
        var b = Convert.ToInt32(ib);
        byte[] utf16b = new byte[0];
        if (this.charCodeNames[b] != null)
        {
            if (this.charCodeNames[b].GetType() == typeof(string))
            {
                string glyphName = (string) this.charCodeNames[b];
                // A suffix after '_' is cut off only when '_' comes after position 2. "/uni0041_1"
                // becomes "/uni0041", while "/A_1" is kept whole.
                int sepIndex = glyphName.IndexOf('_');
                if (sepIndex > 2)
                    glyphName = glyphName.Substring(0, sepIndex);

                // "/uni" must be tested before "/u", because every "/uni" name also starts with
                // "/u". The hex must give exactly 2 bytes here, but may give 2 or 3 bytes in the
                // "/u" form.
                if (PdfValueParser.StartsWith(glyphName, "/uni") && IsHexString(glyphName.Substring(4)))
                {
                    byte[] uniBytes = PdfValueParser.gop(glyphName.Substring(4));
                    if (IsValidUnicode(uniBytes, false))
                        return new ByteBuffer(uniBytes, 1);
                }
                else if (PdfValueParser.StartsWith(glyphName, "/u") && IsHexString(glyphName.Substring(2)))
                {
                    byte[] uBytes = PdfValueParser.gop(glyphName.Substring(2));
                    if (IsValidUnicode(uBytes, true))
                        return new ByteBuffer(uBytes, 1);
                }
                else
                {
                    // A name with exactly one character after the slash, such as "/A", maps to
                    // that character itself.
                    if (glyphName.Length == 2)
                        return new ByteBuffer(Encoding.BigEndianUnicode.GetBytes(glyphName.Substring(1)), 1);

                    // A standard font tries FontLookup2 for the name. If that finds nothing, it
                    // uses the replacement text, or the raw code in two bytes flagged with true.
                    if (this.metrics.IsStandardFont(this.Dictionary["/BaseFont"]))
                    {
                        byte[] nameBytes = FontLookup2.GetData(glyphName);
                        if (nameBytes != null)
                            return new ByteBuffer(nameBytes, nameBytes.Length / 2);
                        if (this.replacementText.Length == 0)
                            return new ByteBuffer(new byte[] {0, ib}, 1, true);
                        nameBytes = Encoding.BigEndianUnicode.GetBytes(this.replacementText);
                        return new ByteBuffer(nameBytes, nameBytes.Length / 2);
                    }
                }

                // A name that nothing above resolved goes through ToUnicode for a non-standard
                // font. Otherwise the code itself is returned as {0, code}.
                if (this.toUnicodeCMap != null && !this.metrics.IsStandardFont(this.Dictionary["/BaseFont"]))
                {
                    utf16b = this.toUnicodeCMap.LookupByte(ib);
                    if (utf16b != null)
                        return new ByteBuffer(utf16b, utf16b.Length / 2);
                }

                return new ByteBuffer(new byte[] {0, ib}, 1);
            }

            // For byte-array entries, a non-standard font with ToUnicode prefers the CMap.
            // ZapfDingbats maps the entry's first byte through DingbatsTable. Otherwise the stored
            // bytes are returned.
            if (this.toUnicodeCMap != null && !this.metrics.IsStandardFont(this.Dictionary["/BaseFont"]))
            {
                utf16b = this.toUnicodeCMap.LookupByte(ib);
                if (utf16b != null)
                    return new ByteBuffer(utf16b, utf16b.Length / 2);
            }
            else if ((this.Dictionary["/BaseFont"] != null) && (this.Dictionary["/BaseFont"] == "/ZapfDingbats"))
            {
                utf16b = (byte[]) this.charCodeNames[b];
                if (DingbatsTable.DingbatsToUnicode.ContainsKey((int) utf16b[0]))
                {
                    byte[] fbb = BitConverter.GetBytes((short) DingbatsTable.DingbatsToUnicode[(int) utf16b[0]]);
                    Array.Reverse(fbb);
                    return new ByteBuffer(fbb, fbb.Length / 2);
                }
            }

            utf16b = (byte[]) this.charCodeNames[b];
            return new ByteBuffer(utf16b, utf16b.Length / 2);
        }

        byte[] bb;
        // The encoding is matched either by the /Encoding name or by /BaseEncoding in the encoding
        // dictionary. The four branches below use the same test.
        if ((this.Dictionary["/Encoding"] == "/WinAnsiEncoding") ||
            ((this.EncodingDict != null) && (this.EncodingDict["/BaseEncoding"] == "/WinAnsiEncoding")))
        {
            // A ToUnicode CMap whose name is not "UCS" takes precedence over the WinAnsi table.
            if (this.toUnicodeCMap != null && this.toUnicodeCMap.CMapName != "UCS")
            {
                utf16b = this.toUnicodeCMap.LookupByte(ib);
                if (utf16b != null)
                    return new ByteBuffer(utf16b, utf16b.Length / 2);
            }

            // A code missing from winAnsiTable and above 32 takes the table's entry for 149. Codes
            // of 32 or below give the replacement text, or the raw byte flagged with true.
            bb = (byte[]) winAnsiTable[b];
            if (bb != null)
                utf16b = bb;
            else if (b > 32)
                utf16b = (byte[]) winAnsiTable[149];
            else
            {
                if (replacementText.Length == 0)
                    return new ByteBuffer(new byte[] {ib}, 1, true);
                else
                    utf16b = Encoding.BigEndianUnicode.GetBytes(this.replacementText);
            }

            return new ByteBuffer(utf16b, utf16b.Length / 2);
        }

        // PDFDoc, MacRoman, MacExpert and Standard use the same shape. Table hit, else replacement
        // text, else the raw byte flagged with true.
        if ((this.Dictionary["/Encoding"] == "/PDFDocEncoding") ||
            ((this.EncodingDict != null) && (this.EncodingDict["/BaseEncoding"] == "/PDFDocEncoding")))
        {
            bb = (byte[]) pdfDocTable[b];
            if (bb != null)
                utf16b = bb;
            else
            {
                if (replacementText.Length == 0)
                    return new ByteBuffer(new byte[] {ib}, 1, true);
                else
                    utf16b = Encoding.BigEndianUnicode.GetBytes(this.replacementText);
            }

            return new ByteBuffer(utf16b, utf16b.Length / 2);
        }

        if ((this.Dictionary["/Encoding"] == "/MacRomanEncoding") ||
            ((this.EncodingDict != null) && (this.EncodingDict["/BaseEncoding"] == "/MacRomanEncoding")))
        {
            bb = (byte[]) macRomanTable[b];
            if (bb != null)
                utf16b = bb;
            else
            {
                if (replacementText.Length == 0)
                    return new ByteBuffer(new byte[] {ib}, 1, true);
                else
                    utf16b = Encoding.BigEndianUnicode.GetBytes(this.replacementText);
            }

            return new ByteBuffer(utf16b, utf16b.Length / 2);
        }

        if ((this.Dictionary["/Encoding"] == "/MacExpertEncoding") ||
            ((this.EncodingDict != null) && (this.EncodingDict["/BaseEncoding"] == "/MacExpertEncoding")))
        {
            bb = (byte[]) macExpertTable[b];
            if (bb != null)
                utf16b = bb;
            else
            {
                if (replacementText.Length == 0)
                    return new ByteBuffer(new byte[] {ib}, 1, true);
                else
                    utf16b = Encoding.BigEndianUnicode.GetBytes(this.replacementText);
            }

            return new ByteBuffer(utf16b, utf16b.Length / 2);
        }

        if ((this.Dictionary["/Encoding"] == "/StandardEncoding") ||
            ((this.EncodingDict != null) && (this.EncodingDict["/BaseEncoding"] == "/StandardEncoding")))
        {
            bb = (byte[]) standardTable[b];
            if (bb != null)
                utf16b = bb;
            else
            {
                if (replacementText.Length == 0)
                    return new ByteBuffer(new byte[] {ib}, 1, true);
                else
                    utf16b = Encoding.BigEndianUnicode.GetBytes(this.replacementText);
            }

            return new ByteBuffer(utf16b, utf16b.Length / 2);
        }

        // Applies only to a non-embedded Identity-H font with no encoding dictionary and no
        // ToUnicode CMap. When the descendant's /CIDSystemInfo has Registry (Adobe), Ordering
        // (Identity) and Supplement 0, the code indexes Placeholder.hxy and the value is reversed
        // into big-endian order. Any other case, or any exception, gives two zero bytes.
        if ((this.Dictionary["/Encoding"] == "/Identity-H") && this.EncodingDict == null && this.toUnicodeCMap == null &&
            this.DescendantFont.HasCidSystemInfo && this.GetFontFileNumber() == -1)
        {
            try
            {
                string cs = this.DescendantFont.Dictionary["/CIDSystemInfo"];

                PdfDictionary2 cs1 = PdfValueParser.isPDFObject(cs, out int oid) ? this.document.getObjectFromID(oid).Dictionary : new PdfDictionary2(cs);
                if ((cs1["/Registry"] == "(Adobe)") && (cs1["/Ordering"] == "(Identity)") &&
                    (cs1["/Supplement"] != null) && (cs1["/Supplement"] == "0"))
                {
                    var tt = BitConverter.GetBytes(Placeholder.hxy[(int) ib]);
                    Array.Reverse(tt);
                    return new ByteBuffer(tt, 1);
                }

                return new ByteBuffer(new byte[2], 1);
            }
            catch (System.Exception)
            {
                return new ByteBuffer(new byte[2], 1);
            }
        }

        // A standard font with no /Encoding and a one-byte-valued ToUnicode CMap uses the direct
        // lookup. Otherwise MatchCode decides: null passes through, an Offset of 0 gives the
        // replacement text or the raw byte, and any other result is returned as it is. Without
        // ToUnicode the result is {0, code}.
        if ((this.Dictionary["/Encoding"] == null) && this.metrics.IsStandardFont(this.Dictionary["/BaseFont"]))
        {
            if (this.toUnicodeCMap != null)
            {
                // simple font: unicode one byte
                if (this.toUnicodeCMap.ValueByteLength == 1)
                {
                    byte[] xc = this.toUnicodeCMap.LookupByte(ib);
                    if (xc != null)
                        return new ByteBuffer(xc, 1, false);
                }

                var gg = this.toUnicodeCMap.MatchCode(ib);
                if (gg == null)
                    return null;
                else if (gg.Offset == 0)
                {
                    if (this.replacementText.Length == 0)
                        return new ByteBuffer(new byte[] {ib}, 1, true);
                    else
                        return new ByteBuffer(Encoding.BigEndianUnicode.GetBytes(this.replacementText), 1);
                }
                else
                    return gg;
            }

            return new ByteBuffer(new byte[] {0, ib}, 1);
        }

        if ((this.Dictionary["/Encoding"] != null) && (this.Dictionary["/Encoding"].IndexOf("/KSC") == 0))
            // unicode (assumed) on cid text
            return new ByteBuffer(new byte[] {ib}, 1, true);

        // For a ToUnicode CMap with one-byte values and at least one mapping, the code is tried as
        // one byte and then as {0, code}. When neither maps, the raw byte is returned if codes are
        // one byte long; otherwise the result is null.
        if (this.toUnicodeCMap != null && this.toUnicodeCMap.ValueByteLength == 1 && this.toUnicodeCMap.MappingCount > 0)
        {
            byte[] ff = this.toUnicodeCMap.LookupByte(ib);
            if (ff == null) ff = this.toUnicodeCMap.LookupBytes(new byte[] {0, ib});
            if (ff == null)
            {
                if (this.toUnicodeCMap.CodeByteLength == 1)
                    return new ByteBuffer(new byte[] {ib}, 1, false);
                else
                    return null;
            }

            return new ByteBuffer(ff, 1, false);
        }

        // Once an encoding CMap exists, its lookup is final. A miss returns null without trying
        // the later fallbacks.
        if (this.encodingCMap != null)
        {
            bb = this.encodingCMap.LookupByte(ib);
            if (bb != null)
            { return new ByteBuffer(bb, bb.Length / 2); }
            else
            {
                return null;
            }
        }

        // ZapfDingbats codes missing from DingbatsTable give null.
        if ((this.Dictionary["/BaseFont"] != null) && (this.Dictionary["/BaseFont"] == "/ZapfDingbats"))
        {
            if (DingbatsTable.DingbatsToUnicode.ContainsKey(b))
            {
                byte[] fbb = BitConverter.GetBytes((short) DingbatsTable.DingbatsToUnicode[b]);
                Array.Reverse(fbb);
                return new ByteBuffer(fbb, fbb.Length / 2);
            }

            return null;
        }

        // Without a ToUnicode CMap, TrueType fonts and non-standard fonts that are neither Type1
        // nor Type1C use pdfDocTable. All other fonts get the replacement text or the raw byte.
        if (this.toUnicodeCMap == null)
        {
            if ((!this.metrics.IsStandardFont(this.Dictionary["/BaseFont"]) && Type != PDFCore.Font.FontType.Type1 &&
                 Type != PDFCore.Font.FontType.Type1C) || Type == PDFCore.Font.FontType.TrueType)
            {
                byte[] cb = (byte[]) pdfDocTable[b];
                if (cb != null)
                    utf16b = cb;
                else
                {
                    if (replacementText.Length == 0)
                        return new ByteBuffer(new byte[] {ib}, 1, true);
                    else
                        utf16b = Encoding.BigEndianUnicode.GetBytes(replacementText);
                }

                return new ByteBuffer(utf16b, utf16b.Length / 2);
            }
            else
            {
                if (replacementText.Length == 0)
                    return new ByteBuffer(new byte[] {ib}, 1, true);
                else
                    return new ByteBuffer(Encoding.BigEndianUnicode.GetBytes(this.replacementText.ToString()), 1);
            }
        }

        // Last resort for a ToUnicode CMap that matched none of the earlier shapes. A result with
        // Offset 0 becomes the raw byte flagged with true.
        ByteBuffer result = this.toUnicodeCMap.MatchCode(ib);
        if (result == null)
            return null;
        if (result.Offset == 0)
            return new ByteBuffer(new byte[] {ib}, 1, true);
        return result;
    }

    /// <summary>
    /// Two-stage lookup: the code goes through encodingCMap, and then, when it is set, through
    /// unicodeCMap. A miss at either stage, or no encodingCMap, gives null.
    /// </summary>
    public ByteBuffer ConvertWithCMaps(byte[] data)
    {
        if (this.encodingCMap != null)
        {
            byte[] buf = this.encodingCMap.LookupBytes(data);
            if (buf != null)
            {
                if (this.unicodeCMap != null)
                {
                    byte[] buf1;
                    buf1 = this.unicodeCMap.LookupBytes(buf);
                    if (buf1 == null)
                        return null;
                    return new ByteBuffer(buf1, buf1.Length / 2);
                }

                return new ByteBuffer(buf, buf.Length / 2);
            }
        }

        return null;
    }

    /// <summary>
    /// Looks the whole code up in the ToUnicode CMap. On a miss, a two-byte code {0, x} with x ≠ 0
    /// becomes the single byte x. For example, an unmapped {0, 65} gives {65}. Anything else, or no
    /// CMap, gives null.
    /// </summary>
    public ByteBuffer MapToUnicode(byte[] data)
    {
        if (this.toUnicodeCMap != null)
        {
            byte[] buf = this.toUnicodeCMap.LookupBytes(data);
            if (buf != null)
            {
                return new ByteBuffer(buf, buf.Length / 2);
            }
            else if (data != null)
            {
                if (data.Length == 2 && data[0] == 0 && data[1] != 0)
                {
                    return new ByteBuffer(new byte[] {data[1]}, 1, false);
                }
            }
        }

        return null;
    }

    /// <summary>
    /// Unmapped codes are padded to the CMap's code length: {0, ch} for two-byte codes and {ch}
    /// otherwise. Without a CMap the result is {ch}. Offset here is the byte length, not a
    /// character count.
    /// </summary>
    internal ByteBuffer MapByteToUnicode(byte ch)
    {
        byte[] utf16b = null;
        if (this.toUnicodeCMap != null)
        {
            utf16b = this.toUnicodeCMap.LookupByte(ch);
            if (utf16b == null)
                if (this.toUnicodeCMap.CodeByteLength == 2)
                    utf16b = new byte[] {0, ch};
                else
                    utf16b = new byte[] {ch};
        }

        if (utf16b != null)
            return new ByteBuffer(utf16b, utf16b.Length);

        return new ByteBuffer(new byte[] {ch}, 1);
    }

    /// <summary>
    /// Resolution order for a /Differences name: FontLookup2 data, copied into a new array; then
    /// "/uni" plus uppercase hex through gop; then one byte from FontLookup2.GetCode for a
    /// ZapfDingbats "/a" name. An unresolved name is returned as the string itself, which is why
    /// charCodeNames holds both types.
    /// </summary>
    private object GetGlyphData(string n)
    {
        byte[] data = FontLookup2.GetData(n);
        byte[] me;
        if (data != null)
        {
            me = new byte[data.Length];
            Array.Copy(data, 0, me, 0, data.Length);
        }
        else if (PdfValueParser.StartsWith(n, "/uni") && IsHexString(n.Substring(4)))
        {
            me = PdfValueParser.gop(n.Substring(4));
        }
        else if ((this.BaseFontName == "/ZapfDingbats") && (PdfValueParser.StartsWith(n, "/a")))
        {
            me = new byte[1];
            me[0] = FontLookup2.GetCode(n);
        }
        else
            me = null;

        return me != null ? (object) me : n;
    }

    /// <summary>
    /// Tries standardTable first and then macRomanTable, returning the first UTF-16 character
    /// found. Codes in neither table are returned unchanged.
    /// </summary>
    public char ToUnicodeFromStandard(char code)
    {
        int b = Convert.ToInt32(code);

        byte[] tt = (byte[]) standardTable[b];
        if (tt != null)
            return Encoding.BigEndianUnicode.GetString(tt)[0];
        byte[] w = (byte[]) macRomanTable[b];
        if (w != null)
            return Encoding.BigEndianUnicode.GetString(w)[0];
        return code;
    }

    /// <summary>
    /// A font with a descendant always defers to it, and DescendantFont may load it here. The named
    /// encodings are checked in the same order as in GetGlyphBytes. Then come the standard-table
    /// fallback, IntegerMap for /KSC and /GB names, and DingbatsTable; otherwise the code is
    /// returned unchanged.
    /// </summary>
    public char GetUnicodeChar(char code)
    {
        var b = Convert.ToInt32(code);
        char val = code;

        if (this.DescendantFont != null)
            return this.DescendantFont.GetUnicodeChar(code);

        if ((this.Dictionary["/Encoding"] == "/WinAnsiEncoding") ||
            ((this.EncodingDict != null) && (this.EncodingDict["/BaseEncoding"] == "/WinAnsiEncoding")))
        {
            byte[] bb = (byte[]) winAnsiTable[b];
            if (bb != null)
                val = Encoding.BigEndianUnicode.GetString(bb)[0];
        }
        else if ((this.Dictionary["/Encoding"] == "/PDFDocEncoding") ||
                 ((this.EncodingDict != null) && (this.EncodingDict["/BaseEncoding"] == "/PDFDocEncoding")))
        {
            byte[] bb = (byte[]) pdfDocTable[b];
            if (bb != null)
                val = Encoding.BigEndianUnicode.GetString(bb)[0];
        }
        else if ((this.Dictionary["/Encoding"] == "/MacRomanEncoding") ||
                 ((this.EncodingDict != null) && (this.EncodingDict["/BaseEncoding"] == "/MacRomanEncoding")))
        {
            byte[] bb = (byte[]) macRomanTable[b];
            if (bb != null)
                val = Encoding.BigEndianUnicode.GetString(bb)[0];
        }
        else if ((this.Dictionary["/Encoding"] == "/MacExpertEncoding") ||
                 ((this.EncodingDict != null) && (this.EncodingDict["/BaseEncoding"] == "/MacExpertEncoding")))
        {
            byte[] bb = (byte[]) macExpertTable[b];
            if (bb != null)
                val = Encoding.BigEndianUnicode.GetString(bb)[0];
        }
        else if ((this.Dictionary["/Encoding"] == "/StandardEncoding") ||
                 ((this.EncodingDict != null) && (this.EncodingDict["/BaseEncoding"] == "/StandardEncoding")))
        {
            byte[] bb = (byte[]) standardTable[b];
            if (bb != null)
                val = Encoding.BigEndianUnicode.GetString(bb)[0];
        }
        else if (this.IsStandardFont && ((this.Dictionary["/Encoding"] == null) && (this.PostScriptName.ToLower().IndexOf("zapfdingbats")
            .Equals(-1) && this.PostScriptName.ToLower().IndexOf("symbol").Equals(-1))))
        {
            byte[] bb = (byte[]) standardTable[b];

            if (bb != null)
                val = Encoding.BigEndianUnicode.GetString(bb)[0];
        }
        else if ((this.Dictionary["/Encoding"] != null) && (this.Dictionary["/Encoding"].IndexOf("/KSC") == 0 ||
                                                      this.Dictionary["/Encoding"].IndexOf("/GB") == 0))
            val = Convert.ToChar(IntegerMap.Mappings[b]);
        else if ((this.Dictionary["/BaseFont"] != null) && (this.Dictionary["/BaseFont"] == "/ZapfDingbats") &&
                 DingbatsTable.DingbatsToUnicode.ContainsKey(b))
            val = Convert.ToChar(DingbatsTable.DingbatsToUnicode[b]);
        else
            val = code;

        return val;
    }

    /// <summary>
    /// Fills the five code tables. Each entry maps a code to the high and low bytes of one UTF-16
    /// value. Codes that are not listed are absent, and callers take their fallback for them.
    /// </summary>
    static PdfFont()
    {
        macExpertTable = new System.Collections.Hashtable();
        macExpertTable.Add(235, new byte[] {0, 100});
        macExpertTable.Add(234, new byte[] {0, 115});
        macExpertTable.Add(233, new byte[] {0, 105});
        macExpertTable.Add(230, new byte[] {0, 116});
        macExpertTable.Add(229, new byte[] {0, 114});
        macExpertTable.Add(228, new byte[] {0, 101});
        macExpertTable.Add(226, new byte[] {0, 48});
        macExpertTable.Add(225, new byte[] {0, 57});
        macExpertTable.Add(224, new byte[] {0, 55});
        macExpertTable.Add(223, new byte[] {0, 54});
        macExpertTable.Add(222, new byte[] {0, 53});
        macExpertTable.Add(221, new byte[] {0, 52});
        macExpertTable.Add(220, new byte[] {0, 179});
        macExpertTable.Add(219, new byte[] {0, 178});
        macExpertTable.Add(218, new byte[] {0, 185});
        macExpertTable.Add(216, new byte[] {0, 255});
        macExpertTable.Add(214, new byte[] {0, 161});
        macExpertTable.Add(209, new byte[] {0, 45});
        macExpertTable.Add(208, new byte[] {32, 18});
        macExpertTable.Add(207, new byte[] {0, 111});
        macExpertTable.Add(201, new byte[] {0, 184});
        macExpertTable.Add(194, new byte[] {1, 66});
        macExpertTable.Add(193, new byte[] {0, 49});
        macExpertTable.Add(192, new byte[] {0, 191});
        macExpertTable.Add(191, new byte[] {0, 248});
        macExpertTable.Add(190, new byte[] {0, 230});
        macExpertTable.Add(189, new byte[] {1, 126});
        macExpertTable.Add(188, new byte[] {0, 48});
        macExpertTable.Add(187, new byte[] {0, 57});
        macExpertTable.Add(185, new byte[] {0, 254});
        macExpertTable.Add(182, new byte[] {0, 36});
        macExpertTable.Add(180, new byte[] {0, 253});
        macExpertTable.Add(179, new byte[] {0, 46});
        macExpertTable.Add(178, new byte[] {0, 44});
        macExpertTable.Add(176, new byte[] {0, 53});
        macExpertTable.Add(175, new byte[] {0, 111});
        macExpertTable.Add(174, new byte[] {2, 199});
        macExpertTable.Add(172, new byte[] {0, 168});
        macExpertTable.Add(170, new byte[] {0, 50});
        macExpertTable.Add(169, new byte[] {0, 162});
        macExpertTable.Add(167, new byte[] {1, 97});
        macExpertTable.Add(166, new byte[] {0, 55});
        macExpertTable.Add(165, new byte[] {0, 56});
        macExpertTable.Add(164, new byte[] {0, 54});
        macExpertTable.Add(163, new byte[] {0, 51});
        macExpertTable.Add(162, new byte[] {0, 52});
        macExpertTable.Add(161, new byte[] {0, 56});
        macExpertTable.Add(159, new byte[] {0, 252});
        macExpertTable.Add(158, new byte[] {0, 251});
        macExpertTable.Add(157, new byte[] {0, 249});
        macExpertTable.Add(156, new byte[] {0, 250});
        macExpertTable.Add(155, new byte[] {0, 245});
        macExpertTable.Add(154, new byte[] {0, 246});
        macExpertTable.Add(153, new byte[] {0, 244});
        macExpertTable.Add(152, new byte[] {0, 242});
        macExpertTable.Add(151, new byte[] {0, 243});
        macExpertTable.Add(150, new byte[] {0, 241});
        macExpertTable.Add(149, new byte[] {0, 239});
        macExpertTable.Add(148, new byte[] {0, 238});
        macExpertTable.Add(147, new byte[] {0, 236});
        macExpertTable.Add(146, new byte[] {0, 237});
        macExpertTable.Add(145, new byte[] {0, 235});
        macExpertTable.Add(144, new byte[] {0, 234});
        macExpertTable.Add(143, new byte[] {0, 232});
        macExpertTable.Add(142, new byte[] {0, 233});
        macExpertTable.Add(141, new byte[] {0, 231});
        macExpertTable.Add(140, new byte[] {0, 229});
        macExpertTable.Add(139, new byte[] {0, 227});
        macExpertTable.Add(138, new byte[] {0, 228});
        macExpertTable.Add(137, new byte[] {0, 226});
        macExpertTable.Add(136, new byte[] {0, 224});
        macExpertTable.Add(135, new byte[] {0, 225});
        macExpertTable.Add(130, new byte[] {0, 162});
        macExpertTable.Add(129, new byte[] {0, 97});
        macExpertTable.Add(126, new byte[] {2, 220});
        macExpertTable.Add(125, new byte[] {0, 82});
        macExpertTable.Add(124, new byte[] {0, 49});
        macExpertTable.Add(123, new byte[] {32, 161});
        macExpertTable.Add(122, new byte[] {0, 122});
        macExpertTable.Add(121, new byte[] {0, 121});
        macExpertTable.Add(120, new byte[] {0, 120});
        macExpertTable.Add(119, new byte[] {0, 119});
        macExpertTable.Add(118, new byte[] {0, 118});
        macExpertTable.Add(117, new byte[] {0, 117});
        macExpertTable.Add(116, new byte[] {0, 116});
        macExpertTable.Add(115, new byte[] {0, 115});
        macExpertTable.Add(114, new byte[] {0, 114});
        macExpertTable.Add(113, new byte[] {0, 113});
        macExpertTable.Add(112, new byte[] {0, 112});
        macExpertTable.Add(111, new byte[] {0, 111});
        macExpertTable.Add(110, new byte[] {0, 110});
        macExpertTable.Add(109, new byte[] {0, 109});
        macExpertTable.Add(108, new byte[] {0, 108});
        macExpertTable.Add(107, new byte[] {0, 107});
        macExpertTable.Add(106, new byte[] {0, 106});
        macExpertTable.Add(105, new byte[] {0, 105});
        macExpertTable.Add(104, new byte[] {0, 104});
        macExpertTable.Add(103, new byte[] {0, 103});
        macExpertTable.Add(102, new byte[] {0, 102});
        macExpertTable.Add(101, new byte[] {0, 101});
        macExpertTable.Add(100, new byte[] {0, 100});
        macExpertTable.Add(99, new byte[] {0, 99});
        macExpertTable.Add(98, new byte[] {0, 98});
        macExpertTable.Add(97, new byte[] {0, 97});
        macExpertTable.Add(96, new byte[] {0, 96});
        macExpertTable.Add(95, new byte[] {0, 45});
        macExpertTable.Add(94, new byte[] {2, 198});
        macExpertTable.Add(93, new byte[] {0, 41});
        macExpertTable.Add(91, new byte[] {0, 40});
        macExpertTable.Add(90, new byte[] {251, 4});
        macExpertTable.Add(89, new byte[] {251, 3});
        macExpertTable.Add(88, new byte[] {0, 102});
        macExpertTable.Add(87, new byte[] {251, 1});
        macExpertTable.Add(86, new byte[] {251, 0});
        macExpertTable.Add(79, new byte[] {33, 84});
        macExpertTable.Add(78, new byte[] {33, 83});
        macExpertTable.Add(77, new byte[] {33, 94});
        macExpertTable.Add(76, new byte[] {33, 93});
        macExpertTable.Add(75, new byte[] {33, 92});
        macExpertTable.Add(74, new byte[] {33, 91});
        macExpertTable.Add(73, new byte[] {0, 190});
        macExpertTable.Add(72, new byte[] {0, 189});
        macExpertTable.Add(71, new byte[] {0, 188});
        macExpertTable.Add(68, new byte[] {0, 240});
        macExpertTable.Add(63, new byte[] {0, 63});
        macExpertTable.Add(61, new byte[] {32, 20});
        macExpertTable.Add(59, new byte[] {0, 59});
        macExpertTable.Add(58, new byte[] {0, 58});
        macExpertTable.Add(57, new byte[] {0, 57});
        macExpertTable.Add(56, new byte[] {0, 56});
        macExpertTable.Add(55, new byte[] {0, 55});
        macExpertTable.Add(54, new byte[] {0, 54});
        macExpertTable.Add(53, new byte[] {0, 53});
        macExpertTable.Add(52, new byte[] {0, 52});
        macExpertTable.Add(51, new byte[] {0, 51});
        macExpertTable.Add(50, new byte[] {0, 50});
        macExpertTable.Add(49, new byte[] {0, 49});
        macExpertTable.Add(48, new byte[] {0, 48});
        macExpertTable.Add(47, new byte[] {32, 68});
        macExpertTable.Add(46, new byte[] {0, 46});
        macExpertTable.Add(45, new byte[] {0, 45});
        macExpertTable.Add(44, new byte[] {0, 44});
        macExpertTable.Add(43, new byte[] {0, 46});
        macExpertTable.Add(42, new byte[] {0, 50});
        macExpertTable.Add(41, new byte[] {0, 41});
        macExpertTable.Add(40, new byte[] {0, 40});
        macExpertTable.Add(39, new byte[] {0, 180});
        macExpertTable.Add(38, new byte[] {0, 38});
        macExpertTable.Add(37, new byte[] {0, 36});
        macExpertTable.Add(36, new byte[] {0, 36});
        macExpertTable.Add(35, new byte[] {0, 162});
        macExpertTable.Add(34, new byte[] {2, 221});
        macExpertTable.Add(33, new byte[] {0, 33});
        macExpertTable.Add(32, new byte[] {0, 32});
        macExpertTable.Add(251, new byte[] {2, 218});
        macExpertTable.Add(250, new byte[] {2, 217});
        macExpertTable.Add(249, new byte[] {0, 46});
        macExpertTable.Add(248, new byte[] {0, 44});
        macExpertTable.Add(247, new byte[] {0, 109});
        macExpertTable.Add(246, new byte[] {32, 127});
        macExpertTable.Add(245, new byte[] {0, 98});
        macExpertTable.Add(244, new byte[] {0, 175});
        macExpertTable.Add(243, new byte[] {2, 216});
        macExpertTable.Add(242, new byte[] {2, 219});
        macExpertTable.Add(241, new byte[] {0, 108});
        // Standard-encoding table. It is read by GetGlyphBytes, GetUnicodeChar and
        // ToUnicodeFromStandard.
        standardTable = new System.Collections.Hashtable();
        standardTable.Add(235, new byte[] {0, 186});
        standardTable.Add(234, new byte[] {1, 82});
        standardTable.Add(233, new byte[] {0, 216});
        standardTable.Add(227, new byte[] {0, 170});
        standardTable.Add(225, new byte[] {0, 198});
        standardTable.Add(208, new byte[] {32, 20});
        standardTable.Add(207, new byte[] {2, 199});
        standardTable.Add(206, new byte[] {2, 219});
        standardTable.Add(205, new byte[] {2, 221});
        standardTable.Add(203, new byte[] {0, 184});
        standardTable.Add(202, new byte[] {2, 218});
        standardTable.Add(200, new byte[] {0, 168});
        standardTable.Add(199, new byte[] {2, 217});
        standardTable.Add(198, new byte[] {2, 216});
        standardTable.Add(197, new byte[] {0, 175});
        standardTable.Add(196, new byte[] {2, 220});
        standardTable.Add(195, new byte[] {2, 198});
        standardTable.Add(194, new byte[] {0, 180});
        standardTable.Add(193, new byte[] {0, 96});
        standardTable.Add(191, new byte[] {0, 191});
        standardTable.Add(189, new byte[] {32, 48});
        standardTable.Add(188, new byte[] {32, 38});
        standardTable.Add(187, new byte[] {0, 187});
        standardTable.Add(186, new byte[] {32, 29});
        standardTable.Add(185, new byte[] {32, 30});
        standardTable.Add(184, new byte[] {32, 26});
        standardTable.Add(183, new byte[] {32, 34});
        standardTable.Add(182, new byte[] {0, 182});
        standardTable.Add(180, new byte[] {0, 183});
        standardTable.Add(179, new byte[] {32, 33});
        standardTable.Add(178, new byte[] {32, 32});
        standardTable.Add(177, new byte[] {32, 19});
        standardTable.Add(175, new byte[] {251, 2});
        standardTable.Add(174, new byte[] {251, 1});
        standardTable.Add(173, new byte[] {32, 58});
        standardTable.Add(172, new byte[] {32, 57});
        standardTable.Add(171, new byte[] {0, 171});
        standardTable.Add(170, new byte[] {32, 28});
        standardTable.Add(169, new byte[] {0, 39});
        standardTable.Add(168, new byte[] {0, 164});
        standardTable.Add(167, new byte[] {0, 167});
        standardTable.Add(166, new byte[] {1, 146});
        standardTable.Add(165, new byte[] {0, 165});
        standardTable.Add(164, new byte[] {32, 68});
        standardTable.Add(163, new byte[] {0, 163});
        standardTable.Add(162, new byte[] {0, 162});
        standardTable.Add(161, new byte[] {0, 161});
        standardTable.Add(126, new byte[] {0, 126});
        standardTable.Add(125, new byte[] {0, 125});
        standardTable.Add(124, new byte[] {0, 124});
        standardTable.Add(123, new byte[] {0, 123});
        standardTable.Add(122, new byte[] {0, 122});
        standardTable.Add(121, new byte[] {0, 121});
        standardTable.Add(120, new byte[] {0, 120});
        standardTable.Add(119, new byte[] {0, 119});
        standardTable.Add(118, new byte[] {0, 118});
        standardTable.Add(117, new byte[] {0, 117});
        standardTable.Add(116, new byte[] {0, 116});
        standardTable.Add(115, new byte[] {0, 115});
        standardTable.Add(114, new byte[] {0, 114});
        standardTable.Add(113, new byte[] {0, 113});
        standardTable.Add(112, new byte[] {0, 112});
        standardTable.Add(111, new byte[] {0, 111});
        standardTable.Add(110, new byte[] {0, 110});
        standardTable.Add(109, new byte[] {0, 109});
        standardTable.Add(108, new byte[] {0, 108});
        standardTable.Add(107, new byte[] {0, 107});
        standardTable.Add(106, new byte[] {0, 106});
        standardTable.Add(105, new byte[] {0, 105});
        standardTable.Add(104, new byte[] {0, 104});
        standardTable.Add(103, new byte[] {0, 103});
        standardTable.Add(102, new byte[] {0, 102});
        standardTable.Add(101, new byte[] {0, 101});
        standardTable.Add(100, new byte[] {0, 100});
        standardTable.Add(99, new byte[] {0, 99});
        standardTable.Add(98, new byte[] {0, 98});
        standardTable.Add(97, new byte[] {0, 97});
        standardTable.Add(96, new byte[] {32, 24});
        standardTable.Add(95, new byte[] {0, 95});
        standardTable.Add(94, new byte[] {0, 94});
        standardTable.Add(93, new byte[] {0, 93});
        standardTable.Add(92, new byte[] {0, 92});
        standardTable.Add(91, new byte[] {0, 91});
        standardTable.Add(90, new byte[] {0, 90});
        standardTable.Add(89, new byte[] {0, 89});
        standardTable.Add(88, new byte[] {0, 88});
        standardTable.Add(87, new byte[] {0, 87});
        standardTable.Add(86, new byte[] {0, 86});
        standardTable.Add(85, new byte[] {0, 85});
        standardTable.Add(84, new byte[] {0, 84});
        standardTable.Add(83, new byte[] {0, 83});
        standardTable.Add(82, new byte[] {0, 82});
        standardTable.Add(81, new byte[] {0, 81});
        standardTable.Add(80, new byte[] {0, 80});
        standardTable.Add(79, new byte[] {0, 79});
        standardTable.Add(78, new byte[] {0, 78});
        standardTable.Add(77, new byte[] {0, 77});
        standardTable.Add(76, new byte[] {0, 76});
        standardTable.Add(75, new byte[] {0, 75});
        standardTable.Add(74, new byte[] {0, 74});
        standardTable.Add(73, new byte[] {0, 73});
        standardTable.Add(72, new byte[] {0, 72});
        standardTable.Add(71, new byte[] {0, 71});
        standardTable.Add(70, new byte[] {0, 70});
        standardTable.Add(69, new byte[] {0, 69});
        standardTable.Add(68, new byte[] {0, 68});
        standardTable.Add(67, new byte[] {0, 67});
        standardTable.Add(66, new byte[] {0, 66});
        standardTable.Add(65, new byte[] {0, 65});
        standardTable.Add(64, new byte[] {0, 64});
        standardTable.Add(63, new byte[] {0, 63});
        standardTable.Add(62, new byte[] {0, 62});
        standardTable.Add(61, new byte[] {0, 61});
        standardTable.Add(60, new byte[] {0, 60});
        standardTable.Add(59, new byte[] {0, 59});
        standardTable.Add(58, new byte[] {0, 58});
        standardTable.Add(57, new byte[] {0, 57});
        standardTable.Add(56, new byte[] {0, 56});
        standardTable.Add(55, new byte[] {0, 55});
        standardTable.Add(54, new byte[] {0, 54});
        standardTable.Add(53, new byte[] {0, 53});
        standardTable.Add(52, new byte[] {0, 52});
        standardTable.Add(51, new byte[] {0, 51});
        standardTable.Add(50, new byte[] {0, 50});
        standardTable.Add(49, new byte[] {0, 49});
        standardTable.Add(48, new byte[] {0, 48});
        standardTable.Add(47, new byte[] {0, 47});
        standardTable.Add(46, new byte[] {0, 46});
        standardTable.Add(45, new byte[] {0, 45});
        standardTable.Add(44, new byte[] {0, 44});
        standardTable.Add(43, new byte[] {0, 43});
        standardTable.Add(42, new byte[] {0, 42});
        standardTable.Add(41, new byte[] {0, 41});
        standardTable.Add(40, new byte[] {0, 40});
        standardTable.Add(39, new byte[] {32, 25});
        standardTable.Add(38, new byte[] {0, 38});
        standardTable.Add(37, new byte[] {0, 37});
        standardTable.Add(36, new byte[] {0, 36});
        standardTable.Add(35, new byte[] {0, 35});
        standardTable.Add(34, new byte[] {0, 34});
        standardTable.Add(33, new byte[] {0, 33});
        standardTable.Add(32, new byte[] {0, 32});
        standardTable.Add(251, new byte[] {0, 223});
        standardTable.Add(250, new byte[] {1, 83});
        standardTable.Add(249, new byte[] {0, 248});
        standardTable.Add(245, new byte[] {1, 49});
        standardTable.Add(241, new byte[] {0, 230});
        // MacRoman table. ToUnicodeFromStandard also uses it as a second chance after
        // standardTable.
        macRomanTable = new System.Collections.Hashtable();
        macRomanTable.Add(255, new byte[] {2, 199});
        macRomanTable.Add(254, new byte[] {2, 219});
        macRomanTable.Add(253, new byte[] {2, 221});
        macRomanTable.Add(252, new byte[] {0, 184});
        macRomanTable.Add(251, new byte[] {2, 218});
        macRomanTable.Add(250, new byte[] {2, 217});
        macRomanTable.Add(249, new byte[] {2, 216});
        macRomanTable.Add(248, new byte[] {0, 175});
        macRomanTable.Add(247, new byte[] {2, 220});
        macRomanTable.Add(246, new byte[] {2, 198});
        macRomanTable.Add(245, new byte[] {1, 49});
        macRomanTable.Add(244, new byte[] {0, 217});
        macRomanTable.Add(243, new byte[] {0, 219});
        macRomanTable.Add(242, new byte[] {0, 218});
        macRomanTable.Add(241, new byte[] {0, 210});
        macRomanTable.Add(239, new byte[] {0, 212});
        macRomanTable.Add(238, new byte[] {0, 211});
        macRomanTable.Add(237, new byte[] {0, 204});
        macRomanTable.Add(236, new byte[] {0, 207});
        macRomanTable.Add(235, new byte[] {0, 206});
        macRomanTable.Add(234, new byte[] {0, 205});
        macRomanTable.Add(233, new byte[] {0, 200});
        macRomanTable.Add(232, new byte[] {0, 203});
        macRomanTable.Add(231, new byte[] {0, 193});
        macRomanTable.Add(230, new byte[] {0, 202});
        macRomanTable.Add(229, new byte[] {0, 194});
        macRomanTable.Add(228, new byte[] {32, 48});
        macRomanTable.Add(227, new byte[] {32, 30});
        macRomanTable.Add(226, new byte[] {32, 26});
        macRomanTable.Add(225, new byte[] {0, 183});
        macRomanTable.Add(224, new byte[] {32, 33});
        macRomanTable.Add(223, new byte[] {251, 2});
        macRomanTable.Add(222, new byte[] {251, 1});
        macRomanTable.Add(221, new byte[] {32, 58});
        macRomanTable.Add(220, new byte[] {32, 57});
        macRomanTable.Add(218, new byte[] {32, 68});
        macRomanTable.Add(217, new byte[] {1, 120});
        macRomanTable.Add(216, new byte[] {0, 255});
        macRomanTable.Add(214, new byte[] {0, 247});
        macRomanTable.Add(213, new byte[] {32, 25});
        macRomanTable.Add(212, new byte[] {32, 24});
        macRomanTable.Add(211, new byte[] {32, 29});
        macRomanTable.Add(210, new byte[] {32, 28});
        macRomanTable.Add(209, new byte[] {32, 20});
        macRomanTable.Add(208, new byte[] {32, 19});
        macRomanTable.Add(207, new byte[] {1, 83});
        macRomanTable.Add(206, new byte[] {1, 82});
        macRomanTable.Add(205, new byte[] {0, 213});
        macRomanTable.Add(204, new byte[] {0, 195});
        macRomanTable.Add(203, new byte[] {0, 192});
        macRomanTable.Add(202, new byte[] {0, 32});
        macRomanTable.Add(201, new byte[] {32, 38});
        macRomanTable.Add(200, new byte[] {0, 187});
        macRomanTable.Add(199, new byte[] {0, 171});
        macRomanTable.Add(196, new byte[] {1, 146});
        macRomanTable.Add(194, new byte[] {0, 172});
        macRomanTable.Add(193, new byte[] {0, 161});
        macRomanTable.Add(192, new byte[] {0, 191});
        macRomanTable.Add(191, new byte[] {0, 248});
        macRomanTable.Add(190, new byte[] {0, 230});
        macRomanTable.Add(188, new byte[] {0, 186});
        macRomanTable.Add(187, new byte[] {0, 170});
        macRomanTable.Add(181, new byte[] {0, 181});
        macRomanTable.Add(180, new byte[] {0, 165});
        macRomanTable.Add(177, new byte[] {0, 177});
        macRomanTable.Add(175, new byte[] {0, 216});
        macRomanTable.Add(174, new byte[] {0, 198});
        macRomanTable.Add(172, new byte[] {0, 168});
        macRomanTable.Add(171, new byte[] {0, 180});
        macRomanTable.Add(170, new byte[] {33, 34});
        macRomanTable.Add(169, new byte[] {0, 169});
        macRomanTable.Add(168, new byte[] {0, 174});
        macRomanTable.Add(167, new byte[] {0, 223});
        macRomanTable.Add(166, new byte[] {0, 182});
        macRomanTable.Add(165, new byte[] {32, 34});
        macRomanTable.Add(164, new byte[] {0, 167});
        macRomanTable.Add(163, new byte[] {0, 163});
        macRomanTable.Add(162, new byte[] {0, 162});
        macRomanTable.Add(161, new byte[] {0, 176});
        macRomanTable.Add(160, new byte[] {32, 32});
        macRomanTable.Add(159, new byte[] {0, 252});
        macRomanTable.Add(158, new byte[] {0, 251});
        macRomanTable.Add(157, new byte[] {0, 249});
        macRomanTable.Add(156, new byte[] {0, 250});
        macRomanTable.Add(155, new byte[] {0, 245});
        macRomanTable.Add(154, new byte[] {0, 246});
        macRomanTable.Add(153, new byte[] {0, 244});
        macRomanTable.Add(152, new byte[] {0, 242});
        macRomanTable.Add(151, new byte[] {0, 243});
        macRomanTable.Add(150, new byte[] {0, 241});
        macRomanTable.Add(149, new byte[] {0, 239});
        macRomanTable.Add(148, new byte[] {0, 238});
        macRomanTable.Add(147, new byte[] {0, 236});
        macRomanTable.Add(146, new byte[] {0, 237});
        macRomanTable.Add(145, new byte[] {0, 235});
        macRomanTable.Add(144, new byte[] {0, 234});
        macRomanTable.Add(143, new byte[] {0, 232});
        macRomanTable.Add(142, new byte[] {0, 233});
        macRomanTable.Add(141, new byte[] {0, 231});
        macRomanTable.Add(140, new byte[] {0, 229});
        macRomanTable.Add(139, new byte[] {0, 227});
        macRomanTable.Add(138, new byte[] {0, 228});
        macRomanTable.Add(137, new byte[] {0, 226});
        macRomanTable.Add(136, new byte[] {0, 224});
        macRomanTable.Add(135, new byte[] {0, 225});
        macRomanTable.Add(134, new byte[] {0, 220});
        macRomanTable.Add(133, new byte[] {0, 214});
        macRomanTable.Add(132, new byte[] {0, 209});
        macRomanTable.Add(131, new byte[] {0, 201});
        macRomanTable.Add(130, new byte[] {0, 199});
        macRomanTable.Add(129, new byte[] {0, 197});
        macRomanTable.Add(128, new byte[] {0, 196});
        macRomanTable.Add(126, new byte[] {0, 126});
        macRomanTable.Add(125, new byte[] {0, 125});
        macRomanTable.Add(124, new byte[] {0, 124});
        macRomanTable.Add(123, new byte[] {0, 123});
        macRomanTable.Add(122, new byte[] {0, 122});
        macRomanTable.Add(121, new byte[] {0, 121});
        macRomanTable.Add(120, new byte[] {0, 120});
        macRomanTable.Add(119, new byte[] {0, 119});
        macRomanTable.Add(118, new byte[] {0, 118});
        macRomanTable.Add(117, new byte[] {0, 117});
        macRomanTable.Add(116, new byte[] {0, 116});
        macRomanTable.Add(115, new byte[] {0, 115});
        macRomanTable.Add(114, new byte[] {0, 114});
        macRomanTable.Add(113, new byte[] {0, 113});
        macRomanTable.Add(112, new byte[] {0, 112});
        macRomanTable.Add(111, new byte[] {0, 111});
        macRomanTable.Add(110, new byte[] {0, 110});
        macRomanTable.Add(109, new byte[] {0, 109});
        macRomanTable.Add(108, new byte[] {0, 108});
        macRomanTable.Add(107, new byte[] {0, 107});
        macRomanTable.Add(106, new byte[] {0, 106});
        macRomanTable.Add(105, new byte[] {0, 105});
        macRomanTable.Add(104, new byte[] {0, 104});
        macRomanTable.Add(103, new byte[] {0, 103});
        macRomanTable.Add(102, new byte[] {0, 102});
        macRomanTable.Add(101, new byte[] {0, 101});
        macRomanTable.Add(100, new byte[] {0, 100});
        macRomanTable.Add(99, new byte[] {0, 99});
        macRomanTable.Add(98, new byte[] {0, 98});
        macRomanTable.Add(97, new byte[] {0, 97});
        macRomanTable.Add(96, new byte[] {0, 96});
        macRomanTable.Add(95, new byte[] {0, 95});
        macRomanTable.Add(94, new byte[] {0, 94});
        macRomanTable.Add(93, new byte[] {0, 93});
        macRomanTable.Add(92, new byte[] {0, 92});
        macRomanTable.Add(91, new byte[] {0, 91});
        macRomanTable.Add(90, new byte[] {0, 90});
        macRomanTable.Add(89, new byte[] {0, 89});
        macRomanTable.Add(88, new byte[] {0, 88});
        macRomanTable.Add(87, new byte[] {0, 87});
        macRomanTable.Add(86, new byte[] {0, 86});
        macRomanTable.Add(85, new byte[] {0, 85});
        macRomanTable.Add(84, new byte[] {0, 84});
        macRomanTable.Add(83, new byte[] {0, 83});
        macRomanTable.Add(82, new byte[] {0, 82});
        macRomanTable.Add(81, new byte[] {0, 81});
        macRomanTable.Add(80, new byte[] {0, 80});
        macRomanTable.Add(79, new byte[] {0, 79});
        macRomanTable.Add(78, new byte[] {0, 78});
        macRomanTable.Add(77, new byte[] {0, 77});
        macRomanTable.Add(76, new byte[] {0, 76});
        macRomanTable.Add(75, new byte[] {0, 75});
        macRomanTable.Add(74, new byte[] {0, 74});
        macRomanTable.Add(73, new byte[] {0, 73});
        macRomanTable.Add(72, new byte[] {0, 72});
        macRomanTable.Add(71, new byte[] {0, 71});
        macRomanTable.Add(70, new byte[] {0, 70});
        macRomanTable.Add(69, new byte[] {0, 69});
        macRomanTable.Add(68, new byte[] {0, 68});
        macRomanTable.Add(67, new byte[] {0, 67});
        macRomanTable.Add(66, new byte[] {0, 66});
        macRomanTable.Add(65, new byte[] {0, 65});
        macRomanTable.Add(64, new byte[] {0, 64});
        macRomanTable.Add(63, new byte[] {0, 63});
        macRomanTable.Add(62, new byte[] {0, 62});
        macRomanTable.Add(61, new byte[] {0, 61});
        macRomanTable.Add(60, new byte[] {0, 60});
        macRomanTable.Add(59, new byte[] {0, 59});
        macRomanTable.Add(58, new byte[] {0, 58});
        macRomanTable.Add(57, new byte[] {0, 57});
        macRomanTable.Add(56, new byte[] {0, 56});
        macRomanTable.Add(55, new byte[] {0, 55});
        macRomanTable.Add(54, new byte[] {0, 54});
        macRomanTable.Add(53, new byte[] {0, 53});
        macRomanTable.Add(52, new byte[] {0, 52});
        macRomanTable.Add(51, new byte[] {0, 51});
        macRomanTable.Add(50, new byte[] {0, 50});
        macRomanTable.Add(49, new byte[] {0, 49});
        macRomanTable.Add(48, new byte[] {0, 48});
        macRomanTable.Add(47, new byte[] {0, 47});
        macRomanTable.Add(46, new byte[] {0, 46});
        macRomanTable.Add(45, new byte[] {0, 45});
        macRomanTable.Add(44, new byte[] {0, 44});
        macRomanTable.Add(43, new byte[] {0, 43});
        macRomanTable.Add(42, new byte[] {0, 42});
        macRomanTable.Add(41, new byte[] {0, 41});
        macRomanTable.Add(40, new byte[] {0, 40});
        macRomanTable.Add(39, new byte[] {0, 39});
        macRomanTable.Add(38, new byte[] {0, 38});
        macRomanTable.Add(37, new byte[] {0, 37});
        macRomanTable.Add(36, new byte[] {0, 36});
        macRomanTable.Add(35, new byte[] {0, 35});
        macRomanTable.Add(34, new byte[] {0, 34});
        macRomanTable.Add(33, new byte[] {0, 33});
        macRomanTable.Add(32, new byte[] {0, 32});
        macRomanTable.Add(27, new byte[] {0, 164});
        // WinAnsi table. Its entries for 10 and 13 mean those bytes take the table value in
        // GetGlyphBytes, not the replacement path for codes of 32 or below.
        winAnsiTable = new System.Collections.Hashtable();
        winAnsiTable.Add(255, new byte[] {0, 255});
        winAnsiTable.Add(254, new byte[] {0, 254});
        winAnsiTable.Add(253, new byte[] {0, 253});
        winAnsiTable.Add(252, new byte[] {0, 252});
        winAnsiTable.Add(251, new byte[] {0, 251});
        winAnsiTable.Add(250, new byte[] {0, 250});
        winAnsiTable.Add(249, new byte[] {0, 249});
        winAnsiTable.Add(248, new byte[] {0, 248});
        winAnsiTable.Add(247, new byte[] {0, 247});
        winAnsiTable.Add(246, new byte[] {0, 246});
        winAnsiTable.Add(245, new byte[] {0, 245});
        winAnsiTable.Add(244, new byte[] {0, 244});
        winAnsiTable.Add(243, new byte[] {0, 243});
        winAnsiTable.Add(242, new byte[] {0, 242});
        winAnsiTable.Add(241, new byte[] {0, 241});
        winAnsiTable.Add(240, new byte[] {0, 240});
        winAnsiTable.Add(239, new byte[] {0, 239});
        winAnsiTable.Add(238, new byte[] {0, 238});
        winAnsiTable.Add(237, new byte[] {0, 237});
        winAnsiTable.Add(236, new byte[] {0, 236});
        winAnsiTable.Add(235, new byte[] {0, 235});
        winAnsiTable.Add(234, new byte[] {0, 234});
        winAnsiTable.Add(233, new byte[] {0, 233});
        winAnsiTable.Add(232, new byte[] {0, 232});
        winAnsiTable.Add(231, new byte[] {0, 231});
        winAnsiTable.Add(230, new byte[] {0, 230});
        winAnsiTable.Add(229, new byte[] {0, 229});
        winAnsiTable.Add(228, new byte[] {0, 228});
        winAnsiTable.Add(227, new byte[] {0, 227});
        winAnsiTable.Add(226, new byte[] {0, 226});
        winAnsiTable.Add(225, new byte[] {0, 225});
        winAnsiTable.Add(224, new byte[] {0, 224});
        winAnsiTable.Add(223, new byte[] {0, 223});
        winAnsiTable.Add(222, new byte[] {0, 222});
        winAnsiTable.Add(221, new byte[] {0, 221});
        winAnsiTable.Add(220, new byte[] {0, 220});
        winAnsiTable.Add(219, new byte[] {0, 219});
        winAnsiTable.Add(218, new byte[] {0, 218});
        winAnsiTable.Add(217, new byte[] {0, 217});
        winAnsiTable.Add(216, new byte[] {0, 216});
        winAnsiTable.Add(215, new byte[] {0, 215});
        winAnsiTable.Add(214, new byte[] {0, 214});
        winAnsiTable.Add(213, new byte[] {0, 213});
        winAnsiTable.Add(212, new byte[] {0, 212});
        winAnsiTable.Add(211, new byte[] {0, 211});
        winAnsiTable.Add(210, new byte[] {0, 210});
        winAnsiTable.Add(209, new byte[] {0, 209});
        winAnsiTable.Add(208, new byte[] {0, 208});
        winAnsiTable.Add(207, new byte[] {0, 207});
        winAnsiTable.Add(206, new byte[] {0, 206});
        winAnsiTable.Add(205, new byte[] {0, 205});
        winAnsiTable.Add(204, new byte[] {0, 204});
        winAnsiTable.Add(203, new byte[] {0, 203});
        winAnsiTable.Add(202, new byte[] {0, 202});
        winAnsiTable.Add(201, new byte[] {0, 201});
        winAnsiTable.Add(200, new byte[] {0, 200});
        winAnsiTable.Add(199, new byte[] {0, 199});
        winAnsiTable.Add(198, new byte[] {0, 198});
        winAnsiTable.Add(197, new byte[] {0, 197});
        winAnsiTable.Add(196, new byte[] {0, 196});
        winAnsiTable.Add(195, new byte[] {0, 195});
        winAnsiTable.Add(194, new byte[] {0, 194});
        winAnsiTable.Add(193, new byte[] {0, 193});
        winAnsiTable.Add(192, new byte[] {0, 192});
        winAnsiTable.Add(191, new byte[] {0, 191});
        winAnsiTable.Add(190, new byte[] {0, 190});
        winAnsiTable.Add(189, new byte[] {0, 189});
        winAnsiTable.Add(188, new byte[] {0, 188});
        winAnsiTable.Add(187, new byte[] {0, 187});
        winAnsiTable.Add(186, new byte[] {0, 186});
        winAnsiTable.Add(185, new byte[] {0, 185});
        winAnsiTable.Add(184, new byte[] {0, 184});
        winAnsiTable.Add(183, new byte[] {0, 183});
        winAnsiTable.Add(182, new byte[] {0, 182});
        winAnsiTable.Add(181, new byte[] {0, 181});
        winAnsiTable.Add(180, new byte[] {0, 180});
        winAnsiTable.Add(179, new byte[] {0, 179});
        winAnsiTable.Add(178, new byte[] {0, 178});
        winAnsiTable.Add(177, new byte[] {0, 177});
        winAnsiTable.Add(176, new byte[] {0, 176});
        winAnsiTable.Add(175, new byte[] {0, 175});
        winAnsiTable.Add(174, new byte[] {0, 174});
        winAnsiTable.Add(173, new byte[] {0, 45});
        winAnsiTable.Add(172, new byte[] {0, 172});
        winAnsiTable.Add(171, new byte[] {0, 171});
        winAnsiTable.Add(170, new byte[] {0, 170});
        winAnsiTable.Add(169, new byte[] {0, 169});
        winAnsiTable.Add(168, new byte[] {0, 168});
        winAnsiTable.Add(167, new byte[] {0, 167});
        winAnsiTable.Add(166, new byte[] {0, 166});
        winAnsiTable.Add(165, new byte[] {0, 165});
        winAnsiTable.Add(164, new byte[] {0, 164});
        winAnsiTable.Add(163, new byte[] {0, 163});
        winAnsiTable.Add(162, new byte[] {0, 162});
        winAnsiTable.Add(161, new byte[] {0, 161});
        winAnsiTable.Add(160, new byte[] {0, 32});
        winAnsiTable.Add(159, new byte[] {1, 120});
        winAnsiTable.Add(158, new byte[] {1, 126});
        winAnsiTable.Add(156, new byte[] {1, 83});
        winAnsiTable.Add(155, new byte[] {32, 58});
        winAnsiTable.Add(154, new byte[] {1, 97});
        winAnsiTable.Add(153, new byte[] {33, 34});
        winAnsiTable.Add(152, new byte[] {2, 220});
        winAnsiTable.Add(151, new byte[] {32, 20});
        winAnsiTable.Add(150, new byte[] {32, 19});
        winAnsiTable.Add(149, new byte[] {32, 34});
        winAnsiTable.Add(148, new byte[] {32, 29});
        winAnsiTable.Add(147, new byte[] {32, 28});
        winAnsiTable.Add(146, new byte[] {32, 25});
        winAnsiTable.Add(145, new byte[] {32, 24});
        winAnsiTable.Add(142, new byte[] {1, 125});
        winAnsiTable.Add(140, new byte[] {1, 82});
        winAnsiTable.Add(139, new byte[] {32, 57});
        winAnsiTable.Add(138, new byte[] {1, 96});
        winAnsiTable.Add(137, new byte[] {32, 48});
        winAnsiTable.Add(136, new byte[] {2, 198});
        winAnsiTable.Add(135, new byte[] {32, 33});
        winAnsiTable.Add(134, new byte[] {32, 32});
        winAnsiTable.Add(133, new byte[] {32, 38});
        winAnsiTable.Add(132, new byte[] {32, 30});
        winAnsiTable.Add(131, new byte[] {1, 146});
        winAnsiTable.Add(130, new byte[] {32, 26});
        winAnsiTable.Add(128, new byte[] {32, 172});
        winAnsiTable.Add(126, new byte[] {0, 126});
        winAnsiTable.Add(125, new byte[] {0, 125});
        winAnsiTable.Add(124, new byte[] {0, 124});
        winAnsiTable.Add(123, new byte[] {0, 123});
        winAnsiTable.Add(122, new byte[] {0, 122});
        winAnsiTable.Add(121, new byte[] {0, 121});
        winAnsiTable.Add(120, new byte[] {0, 120});
        winAnsiTable.Add(119, new byte[] {0, 119});
        winAnsiTable.Add(118, new byte[] {0, 118});
        winAnsiTable.Add(117, new byte[] {0, 117});
        winAnsiTable.Add(116, new byte[] {0, 116});
        winAnsiTable.Add(115, new byte[] {0, 115});
        winAnsiTable.Add(114, new byte[] {0, 114});
        winAnsiTable.Add(113, new byte[] {0, 113});
        winAnsiTable.Add(112, new byte[] {0, 112});
        winAnsiTable.Add(111, new byte[] {0, 111});
        winAnsiTable.Add(110, new byte[] {0, 110});
        winAnsiTable.Add(109, new byte[] {0, 109});
        winAnsiTable.Add(108, new byte[] {0, 108});
        winAnsiTable.Add(107, new byte[] {0, 107});
        winAnsiTable.Add(106, new byte[] {0, 106});
        winAnsiTable.Add(105, new byte[] {0, 105});
        winAnsiTable.Add(104, new byte[] {0, 104});
        winAnsiTable.Add(103, new byte[] {0, 103});
        winAnsiTable.Add(102, new byte[] {0, 102});
        winAnsiTable.Add(101, new byte[] {0, 101});
        winAnsiTable.Add(100, new byte[] {0, 100});
        winAnsiTable.Add(99, new byte[] {0, 99});
        winAnsiTable.Add(98, new byte[] {0, 98});
        winAnsiTable.Add(97, new byte[] {0, 97});
        winAnsiTable.Add(96, new byte[] {0, 96});
        winAnsiTable.Add(95, new byte[] {0, 95});
        winAnsiTable.Add(94, new byte[] {0, 94});
        winAnsiTable.Add(93, new byte[] {0, 93});
        winAnsiTable.Add(92, new byte[] {0, 92});
        winAnsiTable.Add(91, new byte[] {0, 91});
        winAnsiTable.Add(90, new byte[] {0, 90});
        winAnsiTable.Add(89, new byte[] {0, 89});
        winAnsiTable.Add(88, new byte[] {0, 88});
        winAnsiTable.Add(87, new byte[] {0, 87});
        winAnsiTable.Add(86, new byte[] {0, 86});
        winAnsiTable.Add(85, new byte[] {0, 85});
        winAnsiTable.Add(84, new byte[] {0, 84});
        winAnsiTable.Add(83, new byte[] {0, 83});
        winAnsiTable.Add(82, new byte[] {0, 82});
        winAnsiTable.Add(81, new byte[] {0, 81});
        winAnsiTable.Add(80, new byte[] {0, 80});
        winAnsiTable.Add(79, new byte[] {0, 79});
        winAnsiTable.Add(78, new byte[] {0, 78});
        winAnsiTable.Add(77, new byte[] {0, 77});
        winAnsiTable.Add(76, new byte[] {0, 76});
        winAnsiTable.Add(75, new byte[] {0, 75});
        winAnsiTable.Add(74, new byte[] {0, 74});
        winAnsiTable.Add(73, new byte[] {0, 73});
        winAnsiTable.Add(72, new byte[] {0, 72});
        winAnsiTable.Add(71, new byte[] {0, 71});
        winAnsiTable.Add(70, new byte[] {0, 70});
        winAnsiTable.Add(69, new byte[] {0, 69});
        winAnsiTable.Add(68, new byte[] {0, 68});
        winAnsiTable.Add(67, new byte[] {0, 67});
        winAnsiTable.Add(66, new byte[] {0, 66});
        winAnsiTable.Add(65, new byte[] {0, 65});
        winAnsiTable.Add(64, new byte[] {0, 64});
        winAnsiTable.Add(63, new byte[] {0, 63});
        winAnsiTable.Add(62, new byte[] {0, 62});
        winAnsiTable.Add(61, new byte[] {0, 61});
        winAnsiTable.Add(60, new byte[] {0, 60});
        winAnsiTable.Add(59, new byte[] {0, 59});
        winAnsiTable.Add(58, new byte[] {0, 58});
        winAnsiTable.Add(57, new byte[] {0, 57});
        winAnsiTable.Add(56, new byte[] {0, 56});
        winAnsiTable.Add(55, new byte[] {0, 55});
        winAnsiTable.Add(54, new byte[] {0, 54});
        winAnsiTable.Add(53, new byte[] {0, 53});
        winAnsiTable.Add(52, new byte[] {0, 52});
        winAnsiTable.Add(51, new byte[] {0, 51});
        winAnsiTable.Add(50, new byte[] {0, 50});
        winAnsiTable.Add(49, new byte[] {0, 49});
        winAnsiTable.Add(48, new byte[] {0, 48});
        winAnsiTable.Add(47, new byte[] {0, 47});
        winAnsiTable.Add(46, new byte[] {0, 46});
        winAnsiTable.Add(45, new byte[] {0, 45});
        winAnsiTable.Add(44, new byte[] {0, 44});
        winAnsiTable.Add(43, new byte[] {0, 43});
        winAnsiTable.Add(42, new byte[] {0, 42});
        winAnsiTable.Add(41, new byte[] {0, 41});
        winAnsiTable.Add(40, new byte[] {0, 40});
        winAnsiTable.Add(39, new byte[] {0, 39});
        winAnsiTable.Add(38, new byte[] {0, 38});
        winAnsiTable.Add(37, new byte[] {0, 37});
        winAnsiTable.Add(36, new byte[] {0, 36});
        winAnsiTable.Add(35, new byte[] {0, 35});
        winAnsiTable.Add(34, new byte[] {0, 34});
        winAnsiTable.Add(33, new byte[] {0, 33});
        winAnsiTable.Add(32, new byte[] {0, 32});
        winAnsiTable.Add(13, new byte[] {0, 32});
        winAnsiTable.Add(10, new byte[] {0, 32});
        // PDFDoc table, which is also the fallback for fonts without ToUnicode in GetGlyphBytes.
        // Key 336 lies above the byte range, so only GetUnicodeChar, which takes a char, can reach
        // it.
        pdfDocTable = new System.Collections.Hashtable();
        pdfDocTable.Add(336, new byte[] {32, 34});
        pdfDocTable.Add(255, new byte[] {0, 255});
        pdfDocTable.Add(254, new byte[] {0, 254});
        pdfDocTable.Add(253, new byte[] {0, 253});
        pdfDocTable.Add(252, new byte[] {0, 252});
        pdfDocTable.Add(251, new byte[] {0, 251});
        pdfDocTable.Add(250, new byte[] {0, 250});
        pdfDocTable.Add(249, new byte[] {0, 249});
        pdfDocTable.Add(248, new byte[] {0, 248});
        pdfDocTable.Add(247, new byte[] {0, 247});
        pdfDocTable.Add(246, new byte[] {0, 246});
        pdfDocTable.Add(245, new byte[] {0, 245});
        pdfDocTable.Add(244, new byte[] {0, 244});
        pdfDocTable.Add(243, new byte[] {0, 243});
        pdfDocTable.Add(242, new byte[] {0, 242});
        pdfDocTable.Add(241, new byte[] {0, 241});
        pdfDocTable.Add(240, new byte[] {0, 240});
        pdfDocTable.Add(239, new byte[] {0, 239});
        pdfDocTable.Add(238, new byte[] {0, 238});
        pdfDocTable.Add(237, new byte[] {0, 237});
        pdfDocTable.Add(236, new byte[] {0, 236});
        pdfDocTable.Add(235, new byte[] {0, 235});
        pdfDocTable.Add(234, new byte[] {0, 234});
        pdfDocTable.Add(233, new byte[] {0, 233});
        pdfDocTable.Add(232, new byte[] {0, 232});
        pdfDocTable.Add(231, new byte[] {0, 231});
        pdfDocTable.Add(230, new byte[] {0, 230});
        pdfDocTable.Add(229, new byte[] {0, 229});
        pdfDocTable.Add(228, new byte[] {0, 228});
        pdfDocTable.Add(227, new byte[] {0, 227});
        pdfDocTable.Add(226, new byte[] {0, 226});
        pdfDocTable.Add(225, new byte[] {0, 225});
        pdfDocTable.Add(224, new byte[] {0, 224});
        pdfDocTable.Add(223, new byte[] {0, 223});
        pdfDocTable.Add(222, new byte[] {0, 222});
        pdfDocTable.Add(221, new byte[] {0, 221});
        pdfDocTable.Add(220, new byte[] {0, 220});
        pdfDocTable.Add(219, new byte[] {0, 219});
        pdfDocTable.Add(218, new byte[] {0, 218});
        pdfDocTable.Add(217, new byte[] {0, 217});
        pdfDocTable.Add(216, new byte[] {0, 216});
        pdfDocTable.Add(215, new byte[] {0, 215});
        pdfDocTable.Add(214, new byte[] {0, 214});
        pdfDocTable.Add(213, new byte[] {0, 213});
        pdfDocTable.Add(212, new byte[] {0, 212});
        pdfDocTable.Add(211, new byte[] {0, 211});
        pdfDocTable.Add(210, new byte[] {0, 210});
        pdfDocTable.Add(209, new byte[] {0, 209});
        pdfDocTable.Add(208, new byte[] {0, 208});
        pdfDocTable.Add(207, new byte[] {0, 207});
        pdfDocTable.Add(206, new byte[] {0, 206});
        pdfDocTable.Add(205, new byte[] {0, 205});
        pdfDocTable.Add(204, new byte[] {0, 204});
        pdfDocTable.Add(203, new byte[] {0, 203});
        pdfDocTable.Add(202, new byte[] {0, 202});
        pdfDocTable.Add(201, new byte[] {0, 201});
        pdfDocTable.Add(200, new byte[] {0, 200});
        pdfDocTable.Add(199, new byte[] {0, 199});
        pdfDocTable.Add(198, new byte[] {0, 198});
        pdfDocTable.Add(197, new byte[] {0, 197});
        pdfDocTable.Add(196, new byte[] {0, 196});
        pdfDocTable.Add(195, new byte[] {0, 195});
        pdfDocTable.Add(194, new byte[] {0, 194});
        pdfDocTable.Add(193, new byte[] {0, 193});
        pdfDocTable.Add(192, new byte[] {0, 192});
        pdfDocTable.Add(191, new byte[] {0, 191});
        pdfDocTable.Add(190, new byte[] {0, 190});
        pdfDocTable.Add(189, new byte[] {0, 189});
        pdfDocTable.Add(188, new byte[] {0, 188});
        pdfDocTable.Add(187, new byte[] {0, 187});
        pdfDocTable.Add(186, new byte[] {0, 186});
        pdfDocTable.Add(185, new byte[] {0, 185});
        pdfDocTable.Add(184, new byte[] {0, 184});
        pdfDocTable.Add(183, new byte[] {0, 183});
        pdfDocTable.Add(182, new byte[] {0, 182});
        pdfDocTable.Add(181, new byte[] {0, 181});
        pdfDocTable.Add(180, new byte[] {0, 180});
        pdfDocTable.Add(179, new byte[] {0, 179});
        pdfDocTable.Add(178, new byte[] {0, 178});
        pdfDocTable.Add(177, new byte[] {0, 177});
        pdfDocTable.Add(176, new byte[] {0, 176});
        pdfDocTable.Add(175, new byte[] {0, 175});
        pdfDocTable.Add(174, new byte[] {0, 174});
        pdfDocTable.Add(172, new byte[] {0, 172});
        pdfDocTable.Add(171, new byte[] {0, 171});
        pdfDocTable.Add(170, new byte[] {0, 170});
        pdfDocTable.Add(169, new byte[] {0, 169});
        pdfDocTable.Add(168, new byte[] {0, 168});
        pdfDocTable.Add(167, new byte[] {0, 167});
        pdfDocTable.Add(166, new byte[] {0, 166});
        pdfDocTable.Add(165, new byte[] {0, 165});
        pdfDocTable.Add(164, new byte[] {0, 164});
        pdfDocTable.Add(163, new byte[] {0, 163});
        pdfDocTable.Add(162, new byte[] {0, 162});
        pdfDocTable.Add(161, new byte[] {0, 161});
        pdfDocTable.Add(160, new byte[] {32, 172});
        pdfDocTable.Add(158, new byte[] {1, 126});
        pdfDocTable.Add(157, new byte[] {1, 97});
        pdfDocTable.Add(156, new byte[] {1, 83});
        pdfDocTable.Add(155, new byte[] {1, 66});
        pdfDocTable.Add(154, new byte[] {1, 49});
        pdfDocTable.Add(153, new byte[] {1, 125});
        pdfDocTable.Add(152, new byte[] {1, 120});
        pdfDocTable.Add(151, new byte[] {1, 96});
        pdfDocTable.Add(150, new byte[] {1, 82});
        pdfDocTable.Add(149, new byte[] {1, 65});
        pdfDocTable.Add(148, new byte[] {251, 2});
        pdfDocTable.Add(147, new byte[] {251, 1});
        pdfDocTable.Add(146, new byte[] {33, 34});
        pdfDocTable.Add(145, new byte[] {32, 26});
        pdfDocTable.Add(144, new byte[] {32, 25});
        pdfDocTable.Add(143, new byte[] {32, 24});
        pdfDocTable.Add(142, new byte[] {32, 29});
        pdfDocTable.Add(141, new byte[] {32, 28});
        pdfDocTable.Add(140, new byte[] {32, 30});
        pdfDocTable.Add(139, new byte[] {32, 48});
        pdfDocTable.Add(138, new byte[] {34, 18});
        pdfDocTable.Add(137, new byte[] {32, 58});
        pdfDocTable.Add(136, new byte[] {32, 57});
        pdfDocTable.Add(135, new byte[] {32, 68});
        pdfDocTable.Add(134, new byte[] {1, 146});
        pdfDocTable.Add(133, new byte[] {32, 19});
        pdfDocTable.Add(132, new byte[] {32, 20});
        pdfDocTable.Add(131, new byte[] {32, 38});
        pdfDocTable.Add(130, new byte[] {32, 33});
        pdfDocTable.Add(129, new byte[] {32, 32});
        pdfDocTable.Add(126, new byte[] {0, 126});
        pdfDocTable.Add(125, new byte[] {0, 125});
        pdfDocTable.Add(124, new byte[] {0, 124});
        pdfDocTable.Add(123, new byte[] {0, 123});
        pdfDocTable.Add(122, new byte[] {0, 122});
        pdfDocTable.Add(121, new byte[] {0, 121});
        pdfDocTable.Add(120, new byte[] {0, 120});
        pdfDocTable.Add(119, new byte[] {0, 119});
        pdfDocTable.Add(118, new byte[] {0, 118});
        pdfDocTable.Add(117, new byte[] {0, 117});
        pdfDocTable.Add(116, new byte[] {0, 116});
        pdfDocTable.Add(115, new byte[] {0, 115});
        pdfDocTable.Add(114, new byte[] {0, 114});
        pdfDocTable.Add(113, new byte[] {0, 113});
        pdfDocTable.Add(112, new byte[] {0, 112});
        pdfDocTable.Add(111, new byte[] {0, 111});
        pdfDocTable.Add(110, new byte[] {0, 110});
        pdfDocTable.Add(109, new byte[] {0, 109});
        pdfDocTable.Add(108, new byte[] {0, 108});
        pdfDocTable.Add(107, new byte[] {0, 107});
        pdfDocTable.Add(106, new byte[] {0, 106});
        pdfDocTable.Add(105, new byte[] {0, 105});
        pdfDocTable.Add(104, new byte[] {0, 104});
        pdfDocTable.Add(103, new byte[] {0, 103});
        pdfDocTable.Add(102, new byte[] {0, 102});
        pdfDocTable.Add(101, new byte[] {0, 101});
        pdfDocTable.Add(100, new byte[] {0, 100});
        pdfDocTable.Add(99, new byte[] {0, 99});
        pdfDocTable.Add(98, new byte[] {0, 98});
        pdfDocTable.Add(97, new byte[] {0, 97});
        pdfDocTable.Add(96, new byte[] {0, 96});
        pdfDocTable.Add(95, new byte[] {0, 95});
        pdfDocTable.Add(94, new byte[] {0, 94});
        pdfDocTable.Add(93, new byte[] {0, 93});
        pdfDocTable.Add(92, new byte[] {0, 92});
        pdfDocTable.Add(91, new byte[] {0, 91});
        pdfDocTable.Add(90, new byte[] {0, 90});
        pdfDocTable.Add(89, new byte[] {0, 89});
        pdfDocTable.Add(88, new byte[] {0, 88});
        pdfDocTable.Add(87, new byte[] {0, 87});
        pdfDocTable.Add(86, new byte[] {0, 86});
        pdfDocTable.Add(85, new byte[] {0, 85});
        pdfDocTable.Add(84, new byte[] {0, 84});
        pdfDocTable.Add(83, new byte[] {0, 83});
        pdfDocTable.Add(82, new byte[] {0, 82});
        pdfDocTable.Add(81, new byte[] {0, 81});
        pdfDocTable.Add(80, new byte[] {0, 80});
        pdfDocTable.Add(79, new byte[] {0, 79});
        pdfDocTable.Add(78, new byte[] {0, 78});
        pdfDocTable.Add(77, new byte[] {0, 77});
        pdfDocTable.Add(76, new byte[] {0, 76});
        pdfDocTable.Add(75, new byte[] {0, 75});
        pdfDocTable.Add(74, new byte[] {0, 74});
        pdfDocTable.Add(73, new byte[] {0, 73});
        pdfDocTable.Add(72, new byte[] {0, 72});
        pdfDocTable.Add(71, new byte[] {0, 71});
        pdfDocTable.Add(70, new byte[] {0, 70});
        pdfDocTable.Add(69, new byte[] {0, 69});
        pdfDocTable.Add(68, new byte[] {0, 68});
        pdfDocTable.Add(67, new byte[] {0, 67});
        pdfDocTable.Add(66, new byte[] {0, 66});
        pdfDocTable.Add(65, new byte[] {0, 65});
        pdfDocTable.Add(64, new byte[] {0, 64});
        pdfDocTable.Add(63, new byte[] {0, 63});
        pdfDocTable.Add(62, new byte[] {0, 62});
        pdfDocTable.Add(61, new byte[] {0, 61});
        pdfDocTable.Add(60, new byte[] {0, 60});
        pdfDocTable.Add(59, new byte[] {0, 59});
        pdfDocTable.Add(58, new byte[] {0, 58});
        pdfDocTable.Add(57, new byte[] {0, 57});
        pdfDocTable.Add(56, new byte[] {0, 56});
        pdfDocTable.Add(55, new byte[] {0, 55});
        pdfDocTable.Add(54, new byte[] {0, 54});
        pdfDocTable.Add(53, new byte[] {0, 53});
        pdfDocTable.Add(52, new byte[] {0, 52});
        pdfDocTable.Add(51, new byte[] {0, 51});
        pdfDocTable.Add(50, new byte[] {0, 50});
        pdfDocTable.Add(49, new byte[] {0, 49});
        pdfDocTable.Add(48, new byte[] {0, 48});
        pdfDocTable.Add(47, new byte[] {0, 47});
        pdfDocTable.Add(46, new byte[] {0, 46});
        pdfDocTable.Add(45, new byte[] {0, 45});
        pdfDocTable.Add(44, new byte[] {0, 44});
        pdfDocTable.Add(43, new byte[] {0, 43});
        pdfDocTable.Add(42, new byte[] {0, 42});
        pdfDocTable.Add(41, new byte[] {0, 41});
        pdfDocTable.Add(40, new byte[] {0, 40});
        pdfDocTable.Add(39, new byte[] {0, 39});
        pdfDocTable.Add(38, new byte[] {0, 38});
        pdfDocTable.Add(37, new byte[] {0, 37});
        pdfDocTable.Add(36, new byte[] {0, 36});
        pdfDocTable.Add(35, new byte[] {0, 35});
        pdfDocTable.Add(34, new byte[] {0, 34});
        pdfDocTable.Add(33, new byte[] {0, 33});
        pdfDocTable.Add(32, new byte[] {0, 32});
        pdfDocTable.Add(31, new byte[] {2, 220});
        pdfDocTable.Add(30, new byte[] {2, 218});
        pdfDocTable.Add(29, new byte[] {2, 219});
        pdfDocTable.Add(28, new byte[] {2, 221});
        pdfDocTable.Add(27, new byte[] {2, 217});
        pdfDocTable.Add(26, new byte[] {2, 198});
        pdfDocTable.Add(25, new byte[] {2, 199});
        pdfDocTable.Add(24, new byte[] {2, 216});
    }
}
