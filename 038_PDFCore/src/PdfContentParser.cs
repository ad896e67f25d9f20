/*
 * Turns a PDF page's content streams into an ordered list of TextRun objects for text, vector
 * graphics, images and form XObjects. ParsePage leads to ParsePageContent, which joins the page's
 * decoded streams with ReadContentStreams, loads fonts, XObjects and colour-space names from the
 * page's own or inherited resources, builds an AppearanceContext and hands everything to
 * ParseOperations. ParseOperations pulls one operator at a time from ReadOperation, which reads
 * raw bytes, normalises strings and names, and picks the operator by the ending of the collected
 * text. The two methods share the inTextObject, inlineImage and inlineImagePending fields. Form
 * XObjects are parsed recursively through ProcessXObject, activeForms stops a form from
 * re-entering itself, and each run records which stream object and byte range it came from.
 */
using PDFCore;
using PDFCore.Font;
using PDFCore.Rendering;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Text;
using System.Collections;

internal partial class PdfContentParser
{
    /// <summary>
    /// Copied into the context's hqr flag each time ParsePageContent builds a context; nothing else
    /// in this class reads it.
    /// </summary>
    public bool IsDraftMode;
    public double HorizontalZoom = 1;
    public double VerticalZoom = 1;
    /// <summary>
    /// When true, a form XObject with a /Group entry goes to the FormXObjectHandler instead of
    /// being parsed in place; when false, ProcessXObject parses every form itself.
    /// </summary>
    public bool ProcessTransparencyGroups = true;
    /// <summary>
    /// Passed to every PdfFont and AppearanceContext built here.
    /// </summary>
    private string fontDirectory;
    /// <summary>
    /// Copied into the context's hrh flag by ParsePageContent.
    /// </summary>
    private bool contentFlag;
    /// <summary>
    /// Set by ReadOperation when it returns BT and cleared by ParseOperations once ET has been
    /// read. It picks which of ReadOperation's two operator tables is tried, so it must stay in
    /// step with the BT/ET loop.
    /// </summary>
    private bool inTextObject;
    /// <summary>
    /// Page-level entries from GetColorSpaceNames, each a resource name followed directly by its
    /// resolved space, e.g. "/CS0/DeviceRGB"; also the fallback for forms that have no resources of
    /// their own.
    /// </summary>
    private List<string> colorSpaceNames;
    /// <summary>
    /// Fonts of the page being parsed, keyed by resource name; a form without its own resources
    /// reuses this dictionary.
    /// </summary>
    private Dictionary<string, PdfFont> fonts;
    /// <summary>
    /// Image and form XObjects of the page, matched by Name when a Do operator is handled.
    /// </summary>
    private List<PdfObject> imageObjects;
    private List<PdfObject> formObjects;
    /// <summary>
    /// Page geometry, scale and offset, passed unchanged into every AppearanceContext; pageWidth,
    /// pageHeight and pageRotation also feed PageRotate for image runs.
    /// </summary>
    private int pageRotation;
    private double pageWidth;
    private double pageHeight;
    private double boxLeft;
    private double boxBottom;
    private double boxRight;
    private double boxTop;
    private double scaleY;
    private double scaleX;
    private double offsetX;
    private double offsetY;
    /// <summary>
    /// Inline image read by ReadOperation at BI, waiting for ParseOperations to emit it on its next
    /// pass while inlineImagePending is true.
    /// </summary>
    private PdfObject inlineImage;
    private bool inlineImagePending;
    internal bool IsGroupContext;
    /// <summary>
    /// The first AppearanceContext this parser builds; a later context whose resources gave no
    /// ExtGState takes its hrj.
    /// </summary>
    internal AppearanceContext RootContext;
    /// <summary>
    /// Copied into the context's hrt flag by ParsePageContent.
    /// </summary>
    internal bool UseOptionalContent;
    /// <summary>
    /// Called by AddRun each time the run list reaches a multiple of 100.
    /// </summary>
    public ProgressCallback OnProgress;
    /// <summary>
    /// Operator types that ParseOperations forwards to the context's hsn outside a text object.
    /// </summary>
    private OperatorSet<OperatorType> graphicsOperators;
    /// <summary>
    /// Copied into the context's hru flag by ParsePageContent.
    /// </summary>
    internal bool IsFormContent;
    /// <summary>
    /// Counts inline images over the parser's lifetime, so the generated names stay distinct across
    /// pages and forms parsed by the same instance.
    /// </summary>
    private int inlineImageCount;
    /// <summary>
    /// Object ids of forms currently being parsed, by either path in ProcessXObject; a form already
    /// in the set is not entered again.
    /// </summary>
    private readonly HashSet<int> activeForms = new HashSet<int>();

    /// <summary>
    /// Receives the current run count from AddRun.
    /// </summary>
    public delegate void ProgressCallback(double count);
    /// <summary>
    /// Called by ProcessXObject for forms with /Group when ProcessTransparencyGroups is true; it
    /// gets this parser, the form's dictionary and id, and the calling context, and a null result
    /// adds no runs.
    /// </summary>
    public delegate TextRun[] FormXObjectHandler(PdfContentParser parser, PdfDictionary dictionary, int objectNumber, ref PdfDocument document, AppearanceContext context);

    /// <summary>
    /// Null until ParsePageContent has run; afterwards it holds the LoadFonts result, which is
    /// itself null when the page has no resources.
    /// </summary>
    public Dictionary<string, PdfFont> Fonts
    {
        get { return fonts; }
    }

    /// <summary>
    /// Stores the geometry and transform values that ParsePageContent and ProcessXObject pass into
    /// every AppearanceContext, then fills graphicsOperators. No parsing happens here. A parser
    /// instance holds per-page state, so reusing it for another page replaces fonts and the
    /// resource lists on the next ParsePageContent call but keeps RootContext once it has been set.
    /// </summary>
    public PdfContentParser(string fontDirectory, bool contentFlag, int pageRotation, double pageWidth, double pageHeight, double scaleX, double boxLeft, double boxBottom, double boxRight, double boxTop, double offsetX, double offsetY, double scaleY, bool isFormContent = false)
    {
        this.scaleY = scaleY;
        this.scaleX = scaleX;
        this.offsetX = offsetX;
        this.offsetY = offsetY;
        this.boxLeft = boxLeft;
        this.boxBottom = boxBottom;
        this.boxRight = boxRight;
        this.boxTop = boxTop;
        this.pageRotation = pageRotation;
        this.pageWidth = pageWidth;
        this.pageHeight = pageHeight;
        this.contentFlag = contentFlag;
        this.fontDirectory = fontDirectory;
        IsFormContent = isFormContent;
        // Operators in this set go straight to the context in ParseOperations; any other operator
        // without a dedicated branch there is read and skipped.
        graphicsOperators = new OperatorSet<OperatorType>();
        graphicsOperators.Add(OperatorType.LineTo);
        graphicsOperators.Add(OperatorType.MoveTo);
        graphicsOperators.Add(OperatorType.ConcatMatrix);
        graphicsOperators.Add(OperatorType.SaveState);
        graphicsOperators.Add(OperatorType.RestoreState);
        graphicsOperators.Add(OperatorType.SetMiterLimit);
        graphicsOperators.Add(OperatorType.SetTextRenderMode);
        graphicsOperators.Add(OperatorType.SetHorizontalScaling);
        graphicsOperators.Add(OperatorType.SetFillColor);
        graphicsOperators.Add(OperatorType.SetFillColorN);
        graphicsOperators.Add(OperatorType.SetStrokeColor);
        graphicsOperators.Add(OperatorType.SetStrokeColorN);
        graphicsOperators.Add(OperatorType.SetFillRgb);
        graphicsOperators.Add(OperatorType.SetStrokeRgb);
        graphicsOperators.Add(OperatorType.SetFillGray);
        graphicsOperators.Add(OperatorType.SetStrokeGray);
        graphicsOperators.Add(OperatorType.SetFillCmyk);
        graphicsOperators.Add(OperatorType.SetStrokeCmyk);
        graphicsOperators.Add(OperatorType.SetLineWidth);
        graphicsOperators.Add(OperatorType.SetGraphicsState);
        graphicsOperators.Add(OperatorType.SetDash);
        graphicsOperators.Add(OperatorType.SetLineJoin);
        graphicsOperators.Add(OperatorType.SetLineCap);
        graphicsOperators.Add(OperatorType.Rectangle);
        graphicsOperators.Add(OperatorType.CurveTo);
        graphicsOperators.Add(OperatorType.CurveToV);
        graphicsOperators.Add(OperatorType.CurveToY);
        graphicsOperators.Add(OperatorType.Fill);
        graphicsOperators.Add(OperatorType.FillEvenOdd);
        graphicsOperators.Add(OperatorType.FillStroke);
        graphicsOperators.Add(OperatorType.CloseStroke);
        graphicsOperators.Add(OperatorType.Stroke);
        graphicsOperators.Add(OperatorType.ClosePath);
        graphicsOperators.Add(OperatorType.Clip);
        graphicsOperators.Add(OperatorType.EndPath);
        graphicsOperators.Add(OperatorType.CloseFillStroke);
        graphicsOperators.Add(OperatorType.CloseFillStrokeEvenOdd);
        graphicsOperators.Add(OperatorType.FillStroke);
        graphicsOperators.Add(OperatorType.FillStrokeEvenOdd);
        graphicsOperators.Add(OperatorType.ClipEvenOdd);
        graphicsOperators.Add(OperatorType.SetFlatness);
        graphicsOperators.Add(OperatorType.SetRenderingIntent);
        graphicsOperators.Add(OperatorType.SetGlyphWidth);
        graphicsOperators.Add(OperatorType.SetGlyphWidthAndBounds);
        graphicsOperators.Add(OperatorType.PaintShading);
        graphicsOperators.Add(OperatorType.SetFont);
        graphicsOperators.Add(OperatorType.SetWordSpacing);
    }

    /// <summary>
    /// Finds the resource dictionary of a page or form and returns its form and image XObjects in
    /// two new lists, which are empty, never null, when nothing is found. Resources come from the
    /// dictionary's own /Resources when present; otherwise the /Parent chain is climbed. If the own
    /// entry exists but is neither inline nor a parsable reference, parents are not consulted and
    /// both lists stay empty.
    /// </summary>
    public static void CollectResourceObjects(ref PdfDictionary dictionary, ref PdfDocument document, out List<PdfObject> forms, out List<PdfObject> images)
    {
        forms = new List<PdfObject>();
        images = new List<PdfObject>();
        PdfDictionary resources = null;
        // An own /Resources entry wins. Text starting with '<' is an inline dictionary; anything
        // else is tried as an indirect reference.
        if (dictionary["/Resources"] != null)
        {
            string value = dictionary["/Resources"];
            if (PdfUtil.StartsWith(value, '<'))
            {
                resources = new PdfDictionary(dictionary["/Resources"]);
            }
            else
            {
                int objectNumber = -1;
                if (PdfUtil.TryParseReference(value, out objectNumber))
                {
                    resources = document.GetDictionary(objectNumber);
                }
            }
        }
        else if (dictionary["/Parent"] != null)
        {
            string parent = dictionary["/Parent"];
            // Walks upward one /Parent at a time: the first ancestor with /Resources wins, and an
            // ancestor without /Parent ends the walk with resources still null. Here the reference
            // is read with ParseReference rather than TryParseReference.
            while (true)
            {
                PdfDictionary parentDictionary = ResolveDictionary(parent, ref document);
                if (parentDictionary["/Resources"] != null)
                {
                    string value = parentDictionary["/Resources"];
                    if (PdfUtil.StartsWith(value, '<'))
                    {
                        resources = new PdfDictionary(parentDictionary["/Resources"]);
                        break;
                    }
                    int objectNumber = PdfUtil.ParseReference(value);
                    resources = document.GetDictionary(objectNumber);
                    break;
                }
                if (parentDictionary["/Parent"] == null)
                {
                    break;
                }
                parent = parentDictionary["/Parent"];
            }
        }
        // No resources, or resources without /XObject, leave forms and images as the empty lists
        // created above.
        if (resources == null || resources["/XObject"] == null)
        {
            return;
        }
        string xobjects = resources["/XObject"];
        PdfDictionary xobjectDictionary;
        if (PdfUtil.StartsWith(xobjects, '<'))
        {
            xobjectDictionary = new PdfDictionary(xobjects);
        }
        else
        {
            int objectNumber = PdfUtil.ParseReference(xobjects);
            xobjectDictionary = document.GetDictionary(objectNumber);
        }
        // -1 excludes nothing at the top level; only the mask recursion passes a real object
        // number.
        CollectXObjects(ref document, xobjectDictionary, ref forms, ref images, -1);
    }

    /// <summary>
    /// Sorts each name-to-reference entry of an XObject dictionary into forms (target dictionary
    /// has arxo set) or images (arxp set). The fetched PdfObject is named with PdfUtil.gwk of the
    /// key, so ProcessXObject can match it against a Do operand. Entries whose dictionary cannot be
    /// fetched, or that have neither flag, are skipped. excludedObject lets the mask recursion skip
    /// the image that owns the mask.
    /// </summary>
    private static void CollectXObjects(ref PdfDocument document, PdfDictionary xobjects, ref List<PdfObject> forms, ref List<PdfObject> images, int excludedObject)
    {
        foreach (DictionaryEntry entry in xobjects)
        {
            int objectNumber = PdfUtil.ParseReference((string)entry.Value);
            string name = PdfUtil.gwk((string)entry.Key);
            if (excludedObject > -1 && excludedObject == objectNumber)
            {
                continue;
            }
            PdfDictionary xobject = document.GetDictionary(objectNumber);
            if (xobject == null)
            {
                continue;
            }
            // arxo is tested first, so a dictionary with both flags is added only as a form.
            if (xobject.arxo)
            {
                PdfObject form = document.ggl(objectNumber);
                form.Name = name;
                forms.Add(form);
                continue;
            }
            if (!xobject.arxp)
            {
                continue;
            }
            PdfObject image = document.ggl(objectNumber);
            image.Name = name;
            images.Add(image);
            // An image with an indirect /Mask gets its mask collected too. The reference is
            // wrapped in a one-entry dictionary and fed back into this method with the image's own
            // number excluded, so a mask pointing back at the image does not add it again. Only
            // that one level is excluded, and a /Mask that is not an indirect reference is ignored
            // here.
            if (xobject["/Mask"] != null && PdfUtil.IsIndirectReference(xobject["/Mask"]))
            {
                var mask = new PdfDictionary("<</Mask " + xobject["/Mask"] + ">>");
                CollectXObjects(ref document, mask, ref forms, ref images, objectNumber);
            }
        }
    }

    /// <summary>
    /// Parses an "n g R" reference and fetches the dictionary of object n; used for each step of
    /// the /Parent walks.
    /// </summary>
    private static PdfDictionary ResolveDictionary(string reference, ref PdfDocument document)
    {
        int objectNumber = PdfUtil.ParseReference(reference);
        return document.GetDictionary(objectNumber);
    }

    /// <summary>
    /// Builds one string per /ColorSpace resource entry: the resource name followed by its resolved
    /// colour space, which ParseOperations later finds by prefix when a cs or CS operator names the
    /// resource. Resources are located as in CollectResourceObjects. It returns null when no
    /// resources are found and an empty list when the resources lack /ColorSpace; ProcessXObject
    /// falls back to the page list only on null.
    /// </summary>
    public static List<string> GetColorSpaceNames(PdfDictionary dictionary, PdfDocument document)
    {
        var result = new List<string>();
        PdfDictionary resources = null;
        if (dictionary["/Resources"] != null)
        {
            string value = dictionary["/Resources"];
            if (PdfUtil.StartsWith(value, '<'))
            {
                resources = new PdfDictionary(value);
            }
            else
            {
                int objectNumber = -1;
                if (PdfUtil.TryParseReference(value, out objectNumber))
                {
                    resources = document.GetDictionary(objectNumber);
                }
            }
        }
        else if (dictionary["/Parent"] != null)
        {
            string parent = dictionary["/Parent"];
            while (true)
            {
                PdfDictionary parentDictionary = ResolveDictionary(parent, ref document);
                if (parentDictionary["/Resources"] != null)
                {
                    string value = parentDictionary["/Resources"];
                    if (PdfUtil.StartsWith(value, '<'))
                    {
                        resources = new PdfDictionary(value);
                        break;
                    }
                    int objectNumber = PdfUtil.ParseReference(value);
                    resources = document.GetDictionary(objectNumber);
                    break;
                }
                if (parentDictionary["/Parent"] == null)
                {
                    break;
                }
                parent = parentDictionary["/Parent"];
            }
        }
        if (resources == null)
        {
            return null;
        }
        if (resources["/ColorSpace"] == null)
        {
            return result;
        }
        PdfDictionary colorSpaces;
        string colorSpaceValue = resources["/ColorSpace"];
        if (PdfUtil.StartsWith(colorSpaceValue, '<'))
        {
            colorSpaces = new PdfDictionary(resources["/ColorSpace"]);
        }
        else
        {
            int objectNumber = PdfUtil.ParseReference(colorSpaceValue);
            colorSpaces = document.GetDictionary(objectNumber);
        }
        foreach (DictionaryEntry entry in colorSpaces)
        {
            string definition = (string)entry.Value;
            string space = "";
            string name = (string)entry.Key;
            string[] parts = definition.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            // A definition of exactly three tokens ending in R, e.g. "8 0 R", is an indirect
            // object: document.gid supplies its colour space text, and when that is empty the
            // object's own /ColorSpace key is used instead.
            if (parts.Length == 3 && parts[2] == "R")
            {
                int objectNumber = PdfUtil.ParseInt(parts[0]);
                PdfDictionary objectDictionary = null;
                space = document.gid(objectNumber, out objectDictionary);
                if ((space == null || space.Length == 0) && objectDictionary.ContainsKey("/ColorSpace"))
                {
                    space = objectDictionary["/ColorSpace"];
                }
            }
            else if (parts[0] == "[/ICCBased" && parts.Length >= 4 && parts[3][0] == 'R')
            {
                // For an inline array such as "[/ICCBased 12 0 R]" the split gives "[/ICCBased",
                // "12", "0" and "R]", so parts[1] is the stream number and parts[3] starts with R;
                // that stream's dictionary goes to PdfUtil.resolveICCColorSpace.
                int objectNumber = PdfUtil.ParseInt(parts[1]);
                space = PdfUtil.resolveICCColorSpace(document.ggl(objectNumber).Dictionary);
            }
            else if (parts[0] == "[/Indexed")
            {
                // Indexed arrays are kept whole, base space and lookup included.
                space = definition;
            }
            else
            {
                // Any other definition, such as a bare device name, is stood for by the resource
                // key itself, so ghf below is asked to resolve the key.
                space = (string)entry.Key;
            }
            // The chosen space is wrapped as <</ColorSpace ...>> in an unnumbered PdfObject for
            // document.ghf. Its result is used unless it is empty or the space starts with /Sep;
            // then the bracket-stripped space text is kept.
            var wrapper = new PdfDictionary("<</ColorSpace " + space + ">>");
            var wrapperObject = new PdfObject(0, 0, wrapper, null);
            string resolved = document.ghf(ref wrapperObject);
            space = PdfUtil.StripSquareBrackets(space);
            if (PdfUtil.StartsWith(space, "/Sep") || resolved.Length == 0)
            {
                resolved = space;
            }
            // The entry is the key plus the resolved space, e.g. key "/CS0" resolving to
            // "/DeviceRGB" gives "/CS0/DeviceRGB". When resolution returns the key unchanged, the
            // raw definition is appended instead, and that case is dropped entirely when the key
            // is "/CSpg" or "/CSp".
            if (name != resolved || (resolved != "/CSpg" && resolved != "/CSp"))
            {
                if (name == resolved)
                {
                    name += definition;
                }
                else
                {
                    name += resolved;
                }
                result.Add(name);
            }
        }
        return result;
    }

    /// <summary>
    /// Loads every font of the resolved /Font dictionary into a map keyed by the name from
    /// PdfUtil.gwk, then, when document.aryc is set, checks the loaded fonts. Resources are found
    /// as in CollectResourceObjects; null is returned when none exist and an empty map when they
    /// have no /Font. Fonts reached by reference are shared through the document.arxz cache, so one
    /// PdfFont can serve several pages and forms.
    /// </summary>
    public static Dictionary<string, PdfFont> LoadFonts(PdfDictionary dictionary, ref PdfDocument document, string fontDirectory)
    {
        var fonts = new Dictionary<string, PdfFont>();
        PdfDictionary resources = null;
        if (dictionary["/Resources"] != null)
        {
            string value = dictionary["/Resources"];
            if (PdfUtil.StartsWith(value, '<'))
            {
                resources = new PdfDictionary(value);
            }
            else
            {
                int objectNumber = -1;
                if (PdfUtil.TryParseReference(value, out objectNumber))
                {
                    resources = document.GetDictionary(objectNumber);
                }
            }
        }
        else if (dictionary["/Parent"] != null)
        {
            string parent = dictionary["/Parent"];
            while (true)
            {
                PdfDictionary parentDictionary = ResolveDictionary(parent, ref document);
                if (parentDictionary["/Resources"] != null)
                {
                    string value = parentDictionary["/Resources"];
                    if (PdfUtil.StartsWith(value, '<'))
                    {
                        resources = new PdfDictionary(value);
                        break;
                    }
                    int objectNumber = PdfUtil.ParseReference(value);
                    resources = document.GetDictionary(objectNumber);
                    break;
                }
                if (parentDictionary["/Parent"] == null)
                {
                    break;
                }
                parent = parentDictionary["/Parent"];
            }
        }
        if (resources == null)
        {
            return null;
        }
        if (resources["/Font"] != null)
        {
            PdfDictionary fontDictionary;
            string fontValue = resources["/Font"];
            if (PdfUtil.StartsWith(fontValue, '<'))
            {
                fontDictionary = new PdfDictionary(resources["/Font"]);
            }
            else
            {
                int objectNumber = PdfUtil.ParseReference(fontValue);
                fontDictionary = document.GetDictionary(objectNumber);
            }
            foreach (DictionaryEntry entry in fontDictionary)
            {
                string name = PdfUtil.gwk((string)entry.Key);
                // A font dictionary written inline gets a PdfFont built on an unnumbered
                // PdfObject; it is not cached, so every call builds a new one.
                if (PdfUtil.StartsWith((string)entry.Value, "<<") && PdfUtil.EndsWith((string)entry.Value, ">>"))
                {
                    var inlineFont = new PdfFont(new PdfObject(0, 0, new PdfDictionary((string)entry.Value), null), document, fontDirectory)
                    {
                        Name = name
                    };
                    fonts.Add(name, inlineFont);
                    continue;
                }
                ObjectReference reference;
                // Entries that are neither inline dictionaries nor references PdfUtil.gsm can
                // parse are skipped without error.
                if (PdfUtil.gsm((string)entry.Value, out reference))
                {
                    PdfFont font;
                    // A cached PdfFont is reused as is and keeps the Name it got when first
                    // loaded, even if this resource dictionary calls it something else. A cached
                    // object that is not a PdfFont is wrapped in a new, unnamed PdfFont that is
                    // not written back to the cache.
                    if (document.arxz.ContainsKey(reference))
                    {
                        PdfObject cached = document.arxz[reference];
                        font = cached as PdfFont ?? new PdfFont(cached, document, fontDirectory);
                    }
                    else
                    {
                        // References with gjt 0 and objects that cannot be fetched are skipped, so
                        // the map can hold fewer fonts than the resource dictionary lists.
                        if (reference.gjt == 0)
                        {
                            continue;
                        }
                        PdfObject fontObject = document.ggm(reference);
                        if (fontObject == null)
                        {
                            continue;
                        }
                        font = new PdfFont(fontObject, document, fontDirectory)
                        {
                            Name = name
                        };
                        document.arxz.Add(reference, font);
                    }
                    fonts.Add(name, font);
                }
            }
        }
        // Each loaded font is checked against the conditions below; every condition met clears
        // document.aryd and passes its own ParseMessages text to document.gei, so one font can add
        // several messages.
        if (document.aryc)
        {
            foreach (var font in fonts.Values)
            {
                // Flags a CIDFontType2 font, on the font itself or on its descendant, whose
                // dictionary has no /CIDToGIDMap.
                if ((font.Type == FontType.CIDFontType2 && !font.Dictionary.Contains("/CIDToGIDMap")) || (font.DescendantFont != null && font.DescendantFont.Type == FontType.CIDFontType2 && !font.DescendantFont.Dictionary.Contains("/CIDToGIDMap")))
                {
                    document.aryd = false;
                    document.gei(ParseMessages.gql);
                }
                if (font.Type == FontType.CIDFontType0 || font.Type == FontType.CIDFontType2 || (font.DescendantFont != null && (font.DescendantFont.Type == FontType.CIDFontType0 || font.DescendantFont.Type == FontType.CIDFontType2)))
                {
                    // With no igk stream, a CID font passes only when its /Encoding is /Identity-H
                    // or /Identity-V.
                    if (font.igk == null)
                    {
                        if (font.Dictionary["/Encoding"] != "/Identity-H" && font.Dictionary["/Encoding"] != "/Identity-V")
                        {
                            document.aryd = false;
                            document.gei(ParseMessages.gqm);
                        }
                    }
                    else if (font.ifo.Contains("/WMode"))
                    {
                        string writingMode = font.ifo["/WMode"];
                        // The igk stream is decoded and scanned line by line; a line such as
                        // "/WMode 1 def" yields "1" as its second space-separated token, and any
                        // such value differing from the ifo /WMode string is reported.
                        string[] lines = Encoding.ASCII.GetString(StreamDecoder.gqs(font.igk, document)).Split('\n');
                        for (int index = 0; index < lines.Length; index++)
                        {
                            if (lines[index].Contains("/WMode"))
                            {
                                string[] parts = lines[index].Trim().Split(' ');
                                if (writingMode != parts[1])
                                {
                                    document.aryd = false;
                                    document.gei(ParseMessages.gqn);
                                }
                            }
                        }
                    }
                }
                if (font.Type == FontType.Type0 || font.Type == FontType.CIDFontType0 || font.Type == FontType.CIDFontType2)
                {
                    if (font.Data == null)
                    {
                        if (font.DescendantFont == null || font.DescendantFont.Data == null)
                        {
                            // Reached only when neither the font nor its descendant carries Data.
                            // Because && binds tighter than ||, it fires when ashc is null or has
                            // none of /FontFile, /FontFile2 and /FontFile3; the message names the
                            // font by ashc's /FontName when present, otherwise by asgu.
                            if (font.ashc == null || !font.ashc.Contains("/FontFile") && !font.ashc.Contains("/FontFile2") && !font.ashc.Contains("/FontFile3"))
                            {
                                document.aryd = false;
                                string fontName;
                                if (font.ashc != null && font.ashc.Contains("/FontName"))
                                {
                                    fontName = font.ashc["/FontName"];
                                }
                                else
                                {
                                    fontName = font.asgu;
                                }
                                document.gei(string.Format(ParseMessages.gqo, fontName));
                            }
                        }
                    }
                }
                // A Type1 font whose ashc exists but lacks /CharSet is reported; a Type1 font with
                // no ashc is not.
                if (font.Type == FontType.Type1 && font.ashc != null && !font.ashc.Contains("/CharSet"))
                {
                    document.aryd = false;
                    document.gei(ParseMessages.gqp);
                }
            }
        }
        return fonts;
    }

    /// <summary>
    /// Decodes every stream named by the page's /Contents and appends them into one MemoryStream,
    /// rewound to the start. Each stream with data adds a CellLayout of object id, start and end
    /// offset in the joined stream, read back later as Column, Row and Span. Streams of 120 and 80
    /// decoded bytes in objects 7 and 9 give (7,0,120) and (9,120,200). No /Contents gives an empty
    /// stream and no ranges.
    /// </summary>
    private MemoryStream ReadContentStreams(PdfDictionary page, ref PdfDocument document, ref List<CellLayout> ranges)
    {
        var stream = new MemoryStream();
        string contents = page["/Contents"];
        if (contents != null)
        {
            PdfObject contentObject = null;
            // A single reference is turned into array text. An object without a dictionary is
            // itself a bare array, so its bytes are read as text with whitespace runs collapsed;
            // an /ObjectAsArray entry supplies the array directly; otherwise the reference alone
            // is wrapped in brackets.
            if (!PdfUtil.StartsWith(contents, '['))
            {
                int objectNumber = PdfUtil.ParseReference(contents);
                contentObject = document.ggl(objectNumber);
                if (contentObject.Dictionary == null)
                {
                    contents = PdfUtil.BytestoString(contentObject.Data);
                    contents = PdfUtil.ShrinkContinuousSpacesAndNewLines(contents).Trim();
                }
                else if (contentObject.Dictionary["/ObjectAsArray"] != null)
                {
                    contents = contentObject.Dictionary["/ObjectAsArray"];
                }
                else
                {
                    contents = "[" + contents + "]";
                }
            }
            foreach (PdfObjectRef reference in PdfUtil.CreatePDFObjectReferencesArrayFromString(contents, document))
            {
                PdfObject part;
                // The object fetched above is reused when the array refers to it, rather than
                // fetched a second time.
                if (contentObject != null && contentObject.Id == reference.gir.gjt)
                {
                    part = contentObject;
                }
                else
                {
                    part = document.ggl(reference.gir.gjt);
                }
                // Streams with no bytes are skipped and get no range, so ranges cover only data
                // actually written; offsets are cast to int.
                if (part.Data != null && part.Data.Length > 0)
                {
                    byte[] data = StreamDecoder.gqs(part, document);
                    var range = new CellLayout(part.Id, (int)stream.Length, (int)(stream.Length + data.Length));
                    ranges.Add(range);
                    stream.Write(data, 0, data.Length);
                }
            }
        }
        // Rewinding is required because ParseOperations reads from the current position.
        stream.Seek(0, SeekOrigin.Begin);
        return stream;
    }

    /// <summary>
    /// Entry point for a page or form with no initial clip or colours; all work happens in
    /// ParsePageContent.
    /// </summary>
    public List<TextRun> ParsePage(ref PdfDictionary page, ref PdfDocument document, bool detailed, bool topLevel, FormXObjectHandler formHandler, AppearanceContext parentContext = null)
    {
        return ParsePageContent(ref page, ref document, detailed, null, null, null, topLevel, formHandler, parentContext);
    }

    /// <summary>
    /// Loads the page's streams and resources into this parser's fields, builds the
    /// AppearanceContext the operators run against, and returns the runs from ParseOperations.
    /// clip, when given, is applied to the new context through hsj. primaryColor and
    /// secondaryColor, when given, must be System.Drawing.Color values, otherwise the cast throws.
    /// parentContext supplies hrm and hrj before the page's own resources may replace hrj.
    /// </summary>
    public List<TextRun> ParsePageContent(ref PdfDictionary page, ref PdfDocument document, bool detailed, ClipPath clip, object primaryColor, object secondaryColor, bool topLevel, FormXObjectHandler formHandler, AppearanceContext parentContext = null)
    {
        // Streams are read first; fonts, XObjects and colour spaces then go into the fields that
        // ParseOperations and ProcessXObject later fall back on.
        List<CellLayout> ranges = new List<CellLayout>();
        MemoryStream stream = ReadContentStreams(page, ref document, ref ranges);
        fonts = LoadFonts(page, ref document, fontDirectory);
        CollectResourceObjects(ref page, ref document, out formObjects, out imageObjects);
        colorSpaceNames = GetColorSpaceNames(page, document);
        var context = new AppearanceContext(ref document, fontDirectory, fonts, pageRotation, pageWidth, pageHeight, scaleX, scaleY, boxLeft, boxBottom, boxRight, boxTop, offsetX, offsetY, detailed)
        {
            hqr = IsDraftMode,
            hrt = UseOptionalContent,
            hru = IsFormContent,
            hrh = contentFlag
        };
        if (clip != null)
        {
            context.hsj(clip);
        }
        // hrm and hrj are taken from the parent context by plain assignment, not through hol as
        // ProcessXObject does.
        if (parentContext != null)
        {
            context.hrm = parentContext.hrm;
            context.hrj = parentContext.hrj;
        }
        if (page["/Resources"] != null)
        {
            string value = page["/Resources"];
            PdfDictionary resources = null;
            int objectNumber = 0;
            // /Resources counts as a reference when splitting on spaces and newlines yields
            // exactly three tokens whose first is an integer, as in "12 0 R"; an inline dictionary
            // such as "<</Font 5 0 R>>" splits into four or more tokens and is parsed directly.
            if (value.Split(new[] { ' ', '\n' }).Length == 3 && PdfUtil.TryParseInt(value.Split(new[] { ' ', '\n' })[0], ref objectNumber))
            {
                resources = document.GetDictionary(objectNumber);
            }
            else
            {
                resources = new PdfDictionary(page["/Resources"]);
            }
            // Only /ExtGState, /Pattern and /Shading are put on the context here; fonts, XObjects
            // and colour spaces came from their own lookups above.
            if (resources["/ExtGState"] != null)
            {
                context.hrj = PdfUtil.GetResourceDictionary(resources["/ExtGState"], ref document);
            }
            if (resources["/Pattern"] != null)
            {
                context.hrl = PdfUtil.GetResourceDictionary(resources["/Pattern"], ref document);
            }
            if (resources["/Shading"] != null)
            {
                context.hrk = PdfUtil.GetResourceDictionary(resources["/Shading"], ref document);
            }
        }
        else if (page["/Parent"] != null)
        {
            // Without its own /Resources, only the direct parent is read here, whereas the lookups
            // above climb the whole /Parent chain. ParseReference is used, so the entry has to be
            // a valid reference.
            int parentNumber = PdfUtil.ParseReference(page["/Parent"]);
            PdfDictionary parent = document.GetDictionary(parentNumber);
            if (parent["/Resources"] != null)
            {
                string value = parent["/Resources"];
                PdfDictionary resources = null;
                int objectNumber = 0;
                if (value.Split(new[] { ' ', '\n' }).Length == 3 && PdfUtil.TryParseInt(value.Split(new[] { ' ', '\n' })[0], ref objectNumber))
                {
                    resources = document.GetDictionary(objectNumber);
                }
                else
                {
                    resources = new PdfDictionary(parent["/Resources"]);
                }
                if (resources["/ExtGState"] != null)
                {
                    context.hrj = PdfUtil.GetResourceDictionary(resources["/ExtGState"], ref document);
                }
                if (resources["/Pattern"] != null)
                {
                    context.hrl = PdfUtil.GetResourceDictionary(resources["/Pattern"], ref document);
                }
                if (resources["/Shading"] != null)
                {
                    context.hrk = PdfUtil.GetResourceDictionary(resources["/Shading"], ref document);
                }
            }
        }
        // The colours are set on hrm after it was taken from the parent context, so they override
        // the inherited fill and stroke.
        if (secondaryColor != null)
        {
            context.hrm.StrokeColor = (Color)secondaryColor;
        }
        if (primaryColor != null)
        {
            context.hrm.FillColor = (Color)primaryColor;
        }
        // The first context built by this parser becomes RootContext; any later one whose
        // resources gave no ExtGState takes RootContext's hrj.
        if (RootContext != null)
        {
            if (context.hrj == null)
            {
                context.hrj = RootContext.hrj;
            }
        }
        else
        {
            RootContext = context;
        }
        return ParseOperations(ref stream, ref fonts, ref context, ref imageObjects, ref formObjects, ref colorSpaceNames, ref document, detailed, topLevel, formHandler, ranges);
    }

    /// <summary>
    /// Looks up name in an ExtGState table and applies the found dictionary to state. A null table
    /// returns without change; a name with no entry applies an empty dictionary, which changes
    /// nothing either. Values may be inline dictionaries or indirect references, and only the first
    /// matching key is used.
    /// </summary>
    public static void ApplyNamedGraphicsState(ref FieldColors state, ref Hashtable states, ref PdfDocument document, string name)
    {
        if (states == null)
        {
            return;
        }
        PdfDictionary dictionary = new PdfDictionary("<<>>");
        foreach (DictionaryEntry entry in states)
        {
            if (!Equals(entry.Key, name))
            {
                continue;
            }
            if (PdfUtil.StartsWith((string)entry.Value, "<<"))
            {
                dictionary = new PdfDictionary((string)entry.Value);
                break;
            }
            dictionary = document.GetDictionary(PdfUtil.ParseReference((string)entry.Value));
            break;
        }
        ApplyGraphicsStateDictionary(ref state, ref document, dictionary);
    }

    /// <summary>
    /// Copies each recognised ExtGState key present in dictionary onto state; absent keys leave the
    /// current values, so several dictionaries can be layered by calling this repeatedly.
    /// </summary>
    public static void ApplyGraphicsStateDictionary(ref FieldColors state, ref PdfDocument document, PdfDictionary dictionary)
    {
        // /OP sets both overprint flags unless /op is also present; /op is handled afterwards, so
        // an explicit /op always decides hnm. /OP needs only to start with 't', while /op must
        // start with "true".
        if (dictionary["/OP"] != null)
        {
            state.hnl = PdfUtil.StartsWith(dictionary["/OP"].ToLower(), 't');
            if (dictionary["/op"] == null)
            {
                state.hnm = PdfUtil.StartsWith(dictionary["/OP"].ToLower(), 't');
            }
        }
        if (dictionary["/SMask"] != null)
        {
            state.SoftMask = dictionary["/SMask"];
        }
        if (dictionary["/op"] != null)
        {
            state.hnm = PdfUtil.StartsWith(dictionary["/op"].ToLower(), "true");
        }
        // /OPM, /LC and /LJ are parsed as integers; /CA, /ca, /LW, /SM and /ML as doubles.
        if (dictionary["/OPM"] != null)
        {
            state.hnk = PdfUtil.ParseInt(dictionary["/OPM"]);
        }
        if (dictionary["/CA"] != null)
        {
            state.aser = PdfUtil.ParseDouble(dictionary["/CA"]);
        }
        if (dictionary["/ca"] != null)
        {
            state.ases = PdfUtil.ParseDouble(dictionary["/ca"]);
        }
        if (dictionary["/LW"] != null)
        {
            state.LineWidth = PdfUtil.ParseDouble(dictionary["/LW"]);
        }
        if (dictionary["/LC"] != null)
        {
            state.hnt = PdfUtil.ParseInt(dictionary["/LC"]);
        }
        if (dictionary["/SA"] != null)
        {
            state.hnw = PdfUtil.StartsWith(dictionary["/SA"].ToLower(), "true");
        }
        if (dictionary["/SM"] != null)
        {
            state.hny = PdfUtil.ParseDouble(dictionary["/SM"]);
        }
        if (dictionary["/TR"] != null)
        {
            state.hnx = dictionary["/TR"];
        }
        // /TR2 is read after /TR, so when both appear the /TR2 value is the one kept in hnx.
        if (dictionary["/TR2"] != null)
        {
            state.hnx = dictionary["/TR2"];
        }
        if (dictionary["/LJ"] != null)
        {
            state.hnu = PdfUtil.ParseInt(dictionary["/LJ"]);
        }
        if (dictionary["/ML"] != null)
        {
            state.hnr = PdfUtil.ParseDouble(dictionary["/ML"]);
        }
        // The dash entry "[array phase]" is split into numbers with the phase stored last.
        // Example: "[[3 2] 5]" strips to "[3 2] 5", the phase is "5", the inner array becomes "3
        // 2", and hns ends up {3, 2, 5}. A zero length is stored as 1, so "[[0 2] 0]" gives {1, 2,
        // 0}.
        if (dictionary["/D"] != null)
        {
            string dash = dictionary["/D"];
            dash = dash.Substring(1, dash.Length - 2).Trim();
            double phase =
                PdfUtil.ParseDouble(dash.Substring(dash.IndexOf("]", StringComparison.Ordinal) + 1).Trim());
            dash = dash.Substring(1, dash.IndexOf("]", StringComparison.Ordinal) - 1).Trim();
            string[] parts = dash.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            state.hns = new float[parts.Length + 1];
            for (int index = 0; index < parts.Length; index++)
            {
                if (parts[index] == "0")
                {
                    parts[index] = "1";
                }
                state.hns[index] = PdfUtil.ParseDouble(parts[index]);
            }
            state.hns[parts.Length] = (float)phase;
        }
        // The name without its slash is parsed as a PDFBlendModes member, e.g. "/Multiply" becomes
        // Multiply. Any value Enum.Parse rejects, including a name with no matching member, falls
        // back to Normal.
        if (dictionary["/BM"] != null)
        {
            try
            {
                state.aset = (PDFBlendModes)Enum.Parse(typeof(PDFBlendModes), dictionary["/BM"].Substring(1));
            }
            catch (Exception)
            {
                state.aset = PDFBlendModes.Normal;
            }
        }
    }

    /// <summary>
    /// Runs the operator loop over one stream and returns its runs in drawing order, each with hvd
    /// set to its position. Operators in graphicsOperators go to context.hsn, colour-space
    /// operators are looked up in colorSpaces, Do goes to ProcessXObject, and BT starts an inner
    /// loop that reads to ET while handling /Span ActualText. ProcessXObject re-enters this method
    /// for form XObjects with the form's own lists.
    /// </summary>
    public List<TextRun> ParseOperations(ref MemoryStream stream, ref Dictionary<string, PdfFont> fonts, ref AppearanceContext context, ref List<PdfObject> images, ref List<PdfObject> forms, ref List<string> colorSpaces, ref PdfDocument document, bool detailed, bool topLevel, FormXObjectHandler formHandler, List<CellLayout> streamRanges)
    {
        var runs = new List<TextRun>();
        bool inMarkedContent = false;
        // start and end bracket the bytes of the operator last read, measured in the stream being
        // parsed; they are copied into each run's asfh entry so the run can be traced back to its
        // source bytes.
        long start = 0;
        long end = 0;
        // An instance of hj makes operation non-null before the first ReadOperation at the bottom
        // of the loop; a null from ReadOperation ends the loop.
        Operation operation = new hj();
        try
        {
            while (operation != null)
            {
                // ReadOperation parks an inline image and sets inlineImagePending; this pass turns
                // it into a run named from document.arxu plus a counter, so the third inline image
                // gets a name ending ".inlineimage3.", then reads on.
                if (inlineImagePending)
                {
                    inlineImagePending = false;
                    inlineImageCount++;
                    var imageRun = new TextRun(context.hsi().Clone(), inlineImage, document.arxu + ".inlineimage" + inlineImageCount + ".", context.hri.iab(), context.hrm.hol());
                    imageRun.hvd = runs.Count;
                    AddRun(runs, imageRun);
                    operation = ReadOperation(ref stream, ref colorSpaces);
                    continue;
                }
                // EMC ends the marked-content sequence and clears context.hrf, which lets start
                // move forward again below.
                if (inMarkedContent && operation.Type == OperatorType.EndMarkedContent)
                {
                    inMarkedContent = false;
                    context.hrf = null;
                }
                // Operations of type MarkPoint and MarkPointProperties skip every branch and go
                // straight to the next read.
                if (operation.Type != OperatorType.MarkPointProperties && operation.Type != OperatorType.MarkPoint)
                {
                    if (operation.Type == OperatorType.BeginMarkedContent || operation.Type == OperatorType.BeginMarkedContentProperties)
                    {
                        inMarkedContent = true;
                    }
                    else if (graphicsOperators.hdt(operation.Type))
                    {
                        // Runs of spaces and newlines are collapsed before hsn parses the
                        // operands.
                        operation.Str = PdfUtil.ShrinkContinuousSpacesAndNewLines(operation.Str).Trim();
                        try
                        {
                            TextRun run = context.hsn(operation, detailed, topLevel);
                            if (run != null)
                            {
                                if (streamRanges != null)
                                {
                                    // The run's source is the first stream range containing start,
                                    // with offsets made relative to that stream. Example: ranges
                                    // (7,0,120) and (9,120,200) with start 150 and end 163 give
                                    // (9,30,43).
                                    for (int index = 0; index < streamRanges.Count; index++)
                                    {
                                        if (start >= streamRanges[index].Row && start < streamRanges[index].Span)
                                        {
                                            run.asfh.Add(new CellLayout(streamRanges[index].Column, (int)start - streamRanges[index].Row, (int)end - streamRanges[index].Row));
                                            break;
                                        }
                                    }
                                }
                                run.hvd = runs.Count;
                                AddRun(runs, run);
                            }
                        }
                        catch (Exception exception)
                        {
                            // document.gip receives the exception text and may clear rethrow to
                            // skip this operator; otherwise the exception propagates and the outer
                            // handler wraps it in a LayoutException.
                            bool rethrow = true;
                            document.gip(exception.ToString(), ref rethrow);
                            if (rethrow)
                            {
                                throw;
                            }
                        }
                    }
                    else if (operation.Type == OperatorType.SetFillColorSpace || operation.Type == OperatorType.SetStrokeColorSpace)
                    {
                        // The resource name runs from the last '/' to the next space, e.g. "/CS0
                        // cs" gives "/CS0". /Pattern is stored as is on the fill side (aseq) or
                        // the stroke side (hnn).
                        string name = operation.Str.Substring(operation.Str.LastIndexOf("/", StringComparison.Ordinal));
                        name = name.Substring(0, name.IndexOf(" ", StringComparison.Ordinal));
                        if (name == "/Pattern")
                        {
                            if (operation.Type == OperatorType.SetFillColorSpace)
                            {
                                context.hrm.aseq = name;
                            }
                            else
                            {
                                context.hrm.hnn = name;
                            }
                        }
                        else
                        {
                            // The first entry starting with the name plus '/' or '[' supplies the
                            // space, and that next character keeps "/CS1" from matching
                            // "/CS10/...". "/CS0/DeviceRGB" yields "/DeviceRGB"; "/CS1[/Indexed
                            // /DeviceRGB 255 5 0 R]" yields the text from the first '/' with the
                            // trailing ']' trimmed. No match leaves the colour space unchanged.
                            foreach (string entry in colorSpaces)
                            {
                                if (entry.StartsWith(name + "/") || entry.StartsWith(name + "["))
                                {
                                    string space = entry.Substring(name.Length);
                                    space = space.Substring(space.IndexOf("/", StringComparison.Ordinal));
                                    space = space.Trim(']');
                                    if (operation.Type == OperatorType.SetFillColorSpace)
                                    {
                                        context.hrm.aseq = space;
                                        break;
                                    }
                                    context.hrm.hnn = space;
                                    break;
                                }
                            }
                        }
                    }
                    else if (operation.Type == OperatorType.PaintXObject)
                    {
                        // Do outside a text object uses the outer start and end for an image run's
                        // source span.
                        ProcessXObject(operation, runs, ref start, ref end, context, images, forms, document, detailed, formHandler, streamRanges);
                    }
                    else if (operation.Type == OperatorType.BeginText)
                    {
                        // BT resets text state through context.hsk, then the inner loop reads
                        // operators until ET or the end of the stream. Text operators are tracked
                        // with their own operationStart and operationEnd, so text runs get the
                        // byte span of exactly the operator that produced them.
                        context.hsk();
                        long operationStart = stream.Position;
                        operation = ReadOperation(ref stream, ref colorSpaces);
                        long operationEnd = stream.Position;
                        if (operation != null && operation.Str != null)
                        {
                            operation.Str = PdfUtil.ShrinkContinuousSpacesAndNewLines(operation.Str).Trim();
                        }
                        string actualText = "";
                        bool hasActualText = false;
                        double tabShift = 0;
                        while (operation != null && operation.Type != OperatorType.EndText)
                        {
                            if (operation.Type == OperatorType.PaintXObject)
                            {
                                ProcessXObject(operation, runs, ref start, ref end, context, images, forms, document, detailed, formHandler, streamRanges);
                            }
                            else if (operation.Type == OperatorType.SetFillColorSpace || operation.Type == OperatorType.SetStrokeColorSpace)
                            {
                                string name = operation.Str.Substring(operation.Str.LastIndexOf("/", StringComparison.Ordinal));
                                name = name.Substring(0, name.IndexOf(" ", StringComparison.Ordinal));
                                if (name == "/Pattern")
                                {
                                    if (operation.Type == OperatorType.SetFillColorSpace)
                                    {
                                        context.hrm.aseq = name;
                                    }
                                    else
                                    {
                                        context.hrm.hnn = name;
                                    }
                                }
                                else
                                {
                                    foreach (string entry in colorSpaces)
                                    {
                                        if (entry.StartsWith(name + "/") || entry.StartsWith(name + "["))
                                        {
                                            // Inside text objects the tail after the name goes
                                            // through PdfUtil.StripSquareBrackets instead of the
                                            // '/' and ']' trimming used outside.
                                            string space = PdfUtil.StripSquareBrackets(entry.Substring(name.Length));
                                            if (operation.Type == OperatorType.SetFillColorSpace)
                                            {
                                                context.hrm.aseq = space;
                                                break;
                                            }
                                            context.hrm.hnn = space;
                                            break;
                                        }
                                    }
                                }
                            }
                            else if (PdfUtil.StartsWith(operation.Str, "/Span"))
                            {
                                // A /Span tag may carry /ActualText, whose decoded text replaces
                                // the text of the next run with the same length. hasActualText
                                // records that such a span was seen, even after actualText has
                                // been used up.
                                int textIndex = operation.Str.IndexOf("/ActualText");
                                if (textIndex > -1)
                                {
                                    hasActualText = true;
                                    // The text after "/ActualText" (11 characters) is either a
                                    // literal string, which ReadOperation has already turned into
                                    // \ddd escapes, or a hex string.
                                    string text = operation.Str.Substring(textIndex + 11);
                                    if (text.IndexOf("(") > -1 && text.IndexOf(")") > 0)
                                    {
                                        text = text.Substring(0, text.IndexOf(")"));
                                        string[] pieces = text.Split('\\');
                                        var builder = new StringBuilder();
                                        // The literal is split on backslashes and the first three
                                        // pieces are skipped. Each remaining three-digit piece is
                                        // an octal code appended as one char, e.g. "101" gives
                                        // 'A'; other three-character pieces are appended as text,
                                        // and pieces of any other length add only their last
                                        // character.
                                        for (int piece = 3; piece < pieces.Length; piece++)
                                        {
                                            if (pieces[piece].Length == 3)
                                            {
                                                if (char.IsDigit(pieces[piece][0]) && char.IsDigit(pieces[piece][1]) && char.IsDigit(pieces[piece][2]))
                                                {
                                                    int code = Convert.ToInt32(pieces[piece], 8);
                                                    builder.Append((char)code);
                                                }
                                                else
                                                {
                                                    builder.Append(pieces[piece]);
                                                }
                                            }
                                            else
                                            {
                                                builder.Append(pieces[piece][pieces[piece].Length - 1]);
                                            }
                                        }
                                        actualText = builder.ToString();
                                    }
                                    else if (text.IndexOf("<") > -1 && text.IndexOf(">") > 0)
                                    {
                                        text = text.Substring(1, text.IndexOf(">") - 1);
                                        // A hex string starting with FEFF is decoded as big-endian
                                        // UTF-16, one starting with FFFE as little-endian; the
                                        // four-digit mark is dropped and decoding stops before the
                                        // first "FFFD", if any. Example: "<FEFF0041>" leaves
                                        // "0041", decoded as "A".
                                        if (text.IndexOf("FEFF", StringComparison.InvariantCultureIgnoreCase) == 0)
                                        {
                                            int stop = text.IndexOf("FFFD", StringComparison.InvariantCultureIgnoreCase);
                                            stop = stop == -1 ? text.Length : stop;
                                            text = text.Substring(4, stop - 4);
                                            byte[] bytes = PdfUtil.HexToBytes(text);
                                            actualText = Encoding.BigEndianUnicode.GetString(bytes);
                                        }
                                        else if (text.IndexOf("FFFE", StringComparison.InvariantCultureIgnoreCase) == 0)
                                        {
                                            int stop = text.IndexOf("FFFD", StringComparison.InvariantCultureIgnoreCase);
                                            stop = stop == -1 ? text.Length : stop;
                                            text = text.Substring(4, stop - 4);
                                            byte[] bytes = PdfUtil.HexToBytes(text);
                                            actualText = Encoding.Unicode.GetString(bytes);
                                        }
                                    }
                                }
                            }
                            else
                            {
                                TextRun run = context.hsn(operation, detailed, false);
                                if (run != null)
                                {
                                    if (streamRanges != null)
                                    {
                                        for (int index = 0; index < streamRanges.Count; index++)
                                        {
                                            if (operationStart >= streamRanges[index].Row && operationStart < streamRanges[index].Span)
                                            {
                                                run.asfh.Add(new CellLayout(streamRanges[index].Column, (int)operationStart - streamRanges[index].Row, (int)operationEnd - streamRanges[index].Row));
                                                break;
                                            }
                                        }
                                    }
                                    // Once a span's text has been used, the next run moves hrq
                                    // back by the summed tabShift, undoing the tab shifts made for
                                    // that span.
                                    if (actualText == "" && hasActualText)
                                    {
                                        hasActualText = false;
                                        context.hrq = context.hrq.hph(-tabShift);
                                        tabShift = 0;
                                    }
                                    // ActualText replaces the run's text only when both have the
                                    // same length. A one-space run standing for a tab instead
                                    // shifts hrq by hzr scaled by HorizontalScaling/100, e.g. hzr
                                    // 12 at scaling 100 shifts by 12, and the shift is summed in
                                    // tabShift.
                                    if (actualText != "" && run.asfj.Length == actualText.Length)
                                    {
                                        if (run.asfj == " " && actualText == "\t")
                                        {
                                            if (run.TextState.hzr != 0)
                                            {
                                                double shift = run.TextState.hzr * run.TextState.HorizontalScaling / 100;
                                                context.hrq = context.hrq.hph(shift);
                                                tabShift += shift;
                                            }
                                        }
                                        else
                                        {
                                            run.asfj = actualText;
                                        }
                                        actualText = "";
                                        run.hvd = runs.Count;
                                    }
                                    else if (actualText != "" && run.asfj.Length > 0)
                                    {
                                        // A length mismatch discards the ActualText and the run
                                        // keeps its own text.
                                        actualText = "";
                                    }
                                    run.hvd = runs.Count;
                                    AddRun(runs, run);
                                }
                            }
                            operationStart = stream.Position;
                            operation = ReadOperation(ref stream, ref colorSpaces);
                            operationEnd = stream.Position;
                            if (operation != null && operation.Str != null)
                            {
                                operation.Str = PdfUtil.ShrinkContinuousNewLines(operation.Str).Trim();
                            }
                        }
                        // ET has been read; clearing inTextObject switches ReadOperation back to
                        // the outer table before the read at the bottom of the loop.
                        inTextObject = false;
                    }
                    else
                    {
                        operation = ReadOperation(ref stream, ref colorSpaces);
                        continue;
                    }
                }
                // start moves only while context.hrf is null; while hrf is set, runs keep the
                // start taken before it was set, so their span reaches back to that point.
                if (context.hrf == null)
                {
                    start = stream.Position;
                }
                operation = ReadOperation(ref stream, ref colorSpaces);
                end = stream.Position;
            }
        }
        catch (FatalParseException)
        {
            // FatalParseException passes through unchanged; any other exception is wrapped with
            // the operator text, message, inner exception and stack trace.
            throw;
        }
        catch (Exception exception)
        {
            throw new LayoutException("Failed during extraction, line value = \"" +
                                      (operation == null ? null : operation.ToString()) +
                                      "\", (" + exception.Message + "|" +
                                      (exception.InnerException != null ? exception.InnerException.ToString() : null) +
                                      ")\r\n" + exception.StackTrace + "\r\n");
        }
        // The stream is closed only when the loop ends normally; an exception leaves it open.
        stream.Close();
        return runs;
    }

    /// <summary>
    /// Handles a Do operator: looks up the named XObject among forms first, then images, and
    /// appends the resulting runs to runs. A form with /Group, when ProcessTransparencyGroups is
    /// set, goes to formHandler; any other form is parsed recursively through ParseOperations in
    /// its own context. An image gives one run, plus another for an indirect /Mask. A name found in
    /// neither list adds nothing.
    /// </summary>
    private void ProcessXObject(Operation operation, List<TextRun> runs, ref long start, ref long end, AppearanceContext context, List<PdfObject> images, List<PdfObject> forms, PdfDocument document, bool detailed, FormXObjectHandler formHandler, List<CellLayout> streamRanges)
    {
        // The operand is everything before the last space and the name starts at its last '/', so
        // "/Im1 Do" gives "/Im1". An operand without a slash gets "/Im" in front, so "5 Do" gives
        // "/Im5".
        string name = operation.Str.Substring(0, operation.Str.LastIndexOf(" ", StringComparison.Ordinal)).Trim();
        int slash = name.LastIndexOf("/", StringComparison.Ordinal);
        if (slash <= -1)
        {
            name = "/Im" + name;
        }
        else
        {
            name = name.Substring(slash);
        }
        bool found = false;
        // Only the first form whose Name matches is processed; the loop breaks after it, whichever
        // branch ran.
        foreach (PdfObject form in forms)
        {
            if (form.Name != name)
            {
                continue;
            }
            if (ProcessTransparencyGroups && form.Dictionary["/Group"] != null)
            {
                // With no formHandler, a group form yields no runs but still counts as found, so
                // no image lookup follows.
                if (formHandler != null)
                {
                    // Colours are taken before the handler runs, so returned runs without a
                    // ColorState get the state current at the Do.
                    FieldColors state = context.hrm.hol();
                    TextRun[] groupRuns = null;
                    // activeForms.Add returns false when this form is already being processed
                    // further up the call chain, so a form that draws itself yields no runs
                    // instead of recursing without end; finally removes the id even if the handler
                    // throws.
                    if (activeForms.Add(form.Id))
                    {
                        try
                        {
                            groupRuns = formHandler(this, form.Dictionary, form.Id, ref document, context);
                        }
                        finally
                        {
                            activeForms.Remove(form.Id);
                        }
                    }
                    if (groupRuns != null)
                    {
                        int order = runs.Count;
                        bool matrixApplied = false;
                        foreach (TextRun run in groupRuns)
                        {
                            if (run.ColorState == null)
                            {
                                run.ColorState = state.hol();
                            }
                            // The form's /Matrix, e.g. "[1 0 0 1 10 20]", becomes "1 0 0 1 10 20
                            // cm" and runs through hsn on the calling context once, before the
                            // first returned run, so it stays in effect there after this Do. A
                            // matrix text of two characters or fewer, such as "[]", is skipped.
                            if (!matrixApplied && form.Dictionary["/Matrix"] != null)
                            {
                                matrixApplied = true;
                                string matrix = form.Dictionary["/Matrix"];
                                if (matrix.Length > 2)
                                {
                                    matrix = matrix.Substring(1, matrix.Length - 2).Trim();
                                    matrix += " cm";
                                    Operation concat = new hy();
                                    concat.Str = matrix;
                                    context.hsn(concat, false, false);
                                }
                            }
                            // Each returned run's StartMatrix is multiplied by the calling
                            // context's current matrix, and orders continue from the current run
                            // count.
                            run.StartMatrix = run.StartMatrix * context.hsi();
                            run.hvd = order;
                            order++;
                            AddRun(runs, run);
                        }
                    }
                }
            }
            else
            {
                // A form without resources gets null from LoadFonts and reuses the page's fonts
                // field, not the fonts passed to the current ParseOperations call.
                Dictionary<string, PdfFont> formFonts = LoadFonts(form.Dictionary, ref document, fontDirectory);
                if (formFonts == null)
                {
                    formFonts = fonts;
                }
                // The form gets a fresh context with the page geometry; hrl is inherited, hrm is
                // taken through hol, and the form's own resources may replace hrj, hrl and hrk
                // below.
                var formContext = new AppearanceContext(ref document, fontDirectory, formFonts, pageRotation, pageWidth, pageHeight, scaleX, scaleY, boxLeft, boxBottom, boxRight, boxTop, offsetX, offsetY, detailed);
                formContext.hrl = context.hrl;
                formContext.hrm = context.hrm.hol();
                if (form.Dictionary["/Resources"] != null)
                {
                    string value = form.Dictionary["/Resources"];
                    PdfDictionary resources = null;
                    int objectNumber = 0;
                    string[] parts = value.Split(' ');
                    // Here /Resources counts as a reference when a split on single spaces gives
                    // exactly three tokens whose first is an integer; newlines are not treated as
                    // separators in this check.
                    if (parts.Length == 3 && PdfUtil.TryParseInt(parts[0], ref objectNumber))
                    {
                        resources = document.GetDictionary(objectNumber);
                    }
                    else
                    {
                        resources = new PdfDictionary(form.Dictionary["/Resources"]);
                    }
                    if (resources["/ExtGState"] != null)
                    {
                        formContext.hrj = PdfUtil.GetResourceDictionary(resources["/ExtGState"], ref document);
                    }
                    if (resources["/Pattern"] != null)
                    {
                        formContext.hrl = PdfUtil.GetResourceDictionary(resources["/Pattern"], ref document);
                    }
                    if (resources["/Shading"] != null)
                    {
                        formContext.hrk = PdfUtil.GetResourceDictionary(resources["/Shading"], ref document);
                    }
                }
                // The form context starts from the caller's current matrix through hsj, and a
                // /Matrix, when present, is concatenated onto it as in the group branch.
                if (form.Dictionary["/Matrix"] != null)
                {
                    formContext.hsj(context.hsi());
                    string matrix = form.Dictionary["/Matrix"];
                    if (matrix.Length > 2)
                    {
                        matrix = matrix.Substring(1, matrix.Length - 2).Trim();
                        matrix += " cm";
                        Operation concat = new hy();
                        concat.Str = matrix;
                        formContext.hsn(concat, false, false);
                    }
                }
                else
                {
                    formContext.hsj(context.hsi());
                }
                PdfDictionary formDictionary = form.Dictionary;
                // A form without stream data produces no runs but still counts as found, so no
                // image with that name is tried.
                if (form.Data != null)
                {
                    List<PdfObject> formImages;
                    List<PdfObject> formForms;
                    // Form colour spaces fall back to the page list only when GetColorSpaceNames
                    // returns null.
                    List<string> formColorSpaces = GetColorSpaceNames(form.Dictionary, document);
                    if (formColorSpaces == null)
                    {
                        formColorSpaces = colorSpaceNames;
                    }
                    CollectResourceObjects(ref formDictionary, ref document, out formForms, out formImages);
                    // The form's own XObjects come first and the caller's are appended, so in the
                    // first-match lookups a name defined by the form shadows an outer one.
                    if (images != null)
                    {
                        formImages.AddRange(images);
                    }
                    if (forms != null)
                    {
                        formForms.AddRange(forms);
                    }
                    byte[] data = StreamDecoder.gqs(form, document);
                    var formRanges = new List<CellLayout>();
                    // One range spanning the whole decoded form makes its runs' offsets relative
                    // to the form's own stream and tags them with the form's id.
                    formRanges.Add(new CellLayout(form.Id, 0, data.Length));
                    var formStream = new MemoryStream(data);
                    List<TextRun> formRuns;
                    // The same recursion guard as the group branch: a form already being parsed
                    // yields an empty list.
                    if (activeForms.Add(form.Id))
                    {
                        try
                        {
                            formRuns = ParseOperations(ref formStream, ref formFonts, ref formContext, ref formImages, ref formForms, ref formColorSpaces, ref document, detailed, false, formHandler, formRanges);
                        }
                        finally
                        {
                            activeForms.Remove(form.Id);
                        }
                    }
                    else
                    {
                        formRuns = new List<TextRun>();
                    }
                    // Orders are given to every form run in sequence, but only runs with a
                    // ColorState are added, so the orders in runs can skip numbers.
                    int order = runs.Count;
                    foreach (TextRun run in formRuns)
                    {
                        run.hvd = order;
                        order++;
                    }
                    for (int index = 0; index < formRuns.Count; index++)
                    {
                        if (formRuns[index].ColorState != null)
                        {
                            AddRun(runs, formRuns[index]);
                        }
                    }
                    formStream.Close();
                }
            }
            found = true;
            break;
        }
        if (found)
        {
            return;
        }
        foreach (PdfObject image in images)
        {
            if (image.Name.Trim() != name)
            {
                continue;
            }
            // The image run carries the current matrix rotated for the page, the image's object
            // id, the matched name and copies taken from hri and hrm; its source span comes from
            // the outer start and end.
            var imageRun = new TextRun(context.hsi().PageRotate(pageWidth, pageHeight, pageRotation), image.Id, name, context.hri.iab(), context.hrm.hol());
            if (streamRanges != null)
            {
                for (int index = 0; index < streamRanges.Count; index++)
                {
                    if (start >= streamRanges[index].Row && start < streamRanges[index].Span)
                    {
                        imageRun.asfh.Add(new CellLayout(streamRanges[index].Column, (int)start - streamRanges[index].Row, (int)end - streamRanges[index].Row));
                        break;
                    }
                }
            }
            imageRun.hvd = runs.Count;
            AddRun(runs, imageRun);
            // Only the first image with this name is used. An indirect /Mask also adds a run named
            // "/Mask" for the mask object, with no source span and no hvd set; any other /Mask
            // value adds nothing.
            if (image.Dictionary["/Mask"] == null)
            {
                break;
            }
            int maskNumber = -1;
            if (!PdfUtil.TryParseReference(image.Dictionary["/Mask"], out maskNumber))
            {
                break;
            }
            PdfObject mask = document.ggl(maskNumber);
            AddRun(runs, new TextRun(context.hsi().PageRotate(pageWidth, pageHeight, pageRotation), mask.Id, "/Mask", context.hri.iab(), context.hrm.hol()));
            return;
        }
    }

    /// <summary>
    /// Appends run and calls OnProgress with the list's count whenever it reaches a multiple of
    /// 100, e.g. at 100, 200 and 300. A nested form's list reports its own count, not the page
    /// total.
    /// </summary>
    private void AddRun(IList runs, TextRun run)
    {
        runs.Add(run);
        if (OnProgress != null && runs.Count % 100 == 0)
        {
            OnProgress(runs.Count);
        }
    }

    /// <summary>
    /// Reads the next operator with its operands and returns it with Str holding the normalised
    /// text, or null once the stream is used up. Bytes collect in buffer while string and array
    /// depth are tracked; only when both depths are zero and the last character is not a space is
    /// the buffer tested against operator endings. Which table is tried depends on inTextObject,
    /// and on success the stream is left at the next non-whitespace byte.
    /// </summary>
    private Operation ReadOperation(ref MemoryStream stream, ref List<string> colorSpaces)
    {
        Operation operation = null;
        if (stream.Position >= stream.Length)
        {
            return null;
        }
        // A single trailing space, CR or LF counts as end of stream.
        if (stream.Position == stream.Length - 1)
        {
            byte last = (byte)stream.ReadByte();
            if (last == 32 || last == 13 || last == 10)
            {
                return null;
            }
            stream.Seek(-1, SeekOrigin.Current);
        }
        var buffer = new StringBuilder();
        char previous = ' ';
        int stringDepth = 0;
        int arrayDepth = 0;
        int value = stream.ReadByte();
        while (true)
        {
            // Reaching the end mid-token returns null, so trailing operands without an operator
            // are dropped.
            if (value == -1)
            {
                return null;
            }
            byte current = (byte)value;
            char ch = Convert.ToChar(current);
            // Byte 37 ('%') outside a string starts a comment; everything up to CR, LF or the end
            // is skipped, and scanning resumes with the byte that ended it.
            if (current == 37 && stringDepth == 0)
            {
                value = stream.ReadByte();
                while (value != 13 && value != 10 && value != -1)
                {
                    value = stream.ReadByte();
                }
                continue;
            }
            // Outside strings, '[' and ']' track array depth and '(' opens a literal string; none
            // of them ends the token.
            if (stringDepth == 0)
            {
                if (ch == '[')
                {
                    arrayDepth++;
                }
                else if (ch == ']')
                {
                    arrayDepth--;
                }
                else if (ch == '(')
                {
                    stringDepth++;
                }
                // LF becomes a space, and so does any other control character; a CR directly
                // followed by LF is read as a single break.
                if (ch == '\n')
                {
                    buffer.Append(' ');
                }
                else if (ch < ' ')
                {
                    if (stream.Position < stream.Length && Convert.ToChar(stream.ReadByte()) != '\n')
                    {
                        stream.Seek(-1, SeekOrigin.Current);
                    }
                    buffer.Append(' ');
                }
                else
                {
                    buffer.Append(ch);
                }
                // After '/', the name is read straight from the stream up to ']', '[', '>', space,
                // CR or LF, decoding #xx escapes, so "/A#20B" becomes "/A B".
                if (ch == '/')
                {
                    char next = Convert.ToChar(stream.ReadByte());
                    while (next != ']' && next != '[' && next != '>' && next != ' ' && next != '\r' && next != '\n' && stream.Position < stream.Length)
                    {
                        if (next == '#')
                        {
                            char high = Convert.ToChar(stream.ReadByte());
                            char low = Convert.ToChar(stream.ReadByte());
                            next = Convert.ToChar(byte.Parse(new string(new[] { high, low }), NumberStyles.AllowHexSpecifier));
                        }
                        buffer.Append(next);
                        next = Convert.ToChar(stream.ReadByte());
                    }
                    // A buffer of exactly "/Span" has its tag read raw. If ">>" closes the
                    // property dictionary first, the whole "/Span <<...>>" text is returned as one
                    // operation; if BMC or BDC comes first, the stream moves back four bytes so
                    // that operator is read again next, and a bare "/Span" is returned.
                    if (buffer.ToString() == "/Span")
                    {
                        buffer.Append(' ');
                        do
                        {
                            next = Convert.ToChar(stream.ReadByte());
                            if (next == '>')
                            {
                                buffer.Append(next);
                                next = Convert.ToChar(stream.ReadByte());
                                if (next == '>')
                                {
                                    buffer.Append(next);
                                    operation = new jl();
                                    operation.Str = buffer.ToString().Trim();
                                    return operation;
                                }
                            }
                            buffer.Append(next);
                        } while (!PdfUtil.EndsWithCommand(buffer.ToString(), "BMC") && !PdfUtil.EndsWithCommand(buffer.ToString(), "BDC"));
                        stream.Seek(-4, SeekOrigin.Current);
                        operation = new jl();
                        operation.Str = "/Span";
                        return operation;
                    }
                    // A buffer of exactly "/Text" is read raw until ">>" followed by CR or LF, or
                    // until ">>" then BMC or BDC with or without a space, and the text read
                    // becomes one operation.
                    if (buffer.ToString() == "/Text")
                    {
                        buffer.Append(' ');
                        do
                        {
                            next = Convert.ToChar(stream.ReadByte());
                            buffer.Append(next);
                            if (PdfUtil.EndsWithCommand(buffer.ToString(), ">>") && stream.Position < stream.Length)
                            {
                                byte following = (byte)stream.ReadByte();
                                if (following == 13 || following == 10)
                                {
                                    operation = new jl();
                                    operation.Str = buffer.ToString().Trim();
                                    return operation;
                                }
                                next = Convert.ToChar(following);
                                buffer.Append(next);
                            }
                        } while (!PdfUtil.EndsWithCommand(buffer.ToString(), ">> BMC") && !PdfUtil.EndsWithCommand(buffer.ToString(), ">> BDC") && !PdfUtil.EndsWithCommand(buffer.ToString(), ">>BMC") && !PdfUtil.EndsWithCommand(buffer.ToString(), ">>BDC"));
                        operation = new jl();
                        operation.Str = buffer.ToString().Trim();
                        return operation;
                    }
                    // The byte that ended the name is pushed back so the main loop handles it; a
                    // ']' still lowers arrayDepth this way.
                    stream.Seek(-1, SeekOrigin.Current);
                }
            }
            else
            {
                // Inside a literal string, named escapes are rewritten as three-digit octal codes,
                // so later decoding deals only with \ddd and escaped parentheses never change
                // stringDepth. A backslash before CR or LF is dropped together with the break; any
                // other escaped character keeps its backslash.
                if (previous == '\\')
                {
                    if (ch == ')')
                    {
                        buffer.Append("\\051");
                    }
                    else if (ch == '(')
                    {
                        buffer.Append("\\050");
                    }
                    else if (ch == 't')
                    {
                        buffer.Append("\\011");
                    }
                    else if (ch == 'b')
                    {
                        buffer.Append("\\010");
                    }
                    else if (ch == 'f')
                    {
                        buffer.Append("\\014");
                    }
                    else if (ch == 'r')
                    {
                        buffer.Append("\\015");
                    }
                    else if (ch == 'n')
                    {
                        buffer.Append("\\012");
                    }
                    else if (ch == '\\')
                    {
                        buffer.Append("\\134");
                    }
                    else if (ch != '\n' && ch != '\r')
                    {
                        buffer.Append("\\").Append(ch);
                    }
                    previous = ' ';
                    value = stream.ReadByte();
                    continue;
                }
                // Unescaped parentheses nest, so "(a(b)c)" is read as one string.
                if (ch == ')')
                {
                    stringDepth--;
                }
                else if (ch == '(')
                {
                    stringDepth++;
                }
                else if (ch == '\\')
                {
                    previous = '\\';
                    value = stream.ReadByte();
                    continue;
                }
                // Characters below space or above '~' inside strings become octal escapes: byte
                // 200 gives "\310" and byte 7 gives "\007".
                if (' ' > ch || ch > '~')
                {
                    buffer.Append(string.Format("\\{0:000}", int.Parse(Convert.ToString((int)ch, 8))));
                }
                else
                {
                    buffer.Append(ch);
                }
            }
            // Matching happens only at depth zero and never right after a space, so words inside
            // strings or arrays are not taken as operators.
            if (stringDepth == 0 && arrayDepth == 0 && buffer[buffer.Length - 1] != ' ')
            {
                string text = buffer.ToString();
                // Outside a text object this table is tried. Its order matters because several
                // operators share endings, and ambiguous short endings peek at the next byte
                // before deciding.
                if (!inTextObject)
                {
                    // BT sets inTextObject, so the following operators are matched against the
                    // text table until ParseOperations clears it.
                    if (PdfUtil.EndsWithCommand(text, "BT"))
                    {
                        inTextObject = true;
                        operation = new hk();
                        break;
                    }
                    else if (PdfUtil.EndsWithCommand(text, "BI") && (text.Length == 2 || text.Length > 2 && (char.IsWhiteSpace(text[text.Length - 2]) || char.IsControl(text[text.Length - 2]) || !char.IsLetterOrDigit(text[text.Length - 2]))))
                    {
                        // BI counts only when it stands alone or follows a non-alphanumeric
                        // character. hlq then reads the inline image from the current position,
                        // its result is parked in inlineImage with inlineImagePending set, and the
                        // BI text is cleared from buffer.
                        inlineImage = hlq(ref stream, ref colorSpaces);
                        inlineImagePending = true;
                        buffer = new StringBuilder();
                        operation = new hm();
                        break;
                    }
                    else if (PdfUtil.EndsWithCommand(text, "c"))
                    {
                        // A trailing "c" reads one byte ahead: 'm' or 's' makes a two-letter
                        // operator, anything else is pushed back and c stands alone.
                        char next = Convert.ToChar(stream.ReadByte());
                        if (next == 'm')
                        {
                            operation = new hy();
                            buffer.Append(next);
                        }
                        else if (next == 's')
                        {
                            operation = new ia();
                            buffer.Append(next);
                        }
                        else
                        {
                            stream.Seek(-1, SeekOrigin.Current);
                            operation = new hr();
                        }
                        break;
                    }
                    else if (text == "h" || text == "S" || text == "n" || text == "s" || text == "F")
                    {
                        // h, S, n, s and F count only when they are the whole buffer and are
                        // followed by a space, CR, LF or the end; otherwise the byte is pushed
                        // back and reading continues, so longer operators such as "sh" can still
                        // form.
                        char next;
                        bool atEnd = false;
                        if (stream.Position < stream.Length)
                        {
                            next = Convert.ToChar(stream.ReadByte());
                        }
                        else
                        {
                            next = '\n';
                            atEnd = true;
                        }
                        if (next == ' ' || next == '\r' || next == '\n')
                        {
                            switch (text[0])
                            {
                                case 'h':
                                    operation = new hu();
                                    break;
                                case 'S':
                                    operation = new io();
                                    break;
                                case 'n':
                                    operation = new iy();
                                    break;
                                case 's':
                                    operation = new ip();
                                    break;
                                case 'F':
                                    operation = new iq();
                                    break;
                            }
                            if (!atEnd)
                            {
                                stream.Seek(-1, SeekOrigin.Current);
                            }
                            break;
                        }
                        stream.Seek(-1, SeekOrigin.Current);
                    }
                    else if (text == "f" || text == "b" || text == "B" || text == "W")
                    {
                        // f, b, B and W follow the same rule, except that a following '*' selects
                        // another operation and becomes part of the text.
                        char next;
                        bool atEnd = false;
                        if (stream.Position < stream.Length)
                        {
                            next = Convert.ToChar(stream.ReadByte());
                        }
                        else
                        {
                            next = '\n';
                            atEnd = true;
                        }
                        if (next == ' ' || next == '\r' || next == '\n')
                        {
                            switch (text[0])
                            {
                                case 'b':
                                    operation = new iv();
                                    break;
                                case 'B':
                                    operation = new it();
                                    break;
                                case 'W':
                                    operation = new iz();
                                    break;
                                case 'f':
                                    operation = new iq();
                                    break;
                            }
                            if (!atEnd)
                            {
                                stream.Seek(-1, SeekOrigin.Current);
                            }
                            break;
                        }
                        if (next == '*')
                        {
                            switch (text[0])
                            {
                                case 'b':
                                    operation = new iw();
                                    break;
                                case 'B':
                                    operation = new iu();
                                    break;
                                case 'W':
                                    operation = new ja();
                                    break;
                                case 'f':
                                    operation = new ir();
                                    break;
                            }
                            buffer.Append(next);
                            break;
                        }
                        stream.Seek(-1, SeekOrigin.Current);
                    }
                    else if (PdfUtil.EndsWithCommand(text, "l"))
                    {
                        operation = new hq();
                        break;
                    }
                    else if (PdfUtil.EndsWithCommand(text, "m"))
                    {
                        operation = new hp();
                        break;
                    }
                    else if (PdfUtil.EndsWithCommand(text, "M"))
                    {
                        // A trailing "M" before whitespace is one operator and "MP" another; any
                        // other next byte is pushed back and reading goes on.
                        char next = Convert.ToChar(stream.ReadByte());
                        if (next == ' ' || next == '\r' || next == '\n')
                        {
                            stream.Seek(-1, SeekOrigin.Current);
                            operation = new je();
                            break;
                        }
                        if (next == 'P')
                        {
                            operation = new jj();
                            buffer.Append(next);
                            break;
                        }
                        stream.Seek(-1, SeekOrigin.Current);
                    }
                    else if (PdfUtil.EndsWithCommand(text, "sh"))
                    {
                        operation = new jo();
                        break;
                    }
                    else if (PdfUtil.EndsWithCommand(text, "re"))
                    {
                        operation = new hv();
                        break;
                    }
                    else if (PdfUtil.EndsWithCommand(text, "v"))
                    {
                        operation = new hs();
                        break;
                    }
                    else if (PdfUtil.EndsWithCommand(text, "y"))
                    {
                        operation = new ht();
                        break;
                    }
                    else if (PdfUtil.EndsWithCommand(text, "d"))
                    {
                        // A trailing "d" is one operator at the end of the stream or before
                        // whitespace; "d0" and "d1" are separate ones.
                        if (stream.Position == stream.Length)
                        {
                            operation = new jf();
                            break;
                        }
                        char next = Convert.ToChar(stream.ReadByte());
                        if (next == ' ' || next == '\r' || next == '\n')
                        {
                            stream.Seek(-1, SeekOrigin.Current);
                            operation = new jf();
                            break;
                        }
                        if (next == '0')
                        {
                            buffer.Append(next);
                            operation = new jp();
                            break;
                        }
                        if (next == '1')
                        {
                            buffer.Append(next);
                            operation = new jq();
                            break;
                        }
                        stream.Seek(-1, SeekOrigin.Current);
                    }
                    else if (PdfUtil.EndsWithCommand(text, "w"))
                    {
                        operation = new jb();
                        break;
                    }
                    else if (PdfUtil.EndsWithCommand(text, "J"))
                    {
                        operation = new jc();
                        break;
                    }
                    else if (PdfUtil.EndsWithCommand(text, "j"))
                    {
                        operation = new jd();
                        break;
                    }
                    else if (PdfUtil.EndsWithCommand(text, "CS"))
                    {
                        operation = new hz();
                        break;
                    }
                    else if (PdfUtil.EndsWithCommand(text, "i"))
                    {
                        operation = new jh();
                        break;
                    }
                    else if (PdfUtil.EndsWithCommand(text, "ri"))
                    {
                        operation = new jg();
                        break;
                    }
                    else if (PdfUtil.EndsWithCommand(text, "q"))
                    {
                        operation = new hw();
                        break;
                    }
                    else if (PdfUtil.EndsWithCommand(text, "Q") || text == "Q")
                    {
                        operation = new hx();
                        break;
                    }
                    else if (PdfUtil.EndsWithCommand(text, "Do"))
                    {
                        operation = new jr();
                        break;
                    }
                    else if (PdfUtil.EndsWithCommand(text, "Tc"))
                    {
                        operation = new js();
                        break;
                    }
                    else if (PdfUtil.EndsWithCommand(text, "Tf"))
                    {
                        operation = new jw();
                        break;
                    }
                    else if (PdfUtil.EndsWithCommand(text, "Tr"))
                    {
                        operation = new jx();
                        break;
                    }
                    else if (PdfUtil.EndsWithCommand(text, "Tw"))
                    {
                        operation = new jt();
                        break;
                    }
                    else if (PdfUtil.EndsWithCommand(text, "Tz"))
                    {
                        operation = new ju();
                        break;
                    }
                    else if (PdfUtil.EndsWithCommand(text, "TL"))
                    {
                        operation = new jv();
                        break;
                    }
                    else if (PdfUtil.EndsWithCommand(text, "SC"))
                    {
                        // SC is told apart from SCN by one byte of lookahead; when that byte is
                        // whitespace it is consumed rather than pushed back.
                        char next = Convert.ToChar(stream.ReadByte());
                        if (next == ' ' || next == '\r' || next == '\n')
                        {
                            operation = new ib();
                            break;
                        }
                        if (next == 'N')
                        {
                            buffer.Append('N');
                            operation = new ic();
                            break;
                        }
                        stream.Seek(-1, SeekOrigin.Current);
                    }
                    else if (PdfUtil.EndsWithCommand(text, "sc"))
                    {
                        char next = Convert.ToChar(stream.ReadByte());
                        if (next == ' ' || next == '\r' || next == '\n')
                        {
                            operation = new ie();
                            break;
                        }
                        if (next == 'n')
                        {
                            buffer.Append('n');
                            operation = new ig();
                            break;
                        }
                        stream.Seek(-1, SeekOrigin.Current);
                    }
                    else if (PdfUtil.EndsWithCommand(text, "RG"))
                    {
                        operation = new ij();
                        break;
                    }
                    else if (PdfUtil.EndsWithCommand(text, "rg"))
                    {
                        operation = new ik();
                        break;
                    }
                    else if (PdfUtil.EndsWithCommand(text, "K"))
                    {
                        operation = new il();
                        break;
                    }
                    else if (PdfUtil.EndsWithCommand(text, "k"))
                    {
                        operation = new im();
                        break;
                    }
                    else if (PdfUtil.EndsWithCommand(text, "g"))
                    {
                        // g peeks one byte to tell it from gs; at the end of the stream a plain g
                        // is returned at once, skipping the trailing-whitespace step.
                        value = stream.ReadByte();
                        if (value == -1)
                        {
                            operation = new ii();
                            return operation;
                        }
                        char next = Convert.ToChar(value);
                        if (next == 's')
                        {
                            operation = new ji();
                            buffer.Append(next);
                            break;
                        }
                        operation = new ii();
                        stream.Seek(-1, SeekOrigin.Current);
                        break;
                    }
                    else if (PdfUtil.EndsWithCommand(text, "G"))
                    {
                        value = stream.ReadByte();
                        if (value == -1)
                        {
                            operation = new ih();
                            break;
                        }
                        char next = Convert.ToChar(value);
                        if (next == 'S')
                        {
                            buffer.Append(next);
                            break;
                        }
                        operation = new ih();
                        stream.Seek(-1, SeekOrigin.Current);
                        break;
                    }
                    else if (PdfUtil.EndsWithCommand(text, "BMC"))
                    {
                        operation = new jl();
                        break;
                    }
                    else if (PdfUtil.EndsWithCommand(text, "BDC"))
                    {
                        operation = new jm();
                        break;
                    }
                    else if (PdfUtil.EndsWithCommand(text, "EMC"))
                    {
                        operation = new jn();
                        break;
                    }
                    else if (PdfUtil.EndsWithCommand(text, "BX"))
                    {
                        operation = new kh();
                        break;
                    }
                    else if (PdfUtil.EndsWithCommand(text, "EX"))
                    {
                        operation = new ki();
                        break;
                    }
                }
                else
                {
                    // Inside a text object a separate table is tried, led by ET. It adds text
                    // positioning, text showing and the quote operators, and omits path operators
                    // such as m, l, re, f, h and S.
                    if (PdfUtil.EndsWithCommand(text, "ET"))
                    {
                        operation = new hl();
                        break;
                    }
                    else if (PdfUtil.EndsWithCommand(text, "q"))
                    {
                        operation = new hw();
                        break;
                    }
                    else if (PdfUtil.EndsWithCommand(text, "Q") || text == "Q")
                    {
                        operation = new hx();
                        break;
                    }
                    else if (PdfUtil.EndsWithCommand(text, "Do"))
                    {
                        operation = new jr();
                        break;
                    }
                    else if (PdfUtil.EndsWithCommand(text, "Tm"))
                    {
                        operation = new kb();
                        break;
                    }
                    else if (PdfUtil.EndsWithCommand(text, "Tj"))
                    {
                        operation = new kd();
                        break;
                    }
                    else if (PdfUtil.EndsWithCommand(text, "TJ"))
                    {
                        operation = new ke();
                        break;
                    }
                    else if (PdfUtil.EndsWithCommand(text, "Td"))
                    {
                        operation = new jz();
                        break;
                    }
                    else if (PdfUtil.EndsWithCommand(text, "TD"))
                    {
                        operation = new ka();
                        break;
                    }
                    else if (PdfUtil.EndsWithCommand(text, "Tr"))
                    {
                        operation = new jx();
                        break;
                    }
                    else if (PdfUtil.EndsWithCommand(text, "Tf"))
                    {
                        operation = new jw();
                        break;
                    }
                    else if (PdfUtil.EndsWith(text, "T*"))
                    {
                        operation = new kc();
                        break;
                    }
                    else if (PdfUtil.EndsWithCommand(text, "Tc"))
                    {
                        operation = new js();
                        break;
                    }
                    else if (PdfUtil.EndsWithCommand(text, "Tw"))
                    {
                        operation = new jt();
                        break;
                    }
                    else if (PdfUtil.EndsWithCommand(text, "Tz"))
                    {
                        operation = new ju();
                        break;
                    }
                    else if (PdfUtil.EndsWithCommand(text, "TL"))
                    {
                        operation = new jv();
                        break;
                    }
                    else if (PdfUtil.EndsWithCommand(text, "Ts"))
                    {
                        operation = new jy();
                        break;
                    }
                    else if (PdfUtil.EndsWithCommand(text, "DP"))
                    {
                        operation = new jk();
                        break;
                    }
                    else if (PdfUtil.EndsWithCommand(text, "MP"))
                    {
                        operation = new jj();
                        break;
                    }
                    else if (PdfUtil.EndsWithCommand(text, "BMC"))
                    {
                        operation = new jl();
                        break;
                    }
                    else if (PdfUtil.EndsWithCommand(text, "BDC"))
                    {
                        operation = new jm();
                        break;
                    }
                    else if (PdfUtil.EndsWithCommand(text, "EMC"))
                    {
                        operation = new jn();
                        break;
                    }
                    else if (PdfUtil.EndsWithCommand(text, "SCN"))
                    {
                        operation = new ic();
                        break;
                    }
                    else if (PdfUtil.EndsWithCommand(text, "scn"))
                    {
                        operation = new ig();
                        break;
                    }
                    else if (PdfUtil.EndsWithCommand(text, "w"))
                    {
                        operation = new jb();
                        break;
                    }
                    else if (PdfUtil.EndsWith(text, "'"))
                    {
                        operation = new kf();
                        break;
                    }
                    else if (PdfUtil.EndsWith(text, "\""))
                    {
                        operation = new kg();
                        break;
                    }
                    else if (PdfUtil.EndsWithCommand(text, "c"))
                    {
                        // Inside text, "c" peeks one byte the same way to separate "cm" and "cs"
                        // from a bare c.
                        char next = Convert.ToChar(stream.ReadByte());
                        if (next == 'm')
                        {
                            buffer.Append(next);
                            operation = new hy();
                            break;
                        }
                        if (next == 's')
                        {
                            buffer.Append(next);
                            operation = new ia();
                            break;
                        }
                        stream.Seek(-1, SeekOrigin.Current);
                        operation = new hr();
                        break;
                    }
                    else if (PdfUtil.EndsWithCommand(text, "CS"))
                    {
                        operation = new hz();
                        break;
                    }
                    else if (PdfUtil.EndsWithCommand(text, "SC"))
                    {
                        char next = Convert.ToChar(stream.ReadByte());
                        if (next == ' ' || next == '\r' || next == '\n')
                        {
                            operation = new ib();
                            break;
                        }
                        if (next == 'N')
                        {
                            buffer.Append('N');
                            operation = new ic();
                            break;
                        }
                        stream.Seek(-1, SeekOrigin.Current);
                    }
                    else if (PdfUtil.EndsWithCommand(text, "sc"))
                    {
                        char next = Convert.ToChar(stream.ReadByte());
                        if (next == ' ' || next == '\r' || next == '\n')
                        {
                            operation = new ie();
                            break;
                        }
                        if (next == 'n')
                        {
                            buffer.Append('n');
                            operation = new ig();
                            break;
                        }
                        stream.Seek(-1, SeekOrigin.Current);
                    }
                    else if (PdfUtil.EndsWithCommand(text, "RG"))
                    {
                        operation = new ij();
                        break;
                    }
                    else if (PdfUtil.EndsWithCommand(text, "rg"))
                    {
                        operation = new ik();
                        break;
                    }
                    else if (PdfUtil.EndsWithCommand(text, "K"))
                    {
                        operation = new il();
                        break;
                    }
                    else if (PdfUtil.EndsWithCommand(text, "k"))
                    {
                        operation = new im();
                        break;
                    }
                    else if (PdfUtil.EndsWithCommand(text, "g"))
                    {
                        char next = Convert.ToChar(stream.ReadByte());
                        if (next == 's')
                        {
                            operation = new ji();
                            buffer.Append(next);
                            break;
                        }
                        operation = new ii();
                        stream.Seek(-1, SeekOrigin.Current);
                        break;
                    }
                    else if (PdfUtil.EndsWithCommand(text, "G"))
                    {
                        char next = Convert.ToChar(stream.ReadByte());
                        if (next == 'S')
                        {
                            buffer.Append(next);
                            break;
                        }
                        operation = new ih();
                        stream.Seek(-1, SeekOrigin.Current);
                        break;
                    }
                }
            }
            value = stream.ReadByte();
        }
        // Whitespace after the operator is skipped, so the next call and the positions
        // ParseOperations records begin at the next token.
        if (stream.Position < stream.Length)
        {
            while (true)
            {
                byte next = (byte)stream.ReadByte();
                if (next != 32 && next != 13 && next != 10)
                {
                    stream.Seek(-1, SeekOrigin.Current);
                    break;
                }
            }
        }
        // Str holds the whole buffer, operands and operator together, trimmed at both ends.
        operation.Str = buffer.ToString().Trim();
        return operation;
    }
}
