/*
 * Turns the operators of a PDF page content stream, handed over one at a time, into TextRun2
 * objects: text runs with decoded characters, per-glyph advances and start and end matrices, and
 * path runs with accumulated path data plus fill, stroke and clip flags. ProcessOperation is the
 * entry point: it tidies each operator label, then routes path operators to ProcessPathOperation,
 * color operators to ProcessColorOperation and everything else to ProcessTextOperation. State
 * shared across calls includes the current transform, the text matrices, the current font, the
 * DrawState/GraphicsState2 pair, a q/Q save stack, and CurrentTextSegment, which collects path
 * segments until a paint, clip or end-path operator takes it. For each string byte, MapGlyph
 * decodes a character code through the font's mappings and moves the text matrices by the glyph
 * width.
 */
using PDFCore.Font;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Globalization;
using System.Text;

internal class ContentStreamTextParser
{
    /// <summary>
    /// Page clip rectangle. It is passed to PathBuilder2 for every built path, and in ClipEvenOdd
    /// it is multiplied by scaleX/scaleY to compare a clip path with the whole page.
    /// </summary>
    public double ClipX1;

    public double ClipY1;

    public double ClipX2;

    public double ClipY2;

    /// <summary>
    /// Only forwarded to PathBuilder2.BuildPathPair together with the clip, scale, offset and
    /// rotation values.
    /// </summary>
    private double baseResolution;

    /// <summary>
    /// Horizontal factor that, with scaleY, maps the clip rectangle into the coordinates of the
    /// paths returned by PathBuilder2 when W* tests for a full-page clip.
    /// </summary>
    private double scaleX;

    private double scaleY;

    public static bool EnableDiagnostics;

    /// <summary>
    /// Snapshot of textRenderMatrix taken before the first glyph of a show-text operator. A TJ
    /// adjustment that comes before any glyph shifts it, so the run's start point includes that
    /// leading kern.
    /// </summary>
    private Matrix3 textStartMatrix;

    /// <summary>
    /// Built fresh for each show-text operator and advanced by every glyph width and, at the end,
    /// by the summed TJ adjustments, so after a run it points just past the last glyph.
    /// </summary>
    private Matrix3 textRenderMatrix;

    /// <summary>
    /// Holds only the horizontal advance made since the last BT, Tm, Td or cm, which reset it. Each
    /// show-text operator adds its translation into textRenderMatrix, so a second Tj continues
    /// where the first one stopped without changing PendingTransform.
    /// </summary>
    private Matrix3 textLineMatrix;

    /// <summary>
    /// Text matrix set by Tm and shifted by Td, TD and T*. It is reset at BT and created on demand
    /// if a text operator arrives before any BT.
    /// </summary>
    internal Matrix3 PendingTransform;

    /// <summary>
    /// Font resources keyed by the name used in Tf operands, e.g. "/F1". The constructor fills a
    /// new dictionary with the caller's entries, so later adds or removes on the caller's
    /// dictionary don't reach the parser.
    /// </summary>
    private Dictionary<string, PdfFont> fonts;

    /// <summary>
    /// Starts as a font built from the default font name and is replaced by Tf only when the named
    /// resource exists. It is pushed and popped with q/Q.
    /// </summary>
    private PdfFont currentFont;

    /// <summary>
    /// The ten color-setting operators. Membership decides both the slash spacing in
    /// ProcessOperation and routing to ProcessColorOperation.
    /// </summary>
    private OperatorSet<Status> colorOperators;

    /// <summary>
    /// Path construction and painting operators, plus the line, dash, flatness, miter and ExtGState
    /// operators and BX/EX. When graphics are skipped they fall through to ProcessTextOperation and
    /// produce nothing.
    /// </summary>
    private OperatorSet<Status> pathOperators;

    public const double DefaultStrokeWidth = 0.44999998807907104;

    public const double DefaultMiterLimit = 0.3100000023841858;

    /// <summary>
    /// Selects the alternate translation formula in the cm handler, which rotates the new offsets
    /// by the current rotation angle instead of transforming them through the whole matrix.
    /// </summary>
    public bool IsRotatedText = false;

    /// <summary>
    /// When true, a character code that maps to several UTF-16 units is split into one entry per
    /// unit, each with an equal share of the advance.
    /// </summary>
    private bool splitMultiCharGlyphs = true;

    /// <summary>
    /// baseOffset, the rotation centre and the rotation angle are passed to PathBuilder2. The
    /// rotation is also applied about the centre to every text render matrix whenever it is
    /// non-zero.
    /// </summary>
    private double baseOffset = 0.0;

    private double rotationCenterX = 0.0;

    private double rotationCenterY = 0.0;

    private int rotation = 0;

    private PdfDocument3 document = null;

    /// <summary>
    /// Path being built from m, l, c, v, y, re and h segments, one operator per CRLF-terminated
    /// line. It is null when no path is open. Paint, n and W* operators hand it out or discard it
    /// and set it back to null.
    /// </summary>
    internal TextRun2 CurrentTextSegment = null;

    public bool ExtractAllText = true;

    /// <summary>
    /// Text-state values kept under field names that differ from their content: Tf stores the font
    /// size in ScaleX, Tc in OffsetY, Tw in SkewX, Tz in ScalePercent, TL in Rotation, Ts in Shear,
    /// and Tr in OffsetX.
    /// </summary>
    public DrawState CurrentGraphicsState = new DrawState();

    public Hashtable PatternResources = null;

    /// <summary>
    /// Maps shading names such as the operand of sh to either an indirect reference string or an
    /// inline dictionary string. Any other value makes sh throw.
    /// </summary>
    public Hashtable ShadingResources = null;

    /// <summary>
    /// Maps pattern names to entries that ResolveColor appends to a /Pattern color space string.
    /// </summary>
    public Hashtable NamedPatterns = null;

    /// <summary>
    /// Line, dash, color, alpha and clip state. A clone of it goes into every emitted path run, and
    /// q/Q saves and restores its fields one by one.
    /// </summary>
    public GraphicsState2 TextState = new GraphicsState2();

    /// <summary>
    /// Set when W or W* arrives before any path segment exists. The next fill or stroke builds the
    /// clip from its own path through ApplyPendingClip and clears both flags.
    /// </summary>
    private bool pendingNonZeroClip = false;

    private bool pendingEvenOddClip = false;

    internal bool SuppressTextOutput = false;

    internal bool ReverseRtlText = false;

    /// <summary>
    /// q pushes a RenderContext here and Q pops the top one. A Q with an empty stack is ignored, so
    /// unbalanced Q operators do not throw.
    /// </summary>
    private List<RenderContext> stateStack = new List<RenderContext>();

    private Matrix3 ctm = new Matrix3();

    /// <summary>
    /// Each of these five characters is built from two big-endian UTF-16 bytes. MapGlyph compares
    /// the previous output character against them and, when one is followed by a space, drops the
    /// space and adds its width to the previous advance.
    /// </summary>
    private char ligatureFl = Encoding.BigEndianUnicode.GetString(new byte[2] { 251, 2 })[0];

    private char ligatureFi = Encoding.BigEndianUnicode.GetString(new byte[2] { 251, 1 })[0];

    private char ligatureFf = Encoding.BigEndianUnicode.GetString(new byte[2] { 251, 0 })[0];

    private char ligatureFfi = Encoding.BigEndianUnicode.GetString(new byte[2] { 251, 3 })[0];

    private char ligatureFfl = Encoding.BigEndianUnicode.GetString(new byte[2] { 251, 4 })[0];

    /// <summary>
    /// The clip arguments come in the order x1, x2, y1, y2, which differs from the field layout. A
    /// null or empty font dictionary yields an empty map, so every Tf keeps the default font.
    /// </summary>
    public ContentStreamTextParser(ref PdfDocument3 document, string defaultFontName, Dictionary<string, PdfFont> fonts, int rotation, double rotationCenterX, double rotationCenterY, double baseOffset, double baseResolution, double clipX1, double clipX2, double clipY1, double clipY2, double scaleX, double scaleY, bool splitMultiCharGlyphs)
    {
        this.splitMultiCharGlyphs = splitMultiCharGlyphs;
        this.scaleX = scaleX;
        this.scaleY = scaleY;
        this.baseOffset = baseOffset;
        ClipX1 = clipX1;
        ClipX2 = clipX2;
        ClipY1 = clipY1;
        ClipY2 = clipY2;
        this.baseResolution = baseResolution;
        this.document = document;
        this.rotationCenterY = rotationCenterY;
        this.rotationCenterX = rotationCenterX;
        this.rotation = rotation;
        if (fonts != null && fonts.Count > 0)
        {
            this.fonts = new Dictionary<string, PdfFont>(fonts);
        }
        else
        {
            this.fonts = new Dictionary<string, PdfFont>();
        }

        currentFont = new PdfFont(defaultFontName);
        colorOperators = CreateColorOperators();
        pathOperators = CreatePathOperators();
    }

    public Matrix3 GetCurrentTransform()
    {
        return ctm.Clone();
    }

    public void SetCurrentTransform(Matrix3 transform)
    {
        ctm = transform.Clone();
    }

    /// <summary>
    /// Both text matrices restart at BT, so positioning from an earlier text object does not carry
    /// over. ctm, fonts and text state are left as they are.
    /// </summary>
    public void BeginTextObject()
    {
        LogOperation("BT");
        PendingTransform = new Matrix3();
        textLineMatrix = new Matrix3();
    }

    /// <summary>
    /// Together with the path set below, this set decides the route for every operator. Any type in
    /// neither set counts as a text or state operator.
    /// </summary>
    private OperatorSet<Status> CreateColorOperators()
    {
        OperatorSet<Status> operators = new OperatorSet<Status>();
        operators.Add(Status.SetFillColor);
        operators.Add(Status.SetStrokeColor);
        operators.Add(Status.SetFillColorN);
        operators.Add(Status.SetStrokeColorN);
        operators.Add(Status.SetFillRgb);
        operators.Add(Status.SetStrokeRgb);
        operators.Add(Status.SetFillGray);
        operators.Add(Status.SetStrokeGray);
        operators.Add(Status.SetFillCmyk);
        operators.Add(Status.SetStrokeCmyk);
        return operators;
    }

    private OperatorSet<Status> CreatePathOperators()
    {
        OperatorSet<Status> operators = new OperatorSet<Status>();
        operators.Add(Status.BeginCompatibility);
        operators.Add(Status.EndCompatibility);
        operators.Add(Status.SetDash);
        operators.Add(Status.PaintShading);
        operators.Add(Status.LineTo);
        operators.Add(Status.Rectangle);
        operators.Add(Status.CurveTo);
        operators.Add(Status.CurveToV);
        operators.Add(Status.CurveToY);
        operators.Add(Status.ClosePath);
        operators.Add(Status.Clip);
        operators.Add(Status.ClipEvenOdd);
        operators.Add(Status.EndPath);
        operators.Add(Status.CloseFillStrokeEvenOdd);
        operators.Add(Status.CloseFillStroke);
        operators.Add(Status.FillStrokeEvenOdd);
        operators.Add(Status.FillStroke);
        operators.Add(Status.FillEvenOdd);
        operators.Add(Status.Fill);
        operators.Add(Status.SetLineCap);
        operators.Add(Status.SetLineJoin);
        operators.Add(Status.SetLineWidth);
        operators.Add(Status.MoveTo);
        operators.Add(Status.CloseStroke);
        operators.Add(Status.Stroke);
        operators.Add(Status.SetExtGState);
        operators.Add(Status.SetFlatness);
        operators.Add(Status.SetMiterLimit);
        return operators;
    }

    /// <summary>
    /// Requires a non-empty Label, because the last character is read to recognise the ' and "
    /// operators. The returned run is null for operators that only change state.
    /// </summary>
    public TextRun2 ProcessOperation(IDescribable operation, bool collectText, bool skipGraphics)
    {
        // Putting a space before each slash lets a name operand written directly after a number or
        // another name split out as its own token, e.g. "/P0 scn" becomes " /P0 scn".
        if (colorOperators.Contains(operation.Type))
        {
            operation.Label = operation.Label.Replace("/", " /");
        }

        // Tj, TJ, ' and " keep their labels untouched by operand normalisation, so their string
        // bytes reach the text decoder exactly as written.
        if (operation.Type != Status.ShowText && operation.Type != Status.ShowTextArray && operation.Label[operation.Label.Length - 1] != '\'' && operation.Label[operation.Label.Length - 1] != '"')
        {
            operation.Label = PdfValueParser.NormalizeOperands(operation.Label);
        }

        // With skipGraphics set, path operators go on to ProcessTextOperation. No case there
        // handles them, so they return null and the path state is never touched.
        if (!skipGraphics && pathOperators.Contains(operation.Type))
        {
            return ProcessPathOperation(operation);
        }

        if (!colorOperators.Contains(operation.Type))
        {
            return ProcessTextOperation(operation, collectText);
        }

        ProcessColorOperation(operation);
        return null;
    }

    /// <summary>
    /// The first segment creates the run and captures ctm and both states at the moment the path
    /// starts. Later segments only append. For example, "10 20 m" then "30 40 l" give PathData "10
    /// 20 m\r\n30 40 l\r\n".
    /// </summary>
    private void AppendPathSegment(string segment)
    {
        if (CurrentTextSegment == null)
        {
            CurrentTextSegment = new TextRun2(ctm.Clone(), TextState.Clone(), CurrentGraphicsState.Clone(), segment, PdfValueParser.FontFlags.Path);
            CurrentTextSegment.Append("\r\n");
        }
        else
        {
            CurrentTextSegment.Append(segment);
            CurrentTextSegment.Append("\r\n");
        }
    }

    /// <summary>
    /// Only called from fill and stroke handlers when a W or W* arrived before the path existed. A
    /// pending non-zero clip wins if both flags are set, and the path itself stays in
    /// CurrentTextSegment to be painted afterwards.
    /// </summary>
    private void ApplyPendingClip()
    {
        PathPair paths = PathBuilder2.BuildPathPair(ref CurrentTextSegment, ClipX1, ClipX2, ClipY1, ClipY2, scaleX, scaleY, baseOffset, rotation, baseResolution);
        if (pendingNonZeroClip)
        {
            paths.SecondPath.FillMode = FillMode.Winding;
        }
        else
        {
            paths.SecondPath.FillMode = FillMode.Alternate;
        }

        TextState.ClipPaths.Add(paths.SecondPath);
        pendingEvenOddClip = pendingNonZeroClip = false;
    }

    private TextRun2 ProcessPathOperation(IDescribable operation)
    {
        TextRun2 result = null;
        switch (operation.Type)
        {
            case Status.BeginCompatibility:
            case Status.EndCompatibility:
                break;
            // The label looks like "[3 0 2] 1 d". The two trailing characters " d" are cut off,
            // the phase is read after ']', and the array items are read between the brackets.
            case Status.SetDash:
                {
                    LogOperation(operation.Label);
                    int openIndex = operation.Label.IndexOf("[", StringComparison.InvariantCulture);
                    if (openIndex != -1)
                    {
                        string dash = operation.Label.Substring(openIndex).Trim();
                        dash = dash.Substring(0, dash.Length - 2).Trim();
                        int closeIndex = dash.IndexOf("]", StringComparison.InvariantCulture);
                        float phase = PdfValueParser.ParseFloat(dash.Substring(closeIndex + 1).Trim());
                        dash = dash.Substring(1, closeIndex - 1).Trim();
                        string[] parts = ((dash.Length > 0) ? dash.Split(new char[1] { ' ' }, StringSplitOptions.RemoveEmptyEntries) : new string[0]);
                        List<float> dashes = new List<float>(parts.Length + 1);
                        for (int i = 0; i < parts.Length; i++)
                        {
                            float value = PdfValueParser.ParseFloat(parts[i]);
                            // A zero-length entry is merged into the previous entry by adding the
                            // following value to it. A zero in first position becomes 0.01 first.
                            // Trace: "[3 0 2] 1 d" gives [3], then 0 followed by 2 makes [5], so
                            // the stored array is [5, 1]. "[0 4] 0 d" gives [4.01, 0].
                            if (value == 0f)
                            {
                                if (i == 0)
                                {
                                    dashes.Add(0.01f);
                                }

                                if (i < parts.Length - 1)
                                {
                                    i++;
                                    value = PdfValueParser.ParseFloat(parts[i]);
                                    dashes[dashes.Count - 1] += value;
                                }
                            }
                            else
                            {
                                dashes.Add(value);
                            }
                        }

                        // The phase is stored as the last element of DashArray, not as a separate
                        // field, so readers must treat the final value specially. "[] 0 d" stores
                        // just [0].
                        dashes.Add(phase);
                        TextState.DashArray = dashes.ToArray();
                    }

                    break;
                }
            case Status.PaintShading:
                {
                    // The shading name is the token just before "sh". The resource must be either
                    // an indirect reference or an inline "<<...>>" dictionary, otherwise the
                    // operator throws ContentParseException.
                    string[] parts = operation.Label.Split(' ');
                    int objectNumber = 0;
                    string shadingEntry = (string)ShadingResources[parts[parts.Length - 2]];
                    PdfShading shading;
                    if (PdfValueParser.TryParseReference(shadingEntry, out objectNumber))
                    {
                        shading = new PdfShading(objectNumber, ref document);
                    }
                    else if (PdfValueParser.StartsWithText(shadingEntry, "<<") && PdfValueParser.EndsWithText(shadingEntry, ">>"))
                    {
                        PdfDictionary3 dictionary = new PdfDictionary3(0L, 0, new PdfDictionary2(shadingEntry), (byte[])null);
                        shading = new PdfShading(dictionary, ref document);
                    }
                    else
                    {
                        throw new ContentParseException("invalid shader map");
                    }

                    // A shading becomes its own Fill-flagged run with the fixed text "shading". It
                    // is independent of CurrentTextSegment, which keeps any open path.
                    result = new TextRun2(ctm.Clone(), TextState.Clone(), CurrentGraphicsState.Clone(), "shading", PdfValueParser.FontFlags.Fill, shading);
                    CurrentGraphicsState.Reversed = false;
                    break;
                }
            case Status.MoveTo:
            case Status.LineTo:
                LogOperation(operation.Label);
                AppendPathSegment(operation.Label);
                break;
            case Status.CurveTo:
            case Status.CurveToV:
            case Status.CurveToY:
                // While SuppressTextOutput is set, curve segments are dropped from the path but m
                // and l segments are still kept.
                if (!SuppressTextOutput)
                {
                    LogOperation(operation.Label);
                    AppendPathSegment(operation.Label);
                }

                break;
            case Status.Rectangle:
                {
                    // "x y w h re" is rewritten as explicit m, l, l, l and h lines so downstream
                    // path building only has to handle those operators. Labels with fewer than
                    // five tokens are appended unchanged.
                    string[] parts = operation.Label.Split(' ');
                    if (parts.Length >= 5)
                    {
                        double x = PdfValueParser.ParseFloat(parts[parts.Length - 5]);
                        double y = PdfValueParser.ParseFloat(parts[parts.Length - 4]);
                        double width = PdfValueParser.ParseFloat(parts[parts.Length - 3]);
                        double height = PdfValueParser.ParseFloat(parts[parts.Length - 2]);
                        // A zero width or height is widened to 0.05 so the rectangle keeps some
                        // area. For example, "10 20 0 5 re" gets a right edge of 10.05.
                        if (width == 0.0)
                        {
                            width = 0.05000000074505806;
                        }

                        if (height == 0.0)
                        {
                            height = 0.05000000074505806;
                        }

                        string left = x.ToString(CultureInfo.InvariantCulture);
                        string bottom = y.ToString(CultureInfo.InvariantCulture);
                        string right = (x + width).ToString(CultureInfo.InvariantCulture);
                        string top = (y + height).ToString(CultureInfo.InvariantCulture);
                        operation.Label = string.Concat(new string[]
                        {
                            left, " ", bottom, " m\r\n",
                            right, " ", bottom, " l\r\n",
                            right, " ", top, " l\r\n",
                            left, " ", top, " l\r\n",
                            " h\r\n"
                        });
                    }

                    LogOperation(operation.Label);
                    AppendPathSegment(operation.Label);
                    break;
                }
            case Status.ClosePath:
                LogOperation(operation.Label);
                // The h is added only if PathData doesn't already end with one, because rectangles
                // and earlier closes have appended it already.
                if (CurrentTextSegment != null && !PdfValueParser.EndsWithSequence(CurrentTextSegment.PathData, "h\r\n"))
                {
                    CurrentTextSegment.Append("h\r\n");
                }

                break;
            case Status.Clip:
                // With no path yet, the clip is deferred to the next fill or stroke. Otherwise it
                // is built at once with the non-zero winding rule. The path stays in
                // CurrentTextSegment, so a following n or paint operator still consumes it.
                if (CurrentTextSegment == null)
                {
                    pendingNonZeroClip = true;
                }
                else
                {
                    PathPair paths = PathBuilder2.BuildPathPair(ref CurrentTextSegment, ClipX1, ClipX2, ClipY1, ClipY2, scaleX, scaleY, baseOffset, rotation, baseResolution);
                    GraphicsPath clipPath = paths.SecondPath;
                    clipPath.FillMode = FillMode.Winding;
                    TextState.ClipPaths.Add(clipPath);
                    paths.Reset();
                    paths.Dispose();
                }

                break;
            case Status.ClipEvenOdd:
                // Unlike W, W* sets CurrentTextSegment to null after building the clip, so a
                // following n or paint operator finds no path to emit.
                if (CurrentTextSegment == null)
                {
                    pendingEvenOddClip = true;
                }
                else
                {
                    LogOperation(operation.Label);
                    PathPair paths = PathBuilder2.BuildPathPair(ref CurrentTextSegment, ClipX1, ClipX2, ClipY1, ClipY2, scaleX, scaleY, baseOffset, rotation, baseResolution);
                    paths.SecondPath.FillMode = FillMode.Alternate;
                    RectangleF bounds = paths.SecondPath.GetBounds();
                    RectangleF pageBounds = new RectangleF((float)(ClipX1 * scaleX), (float)(ClipY1 * scaleY), (float)((ClipX2 - ClipX1) * scaleX), (float)((ClipY2 - ClipY1) * scaleY));
                    // The bounds match the page if they contain it, or if each of x, y, width and
                    // height is within 1 unit of it. Example: page 0,0,612,792 at scale 1 and clip
                    // bounds 0.5,0,612,792 count as a match.
                    bool coversPage = bounds.Contains(pageBounds) || (Math.Abs(bounds.X - pageBounds.X) < 1.0 && Math.Abs(bounds.Y - pageBounds.Y) < 1.0 && Math.Abs(bounds.Width - pageBounds.Width) < 1.0 && Math.Abs(bounds.Height - pageBounds.Height) < 1.0);
                    // An empty clip is never stored. A four-point path that matches the page is
                    // also left out, because it would not restrict anything.
                    if (!bounds.IsEmpty && (paths.SecondPath.PathPoints.Length != 4 || !coversPage))
                    {
                        TextState.ClipPaths.Add(paths.SecondPath);
                    }

                    CurrentTextSegment = null;
                }

                break;
            case Status.EndPath:
                LogOperation(operation.Label);
                // "n" emits the collected path as an unpainted Path run with the current states.
                // The states are captured now rather than when the path began, so changes made in
                // between apply.
                if (CurrentTextSegment != null && CurrentTextSegment.Length > 0)
                {
                    CurrentTextSegment.GraphicsState = TextState.Clone();
                    CurrentTextSegment.DrawState = CurrentGraphicsState.Clone();
                    CurrentTextSegment.Flags = PdfValueParser.FontFlags.Path;
                    result = CurrentTextSegment.Clone();
                    CurrentTextSegment = null;
                    CurrentGraphicsState.Reversed = false;
                }

                break;
            case Status.Fill:
            case Status.FillEvenOdd:
            case Status.FillStroke:
            case Status.FillStrokeEvenOdd:
            case Status.CloseFillStroke:
            case Status.CloseFillStrokeEvenOdd:
                LogOperation(operation.Label);
                // Paint operators with no open path do nothing and return null.
                if (CurrentTextSegment != null)
                {
                    if (pendingNonZeroClip || pendingEvenOddClip)
                    {
                        ApplyPendingClip();
                    }

                    // All fill variants close the path before it is emitted, including f and B,
                    // not only the b forms.
                    if (!PdfValueParser.EndsWithSequence(CurrentTextSegment.PathData, "h\r\n"))
                    {
                        CurrentTextSegment.Append("h\r\n");
                    }

                    CurrentTextSegment.GraphicsState = TextState.Clone();
                    CurrentTextSegment.DrawState = CurrentGraphicsState.Clone();
                    // f*, B* and b* use the even-odd flag and the others use Fill. Every variant
                    // except f and f* also gets the Stroke flag, so B and b yield Fill plus
                    // Stroke.
                    if (operation.Type == Status.CloseFillStrokeEvenOdd || operation.Type == Status.FillStrokeEvenOdd || operation.Type == Status.FillEvenOdd)
                    {
                        CurrentTextSegment.Flags = PdfValueParser.FontFlags.EvenOddFill;
                    }
                    else
                    {
                        CurrentTextSegment.Flags = PdfValueParser.FontFlags.Fill;
                    }

                    if (operation.Type != Status.FillEvenOdd && operation.Type != Status.Fill)
                    {
                        CurrentTextSegment.Flags |= PdfValueParser.FontFlags.Stroke;
                    }

                    result = CurrentTextSegment.Clone();
                    CurrentTextSegment = null;
                    CurrentGraphicsState.Reversed = false;
                }

                break;
            case Status.Stroke:
            case Status.CloseStroke:
                LogOperation(operation.Label);
                if (CurrentTextSegment == null)
                {
                    return null;
                }

                if (pendingNonZeroClip || pendingEvenOddClip)
                {
                    ApplyPendingClip();
                }

                // Only s closes the path. S strokes it open, leaving a polyline open.
                if (!PdfValueParser.EndsWithSequence(CurrentTextSegment.PathData, "h\r\n") && operation.Type != Status.Stroke)
                {
                    CurrentTextSegment.Append("h\r\n");
                }

                CurrentTextSegment.GraphicsState = TextState.Clone();
                CurrentTextSegment.DrawState = CurrentGraphicsState.Clone();
                CurrentTextSegment.Flags = PdfValueParser.FontFlags.Stroke;
                result = CurrentTextSegment.Clone();
                CurrentTextSegment = null;
                CurrentGraphicsState.Reversed = false;
                break;
            case Status.SetLineCap:
                {
                    string[] parts = operation.Label.Split(' ');
                    TextState.LineCap = PdfValueParser.ParseInt(parts[parts.Length - 2]);
                    break;
                }
            case Status.SetLineJoin:
                {
                    string[] parts = operation.Label.Split(' ');
                    TextState.DashPhase = PdfValueParser.ParseInt(parts[parts.Length - 2]);
                    break;
                }
            case Status.SetLineWidth:
                {
                    string[] parts = operation.Label.Split(' ');
                    TextState.LineWidth = PdfValueParser.ParseFloat(parts[parts.Length - 2]);
                    break;
                }
            case Status.SetExtGState:
                {
                    string[] parts = operation.Label.Split(' ');
                    // The named ExtGState is applied by AnnotationFactory. TextState,
                    // PatternResources and document are passed by reference, so the call may
                    // replace any of them.
                    AnnotationFactory.ApplyExtGState(ref TextState, ref PatternResources, ref document, parts[parts.Length - 2]);
                    break;
                }
            case Status.SetFlatness:
                {
                    string[] parts = operation.Label.Split(' ');
                    double previous = TextState.FlatnessTolerance;
                    // If the operand fails to parse, the previous flatness is put back, so a bad
                    // "i" leaves the state unchanged.
                    try
                    {
                        TextState.FlatnessTolerance = PdfValueParser.ParseFloat(parts[parts.Length - 2]);
                    }
                    catch
                    {
                        TextState.FlatnessTolerance = previous;
                    }

                    break;
                }
            case Status.SetMiterLimit:
                {
                    string[] parts = operation.Label.Split(' ');
                    if (parts.Length >= 2)
                    {
                        TextState.TextScale = PdfValueParser.ParseFloat(parts[parts.Length - 2]);
                    }

                    break;
                }
        }

        return result;
    }

    private void ProcessColorOperation(IDescribable operation)
    {
        Status type = operation.Type;
        // Each group writes its color and the returned color space back into the same TextState
        // pair. ResolveColor may change the space, e.g. "rg" switches it to /DeviceRGB.
        if (type == Status.SetStrokeColor || type == Status.SetStrokeColorN || type == Status.SetStrokeRgb || type == Status.SetStrokeGray || type == Status.SetStrokeCmyk)
        {
            TextState.StrokeColorSpace = ResolveColor(operation.Label, TextState.StrokeColorSpace, TextState.StrokeAlpha, ref TextState.StrokeColor);
            return;
        }

        if (type == Status.SetFillColor || type == Status.SetFillColorN || type == Status.SetFillRgb || type == Status.SetFillGray || type == Status.SetFillCmyk)
        {
            TextState.FillColorSpace = ResolveColor(operation.Label, TextState.FillColorSpace, TextState.FillAlpha, ref TextState.FillColor);
        }
    }

    /// <summary>
    /// operands is the full label with the operator last, so parts[parts.Length - 2] is always the
    /// last operand. The method returns the resolved color space string and writes the ARGB result
    /// through color. The alpha comes from the current fill or stroke alpha.
    /// </summary>
    private string ResolveColor(string operands, string colorSpace, double alpha, ref Color color)
    {
        string[] parts = operands.Split(' ');
        int red = 0;
        int green = 0;
        int blue = 0;
        int opacity = 0;
        if (PdfValueParser.StartsWithText(colorSpace, "/DeviceN") && (!(PdfValueParser.HasSuffix(operands.ToLower(), "k") || PdfValueParser.HasSuffix(operands.ToLower(), "g")) || !(colorSpace.IndexOf("", StringComparison.InvariantCulture) > -1)))
        {
            // In the DeviceN branch, every token except the operator is a component and is
            // converted to RGB by ColorSpaceConverter. A null conversion gives black. The alpha
            // here is truncated rather than rounded.
            ColorSpaceConverter converter = new ColorSpaceConverter(colorSpace, document);
            string[] values = PdfValueParser.SplitOperands(operands);
            double[] components = new double[values.Length - 1];
            for (int j = 0; j < components.Length; j++)
            {
                components[j] = PdfValueParser.ParseDouble(values[j]);
            }

            byte[] rgb = converter.ToRgb(components);
            opacity = (int)(255.0 * alpha);
            while (opacity > 255)
            {
                opacity /= 255;
            }

            color = ((rgb == null) ? Color.FromArgb(opacity, 0, 0, 0) : Color.FromArgb(opacity, rgb[0], rgb[1], rgb[2]));
            return colorSpace;
        }

        // "rg" is tested before "g" because "rg" also ends in "g". Testing the lowercase label
        // makes "RG", "K" and "G" match too. Labels with none of these suffixes keep the current
        // space, e.g. sc/scn under /Separation or /Pattern.
        if (PdfValueParser.HasSuffix(operands.ToLower(), "rg"))
        {
            colorSpace = "/DeviceRGB";
        }
        else if (PdfValueParser.HasSuffix(operands.ToLower(), "k"))
        {
            colorSpace = "/DeviceCMYK";
        }
        else if (PdfValueParser.HasSuffix(operands.ToLower(), "g"))
        {
            colorSpace = "/DeviceGray";
        }

        if (PdfValueParser.StartsWithText(colorSpace, "/Pattern"))
        {
            // A name operand such as "/P0" is looked up in NamedPatterns and its value is appended
            // to the space after a single space. A name that is not found throws, and a non-name
            // operand yields "/Pattern/" plus whatever the table holds for it.
            if (PdfValueParser.StartsWithChar(parts[parts.Length - 2], '/'))
            {
                string patternName = parts[parts.Length - 2];
                foreach (DictionaryEntry entry in NamedPatterns)
                {
                    if ((string)entry.Key == patternName)
                    {
                        if (!PdfValueParser.EndsWithText(colorSpace, " "))
                        {
                            colorSpace += " ";
                        }

                        colorSpace += (string)entry.Value;
                        return colorSpace;
                    }
                }

                throw new ContentParseException("cannot find named pattern in context");
            }

            return "/Pattern/" + NamedPatterns[parts[parts.Length - 2]]?.ToString();
        }

        if (colorSpace == "/DeviceRGB")
        {
            try
            {
                // With three or more operands the last three are R, G and B, scaled by 255 and
                // truncated: "1 0.5 0 rg" gives 255, 127, 0. A single operand is used as a gray
                // level for all three.
                if (parts.Length - 4 >= 0)
                {
                    red = (int)(PdfValueParser.ParseFloat(parts[parts.Length - 4]) * 255f);
                    green = (int)(PdfValueParser.ParseFloat(parts[parts.Length - 3]) * 255f);
                    blue = (int)(PdfValueParser.ParseFloat(parts[parts.Length - 2]) * 255f);
                }
                else
                {
                    int level = (int)(PdfValueParser.ParseFloat(parts[parts.Length - 2]) * 255f);
                    green = level;
                    blue = level;
                    red = level;
                }
            }
            catch
            {
                if (parts.Length > 1)
                {
                    int level = (int)(PdfValueParser.ParseFloat(parts[parts.Length - 2]) * 255f);
                    blue = level;
                    green = level;
                    red = level;
                }
                else
                {
                    blue = 0;
                    green = 0;
                    red = 0;
                }
            }
        }
        else if (colorSpace == "/DeviceGray" && parts.Length >= 2)
        {
            int level = (int)(PdfValueParser.ParseFloat(parts[parts.Length - 2]) * 255f);
            green = level;
            blue = level;
            red = level;
        }
        else if (colorSpace == "/DeviceCMYK")
        {
            try
            {
                // The four CMYK components are scaled to bytes and converted by the document's
                // CMYK converter. If that fails, the last operand is used as a gray level.
                byte cyan = (byte)(PdfValueParser.ParseFloat(parts[parts.Length - 5]) * 255f);
                byte magenta = (byte)(PdfValueParser.ParseFloat(parts[parts.Length - 4]) * 255f);
                byte yellow = (byte)(PdfValueParser.ParseFloat(parts[parts.Length - 3]) * 255f);
                byte black = (byte)(PdfValueParser.ParseFloat(parts[parts.Length - 2]) * 255f);
                byte[] rgb = document.CmykConverter.ToRgb(cyan, magenta, yellow, black);
                red = rgb[0];
                green = rgb[1];
                blue = rgb[2];
            }
            catch
            {
                int level = (int)(PdfValueParser.ParseFloat(parts[parts.Length - 2]) * 255f);
                green = level;
                blue = level;
                red = level;
            }
        }
        else if (PdfValueParser.StartsWithText(colorSpace, "/Separation"))
        {
            // A Separation space maps its single tint operand through SeparationColorSpace to RGB.
            SeparationColorSpace separation = new SeparationColorSpace(colorSpace, document);
            double tint = PdfValueParser.ParseFloat(parts[parts.Length - 2]);
            int[] rgb = separation.ToRgb(tint);
            red = rgb[0];
            green = rgb[1];
            blue = rgb[2];
        }

        // Any other color space leaves the components at 0, so the result is black with the
        // current alpha.
        red = Math.Abs(red);
        green = Math.Abs(green);
        blue = Math.Abs(blue);
        while (red > 255)
        {
            red /= 255;
        }

        while (green > 255)
        {
            green /= 255;
        }

        while (blue > 255)
        {
            blue /= 255;
        }

        // The alpha is rounded away from zero: alpha 0.5 gives 127.5, stored as 128.
        opacity = (int)Math.Round(255.0 * alpha, MidpointRounding.AwayFromZero);
        while (opacity > 255)
        {
            opacity /= 255;
        }

        color = Color.FromArgb(opacity, red, green, blue);
        return colorSpace;
    }

    /// <summary>
    /// Tries to decode the bytes collected in codeBytes as one character code. On success it
    /// appends text, advances and widths, records the source bytes, moves both text matrices and
    /// clears codeBytes, then returns true. On false nothing is cleared, so the caller adds the
    /// next byte and retries, which is how two-byte codes are assembled.
    /// </summary>
    private bool MapGlyph(ref List<byte> codeBytes, ref List<double> advances, ref StringBuilder text, ref List<byte> sourceBytes, ref byte lastByte, ref double fontScaleX, ref double fontScaleY, ref List<double> glyphWidths)
    {
        // The first guess maps only the last byte read. The branches below may replace or discard
        // it depending on the encoding and font type.
        ByteBuffer mapped = currentFont.MapCharCode(lastByte);
        byte[] bytes = codeBytes.ToArray();
        // A code of two or more bytes is read big-endian from the first two bytes, e.g. bytes 0x12
        // 0x34 give 0x1234. A single byte is used as is.
        ushort code = (ushort)((bytes.Length > 1) ? ((bytes[0] << 8) + bytes[1]) : bytes[0]);
        string encoding = currentFont.Dictionary["/Encoding"];
        if (encoding != null && PdfValueParser.IndexOfText(encoding, "/KSC") == 0)
        {
            // KSC encodings look the code up in IntegerMap. The result is reversed after
            // BitConverter so the bytes are big-endian on little-endian machines. Unmapped codes
            // below 128 pass through as their own bytes, and any other unmapped code fails.
            if (IntegerMap.Mappings.ContainsKey(code))
            {
                bytes = BitConverter.GetBytes((ushort)IntegerMap.Mappings[code]);
                Array.Reverse(bytes);
                mapped = new ByteBuffer(bytes, 1);
            }
            else
            {
                mapped = ((code < 128) ? new ByteBuffer(bytes, 1) : null);
            }
        }
        else if (!(currentFont.Type != FontType.CIDFontType0 && currentFont.Type != FontType.CIDFontType2) || (currentFont.Type == FontType.Type0 && currentFont.DescendantFont != null && (currentFont.DescendantFont.Type == FontType.CIDFontType2 || currentFont.DescendantFont.Type == FontType.CIDFontType0)))
        {
            // For CID fonts, a failed single-byte lookup falls back to ToUnicode on the whole
            // code, then to the CIDToGID map. A single-byte hit under a one-byte encoding is
            // passed through ToUnicode again.
            if (mapped == null)
            {
                mapped = currentFont.MapToUnicode(bytes);
                if (mapped == null && currentFont.CidToGidMap != null)
                {
                    mapped = currentFont.MapCid(bytes);
                }
            }
            else if (currentFont.FontEncoding != null && mapped.Data.Length == 1 && currentFont.FontEncoding.CodeLength == 1)
            {
                mapped = currentFont.MapToUnicode(mapped.Data);
            }
            else if (codeBytes.Count % 2 != 0 && mapped.Data.Length == 2)
            {
                if (currentFont.ToUnicodeMap != null)
                {
                    if (currentFont.CidSystemInfo == null)
                    {
                        mapped = null;
                    }
                }
                else
                {
                    mapped = null;
                }
            }
        }

        // Fonts without ToUnicode or encoding differences use built-in tables: under Identity-H
        // with a predefined CMap, two-byte codes are looked up in the Japan1 table or the general
        // CID table. Under UniCNS-UTF16 or UniGB-UCS2 the code bytes are used directly as UTF-16
        // text.
        if (currentFont.ToUnicodeMap == null && (currentFont.FontEncoding == null || (currentFont.FontEncoding != null && currentFont.FontEncoding.DifferenceCount == 0)))
        {
            if (encoding == "/Identity-H" && currentFont.DescendantFont.UsesPredefinedCMap)
            {
                PdfDictionary2 systemInfo = new PdfDictionary2(currentFont.DescendantFont.Dictionary["/CIDSystemInfo"]);
                if (systemInfo["/Registry"] == "(Adobe)" && systemInfo["/Ordering"] == "(Japan1)" && bytes.Length == 2)
                {
                    if (code < Placeholder.Japan1Map.Length)
                    {
                        bytes = BitConverter.GetBytes((ushort)Placeholder.Japan1Map[code]);
                        Array.Reverse(bytes);
                        mapped = new ByteBuffer(bytes, 1);
                    }
                }
                else if (bytes.Length == 2 && code < Placeholder.CidMap.Length)
                {
                    bytes = BitConverter.GetBytes(Placeholder.CidMap[code]);
                    Array.Reverse(bytes);
                    mapped = new ByteBuffer(bytes, 1);
                }
            }
            else if (bytes.Length > 1 && encoding != null && (encoding.IndexOf("/UniCNS-UTF16", StringComparison.InvariantCulture) == 0 || encoding.IndexOf("/UniGB-UCS2", StringComparison.InvariantCulture) == 0))
            {
                mapped = new ByteBuffer(bytes, 1);
            }
        }

        if (mapped == null)
        {
            return false;
        }

        // mapped.Offset values are summed into Mode, which ProcessTextOperation resets to 0 before
        // each show-text operator.
        CurrentGraphicsState.Mode += mapped.Offset;
        byte[] originalBytes = codeBytes.ToArray();
        // The width comes from the original code bytes. For Type0 fonts with a CIDFontType0
        // descendant it comes from the CID instead.
        double width = currentFont.GetWidth(originalBytes);
        if (currentFont.Type == FontType.Type0 && currentFont.DescendantFont != null && (currentFont.DescendantFont.Type == FontType.CIDFontType2 || currentFont.DescendantFont.Type == FontType.CIDFontType0))
        {
            ByteBuffer cid = currentFont.MapCid(bytes);
            if (cid != null && currentFont.DescendantFont.Type == FontType.CIDFontType0)
            {
                width = currentFont.GetWidth(cid.Data);
            }
        }

        // The glyph-space width is converted to text space by font size divided by fontScaleX.
        // Example: FontMatrix 0.001 gives fontScaleX 1000, so width 500 at size 12 becomes 6. A
        // TrueType width of -1 is left unscaled.
        if (width != -1.0 || currentFont.Type != FontType.TrueType)
        {
            width *= CurrentGraphicsState.ScaleX / fontScaleX;
        }

        // rawWidth keeps the width before character spacing. Character spacing is then added to
        // the advance of every glyph.
        double rawWidth = width;
        width += CurrentGraphicsState.OffsetY;
        string decoded = "";
        // Multi-unit split: the scaled advance is divided evenly among the UTF-16 units. Example:
        // four mapped bytes, width 10 and Tz 100 give two advances of 5. Word spacing is not
        // applied in this branch.
        if (mapped.Data.Length / 2 > 1 && splitMultiCharGlyphs)
        {
            width *= CurrentGraphicsState.ScalePercent / 100.0;
            width /= mapped.Data.Length / 2;
            for (int j = 0; j < mapped.Data.Length / 2; j++)
            {
                byte[] pair = new byte[2]
                {
                    mapped.Data[j * 2],
                    mapped.Data[j * 2 + 1]
                };
                // The mapped Unicode pairs overwrite or extend codeBytes, so sourceBytes stores
                // the Unicode bytes rather than the original code for split glyphs.
                if (codeBytes.Count > j * 2 + 1)
                {
                    codeBytes[j * 2] = pair[0];
                    codeBytes[j * 2 + 1] = pair[1];
                }
                else
                {
                    codeBytes.AddRange(pair);
                }

                decoded += Encoding.BigEndianUnicode.GetString(pair);
                if (splitMultiCharGlyphs)
                {
                    advances.Add(width * 1.0);
                    glyphWidths.Add(rawWidth / (double)(mapped.Data.Length / 2));
                }
            }

            // With ReverseRtlText set, a decoded sequence whose first character is right-to-left
            // is appended in reverse order.
            if (ReverseRtlText && PdfValueParser.IsRightToLeft(decoded[0]))
            {
                for (int k = decoded.Length - 1; k >= 0; k--)
                {
                    text.Append(decoded[k]);
                }
            }
            else
            {
                text.Append(decoded);
            }

            // Both matrices move by the total width of all units, which is the per-unit width
            // times the unit count, so position is unaffected by the split.
            textRenderMatrix = textRenderMatrix.Advance(width * (mapped.Data.Length / 2));
            textLineMatrix = textLineMatrix.Advance(width * (mapped.Data.Length / 2));
            sourceBytes.AddRange(codeBytes.ToArray());
            codeBytes.Clear();
            return true;
        }

        // Without splitting, a mapping longer than two bytes is replaced by the original code
        // bytes read as UTF-16. UniKS and UniGB UTF-16 encodings also decode the original bytes.
        // Other two-byte mappings decode the mapped bytes, and single bytes are decoded as UTF-8.
        if (!splitMultiCharGlyphs && mapped.Data.Length > 2)
        {
            decoded = Encoding.BigEndianUnicode.GetString(originalBytes);
        }
        else if (mapped.Data.Length > 1)
        {
            decoded = ((encoding != null && (encoding == "/UniKS-UTF16-H" || encoding == "/UniGB-UTF16-H")) ? Encoding.BigEndianUnicode.GetString(originalBytes) : Encoding.BigEndianUnicode.GetString(mapped.Data));
        }
        else
        {
            decoded = Encoding.UTF8.GetString(mapped.Data);
        }

        // Word spacing applies only when the decoded text is exactly one space.
        if (decoded == " ")
        {
            width += CurrentGraphicsState.SkewX;
        }

        // A two-byte mapping 0, 160 becomes a plain space only after the word-spacing check, so it
        // never receives word spacing.
        if (mapped.Data.Length > 1 && mapped.Data[0] == 0 && mapped.Data[1] == 160)
        {
            decoded = " ";
        }

        // Horizontal scaling is a percentage: width 6 with Tz 50 advances 3.
        width *= CurrentGraphicsState.ScalePercent / 100.0;
        textRenderMatrix = textRenderMatrix.Advance(width);
        textLineMatrix = textLineMatrix.Advance(width);
        char previous = ((text.Length == 0) ? ' ' : text[text.Length - 1]);
        // A space right after one of the ligature characters is dropped from the text, and its
        // width is added to the previous advance. codeBytes is replaced with an empty list, so no
        // source bytes are recorded for it.
        if (decoded == " " && (previous == ligatureFl || previous == ligatureFi || previous == ligatureFf || previous == ligatureFfi || previous == ligatureFfl))
        {
            decoded = "";
            codeBytes = new List<byte>();
            advances[advances.Count - 1] += width;
        }
        else
        {
            advances.Add(width * 1.0);
            glyphWidths.Add(rawWidth);
        }

        text.Append(decoded);
        // Source bytes: a UTF-8-ordered CID font records only the low mapped byte, ZapfDingbats
        // records the mapped bytes, and every other font records the code bytes.
        if (currentFont.CidSystemInfo != null && currentFont.CidSystemInfo["/Ordering"] == "(UTF-8)" && mapped.Data.Length == 2 && mapped.Data[0] == 0)
        {
            sourceBytes.Add(mapped.Data[1]);
        }
        else if (currentFont.BaseFontName == "/ZapfDingbats")
        {
            sourceBytes.AddRange(mapped.Data);
        }
        else
        {
            sourceBytes.AddRange(codeBytes.ToArray());
        }

        codeBytes.Clear();
        return true;
    }

    /// <summary>
    /// Handles state operators, the q/Q stack and cm, rewrites T*, TD, ' and " into simpler
    /// operators and replays them, and for Tj/TJ decodes the string into a TextRun2. Only show-text
    /// operators, and cm while a path is open, return a run.
    /// </summary>
    private TextRun2 ProcessTextOperation(IDescribable operation, bool collectText)
    {
        LogOperation(operation.Label);
        string[] parts = operation.Label.Split(' ');
        // T* becomes "0 -TL Td" using the leading stored in Rotation, e.g. leading 14 gives "0 -14
        // Td".
        if (operation.Type == Status.NextLine)
        {
            operation = new TextMember63();
            operation.Label = "0 " + (CurrentGraphicsState.Rotation * -1.0).ToString(CultureInfo.InvariantCulture) + " Td";
            parts = operation.Label.Split(' ');
        }

        // TD sets the leading to minus its ty operand and then continues as Td with the original
        // tokens.
        if (operation.Type == Status.MoveTextSetLeading)
        {
            operation = new TextMember63();
            CurrentGraphicsState.Rotation = -1f * PdfValueParser.ParseFloat(parts[parts.Length - 2]);
            parts[parts.Length - 1] = "Td";
        }

        switch (operation.Type)
        {
            case Status.SaveState:
                // The font object itself is pushed, while ctm and both states go through Clone.
                stateStack.Add(new RenderContext(ctm.Clone(), CurrentGraphicsState.Clone(), TextState.Clone(), currentFont));
                return null;
            case Status.RestoreState:
                {
                    if (stateStack.Count == 0)
                    {
                        return null;
                    }

                    RenderContext state = stateStack[stateStack.Count - 1];
                    ctm = state.Transform.Clone();
                    // The clip list is rebuilt as a new list, so clips added after this Q do not
                    // reach the saved context. The remaining fields are copied one by one from the
                    // saved context.
                    TextState.ClipPaths = new List<GraphicsPath>();
                    TextState.ClipPaths.AddRange(state.ClipPaths.ToArray());
                    currentFont = state.Page;
                    TextState.ResourceLabel = state.ResourceLabel;
                    TextState.Smoothness = state.Smoothness * 1.0;
                    TextState.IsTransparencyGroup = state.IsTransparencyGroup;
                    TextState.LineWidth = state.LineWidth;
                    TextState.IsKnockout = state.IsKnockout;
                    if (state.ResourceName != null)
                    {
                        TextState.ResourceName = new string(state.ResourceName.ToCharArray());
                    }
                    else
                    {
                        TextState.ResourceName = null;
                    }

                    TextState.TextRenderMode = state.TextRenderMode;
                    TextState.IsAlphaSource = state.IsAlphaSource;
                    TextState.FillAlpha = state.FillAlpha;
                    TextState.StrokeAlpha = state.StrokeAlpha;
                    TextState.DashPhase = state.DashPhase;
                    TextState.DashArray = state.DashArray;
                    TextState.LineCap = state.LineCap;
                    TextState.FlatnessTolerance = state.FlatnessTolerance;
                    TextState.TextScale = (float)(state.TextScale * 1.0);
                    TextState.StrokeColor = Color.FromArgb(state.StrokeColor.A, state.StrokeColor);
                    TextState.FillColor = Color.FromArgb(state.FillColor.A, state.FillColor);
                    TextState.StrokeColorSpace = state.StrokeColorSpace;
                    TextState.FillColorSpace = state.FillColorSpace;
                    CurrentGraphicsState.ScaleX = state.CropLeft * 1.0;
                    CurrentGraphicsState.OffsetY = state.CropRight * 1.0;
                    CurrentGraphicsState.Reversed = true;
                    CurrentGraphicsState.OffsetX = state.Rotation * 1.0;
                    CurrentGraphicsState.ScalePercent = state.CropTop * 1.0;
                    CurrentGraphicsState.Rotation = state.MediaWidth * 1.0;
                    CurrentGraphicsState.Shear = state.MediaHeight * 1.0;
                    CurrentGraphicsState.SkewX = state.CropBottom * 1.0;
                    CurrentGraphicsState.Enabled = state.IsHidden;
                    stateStack.RemoveAt(stateStack.Count - 1);
                    return null;
                }
            case Status.ConcatMatrix:
                {
                    // "a b c d e f cm": the linear part a, b, c, d multiplies ctm after ctm's
                    // translation is zeroed. In the normal case the new origin is the point (e, f)
                    // passed through the old ctm by TransformPoint.
                    if (parts.Length >= 7)
                    {
                        Matrix3 matrix = new Matrix3();
                        matrix[0, 0] = PdfValueParser.ParseFloat(parts[parts.Length - 7]);
                        matrix[0, 1] = PdfValueParser.ParseFloat(parts[parts.Length - 6]);
                        matrix[1, 0] = PdfValueParser.ParseFloat(parts[parts.Length - 5]);
                        matrix[1, 1] = PdfValueParser.ParseFloat(parts[parts.Length - 4]);
                        double translateX = PdfValueParser.ParseFloat(parts[parts.Length - 3]);
                        double translateY = PdfValueParser.ParseFloat(parts[parts.Length - 2]);
                        double originX = ctm[2, 0] * 1.0;
                        double originY = ctm[2, 1] * 1.0;
                        double transformedX = 0.0;
                        double transformedY = 0.0;
                        PointD point = new PointD(translateX, translateY);
                        PointD transformed = ctm.TransformPoint(point);
                        transformedX = transformed.X;
                        transformedY = transformed.Y;
                        ctm[2, 0] = (ctm[2, 1] = 0.0);
                        if (!IsRotatedText)
                        {
                            ctm = matrix * ctm;
                            ctm[2, 0] = transformedX * 1.0;
                            ctm[2, 1] = transformedY * 1.0;
                        }
                        else
                        {
                            // In rotated mode, e and f are rotated by ctm's rotation angle, scaled
                            // by its scale factors and added to the old origin. At exactly -90
                            // degrees the vertical offset is negated.
                            double offsetX = translateX * PdfValueParser.CosDegrees(ctm.RotationAngle) + translateY * PdfValueParser.SinDegrees(ctm.RotationAngle);
                            double offsetY = translateY * PdfValueParser.CosDegrees(ctm.RotationAngle) + translateX * PdfValueParser.SinDegrees(ctm.RotationAngle);
                            offsetX *= ctm.ScaleX;
                            offsetY *= ctm.ScaleY;
                            if (ctm.RotationAngle == -90.0)
                            {
                                offsetY = 0.0 - offsetY;
                            }

                            ctm = matrix * ctm;
                            ctm[2, 0] = originX + offsetX;
                            ctm[2, 1] = originY + offsetY;
                        }

                        // Tokens before the six operands and "cm" are fed back through this method
                        // as another operation of the same type. They are handled only if they
                        // form another complete matrix.
                        if (parts.Length > 7)
                        {
                            string remaining = "";
                            for (int k = 0; k < parts.Length - 7; k++)
                            {
                                remaining = remaining + parts[k] + " ";
                            }

                            operation.Label = remaining.Trim();
                            ProcessTextOperation(operation, collectText);
                        }

                        textLineMatrix = new Matrix3();
                        // A path open across cm is split here: the part built so far is returned
                        // with its older transform, and a new empty path run starts under the new
                        // ctm.
                        if (CurrentTextSegment != null)
                        {
                            TextRun2 result = CurrentTextSegment.Clone();
                            CurrentTextSegment = new TextRun2(ctm.Clone(), TextState.Clone(), CurrentGraphicsState.Clone(), "", PdfValueParser.FontFlags.Path);
                            return result;
                        }

                        return null;
                    }

                    return null;
                }
            case Status.SetTextRenderMode:
                CurrentGraphicsState.OffsetX = PdfValueParser.ParseFloat(parts[parts.Length - 2]);
                // The render mode number is kept, and Enabled is true only for mode 0.
                CurrentGraphicsState.Enabled = PdfValueParser.ParseInt(parts[parts.Length - 2]) == 0;
                return null;
            case Status.SetCharSpacing:
                CurrentGraphicsState.OffsetY = PdfValueParser.ParseFloat(parts[parts.Length - 2]);
                return null;
            case Status.SetHorizontalScaling:
                CurrentGraphicsState.ScalePercent = PdfValueParser.ParseFloat(parts[parts.Length - 2]);
                return null;
            case Status.SetWordSpacing:
                CurrentGraphicsState.SkewX = PdfValueParser.ParseFloat(parts[parts.Length - 2]);
                return null;
            case Status.SetLeading:
                CurrentGraphicsState.Rotation = PdfValueParser.ParseFloat(parts[parts.Length - 2]);
                return null;
            case Status.SetTextRise:
                CurrentGraphicsState.Shear = PdfValueParser.ParseFloat(parts[parts.Length - 2]);
                return null;
            case Status.SetFont:
                {
                    // "/F1 12 Tf": the name is the third token from the end and the size the
                    // second. An unknown name keeps the previous font, but the new size is still
                    // stored.
                    if (parts.Length >= 3)
                    {
                        LogOperation(operation.Label);
                        string fontName = parts[parts.Length - 3];
                        CurrentGraphicsState.ScaleX = PdfValueParser.ParseFloat(parts[parts.Length - 2]);
                        if (fonts != null && fonts.ContainsKey(fontName))
                        {
                            currentFont = fonts[fontName];
                        }
                    }

                    return null;
                }
            case Status.SetTextMatrix:
                {
                    if (parts.Length >= 7)
                    {
                        if (PendingTransform == null)
                        {
                            PendingTransform = new Matrix3();
                        }

                        // Tm replaces all six entries of the text matrix and resets the line
                        // advance, so text after it starts exactly at the new origin.
                        PendingTransform[0, 0] = PdfValueParser.ParseFloat(parts[parts.Length - 7]);
                        PendingTransform[0, 1] = PdfValueParser.ParseFloat(parts[parts.Length - 6]);
                        PendingTransform[1, 0] = PdfValueParser.ParseFloat(parts[parts.Length - 5]);
                        PendingTransform[1, 1] = PdfValueParser.ParseFloat(parts[parts.Length - 4]);
                        PendingTransform[2, 0] = PdfValueParser.ParseFloat(parts[parts.Length - 3]);
                        PendingTransform[2, 1] = PdfValueParser.ParseFloat(parts[parts.Length - 2]);
                        textLineMatrix = new Matrix3();
                    }

                    return null;
                }
            case Status.MoveText:
                {
                    if (parts.Length >= 3)
                    {
                        if (PendingTransform == null)
                        {
                            PendingTransform = new Matrix3();
                        }

                        double moveX = PdfValueParser.ParseFloat(parts[parts.Length - 3]);
                        double moveY = PdfValueParser.ParseFloat(parts[parts.Length - 2]);
                        // Td moves in text space: with matrix 2 0 0 2 100 100, "5 10 Td" adds 5*2
                        // + 10*0 to x and 10*2 + 5*0 to y, giving 110, 120.
                        PendingTransform[2, 0] += moveX * PendingTransform[0, 0] + moveY * PendingTransform[1, 0];
                        PendingTransform[2, 1] += moveY * PendingTransform[1, 1] + moveX * PendingTransform[0, 1];
                        textLineMatrix = new Matrix3();
                    }

                    return null;
                }
            case Status.NextLineShowTextSpaced:
                {
                    // The label looks like "aw ac (string) \"". Spaces are put around the string
                    // so that splitting yields aw, ac and the string as separate tokens, even if
                    // the string itself contains spaces.
                    int openIndex = operation.Label.IndexOf('(');
                    int closeIndex = operation.Label.LastIndexOf(')');
                    if (openIndex > 0 && closeIndex > 0)
                    {
                        string spaced = operation.Label.Substring(0, openIndex) + " " + operation.Label.Substring(openIndex, closeIndex - openIndex + 1) + " " + operation.Label.Substring(closeIndex + 1);
                        parts = spaced.Split(new char[1] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                    }

                    // Word spacing, then character spacing, are set through the normal operator
                    // path. The remainder is then replayed as the ' operator.
                    IDescribable wordSpacing = new TextMember57();
                    wordSpacing.Label = parts[0] + " Tw";
                    ProcessOperation(wordSpacing, collectText, false);
                    IDescribable charSpacing = new TextMember56();
                    charSpacing.Label = parts[1] + " Tc";
                    ProcessOperation(charSpacing, collectText, false);
                    operation = new TextMember69();
                    string remaining = "";
                    for (int k = 2; k < parts.Length; k++)
                    {
                        remaining = remaining + parts[k] + " ";
                    }

                    // Removing the last two characters drops the trailing space and the quote, so
                    // "(abc) \" " becomes "(abc) '".
                    operation.Label = remaining.Substring(0, remaining.Length - 2) + "'";
                    return ProcessOperation(operation, collectText, false);
                }
            case Status.NextLineShowText:
                {
                    // ' is handled as T* followed by Tj: "(abc) '" becomes "(abc) Tj" and
                    // continues into the show-text code below.
                    IDescribable nextLine = new TextMember66();
                    nextLine.Label = "T*";
                    ProcessOperation(nextLine, collectText, false);
                    string label = operation.Label;
                    operation = new TextMember67();
                    operation.Label = label.Substring(0, label.Length - 1) + "Tj";
                    break;
                }
        }

        if (operation.Type != Status.ShowText && operation.Type != Status.ShowTextArray)
        {
            return null;
        }

        // Normalisation rewrites parentheses inside strings as octal escapes, so the scanner below
        // only sees the delimiting parentheses.
        operation.Label = NormalizeTextOperand(operation.Label);
        StringBuilder text = new StringBuilder();
        List<double> advances = new List<double>();
        List<double> glyphWidths = new List<double>();
        List<double> adjustments = new List<double>();
        CurrentGraphicsState.Mode = 0;
        if (PendingTransform == null)
        {
            PendingTransform = new Matrix3();
        }

        if (textLineMatrix == null)
        {
            textLineMatrix = new Matrix3();
        }

        // The run starts at the text matrix times ctm, shifted by the advance left by earlier show
        // operators in this line. The page rotation is then applied, and finally the text rise is
        // added as a vertical shift.
        textRenderMatrix = PendingTransform.Clone() * ctm.Clone();
        textRenderMatrix = textRenderMatrix.Translate(textLineMatrix[2, 0], textLineMatrix[2, 1]);
        if (rotation != 0)
        {
            textRenderMatrix = textRenderMatrix.RotateAbout(rotationCenterX, rotationCenterY, rotation);
        }

        textRenderMatrix = textRenderMatrix.Translate(0.0, CurrentGraphicsState.Shear);
        textStartMatrix = textRenderMatrix.Clone();
        // fontScaleX and fontScaleY are the reciprocals of the font matrix diagonal, rounded to 4
        // places: 0.001 gives 1000. They convert glyph-space metrics to text space, e.g. ascent
        // 800 at size 10 gives 8.
        double fontScaleX = Math.Round(1.0 / currentFont.FontMatrix[0, 0], 4);
        double fontScaleY = Math.Round(1.0 / currentFont.FontMatrix[1, 1], 4);
        CurrentGraphicsState.Weight = currentFont.GetAscent() / fontScaleY * CurrentGraphicsState.ScaleX;
        CurrentGraphicsState.ScaleY = currentFont.GetDescent() / fontScaleY * CurrentGraphicsState.ScaleX;
        CurrentGraphicsState.Limit = currentFont.GetMaxWidth() / fontScaleX * CurrentGraphicsState.ScaleX;
        List<byte> codeBytes = new List<byte>();
        List<byte> sourceBytes = new List<byte>();
        bool inLiteral = false;
        bool inHex = false;
        // A TJ label starts in the between-strings state, so its leading '[' is skipped by the
        // same code that reads the numbers between strings.
        bool afterString = operation.Type == Status.ShowTextArray;
        byte currentByte = 0;
        bool keepSpaces = true;
        int length = operation.Label.Length;
        for (int index = 0; index < operation.Label.Length; index++)
        {
            char current = operation.Label[index];
            if (!inHex && !inLiteral && current == '(')
            {
                inLiteral = true;
                continue;
            }

            if (!inHex && !inLiteral && current == '<')
            {
                inHex = true;
                continue;
            }

            // Hex strings are read two digits per byte. A single space between the two digits is
            // tolerated, and a pair that does not parse becomes byte 0.
            if (inHex)
            {
                if (current == '>')
                {
                    codeBytes.Clear();
                    inHex = false;
                    afterString = true;
                }
                else if (current != ' ' && index < length - 1)
                {
                    char next = operation.Label[index + 1];
                    string hex;
                    if (next == ' ')
                    {
                        hex = current.ToString() + operation.Label[index + 2];
                        index++;
                    }
                    else
                    {
                        hex = current.ToString() + next;
                    }

                    try
                    {
                        currentByte = byte.Parse(hex, NumberStyles.AllowHexSpecifier);
                        index++;
                    }
                    catch
                    {
                        currentByte = 0;
                    }
                }
                else if (current == ' ')
                {
                    continue;
                }
            }
            else if (inLiteral)
            {
                // Escapes are tried as three octal digits (e.g. "\050" gives 40), then two, then
                // one. When no digits follow, the escaped character itself is used, so "\n" yields
                // the byte of 'n'.
                if (current == '\\')
                {
                    try
                    {
                        string escape = operation.Label.Substring(index + 1, 3);
                        if (char.IsDigit(escape[0]))
                        {
                            int value = Convert.ToInt32(escape, 8);
                            if (value > 255)
                            {
                                throw new Exception("out of range");
                            }

                            currentByte = Convert.ToByte(value);
                            index += 3;
                        }
                        else
                        {
                            currentByte = Convert.ToByte(escape[0]);
                            index++;
                        }
                    }
                    catch
                    {
                        try
                        {
                            currentByte = Convert.ToByte(Convert.ToInt32(operation.Label[index + 1].ToString() + operation.Label[index + 2], 8));
                            index += 2;
                        }
                        catch
                        {
                            string single = operation.Label[index + 1].ToString() ?? "";
                            try
                            {
                                currentByte = Convert.ToByte(Convert.ToInt32(single, 8));
                                index++;
                            }
                            catch
                            {
                                if (single.Length == 1)
                                {
                                    currentByte = Convert.ToByte(single[0]);
                                    index++;
                                }
                                else
                                {
                                    throw new Exception("can not decode string (length is too long)" + single);
                                }
                            }
                        }
                    }
                }
                else if (current == ')')
                {
                    // A single unmapped byte left at the string's end gets a leading 0 and is
                    // mapped once more as a two-byte code. Bytes still unmapped after that are
                    // discarded.
                    if (codeBytes.Count == 1)
                    {
                        codeBytes.Insert(0, 0);
                        MapGlyph(ref codeBytes, ref advances, ref text, ref sourceBytes, ref currentByte, ref fontScaleX, ref fontScaleY, ref glyphWidths);
                    }
                    else if (codeBytes.Count > 1)
                    {
                        MapGlyph(ref codeBytes, ref advances, ref text, ref sourceBytes, ref currentByte, ref fontScaleX, ref fontScaleY, ref glyphWidths);
                    }

                    inLiteral = false;
                    codeBytes.Clear();
                    afterString = true;
                }
                else
                {
                    currentByte = Convert.ToByte(current);
                }
            }

            // Between strings, everything up to the next '(', '<' or ']' is read as TJ numbers.
            // The scan then resumes inside the next string, whose opening delimiter is skipped by
            // the loop's own increment.
            if (afterString)
            {
                string adjustment = "";
                index++;
                while (index < operation.Label.Length && operation.Label[index] != '(' && operation.Label[index] != '<' && operation.Label[index] != ']')
                {
                    adjustment += operation.Label[index];
                    index++;
                }

                if (index < operation.Label.Length && (operation.Label[index] == '(' || operation.Label[index] == '<' || operation.Label[index] == ']') && adjustment.Length > 0)
                {
                    double offset = 0.0;
                    adjustment = adjustment.Trim();
                    while (adjustment.IndexOf("  ", StringComparison.InvariantCulture) > -1)
                    {
                        adjustment = adjustment.Replace("  ", " ");
                    }

                    if (adjustment.Length > 0)
                    {
                        string[] values = adjustment.Split(' ');
                        foreach (string value in values)
                        {
                            offset += PdfValueParser.ParseFloat(value);
                        }

                        // Adjustments are in thousandths of text space units, scaled by Tz and
                        // font size: -250 at size 12 and Tz 100 gives -3.
                        offset /= 1000.0;
                        offset *= CurrentGraphicsState.ScalePercent / 100.0 * (double)CurrentGraphicsState.ScaleX;
                    }

                    // A kern before any glyph moves the run's start point instead: an offset of -3
                    // advances textStartMatrix by 3. Later kerns are stored at the index of the
                    // glyph they follow, with zeros padded in for glyphs without one.
                    if (advances.Count == 0)
                    {
                        textStartMatrix = textStartMatrix.Advance(0.0 - offset);
                    }
                    else if (adjustments.Count == advances.Count)
                    {
                        adjustments[adjustments.Count - 1] += offset;
                    }
                    else
                    {
                        for (int k = adjustments.Count; k < advances.Count; k++)
                        {
                            adjustments.Add(0.0);
                        }

                        adjustments[adjustments.Count - 1] = offset;
                    }
                }

                if (index < operation.Label.Length && operation.Label[index] == '(')
                {
                    inLiteral = true;
                }

                if (index < operation.Label.Length && operation.Label[index] == '<')
                {
                    inHex = true;
                }

                afterString = false;
            }
            else if (inLiteral || (inHex && (currentByte != 32 || codeBytes.Count != 0 || keepSpaces)))
            {
                codeBytes.Add(currentByte);
                MapGlyph(ref codeBytes, ref advances, ref text, ref sourceBytes, ref currentByte, ref fontScaleX, ref fontScaleY, ref glyphWidths);
            }
        }

        LogOperation(text.ToString());
        if (text.Length == 0)
        {
            return null;
        }

        // Counts two source bytes per non-space character and one per space. This mirrors the
        // layout assumed when the text is rebuilt from sourceBytes below.
        int expectedByteCount = 0;
        for (int k = 0; k < text.Length; k++)
        {
            expectedByteCount = ((text[k] != ' ') ? (expectedByteCount + 2) : (expectedByteCount + 1));
        }

        StringBuilder decodedText = new StringBuilder();
        bool isSymbolic = currentFont.IsSymbolic;
        // For fonts without ToUnicode, non-symbolic fonts rebuild the text by reading sourceBytes
        // as big-endian UTF-16 pairs and skipping one byte per space. Example: bytes 0, 65, 32, 0,
        // 66 give "A B". Identity-H fonts with Adobe Japan1 keep the characters already decoded.
        if (currentFont.Dictionary["/ToUnicode"] == null && sourceBytes.Count > 0 && sourceBytes.Count >= expectedByteCount)
        {
            if (!isSymbolic)
            {
                int byteIndex = 0;
                for (int k = 0; k < text.Length; k++)
                {
                    char character = text[k];
                    if (character != ' ')
                    {
                        byte[] pair = new byte[2]
                        {
                            sourceBytes[byteIndex],
                            sourceBytes[byteIndex + 1]
                        };
                        if (currentFont.Dictionary["/Encoding"] == "/Identity-H" && currentFont.DescendantFont != null)
                        {
                            PdfDictionary2 systemInfo = new PdfDictionary2(currentFont.DescendantFont.Dictionary["/CIDSystemInfo"]);
                            if (systemInfo["/Registry"] == "(Adobe)" && systemInfo["/Ordering"] == "(Japan1)")
                            {
                                character = text[k];
                            }
                            else
                            {
                                character = Encoding.BigEndianUnicode.GetString(pair)[0];
                            }
                        }
                        else
                        {
                            character = Encoding.BigEndianUnicode.GetString(pair)[0];
                        }

                        decodedText.Append(character);
                        byteIndex += 2;
                    }
                    else
                    {
                        decodedText.Append(character);
                        byteIndex += 1;
                    }
                }

                text = decodedText;
            }
        }

        // The padding keeps the invariant that adjustments has one entry per advance, so each kern
        // lines up with its glyph.
        if (adjustments != null)
        {
            for (int k = adjustments.Count; k < advances.Count; k++)
            {
                adjustments.Add(0.0);
            }
        }

        if (adjustments != null && adjustments.Count > 0)
        {
            double totalAdjustment = 0.0;
            for (int k = 0; k < adjustments.Count; k++)
            {
                totalAdjustment += adjustments[k];
            }

            // Kern values are subtracted from the position, so a total of -3 moves both matrices
            // forward by 3 and the next show operator starts after the kerning.
            textLineMatrix = textLineMatrix.Advance(0.0 - totalAdjustment);
            textRenderMatrix = textRenderMatrix.Advance(0.0 - totalAdjustment);
        }

        TextRun2 run = new TextRun2(textStartMatrix, textRenderMatrix, text.ToString(), CurrentGraphicsState, TextState, currentFont, advances, glyphWidths, adjustments, sourceBytes);
        CurrentGraphicsState.Reversed = false;
        return run;
    }

    /// <summary>
    /// Rewrites a Tj or TJ label so each string is delimited only by its outer parentheses, with
    /// inner parentheses as \050 and \051, and hex strings are kept intact. Only TJ labels have
    /// their numbers kept between strings.
    /// </summary>
    private string NormalizeTextOperand(string operand)
    {
        StringBuilder stringBuilder = new StringBuilder();
        if (PdfValueParser.EndsWithText(operand, "TJ"))
        {
            // "[(a) -250 (b)]TJ" is reduced to "(a) -250 (b)". The same result comes out with a
            // space before TJ, because trimming and dropping the last character then remove the
            // ']'.
            operand = operand.Substring(PdfValueParser.IndexOfText(operand, "["));
            operand = operand.Substring(1, operand.Length - 3).Trim();
            operand = operand.Substring(0, operand.Length - 1).Trim();
            // An array that starts with a number gets an empty string "()" in front, so that the
            // number is read as a kern after an empty string.
            if (!PdfValueParser.StartsWithChar(operand, '(') && !PdfValueParser.StartsWithChar(operand, '<'))
            {
                operand = "()" + operand;
            }

            stringBuilder.Append("[");
            string segment = "";
            string spacing = "";
            bool invalidSpacing = false;
            // The loop is capped at twice the operand length. Once the cap is passed, the
            // unprocessed rest is appended as is.
            int limit = operand.Length * 2;
            int iterations = 0;
            while (operand.Length != 0)
            {
                if (!invalidSpacing && PdfValueParser.StartsWithChar(operand, '<'))
                {
                    segment = operand.Substring(0, PdfValueParser.IndexOfText(operand, ">") + 1);
                    operand = operand.Substring(PdfValueParser.IndexOfText(operand, ">") + 1);
                    int literalIndex = PdfValueParser.IndexOfText(operand, "(");
                    int hexIndex = PdfValueParser.IndexOfText(operand, "<");
                    if (literalIndex == -1 && hexIndex == -1)
                    {
                        spacing = operand.Trim();
                        operand = "";
                    }
                    else if (literalIndex > -1 && (hexIndex == -1 || literalIndex < hexIndex))
                    {
                        spacing = operand.Substring(0, PdfValueParser.IndexOfText(operand, "("));
                        operand = operand.Substring(PdfValueParser.IndexOfText(operand, "("));
                    }
                    else if (hexIndex > -1 && (literalIndex == -1 || hexIndex < literalIndex))
                    {
                        spacing = operand.Substring(0, PdfValueParser.IndexOfText(operand, "<"));
                        operand = operand.Substring(PdfValueParser.IndexOfText(operand, "<"));
                    }
                }
                else
                {
                    // A literal is first cut at the next ')'. If the text after it up to the next
                    // string does not parse as numbers, the cut fell on a parenthesis inside the
                    // string, so invalidSpacing keeps the segment and the next pass extends it to
                    // the following ')'.
                    segment += operand.Substring(0, PdfValueParser.IndexOfText(operand, ")") + 1);
                    operand = operand.Substring(PdfValueParser.IndexOfText(operand, ")") + 1);
                    int literalIndex = PdfValueParser.IndexOfText(operand, "(");
                    int hexIndex = PdfValueParser.IndexOfText(operand, "<");
                    if (literalIndex == -1 && hexIndex == -1)
                    {
                        spacing = operand.Trim();
                        operand = "";
                    }
                    else if (literalIndex > -1 && (hexIndex == -1 || literalIndex < hexIndex))
                    {
                        spacing = operand.Substring(0, PdfValueParser.IndexOfText(operand, "(")).Trim();
                        if (spacing.Length > 0)
                        {
                            string[] values = spacing.Split(new char[1] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                            double total = 0.0;
                            try
                            {
                                foreach (string value in values)
                                {
                                    total += PdfValueParser.ParseFloat(value);
                                }
                            }
                            catch
                            {
                                invalidSpacing = true;
                                continue;
                            }
                        }

                        invalidSpacing = false;
                        operand = operand.Substring(PdfValueParser.IndexOfText(operand, "("));
                    }
                    else if (hexIndex > -1 && (literalIndex == -1 || hexIndex < literalIndex))
                    {
                        spacing = operand.Substring(0, PdfValueParser.IndexOfText(operand, "<")).Trim();
                        if (spacing.Length > 0)
                        {
                            string[] values = spacing.Split(new char[1] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                            double total = 0.0;
                            try
                            {
                                foreach (string value in values)
                                {
                                    total += PdfValueParser.ParseFloat(value);
                                }
                            }
                            catch
                            {
                                invalidSpacing = true;
                                continue;
                            }
                        }

                        invalidSpacing = false;
                        operand = operand.Substring(PdfValueParser.IndexOfText(operand, "<"));
                    }

                    // The outer parentheses are removed, escaped parentheses are unescaped, and
                    // all inner ones are rewritten in octal: "(a\(b)" becomes "(a\050b)".
                    segment = segment.Substring(1, segment.Length - 2);
                    segment = segment.Replace("\\(", "(").Replace("\\)", ")");
                    segment = segment.Replace("(", "\\050").Replace(")", "\\051");
                    segment = "(" + segment + ")";
                }

                stringBuilder.Append(segment).Append(spacing);
                segment = "";
                spacing = "";
                iterations++;
                if (iterations > limit)
                {
                    stringBuilder.Append(operand);
                    break;
                }
            }

            stringBuilder.Append("]TJ");
        }
        else if (PdfValueParser.EndsWithText(operand, "Tj"))
        {
            // For a Tj literal, everything before the first '(' is dropped and inner parentheses
            // are escaped the same way.
            operand = operand.Substring(0, operand.Length - 2).Trim();
            if (PdfValueParser.EndsWithChar(operand, ')'))
            {
                int openIndex = PdfValueParser.IndexOfText(operand, "(");
                if (openIndex > -1)
                {
                    operand = operand.Substring(openIndex);
                }

                operand = operand.Substring(1, operand.Length - 2);
                operand = operand.Replace("\\(", "(").Replace("\\)", ")");
                operand = operand.Replace("(", "\\050").Replace(")", "\\051");
                stringBuilder.Length = 0;
                stringBuilder.Append("(").Append(operand).Append(")Tj");
            }
            else
            {
                // For a Tj hex string, leading text before '<' and all whitespace and line breaks
                // are removed: "<00 41> Tj" becomes "<0041>Tj".
                int hexIndex = operand.IndexOf('<');
                if (hexIndex > 0)
                {
                    operand = operand.Substring(hexIndex);
                }

                operand = operand.Replace(" ", "").Replace("\r", "").Replace("\n", "");
                stringBuilder.Length = 0;
                stringBuilder.Append(operand).Append("Tj");
            }
        }

        return stringBuilder.ToString();
    }

    private static void LogOperation(string value)
    {
    }
}
