internal partial class FontMetricsProvider
{
  /// <summary>
  /// Width given to every glyph that StandardEncoding adds, whatever its name or code.
  /// </summary>
  private const int MonospaceGlyphWidth = 600;
  /// <summary>
  /// Code of the first entry in AsciiGlyphNames; entry i gets code 32 + i, so the 95 names cover
  /// codes 32 through 126.
  /// </summary>
  private const int FirstAsciiCode = 32;
  /// <summary>
  /// Code given to the glyphs in UnencodedGlyphNames, which are added by name only and have no slot
  /// in the code range.
  /// </summary>
  private const int UnencodedGlyphCode = -1;

  /// <summary>
  /// Ordered by character code starting at FirstAsciiCode, so inserting or removing a name shifts
  /// the code of every name after it.
  /// </summary>
  private static readonly string[] AsciiGlyphNames = new string[]
  {
    "/space", "/exclam", "/quotedbl", "/numbersign", "/dollar", "/percent", "/ampersand", "/quoteright",
    "/parenleft", "/parenright", "/asterisk", "/plus", "/comma", "/hyphen", "/period", "/slash",
    "/zero", "/one", "/two", "/three", "/four", "/five", "/six", "/seven",
    "/eight", "/nine", "/colon", "/semicolon", "/less", "/equal", "/greater", "/question",
    "/at", "/A", "/B", "/C", "/D", "/E", "/F", "/G",
    "/H", "/I", "/J", "/K", "/L", "/M", "/N", "/O",
    "/P", "/Q", "/R", "/S", "/T", "/U", "/V", "/W",
    "/X", "/Y", "/Z", "/bracketleft", "/backslash", "/bracketright", "/asciicircum", "/underscore",
    "/quoteleft", "/a", "/b", "/c", "/d", "/e", "/f", "/g",
    "/h", "/i", "/j", "/k", "/l", "/m", "/n", "/o",
    "/p", "/q", "/r", "/s", "/t", "/u", "/v", "/w",
    "/x", "/y", "/z", "/braceleft", "/bar", "/braceright", "/asciitilde"
  };

  /// <summary>
  /// Parallel to ExtendedGlyphNames: the code at index i pairs with the name at the same index, and
  /// both arrays hold 54 entries.
  /// </summary>
  private static readonly int[] ExtendedGlyphCodes = new int[]
  {
    161, 162, 163, 164, 165, 166, 167, 168,
    169, 170, 171, 172, 173, 174, 175, 177,
    178, 179, 180, 182, 183, 184, 185, 186,
    187, 188, 189, 191, 193, 194, 195, 196,
    197, 198, 199, 200, 202, 203, 205, 206,
    207, 208, 225, 227, 232, 233, 234, 235,
    241, 245, 248, 249, 250, 251
  };

  /// <summary>
  /// The StandardEncoding loop indexes this array with the length of ExtendedGlyphCodes, so this
  /// array must never be shorter or the loop throws IndexOutOfRangeException.
  /// </summary>
  private static readonly string[] ExtendedGlyphNames = new string[]
  {
    "/exclamdown", "/cent", "/sterling", "/fraction", "/yen", "/florin", "/section", "/currency",
    "/quotesingle", "/quotedblleft", "/guillemotleft", "/guilsinglleft", "/guilsinglright", "/fi", "/fl", "/endash",
    "/dagger", "/daggerdbl", "/periodcentered", "/paragraph", "/bullet", "/quotesinglbase", "/quotedblbase", "/quotedblright",
    "/guillemotright", "/ellipsis", "/perthousand", "/questiondown", "/grave", "/acute", "/circumflex", "/tilde",
    "/macron", "/breve", "/dotaccent", "/dieresis", "/ring", "/cedilla", "/hungarumlaut", "/ogonek",
    "/caron", "/emdash", "/AE", "/ordfeminine", "/Lslash", "/Oslash", "/OE", "/ordmasculine",
    "/ae", "/dotlessi", "/lslash", "/oslash", "/oe", "/germandbls"
  };

  /// <summary>
  /// Order here only sets insertion order, since every entry receives the same code and width.
  /// </summary>
  private static readonly string[] UnencodedGlyphNames = new string[]
  {
    "/Idieresis", "/eacute", "/abreve", "/uhungarumlaut", "/ecaron", "/Ydieresis", "/divide", "/Yacute",
    "/Acircumflex", "/aacute", "/Ucircumflex", "/yacute", "/scommaaccent", "/ecircumflex", "/Uring", "/Udieresis",
    "/aogonek", "/Uacute", "/uogonek", "/Edieresis", "/Dcroat", "/commaaccent", "/copyright", "/Emacron",
    "/ccaron", "/aring", "/Ncommaaccent", "/lacute", "/agrave", "/Tcommaaccent", "/Cacute", "/atilde",
    "/Edotaccent", "/scaron", "/scedilla", "/iacute", "/lozenge", "/Rcaron", "/Gcommaaccent", "/ucircumflex",
    "/acircumflex", "/Amacron", "/rcaron", "/ccedilla", "/Zdotaccent", "/Thorn", "/Omacron", "/Racute",
    "/Sacute", "/dcaron", "/Umacron", "/uring", "/threebaseior", "/Ograve", "/Agrave", "/Abreve",
    "/multiply", "/uacute", "/Tcaron", "/partialdiff", "/ydieresis", "/Nacute", "/icircumflex", "/Ecircumflex",
    "/adieresis", "/edieresis", "/cacute", "/nacute", "/umacron", "/Ncaron", "/Iacute", "/plusminus",
    "/brokenbar", "/registered", "/Gbreve", "/Idotaccent", "/summation", "/Egrave", "/racute", "/omacron",
    "/Zacute", "/Zcaron", "/greaterequal", "/Eth", "/Ccedilla", "/lcommaaccent", "/tcaron", "/eogonek",
    "/Uogonek", "/Aacute", "/Adieresis", "/egrave", "/zacute", "/iogonek", "/Oacute", "/oacute",
    "/amacron", "/sacute", "/idieresis", "/Ocircumflex", "/Ugrave", "/Delta", "/thorn", "/twobaseior",
    "/Odieresis", "/mu", "/igrave", "/ohungarumlaut", "/Eogonek", "/dcroat", "/threequarters", "/Scedilla",
    "/lcaron", "/Kcommaaccent", "/Lacute", "/trademark", "/edotaccent", "/Igrave", "/Imacron", "/Lcaron",
    "/onehalf", "/lessequal", "/ocircumflex", "/ntilde", "/Uhungarumlaut", "/Eacute", "/emacron", "/gbreve",
    "/onequarter", "/Scaron", "/Scommaaccent", "/Ohungarumlaut", "/degree", "/ograve", "/Ccaron", "/ugrave",
    "/radical", "/Dcaron", "/rcommaaccent", "/Ntilde", "/otilde", "/Rcommaaccent", "/Lcommaaccent", "/Atilde",
    "/Aogonek", "/Aring", "/Otilde", "/zdotaccent", "/Ecaron", "/Iogonek", "/kcommaaccent", "/minus",
    "/Icircumflex", "/ncaron", "/tcommaaccent", "/logicalnot", "/odieresis", "/udieresis", "/notequal", "/gcommaaccent",
    "/eth", "/zcaron", "/ncommaaccent", "/onebaseior", "/imacron", "/Euro"
  };

  /// <summary>
  /// Builds its table on first access and caches it in ieb, so later reads return the same
  /// instance.
  /// </summary>
  public GlyphTable StandardEncoding
  {
    get
    {
      // Once ieb is set, the table is never rebuilt.
      if (this.ieb != null)
        return this.ieb;
      this.ieb = new GlyphTable();
      // Adds the ASCII names with consecutive codes, for example index 0 gives code 32 for
      // "/space" and index 33 gives code 65 for "/A".
      for (int index = 0; index < FontMetricsProvider.AsciiGlyphNames.Length; index++)
        this.ieb.Add(MonospaceGlyphWidth, FirstAsciiCode + index, FontMetricsProvider.AsciiGlyphNames[index]);
      // Adds the sparse extended codes by walking the two parallel arrays in step, for example
      // index 0 pairs 161 with "/exclamdown".
      for (int index = 0; index < FontMetricsProvider.ExtendedGlyphCodes.Length; index++)
        this.ieb.Add(MonospaceGlyphWidth, FontMetricsProvider.ExtendedGlyphCodes[index], FontMetricsProvider.ExtendedGlyphNames[index]);
      // Adds these glyphs last, all with code -1 and width 600.
      foreach (string glyphName in FontMetricsProvider.UnencodedGlyphNames)
        this.ieb.Add(MonospaceGlyphWidth, UnencodedGlyphCode, glyphName);
      return this.ieb;
    }
  }

  /// <summary>
  /// Returns the canonical name without its slash, so "TimesNewRoman" or "/Times#2DRoman" both come
  /// back as "Times-Roman", and an unmapped name comes back unchanged apart from any leading slash.
  /// </summary>
  public string StripLeadingSlash(string fontName)
  {
    string str = FontMetricsProvider.NormalizeFontName(fontName);
    if (PdfValueParser.StartsWith(str, '/'))
      str = str.Substring(1);
    return str;
  }

  /// <summary>
  /// Resolves a font name to its cached glyph table after the same normalize-and-strip steps that
  /// the width lookups use, for example "/Arial,Bold" becomes "Helvetica-Bold" and returns aphf.
  /// </summary>
  public GlyphTable GetStandardFont(string fontName)
  {
    fontName = FontMetricsProvider.NormalizeFontName(fontName);
    if (PdfValueParser.StartsWith(fontName, '/'))
      fontName = fontName.Substring(1);
    // Matching is exact and case-sensitive, so the name must already be in the canonical form
    // produced by NormalizeFontName.
    switch (fontName)
    {
      case "Times-Roman":
        return this.apha;
      case "Helvetica":
        return this.aphb;
      case "Courier":
      case "CourierNew":
        return this.aphc;
      case "Symbol":
        return this.aphd;
      case "Times-Bold":
        return this.aphe;
      case "Helvetica-Bold":
        return this.aphf;
      case "Courier-Bold":
        return this.aphg;
      case "ZapfDingbats":
        return this.aphh;
      case "Times-Italic":
        return this.Metrics;
      case "Helvetica-Oblique":
        return this.aphj;
      case "Courier-Oblique":
        return this.aphk;
      case "Times-BoldItalic":
        return this.aphl;
      case "Helvetica-BoldOblique":
        return this.aphm;
      case "Courier-BoldOblique":
        // This name is served by the lazily built table from the StandardEncoding getter rather
        // than by a stored field.
        return this.StandardEncoding;
      default:
        // Any name outside the switch gives null, so callers must check the result before using
        // it.
        return (GlyphTable) null;
    }
  }

  /// <summary>
  /// A null name returns false at once; any other name is known when GetFontWidth finds it, for
  /// example "Arial" maps to Helvetica (931) and gives true, while an unlisted name gives -1.0 and
  /// false.
  /// </summary>
  internal bool IsStandardFont(string fontName)
  {
    if (fontName == null)
      return false;
    // The comparison is exact, which works because -1.0 is a literal that is returned directly.
    return this.GetFontWidth(fontName) != -1.0;
  }

  /// <summary>
  /// Maps alias spellings onto canonical names and always returns a result with a leading slash. An
  /// input slash is dropped first, so "/Arial" and "Arial" both become "/Helvetica".
  /// </summary>
  public static string NormalizeFontName(string fontName)
  {
    // The slash is prepended to every result, which is why each caller strips it again before its
    // switch.
    string str1 = "/";
    if (PdfValueParser.StartsWith(fontName, '/'))
      fontName = fontName.Substring(1);
    switch (fontName)
    {
      case "CourierNew,Bold":
        str1 += "Courier-Bold";
        break;
      case "Arial":
        str1 += "Helvetica";
        break;
      // "#2D" is the PDF name escape for a hyphen, so this case catches the escaped spelling of
      // "Helvetica-Bold".
      case "Helvetica#2DBold":
      case "Arial,Bold":
        str1 += "Helvetica-Bold";
        break;
      case "Helvetica#2DBoldOblique":
      case "Arial,BoldItalic":
        str1 += "Helvetica-BoldOblique";
        break;
      case "Helvetica#2DOblique":
      case "Arial,Italic":
        str1 += "Helvetica-Oblique";
        break;
      case "Times#2DRoman":
      case "TimesNewRoman":
        str1 += "Times-Roman";
        break;
      case "Times#2DBold":
      case "TimesNewRoman,Bold":
        str1 += "Times-Bold";
        break;
      case "Times#2DBoldItalic":
      case "TimesNewRoman,BoldItalic":
        str1 += "Times-BoldItalic";
        break;
      case "Times#2DItalic":
      case "TimesNewRoman,Italic":
        str1 += "Times-Italic";
        break;
      // Unlisted names pass through with only the slash restored, for example "Courier" becomes
      // "/Courier" and "CourierNew" stays "/CourierNew".
      default:
        str1 += fontName;
        break;
    }
    return str1;
  }

  /// <summary>
  /// Looks up a fixed per-font value for the normalized name. "CourierNew" is not mapped by
  /// NormalizeFontName and has no case here, so it returns -1.0 even though GetFontWidth and
  /// GetStandardFont accept it.
  /// </summary>
  public double GetAverageWidth(string fontName)
  {
    fontName = FontMetricsProvider.NormalizeFontName(fontName);
    if (PdfValueParser.StartsWith(fontName, '/'))
      fontName = fontName.Substring(1);
    switch (fontName)
    {
      case "Times-Roman":
        return 218.0;
      case "Helvetica":
        return 225.0;
      case "Courier":
        return 250.0;
      case "Times-Bold":
        return 218.0;
      case "Courier-Bold":
        return 250.0;
      case "Times-Italic":
        return 217.0;
      case "Helvetica-Oblique":
        return 225.0;
      case "Courier-Oblique":
        return 250.0;
      case "Times-BoldItalic":
        return 218.0;
      case "Helvetica-BoldOblique":
        return 228.0;
      case "Symbol":
        return 293.0;
      case "Helvetica-Bold":
        return 228.0;
      case "ZapfDingbats":
        return 143.0;
      case "Courier-BoldOblique":
        return 250.0;
      // -1.0 marks an unrecognized font, and callers test for this value rather than catching an
      // exception.
      default:
        return -1.0;
    }
  }

  /// <summary>
  /// Returns a fixed per-font value after normalization, or -1.0 when the font is unknown.
  /// IsStandardFont and HasMetrics both rely on this -1.0 result.
  /// </summary>
  public double GetFontWidth(string fontName)
  {
    fontName = FontMetricsProvider.NormalizeFontName(fontName);
    if (PdfValueParser.StartsWith(fontName, '/'))
      fontName = fontName.Substring(1);
    switch (fontName)
    {
      case "Helvetica":
        return 931.0;
      case "Courier":
      case "CourierNew":
        return 805.0;
      case "Symbol":
        return 1010.0;
      case "Times-Bold":
        return 935.0;
      case "Helvetica-Bold":
        return 962.0;
      case "Courier-Bold":
        return 801.0;
      case "Times-Italic":
        return 883.0;
      case "Helvetica-Oblique":
        return 931.0;
      case "Courier-Oblique":
        return 805.0;
      case "Times-BoldItalic":
        return 921.0;
      case "Helvetica-BoldOblique":
        return 962.0;
      case "Courier-BoldOblique":
        return 801.0;
      case "Times-Roman":
        return 898.0;
      case "ZapfDingbats":
        return 820.0;
      // Also reached by names that the switch in GetStandardFont would accept only after a
      // different spelling, because both methods match the same canonical strings.
      default:
        return -1.0;
    }
  }

  /// <summary>
  /// Gives the same answer as IsStandardFont for every input: false for null, otherwise whether
  /// GetFontWidth returns something other than -1.0.
  /// </summary>
  internal bool HasMetrics(string fontName)
  {
    if (fontName == null)
      return false;
    return this.GetFontWidth(fontName) != -1.0;
  }
}
