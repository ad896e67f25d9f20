/// <summary>
/// Converts between library enum values and their PDF forms in paired methods, one direction each
/// way. The PDF forms are mostly PdfName objects, with some PdfNumber, PdfString, PdfArray and
/// plain strings. Every name or string that is emitted or compared comes from
/// StringDecryptor.DecryptString with a numeric key, and each direction uses its own keys. Each
/// method that reads a PdfName returns a fixed default for null, compares the value top to bottom,
/// and returns that same default when nothing matches. The longer tables first hash the text with
/// Fnv1aHasher and switch on the hash, then confirm with a full string comparison. The class keeps
/// no fields of its own.
/// </summary>
internal static class PdfEnumMapper {
    /// <summary>
    /// Five PdfObject2 members get a looked-up name. Every other member, PdfObject2.empty included,
    /// falls to default, whose name is not looked up through StringDecryptor at all.
    /// </summary>
    public static PdfName BorderStyleToName ( PdfObject2 a ) {
        switch (a) {
            case PdfObject2.jpg: return new PdfName ( StringDecryptor.DecryptString ( "", 59188 ) );
            case PdfObject2.jpeg: return new PdfName ( StringDecryptor.DecryptString ( "", 60881 ) );
            case PdfObject2.jpeg2000: return new PdfName ( StringDecryptor.DecryptString ( "", 63072 ) );
            case PdfObject2.jbig2: return new PdfName ( StringDecryptor.DecryptString ( "", 60878 ) );
            case PdfObject2.jbig2_lossy: return new PdfName ( StringDecryptor.DecryptString ( "", 58775 ) );
            default: return new PdfName ( "" );
        }
    }

    /// <summary>
    /// Null and an unrecognised name both give PdfObject2.empty, so a caller cannot tell a missing
    /// entry from an unknown one. Its keys differ from BorderStyleToName's, so changing one mapping
    /// means editing both methods.
    /// </summary>
    public static PdfObject2 NameToBorderStyle ( PdfName a ) {
        if (a == null) return PdfObject2.empty;
        // C# string == compares ordinally and is case-sensitive, so a name that differs only in
        // letter case is treated as unknown.
        string c = a.GetValue();
        if (c == StringDecryptor.DecryptString("", 63702)) return PdfObject2.jpg;
        if (c == StringDecryptor.DecryptString("", 62152)) return PdfObject2.jpeg;
        if (c == StringDecryptor.DecryptString("", 58017)) return PdfObject2.jpeg2000;
        if (c == StringDecryptor.DecryptString("", 60406)) return PdfObject2.jbig2;
        if (c == StringDecryptor.DecryptString("", 60235)) return PdfObject2.jbig2_lossy;
        return PdfObject2.empty;
    }

    /// <summary>
    /// The switch has no default and only two cases. Every other member, NA included, leaves the
    /// switch and gets the name built after it.
    /// </summary>
    public static PdfName TextJustificationToName ( TextJustification a ) {
        switch (a) {
            case TextJustification.jpeg: return new PdfName ( StringDecryptor.DecryptString("", 62005) );
            case TextJustification.jpeg2000: return new PdfName ( StringDecryptor.DecryptString("", 60979) );
        }
        // This is the shared fallback name for every member not handled in the switch.
        return new PdfName(StringDecryptor.DecryptString("", 61014));
    }

    /// <summary>
    /// Only two names are recognised. Null and anything else give TextJustification.NA, the same
    /// value that the writer's fallback stands for on the way out.
    /// </summary>
    public static TextJustification NameToTextJustification ( PdfName a ) {
        if (a == null) return TextJustification.NA;
        string c = a.GetValue();
        if (c == StringDecryptor.DecryptString("", 61623)) return TextJustification.jpeg;
        if (c == StringDecryptor.DecryptString("", 57427)) return TextJustification.jpeg2000;
        return TextJustification.NA;
    }

    /// <summary>
    /// Reads a FileAttachmentIcon despite the method name. Null and unmatched names both return
    /// FileAttachmentIcon.empty.
    /// </summary>
    public static FileAttachmentIcon NameToOptionMode(PdfName a) {
        if (a == null) return FileAttachmentIcon.empty;
        string c = a.GetValue();
        if (c == StringDecryptor.DecryptString("", 63434)) return FileAttachmentIcon.base64;
        if (c == StringDecryptor.DecryptString("", 59117)) return FileAttachmentIcon.fax;
        if (c == StringDecryptor.DecryptString("", 62873)) return FileAttachmentIcon.Tag;
        return FileAttachmentIcon.empty;
    }

    /// <summary>
    /// FileAttachmentIcon.empty and any unlisted member share the default name. Each call returns a
    /// new PdfName instance.
    /// </summary>
    public static PdfName OptionModeToName(FileAttachmentIcon a) {
        switch (a) {
            case FileAttachmentIcon.base64: return new PdfName(StringDecryptor.DecryptString("", 61744));
            case FileAttachmentIcon.fax: return new PdfName(StringDecryptor.DecryptString("", 58985));
            case FileAttachmentIcon.Tag: return new PdfName(StringDecryptor.DecryptString("", 58418));
            default: return new PdfName(StringDecryptor.DecryptString("", 60876));
        }
    }

    /// <summary>
    /// This is a two-state reader with one recognised name, which yields BorderStyle.CCF. Null and
    /// every other name yield BorderStyle.CCITTFaxDecode.
    /// </summary>
    public static BorderStyle NameToOnOffState(PdfName a) {
        if (a == null) return BorderStyle.CCITTFaxDecode;
        if (a.GetValue() == StringDecryptor.DecryptString("", 62525)) return BorderStyle.CCF;
        return BorderStyle.CCITTFaxDecode;
    }

    /// <summary>
    /// Any member other than CCF, not only CCITTFaxDecode, is written with the second name.
    /// </summary>
    public static PdfName OnOffStateToName(BorderStyle a) {
        if (a == BorderStyle.CCF) return new PdfName(StringDecryptor.DecryptString("", 62844));
        return new PdfName(StringDecryptor.DecryptString("", 61141));
    }

    /// <summary>
    /// Only paeth and tiff have names. Null and anything unmatched map to BooleanFlag.skip.
    /// </summary>
    public static BooleanFlag NameToBooleanFlag(PdfName a) {
        if (a == null) return BooleanFlag.skip;
        string c = a.GetValue();
        if (c == StringDecryptor.DecryptString("", 59196)) return BooleanFlag.paeth;
        if (c == StringDecryptor.DecryptString("", 62210)) return BooleanFlag.tiff;
        return BooleanFlag.skip;
    }

    /// <summary>
    /// BooleanFlag.skip and any unlisted member use the default name.
    /// </summary>
    public static PdfName BooleanFlagToName(BooleanFlag a) {
        switch (a) {
            case BooleanFlag.paeth: return new PdfName(StringDecryptor.DecryptString("", 60693));
            case BooleanFlag.tiff: return new PdfName(StringDecryptor.DecryptString("", 57560));
            default: return new PdfName(StringDecryptor.DecryptString("", 57828));
        }
    }

    /// <summary>
    /// Returns a SoundCodec value. Three names are checked in order, and null or no match gives
    /// SoundCodec.empty.
    /// </summary>
    public static SoundCodec NameToLayoutFlag ( PdfName a ) {
        if (a == null) return SoundCodec.empty;
        string c = a.GetValue();
        if (c == StringDecryptor.DecryptString("", 59521)) return SoundCodec.gravity;
        if (c == StringDecryptor.DecryptString("", 58312)) return SoundCodec.exclusion;
        if (c == StringDecryptor.DecryptString("", 57811)) return SoundCodec.difference;
        return SoundCodec.empty;
    }

    /// <summary>
    /// Fourteen members have explicit cases. The default reuses key 59098, the same key as the
    /// Lighten case, so any unlisted member is written with the Lighten name.
    /// </summary>
    public static PdfName BlendModeToName(BlendMode a) {
        switch (a) {
            case BlendMode.Normal: return new PdfName(StringDecryptor.DecryptString("", 62006));
            case BlendMode.Multiply: return new PdfName(StringDecryptor.DecryptString("", 57805));
            case BlendMode.Screen: return new PdfName(StringDecryptor.DecryptString("", 60810));
            case BlendMode.Darken: return new PdfName(StringDecryptor.DecryptString("", 59175));
            case BlendMode.Lighten: return new PdfName(StringDecryptor.DecryptString("", 59098));
            case BlendMode.ColorDodge: return new PdfName(StringDecryptor.DecryptString("", 58956));
            case BlendMode.ColorBurn: return new PdfName(StringDecryptor.DecryptString("", 61414));
            case BlendMode.Luminosity: return new PdfName(StringDecryptor.DecryptString("", 61980));
            case BlendMode.Saturation: return new PdfName(StringDecryptor.DecryptString("", 57681));
            case BlendMode.Hue: return new PdfName(StringDecryptor.DecryptString("", 63182));
            case BlendMode.Color: return new PdfName(StringDecryptor.DecryptString("", 62892));
            case BlendMode.Exclusion: return new PdfName(StringDecryptor.DecryptString("", 60288));
            case BlendMode.Difference: return new PdfName(StringDecryptor.DecryptString("", 62163));
            case BlendMode.SoftLight: return new PdfName(StringDecryptor.DecryptString("", 62569));
            // This fallback shares its key with the Lighten case above.
            default: return new PdfName(StringDecryptor.DecryptString("", 59098));
        }
    }

    /// <summary>
    /// Lighten has no case of its own in the hash switch. It is reached only as the result for
    /// null, for a hash not in the table, or for a hash hit whose text comparison fails.
    /// </summary>
    public static BlendMode NameToBlendMode(PdfName a) {
        if (a == null) return BlendMode.Lighten;
        string c = a.GetValue();
        // The hash only narrows the search to one candidate, and the string comparison decides. A
        // new mapping needs the exact hash of its name as a case label; a wrong label leaves that
        // name unreachable, so it returns Lighten.
        uint f = Fnv1aHasher.ComputeFnv1aHash(c);
        switch (f) {
            case 3331920026u:
                if (c == StringDecryptor.DecryptString("", 59200)) return BlendMode.Normal;
                // C# switch sections cannot fall through, so a failed comparison breaks out to the
                // fallback instead of trying the next label.
                break;
            case 2620041805u:
                if (c == StringDecryptor.DecryptString("", 57767)) return BlendMode.Multiply;
                break;
            case 225218807u:
                if (c == StringDecryptor.DecryptString("", 57416)) return BlendMode.Screen;
                break;
            case 2761573946u:
                if (c == StringDecryptor.DecryptString("", 60141)) return BlendMode.Darken;
                break;
            case 3729365343u:
                if (c == StringDecryptor.DecryptString("", 59173)) return BlendMode.ColorDodge;
                break;
            case 3165254610u:
                if (c == StringDecryptor.DecryptString("", 58554)) return BlendMode.ColorBurn;
                break;
            case 3142988887u:
                if (c == StringDecryptor.DecryptString("", 61550)) return BlendMode.Luminosity;
                break;
            case 155391893u:
                if (c == StringDecryptor.DecryptString("", 58868)) return BlendMode.Saturation;
                break;
            case 2339444034u:
                if (c == StringDecryptor.DecryptString("", 62680)) return BlendMode.Hue;
                break;
            case 1957275477u:
                if (c == StringDecryptor.DecryptString("", 61550)) return BlendMode.Color;
                break;
            case 771504585u:
                if (c == StringDecryptor.DecryptString("", 61914)) return BlendMode.Exclusion;
                break;
            case 1620019519u:
                if (c == StringDecryptor.DecryptString("", 59589)) return BlendMode.Difference;
                break;
            case 3859950144u:
                if (c == StringDecryptor.DecryptString("", 63518)) return BlendMode.SoftLight;
                break;
        }
        // Example: a name whose hash equals 225218807 but whose text differs from the Screen name
        // breaks out of its case and returns Lighten here.
        return BlendMode.Lighten;
    }

    /// <summary>
    /// Three names map to predictor, nomerge and clip. Null and anything else give
    /// ColorValue.@base.
    /// </summary>
    public static ColorValue NameToSymbolKind(PdfName a) {
        if (a == null) return ColorValue.@base;
        string c = a.GetValue();
        if (c == StringDecryptor.DecryptString("", 63290)) return ColorValue.predictor;
        if (c == StringDecryptor.DecryptString("", 58641)) return ColorValue.nomerge;
        if (c == StringDecryptor.DecryptString("", 62245)) return ColorValue.clip;
        return ColorValue.@base;
    }

    /// <summary>
    /// ColorValue.@base and any unlisted member share the default name.
    /// </summary>
    public static PdfName SymbolKindToName(ColorValue a) {
        switch (a) {
            case ColorValue.predictor: return new PdfName(StringDecryptor.DecryptString("", 60528));
            case ColorValue.nomerge: return new PdfName(StringDecryptor.DecryptString("", 63727));
            case ColorValue.clip: return new PdfName(StringDecryptor.DecryptString("", 58055));
            default: return new PdfName(StringDecryptor.DecryptString("", 61165));
        }
    }

    /// <summary>
    /// The default reuses key 61275, the doNotDisplay key, so unlisted members are written as
    /// doNotDisplay.
    /// </summary>
    public static PdfName PdfAnchorToName(SizeValue a) {
        switch (a) {
            case SizeValue.redirectToStandardView: return new PdfName(StringDecryptor.DecryptString("", 58285));
            case SizeValue.redirectToViewOfQuickAccessLink: return new PdfName(StringDecryptor.DecryptString("", 59322));
            case SizeValue.doNotDisplay: return new PdfName(StringDecryptor.DecryptString("", 61275));
            case SizeValue.displayOnNamedDestination: return new PdfName(StringDecryptor.DecryptString("", 60386));
            default: return new PdfName(StringDecryptor.DecryptString("", 61275));
        }
    }

    /// <summary>
    /// doNotDisplay is both an explicit match and the result for null or unmatched names, so a
    /// match on it only ends the search early.
    /// </summary>
    public static SizeValue NameToPdfAnchor(PdfName a) {
        if (a == null) return SizeValue.doNotDisplay;
        string c = a.GetValue();
        if (c == StringDecryptor.DecryptString("", 63731)) return SizeValue.redirectToStandardView;
        if (c == StringDecryptor.DecryptString("", 61083)) return SizeValue.redirectToViewOfQuickAccessLink;
        if (c == StringDecryptor.DecryptString("", 63025)) return SizeValue.doNotDisplay;
        if (c == StringDecryptor.DecryptString("", 62963)) return SizeValue.displayOnNamedDestination;
        return SizeValue.doNotDisplay;
    }

    /// <summary>
    /// Returns a plain string rather than a PdfName. MonochBitmap has an explicit case, while
    /// members not listed return an empty string.
    /// </summary>
    public static string PatternKindToString(PatternKind a) {
        switch (a) {
            case PatternKind.MonochBitmap: return StringDecryptor.DecryptString("", 61412);
            case PatternKind.Black: return StringDecryptor.DecryptString("", 59193);
            case PatternKind.CMYK: return StringDecryptor.DecryptString("", 59386);
            case PatternKind.cRGB: return StringDecryptor.DecryptString("", 61296);
            case PatternKind.Alpha: return StringDecryptor.DecryptString("", 63074);
            default: return "";
        }
    }

    /// <summary>
    /// There is no MonochBitmap comparison and no null check. A null or unrecognised string goes
    /// through all four comparisons and ends on the MonochBitmap fallback.
    /// </summary>
    public static PatternKind StringToPatternKind ( string a ) {
        if (a == StringDecryptor.DecryptString("", 60721)) return PatternKind.Black;
        if (a == StringDecryptor.DecryptString("", 58261)) return PatternKind.CMYK;
        if (a == StringDecryptor.DecryptString("", 60212)) return PatternKind.cRGB;
        if (a == StringDecryptor.DecryptString("", 57935)) return PatternKind.Alpha;
        return PatternKind.MonochBitmap;
    }

    /// <summary>
    /// The first comparison returns LineCap.none, which is also the fallback, so that name only
    /// stops the search early. none and None are distinct members with different names.
    /// </summary>
    public static LineCap NameToLineCap(PdfName a) {
        if (a == null) return LineCap.none;
        string c = a.GetValue();
        if (c == StringDecryptor.DecryptString("", 59103)) return LineCap.none;
        if (c == StringDecryptor.DecryptString("", 61899)) return LineCap.s;
        if (c == StringDecryptor.DecryptString("", 59465)) return LineCap.None;
        if (c == StringDecryptor.DecryptString("", 60708)) return LineCap.Start;
        return LineCap.none;
    }

    /// <summary>
    /// The cases are ordered differently from the reader's checks, which has no effect on a switch.
    /// The default reuses key 61763 from the LineCap.none case.
    /// </summary>
    public static PdfName LineCapToName(LineCap a) {
        switch (a) {
            case LineCap.none: return new PdfName(StringDecryptor.DecryptString("", 61763));
            case LineCap.s: return new PdfName(StringDecryptor.DecryptString("", 60327));
            case LineCap.Start: return new PdfName(StringDecryptor.DecryptString("", 61541));
            case LineCap.None: return new PdfName(StringDecryptor.DecryptString("", 60974));
            default: return new PdfName(StringDecryptor.DecryptString("", 61763));
        }
    }

    /// <summary>
    /// Nine members have explicit names. LineEndingStyle.None has no case, so it and any unlisted
    /// member take the separate default key 58346.
    /// </summary>
    public static PdfName LineEndingStyleToName(Bytescout.PDF.LineEndingStyle a) {
        switch (a) {
            case Bytescout.PDF.LineEndingStyle.Butt: return new PdfName(StringDecryptor.DecryptString("", 57987));
            case Bytescout.PDF.LineEndingStyle.Circle: return new PdfName(StringDecryptor.DecryptString("", 61020));
            case Bytescout.PDF.LineEndingStyle.ClosedArrow: return new PdfName(StringDecryptor.DecryptString("", 60127));
            case Bytescout.PDF.LineEndingStyle.Diamond: return new PdfName(StringDecryptor.DecryptString("", 59233));
            case Bytescout.PDF.LineEndingStyle.OpenArrow: return new PdfName(StringDecryptor.DecryptString("", 63622));
            case Bytescout.PDF.LineEndingStyle.RClosedArrow: return new PdfName(StringDecryptor.DecryptString("", 61171));
            case Bytescout.PDF.LineEndingStyle.ROpenArrow: return new PdfName(StringDecryptor.DecryptString("", 58875));
            case Bytescout.PDF.LineEndingStyle.Slash: return new PdfName(StringDecryptor.DecryptString("", 62984));
            case Bytescout.PDF.LineEndingStyle.Square: return new PdfName(StringDecryptor.DecryptString("", 60356));
            default: return new PdfName(StringDecryptor.DecryptString("", 58346));
        }
    }

    /// <summary>
    /// Ten hash labels are used, including one for None. None is also the result for null, for an
    /// unknown hash or for a failed text comparison.
    /// </summary>
    public static Bytescout.PDF.LineEndingStyle NameToLineEndingStyle(PdfName a) {
        if (a == null) return Bytescout.PDF.LineEndingStyle.None;
        string c = a.GetValue();
        // As in NameToBlendMode, each label must be the exact hash of the name that its case
        // compares against, or that style can never be returned.
        uint f = Fnv1aHasher.ComputeFnv1aHash(c);
        switch (f) {
            case 761294214u:
                if (c == StringDecryptor.DecryptString("", 58614)) return Bytescout.PDF.LineEndingStyle.ClosedArrow;
                break;
            case 522201234u:
                if (c == StringDecryptor.DecryptString("", 57870)) return Bytescout.PDF.LineEndingStyle.OpenArrow;
                break;
            case 810547195u:
                if (c == StringDecryptor.DecryptString("", 62848)) return Bytescout.PDF.LineEndingStyle.None;
                break;
            case 1507880610u:
                if (c == StringDecryptor.DecryptString("", 60570)) return Bytescout.PDF.LineEndingStyle.ROpenArrow;
                break;
            case 1898928778u:
                if (c == StringDecryptor.DecryptString("", 62645)) return Bytescout.PDF.LineEndingStyle.Slash;
                break;
            case 2166834857u:
                if (c == StringDecryptor.DecryptString("", 61536)) return Bytescout.PDF.LineEndingStyle.Circle;
                break;
            case 2606666774u:
                if (c == StringDecryptor.DecryptString("", 63594)) return Bytescout.PDF.LineEndingStyle.RClosedArrow;
                break;
            case 3470711432u:
                if (c == StringDecryptor.DecryptString("", 59313)) return Bytescout.PDF.LineEndingStyle.Butt;
                break;
            case 3747167047u:
                if (c == StringDecryptor.DecryptString("", 59975)) return Bytescout.PDF.LineEndingStyle.Diamond;
                break;
            case 4207512678u:
                if (c == StringDecryptor.DecryptString("", 59014)) return Bytescout.PDF.LineEndingStyle.Square;
                break;
        }
        return Bytescout.PDF.LineEndingStyle.None;
    }

    /// <summary>
    /// The number is truncated by the int cast before matching. For example, 1.9 becomes 1
    /// (fitPage), 2.5 becomes 2 (fitWidth), and 0, 3 or -1 give fitDocument, as null does.
    /// </summary>
    public static TextAlignment NumberToScaleMode(PdfNumber a) {
        if (a == null) return TextAlignment.fitDocument;
        int c = (int)a.GetValue();
        switch (c) {
            case 1: return TextAlignment.fitPage;
            case 2: return TextAlignment.fitWidth;
        }
        return TextAlignment.fitDocument;
    }

    /// <summary>
    /// fitPage writes 1 and fitWidth writes 2. Every other member writes 0, which NumberToScaleMode
    /// reads back as fitDocument through its fallback.
    /// </summary>
    public static PdfNumber ScaleModeToNumber(TextAlignment a) {
        switch (a) {
            case TextAlignment.fitPage: return new PdfNumber(1d);
            case TextAlignment.fitWidth: return new PdfNumber(2d);
        }
        return new PdfNumber(0d);
    }

    /// <summary>
    /// The element count picks the colour type. Null or empty gives black RgbColor, 1 gives
    /// GrayColor, 3 gives RgbColor, and any other count gives Rgba32Color. Components are taken as
    /// fractions, multiplied by 255 and truncated by the byte cast, so 0.5 becomes 127 and 1.0
    /// becomes 255.
    /// </summary>
    public static Brush2 ArrayToPdfColor(PdfArray a) {
        if (a == null || a.Count == 0) return new RgbColor(0, 0, 0);
        switch (a.Count) {
            case 1:
                PdfNumber c = a[0] as PdfNumber;
                // A value above 1 is not clamped; it becomes level 0. For example, 1.2 gives
                // GrayColor(0) while 1.0 gives 255. A non-number entry also gives 0.
                if (c == null || c.GetValue() > 1d) return new GrayColor(0);
                return new GrayColor((byte)(c.GetValue() * 255d));
            case 3:
                PdfNumber e = a[0] as PdfNumber;
                PdfNumber f = a[1] as PdfNumber;
                PdfNumber g = a[2] as PdfNumber;
                // Components start at 0, so any entry that is not a PdfNumber stays 0. For
                // example, [1, /X, 0.5] gives RgbColor(255, 0, 127).
                byte i = 0;
                byte n = 0;
                byte o = 0;
                if (e != null) i = (byte)(e.GetValue() * 255d);
                if (f != null) n = (byte)(f.GetValue() * 255d);
                if (g != null) o = (byte)(g.GetValue() * 255d);
                return new RgbColor(i, n, o);
            // This branch reads exactly the first four entries, in order, into the four
            // Rgba32Color components. Any entries past the fourth are ignored.
            default:
                PdfNumber s = a[0] as PdfNumber;
                PdfNumber t = a[1] as PdfNumber;
                PdfNumber x = a[2] as PdfNumber;
                PdfNumber y = a[3] as PdfNumber;
                byte @as = 0;
                byte bv = 0;
                byte by = 0;
                byte ch = 0;
                if (s != null) @as = (byte)(s.GetValue() * 255d);
                if (t != null) bv = (byte)(t.GetValue() * 255d);
                if (x != null) by = (byte)(x.GetValue() * 255d);
                if (y != null) ch = (byte)(y.GetValue() * 255d);
                return new Rgba32Color(@as, bv, by, ch);
        }
    }

    /// <summary>
    /// Branches on a.Colorspace.N, so a must not be null. It casts the brush to the matching class
    /// and scales each byte down by 255. Any N other than 1, 3 or 4 returns an empty array.
    /// </summary>
    public static PdfArray PdfColorToArray(Brush2 a) {
        PdfArray b = new PdfArray();
        int f = a.Colorspace.N;
        switch (f) {
            case 1:
                // Multiplying by 1f forces float arithmetic, because integer division by 255 would
                // turn every value below 255 into 0. For example, 127 gives about 0.498. So 0.5
                // read by ArrayToPdfColor and written back here comes out as 0.498.
                b.Add(new PdfNumber((a as GrayColor).Level * 1f / 255f));
                break;
            case 3:
                // The cast repeats for each channel. Reading Red, Green and Blue in that order
                // fixes the array layout that ArrayToPdfColor's three-entry branch reads back by
                // index.
                b.Add(new PdfNumber((a as RgbColor).Red * 1f / 255f));
                b.Add(new PdfNumber((a as RgbColor).Green * 1f / 255f));
                b.Add(new PdfNumber((a as RgbColor).Blue * 1f / 255f));
                break;
            case 4:
                // The order is Red, Green, Blue, Alpha, matching the index order in which
                // ArrayToPdfColor's four-entry branch builds Rgba32Color.
                b.Add(new PdfNumber((a as Rgba32Color).Red * 1f / 255f));
                b.Add(new PdfNumber((a as Rgba32Color).Green * 1f / 255f));
                b.Add(new PdfNumber((a as Rgba32Color).Blue * 1f / 255f));
                b.Add(new PdfNumber((a as Rgba32Color).Alpha * 1f / 255f));
                break;
        }
        return b;
    }

    /// <summary>
    /// Four names map to ascii, egfax, qwgav and binary. Null and unmatched names give
    /// FitMode.none.
    /// </summary>
    public static FitMode NameToFitMode(PdfName a) {
        if (a == null) return FitMode.none;
        string c = a.GetValue();
        if (c == StringDecryptor.DecryptString("", 61017)) return FitMode.ascii;
        if (c == StringDecryptor.DecryptString("", 61812)) return FitMode.egfax;
        if (c == StringDecryptor.DecryptString("", 62890)) return FitMode.qwgav;
        if (c == StringDecryptor.DecryptString("", 61955)) return FitMode.binary;
        return FitMode.none;
    }

    /// <summary>
    /// FitMode.none and any unlisted member use the default name.
    /// </summary>
    public static PdfName FitModeToName(FitMode a) {
        switch (a) {
            case FitMode.ascii: return new PdfName(StringDecryptor.DecryptString("", 58258));
            case FitMode.egfax: return new PdfName(StringDecryptor.DecryptString("", 57613));
            case FitMode.qwgav: return new PdfName(StringDecryptor.DecryptString("", 58569));
            case FitMode.binary: return new PdfName(StringDecryptor.DecryptString("", 59296));
            default: return new PdfName(StringDecryptor.DecryptString("", 63627));
        }
    }

    /// <summary>
    /// Reads a BorderStyle2. The four names are checked in order, and null or no match returns
    /// BorderStyle2.none.
    /// </summary>
    public static BorderStyle2 NameToImageFormat(PdfName a) {
        if (a == null) return BorderStyle2.none;
        string c = a.GetValue();
        if (c == StringDecryptor.DecryptString("", 59831)) return BorderStyle2.fax3;
        if (c == StringDecryptor.DecryptString("", 57746)) return BorderStyle2.fax4;
        if (c == StringDecryptor.DecryptString("", 57779)) return BorderStyle2.crle;
        if (c == StringDecryptor.DecryptString("", 58850)) return BorderStyle2.crleg;
        return BorderStyle2.none;
    }

    /// <summary>
    /// The fax4 case comes before fax3 here, which has no effect on a switch. BorderStyle2.none
    /// takes the default name.
    /// </summary>
    public static PdfName ImageFormatToName(BorderStyle2 a) {
        switch (a) {
            case BorderStyle2.fax4: return new PdfName(StringDecryptor.DecryptString("", 59263));
            case BorderStyle2.fax3: return new PdfName(StringDecryptor.DecryptString("", 60330));
            case BorderStyle2.crle: return new PdfName(StringDecryptor.DecryptString("", 62774));
            case BorderStyle2.crleg: return new PdfName(StringDecryptor.DecryptString("", 59019));
            default: return new PdfName(StringDecryptor.DecryptString("", 59106));
        }
    }

    /// <summary>
    /// This is a two-state reader: one name yields StringValue.PS, and null or anything else yields
    /// PCLXL.
    /// </summary>
    public static StringValue NameToVisibilityFlag(PdfName a) {
        if (a == null) return StringValue.PCLXL;
        if (a.GetValue() == StringDecryptor.DecryptString("", 63656)) return StringValue.PS;
        return StringValue.PCLXL;
    }

    /// <summary>
    /// Every member other than PS, not only PCLXL, is written with the second name.
    /// </summary>
    public static PdfName VisibilityFlagToName(StringValue a) {
        if (a == StringValue.PS) return new PdfName(StringDecryptor.DecryptString("", 62883));
        return new PdfName(StringDecryptor.DecryptString("", 60624));
    }

    /// <summary>
    /// PointsValue.none is a recognised result here and is distinct from PointsValue.Unknown, which
    /// is returned for null or unmatched names.
    /// </summary>
    public static PointsValue NameToShadingType(PdfName a) {
        if (a == null) return PointsValue.Unknown;
        string c = a.GetValue();
        if (c == StringDecryptor.DecryptString("", 60469)) return PointsValue.none;
        if (c == StringDecryptor.DecryptString("", 59599)) return PointsValue.JBIG2Globals;
        if (c == StringDecryptor.DecryptString("", 63330)) return PointsValue.DCT;
        return PointsValue.Unknown;
    }

    /// <summary>
    /// Unknown and any unlisted member share the default name. none has its own case, so it
    /// survives a write followed by a read only if the keys name the same text.
    /// </summary>
    public static PdfName ShadingTypeToName(PointsValue a) {
        switch (a) {
            case PointsValue.none: return new PdfName(StringDecryptor.DecryptString("", 61256));
            case PointsValue.JBIG2Globals: return new PdfName(StringDecryptor.DecryptString("", 59757));
            case PointsValue.DCT: return new PdfName(StringDecryptor.DecryptString("", 63739));
            default: return new PdfName(StringDecryptor.DecryptString("", 62759));
        }
    }

    /// <summary>
    /// The first string takes priority. The second is examined only when the first is null, and
    /// then just one value is recognised, which gives JBIG2. When the first is non-null, the second
    /// is ignored even if the first matches nothing.
    /// </summary>
    public static StreamFilter BuildStreamFilter ( PdfString a, PdfString b ) {
        if (a == null) {
            if (b == null) return StreamFilter.Other;
            if (b.DecodeText() == StringDecryptor.DecryptString("", 63391)) return StreamFilter.JBIG2;
            return StreamFilter.Other;
        }
        // DecodeText turns the PdfString into text once, and all six comparisons then reuse it.
        string g = a.DecodeText();
        if (g == StringDecryptor.DecryptString("", 60379)) return StreamFilter.DCT;
        if (g == StringDecryptor.DecryptString("", 58402)) return StreamFilter.RunLength;
        if (g == StringDecryptor.DecryptString("", 59994)) return StreamFilter.LZW;
        if (g == StringDecryptor.DecryptString("", 63391)) return StreamFilter.Flate;
        if (g == StringDecryptor.DecryptString("", 59041)) return StreamFilter.CCITT;
        if (g == StringDecryptor.DecryptString("", 62279)) return StreamFilter.JBIG2;
        return StreamFilter.Other;
    }

    /// <summary>
    /// Each call builds a new PdfString from the ASCII bytes of the looked-up text. Encoding.ASCII
    /// replaces any non-ASCII character with '?', so the lookup text must stay within ASCII for the
    /// bytes to match. The second constructor argument is always false here.
    /// </summary>
    public static PdfString StreamFilterToData(StreamFilter a) {
        switch (a) {
            case StreamFilter.DCT: return new PdfString(System.Text.Encoding.ASCII.GetBytes(StringDecryptor.DecryptString("", 58384)), false);
            case StreamFilter.RunLength: return new PdfString(System.Text.Encoding.ASCII.GetBytes(StringDecryptor.DecryptString("", 62745)), false);
            case StreamFilter.LZW: return new PdfString(System.Text.Encoding.ASCII.GetBytes(StringDecryptor.DecryptString("", 57722)), false);
            case StreamFilter.Flate: return new PdfString(System.Text.Encoding.ASCII.GetBytes(StringDecryptor.DecryptString("", 57984)), false);
            case StreamFilter.CCITT: return new PdfString(System.Text.Encoding.ASCII.GetBytes(StringDecryptor.DecryptString("", 59011)), false);
            case StreamFilter.JBIG2: return new PdfString(System.Text.Encoding.ASCII.GetBytes(StringDecryptor.DecryptString("", 60916)), false);
            default: return new PdfString(System.Text.Encoding.ASCII.GetBytes(StringDecryptor.DecryptString("", 63006)), false);
        }
    }

    /// <summary>
    /// Fourteen hashed cases are used. The labels are sorted by hash value, but order does not
    /// matter in a switch. Null, an unknown hash or a failed text check returns FontStyle.empty.
    /// </summary>
    public static FontStyle NameToFontStyle(PdfName a) {
        if (a == null) return FontStyle.empty;
        string c = a.GetValue();
        // Same rule as the other hashed readers: a label that is not the true hash of its compared
        // name leaves that FontStyle unreachable.
        uint f = Fnv1aHasher.ComputeFnv1aHash(c);
        switch (f) {
            case 254900552u:
                if (c == StringDecryptor.DecryptString("", 63144)) return FontStyle.Axial;
                break;
            case 850645478u:
                if (c == StringDecryptor.DecryptString("", 58233)) return FontStyle.Mono;
                break;
            case 1365736337u:
                if (c == StringDecryptor.DecryptString("", 57941)) return FontStyle.binary;
                break;
            case 1379261253u:
                if (c == StringDecryptor.DecryptString("", 57591)) return FontStyle.Defferential;
                break;
            case 1385410265u:
                if (c == StringDecryptor.DecryptString("", 58686)) return FontStyle.JPM;
                break;
            case 1496092135u:
                if (c == StringDecryptor.DecryptString("", 59992)) return FontStyle.blackwhite;
                break;
            case 2166834857u:
                if (c == StringDecryptor.DecryptString("", 62145)) return FontStyle.Flate;
                break;
            case 2555355134u:
                if (c == StringDecryptor.DecryptString("", 58695)) return FontStyle.LZW;
                break;
            case 2585973898u:
                if (c == StringDecryptor.DecryptString("", 58234)) return FontStyle.LosslessImage;
                break;
            case 3059995963u:
                if (c == StringDecryptor.DecryptString("", 59977)) return FontStyle.LowResolution;
                break;
            case 3097358362u:
                if (c == StringDecryptor.DecryptString("", 62276)) return FontStyle.Butt;
                break;
            case 3441084684u:
                if (c == StringDecryptor.DecryptString("", 60199)) return FontStyle.CCITT;
                break;
            case 3583141561u:
                if (c == StringDecryptor.DecryptString("", 60468)) return FontStyle.base64;
                break;
            case 4044153898u:
                if (c == StringDecryptor.DecryptString("", 63528)) return FontStyle.FlateHQ;
                break;
        }
        return FontStyle.empty;
    }

    /// <summary>
    /// The same fourteen members have explicit names. FontStyle.empty and any unlisted member take
    /// the default key.
    /// </summary>
    public static PdfName FontStyleToName(FontStyle a) {
        switch (a) {
            case FontStyle.Flate: return new PdfName(StringDecryptor.DecryptString("", 60978));
            case FontStyle.Axial: return new PdfName(StringDecryptor.DecryptString("", 61051));
            case FontStyle.LZW: return new PdfName(StringDecryptor.DecryptString("", 62922));
            case FontStyle.LowResolution: return new PdfName(StringDecryptor.DecryptString("", 62792));
            case FontStyle.Butt: return new PdfName(StringDecryptor.DecryptString("", 63525));
            case FontStyle.CCITT: return new PdfName(StringDecryptor.DecryptString("", 62088));
            case FontStyle.Defferential: return new PdfName(StringDecryptor.DecryptString("", 58759));
            case FontStyle.JPM: return new PdfName(StringDecryptor.DecryptString("", 62836));
            case FontStyle.Mono: return new PdfName(StringDecryptor.DecryptString("", 59395));
            case FontStyle.LosslessImage: return new PdfName(StringDecryptor.DecryptString("", 59804));
            case FontStyle.binary: return new PdfName(StringDecryptor.DecryptString("", 61539));
            case FontStyle.base64: return new PdfName(StringDecryptor.DecryptString("", 62255));
            case FontStyle.FlateHQ: return new PdfName(StringDecryptor.DecryptString("", 61970));
            case FontStyle.blackwhite: return new PdfName(StringDecryptor.DecryptString("", 63187));
            default: return new PdfName(StringDecryptor.DecryptString("", 57379));
        }
    }

    /// <summary>
    /// Eight hashed cases are used. Zone is both an explicit match and the result for null or any
    /// miss, so the Zone case only shortcuts the fallback.
    /// </summary>
    public static MarkerKind2 NameToCapStyle(PdfName a) {
        if (a == null) return MarkerKind2.Zone;
        string c = a.GetValue();
        // A miss on the hash, or a hit whose text differs, ends at the Zone fallback below.
        uint f = Fnv1aHasher.ComputeFnv1aHash(c);
        switch (f) {
            case 198957934u:
                if (c == StringDecryptor.DecryptString("", 60388)) return MarkerKind2.Thumb;
                break;
            case 125566976u:
                if (c == StringDecryptor.DecryptString("", 58019)) return MarkerKind2.Color;
                break;
            case 292492236u:
                if (c == StringDecryptor.DecryptString("", 59203)) return MarkerKind2.Zone;
                break;
            case 266068410u:
                if (c == StringDecryptor.DecryptString("", 57788)) return MarkerKind2.Outlines;
                break;
            case 2298284390u:
                if (c == StringDecryptor.DecryptString("", 62689)) return MarkerKind2.Link;
                break;
            case 2734502484u:
                if (c == StringDecryptor.DecryptString("", 58011)) return MarkerKind2.Attachments;
                break;
            case 4124817612u:
                if (c == StringDecryptor.DecryptString("", 60108)) return MarkerKind2.Page;
                break;
            case 4292593802u:
                if (c == StringDecryptor.DecryptString("", 62602)) return MarkerKind2.initialView;
                break;
        }
        return MarkerKind2.Zone;
    }

    /// <summary>
    /// Four BorderStyle3 members map to strings. Any other member returns an empty string instead
    /// of a looked-up value.
    /// </summary>
    public static string ZoomModeToString(BorderStyle3 a) {
        switch (a) {
            case BorderStyle3.MinBPC: return StringDecryptor.DecryptString("", 63603);
            case BorderStyle3.MaxBPC: return StringDecryptor.DecryptString("", 58446);
            case BorderStyle3.MinBPG: return StringDecryptor.DecryptString("", 62395);
            case BorderStyle3.MaxBPG: return StringDecryptor.DecryptString("", 60164);
            default: return "";
        }
    }

    /// <summary>
    /// All sixteen listed ControlCode members map to plain strings. Any other member returns an
    /// empty string.
    /// </summary>
    public static string ProcessingModeToString(ControlCode a) {
        switch (a) {
            case ControlCode.ws_blank: return StringDecryptor.DecryptString("", 58778);
            case ControlCode.ws_thinsplit: return StringDecryptor.DecryptString("", 57789);
            case ControlCode.ws_halfdouble: return StringDecryptor.DecryptString("", 60528);
            case ControlCode.ws_stipple: return StringDecryptor.DecryptString("", 58965);
            case ControlCode.ws_widesplit: return StringDecryptor.DecryptString("", 57405);
            case ControlCode.ws_centerright: return StringDecryptor.DecryptString("", 57898);
            case ControlCode.ws_spacedright: return StringDecryptor.DecryptString("", 62181);
            case ControlCode.ws_right: return StringDecryptor.DecryptString("", 61428);
            case ControlCode.ws_righttop: return StringDecryptor.DecryptString("", 58005);
            case ControlCode.ws_centerleft: return StringDecryptor.DecryptString("", 59576);
            case ControlCode.ws_widecenter: return StringDecryptor.DecryptString("", 60595);
            case ControlCode.ws_bottomdouble: return StringDecryptor.DecryptString("", 58823);
            case ControlCode.ws_bottomsplit: return StringDecryptor.DecryptString("", 57695);
            case ControlCode.ws_stippleright: return StringDecryptor.DecryptString("", 59926);
            case ControlCode.ws_centerdouble: return StringDecryptor.DecryptString("", 62393);
            case ControlCode.ws_halfsplit: return StringDecryptor.DecryptString("", 59066);
            default: return "";
        }
    }

    /// <summary>
    /// The default reuses key 60766 from the JpegSimple case, so unlisted members are written as
    /// JpegSimple. Cmyk and CMYK are separate members with separate keys.
    /// </summary>
    public static PdfName DirectionToName(PenCap a) {
        switch (a) {
            case PenCap.JpegSimple: return new PdfName(StringDecryptor.DecryptString("", 60766));
            case PenCap.Cmyk: return new PdfName(StringDecryptor.DecryptString("", 60994));
            case PenCap.Jbig2: return new PdfName(StringDecryptor.DecryptString("", 57518));
            case PenCap.Flate: return new PdfName(StringDecryptor.DecryptString("", 57966));
            case PenCap.JpegGeneric: return new PdfName(StringDecryptor.DecryptString("", 63275));
            case PenCap.CMYK: return new PdfName(StringDecryptor.DecryptString("", 62923));
            default: return new PdfName(StringDecryptor.DecryptString("", 60766));
        }
    }

    /// <summary>
    /// JpegSimple is the first match and also the result for null or unmatched names. The Cmyk and
    /// CMYK names are compared separately because string == is case-sensitive.
    /// </summary>
    public static PenCap NameToDirection ( PdfName a ) {
        if (a == null) return PenCap.JpegSimple;
        string c = a.GetValue();
        if (c == StringDecryptor.DecryptString("", 61945)) return PenCap.JpegSimple;
        if (c == StringDecryptor.DecryptString("", 62829)) return PenCap.Cmyk;
        if (c == StringDecryptor.DecryptString("", 61806)) return PenCap.Jbig2;
        if (c == StringDecryptor.DecryptString("", 57766)) return PenCap.Flate;
        if (c == StringDecryptor.DecryptString("", 62867)) return PenCap.JpegGeneric;
        if (c == StringDecryptor.DecryptString("", 62683)) return PenCap.CMYK;
        return PenCap.JpegSimple;
    }

    /// <summary>
    /// The default reuses key 57703 from the jpeg case, so any unlisted ColorSpace2 is written with
    /// the jpeg name.
    /// </summary>
    public static PdfName LayoutModeToName(ColorSpace2 a) {
        switch (a) {
            case ColorSpace2.jpeg: return new PdfName(StringDecryptor.DecryptString("", 57703));
            case ColorSpace2.jpegGeneric: return new PdfName(StringDecryptor.DecryptString("", 61692));
            case ColorSpace2.jbig2: return new PdfName(StringDecryptor.DecryptString("", 61889));
            case ColorSpace2.flate: return new PdfName(StringDecryptor.DecryptString("", 62173));
            case ColorSpace2.CCITT: return new PdfName(StringDecryptor.DecryptString("", 63665));
            case ColorSpace2.DCT: return new PdfName(StringDecryptor.DecryptString("", 57699));
            default: return new PdfName(StringDecryptor.DecryptString("", 57703));
        }
    }

    /// <summary>
    /// Six names are checked in order. ColorSpace2.jpeg is both the first match and the result for
    /// null or no match.
    /// </summary>
    public static ColorSpace2 NameToLayoutMode ( PdfName a ) {
        if (a == null) return ColorSpace2.jpeg;
        string e = a.GetValue();
        if (e == StringDecryptor.DecryptString("", 62116)) return ColorSpace2.jpeg;
        if (e == StringDecryptor.DecryptString("", 63183)) return ColorSpace2.jpegGeneric;
        if (e == StringDecryptor.DecryptString("", 63663)) return ColorSpace2.jbig2;
        if (e == StringDecryptor.DecryptString("", 62941)) return ColorSpace2.flate;
        if (e == StringDecryptor.DecryptString("", 61310)) return ColorSpace2.CCITT;
        if (e == StringDecryptor.DecryptString("", 60307)) return ColorSpace2.DCT;
        return ColorSpace2.jpeg;
    }

    /// <summary>
    /// Three members have names. PaddingMode.NA and anything unlisted take the default key.
    /// </summary>
    public static PdfName ToggleStateToName ( PaddingMode a ) {
        switch (a) {
            case PaddingMode.SubjectFiled: return new PdfName(StringDecryptor.DecryptString("", 59163));
            case PaddingMode.ClosedAccount: return new PdfName(StringDecryptor.DecryptString("", 61681));
            case PaddingMode.Expired: return new PdfName(StringDecryptor.DecryptString("", 60881));
            default: return new PdfName(StringDecryptor.DecryptString("", 59306));
        }
    }

    /// <summary>
    /// The comparisons run in a different order from the writer's cases, but first match wins and
    /// each is a plain equality check. Null and unmatched names give NA.
    /// </summary>
    public static PaddingMode NameToToggleState ( PdfName a ) {
        if (a == null) return PaddingMode.NA;
        string e = a.GetValue();
        if (e == StringDecryptor.DecryptString("", 58608)) return PaddingMode.ClosedAccount;
        if (e == StringDecryptor.DecryptString("", 57831)) return PaddingMode.Expired;
        if (e == StringDecryptor.DecryptString("", 58053)) return PaddingMode.SubjectFiled;
        return PaddingMode.NA;
    }

    /// <summary>
    /// Only Toggle.True gets the first name; every other member is written with the second name.
    /// </summary>
    public static PdfName ToggleFlagToName ( Toggle a ) {
        if (a == Toggle.True) return new PdfName(StringDecryptor.DecryptString("", 58516));
        return new PdfName(StringDecryptor.DecryptString("", 60934));
    }

    /// <summary>
    /// A single name is recognised as Toggle.True. Null and every other name give Toggle.False.
    /// </summary>
    public static Toggle NameToToggleFlag ( PdfName a ) {
        if (a == null) return Toggle.False;
        if (a.GetValue() == StringDecryptor.DecryptString("", 63166)) return Toggle.True;
        return Toggle.False;
    }

    /// <summary>
    /// The three rotated members write 180, 270 and 90 degrees. ccw0 and any unlisted member write
    /// 0.
    /// </summary>
    public static PdfNumber PageRotationToNumber ( ShapeType a ) {
        switch (a) {
            case ShapeType.ccw180: return new PdfNumber(180d);
            case ShapeType.ccw270: return new PdfNumber(270d);
            case ShapeType.ccw90: return new PdfNumber(90d);
        }
        return new PdfNumber(0d);
    }

    /// <summary>
    /// The value is truncated to int, then reduced modulo 360. C# % keeps the sign of the dividend,
    /// so negatives stay negative. For example, 450 gives 90 (ccw90), -450 gives -90 (ccw270), 720
    /// gives 0, and 89.9 becomes 89, which falls through to ccw0.
    /// </summary>
    public static ShapeType NumberToPageRotation ( PdfNumber a ) {
        if (a == null) return ShapeType.ccw0;
        int b = (int)a.GetValue();
        // After this step b lies between -359 and 359, so each quarter turn can appear in a
        // positive or a negative form. That is why each check below accepts both.
        b %= 360;
        if (b == 90 || b == -270) return ShapeType.ccw90;
        if (b == 180 || b == -180) return ShapeType.ccw180;
        if (b == 270 || b == -90) return ShapeType.ccw270;
        // Any angle that is not a multiple of 90 after truncation, such as 45, collapses to ccw0,
        // the same result as null or 0.
        return ShapeType.ccw0;
    }
}
