/*
 * Turns a PDF page's content streams into an ordered list of TextRun2 runs for text, images,
 * inline images and nested form output. ExtractContent and ExtractContentCore join the page's
 * /Contents streams into one buffer and record each source object's byte range. They resolve
 * fonts, XObjects and named colour spaces from the page's own or inherited /Resources, and set up
 * a ContentStreamTextParser with the page geometry. ProcessOperators then pulls one operator at a
 * time from ReadNextOperation, passes drawing and state operators to the parser, and handles BT…ET
 * text objects, colour-space selection, marked-content spans and inline images itself, while
 * ProcessXObject handles Do and recurses into form XObjects. ReadNextOperation and the loop share
 * the insideTextObject and inline-image fields, so the order in which they set and clear them must
 * be kept, and every run is appended through AddRun, which drives ProgressCallback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

internal partial class AnnotationFactory {
    // ---- fields ----
    private string fontPath;
    /// <summary>
    /// Copied onto the page parser's ExtractAllText flag in ExtractContentCore; the form parsers
    /// created in ProcessXObject do not receive it.
    /// </summary>
    private bool extractAllText;
    /// <summary>
    /// Entries produced by GetColorSpaceNames, each the resource name with its resolved space
    /// appended, for example /CS0/DeviceRGB; ProcessOperators matches a cs or CS operand against
    /// these prefixes. Null when the page has no resolvable resources, and reused by forms whose
    /// own lookup returns null.
    /// </summary>
    private List<string> colorSpaceNames;
    /// <summary>
    /// Page fonts keyed by resource name, replaced on each ExtractContentCore call and exposed
    /// through Fonts; a form XObject whose own resources cannot be found is parsed with this map
    /// instead.
    /// </summary>
    private Dictionary<string, PdfFont> fonts;
    /// <summary>
    /// Image and form XObjects of the current page, filled by CollectXObjectResources with each
    /// object's Name set to its resource key; ProcessXObject searches forms first and images only
    /// when no form of that name was handled.
    /// </summary>
    private List<PdfDictionary3> imageXObjects;
    private List<PdfDictionary3> formXObjects;
    /// <summary>
    /// Page geometry and output scaling, stored once by the constructor and handed unchanged to
    /// every ContentStreamTextParser this factory creates, including those for nested form
    /// XObjects.
    /// </summary>
    private int rotation;
    private double pageWidth;
    private double pageHeight;
    private double cropLeft;
    private double cropTop;
    private double cropRight;
    private double cropBottom;
    private double resolutionY;
    private double resolutionX;
    private double offsetX;
    private double offsetY;
    /// <summary>
    /// Parser of the first ExtractContentCore call made while this is null; later calls merge its
    /// ExtGState map beneath their own, so entries named only at that level stay reachable.
    /// </summary>
    internal ContentStreamTextParser ParentState;
    /// <summary>
    /// Operator kinds that ProcessOperators passes directly to the parser; a kind neither in this
    /// set nor handled by a dedicated branch is read and discarded.
    /// </summary>
    private OperatorSet<Status> graphicsOperators;
    internal bool RespectVisibility;

    public Dictionary<string, PdfFont> Fonts => fonts;

    public bool PreserveLineState = false;
    public double HorizontalZoom = 1d;
    public double VerticalZoom = 1d;
    /// <summary>
    /// When true, a form XObject that has a /Group entry while the current text state holds a
    /// ResourceName (ParseGraphicsState stores /SMask there) is handed to the AnnotationCallback
    /// instead of being parsed inline.
    /// </summary>
    public bool ProcessGroups = true;
    /// <summary>
    /// Set by ReadNextOperation when it returns BT and cleared by ProcessOperators after the
    /// matching ET; while true the tokenizer applies the text-object operator table, so both
    /// methods must keep this flag in step.
    /// </summary>
    private bool insideTextObject = false;
    /// <summary>
    /// Hand-off between tokenizer and loop: ReadNextOperation stores the parsed inline image here
    /// on BI and raises inlineImagePending, and the next ProcessOperators iteration turns it into a
    /// run and lowers the flag again.
    /// </summary>
    private PdfDictionary3 inlineImage = null;
    private bool inlineImagePending = false;
    internal bool ForceRender = false;
    internal bool SkipImages = false;
    /// <summary>
    /// Called by AddRun with the run count each time the count reaches a multiple of 100; null
    /// disables reporting.
    /// </summary>
    public AnnotationFactory.StreamLookup ProgressCallback = null;
    /// <summary>
    /// Counter used to name inline images; it grows for the life of the factory and is not reset
    /// between pages, so names stay distinct across calls.
    /// </summary>
    private int inlineImageCount = 0;

    // ---- constructor ----
    public AnnotationFactory(string fontPath, bool extractAllText, int rotation, double pageWidth, double pageHeight, double resolutionX, double cropLeft, double cropTop,
              double cropRight, double cropBottom, double offsetX, double offsetY, double resolutionY, bool respectVisibility = false) {
        // Only stores its arguments and builds the forwarded-operator set; nothing is read from a
        // document until ExtractContent is called.
        this.resolutionY = resolutionY;
        this.resolutionX = resolutionX;
        this.offsetX = offsetX;
        this.offsetY = offsetY;
        this.cropLeft = cropLeft;
        this.cropTop = cropTop;
        this.cropRight = cropRight;
        this.cropBottom = cropBottom;
        this.rotation = rotation;
        this.pageWidth = pageWidth;
        this.pageHeight = pageHeight;
        this.extractAllText = extractAllText;
        this.fontPath = fontPath;
        RespectVisibility = respectVisibility;
        // The set is tested before the BT, Do, cs/CS and marked-content branches in
        // ProcessOperators, so adding one of those kinds here would send it to the parser and its
        // own branch would never run. SetFont and SetWordSpacing are listed so Tf and Tw outside a
        // text object still reach the parser.
        graphicsOperators = new OperatorSet<Status>();
        graphicsOperators.Add(Status.LineTo);
        graphicsOperators.Add(Status.MoveTo);
        graphicsOperators.Add(Status.ConcatMatrix);
        graphicsOperators.Add(Status.SaveState);
        graphicsOperators.Add(Status.RestoreState);
        graphicsOperators.Add(Status.SetMiterLimit);
        graphicsOperators.Add(Status.SetTextRenderMode);
        graphicsOperators.Add(Status.SetHorizontalScaling);
        graphicsOperators.Add(Status.SetFillColor);
        graphicsOperators.Add(Status.SetFillColorN);
        graphicsOperators.Add(Status.SetStrokeColor);
        graphicsOperators.Add(Status.SetStrokeColorN);
        graphicsOperators.Add(Status.SetFillRgb);
        graphicsOperators.Add(Status.SetStrokeRgb);
        graphicsOperators.Add(Status.SetFillGray);
        graphicsOperators.Add(Status.SetStrokeGray);
        graphicsOperators.Add(Status.SetFillCmyk);
        graphicsOperators.Add(Status.SetStrokeCmyk);
        graphicsOperators.Add(Status.SetLineWidth);
        graphicsOperators.Add(Status.SetExtGState);
        graphicsOperators.Add(Status.SetDash);
        graphicsOperators.Add(Status.SetLineJoin);
        graphicsOperators.Add(Status.SetLineCap);
        graphicsOperators.Add(Status.Rectangle);
        graphicsOperators.Add(Status.CurveTo);
        graphicsOperators.Add(Status.CurveToV);
        graphicsOperators.Add(Status.CurveToY);
        graphicsOperators.Add(Status.Fill);
        graphicsOperators.Add(Status.FillEvenOdd);
        graphicsOperators.Add(Status.FillStroke);
        graphicsOperators.Add(Status.CloseStroke);
        graphicsOperators.Add(Status.Stroke);
        graphicsOperators.Add(Status.ClosePath);
        graphicsOperators.Add(Status.Clip);
        graphicsOperators.Add(Status.EndPath);
        graphicsOperators.Add(Status.CloseFillStroke);
        graphicsOperators.Add(Status.CloseFillStrokeEvenOdd);
        graphicsOperators.Add(Status.FillStroke);
        graphicsOperators.Add(Status.FillStrokeEvenOdd);
        graphicsOperators.Add(Status.ClipEvenOdd);
        graphicsOperators.Add(Status.SetFlatness);
        graphicsOperators.Add(Status.SetRenderingIntent);
        graphicsOperators.Add(Status.SetCharWidth);
        graphicsOperators.Add(Status.SetCacheDevice);
        graphicsOperators.Add(Status.PaintShading);
        graphicsOperators.Add(Status.SetFont);
        graphicsOperators.Add(Status.SetWordSpacing);
    }

    // ---- static helpers ----
    public static void CollectXObjectResources(ref PdfDictionary2 dictionary, ref PdfDocument3 document, out List<PdfDictionary3> forms, out List<PdfDictionary3> images) {
        // Both lists are created before any lookup, so every early return still hands the caller
        // empty lists rather than null.
        forms = new List<PdfDictionary3>();
        images = new List<PdfDictionary3>();
        PdfDictionary2 resources = null;
        // Resources come from the dictionary's own /Resources, written either inline as <<...>> or
        // as an indirect reference; a value that is neither leaves resources null and the lists
        // empty.
        if (dictionary["/Resources"] != null) {
            string resourcesValue = dictionary["/Resources"];
            if (!PdfValueParser.StartsWith(resourcesValue, '<')) {
                int resourcesNumber = -1;
                if (PdfValueParser.isPDFObject(resourcesValue, out resourcesNumber)) {
                    resources = document.getDictionaryFromID(resourcesNumber);
                }
            } else resources = new PdfDictionary2(dictionary["/Resources"]);
        } else if (dictionary["/Parent"] != null) {
            // Without own resources, the /Parent chain is climbed until an ancestor carries
            // /Resources or the chain ends; the first ancestor found wins, even when it has no
            // /XObject entry.
            string parentReference = dictionary["/Parent"];
            while (true) {
                PdfDictionary2 parent = ResolveReference(parentReference, ref document);
                if (parent["/Resources"] != null) {
                    string parentResources = parent["/Resources"];
                    if (!PdfValueParser.StartsWith(parentResources, '<')) {
                        int parentResourcesNumber = PdfValueParser.getObjectID(parentResources);
                        resources = document.getDictionaryFromID(parentResourcesNumber);
                    } else resources = new PdfDictionary2(parent["/Resources"]);
                    break;
                }
                if (parent["/Parent"] != null) parentReference = parent["/Parent"]; else {
                    break;
                }
            }
        }
        // No resources, or resources without /XObject, ends here with both lists empty.
        if (resources == null || resources["/XObject"] == null) {
            return;
        }
        string xObjectValue = resources["/XObject"];
        PdfDictionary2 xObjects = null;
        // /XObject may itself be inline or an indirect reference to the name dictionary.
        if (PdfValueParser.StartsWith(xObjectValue, '<')) {
            xObjects = new PdfDictionary2(xObjectValue);
        } else {
            int xObjectNumber = PdfValueParser.getObjectID(xObjectValue);
            xObjects = document.getDictionaryFromID(xObjectNumber);
        }
        // -1 turns off the skip test at the top level; CollectXObjects passes a real object number
        // only when it recurses for a mask.
        CollectXObjects(ref document, xObjects, ref forms, ref images, -1);
    }

    /// <summary>
    /// Sorts each entry of an XObject name dictionary into forms or images, naming each object
    /// after its key as returned by grk. For an image with a /Mask accepted by gnk, the mask is
    /// wrapped as a one-entry dictionary and passed back in with the image's own number as
    /// skipObject, so a mask pointing at the image itself is neither added again nor recursed into
    /// forever.
    /// </summary>
    private static void CollectXObjects(ref PdfDocument3 document, PdfDictionary2 xObjects, ref List<PdfDictionary3> forms, ref List<PdfDictionary3> images, int skipObject) {
        foreach (DictionaryEntry entry in xObjects) {
            int objectNumber = PdfValueParser.getObjectID((string)entry.Value);
            string name = PdfValueParser.grk((string)entry.Key);
            if (skipObject > -1 && skipObject == objectNumber) {
                continue;
            }
            PdfDictionary2 xObject = document.getDictionaryFromID(objectNumber);
            // References to objects the document cannot return are skipped instead of failing.
            if (xObject == null) {
                continue;
            }
            // The dictionary decides the kind, but the stored entry is the object from
            // getObjectFromID, whose Dictionary and stream data ProcessXObject later reads;
            // entries of any other kind are ignored.
            if (xObject.IsForm) {
                PdfDictionary3 form = document.getObjectFromID(objectNumber);
                form.Name = name;
                forms.Add(form);
            } else if (xObject.IsImage) {
                PdfDictionary3 image = document.getObjectFromID(objectNumber);
                image.Name = name;
                images.Add(image);
                if (xObject["/Mask"] != null) {
                    if (PdfValueParser.gnk(xObject["/Mask"])) {
                        PdfDictionary2 mask = new PdfDictionary2(string.Concat("<</Mask ", xObject["/Mask"], ">>"));
                        CollectXObjects(ref document, mask, ref forms, ref images, objectNumber);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Turns an indirect reference into the referenced dictionary through getObjectID and
    /// getDictionaryFromID; used for each step of the /Parent walk.
    /// </summary>
    private static PdfDictionary2 ResolveReference(string reference, ref PdfDocument3 document) {
        int objectNumber = PdfValueParser.getObjectID(reference);
        return document.getDictionaryFromID(objectNumber);
    }

    /// <summary>
    /// Builds the colour-space names that ProcessOperators uses to resolve cs and CS operands.
    /// Resources are found the same way as in CollectXObjectResources, then each /ColorSpace entry
    /// is resolved to a description and stored as key plus description in one string.
    /// </summary>
    public static List<string> GetColorSpaceNames(PdfDictionary2 dictionary, PdfDocument3 document) {
        List<string> names = new List<string>();
        PdfDictionary2 resources = null;
        if (dictionary["/Resources"] != null) {
            string resourcesValue = dictionary["/Resources"];
            if (PdfValueParser.StartsWith(resourcesValue, '<')) resources = new PdfDictionary2(resourcesValue); else {
                int resourcesNumber = -1;
                if (PdfValueParser.isPDFObject(resourcesValue, out resourcesNumber)) {
                    resources = document.getDictionaryFromID(resourcesNumber);
                }
            }
        } else if (dictionary["/Parent"] != null) {
            string parentReference = dictionary["/Parent"];
            while (true) {
                PdfDictionary2 parent = ResolveReference(parentReference, ref document);
                if (parent["/Resources"] != null) {
                    string parentResources = parent["/Resources"];
                    if (PdfValueParser.StartsWith(parentResources, '<')) resources = new PdfDictionary2(parentResources); else {
                        int parentResourcesNumber = PdfValueParser.getObjectID(parentResources);
                        resources = document.getDictionaryFromID(parentResourcesNumber);
                    }
                    break;
                }
                if (parent["/Parent"] != null) parentReference = parent["/Parent"]; else {
                    break;
                }
            }
        }
        // Null means no resources were found, which ProcessXObject treats as a cue to use the page
        // list; resources without /ColorSpace give an empty list instead.
        if (resources == null) return null;
        if (resources["/ColorSpace"] == null) {
            return names;
        }
        PdfDictionary2 colorSpaces = null;
        string colorSpaceValue = resources["/ColorSpace"];
        if (PdfValueParser.StartsWith(colorSpaceValue, '<')) {
            colorSpaces = new PdfDictionary2(resources["/ColorSpace"]);
        } else {
            int colorSpaceNumber = PdfValueParser.getObjectID(colorSpaceValue);
            colorSpaces = document.getDictionaryFromID(colorSpaceNumber);
        }
        // Each value takes one of four shapes, tested in order: a bare indirect reference, an
        // inline ICCBased array, an inline Indexed array, or anything else, which falls back to
        // the key itself.
        foreach (DictionaryEntry entry in colorSpaces) {
            string value = (string)entry.Value;
            string resolved = "";
            string name = (string)entry.Key;
            string[] parts = value.Split(new char[]{' '}, StringSplitOptions.RemoveEmptyEntries);
            // A value such as 12 0 R splits into three words with R last; gdd supplies the
            // referenced text, and when that is empty the referenced dictionary's own /ColorSpace
            // entry is used.
            if (parts.Length == 3 && parts[2] == "R") {
                int referenceNumber = PdfValueParser.IntParseFast(parts[0]);
                PdfDictionary2 referenced = null;
                resolved = document.gdd(referenceNumber, out referenced);
                if ((resolved == null || resolved.Length == 0) && referenced.ContainsKey("/ColorSpace")) resolved = referenced["/ColorSpace"];
            } else if (parts[0] == "[/ICCBased" && parts.Length >= 4 && parts[3][0] == 'R') {
                int profileNumber = PdfValueParser.IntParseFast(parts[1]);
                PdfDictionary3 profile = document.getObjectFromID(profileNumber);
                resolved = PdfValueParser.guh(profile.Dictionary);
            } else if (parts[0] == "[/Indexed") {
                resolved = value;
            } else {
                resolved = (string)entry.Key;
            }
            // The resolved text is wrapped as a one-entry <</ColorSpace ...>> object so the
            // document's gcf lookup can be applied to it; an empty result, or resolved text
            // starting with /Sep, keeps the resolved text instead.
            PdfDictionary2 wrapper = new PdfDictionary2(string.Concat("<</ColorSpace ", resolved, ">>"));
            PdfDictionary3 wrapperObject = new PdfDictionary3(0L, 0, wrapper, (byte[])null);
            string registered = document.gcf(ref wrapperObject);
            resolved = PdfValueParser.gny(resolved);
            if (PdfValueParser.StartsWith(resolved, "/Sep") || registered.Length == 0) registered = resolved;
            // Entries whose key already equals the registered result and is /CSpg or /CSp are left
            // out of the list entirely.
            if (name == registered && (registered == "/CSpg" || registered == "/CSp")) {
                continue;
            }
            // The stored string is key followed by the registered name, so a key /CS0 registered
            // as /DeviceRGB gives /CS0/DeviceRGB; when the key equals the registered name, the raw
            // entry value is appended instead.
            if (name == registered) name += value; else name += registered;
            names.Add(name);
        }
        return names;
    }

    /// <summary>
    /// Builds PdfFont objects for every /Font entry of the dictionary's resources, found as in
    /// CollectXObjectResources, and returns them keyed by the name grk gives each key. Fonts
    /// created from indirect references are stored in the document's aoxl cache, so a later lookup
    /// of the same reference gets the same PdfFont. When document.aoxo is set, each font is
    /// afterwards checked and problems are reported through fzj.
    /// </summary>
    public static Dictionary<string, PdfFont> GetFonts(PdfDictionary2 dictionary, ref PdfDocument3 document, string fontPath) {
        Dictionary<string, PdfFont> result = new Dictionary<string, PdfFont>();
        PdfDictionary2 resources = null;
        if (dictionary["/Resources"] != null) {
            string resourcesValue = dictionary["/Resources"];
            if (PdfValueParser.StartsWith(resourcesValue, '<')) resources = new PdfDictionary2(resourcesValue); else {
                int resourcesNumber = -1;
                if (PdfValueParser.isPDFObject(resourcesValue, out resourcesNumber)) {
                    resources = document.getDictionaryFromID(resourcesNumber);
                }
            }
        } else if (dictionary["/Parent"] != null) {
            string parentReference = dictionary["/Parent"];
            while (true) {
                PdfDictionary2 parent = ResolveReference(parentReference, ref document);
                if (parent["/Resources"] != null) {
                    string parentResources = parent["/Resources"];
                    if (PdfValueParser.StartsWith(parentResources, '<')) resources = new PdfDictionary2(parentResources); else {
                        int parentResourcesNumber = PdfValueParser.getObjectID(parentResources);
                        resources = document.getDictionaryFromID(parentResourcesNumber);
                    }
                    break;
                }
                if (parent["/Parent"] != null) parentReference = parent["/Parent"]; else {
                    break;
                }
            }
        }
        // As in GetColorSpaceNames, null means no resources were found; an empty map means
        // resources without /Font.
        if (resources == null) return null;
        if (resources["/Font"] != null) {
            PdfDictionary2 fontDictionary = null;
            string fontValue = resources["/Font"];
            // /Font may be an indirect reference to the font dictionary or an inline <<...>>
            // dictionary.
            if (!PdfValueParser.StartsWith(fontValue, '<')) {
                int fontNumber = PdfValueParser.getObjectID(fontValue);
                fontDictionary = document.getDictionaryFromID(fontNumber);
            } else {
                fontDictionary = new PdfDictionary2(resources["/Font"]);
            }
            foreach (DictionaryEntry entry in fontDictionary) {
                string name = PdfValueParser.grk((string)entry.Key);
                // A font written inline has no object number, so it is wrapped in an object with
                // zeros for number and generation and no stream before PdfFont reads it; inline
                // fonts are never cached.
                if (PdfValueParser.StartsWith((string)entry.Value, "<<") && PdfValueParser.EndsWith((string)entry.Value, ">>")) {
                    PdfDictionary3 inlineFont = new PdfDictionary3(0L, 0, new PdfDictionary2((string)entry.Value), (byte[])null);
                    PdfFont font = new PdfFont(inlineFont, document, fontPath);
                    font.Name = name;
                    result.Add(name, font);
                } else {
                    PdfFont font;
                    PdfObjectRef reference;
                    // Values that gnm cannot read as a reference are dropped and get no entry in
                    // the result.
                    if (PdfValueParser.gnm((string)entry.Value, out reference)) {
                        if (document.aoxl.ContainsKey(reference)) {
                            PdfDictionary3 cached = document.aoxl[reference];
                            // A cache hit that is already a PdfFont is reused as is, without
                            // renaming; any other cached object is wrapped in a new PdfFont each
                            // time and not stored back.
                            if (cached is PdfFont) font = cached as PdfFont; else font = new PdfFont(cached, document, fontPath);
                        } else {
                            // A reference whose ger is zero, or whose object gbm cannot load,
                            // produces no font and no cache entry.
                            if (reference.ger == 0) {
                                continue;
                            }
                            PdfDictionary3 fontObject = document.gbm(reference);
                            if (fontObject == null) {
                                continue;
                            }
                            font = new PdfFont(fontObject, document, fontPath);
                            font.Name = name;
                            document.aoxl.Add(reference, font);
                        }
                        // Dictionary.Add throws when two keys reduce to the same name through grk.
                        result.Add(name, font);
                    }
                }
            }
        }
        // The checks below run only when document.aoxo is set; each failed check clears aoxp and
        // passes one ReadFlags message to fzj, and several checks can fire for the same font.
        if (document.aoxo) {
            foreach (PdfFont font in result.Values) {
                // Fires for a CIDFontType2 font, or a font whose descendant is CIDFontType2, when
                // that CIDFontType2 dictionary has no /CIDToGIDMap.
                if (!(font.Type != PDFCore.Font.FontType.CIDFontType2 || font.Dictionary.Contains("/CIDToGIDMap")) || font.DescendantFont != null && font.DescendantFont.Type == PDFCore.Font.FontType.CIDFontType2 && !font.DescendantFont.Dictionary.Contains("/CIDToGIDMap")) {
                    document.aoxp = false;
                    document.fzj(ReadFlags.gll);
                }
                // Applies to CID fonts, directly or through the descendant font. Without an
                // encoding object, the /Encoding name must be /Identity-H or /Identity-V or the
                // font is reported.
                if (!(font.Type != PDFCore.Font.FontType.CIDFontType0 && font.Type != PDFCore.Font.FontType.CIDFontType2) || font.DescendantFont != null && (font.DescendantFont.Type == PDFCore.Font.FontType.CIDFontType0 || font.DescendantFont.Type == PDFCore.Font.FontType.CIDFontType2)) {
                    if (font.EncodingObject == null) {
                        if (font.Dictionary["/Encoding"] != "/Identity-H" && font.Dictionary["/Encoding"] != "/Identity-V") {
                            document.aoxp = false;
                            document.fzj(ReadFlags.glm);
                        }
                    } else {
                        // With an encoding stream that declares /WMode, the decoded CMap text is
                        // scanned line by line, and the second word of any line containing /WMode
                        // must equal the declared value; a declared 1 against a line /WMode 0 def
                        // is reported.
                        if (font.EncodingDict.Contains("/WMode")) {
                            string writingMode = font.EncodingDict["/WMode"];
                            string cmap = Encoding.ASCII.GetString(StreamFilters.DecodeStream(font.EncodingObject, document));
                            string[] lines = cmap.Split(new char[]{'\n'});
                            for (int lineIndex = 0; lineIndex < lines.Length; lineIndex++) {
                                if (lines[lineIndex].Contains("/WMode")) {
                                    string[] parts = lines[lineIndex].Trim().Split(new char[]{' '});
                                    if (writingMode != parts[1]) {
                                        document.aoxp = false;
                                        document.fzj(ReadFlags.gln);
                                    }
                                }
                            }
                        }
                    }
                }
                // A font counts as not embedded when its type is the enum value 0, CIDFontType0 or
                // CIDFontType2, neither it nor its descendant has aoyy data, and its descriptor is
                // absent or has none of /FontFile, /FontFile2 or /FontFile3.
                bool notEmbedded = false;
                if ((font.Type == 0 || font.Type == PDFCore.Font.FontType.CIDFontType0 || font.Type == PDFCore.Font.FontType.CIDFontType2) && font.aoyy == null && (font.DescendantFont == null || font.DescendantFont.aoyy == null)) {
                    notEmbedded = font.FontDescriptor == null || !font.FontDescriptor.Contains("/FontFile") && !font.FontDescriptor.Contains("/FontFile2") && !font.FontDescriptor.Contains("/FontFile3");
                }
                if (notEmbedded) {
                    document.aoxp = false;
                    string fontName;
                    // The reported name prefers the descriptor's /FontName and falls back to
                    // PostScriptName.
                    if (font.FontDescriptor != null && font.FontDescriptor.Contains("/FontName")) fontName = font.FontDescriptor["/FontName"]; else fontName = font.PostScriptName;
                    document.fzj(string.Format(ReadFlags.glo, fontName));
                }
                // A Type1 font whose descriptor lacks /CharSet is reported as well; a Type1 font
                // with no descriptor is not.
                if (font.Type == PDFCore.Font.FontType.Type1 && font.FontDescriptor != null && !font.FontDescriptor.Contains("/CharSet")) {
                    document.aoxp = false;
                    document.fzj(ReadFlags.glp);
                }
            }
        }
        return result;
    }

    /// <summary>
    /// Joins the decoded streams named by /Contents into one buffer and appends one segment per
    /// non-empty stream, holding its aoyw value as Row and its start and end offsets in the buffer
    /// as Column and Layer. For streams of 100 and 50 bytes the segments are 0–100 and 100–150, so
    /// buffer offset 120 maps back to offset 20 of the second. Without /Contents an empty stream is
    /// returned.
    /// </summary>
    private MemoryStream ReadPageContent(PdfDictionary2 page, ref PdfDocument3 document, ref List<CellLocation> segments) {
        MemoryStream content = new MemoryStream();
        string contents = page["/Contents"];
        if (contents != null) {
            PdfDictionary3 contentObject = null;
            // A /Contents value that is not an array is a single reference. If that object has no
            // dictionary, its aoyy data is turned back into text by gox and grg and used as the
            // reference list; an /ObjectAsArray entry is used the same way; otherwise the lone
            // reference is bracketed, so 12 0 R becomes [12 0 R].
            if (!PdfValueParser.StartsWith(contents, '[')) {
                int contentNumber = PdfValueParser.getObjectID(contents);
                contentObject = document.getObjectFromID(contentNumber);
                if (contentObject.Dictionary == null) {
                    contents = PdfValueParser.gox(contentObject.aoyy);
                    contents = PdfValueParser.grg(contents).Trim();
                } else if (contentObject.Dictionary["/ObjectAsArray"] != null) contents = contentObject.Dictionary["/ObjectAsArray"]; else contents = string.Concat("[", contents, "]");
            }
            // gsx turns the array text into references; for a reference equal to the single object
            // already loaded, that object is used again instead of a fresh copy.
            List<fs> references = PdfValueParser.gsx(contents, document);
            foreach (fs reference in references) {
                PdfDictionary3 part = document.getObjectFromID(reference.gdp.ger);
                if (contentObject != null && contentObject.aoyw == reference.gdp.ger) part = contentObject; else part = document.getObjectFromID(reference.gdp.ger);
                // Streams without data are skipped and leave no segment, so no segment covers an
                // empty range.
                if (part.aoyy != null && part.aoyy.Length != 0) {
                    byte[] data = StreamFilters.DecodeStream(part, document);
                    CellLocation segment = new CellLocation(part.aoyw, (int)content.Length, (int)(content.Length + data.Length));
                    segments.Add(segment);
                    content.Write(data, 0, data.Length);
                }
            }
        }
        // Rewound because ReadNextOperation reads from the current position and treats reaching
        // Length as the end of the content.
        content.Seek(0L, SeekOrigin.Begin);
        return content;
    }

    /// <summary>
    /// Entry point for a page: runs ExtractContentCore with no starting transform and no inherited
    /// fill or stroke colour.
    /// </summary>
    public List<TextRun2> ExtractContent(ref PdfDictionary2 page, ref PdfDocument3 document, bool detailedOutput, bool topLevel, AnnotationFactory.AnnotationCallback callback, ContentStreamTextParser parentParser = null) {
        return ExtractContentCore(ref page, ref document, detailedOutput, null, null, null, topLevel, callback, parentParser);
    }

    /// <summary>
    /// Prepares everything ProcessOperators needs for one page or form dictionary and then runs it.
    /// The content buffer and its segments come first, then the fonts, XObjects and colour spaces
    /// that also become this factory's fields, then a new parser with the page geometry, resources
    /// and optional inherited state. transform, when given, becomes the parser's starting matrix;
    /// fillColor and strokeColor are cast directly to System.Drawing.Color, so any other non-null
    /// type throws.
    /// </summary>
    public List<TextRun2> ExtractContentCore(ref PdfDictionary2 page, ref PdfDocument3 document, bool detailedOutput, Matrix3 transform, object strokeColor, object fillColor, bool topLevel, AnnotationFactory.AnnotationCallback callback, ContentStreamTextParser parentParser = null) {
        List<CellLocation> segments = new List<CellLocation>();
        MemoryStream content = ReadPageContent(page, ref document, ref segments);
        fonts = GetFonts(page, ref document, fontPath);
        CollectXObjectResources(ref page, ref document, out formXObjects, out imageXObjects);
        colorSpaceNames = GetColorSpaceNames(page, document);
        ContentStreamTextParser parser = new ContentStreamTextParser(ref document, fontPath, fonts, rotation, pageWidth, pageHeight, resolutionX, resolutionY, cropLeft, cropTop, cropRight, cropBottom, offsetX, offsetY, detailedOutput);
        // The factory's switches are copied onto the parser here, before any operator is
        // processed.
        parser.IsRotatedText = PreserveLineState;
        parser.SuppressTextOutput = SkipImages;
        parser.ReverseRtlText = RespectVisibility;
        parser.ExtractAllText = extractAllText;
        if (transform != null) parser.SetCurrentTransform(transform);
        // A parent parser hands on its TextState and ExtGState map by assignment; the page's own
        // /ExtGState below replaces the map when present.
        if (parentParser != null) {
            parser.TextState = parentParser.TextState;
            parser.PatternResources = parentParser.PatternResources;
        }
        // ExtGState, pattern and shading names are loaded through nameList from the page's
        // /Resources. A value that splits into exactly three words on space or newline with an
        // integer first, such as 12 0 R, is read as an indirect reference; anything else is parsed
        // as an inline dictionary.
        if (page["/Resources"] != null) {
            string resourcesValue = page["/Resources"];
            PdfDictionary2 resources = null;
            int resourcesNumber = 0;
            if (resourcesValue.Split(new char[]{' ', '\n'}).Length == 3 && PdfValueParser.TryIntParseFast(resourcesValue.Split(new char[]{' ', '\n'})[0], ref resourcesNumber)) resources = document.getDictionaryFromID(resourcesNumber); else resources = new PdfDictionary2(page["/Resources"]);
            if (resources["/ExtGState"] != null) parser.PatternResources = PdfValueParser.nameList(resources["/ExtGState"], ref document);
            if (resources["/Pattern"] != null) parser.NamedPatterns = PdfValueParser.nameList(resources["/Pattern"], ref document);
            if (resources["/Shading"] != null) parser.ShadingResources = PdfValueParser.nameList(resources["/Shading"], ref document);
        } else if (page["/Parent"] != null) {
            // Without own /Resources only the immediate /Parent is consulted here, unlike the full
            // chain walk used for fonts, XObjects and colour spaces.
            int parentNumber = PdfValueParser.getObjectID(page["/Parent"]);
            PdfDictionary2 parent = document.getDictionaryFromID(parentNumber);
            if (parent["/Resources"] != null) {
                string parentResourcesValue = parent["/Resources"];
                PdfDictionary2 parentResources = null;
                int parentResourcesNumber = 0;
                if (parentResourcesValue.Split(new char[]{' ', '\n'}).Length == 3 && PdfValueParser.TryIntParseFast(parentResourcesValue.Split(new char[]{' ', '\n'})[0], ref parentResourcesNumber)) parentResources = document.getDictionaryFromID(parentResourcesNumber); else parentResources = new PdfDictionary2(parent["/Resources"]);
                if (parentResources["/ExtGState"] != null) parser.PatternResources = PdfValueParser.nameList(parentResources["/ExtGState"], ref document);
                if (parentResources["/Pattern"] != null) parser.NamedPatterns = PdfValueParser.nameList(parentResources["/Pattern"], ref document);
                if (parentResources["/Shading"] != null) parser.ShadingResources = PdfValueParser.nameList(parentResources["/Shading"], ref document);
            }
        }
        // Inherited colours are applied after resources and TextState sharing, so they overwrite
        // the fill and stroke colour of whichever state the parser now holds.
        if (fillColor != null) parser.TextState.FillColor = (System.Drawing.Color)fillColor;
        if (strokeColor != null) parser.TextState.StrokeColor = (System.Drawing.Color)strokeColor;
        // With a ParentState and ExtGState maps on both sides, parent entries go in first and each
        // own entry then replaces a parent entry of the same key: parent {/GS0: a, /GS1: b} and
        // own {/GS1: c} give {/GS0: a, /GS1: c}. With no ParentState yet, this parser becomes
        // ParentState for later calls.
        if (ParentState != null && ParentState.PatternResources != null && parser.PatternResources != null) {
            Hashtable merged = new Hashtable();
            foreach (DictionaryEntry inherited in ParentState.PatternResources) {
                if (!merged.ContainsKey(inherited.Key)) {
                    merged.Add(inherited.Key, inherited.Value);
                }
            }
            foreach (DictionaryEntry own in parser.PatternResources) {
                if (merged.ContainsKey(own.Key)) merged.Remove(own.Key);
                merged.Add(own.Key, own.Value);
            }
            parser.PatternResources = merged;
        } else if (parser != null && ParentState == null) {
            ParentState = parser;
        }
        // The fields are passed by ref so ProcessOperators and the parser work on the same
        // collections that were just filled.
        return ProcessOperators(ref content, ref fonts, ref parser, ref imageXObjects, ref formXObjects, ref colorSpaceNames, ref document, detailedOutput, topLevel, callback, segments);
    }

    /// <summary>
    /// Looks up the named entry in an ExtGState map and applies it to state through
    /// ParseGraphicsState; the entry may be an inline &lt;&lt;...&gt;&gt; dictionary or an indirect
    /// reference. A null map returns without change, and a name that is not found applies an empty
    /// dictionary, which also leaves state unchanged.
    /// </summary>
    public static void ApplyExtGState(ref GraphicsState2 state, ref Hashtable extGStates, ref PdfDocument3 document, string name) {
        if (extGStates == null) return;
        PdfDictionary2 extGState = new PdfDictionary2("<<>>");
        foreach (DictionaryEntry entry in extGStates) {
            if (object.Equals(entry.Key, name)) {
                if (PdfValueParser.StartsWith((string)entry.Value, "<<")) extGState = new PdfDictionary2((string)entry.Value); else extGState = document.getDictionaryFromID(PdfValueParser.getObjectID((string)entry.Value));
                break;
            }
        }
        ParseGraphicsState(ref state, ref document, extGState);
    }

    /// <summary>
    /// Copies the entries of an ExtGState dictionary onto state: each key that is present
    /// overwrites one field, absent keys leave their field alone, so repeated calls layer states.
    /// Boolean values are read by lower-casing the text and testing how it starts.
    /// </summary>
    public static void ParseGraphicsState(ref GraphicsState2 state, ref PdfDocument3 document, PdfDictionary2 dictionary) {
        // /OP sets IsKnockout and also sets IsAlphaSource when the dictionary has no /op; a
        // present /op is applied after and wins. For /OP true with no /op, both flags become true.
        if (dictionary["/OP"] != null) {
            state.IsKnockout = PdfValueParser.StartsWith(dictionary["/OP"].ToLower(), 't');
            if (dictionary["/op"] == null) state.IsAlphaSource = PdfValueParser.StartsWith(dictionary["/OP"].ToLower(), 't');
        }
        if (dictionary["/SMask"] != null) state.ResourceName = dictionary["/SMask"];
        if (dictionary["/op"] != null) state.IsAlphaSource = PdfValueParser.StartsWith(dictionary["/op"].ToLower(), "true");
        if (dictionary["/OPM"] != null) state.TextRenderMode = PdfValueParser.IntParseFast(dictionary["/OPM"]);
        if (dictionary["/CA"] != null) state.StrokeAlpha = PdfValueParser.FloatParse(dictionary["/CA"]);
        if (dictionary["/ca"] != null) state.FillAlpha = PdfValueParser.FloatParse(dictionary["/ca"]);
        if (dictionary["/LW"] != null) state.TextScale = PdfValueParser.FloatParse(dictionary["/LW"]);
        if (dictionary["/LC"] != null) state.DashPhase = PdfValueParser.IntParseFast(dictionary["/LC"]);
        if (dictionary["/SA"] != null) state.IsTransparencyGroup = PdfValueParser.StartsWith(dictionary["/SA"].ToLower(), "true");
        if (dictionary["/SM"] != null) state.Smoothness = PdfValueParser.FloatParse(dictionary["/SM"]);
        // /TR2 is read after /TR, so when both are present the /TR2 value is kept.
        if (dictionary["/TR"] != null) state.hit = dictionary["/TR"];
        if (dictionary["/TR2"] != null) state.hit = dictionary["/TR2"];
        if (dictionary["/LJ"] != null) state.LineCap = PdfValueParser.IntParseFast(dictionary["/LJ"]);
        if (dictionary["/ML"] != null) state.FlatnessTolerance = PdfValueParser.FloatParse(dictionary["/ML"]);
        // /D has the form [[3 2] 1]: the outer brackets are stripped, the number after the inner ]
        // becomes the phase, and the inner numbers become lengths. DashArray gets one slot more
        // than there are lengths, holding the phase last, so this example gives {3, 2, 1}; a zero
        // length is stored as 1, so [[0 2] 0] gives {1, 2, 0}.
        if (dictionary["/D"] != null) {
            string dash = dictionary["/D"];
            dash = dash.Substring(1, dash.Length - 2).Trim();
            double phase = PdfValueParser.FloatParse(dash.Substring(dash.IndexOf("]", StringComparison.Ordinal) + 1).Trim());
            dash = dash.Substring(1, dash.IndexOf("]", StringComparison.Ordinal) - 1).Trim();
            string[] lengths = dash.Split(new char[]{' '}, StringSplitOptions.RemoveEmptyEntries);
            state.DashArray = new float[lengths.Length + 1];
            for (int index = 0; index < lengths.Length; index++) {
                if (lengths[index] == "0") lengths[index] = "1";
                state.DashArray[index] = PdfValueParser.FloatParse(lengths[index]);
            }
            state.DashArray[lengths.Length] = (float)phase;
        }
        // A /BM name such as /Multiply is matched by its text after the slash against the
        // PDFBlendModes names; a name that matches nothing, or a value that is not a plain name,
        // falls back to Normal through the caught exception.
        if (dictionary["/BM"] != null) {
            try {
                state.BlendMode = (PDFCore.Rendering.PDFBlendModes)Enum.Parse(typeof(PDFCore.Rendering.PDFBlendModes), dictionary["/BM"].Substring(1));
            } catch (Exception) {
                state.BlendMode = PDFCore.Rendering.PDFBlendModes.Normal;
            }
        }
    }

    /// <summary>
    /// Main operator loop: reads one operator at a time, dispatches it, and collects the resulting
    /// runs in drawing order, ZOrder being the run count at the moment each is added. segments maps
    /// buffer offsets back to source objects, and operatorStart and operatorEnd bound the recent
    /// operator so each run can record where it came from. The stream is read to its end and closed
    /// when the loop finishes normally.
    /// </summary>
    public List<TextRun2> ProcessOperators(ref MemoryStream stream, ref Dictionary<string, PdfFont> fonts, ref ContentStreamTextParser parser, ref List<PdfDictionary3> images, ref List<PdfDictionary3> forms, ref List<string> colorSpaces, ref PdfDocument3 document, bool detailedOutput, bool topLevel, AnnotationFactory.AnnotationCallback callback, List<CellLocation> segments) {
        List<TextRun2> runs = new List<TextRun2>();
        // True between BMC/BDC and EMC; an EMC seen while true clears the parser's
        // CurrentTextSegment.
        bool inMarkedContent = false;
        // Buffer offsets around the operator being handled; operatorStart is only advanced while
        // the parser has no CurrentTextSegment, so an open segment keeps its earlier start.
        long operatorStart = 0L;
        long operatorEnd = 0L;
        // A non-null placeholder so the loop is entered; the loop ends when ReadNextOperation
        // returns null.
        IDescribable operation = new UnknownOperator();
        try {
            while (operation != null) {
                // An inline image stored by the tokenizer is emitted before anything else, with no
                // source offsets; its name is document.aoxg followed by .inlineimageN., so the
                // third inline image this factory meets ends in .inlineimage3.
                if (inlineImagePending) {
                    inlineImagePending = false;
                    inlineImageCount++;
                    TextRun2 inlineRun = new TextRun2(parser.GetCurrentTransform().newCopy(), inlineImage, document.aoxg + ".inlineimage" + inlineImageCount.ToString() + ".", parser.CurrentGraphicsState.hux(), parser.TextState.Clone());
                    inlineRun.ZOrder = runs.Count;
                    AddRun(runs, inlineRun);
                    operation = ReadNextOperation(ref stream, ref colorSpaces);
                } else {
                    if (inMarkedContent) {
                        if (operation.Type == Status.EndMarkedContent) {
                            inMarkedContent = false;
                            parser.CurrentTextSegment = null;
                        }
                    }
                    // Marked points (MP, DP) are accepted and produce nothing.
                    if (operation.Type == Status.MarkedPointProperties || operation.Type == Status.MarkedPoint) {
                    } else if (operation.Type == Status.BeginMarkedContent || operation.Type == Status.BeginMarkedContentProperties) {
                        inMarkedContent = true;
                    } else if (graphicsOperators.gyt(operation.Type)) {
                        operation.Label = PdfValueParser.grg(operation.Label).Trim();
                        try {
                            TextRun2 run = parser.ProcessOperation(operation, detailedOutput, topLevel);
                            if (run != null) {
                                // The run records the segment holding operatorStart as a child:
                                // that segment's Row with start and end made relative to the
                                // segment. With segments 0–100 and 100–150, an operator spanning
                                // 120 to 131 is recorded as the second segment's Row, 20 to 31.
                                if (segments != null) {
                                    for (int segmentIndex = 0; segmentIndex < segments.Count; segmentIndex++) {
                                        if (operatorStart >= segments[segmentIndex].Column && operatorStart < segments[segmentIndex].Layer) {
                                            run.Children.Add(new CellLocation(segments[segmentIndex].Row, (int)operatorStart - segments[segmentIndex].Column, (int)operatorEnd - segments[segmentIndex].Column));
                                            break;
                                        }
                                    }
                                }
                                run.ZOrder = runs.Count;
                                AddRun(runs, run);
                            }
                        } catch (Exception ex) {
                            // A failing operator is reported to the document's
                            // __nddbbb6e3dcf507ff32652006 handler, which may clear rethrow; if it
                            // does, the error is dropped and the loop goes on with the next
                            // operator.
                            bool rethrow = true;
                            document.__nddbbb6e3dcf507ff32652006(ex.ToString(), ref rethrow);
                            if (rethrow) throw;
                        }
                    } else if (operation.Type == Status.SetFillColorSpace || operation.Type == Status.SetStrokeColorSpace) {
                        // The colour-space operand is the text from the last slash up to the
                        // following space, so /CS0 cs gives /CS0.
                        string colorSpaceName = operation.Label.Substring(operation.Label.LastIndexOf("/", StringComparison.Ordinal));
                        colorSpaceName = colorSpaceName.Substring(0, colorSpaceName.IndexOf(" ", StringComparison.Ordinal));
                        // /Pattern is stored as is. Other names are looked up in colorSpaces by
                        // the prefix name/ or name[, and the text after the prefix, from its first
                        // slash and with any ] trimmed, becomes the space, so /CS0/DeviceRGB gives
                        // /DeviceRGB; a name with no matching entry leaves the current space
                        // unchanged.
                        if (colorSpaceName == "/Pattern") {
                            if (operation.Type == Status.SetFillColorSpace) parser.TextState.FillColorSpace = colorSpaceName; else parser.TextState.StrokeColorSpace = colorSpaceName;
                        } else {
                            foreach (string colorSpace in colorSpaces) {
                                if (colorSpace.StartsWith(colorSpaceName + "/") || colorSpace.StartsWith(colorSpaceName + "[")) {
                                    string family = colorSpace.Substring(colorSpaceName.Length);
                                    family = family.Substring(family.IndexOf("/", StringComparison.Ordinal));
                                    family = family.Trim(new char[]{']'});
                                    if (operation.Type == Status.SetFillColorSpace) parser.TextState.FillColorSpace = family; else parser.TextState.StrokeColorSpace = family;
                                    break;
                                }
                            }
                        }
                    } else if (operation.Type == Status.InvokeXObject) {
                        // Do outside a text object goes to ProcessXObject, which appends its image
                        // or form runs to runs itself.
                        ProcessXObject(operation, runs, ref operatorStart, ref operatorEnd, parser, images, forms, document, detailedOutput, callback, segments);
                    } else if (operation.Type == Status.BeginText) {
                        // A whole text object is consumed here: operators are read until ET, with
                        // stream positions taken before and after each read so every text run
                        // records its own range. The tokenizer has set insideTextObject, so it
                        // applies the text-object table until the flag is cleared below.
                        parser.BeginTextObject();
                        long textStart = stream.Position;
                        operation = ReadNextOperation(ref stream, ref colorSpaces);
                        long textEnd = stream.Position;
                        if (operation != null && operation.Label != null) operation.Label = PdfValueParser.grg(operation.Label).Trim();
                        string actualText = "";
                        bool hasActualText = false;
                        double appliedShift = 0d;
                        // A stream that ends before ET yields null and leaves this loop as well.
                        while (operation != null && operation.Type != Status.EndText) {
                            // Inside text, Do and colour-space operators are handled as outside,
                            // except that the text after the matched prefix is reduced by gny.
                            if (operation.Type == Status.InvokeXObject) {
                                ProcessXObject(operation, runs, ref operatorStart, ref operatorEnd, parser, images, forms, document, detailedOutput, callback, segments);
                            } else if (operation.Type == Status.SetFillColorSpace || operation.Type == Status.SetStrokeColorSpace) {
                                string colorSpaceName = operation.Label.Substring(operation.Label.LastIndexOf("/", StringComparison.Ordinal));
                                colorSpaceName = colorSpaceName.Substring(0, colorSpaceName.IndexOf(" ", StringComparison.Ordinal));
                                if (colorSpaceName == "/Pattern") {
                                    if (operation.Type == Status.SetFillColorSpace) parser.TextState.FillColorSpace = colorSpaceName; else parser.TextState.StrokeColorSpace = colorSpaceName;
                                } else {
                                    foreach (string colorSpace in colorSpaces) {
                                        if (colorSpace.StartsWith(colorSpaceName + "/") || colorSpace.StartsWith(colorSpaceName + "[")) {
                                            string family = PdfValueParser.gny(colorSpace.Substring(colorSpaceName.Length));
                                            if (operation.Type == Status.SetFillColorSpace) parser.TextState.FillColorSpace = family; else parser.TextState.StrokeColorSpace = family;
                                            break;
                                        }
                                    }
                                }
                            } else if (PdfValueParser.StartsWith(operation.Label, "/Span")) {
                                // A /Span marked-content label carrying /ActualText sets the
                                // replacement text for the next text run; 11 is the length of
                                // /ActualText, so the remainder starts at its value.
                                int actualTextIndex = operation.Label.IndexOf("/ActualText");
                                if (actualTextIndex > -1) {
                                    hasActualText = true;
                                    string encoded = operation.Label.Substring(actualTextIndex + 11);
                                    // A literal (...) value is rebuilt from its
                                    // backslash-separated escape pieces.
                                    if (encoded.IndexOf("(") > -1 && encoded.IndexOf(")") > 0) {
                                        encoded = encoded.Substring(0, encoded.IndexOf(")"));
                                        string[] escapes = encoded.Split(new char[]{'\\'});
                                        StringBuilder decoded = new StringBuilder();
                                        for (int part = 3; part < escapes.Length; part++) {
                                            if (escapes[part].Length == 3) {
                                                if (char.IsDigit(escapes[part][0]) && char.IsDigit(escapes[part][1]) && char.IsDigit(escapes[part][2])) {
                                                    int code = Convert.ToInt32(escapes[part], 8);
                                                    decoded.Append(code.ToString());
                                                } else decoded.Append(escapes[part]);
                                            } else {
                                                decoded.Append(escapes[part][escapes[part].Length - 1]);
                                            }
                                        }
                                        actualText = decoded.ToString();
                                    } else if (encoded.IndexOf("<") > -1 && encoded.IndexOf(">") > 0) {
                                        // A hex value loses its first character and is cut at the
                                        // first >. A leading FEFF selects big-endian UTF-16 and
                                        // FFFE little-endian; the four-digit mark is removed, the
                                        // text stops at the first FFFD if there is one, and the
                                        // rest goes through gop before decoding. A hex value with
                                        // neither mark leaves actualText empty while hasActualText
                                        // stays set.
                                        encoded = encoded.Substring(1, encoded.IndexOf(">") - 1);
                                        if (encoded.IndexOf("FEFF", StringComparison.InvariantCultureIgnoreCase) == 0) {
                                            int end = encoded.IndexOf("FFFD", StringComparison.InvariantCultureIgnoreCase);
                                            end = end == -1 ? encoded.Length : end;
                                            encoded = encoded.Substring(4, end - 4);
                                            byte[] bytes = PdfValueParser.gop(encoded);
                                            actualText = Encoding.BigEndianUnicode.GetString(bytes);
                                        } else if (encoded.IndexOf("FFFE", StringComparison.InvariantCultureIgnoreCase) == 0) {
                                            int end = encoded.IndexOf("FFFD", StringComparison.InvariantCultureIgnoreCase);
                                            end = end == -1 ? encoded.Length : end;
                                            encoded = encoded.Substring(4, end - 4);
                                            byte[] bytes = PdfValueParser.gop(encoded);
                                            actualText = Encoding.Unicode.GetString(bytes);
                                        }
                                    }
                                }
                            } else {
                                // Other operators in the text object go to the parser with
                                // topLevel false, whatever topLevel this call received.
                                TextRun2 textRun = parser.ProcessOperation(operation, detailedOutput, false);
                                if (textRun != null) {
                                    if (segments != null) {
                                        for (int segmentIndex = 0; segmentIndex < segments.Count; segmentIndex++) {
                                            if (textStart >= segments[segmentIndex].Column && textStart < segments[segmentIndex].Layer) {
                                                textRun.Children.Add(new CellLocation(segments[segmentIndex].Row, (int)textStart - segments[segmentIndex].Column, (int)textEnd - segments[segmentIndex].Column));
                                                break;
                                            }
                                        }
                                    }
                                    // Once a replacement has been used, the next produced run
                                    // undoes the horizontal shift applied for a tab and clears
                                    // hasActualText.
                                    if (actualText == "" & hasActualText) {
                                        hasActualText = false;
                                        parser.PendingTransform = parser.PendingTransform.hkd(-appliedShift);
                                        appliedShift = 0d;
                                    }
                                    // ActualText replaces the run's text only when both have the
                                    // same length. A single space whose ActualText is a tab keeps
                                    // its text and moves the pending transform by hun × hup / 100
                                    // instead, for example 2 × 50 / 100 = 1; appliedShift
                                    // accumulates the move so it can be undone later.
                                    if (actualText != "" && textRun.Text.Length == actualText.Length) {
                                        if (textRun.Text == " " && actualText == "\t") {
                                            if (textRun.Style.hun != 0d) {
                                                double shift = textRun.Style.hun * textRun.Style.hup / 100d;
                                                parser.PendingTransform = parser.PendingTransform.hkd(shift);
                                                appliedShift += shift;
                                            }
                                        } else textRun.Text = actualText;
                                        actualText = "";
                                        textRun.ZOrder = runs.Count;
                                    } else if (actualText != "" && textRun.Text.Length > 0) {
                                        // A non-empty run of a different length discards the
                                        // pending ActualText unused.
                                        actualText = "";
                                    }
                                    textRun.ZOrder = runs.Count;
                                    AddRun(runs, textRun);
                                }
                            }
                            // textStart and textEnd bracket the next operator, so its run's child
                            // range covers just that operator.
                            textStart = stream.Position;
                            operation = ReadNextOperation(ref stream, ref colorSpaces);
                            textEnd = stream.Position;
                            if (operation != null && operation.Label != null) {
                                // Labels inside the text object are normalised with gri, not with
                                // grg as outside.
                                operation.Label = PdfValueParser.gri(operation.Label).Trim();
                            }
                        }
                        // Cleared here so the tokenizer returns to the outside-text table;
                        // ReadNextOperation set it when it returned BT.
                        insideTextObject = false;
                    } else {
                        // Operators with no branch are discarded; continue skips the offset update
                        // below, so operatorStart keeps an earlier operator's start.
                        operation = ReadNextOperation(ref stream, ref colorSpaces);
                        continue;
                    }
                    // Offsets are taken around the read, so operatorStart and operatorEnd bracket
                    // the operator handled in the next pass.
                    if (parser.CurrentTextSegment == null) operatorStart = stream.Position;
                    operation = ReadNextOperation(ref stream, ref colorSpaces);
                    operatorEnd = stream.Position;
                }
            }
        } catch (AbortException) {
            // AbortException passes through unchanged; every other exception is wrapped in a
            // ContentParseException whose message holds the failing operator text, the message,
            // the inner exception and the stack trace.
            throw;
        } catch (Exception ex) {
            string[] parts = new string[9];
            parts[0] = "Failed during extraction, line value = \"";
            parts[1] = operation == null ? null : operation.ToString();
            parts[2] = "\", (";
            parts[3] = ex.Message;
            parts[4] = "|";
            parts[5] = ex.InnerException?.ToString();
            parts[6] = ")\r\n";
            parts[7] = ex.StackTrace;
            parts[8] = "\r\n";
            string message = string.Concat(parts);
            throw new ContentParseException(message);
        }
        // Closing happens only on normal completion; after an exception the stream stays open.
        stream.Close();
        return runs;
    }

    /// <summary>
    /// Handles one Do operator: the operand name is matched against forms first, then images. A
    /// matched form is either passed to callback as a grouped form or parsed with a new parser
    /// whose runs are appended after the current ones; a matched image becomes one run, plus one
    /// for an indirect /Mask. A name that matches nothing adds no run.
    /// </summary>
    private void ProcessXObject(IDescribable operation, List<TextRun2> runs, ref long operatorStart, ref long operatorEnd, ContentStreamTextParser parser, List<PdfDictionary3> images, List<PdfDictionary3> forms, PdfDocument3 document, bool detailedOutput, AnnotationFactory.AnnotationCallback callback, List<CellLocation> segments) {
        // The name is the label up to its last space, taken from its last slash: /Im1 Do gives
        // /Im1. A label with no slash, such as 5 Do, becomes /Im5.
        string name = operation.Label.Substring(0, operation.Label.LastIndexOf(" ", StringComparison.Ordinal)).Trim();
        int slash = name.LastIndexOf("/", StringComparison.Ordinal);
        if (slash > -1) name = name.Substring(slash); else name = string.Concat("/Im", name);
        bool handled = false;
        foreach (PdfDictionary3 form in forms) {
            string formName = form.Name;
            if (formName == name) {
                // A form whose aoyw already appears as a segment Row is being parsed further up
                // this call chain; it is skipped without setting handled, so a self-invoking form
                // cannot recurse forever and the image list is searched next.
                if (segments != null) {
                    int segmentIndex = 0;
                    for (; segmentIndex < segments.Count; segmentIndex++) {
                        if (form.aoyw == segments[segmentIndex].Row) {
                            break;
                        }
                    }
                    if (segmentIndex < segments.Count) {
                        continue;
                    }
                }
                // Group path: taken only with ProcessGroups on, a /Group entry in the form and a
                // ResourceName on the current text state. Without a callback the form is marked
                // handled and produces nothing.
                if (ProcessGroups && form.Dictionary["/Group"] != null && parser.TextState.ResourceName != null) {
                    if (callback != null) {
                        // The state is cloned before the callback, which receives the live parser,
                        // and the clone becomes the Paint of any returned run that has none.
                        GraphicsState2 savedState = parser.TextState.Clone();
                        TextRun2[] groupRuns = callback.Invoke(this, form.Dictionary, form.aoyw, ref document, parser);
                        if (groupRuns != null) {
                            // Returned runs take consecutive ZOrders from the current count, and
                            // each gets the current transform combined with the form's /Matrix.
                            // The saved matrix is restored before every run and once more at the
                            // end, so the /Matrix is never applied twice.
                            int order = runs.Count;
                            Matrix3 savedTransform = parser.GetCurrentTransform();
                            foreach (TextRun2 groupRun in groupRuns) {
                                if (groupRun.Paint == null) groupRun.Paint = savedState.Clone();
                                parser.SetCurrentTransform(savedTransform);
                                // The /Matrix text, such as [1 0 0 1 10 20], loses its brackets
                                // and becomes the operation 1 0 0 1 10 20 cm, the same type the
                                // tokenizer yields for cm, so the parser concatenates it as it
                                // would in a content stream.
                                if (form.Dictionary["/Matrix"] != null) {
                                    string matrix = form.Dictionary["/Matrix"];
                                    if (matrix.Length > 2) {
                                        matrix = matrix.Substring(1, matrix.Length - 2).Trim();
                                        matrix += " cm";
                                        IDescribable concat = new TextMember15();
                                        concat.Label = matrix;
                                        parser.ProcessOperation(concat, false, false);
                                    }
                                }
                                // The run's own transform is multiplied with the parser's current
                                // one, the run's matrix standing first.
                                groupRun.Transform = groupRun.Transform * parser.GetCurrentTransform();
                                groupRun.ZOrder = order;
                                order++;
                                AddRun(runs, groupRun);
                            }
                            parser.SetCurrentTransform(savedTransform);
                        }
                    }
                } else {
                    // Inline path: fonts come from the form's resources, or the page fonts when
                    // none are found, and a new parser gets the page geometry, the outer parser's
                    // pattern map and a clone of its text state rather than the outer state
                    // itself.
                    Dictionary<string, PdfFont> formFonts = GetFonts(form.Dictionary, ref document, fontPath);
                    if (formFonts == null) formFonts = fonts;
                    ContentStreamTextParser formParser = new ContentStreamTextParser(ref document, fontPath, formFonts, rotation, pageWidth, pageHeight, resolutionX, resolutionY, cropLeft, cropTop, cropRight, cropBottom, offsetX, offsetY, detailedOutput);
                    formParser.NamedPatterns = parser.NamedPatterns;
                    formParser.TextState = parser.TextState.Clone();
                    PdfDictionary2 formDictionary;
                    if (form.Dictionary["/Resources"] != null) {
                        string resourcesValue = form.Dictionary["/Resources"];
                        PdfDictionary2 resources = null;
                        int resourcesNumber = 0;
                        string[] parts = resourcesValue.Split(' ', StringSplitOptions.None);
                        if (parts.Length == 3 && PdfValueParser.TryIntParseFast(parts[0], ref resourcesNumber)) resources = document.getDictionaryFromID(resourcesNumber); else resources = new PdfDictionary2(form.Dictionary["/Resources"]);
                        if (resources["/ExtGState"] != null) formParser.PatternResources = PdfValueParser.nameList(resources["/ExtGState"], ref document);
                        if (resources["/Pattern"] != null) formParser.NamedPatterns = PdfValueParser.nameList(resources["/Pattern"], ref document);
                        if (resources["/Shading"] != null) formParser.ShadingResources = PdfValueParser.nameList(resources["/Shading"], ref document);
                    }
                    // The form parser starts from the outer current transform, with the form's
                    // /Matrix concatenated through a synthetic cm operation when present.
                    if (form.Dictionary["/Matrix"] != null) {
                        formParser.SetCurrentTransform(parser.GetCurrentTransform());
                        string matrix = form.Dictionary["/Matrix"];
                        if (matrix.Length > 2) {
                            matrix = matrix.Substring(1, matrix.Length - 2).Trim();
                            matrix += " cm";
                            IDescribable concat = new TextMember15();
                            concat.Label = matrix;
                            formParser.ProcessOperation(concat, false, false);
                        }
                    } else {
                        formParser.SetCurrentTransform(parser.GetCurrentTransform());
                    }
                    formDictionary = form.Dictionary;
                    // Only a form with stream data is parsed; otherwise it is marked handled with
                    // no runs.
                    if (form.aoyy != null) {
                        List<PdfDictionary3> formImages = new List<PdfDictionary3>();
                        List<PdfDictionary3> formForms = new List<PdfDictionary3>();
                        // Colour spaces and XObjects come from the form's own resources; null
                        // colour spaces fall back to the page list, and the outer images and forms
                        // are appended after the form's own, so the form's names win on a clash.
                        List<string> formColorSpaces = GetColorSpaceNames(form.Dictionary, document);
                        if (formColorSpaces == null) formColorSpaces = colorSpaceNames;
                        CollectXObjectResources(ref formDictionary, ref document, out formForms, out formImages);
                        if (images != null) formImages.AddRange(images);
                        if (forms != null) formForms.AddRange(forms);
                        byte[] data = StreamFilters.DecodeStream(form, document);
                        List<CellLocation> formSegments = new List<CellLocation>();
                        // The outer segments are copied and the form's own segment, covering its
                        // whole decoded stream from 0, is added; this gives runs inside the form
                        // their offsets and lets the recursion check above see the form.
                        if (segments != null) {
                            foreach (CellLocation segment in segments) {
                                formSegments.Add(segment);
                            }
                        }
                        CellLocation formSegment = new CellLocation(form.aoyw, 0, data.Length);
                        formSegments.Add(formSegment);
                        MemoryStream formStream = new MemoryStream(data);
                        // The recursive call uses topLevel false and the same callback.
                        List<TextRun2> formRuns = ProcessOperators(ref formStream, ref formFonts, ref formParser, ref formImages, ref formForms, ref formColorSpaces, ref document, detailedOutput, false, callback, formSegments);
                        // ZOrders continue from the current count for every form run, but only
                        // runs with a Paint are appended, so the appended ZOrders can have gaps.
                        int order = runs.Count;
                        foreach (TextRun2 formRun in formRuns) {
                            formRun.ZOrder = order;
                            order++;
                        }
                        for (int runIndex = 0; runIndex < formRuns.Count; runIndex++) {
                            if (formRuns[runIndex].Paint != null) AddRun(runs, formRuns[runIndex]);
                        }
                        formStream.Close();
                    }
                }
                handled = true;
                break;
            }
        }
        if (handled) return;
        // Images are searched only when no form was handled; the first image whose trimmed Name
        // equals the operand wins.
        foreach (PdfDictionary3 image in images) {
            string imageName = image.Name.Trim();
            if (imageName == name) {
                // The image run's transform is the current matrix passed through hkg with the page
                // width, height and rotation, and it records the Do operator's range like other
                // runs.
                TextRun2 imageRun = new TextRun2(parser.GetCurrentTransform().hkg(pageWidth, pageHeight, rotation), image.aoyw, name, parser.CurrentGraphicsState.hux(), parser.TextState.Clone());
                if (segments != null) {
                    for (int segmentIndex = 0; segmentIndex < segments.Count; segmentIndex++) {
                        if (operatorStart >= segments[segmentIndex].Column && operatorStart < segments[segmentIndex].Layer) {
                            imageRun.Children.Add(new CellLocation(segments[segmentIndex].Row, (int)operatorStart - segments[segmentIndex].Column, (int)operatorEnd - segments[segmentIndex].Column));
                            break;
                        }
                    }
                }
                imageRun.ZOrder = runs.Count;
                AddRun(runs, imageRun);
                // An image whose /Mask is an indirect reference gets a second run named /Mask for
                // the mask object, with the same transform, no ZOrder and no child range.
                if (image.Dictionary["/Mask"] != null) {
                    int maskNumber = -1;
                    if (PdfValueParser.isPDFObject(image.Dictionary["/Mask"], out maskNumber)) {
                        PdfDictionary3 mask = document.getObjectFromID(maskNumber);
                        AddRun(runs, new TextRun2(parser.GetCurrentTransform().hkg(pageWidth, pageHeight, rotation), mask.aoyw, "/Mask", parser.CurrentGraphicsState.hux(), parser.TextState.Clone()));
                    }
                }
                break;
            }
        }
    }

    /// <summary>
    /// Appends a run and, when ProgressCallback is set, reports the new count each time it reaches
    /// a multiple of 100, so 250 runs give reports at 100 and 200.
    /// </summary>
    private void AddRun(IList runs, TextRun2 run) {
        runs.Add(run);
        if (ProgressCallback != null && runs.Count % 100 == 0) {
            ProgressCallback.Invoke(runs.Count);
        }
    }

    /// <summary>
    /// Tokenizer: reads bytes into token until a complete operator is recognised, so the returned
    /// Label holds operands followed by the operator, for example 0 0 1 rg. Strings, arrays,
    /// comments and names are tracked so operator letters inside them do not end the token, and the
    /// operator table depends on insideTextObject. After a match, following whitespace is skipped;
    /// null means the stream is exhausted.
    /// </summary>
    private IDescribable ReadNextOperation(ref MemoryStream stream, ref List<string> colorSpaces) {
        IDescribable operation = null;
        // At the end, or with a single trailing space, CR or LF left, there is no operation; any
        // other last byte is put back and parsed.
        if (stream.Position >= stream.Length) return null;
        if (stream.Position == stream.Length - 1L) {
            byte last = (byte)stream.ReadByte();
            if (last == 32 || last == 13 || last == 10) return null;
            stream.Seek(-1L, SeekOrigin.Current);
        }
        StringBuilder token = new StringBuilder();
        // escape marks that the previous string byte was a backslash; stringDepth counts nested
        // parentheses and arrayDepth brackets, and an operator is looked for only when both are
        // zero.
        char escape = ' ';
        int stringDepth = 0;
        int arrayDepth = 0;
        int current = stream.ReadByte();
        while (true) {
            if (current == -1) return null;
            byte value = (byte)current;
            char symbol = Convert.ToChar(value);
            // A % outside a string starts a comment, skipped through the next CR or LF, which is
            // discarded too; a comment running to the end of the data makes the call return null.
            if (value == 37 && stringDepth == 0) {
                current = stream.ReadByte();
                while (current != 13 && current != 10) {
                    current = stream.ReadByte();
                    if (current == -1) {
                        break;
                    }
                }
            } else {
                if (stringDepth == 0) {
                    // Only structure outside strings changes depth: [ and ] adjust the array depth
                    // and ( opens a string.
                    if (symbol == '[') arrayDepth++; else if (symbol == ']') arrayDepth--; else if (symbol == '(') stringDepth++;
                    // Line feeds and any other control byte become one space; a CR followed by LF
                    // is read as one break, so CR LF adds a single space.
                    if (symbol == '\n') token.Append(' '); else if (symbol < 32) {
                        if (stream.Position < stream.Length) if (Convert.ToChar(stream.ReadByte()) != '\n') stream.Seek(-1L, SeekOrigin.Current);
                        token.Append(' ');
                    } else {
                        token.Append(symbol);
                    }
                    // A name is read to its end: bytes are appended until ], [, >, space, CR or
                    // LF, and #xx escapes become the byte they encode, so /A#20B is stored as /A
                    // B. The byte that ends the name is put back by the seek below.
                    if (symbol == '/') {
                        char nameChar = Convert.ToChar(stream.ReadByte());
                        while (nameChar != ']' && nameChar != '[' && nameChar != '>' && nameChar != ' ' && nameChar != '\r' && nameChar != '\n' && stream.Position < stream.Length) {
                            if (nameChar == '#') {
                                char high = Convert.ToChar(stream.ReadByte());
                                char low = Convert.ToChar(stream.ReadByte());
                                byte decoded = byte.Parse(new string(new char[]{high, low}), NumberStyles.AllowHexSpecifier);
                                nameChar = Convert.ToChar(decoded);
                            }
                            token.Append(nameChar);
                            nameChar = Convert.ToChar(stream.ReadByte());
                        }
                        // /Span is read through its property list: the first >> returns a
                        // BeginMarkedContent labelled with the whole /Span <<...>> text, while
                        // reaching BMC or BDC first rewinds four bytes and returns a label of just
                        // /Span.
                        if (token.ToString() == "/Span") {
                            token.Append(' ');
                            while (true) {
                                nameChar = Convert.ToChar(stream.ReadByte());
                                if (nameChar == '>') {
                                    token.Append(nameChar);
                                    nameChar = Convert.ToChar(stream.ReadByte());
                                    if (nameChar == '>') {
                                        token.Append(nameChar);
                                        operation = new BeginMarkedContent();
                                        operation.Label = token.ToString().Trim();
                                        return operation;
                                    }
                                }
                                token.Append(nameChar);
                                if (PdfValueParser.EndsWithCommand(token.ToString(), "BMC") || PdfValueParser.EndsWithCommand(token.ToString(), "BDC")) {
                                    stream.Seek(-4L, SeekOrigin.Current);
                                    operation = new BeginMarkedContent();
                                    operation.Label = "/Span";
                                    return operation;
                                }
                            }
                        }
                        // /Text is read the same way, but >> ends it only when followed by CR or
                        // LF, or when the token ends in >> BMC, >> BDC, >>BMC or >>BDC.
                        if (token.ToString() == "/Text") {
                            token.Append(' ');
                            while (true) {
                                nameChar = Convert.ToChar(stream.ReadByte());
                                token.Append(nameChar);
                                if (PdfValueParser.gqd(token, ">>")) {
                                    if (stream.Position < stream.Length) {
                                        byte following = (byte)stream.ReadByte();
                                        if (following == 13 || following == 10) {
                                            operation = new BeginMarkedContent();
                                            operation.Label = token.ToString().Trim();
                                            return operation;
                                        }
                                        nameChar = Convert.ToChar(following);
                                        token.Append(nameChar);
                                    }
                                }
                                if (PdfValueParser.EndsWithCommand(token.ToString(), ">> BMC") || PdfValueParser.gqd(token, ">> BDC") || PdfValueParser.EndsWithCommand(token.ToString(), ">>BMC") || PdfValueParser.gqd(token, ">>BDC")) {
                                    operation = new BeginMarkedContent();
                                    operation.Label = token.ToString().Trim();
                                    return operation;
                                }
                            }
                        }
                        stream.Seek(-1L, SeekOrigin.Current);
                    }
                } else {
                    // Escapes inside strings are rewritten to three-digit octal, so \) becomes
                    // \051 and \n becomes \012; a backslash before CR or LF drops that byte, and
                    // any other escaped character keeps its backslash.
                    if (escape == '\\') {
                        if (symbol == ')') token.Append("\\051"); else if (symbol == '(') token.Append("\\050"); else if (symbol == 't') token.Append("\\011"); else if (symbol == 'b') token.Append("\\010"); else if (symbol == 'f') token.Append("\\014"); else if (symbol == 'r') token.Append("\\015"); else if (symbol == 'n') token.Append("\\012"); else if (symbol == '\\') token.Append("\\134"); else if (symbol != '\n' && symbol != '\r') token.Append("\\").Append(symbol);
                        escape = ' ';
                        current = stream.ReadByte();
                        continue;
                    }
                    // Unescaped parentheses change the depth, so balanced ( ) pairs inside a
                    // string do not end it.
                    if (symbol == ')') stringDepth--; else if (symbol == '(') stringDepth++; else if (symbol == '\\') {
                        escape = '\\';
                        current = stream.ReadByte();
                        continue;
                    }
                    // String bytes outside space to ~ are written as a backslash and three octal
                    // digits: byte 7 gives \007 and byte 200 gives \310.
                    if (' ' > symbol || symbol > '~') token.Append(string.Format("\\{0:000}", int.Parse(Convert.ToString((int)symbol, 8)))); else token.Append(symbol);
                }
                // An operator is tested for only outside strings and arrays and when the token
                // does not end in a space, that is right after a non-blank byte.
                if (stringDepth == 0 && arrayDepth == 0 && token[token.Length - 1] != ' ') {
                    string text = token.ToString();
                    // Outside a text object BT, BI and the path, colour and state operators are
                    // recognised; several need one byte of lookahead, which is put back when it is
                    // not part of the operator.
                    if (!insideTextObject) {
                        if (PdfValueParser.EndsWithCommand(text, "BT")) {
                            insideTextObject = true;
                            operation = new BeginText();
                            break;
                        }
                        // BI counts only as a word of its own: the token is just BI, or the
                        // character before it is whitespace, control or neither letter nor digit.
                        // The inline image is read at once and the token discarded.
                        if (PdfValueParser.EndsWithCommand(text, "BI") && (text.Length == 2 || text.Length > 2 && (char.IsWhiteSpace(text[text.Length - 2]) || char.IsControl(text[text.Length - 2]) || !char.IsLetterOrDigit(text[text.Length - 2])))) {
                            inlineImage = ReadInlineImage(ref stream, ref colorSpaces);
                            inlineImagePending = true;
                            token = new StringBuilder();
                            operation = new BeginInlineImage();
                            break;
                        }
                        // c is settled by the next byte: cm, cs, or the curve operator c, in which
                        // case the byte is put back.
                        if (PdfValueParser.EndsWithCommand(text, "c")) {
                            char suffix = Convert.ToChar(stream.ReadByte());
                            if (suffix == 'm') {
                                operation = new TextMember15();
                                token.Append(suffix);
                            } else if (suffix == 's') {
                                operation = new TextMember17();
                                token.Append(suffix);
                            } else {
                                stream.Seek(-1L, SeekOrigin.Current);
                                operation = new CurveTo();
                            }
                            break;
                        }
                        // h, S, n, s and F count only as the whole token and only when followed by
                        // space, CR, LF or the end of data; the following byte is put back, and
                        // otherwise the token keeps growing.
                        if (text == "h" || text == "S" || text == "n" || text == "s" || text == "F") {
                            bool atEnd = false;
                            char afterPath;
                            if (stream.Position < stream.Length) afterPath = Convert.ToChar(stream.ReadByte()); else {
                                afterPath = '\n';
                                atEnd = true;
                            }
                            if (afterPath == ' ' || afterPath == '\r' || afterPath == '\n') {
                                switch (text[0]) {
                                case 'h':
                                    operation = new ClosePath();
                                    break;
                                case 'S':
                                    operation = new TextMember28();
                                    break;
                                case 'n':
                                    operation = new TextMember36();
                                    break;
                                case 's':
                                    operation = new TextMember29();
                                    break;
                                case 'F':
                                    operation = new TextMember30();
                                    break;
                                }
                                if (!atEnd) stream.Seek(-1L, SeekOrigin.Current);
                                break;
                            }
                            stream.Seek(-1L, SeekOrigin.Current);
                        } else if (text == "f" || text == "b" || text == "B" || text == "W") {
                            // f, b, B and W likewise need a following blank; a following * selects
                            // the even-odd form and is kept in the label, so f* is a separate
                            // operator from f.
                            bool atEnd = false;
                            char afterFill;
                            if (stream.Position < stream.Length) afterFill = Convert.ToChar(stream.ReadByte()); else {
                                afterFill = '\n';
                                atEnd = true;
                            }
                            if (afterFill == ' ' || afterFill == '\r' || afterFill == '\n') {
                                switch (text[0]) {
                                case 'b':
                                    operation = new TextMember34();
                                    break;
                                case 'B':
                                    operation = new TextMember32();
                                    break;
                                case 'W':
                                    operation = new TextMember37();
                                    break;
                                case 'f':
                                    operation = new TextMember30();
                                    break;
                                }
                                if (!atEnd) stream.Seek(-1L, SeekOrigin.Current);
                                break;
                            }
                            if (afterFill == '*') {
                                switch (text[0]) {
                                case 'b':
                                    operation = new TextMember35();
                                    break;
                                case 'B':
                                    operation = new TextMember33();
                                    break;
                                case 'W':
                                    operation = new TextMember38();
                                    break;
                                case 'f':
                                    operation = new TextMember31();
                                    break;
                                }
                                token.Append(afterFill);
                                break;
                            }
                            stream.Seek(-1L, SeekOrigin.Current);
                        } else {
                            // The remaining tests use EndsWithCommand on the whole token, so
                            // operands before the operator do not prevent a match; order matters
                            // because the first match ends the token.
                            if (PdfValueParser.EndsWithCommand(text, "l")) {
                                operation = new LineTo();
                                break;
                            }
                            if (PdfValueParser.EndsWithCommand(text, "m")) {
                                operation = new MoveTo();
                                break;
                            }
                            // M followed by a blank is the miter limit and MP is a marked point;
                            // any other following byte is put back and reading goes on.
                            if (PdfValueParser.EndsWithCommand(text, "M")) {
                                char afterM = Convert.ToChar(stream.ReadByte());
                                if (afterM == ' ' || afterM == '\r' || afterM == '\n') {
                                    stream.Seek(-1L, SeekOrigin.Current);
                                    operation = new TextMember42();
                                    break;
                                }
                                if (afterM == 'P') {
                                    operation = new TextMember47();
                                    token.Append(afterM);
                                    break;
                                }
                                stream.Seek(-1L, SeekOrigin.Current);
                            } else {
                                if (PdfValueParser.EndsWithCommand(text, "sh")) {
                                    operation = new TextMember52();
                                    break;
                                }
                                if (PdfValueParser.EndsWithCommand(text, "re")) {
                                    operation = new Rectangle2();
                                    break;
                                }
                                if (PdfValueParser.EndsWithCommand(text, "v")) {
                                    operation = new CurveToV();
                                    break;
                                }
                                if (PdfValueParser.EndsWithCommand(text, "y")) {
                                    operation = new CurveToY();
                                    break;
                                }
                                // d is the dash operator when followed by a blank or at the end of
                                // data; d0 and d1 are separate operators with the digit kept in
                                // the label.
                                if (PdfValueParser.EndsWithCommand(text, "d")) {
                                    if (stream.Position == stream.Length) {
                                        operation = new TextMember43();
                                        break;
                                    }
                                    char afterD = Convert.ToChar(stream.ReadByte());
                                    if (afterD == ' ' || afterD == '\r' || afterD == '\n') {
                                        stream.Seek(-1L, SeekOrigin.Current);
                                        operation = new TextMember43();
                                        break;
                                    }
                                    if (afterD == '0') {
                                        token.Append(afterD);
                                        operation = new TextMember53();
                                        break;
                                    }
                                    if (afterD == '1') {
                                        token.Append(afterD);
                                        operation = new TextMember54();
                                        break;
                                    }
                                    stream.Seek(-1L, SeekOrigin.Current);
                                } else {
                                    if (PdfValueParser.EndsWithCommand(text, "w")) {
                                        operation = new TextMember39();
                                        break;
                                    }
                                    if (PdfValueParser.EndsWithCommand(text, "J")) {
                                        operation = new TextMember40();
                                        break;
                                    }
                                    if (PdfValueParser.EndsWithCommand(text, "j")) {
                                        operation = new TextMember41();
                                        break;
                                    }
                                    if (PdfValueParser.EndsWithCommand(text, "CS")) {
                                        operation = new TextMember16();
                                        break;
                                    }
                                    if (PdfValueParser.EndsWithCommand(text, "re")) {
                                        operation = new Rectangle2();
                                        break;
                                    }
                                    if (PdfValueParser.EndsWithCommand(text, "i")) {
                                        operation = new TextMember45();
                                        break;
                                    }
                                    if (PdfValueParser.EndsWithCommand(text, "ri")) {
                                        operation = new TextMember44();
                                        break;
                                    }
                                    if (PdfValueParser.EndsWithCommand(text, "q")) {
                                        operation = new SaveState2();
                                        break;
                                    }
                                    if (PdfValueParser.EndsWithCommand(text, "Q") || text == "Q") {
                                        operation = new TextMember14();
                                        break;
                                    }
                                    if (PdfValueParser.EndsWithCommand(text, "Do")) {
                                        operation = new TextMember55();
                                        break;
                                    }
                                    if (PdfValueParser.EndsWithCommand(text, "Tc")) {
                                        operation = new TextMember56();
                                        break;
                                    }
                                    if (PdfValueParser.EndsWithCommand(text, "Tf")) {
                                        operation = new TextMember60();
                                        break;
                                    }
                                    if (PdfValueParser.EndsWithCommand(text, "Tr")) {
                                        operation = new TextMember61();
                                        break;
                                    }
                                    if (PdfValueParser.EndsWithCommand(text, "Tw")) {
                                        operation = new TextMember57();
                                        break;
                                    }
                                    if (PdfValueParser.EndsWithCommand(text, "Tz")) {
                                        operation = new TextMember58();
                                        break;
                                    }
                                    if (PdfValueParser.EndsWithCommand(text, "TL")) {
                                        operation = new TextMember59();
                                        break;
                                    }
                                    // A blank after SC or sc ends that operator and is consumed;
                                    // SCN and scn keep the extra letter in the label.
                                    if (PdfValueParser.EndsWithCommand(text, "SC")) {
                                        char afterSC = Convert.ToChar(stream.ReadByte());
                                        if (afterSC == ' ' || afterSC == '\r' || afterSC == '\n') {
                                            operation = new TextMember18();
                                            break;
                                        }
                                        if (afterSC == 'N') {
                                            token.Append('N');
                                            operation = new TextMember19();
                                            break;
                                        }
                                        stream.Seek(-1L, SeekOrigin.Current);
                                    } else if (PdfValueParser.EndsWithCommand(text, "sc")) {
                                        char afterSc = Convert.ToChar(stream.ReadByte());
                                        if (afterSc == ' ' || afterSc == '\r' || afterSc == '\n') {
                                            operation = new TextMember20();
                                            break;
                                        }
                                        if (afterSc == 'n') {
                                            token.Append('n');
                                            operation = new TextMember21();
                                            break;
                                        }
                                        stream.Seek(-1L, SeekOrigin.Current);
                                    } else {
                                        if (PdfValueParser.EndsWithCommand(text, "RG")) {
                                            operation = new TextMember24();
                                            break;
                                        }
                                        if (PdfValueParser.EndsWithCommand(text, "rg")) {
                                            operation = new TextMember25();
                                            break;
                                        }
                                        if (PdfValueParser.EndsWithCommand(text, "K")) {
                                            operation = new TextMember26();
                                            break;
                                        }
                                        if (PdfValueParser.EndsWithCommand(text, "k")) {
                                            operation = new TextMember27();
                                            break;
                                        }
                                        // At the end of data g is returned at once, without the
                                        // whitespace skip and label assignment done below;
                                        // otherwise gs keeps its s and plain g puts the byte back.
                                        if (PdfValueParser.EndsWithCommand(text, "g")) {
                                            current = stream.ReadByte();
                                            if (current == -1) {
                                                operation = new TextMember23();
                                                return operation;
                                            }
                                            char afterGray = Convert.ToChar(current);
                                            if (afterGray == 's') {
                                                operation = new TextMember46();
                                                token.Append(afterGray);
                                            } else {
                                                operation = new TextMember23();
                                                stream.Seek(-1L, SeekOrigin.Current);
                                            }
                                            break;
                                        }
                                        if (PdfValueParser.EndsWithCommand(text, "G")) {
                                            current = stream.ReadByte();
                                            if (current == -1) {
                                                operation = new TextMember22();
                                                break;
                                            }
                                            char afterStrokeGray = Convert.ToChar(current);
                                            if (afterStrokeGray == 'S') {
                                                token.Append(afterStrokeGray);
                                            } else {
                                                operation = new TextMember22();
                                                stream.Seek(-1L, SeekOrigin.Current);
                                            }
                                            break;
                                        }
                                        // Marked-content and compatibility-section operators close
                                        // the outside-text table.
                                        if (PdfValueParser.EndsWithCommand(text, "BMC")) {
                                            operation = new BeginMarkedContent();
                                            break;
                                        }
                                        if (PdfValueParser.EndsWithCommand(text, "BDC")) {
                                            operation = new BeginMarkedContentProperties();
                                            break;
                                        }
                                        if (PdfValueParser.EndsWithCommand(text, "EMC")) {
                                            operation = new TextMember51();
                                            break;
                                        }
                                        if (PdfValueParser.EndsWithCommand(text, "BX")) {
                                            operation = new TextMember69Alt();
                                            break;
                                        }
                                        if (PdfValueParser.EndsWithCommand(text, "EX")) {
                                            operation = new TextMember70Alt();
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                    } else {
                        // Inside a text object the table starts with ET and covers text
                        // positioning, text showing, text state, marked-content and colour
                        // operators; T*, ' and " are matched with plain EndsWith.
                        if (PdfValueParser.EndsWithCommand(text, "ET")) {
                            operation = new EndText();
                            break;
                        }
                        if (PdfValueParser.EndsWithCommand(text, "q")) {
                            operation = new SaveState2();
                            break;
                        }
                        if (PdfValueParser.EndsWithCommand(text, "Q") || text == "Q") {
                            operation = new TextMember14();
                            break;
                        }
                        if (PdfValueParser.EndsWithCommand(text, "Do")) {
                            operation = new TextMember55();
                            break;
                        }
                        if (PdfValueParser.EndsWithCommand(text, "Tm")) {
                            operation = new TextMember65();
                            break;
                        }
                        if (PdfValueParser.EndsWithCommand(text, "Tj")) {
                            operation = new TextMember67();
                            break;
                        }
                        if (PdfValueParser.EndsWithCommand(text, "TJ")) {
                            operation = new TextMember68();
                            break;
                        }
                        if (PdfValueParser.EndsWithCommand(text, "Td")) {
                            operation = new TextMember63();
                            break;
                        }
                        if (PdfValueParser.EndsWithCommand(text, "TD")) {
                            operation = new TextMember64();
                            break;
                        }
                        if (PdfValueParser.EndsWithCommand(text, "Tr")) {
                            operation = new TextMember61();
                            break;
                        }
                        if (PdfValueParser.EndsWithCommand(text, "Tf")) {
                            operation = new TextMember60();
                            break;
                        }
                        if (PdfValueParser.EndsWith(text, "T*")) {
                            operation = new TextMember66();
                            break;
                        }
                        if (PdfValueParser.EndsWithCommand(text, "Tc")) {
                            operation = new TextMember56();
                            break;
                        }
                        if (PdfValueParser.EndsWithCommand(text, "Tw")) {
                            operation = new TextMember57();
                            break;
                        }
                        if (PdfValueParser.EndsWithCommand(text, "Tz")) {
                            operation = new TextMember58();
                            break;
                        }
                        if (PdfValueParser.EndsWithCommand(text, "TL")) {
                            operation = new TextMember59();
                            break;
                        }
                        if (PdfValueParser.EndsWithCommand(text, "Ts")) {
                            operation = new TextMember62();
                            break;
                        }
                        if (PdfValueParser.EndsWithCommand(text, "DP")) {
                            operation = new TextMember48();
                            break;
                        }
                        if (PdfValueParser.EndsWithCommand(text, "MP")) {
                            operation = new TextMember47();
                            break;
                        }
                        if (PdfValueParser.EndsWithCommand(text, "BMC")) {
                            operation = new BeginMarkedContent();
                            break;
                        }
                        if (PdfValueParser.EndsWithCommand(text, "BDC")) {
                            operation = new BeginMarkedContentProperties();
                            break;
                        }
                        if (PdfValueParser.EndsWithCommand(text, "EMC")) {
                            operation = new TextMember51();
                            break;
                        }
                        if (PdfValueParser.EndsWithCommand(text, "SCN")) {
                            operation = new TextMember19();
                            break;
                        }
                        if (PdfValueParser.EndsWithCommand(text, "scn")) {
                            operation = new TextMember21();
                            break;
                        }
                        if (PdfValueParser.EndsWithCommand(text, "w")) {
                            operation = new TextMember39();
                            break;
                        }
                        if (PdfValueParser.EndsWith(text, "'")) {
                            operation = new TextMember69();
                            break;
                        }
                        if (PdfValueParser.EndsWith(text, "\"")) {
                            operation = new TextMember70();
                            break;
                        }
                        // Inside text, c is settled by lookahead just as outside: cm, cs, or the
                        // curve operator with the byte put back.
                        if (PdfValueParser.EndsWithCommand(text, "c")) {
                            char suffix = Convert.ToChar(stream.ReadByte());
                            if (suffix == 'm') {
                                token.Append(suffix);
                                operation = new TextMember15();
                            } else if (suffix == 's') {
                                token.Append(suffix);
                                operation = new TextMember17();
                            } else {
                                stream.Seek(-1L, SeekOrigin.Current);
                                operation = new CurveTo();
                            }
                            break;
                        }
                        if (PdfValueParser.EndsWithCommand(text, "CS")) {
                            operation = new TextMember16();
                            break;
                        }
                        if (PdfValueParser.EndsWithCommand(text, "SC")) {
                            char afterSC = Convert.ToChar(stream.ReadByte());
                            if (afterSC == ' ' || afterSC == '\r' || afterSC == '\n') {
                                operation = new TextMember18();
                                break;
                            }
                            if (afterSC == 'N') {
                                token.Append('N');
                                operation = new TextMember19();
                                break;
                            }
                            stream.Seek(-1L, SeekOrigin.Current);
                        } else if (PdfValueParser.EndsWithCommand(text, "sc")) {
                            char afterSc = Convert.ToChar(stream.ReadByte());
                            if (afterSc == ' ' || afterSc == '\r' || afterSc == '\n') {
                                operation = new TextMember20();
                                break;
                            }
                            if (afterSc == 'n') {
                                token.Append('n');
                                operation = new TextMember21();
                                break;
                            }
                            stream.Seek(-1L, SeekOrigin.Current);
                        } else {
                            if (PdfValueParser.EndsWithCommand(text, "RG")) {
                                operation = new TextMember24();
                                break;
                            }
                            if (PdfValueParser.EndsWithCommand(text, "rg")) {
                                operation = new TextMember25();
                                break;
                            }
                            if (PdfValueParser.EndsWithCommand(text, "K")) {
                                operation = new TextMember26();
                                break;
                            }
                            if (PdfValueParser.EndsWithCommand(text, "k")) {
                                operation = new TextMember27();
                                break;
                            }
                            if (PdfValueParser.EndsWithCommand(text, "g")) {
                                char afterGray = Convert.ToChar(stream.ReadByte());
                                if (afterGray == 's') {
                                    operation = new TextMember46();
                                    token.Append(afterGray);
                                } else {
                                    operation = new TextMember23();
                                    stream.Seek(-1L, SeekOrigin.Current);
                                }
                                break;
                            }
                            if (PdfValueParser.EndsWithCommand(text, "G")) {
                                char afterStrokeGray = Convert.ToChar(stream.ReadByte());
                                if (afterStrokeGray == 'S') {
                                    token.Append(afterStrokeGray);
                                } else {
                                    operation = new TextMember22();
                                    stream.Seek(-1L, SeekOrigin.Current);
                                }
                                break;
                            }
                        }
                    }
                }
                // Each pass that ends without an operator reads the next byte and keeps building
                // the same token.
                current = stream.ReadByte();
            }
        }
        // Spaces, CR and LF after the operator are consumed so the next call, and the stream
        // positions ProcessOperators records, start at the next token.
        if (stream.Position < stream.Length) {
            while (true) {
                byte trailing = (byte)stream.ReadByte();
                if (trailing != 32 && trailing != 13 && trailing != 10) {
                    stream.Seek(-1L, SeekOrigin.Current);
                    break;
                }
            }
        }
        // The label is the whole trimmed token, operands included.
        operation.Label = token.ToString().Trim();
        return operation;
    }

    /// <summary>
    /// Progress notification used by ProgressCallback; AddRun passes the current run count.
    /// </summary>
    public delegate void StreamLookup(double progress);
    /// <summary>
    /// Renders a grouped form XObject for ProcessXObject; it receives the factory, the form
    /// dictionary, its aoyw value, the document and the live parser, and returning null adds no
    /// runs.
    /// </summary>
    public delegate TextRun2[] AnnotationCallback(AnnotationFactory factory, PdfDictionary2 dictionary, int objectNumber, ref PdfDocument3 document, ContentStreamTextParser parser);
}
