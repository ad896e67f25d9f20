/*
 * Turns the form fields and annotations of one PDF page into plain text and annotation records,
 * and holds the page geometry used to clip that text. BuildFormFieldText and BuildAnnotationText
 * both walk fieldDictionaries and format each entry by its subtype, with output controlled by the
 * Allow and Use flags; GetTextContent joins the two results. Appearance streams go through
 * ResolveAppearance and CollectFormContents, which decode form streams and run them through
 * AnnotationFactory.ProcessOperators. RenderChildren is passed to ProcessOperators as the callback
 * for nested forms. The geometry members compute BoundWidth and BoundHeight lazily, and set the
 * Clip edges that IsAligned compares against the page box.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Text;
using System.IO;
using System.Text;

internal partial class TextLayout : IDisposable
{
    #region Methods

    /// <summary>
    /// Emits text only for choice widgets (/Widget with /FT /Ch). Each one gives a bracketed
    /// header, its value or selected options, the full option list and its appearance text, each
    /// part gated by its own flag.
    /// </summary>
    protected virtual string BuildFormFieldText()
    {
        StringBuilder text = new StringBuilder();
        foreach (PdfDictionary2 field in fieldDictionaries)
        {
            if (field.IsSubtype("/Widget") && field["/FT"] != null && field["/FT"] == "/Ch")
            {
                List<string> options = new List<string>();
                if (field["/Opt"] != null)
                {
                    // An /Opt value that does not start with '[' is treated as an indirect
                    // reference. Its first token is the object number, whose string form replaces
                    // it.
                    string optionArray = field["/Opt"];
                    if (!PdfValueParser.StartsWith(optionArray, '['))
                        optionArray = Source.getObjectAsString(PdfValueParser.IntParseFast(optionArray.Split(new char[] { ' ', '\n' })[0]));
                    bool inString = false;
                    StringBuilder current = new StringBuilder();
                    int index = 0;
                    // Collects each parenthesised literal in the /Opt array. An escaped character
                    // is kept with its backslash, so an escaped ')' does not end the string. StringReader
                    // decodes the escape below.
                    while (index < optionArray.Length)
                    {
                        char ch = optionArray[index];
                        if (!inString && ch == '(')
                        {
                            inString = true;
                        }
                        else
                        if (inString)
                        {
                            if (ch == ')')
                            {
                                options.Add(current.ToString());
                                current.Length = 0;
                                inString = false;
                            }
                            else
                            if (ch == '\\')
                            {
                                current.Append(ch);
                                current.Append(optionArray[index + 1]);
                                index += 1;
                            }
                            else
                            current.Append(ch);
                        }
                        index += 1;
                    }
                }
                // values keeps the same order as /Opt, so the indexes read from /I below address
                // it directly.
                string[] values = new string[options.Count];
                for (int i = 0; i < options.Count; i += 1)
                    values[i] = Source.StringReader("(" + options[i] + ")");
                // The header appears when any of the three flags is set, but the field title /T is
                // added inside it only under AllowCharts.
                if (AllowForms || AllowCharts || AllowMarks)
                    text.Append("[ComboBox");
                if (AllowCharts && field["/T"] != null)
                {
                    text.Append(" ");
                    text.Append(Source.StringReader(field["/T"]));
                }
                if (AllowForms || AllowCharts || AllowMarks)
                    text.Append("]");
                if (AllowForms && field["/V"] != null)
                {
                    text.Append(" ");
                    text.Append(Source.StringReader(field["/V"]));
                }
                // /I, the selected indexes, is consulted only when there is no /V. For /I [0 2]
                // the brackets are cut off and values[0] and values[2] are appended, each after a
                // space.
                if (AllowForms && field["/V"] == null && field["/I"] != null)
                {
                    string selection = field["/I"];
                    if (!PdfValueParser.StartsWith(selection, '['))
                        selection = Source.getObjectAsString(PdfValueParser.IntParseFast(selection.Split(new char[] { ' ', '\n' })[0]));
                    selection = selection.Substring(1, selection.Length - 2).Trim();
                    foreach (string selectedIndex in selection.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
                    {
                        text.Append(" ");
                        text.Append(values[PdfValueParser.IntParseFast(selectedIndex)]);
                    }
                }
                if (AllowCharts)
                {
                    foreach (string value in values)
                    {
                        text.AppendLine();
                        text.Append(value);
                    }
                }
                if (AllowMarks && field["/AP"] != null)
                {
                    text.AppendLine();
                    text.Append(ResolveAppearance(field["/AP"]));
                }
            }
            // Runs after every field dictionary, not only choice widgets. A line break is added
            // only when some text exists and gqo reports false for it.
            if (text.Length > 0 && !PdfValueParser.gqo(text))
                text.AppendLine();
        }
        return text.ToString();
    }
    /// <summary>
    /// Resolves an /AP entry with no keys excluded.
    /// </summary>
    protected string ResolveAppearance(string appearance)
    {
        return ResolveAppearanceWithFilter(appearance, "");
    }
    /// <summary>
    /// Reads each state stream of an appearance dictionary and returns the text of the first one
    /// that settles the result. An empty or null appearance gives "".
    /// </summary>
    protected string ResolveAppearanceWithFilter(string appearance, string excludedKeys)
    {
        if (string.IsNullOrEmpty(appearance))
            return "";
        // excludedKeys is uppercased here because CollectFormContents matches it against
        // uppercased key names.
        excludedKeys = excludedKeys.ToUpper();
        StringBuilder text = new StringBuilder();
        PdfDictionary2 appearanceDictionary = Source.gbg(appearance);
        foreach (System.Collections.DictionaryEntry entry in appearanceDictionary)
        {
            string stateValue = appearanceDictionary[(string)entry.Key];
            List<List<TextRun2>> contents = CollectFormContents(stateValue, excludedKeys);
            bool done = false;
            foreach (List<TextRun2> runs in contents)
            {
                // Walks backwards so that RemoveAt does not shift runs that have not been checked
                // yet. A run is dropped when its text is "8" in the standard font /ZaDb.
                for (int i = runs.Count - 1; i >= 0; i -= 1)
                {
                    TextRun2 run = runs[i];
                    if (run.Text == "8" && run.Font.IsStandardFont && run.Font.Name == "/ZaDb")
                        runs.RemoveAt(i);
                }
                string rendered = RenderLines(runs);
                text.Append(rendered);
                // Stops at the first /N stream that renders to non-empty text, or at the first /D
                // stream whether or not it rendered anything. Other keys, and an empty /N, let the
                // loop continue to the next entry.
                if ((rendered.Length > 0 && (string)entry.Key == "/N") || (string)entry.Key == "/D")
                {
                    done = true;
                    break;
                }
            }
            if (done)
                break;
            if (text.Length > 0 && !PdfValueParser.gqo(text))
                text.AppendLine();
        }
        return text.ToString();
    }
    /// <summary>
    /// Returns the run list of the first stream found under /N. Returns null when the dictionary or
    /// its /N is missing, or when nothing was collected.
    /// </summary>
    protected List<TextRun2> FindFirstEntry(string appearance, string excludedKeys)
    {
        PdfDictionary2 appearanceDictionary = Source.gbg(appearance);
        if (appearanceDictionary == null || appearanceDictionary["/N"] == null)
            return null;
        excludedKeys = excludedKeys.ToUpper();
        string normalAppearance = appearanceDictionary["/N"];
        List<List<TextRun2>> contents = CollectFormContents(normalAppearance, excludedKeys);
        if (contents != null && contents.Count > 0)
        {
            return contents[0];
        }
        return null;
    }
    /// <summary>
    /// Returns one run list per form stream found. If the reference is itself a form (subtype /Form
    /// or a /BBox entry), only that stream is processed. Otherwise the reference is read as a
    /// dictionary of named states, and each state that points to a form is processed.
    /// </summary>
    private List<List<TextRun2>> CollectFormContents(string reference, string excludedKeys)
    {
        List<List<TextRun2>> result = new List<List<TextRun2>>();
        PdfDictionary2 dictionary = Source.gbg(reference);
        if (dictionary.IsSubtype("/Form") || dictionary["/BBox"] != null)
        {
            AnnotationFactory factory = new AnnotationFactory(SourcePath, IsRotated, Rotation, Width, Height, BoundHeight, OriginX, ExtentX, OriginY, ExtentY, HorizontalScale, ScaleY, ScaleBaseValue, false);
            Dictionary<string, PdfFont> fonts = AnnotationFactory.GetFonts(dictionary, ref Source, SourcePath);
            // Fonts, and the colour space names below, fall back to the AcroForm dictionary when
            // the form declares none.
            if (fonts == null)
                fonts = AnnotationFactory.GetFonts(acroForm, ref Source, SourcePath);
            ContentStreamTextParser parser = new ContentStreamTextParser(ref Source, SourcePath, fonts, Rotation, Width, Height, BoundHeight, ScaleBaseValue, OriginX, ExtentX, OriginY, ExtentY, HorizontalScale, ScaleY, true);
            if (dictionary["/Resources"] != null)
            {
                string resourcesValue = dictionary["/Resources"];
                PdfDictionary2 resources = null;
                int objectNumber = 0;
                // A value such as "12 0 R" has three space-separated tokens and a numeric first
                // token, so it is loaded as object 12. Anything else is parsed as an inline
                // dictionary.
                if (resourcesValue.Split(' ').Length == 3 && PdfValueParser.TryIntParseFast(resourcesValue.Split(new char[] { ' ', '\n' })[0], ref objectNumber))
                    resources = Source.getDictionaryFromID(objectNumber);
                else
                    resources = new PdfDictionary2(dictionary["/Resources"]);
                if (resources["/ExtGState"] != null)
                    parser.PatternResources = PdfValueParser.nameList(resources["/ExtGState"], ref Source);
                if (resources["/Pattern"] != null)
                    parser.NamedPatterns = PdfValueParser.nameList(resources["/Pattern"], ref Source);
                if (resources["/Shading"] != null)
                    parser.ShadingResources = PdfValueParser.nameList(resources["/Shading"], ref Source);
            }
            List<PdfDictionary3> images = new List<PdfDictionary3>();
            List<PdfDictionary3> forms = new List<PdfDictionary3>();
            List<string> colorSpaces = AnnotationFactory.GetColorSpaceNames(dictionary, Source);
            if (colorSpaces == null)
                colorSpaces = AnnotationFactory.GetColorSpaceNames(acroForm, Source);
            AnnotationFactory.CollectXObjectResources(ref dictionary, ref Source, out forms, out images);
            // The content bytes come from the object named by the first token of the reference. A
            // stream that decodes to null adds nothing to the result.
            PdfDictionary3 stream = Source.getObjectFromID(PdfValueParser.IntParseFast(reference.Split(new char[] { ' ', '\n' })[0]));
            byte[] data = StreamFilters.DecodeStream(stream, Source);
            if (data != null)
            {
                MemoryStream contentStream = new MemoryStream(data);
                // RenderChildren is handed in as the callback, so nested forms met in this stream
                // are read by child layouts.
                List<TextRun2> runs = factory.ProcessOperators(ref contentStream, ref fonts, ref parser, ref images, ref forms, ref colorSpaces, ref Source, true, false, new AnnotationFactory.AnnotationCallback(RenderChildren), null);
                result.Add(runs);
            }
            return result;
        }
        foreach (System.Collections.DictionaryEntry entry in dictionary)
        {
            // A key is skipped when its uppercased name occurs anywhere inside excludedKeys. This
            // is a substring match, not a whole-key match.
            if (excludedKeys.IndexOf(entry.Key.ToString().ToUpper()) > -1)
                continue;
            string entryValue = dictionary[(string)entry.Key];
            int objectNumber = -1;
            // Only values whose first token parses as an integer are followed. Among them, only
            // objects with subtype /Form are processed.
            if (PdfValueParser.TryIntParseFast(entryValue.Split(new char[] { ' ', '\n' })[0], ref objectNumber))
            {
                PdfDictionary2 form = Source.getDictionaryFromID(objectNumber);
                if (form.IsSubtype("/Form"))
                {
                    AnnotationFactory factory = new AnnotationFactory(SourcePath, IsRotated, Rotation, Width, Height, BoundHeight, OriginX, ExtentX, OriginY, ExtentY, HorizontalScale, ScaleY, ScaleBaseValue, false);
                    Dictionary<string, PdfFont> fonts = AnnotationFactory.GetFonts(form, ref Source, SourcePath);
                    if (fonts == null)
                        fonts = AnnotationFactory.GetFonts(acroForm, ref Source, SourcePath);
                    ContentStreamTextParser parser = new ContentStreamTextParser(ref Source, SourcePath, fonts, Rotation, Width, Height, BoundHeight, ScaleBaseValue, OriginX, ExtentX, OriginY, ExtentY, HorizontalScale, ScaleY, true);
                    List<PdfDictionary3> images = new List<PdfDictionary3>();
                    List<PdfDictionary3> forms = new List<PdfDictionary3>();
                    List<string> colorSpaces = AnnotationFactory.GetColorSpaceNames(form, Source);
                    if (colorSpaces == null)
                        colorSpaces = AnnotationFactory.GetColorSpaceNames(acroForm, Source);
                    AnnotationFactory.CollectXObjectResources(ref form, ref Source, out forms, out images);
                    PdfDictionary3 stream = Source.getObjectFromID(PdfValueParser.IntParseFast(entryValue.Split(new char[] { ' ', '\n' })[0]));
                    byte[] data = StreamFilters.DecodeStream(stream, Source);
                    if (data != null)
                    {
                        MemoryStream contentStream = new MemoryStream(data);
                        List<TextRun2> runs = factory.ProcessOperators(ref contentStream, ref fonts, ref parser, ref images, ref forms, ref colorSpaces, ref Source, true, false, new AnnotationFactory.AnnotationCallback(RenderChildren), null);
                        result.Add(runs);
                    }
                }
            }
        }
        return result;
    }
    /// <summary>
    /// Reduces a rich-text value to plain text by dropping every tag and keeping the characters
    /// between tags. A closing paragraph tag ends a line.
    /// </summary>
    private string ExtractRichText(string richText)
    {
        StringBuilder text = new StringBuilder();
        bool inTag = false;
        string[] parts = richText.Split(' ');
        // A three-token value ending in "R" is an indirect reference and is replaced by the
        // referenced object's string.
        if (parts.Length == 3 && parts[2] == "R")
            richText = Source.getObjectAsString(PdfValueParser.IntParseFast(parts[0]));
        if (PdfValueParser.StartsWith(richText, '('))
            richText = Source.StringReader(richText).Replace("\r", "").Replace("\n", "").Trim();
        richText = PdfValueParser.grd(richText);
        // Removes the spaces around angle brackets, so that "< /p >" becomes "</p>" and its tag
        // text compares as "/p".
        richText = richText.Replace("< ", "<").Replace(" >", ">").Replace("> <", "><").Replace(" <", "<").Replace("> ", ">");
        string tag = "";
        for (int index = 0; index < richText.Length; index += 1)
        {
            if (!inTag && richText[index] == '<')
            {
                tag = "";
                inTag = true;
            }
            else
            if (inTag)
            {
                if (richText[index] == '>')
                {
                    inTag = false;
                    // For "<p>Hi</p>", only "Hi" is copied, and the closing tag appends a line
                    // break unless gqo reports true.
                    if (tag == "/p" || tag == "/ p" || tag == "p /")
                    if (!PdfValueParser.gqo(text))
                        text.AppendLine();
                }
                else
                tag += richText[index];
            }
            else
            text.Append(richText[index]);
        }
        return text.ToString();
    }
    /// <summary>
    /// Returns "" at once when UseSpaces is false. Otherwise it formats markup-style annotations,
    /// links without /Dest, and stamps, each under its own flags.
    /// </summary>
    protected virtual string BuildAnnotationText()
    {
        StringBuilder text = new StringBuilder();
        if (!UseSpaces)
            return "";
        foreach (PdfDictionary2 annotation in fieldDictionaries)
        {
            if (annotation.IsSubtype("/Text") || annotation.IsSubtype("/Line") || annotation.IsSubtype("/Square") || annotation.IsSubtype("/Circle") || annotation.IsSubtype("/Polygon") ||
                annotation.IsSubtype("/PolyLine") || annotation.IsSubtype("/Highlight") || annotation.IsSubtype("/Underline") || annotation.IsSubtype("/Squiggly") || annotation.IsSubtype("/StrikeOut"))
            {
                if (UseTabs || KeepNewlines)
                    text.Append("[Annotation]");
                if (annotation["/T"] != null && UseTabs)
                {
                    text.Append(" ");
                    text.Append(Source.StringReader(annotation["/T"]));
                }
                // /Contents takes priority, and the rich text in /RC is used only when /Contents
                // is absent.
                if (annotation["/Contents"] != null)
                {
                    text.AppendLine();
                    text.Append(Source.StringReader(annotation["/Contents"]));
                }
                else
                if (annotation["/RC"] != null)
                {
                    text.AppendLine();
                    text.Append(ExtractRichText(annotation["/RC"]));
                }
                if (annotation["/AP"] != null && KeepNewlines)
                {
                    text.AppendLine();
                    text.Append(ResolveAppearance(annotation["/AP"]));
                }
            }
            else
            if (annotation.IsSubtype("/Link") && annotation["/Dest"] == null)
            {
                if (annotation["/A"] != null && AllowItalic)
                {
                    string actionValue = annotation["/A"];
                    PdfDictionary2 action = null;
                    if (PdfValueParser.StartsWith(actionValue, "<<"))
                        action = new PdfDictionary2(actionValue);
                    else
                        action = Source.getDictionaryFromID(PdfValueParser.IntParseFast(actionValue.Split(new char[] { ' ', '\n' })[0]));
                    // The URI text is written only when AllowItalic is set and the action has a
                    // /URI. The link title is added to it only under AllowBold.
                    if (action["/URI"] != null)
                    {
                        text.Append("[Link]");
                        if (AllowBold && annotation["/T"] != null)
                        {
                            text.Append(" ");
                            text.Append(Source.StringReader(annotation["/T"]));
                        }
                        text.AppendLine();
                        text.Append(Source.StringReader(action["/URI"]));
                    }
                }
                if (annotation["/AP"] != null && AllowUnderline)
                {
                    text.AppendLine();
                    text.Append(ResolveAppearance(annotation["/AP"]));
                }
            }
            else
            if (annotation.IsSubtype("/Stamp"))
            {
                if (UseTabs || KeepNewlines)
                    text.Append("[Stamp]");
                if (annotation["/T"] != null && UseTabs)
                {
                    text.Append(" ");
                    text.Append(Source.StringReader(annotation["/T"]));
                }
                if (annotation["/Contents"] != null)
                {
                    text.AppendLine();
                    text.Append(Source.StringReader(annotation["/Contents"]));
                }
                else
                if (annotation["/Name"] != null)
                {
                    // Without /Contents, the stamp's /Name loses its leading slash and gets a
                    // space before each later capital letter. For example, /NotApproved becomes
                    // "Not Approved".
                    string stampName = annotation["/Name"];
                    stampName = stampName.Substring(1);
                    text.AppendLine();
                    text.Append(stampName[0]);
                    for (int i = 1; i < stampName.Length; i += 1)
                    {
                        if (Char.IsUpper(stampName[i]))
                            text.Append(" ");
                        text.Append(stampName[i]);
                    }
                }
                if (annotation["/AP"] != null && KeepNewlines)
                {
                    text.AppendLine();
                    text.Append(ResolveAppearance(annotation["/AP"]));
                }
            }
            if (text.Length > 0 && !PdfValueParser.gqo(text))
                text.AppendLine();
        }
        return text.ToString();
    }
    /// <summary>
    /// Gives "" when Source.fxd is On. Otherwise the form field text comes first, followed by the
    /// annotation text.
    /// </summary>
    protected virtual string GetTextContent()
    {
        if (Source.fxd == Toggle2.On)
            return "";
        return BuildFormFieldText() + BuildAnnotationText();
    }
    /// <summary>
    /// Builds one record per markup, stamp or rich media annotation, and one per link that has an
    /// /A action. It returns an empty array when fieldDictionaries is null.
    /// </summary>
    public AnnotationInfo[] GetAnnotationInfos()
    {
        List<AnnotationInfo> infos = new List<AnnotationInfo>();
        if (fieldDictionaries == null)
            return infos.ToArray();
        foreach (PdfDictionary2 annotation in fieldDictionaries)
        {
            if (annotation.IsSubtype("/Text") || annotation.IsSubtype("/Line") || annotation.IsSubtype("/Square") || annotation.IsSubtype("/Circle") || annotation.IsSubtype("/Polygon") ||
                annotation.IsSubtype("/PolyLine") || annotation.IsSubtype("/Highlight") || annotation.IsSubtype("/Underline") || annotation.IsSubtype("/Squiggly") || annotation.IsSubtype("/StrikeOut") ||
                annotation.IsSubtype("/Stamp") || annotation.IsSubtype("/RichMedia"))
            {
                AnnotationInfo info = new AnnotationInfo();
                // Type is /Subtype, or /S when /Subtype is missing, with the leading slash
                // removed.
                info.Type = annotation["/Subtype"];
                if (info.Type == null)
                    info.Type = annotation["/S"];
                if (info.Type != null)
                    info.Type = info.Type.Substring(1);
                if (annotation["/NM"] != null)
                    info.Name = Source.StringReader(annotation["/NM"]);
                if (annotation["/T"] != null)
                    info.apiv = Source.StringReader(annotation["/T"]);
                if (annotation["/Contents"] != null)
                    info.apiw = Source.StringReader(annotation["/Contents"]);
                else
                if (annotation["/RC"] != null)
                    info.apiw = ExtractRichText(annotation["/RC"]);
                // The appearance streams are read only when /Contents and /RC gave no text.
                if (string.IsNullOrEmpty(info.apiw) && annotation["/AP"] != null)
                    info.apiw = ResolveAppearance(annotation["/AP"]);
                if (annotation["/Rect"] != null)
                {
                    double[] rect = ParseRectangle(annotation["/Rect"]);
                    // The four parsed numbers are copied in order into the X, Y, Width and Height
                    // of the rectangle.
                    info.apix = new RectangleF((float)rect[0], (float)rect[1], (float)rect[2], (float)rect[3]);
                }
                infos.Add(info);
            }
            else
            if (annotation.IsSubtype("/Link"))
            {
                if (annotation["/A"] != null)
                {
                    AnnotationInfo info = new AnnotationInfo();
                    info.Type = "Link";
                    if (annotation["/NM"] != null)
                        info.Name = Source.StringReader(annotation["/NM"]);
                    string actionValue = annotation["/A"];
                    PdfDictionary2 action = null;
                    if (PdfValueParser.StartsWith(actionValue, "<<"))
                        action = new PdfDictionary2(actionValue);
                    else
                        action = Source.getDictionaryFromID(PdfValueParser.IntParseFast(actionValue.Split(new char[] { ' ', '\n' })[0]));
                    if (annotation["/T"] != null)
                        info.apiv = Source.StringReader(annotation["/T"]);
                    if (action["/URI"] != null)
                        info.apiw = Source.StringReader(action["/URI"]);
                    if (string.IsNullOrEmpty(info.apiw) && annotation["/AP"] != null)
                        info.apiw = ResolveAppearance(annotation["/AP"]);
                    if (annotation["/Rect"] != null)
                    {
                        string rectValue = annotation["/Rect"];
                        // For links, a /Rect value for which gqi reports true with 'R' is first
                        // replaced through gcc before it is parsed.
                        if (PdfValueParser.gqi(rectValue, 'R'))
                        {
                            rectValue = Source.gcc(rectValue);
                        }
                        double[] rect = ParseRectangle(rectValue);
                        info.apix = new RectangleF((float)rect[0], (float)rect[1], (float)rect[2], (float)rect[3]);
                    }
                    infos.Add(info);
                }
            }
        }
        return infos.ToArray();
    }
    /// <summary>
    /// Reads and writes HasErrors directly.
    /// </summary>
    public bool Hidden
    {
        get
        {
            return HasErrors;
        }
        set
        {
            HasErrors = value;
        }
    }
    /// <summary>
    /// Returns 0 until the setter has run once, because only the setter sets IsRotatedPage. After
    /// that it returns pendingOffset rounded to a whole degree.
    /// </summary>
    public virtual int Rotation
    {
        get
        {
            if (IsRotatedPage)
                return (int)Math.Round(pendingOffset, 0);
            return 0;
        }
        set
        {
            pendingOffset = value;
            // Brings the angle into the range 0 to 360, with 360 itself kept. For example, 450
            // becomes 90, -90 becomes 270 and 720 becomes 360.
            while (pendingOffset > 360)
                pendingOffset -= 360;
            while (pendingOffset < 0)
                pendingOffset += 360;
            if (!IsRotatedPage)
                IsRotatedPage = true;
        }
    }
    public double Width
    {
        get
        {
            return ExtentX - OriginX;
        }
    }
    public double Height
    {
        get
        {
            return ExtentY - OriginY;
        }
    }
    /// <summary>
    /// With AutoWrap and exactly four margins, the margins are read as left, bottom, right and top.
    /// For example, [10, 20, 110, 220] gives the rectangle (10, 20, 100, 200). Otherwise the page
    /// origin and its bound size are used.
    /// </summary>
    internal RectangleF GetBounds(bool ignoreMargins = false)
    {
        if (!ignoreMargins && AutoWrap && Margins != null && Margins.Length == 4)
            return new RectangleF((float)Margins[0], (float)Margins[1], (float)(Margins[2] - Margins[0]), (float)(Margins[3] - Margins[1]));
        return new RectangleF((float)OriginX, (float)OriginY, (float)BoundWidth, (float)BoundHeight);
    }
    public double BoundWidth
    {
        get
        {
            // Computed on the first read and kept in cachedWidth. A stored value of zero or less
            // counts as not cached, so it is recomputed on each read.
            if (cachedWidth < double.Epsilon)
            {
                double width = ExtentX - OriginX;
                if (HasMatrix)
                {
                    double angle = Rotation * Math.PI / 180;
                    double height = ExtentY - OriginY;
                    // With HasMatrix this is the width of the rotated box. For a 600 by 800 box at
                    // 90 degrees it gives 800*1 + 600*0 = 800. Rounding to six places clears the
                    // tiny remainder of cos(pi/2).
                    width = height * (Math.Abs(Math.Sin(angle))) + width * (Math.Abs(Math.Cos(angle)));
                    width = Math.Round(width, 6);
                }
                cachedWidth = width;
            }
            return cachedWidth;
        }
        protected set
        {
            cachedWidth = value;
        }
    }
    public double BoundHeight
    {
        get
        {
            // Cached the same way as BoundWidth, and at 90 degrees the two sides swap in the same
            // manner.
            if (cachedHeight < double.Epsilon)
            {
                double height = ExtentY - OriginY;
                if (HasMatrix)
                {
                    double angle = Rotation * Math.PI / 180;
                    double width = ExtentX - OriginX;
                    height = width * (Math.Abs(Math.Sin(angle))) + height * (Math.Abs(Math.Cos(angle)));
                    height = Math.Round(height, 6);
                }
                cachedHeight = height;
            }
            return cachedHeight;
        }
        protected set
        {
            cachedHeight = value;
        }
    }
    /// <summary>
    /// Converts a box given from the top down (x, y, width, height) into the bottom-up Clip edges.
    /// For example, with BoundHeight 800, OriginY 0, y 100 and height 50, ClipBottom becomes 650
    /// and ClipTop becomes 700.
    /// </summary>
    public void SetLayout(double x, double y, double width, double height)
    {
        if (AutoWrap && Margins != null && Margins.Length == 4)
        {
            ClipLeft = x + Margins[0];
            ClipRight = x + width + Margins[0];
            // In the margin branch, a negative Margins[3] is added to y, while a positive one has
            // y subtracted from it.
            if (Margins[3] < 0)
            {
                ClipBottom = Margins[3] + y + height;
                ClipTop = Margins[3] + y;
            }
            else
            {
                ClipBottom = Margins[3] - y - height;
                ClipTop = Margins[3] - y;
            }
            return;
        }
        ClipLeft = x + OriginX;
        ClipRight = x + width + OriginX;
        // At 180 degrees, y is used as given, without flipping against BoundHeight.
        if (Rotation == 180)
        {
            ClipBottom = y;
            ClipTop = y + height;
        }
        else
        {
            ClipBottom = BoundHeight - y - height + OriginY;
            ClipTop = BoundHeight - y + OriginY;
        }
    }
    /// <summary>
    /// Sets the Clip edges from corners that are already bottom-up. With AutoWrap and four margins,
    /// the left and bottom margins shift all four edges.
    /// </summary>
    internal void SetCorners(double left, double bottom, double right, double top)
    {
        if (AutoWrap && Margins != null && Margins.Length == 4)
        {
            ClipLeft = left + Margins[0];
            ClipBottom = bottom + Margins[1];
            ClipRight = right + Margins[0];
            ClipTop = top + Margins[1];
            return;
        }
        ClipLeft = left;
        ClipBottom = bottom;
        ClipRight = right;
        ClipTop = top;
    }
    /// <summary>
    /// Resets the clip to the full bound box. The crop box is updated afterwards only when AutoWrap
    /// is set and Source.fxd is not On.
    /// </summary>
    public void UpdateCorners()
    {
        ClipLeft = OriginX;
        ClipBottom = OriginY;
        ClipRight = OriginX + BoundWidth;
        ClipTop = BoundHeight + OriginY;
        if (AutoWrap && Source.fxd != Toggle2.On)
            UpdateCropBox();
    }
    /// <summary>
    /// True when every Clip edge lies within 0.00005 of the bound box, or when the clip reaches
    /// past the box on all four sides. It is false as soon as any edge lies inside the box.
    /// </summary>
    public bool IsAligned()
    {
        if (Math.Abs(ClipLeft - OriginX) < 0.00005 && Math.Abs(ClipRight - (OriginX + BoundWidth)) < 0.00005 &&
            Math.Abs(ClipBottom - OriginY) < 0.00005 && Math.Abs(ClipTop - (OriginY + BoundHeight)) < 0.00005)
        {
            return true;
        }
        if (ClipLeft > OriginX || ClipRight < OriginX + BoundWidth || ClipBottom > OriginY)
        {
            return false;
        }
        return !(ClipTop < OriginY + BoundHeight);
    }
    protected string Name
    {
        get
        {
            return SourcePath;
        }
        set
        {
            SourcePath = value;
        }
    }
    public int Index
    {
        get
        {
            return PageNumber;
        }
    }
    public PdfDictionary2 Dictionary
    {
        get
        {
            return acroForm;
        }
    }
    /// <summary>
    /// includeStamps is turned on only for this refresh and turned off afterwards, so other
    /// refreshes leave stamps out. The runs are then read from InputRuns.
    /// </summary>
    public List<TextRun2> GetAnnotations(bool readOnly, bool noView, bool print)
    {
        includeStamps = true;
        RefreshAnnotations(readOnly, noView, print);
        includeStamps = false;
        return InputRuns;
    }
    /// <summary>
    /// Another name for Images. Reading or assigning either one affects the same list.
    /// </summary>
    internal List<TextRun2> ChildList { get => Images; set => Images = value; }
    #endregion

    #region Factory

    public static TextLayout Create(int objectNumber, ref PdfDocument3 document, double horizontalScale, double verticalScale, double[] margins)
    {
        return new TextLayout(objectNumber, document, horizontalScale, verticalScale, margins);
    }
    #endregion

    #region Delegates

    /// <summary>
    /// Callback for a nested form met while processing operators. A child layout, using the form's
    /// /BBox as its margins, collects the form's runs with the last read-only, no-view and print
    /// settings.
    /// </summary>
    internal virtual TextRun2[] RenderChildren(AnnotationFactory factory, PdfDictionary2 form, int objectNumber, ref PdfDocument3 document, ContentStreamTextParser parser)
    {
        string boundingBox = document.gdh(form["/BBox"]);
        double[] bounds = PdfValueParser.gob(boundingBox);
        List<TextRun2> runs = new List<TextRun2>();
        TextLayout layout = Create(objectNumber, ref document, HorizontalScale, ScaleY, bounds);
        List<TextRun2> childRuns = layout.CollectAnnotations(lastReadOnly, lastNoView, lastPrint, parser);
        if (childRuns != null)
            runs.AddRange(childRuns.ToArray());
        // A soft mask whose name is anything other than /none (case ignored) is loaded by object
        // number or parsed inline. Only its /G entry, and only when that entry is an object
        // reference, is read.
        if (parser.TextState.softmask != null && parser.TextState.softmask.ToLower() != "/none")
        {
            int maskNumber = 0;
            PdfDictionary2 softMask = null;
            if (PdfValueParser.isPDFObject(parser.TextState.softmask, out maskNumber))
                softMask = document.getDictionaryFromID(maskNumber);
            else
                softMask = new PdfDictionary2(parser.TextState.softmask);
            if (PdfValueParser.isPDFObject(softMask["/G"], out maskNumber))
            {
                layout = Create(maskNumber, ref document, HorizontalScale, ScaleY, bounds);
                // The bounding box corners are ordered with Min and Max so that the extents exceed
                // the origins, and UpdateCorners then sets the clip to that box.
                layout.OriginX = Math.Min(bounds[0], bounds[2]);
                layout.ExtentX = Math.Max(bounds[0], bounds[2]);
                layout.OriginY = Math.Min(bounds[1], bounds[3]);
                layout.ExtentY = Math.Max(bounds[1], bounds[3]);
                layout.UpdateCorners();
                childRuns = layout.CollectAnnotations(lastReadOnly, lastNoView, lastPrint, null);
                if (childRuns != null)
                {
                    // Each run read from the mask group gets its Paint from the parser's current
                    // text state.
                    foreach (TextRun2 run in childRuns)
                        run.Paint = parser.TextState.hjh();
                    runs.AddRange(childRuns.ToArray());
                }
            }
        }
        // Disposes the layout that the layout variable holds at this point, before the collected
        // runs are returned.
        layout.Dispose();
        return runs.ToArray();
    }
    #endregion
}
