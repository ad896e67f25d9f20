/*
 * Interprets PDF content-stream operators one at a time and turns them into rendering snapshots
 * for paths, shadings and shown text, while tracking the graphics and text state those snapshots
 * carry. A caller passes each operator, with its operands, as one string to ExecuteCommand.
 * ExecuteCommand tidies the spacing and routes the string by its trailing operator to the vector,
 * colour or text handler. Path segments build up in vectorpath until a painting or clipping
 * operator turns them into a snapshot or a clipping GraphicsPath, and cm also flushes a partial
 * path. Positioning operators update textMatrix, and each Tj or TJ decodes its string bytes
 * through the current font into text, per-character widths and raw bytes, advancing
 * renderingMatrix so the next show operator continues where the last one stopped; q and Q save and
 * restore CTM, the font and most state fields through qstack.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Collections;
using System.Globalization;
using PDFCore;
using PDFCore.Utils;
using PDFCore.Core;
using PDFCore.Font;
using PDFCore.Rendering;
using PDFCore.Imaging;

namespace PDFCore.Rendering
{
    /// <summary>
    /// Summary description for PDFRenderingContext.
    /// </summary>
    internal partial class PDFRenderingContext
    {
        /// <summary>
        /// Multipliers for the TJ spacing thresholds: a kerning gap becomes a space only when its
        /// device width exceeds 52% of the font's space width or 31% of its average character
        /// width, whichever is smaller.
        /// </summary>
        public const double SpaceScalingFactor = 0.52f;
        public const double CharScalingFactor = 0.31f;

        /// <summary>
        /// Per-thread flag; no code in this class reads it.
        /// </summary>
        [System.ThreadStatic] public static bool debug = false;
        #region Variables
        /// <summary>
        /// Each of these five chars is built from a two-byte big-endian sequence.
        /// DecodeByteSequence compares the last decoded character against them, and when a space
        /// follows one of them it drops that space and adds its width to the previous entry.
        /// </summary>
        private char fl = Encoding.BigEndianUnicode.GetString(new byte[] { 251, 2 })[0];
        private char fi = Encoding.BigEndianUnicode.GetString(new byte[] { 251, 1 })[0];
        private char ff = Encoding.BigEndianUnicode.GetString(new byte[] { 251, 0 })[0];
        private char ffi = Encoding.BigEndianUnicode.GetString(new byte[] { 251, 3 })[0];
        private char ffl = Encoding.BigEndianUnicode.GetString(new byte[] { 251, 4 })[0];

        /// <summary>
        /// When false, a code that decodes to several characters is passed back as its raw
        /// collected bytes for conversion at drawing time, instead of being split into separate
        /// characters here.
        /// </summary>
        private bool fontdecode = true;
        /// <summary>
        /// Enables the synthetic spaces inserted for large Tc character spacing and for large
        /// negative TJ kerning gaps.
        /// </summary>
        public bool ExtractTcSpace = true;
        /// <summary>
        /// Switches cm to the branch that rotates and scales only the translation and adds it to
        /// the previous offset.
        /// </summary>
        public bool type3font = false;

        #region Bounding 

        /// <summary>
        /// The bounding box, coordinate scales, rotated height, page rotation and extra offset are
        /// handed unchanged to PDFVectorRendering.MakeDotNetVectors whenever a path becomes a
        /// clipping path.
        /// </summary>
        private double boundingx0;
        private double boundingy0;
        private double boundingx1;
        private double boundingy1;
        /// <summary>
        /// Resource maps filled by the caller. graphicsstates is passed to applyGState for gs,
        /// shadings maps a shading name to an object reference or an inline dictionary string, and
        /// patterns maps a pattern name to the string appended to the colour space.
        /// </summary>
        public Hashtable graphicsstates;
        public Hashtable shadings;
        public Hashtable patterns;
        private double extraoffset;
        /// <summary>
        /// Device units per user unit; re widens any nonzero rectangle side shorter than 1/scale to
        /// that length, so the side stays at least one unit long after scaling.
        /// </summary>
        private double coordinatescalex;
        private double coordinatescaley;

        private double rotheight;
        #endregion

        /// <summary>
        /// Used only to rotate the text line matrix when pagerotation is nonzero.
        /// </summary>
        private double pagewidth;
        private double pageheight;
        private int pagerotation;

        /// <summary>
        /// Text state read by DecodeByteSequence for sizes, spacing and scaling, and handed to each
        /// text snapshot.
        /// </summary>
        public PDFRenderingState textstate = new PDFRenderingState();
        // BT, ET text matrixes

        private PDFMatrix textStartMatrix;
        /// <summary>
        /// Set by Tm and moved by Td. textLineMatrix is the working copy advanced glyph by glyph
        /// during one show operator, and textStartMatrix holds its value before the first glyph.
        /// </summary>
        internal PDFMatrix textMatrix;
        private PDFMatrix textLineMatrix;
        /// <summary>
        /// Holds the advance built up by show operators since the last Tm, Td, T* or cm, so the
        /// next Tj starts after the previous one; those operators reset it.
        /// </summary>
        private PDFMatrix renderingMatrix;

        public PDFGraphicsState graphicsstate = new PDFGraphicsState();
        /// <summary>
        /// Stack of saved states: q pushes an entry and Q pops the last one; Q on an empty stack
        /// does nothing.
        /// </summary>
        private List<SavedGraphicsState> qstack = new List<SavedGraphicsState>();

        private PDFMatrix CTM = new PDFMatrix();

        private PDFDocument doc;
        /// <summary>
        /// Path under construction. The first segment operator creates it with the current state,
        /// later segments extend it, and a painting operator emits it and sets it to null.
        /// </summary>
        internal PDFRenderingSnapshot vectorpath;
        internal bool notCurve;

        /// <summary>
        /// W sets pendingclip1 (nonzero winding) and W* sets pendingclip2 (even-odd) when no path
        /// exists yet; the next fill or stroke that has a path turns that path into a clipping path
        /// first.
        /// </summary>
        bool pendingclip1, pendingclip2;
        private PDFCore.Font.PDFFontCollection fonts;
        /// <summary>
        /// Current font; it starts as the default built in the constructor, is replaced by Tf and
        /// is restored by Q.
        /// </summary>
        private PDFCore.Font.PDFFont font;
        #endregion

        #region Public Methods
        /// <summary>
        /// Returns newCopy of the CTM rather than the field itself.
        /// </summary>
        public PDFMatrix getCM()
        {
            return CTM.newCopy();
        }

        /// <summary>
        /// Stores m.newCopy() rather than m itself.
        /// </summary>
        public void setCM(PDFMatrix m)
        {
            CTM = m.newCopy();
        }
        /// <summary>
        /// Called at the start of a text object: replaces both the text matrix and the accumulated
        /// advance with new matrices.
        /// </summary>
        public void reInit()
        {
            DebugWriteConsole("BT");

            textMatrix = new PDFMatrix();
            renderingMatrix = new PDFMatrix();
        }

        /// <summary>
        /// Empty sink for trace messages, so every DebugWriteConsole call in this class has no
        /// effect.
        /// </summary>
        private static void DebugWriteConsole(string s)
        {
        }

        #endregion

        #region Constructors 
        /// <summary>
        /// unk names the default font used until a Tf selects one from fonts; the fontdecode
        /// argument is stored in the field that DecodeByteSequence reads.
        /// </summary>
        public PDFRenderingContext(ref PDFDocument docu,
                                  string unk,
                                  List<PDFCore.Font.PDFFont> fonts,
                                  int rotation,
                                  double origwidth,
                                  double origheight,
                                  double rotatedheight,
                                  double extraoff,
                                  double x0,
                                  double x1, double y0, double y1,
                                      double coordscalex, double coordscaley,
                                  bool fontdecode)
        {
            this.fontdecode = fontdecode;
            this.coordinatescalex = coordscalex;
            this.coordinatescaley = coordscaley;
            this.rotheight = rotatedheight;
            boundingx0 = x0;
            boundingx1 = x1;
            boundingy0 = y0;
            boundingy1 = y1;
            this.extraoffset = extraoff;
            this.doc = docu;

            pageheight = origheight;
            pagewidth = origwidth;
            pagerotation = rotation;

            // The font list is added to a new collection; with a null list the collection stays
            // empty and every Tf keeps the default font.
            this.fonts = new PDFCore.Font.PDFFontCollection();
            if (fonts != null)
            {
                this.fonts.AddRange(fonts);
            }
            font = new PDFCore.Font.PDFFont(unk);
        }

        #endregion

        #region ExecuteCommand public

        /// <summary>
        /// Entry point for one operator. It returns a snapshot for painted paths, shadings, path
        /// fragments split by cm and shown text, and null for colour and state operators. The
        /// fontdecode argument is only forwarded to recursive calls; decoding itself reads the
        /// field set in the constructor.
        /// </summary>
        public PDFRenderingSnapshot ExecuteCommand(string s, bool fontdecode)
        {
            DebugWriteConsole(s);

            // we need also to preserve spaces if followed by  a / operator (change color space for example /DeviceRGB)
            if (PDFUtils.EndsWith(s, " scn") || PDFUtils.EndsWith(s, " SCN") || PDFUtils.EndsWith(s, " rg") || PDFUtils.EndsWith(s, " RG") ||
                                         PDFUtils.EndsWith(s, " g") || PDFUtils.EndsWith(s, " G") || PDFUtils.EndsWith(s, " k") || PDFUtils.EndsWith(s, " K"))
            {
                // Example: "0.5/P1 scn" becomes "0.5 /P1 scn", so splitting on spaces yields the
                // pattern name as its own token at sar[Length - 2].
                s = s.Replace("/", " /");
            }

            // Text-showing operators keep their spacing because spaces inside string operands are
            // content. Every other operator has runs of spaces collapsed, so the handlers can
            // index operands from the end of a single-space split.
            if (!PDFUtils.EndsWith(s, "Tj") && !PDFUtils.EndsWith(s, "TJ") && s[s.Length - 1] != '\'' && s[s.Length - 1] != '\"')
            {
                s = PDFUtils.ShrinkContinuousSpaces(s);
            }

            // Operators are recognised by their trailing characters, so the exclusions matter: Tf
            // for f, scn for n, CS for S, and Ts, gs and cs for s keep text and colour-space
            // operators out of the vector handler. Text operators such as Tf, Tj and Ts, together
            // with q, Q, cm and cs, fall through to the text handler.
            if (PDFUtils.EndsWith(s, " d0") || PDFUtils.EndsWith(s, " d1") || PDFUtils.EndsWith(s, " d") || PDFUtils.EndsWith(s, " sh") || PDFUtils.EndsWith(s, " l") ||
                         PDFUtils.EndsWith(s, " re") || PDFUtils.EndsWith(s, " v") || PDFUtils.EndsWith(s, " y") || PDFUtils.EndsWith(s, " c") ||
                         PDFUtils.EndsWith(s, 'h') || PDFUtils.EndsWith(s, 'W') || PDFUtils.EndsWith(s, "W*") ||
                         (PDFUtils.EndsWith(s, 'n') && !PDFUtils.EndsWith(s, "scn")) || PDFUtils.EndsWith(s, "b*") || PDFUtils.EndsWith(s, 'b') ||
                         PDFUtils.EndsWith(s, 'B') || PDFUtils.EndsWith(s, "B*") || PDFUtils.EndsWith(s, "f*") || PDFUtils.EndsWith(s, 'F') ||
                         (PDFUtils.EndsWith(s, 'f') && !PDFUtils.EndsWith(s, "Tf")) || PDFUtils.EndsWith(s, " j") ||
                         PDFUtils.EndsWith(s, " J") || PDFUtils.EndsWith(s, " i") || PDFUtils.EndsWith(s, " m") || (PDFUtils.EndsWith(s, 'S') && !PDFUtils.EndsWith(s, "CS")) ||
                         (PDFUtils.EndsWith(s, 's') && !PDFUtils.EndsWith(s, "Ts") && !PDFUtils.EndsWith(s, "gs") && !PDFUtils.EndsWith(s, "cs")) ||
                        PDFUtils.EndsWith(s, " gs") || PDFUtils.EndsWith(s, " CA") ||
                         PDFUtils.EndsWith(s, " ca") || PDFUtils.EndsWith(s, " M") || PDFUtils.EndsWith(s, " w"))
            {
                return executevectorcommand(s);
            }
            else if (PDFUtils.EndsWith(s, " SCN") || PDFUtils.EndsWith(s, " RG") || PDFUtils.EndsWith(s, " G") || PDFUtils.EndsWith(s, " K") ||
                PDFUtils.EndsWith(s, " scn") || PDFUtils.EndsWith(s, " rg") || PDFUtils.EndsWith(s, " k") || PDFUtils.EndsWith(s, " g"))
            {
                // Colour operators only update graphicsstate, so nothing is returned.
                executecolorcommand(s);
                return null;
            }
            else
            {
                return executetextcommand(s, fontdecode);
            }
        }

        #endregion

        #region private methods

        /// <summary>
        /// Handles path construction, painting, clipping, shading and line-style operators. Only
        /// sh, n, the fill operators and the stroke operators can return a snapshot; all the others
        /// return null, and d0 and d1 are accepted and ignored.
        /// </summary>
        private PDFRenderingSnapshot executevectorcommand(string s)
        {
            PDFRenderingSnapshot snapshot = null;
            if (!PDFUtils.EndsWith(s, " d0") && !PDFUtils.EndsWith(s, " d1"))
            {
                if (PDFUtils.EndsWith(s, " d"))
                {
                    DebugWriteConsole(s);
                    // Example "[3 0] 2 d": the text from '[' without the trailing " d" is "[3 0]
                    // 2", the phase after ']' is 2, and the array "3 0" becomes linedash {3, 1,
                    // 2}, because zero lengths are replaced by 1 and the phase is stored last. "[]
                    // 0 d" yields a one-element array holding only the phase, and an operator
                    // without '[' is ignored.
                    int start = s.IndexOf("[", StringComparison.Ordinal);
                    if (start != -1)
                    {
                        string dasharray = s.Substring(start).Trim();
                        dasharray = dasharray.Substring(0, dasharray.Length - 2).Trim();

                        var end = dasharray.IndexOf("]", StringComparison.Ordinal);

                        double dashphase = PDFUtils.FloatParse(dasharray.Substring(end + 1).Trim());
                        dasharray = dasharray.Substring(1, end - 1).Trim();


                        var sar = dasharray.Length > 0 ? dasharray.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries) : new string[0];
                        graphicsstate.linedash = new float[sar.Length + 1];
                        for (var j = 0; j < sar.Length; j++)
                        {
                            if (sar[j] == "0") sar[j] = "1";
                            graphicsstate.linedash[j] = PDFUtils.FloatParse(sar[j]);
                        }
                        graphicsstate.linedash[sar.Length] = (float)dashphase;
                    }
                }
                else if (PDFUtils.EndsWith(s, " sh"))
                {
                    string[] iar = s.Split(new[] { ' ' });
                    int shaderindex = 0;
                    PDFShading pdfshading;
                    // The shading name is the token before "sh". Its resource value is either an
                    // indirect object reference, resolved through the document, or an inline
                    // "<<...>>" dictionary wrapped in a PDFObject with object number 0; any other
                    // string throws.
                    var shadingObject = (string)shadings[iar[iar.Length - 2]];                    
                    if (PDFUtils.isPDFObject(shadingObject, out shaderindex))
                    {
                        pdfshading = new PDFShading(shaderindex, ref doc);
                    }
                    else if (PDFUtils.StartsWith(shadingObject, "<<") && PDFUtils.EndsWith(shadingObject, ">>"))
                    {
                        PDFObject pO = new PDFObject(0, 0, new PDFDictionary(shadingObject), (byte[])null);
                        pdfshading = new PDFShading(pO, ref doc);
                    }
                    else throw new PDFCore.Utils.PDFException("invalid shader map");



                    // The shading snapshot is returned directly and does not touch vectorpath.
                    snapshot = new PDFRenderingSnapshot(CTM.newCopy(), graphicsstate.newCopy(), textstate.newCopy(), "shading", PDFUtils.VectorOperator.FillZero, pdfshading);
                    textstate.clearclippingtext = false;
                }
                else if (PDFUtils.EndsWith(s, " l") || PDFUtils.EndsWith(s, " v") ||
                    PDFUtils.EndsWith(s, " y") || PDFUtils.EndsWith(s, " c") || PDFUtils.EndsWith(s, " m"))
                {
                    DebugWriteConsole(s);
                    // The first segment fixes the CTM the path is built with; the graphics and
                    // text states are replaced later when the path is painted. Each operator is
                    // stored on its own line of the content.
                    if (vectorpath == null)
                    {
                        vectorpath = new PDFRenderingSnapshot(CTM.newCopy(), graphicsstate.newCopy(), textstate.newCopy(), s, PDFUtils.VectorOperator.None);
                        vectorpath.ContentAdd("\r\n");
                    }
                    else
                    {
                        vectorpath.ContentAdd(s);
                        vectorpath.ContentAdd("\r\n");
                    }
                }
                else if (PDFUtils.EndsWith(s, " re"))
                {
                    // Example "10 20 0.2 0 re" with coordinatescalex 2: width 0.2 is raised to 1/2
                    // = 0.5, height 0 becomes 0.05, and the rectangle is rewritten as a move to
                    // (10,20) followed by four line segments that return to the start.
                    var arr = s.Split(new[] { ' ' });
                    double x = PDFUtils.FloatParse(arr[arr.Length - 5]);
                    double y = PDFUtils.FloatParse(arr[arr.Length - 4]);
                    double width = PDFUtils.FloatParse(arr[arr.Length - 3]);
                    double height = PDFUtils.FloatParse(arr[arr.Length - 2]);
                    if (width > 0 && width < 1 / coordinatescalex) width = 1 / coordinatescalex;
                    if (height > 0 && height < 1 / coordinatescaley) height = 1 / coordinatescaley;
                    if (width < 0 && width > -1 / coordinatescalex) width = -1 / coordinatescalex;
                    if (height < 0 && height > -1 / coordinatescaley) height = -1 / coordinatescaley;
                    if (width == 0) width = 0.05f;
                    if (height == 0) height = 0.05f;


                    // Invariant culture makes the generated segments use '.' as the decimal
                    // separator, whatever the current culture.
                    s = "" + x.ToString(CultureInfo.InvariantCulture) + " " + y.ToString(CultureInfo.InvariantCulture) + " m\r\n" +
                        (x + width).ToString(CultureInfo.InvariantCulture) + " " + y.ToString(CultureInfo.InvariantCulture) + " l\r\n" +
                        (x + width).ToString(CultureInfo.InvariantCulture) + " " + (y + height).ToString(CultureInfo.InvariantCulture) + " l\r\n" +
                        x.ToString(CultureInfo.InvariantCulture) + " " + (y + height).ToString(CultureInfo.InvariantCulture) + " l\r\n" +
                        x.ToString(CultureInfo.InvariantCulture) + " " + y.ToString(CultureInfo.InvariantCulture) + " l\r\n";
             
                    DebugWriteConsole(s);

                    if (vectorpath == null)
                    {
                        vectorpath = new PDFRenderingSnapshot(CTM.newCopy(), graphicsstate.newCopy(), textstate.newCopy(), s, PDFUtils.VectorOperator.None);
                        vectorpath.ContentAdd("\r\n");
                    }
                    else
                    {
                        vectorpath.ContentAdd(s);
                        vectorpath.ContentAdd("\r\n");
                    }
                }
                else if (PDFUtils.EndsWith(s, "h"))
                {
                    DebugWriteConsole(s);
                    // Adds a close marker only when a path exists and does not already end with
                    // one, so repeated h operators leave a single marker.
                    if (vectorpath != null && !PDFUtils.EndsWith(vectorpath.ContentAsStringBuilder, "h\r\n"))
                        vectorpath.ContentAdd("h\r\n");
                }
                else if (PDFUtils.EndsWith(s, "W"))
                {
                    // W before any segment only marks the clip as pending. With a path present,
                    // the path is converted now and added to clippingpaths with nonzero winding;
                    // this branch does not clear vectorpath, so the painting operator that follows
                    // (usually n) still emits it.
                    if (vectorpath == null)
                        pendingclip1 = true;
                    else
                    {
                        PDFPath pdfpath = PDFVectorRendering.MakeDotNetVectors(ref vectorpath, boundingx0, boundingx1, boundingy0, boundingy1, coordinatescalex, coordinatescaley, this.rotheight, this.pagerotation, extraoffset);
                        pdfpath.fillpath.FillMode = FillMode.Winding;
                        graphicsstate.clippingpaths.Add(pdfpath.fillpath);
                    }
                }
                else if (PDFUtils.EndsWith(s, "W*"))
                {
                    // Same as W, but the clipping path uses even-odd (Alternate) fill mode.
                    if (vectorpath == null)
                        pendingclip2 = true;
                    else
                    {
                        DebugWriteConsole(s);
                        PDFPath clipingPath = PDFVectorRendering.MakeDotNetVectors(ref vectorpath, boundingx0, boundingx1, boundingy0, boundingy1, coordinatescalex, coordinatescaley, rotheight, pagerotation, extraoffset);
                        clipingPath.fillpath.FillMode = FillMode.Alternate;
                        graphicsstate.clippingpaths.Add(clipingPath.fillpath);
                    }
                }
                else if (PDFUtils.EndsWith(s, "n") && !PDFUtils.EndsWith(s, "scn"))
                {
                    DebugWriteConsole(s);
                    // n ends the path without painting it: the path is emitted with
                    // VectorOperator.None and the current states, then cleared. A missing or empty
                    // path emits nothing.
                    if (vectorpath != null && vectorpath.ContentLength > 0)
                    {
                        vectorpath.GraphicsState = graphicsstate.newCopy();
                        vectorpath.TextState = textstate.newCopy();
                        vectorpath.VectorOperator = PDFUtils.VectorOperator.None;
                        snapshot = vectorpath.newCopy();

                        vectorpath = null;
                        textstate.clearclippingtext = false;
                    }
                }
                else if (PDFUtils.EndsWith(s, "b*") || PDFUtils.EndsWith(s, "B*") || PDFUtils.EndsWith(s, 'b') || PDFUtils.EndsWith(s, 'B') ||
                    PDFUtils.EndsWith(s, "f*") || (PDFUtils.EndsWith(s, "f") && !PDFUtils.EndsWith(s, "Tf")) || PDFUtils.EndsWith(s, "F"))
                {
                    DebugWriteConsole(s);
                    if (vectorpath != null)
                    {
                        // A clip requested before the path existed is applied here, before
                        // painting, with the same conversion as W and W*; pendingclip1 wins if
                        // both flags are set.
                        if (pendingclip1 || pendingclip2)
                        {
                            PDFPath clipingPath = PDFVectorRendering.MakeDotNetVectors(ref vectorpath, boundingx0,boundingx1,boundingy0,boundingy1,coordinatescalex,coordinatescaley,rotheight,pagerotation,extraoffset);
                            if (pendingclip1)
                                clipingPath.fillpath.FillMode = FillMode.Winding;
                            else
                                clipingPath.fillpath.FillMode = FillMode.Alternate;
                            graphicsstate.clippingpaths.Add(clipingPath.fillpath);
                            pendingclip1 = pendingclip2 = false;
                        }

                        // Every fill variant closes the path with h unless it already ends with
                        // one.
                        if (!PDFUtils.EndsWith(vectorpath.ContentAsStringBuilder, "h\r\n"))
                            vectorpath.ContentAdd("h\r\n");

                        vectorpath.GraphicsState = graphicsstate.newCopy();
                        vectorpath.TextState = textstate.newCopy();
                        // Example: "f*" gives FillEvenOdd, "B" gives FillZero plus Stroke, "b*"
                        // gives FillEvenOdd plus Stroke, and "f" and "F" give FillZero alone.
                        if (PDFUtils.EndsWith(s, "*"))
                            vectorpath.VectorOperator = PDFUtils.VectorOperator.FillEvenOdd;
                        else
                            vectorpath.VectorOperator = PDFUtils.VectorOperator.FillZero;
                        if (!PDFUtils.EndsWith(s, "f") && !PDFUtils.EndsWith(s, "F") && !PDFUtils.EndsWith(s, "f*"))
                            vectorpath.VectorOperator |= PDFUtils.VectorOperator.Stroke;
                        snapshot = vectorpath.newCopy();

                        vectorpath = null;
                        // clearclippingtext is set to false after each emitted snapshot; Q sets it
                        // back to true.
                        textstate.clearclippingtext = false;
                    }
                }
                else if ((PDFUtils.EndsWith(s, "s") && !PDFUtils.EndsWith(s, "Ts") && !PDFUtils.EndsWith(s, "gs") && !PDFUtils.EndsWith(s, "cs")) || (PDFUtils.EndsWith(s, "S") && !PDFUtils.EndsWith(s, "CS")))
                {
                    DebugWriteConsole(s);
                    // s and S with no path do nothing. s closes the path first while S leaves it
                    // open, and both emit a stroke-only snapshot.
                    if (vectorpath == null)
                        return null;
                    if (pendingclip1 || pendingclip2)
                    {
                        PDFPath clipingPath = PDFVectorRendering.MakeDotNetVectors(ref vectorpath, boundingx0,boundingx1,boundingy0,boundingy1,coordinatescalex,coordinatescaley,rotheight,pagerotation,extraoffset);
                        if (pendingclip1)
                            clipingPath.fillpath.FillMode = FillMode.Winding;
                        else
                            clipingPath.fillpath.FillMode = FillMode.Alternate;
                        graphicsstate.clippingpaths.Add(clipingPath.fillpath);
                        pendingclip1 = pendingclip2 = false;
                    }
                    if (!PDFUtils.EndsWith(vectorpath.ContentAsStringBuilder, "h\r\n") && !PDFUtils.EndsWith(s, "S"))
                        vectorpath.ContentAdd("h\r\n");
                    vectorpath.GraphicsState = graphicsstate.newCopy();
                    vectorpath.TextState = textstate.newCopy();
                    vectorpath.VectorOperator = PDFUtils.VectorOperator.Stroke;
                    snapshot = vectorpath.newCopy();
                    vectorpath = null;
                    textstate.clearclippingtext = false;
                }
                else if (PDFUtils.EndsWith(s, " j"))
                {
                    var sar = s.Split(new[] { ' ' });
                    // j, J, i, CA, ca, M and w each read their single operand as the token just
                    // before the operator.
                    graphicsstate.linejoin = PDFUtils.IntParseFast(sar[sar.Length - 2]);
                }
                else if (PDFUtils.EndsWith(s, " J"))
                {
                    var sar = s.Split(new[] { ' ' });
                    graphicsstate.linecap = PDFUtils.IntParseFast(sar[sar.Length - 2]);
                }
                else if (PDFUtils.EndsWith(s, " i"))
                {
                    var sar = s.Split(new[] { ' ' });
                    graphicsstate.i = PDFUtils.FloatParse(sar[sar.Length - 2]);
                }
                else if (PDFUtils.EndsWith(s, " gs"))
                {
                    var sar = s.Split(new[] { ' ' });
                    // The resource name before gs is applied through
                    // PDFContentStreamParser.applyGState, which receives the graphics state and
                    // the graphicsstates map by reference.
                    PDFContentStreamParser.applyGState(ref graphicsstate, ref graphicsstates, ref doc, sar[sar.Length - 2]);
                }
                else if (PDFUtils.EndsWith(s, " CA"))
                {
                    var sar = s.Split(new[] { ' ' });
                    graphicsstate.CA = PDFUtils.FloatParse(sar[sar.Length - 2]);
                }
                else if (PDFUtils.EndsWith(s, " ca"))
                {
                    var sar = s.Split(new[] { ' ' });
                    graphicsstate.ca = PDFUtils.FloatParse(sar[sar.Length - 2]);
                }
                else if (PDFUtils.EndsWith(s, " M"))
                {
                    var sar = s.Split(new[] { ' ' });
                    graphicsstate.miterlimit = PDFUtils.FloatParse(sar[sar.Length - 2]);
                }
                else if (PDFUtils.EndsWith(s, " w"))
                {
                    var sar = s.Split(new[] { ' ' });
                    graphicsstate.linewidth = PDFUtils.FloatParse(sar[sar.Length - 2]);
                }


            }
            return snapshot;
        }

        /// <summary>
        /// Computes an RGB colour in one of two ways. SCN, RG, G and K store it in
        /// graphicsstate.SCN, using colorspace and CA; scn, rg, g and k store it in
        /// graphicsstate.scn, using ncolorspace and ca. Components are read from the end of the
        /// token array, where the last operand sits at Length - 2.
        /// </summary>
        private void executecolorcommand(string s)
        {
            string[] sar = s.Split(new char[] { ' ' });
            if (PDFUtils.EndsWith(s, " SCN") || PDFUtils.EndsWith(s, " RG") || PDFUtils.EndsWith(s, " G") || PDFUtils.EndsWith(s, " K"))
            {
                int red = 0, green = 0, blue = 0, alpha = 0;
                // For DeviceN the components are not read; the colour becomes black with the
                // stroking alpha.
                if (PDFUtils.StartsWith(graphicsstate.colorspace, "/DeviceN"))
                {
                    // Example: CA 0.5 gives alpha 127, and a CA of 255 gives 65025, which the
                    // division brings back to 255.
                    alpha = (int)(255 * graphicsstate.CA);
                    if (alpha > 255) alpha /= 255;
                    graphicsstate.SCN = Color.FromArgb(alpha, 0, 0, 0);
                    return;
                }

                // RG, K and G name their own colour space, so they replace any earlier selection;
                // SCN keeps the current one.
                if (PDFUtils.EndsWith(s, " RG")) graphicsstate.colorspace = "/DeviceRGB";
                if (PDFUtils.EndsWith(s, " K")) graphicsstate.colorspace = "/DeviceCMYK";
                if (PDFUtils.EndsWith(s, " G")) graphicsstate.colorspace = "/DeviceGray";
                // With a pattern colour space the pattern name is the last operand, so each
                // component sits one place further from the end than in the plain branches below.
                // Example "0.2 0.4 0.6 /P1 SCN": red is read at Length - 5 and the name at Length
                // - 2. The colour space then becomes "/Pattern/" plus the resource value, which
                // none of the exact-match branches below equal.
                if (PDFUtils.StartsWith(graphicsstate.colorspace, "/Pattern"))
                {
                    if (graphicsstate.colorspace.IndexOf("/DeviceRGB") > -1)
                    {
                        red = (int)(PDFUtils.FloatParse(sar[sar.Length - 5]) * 255);
                        green = (int)(PDFUtils.FloatParse(sar[sar.Length - 4]) * 255);
                        blue = (int)(PDFUtils.FloatParse(sar[sar.Length - 3]) * 255);
                    }
                    else if (graphicsstate.colorspace.IndexOf("/DeviceGray") > -1)
                    {
                        red = (int)(PDFUtils.FloatParse(sar[sar.Length - 3]) * 255);
                        green = (int)(PDFUtils.FloatParse(sar[sar.Length - 3]) * 255);
                        blue = (int)(PDFUtils.FloatParse(sar[sar.Length - 3]) * 255);
                    }
                    else if (graphicsstate.colorspace.IndexOf("/DeviceCMYK") > -1)
                    {
                        //reference blog http://www.codeproject.com/useritems/cmyk_to_rgb.asp
                        var C = (int)(PDFUtils.FloatParse(sar[sar.Length - 6]) * 255);
                        var M = (int)(PDFUtils.FloatParse(sar[sar.Length - 5]) * 255);
                        var Y = (int)(PDFUtils.FloatParse(sar[sar.Length - 4]) * 255);
                        var K = (int)(PDFUtils.FloatParse(sar[sar.Length - 3]) * 255);
                        // CMYK to RGB: each channel is (255 - K) * (255 - component) / 255 in
                        // integer arithmetic. Example C 0.5, M 0, Y 0, K 0: C truncates to 127, so
                        // red = 255 * 128 / 255 = 128, and green and blue are 255.
                        var key_value = (255 - K);
                        red = key_value * (255 - C) / 255;
                        green = key_value * (255 - M) / 255;
                        blue = key_value * (255 - Y) / 255;
                    }
                    graphicsstate.colorspace = "/Pattern/" + patterns[sar[sar.Length - 2]];
                }

                if (graphicsstate.colorspace == "/DeviceRGB")
                {
                    try
                    {
                        // Four or more tokens mean three components plus the operator; fewer means
                        // a single value used as grey. Any exception also falls back to grey from
                        // the last operand.
                        if ((sar.Length - 4) >= 0)
                        {
                            red = (int)(PDFUtils.FloatParse(sar[sar.Length - 4]) * 255);
                            green = (int)(PDFUtils.FloatParse(sar[sar.Length - 3]) * 255);
                            blue = (int)(PDFUtils.FloatParse(sar[sar.Length - 2]) * 255);
                        }
                        else
                        {
                            blue = green = red = (int)(PDFUtils.FloatParse(sar[sar.Length - 2]) * 255);
                        }
                    }
                    catch
                    {

                        blue = green = red = (int)(PDFUtils.FloatParse(sar[sar.Length - 2]) * 255);
                    }
                }
                else if (graphicsstate.colorspace == "/DeviceGray")
                {
                    // Grey: the one operand is scaled to 0-255 and copied to all three channels,
                    // e.g. 0.5 gives 127.
                    blue = green = red = (int)(PDFUtils.FloatParse(sar[sar.Length - 2]) * 255);
                }
                else if (graphicsstate.colorspace == "/DeviceCMYK")
                {
                    try
                    {
                        //reference blog http://www.codeproject.com/useritems/cmyk_to_rgb.asp
                        var C = (int)(PDFUtils.FloatParse(sar[sar.Length - 5]) * 255);
                        var M = (int)(PDFUtils.FloatParse(sar[sar.Length - 4]) * 255);
                        var Y = (int)(PDFUtils.FloatParse(sar[sar.Length - 3]) * 255);
                        var K = (int)(PDFUtils.FloatParse(sar[sar.Length - 2]) * 255);
                        // The same CMYK formula without the pattern offset; if reading four
                        // operands throws, for example because there are too few, the last operand
                        // is used as grey.
                        var key_value = (255 - K);
                        red = key_value * (255 - C) / 255;
                        green = key_value * (255 - M) / 255;
                        blue = key_value * (255 - Y) / 255;
                    }
                    catch
                    {
                        blue = green = red = (int)(PDFUtils.FloatParse(sar[sar.Length - 2]) * 255);
                    }
                }
                else if (PDFUtils.StartsWith(graphicsstate.colorspace, "/Separation"))
                {
                    // Separation colour: the colour space string is resolved against the document,
                    // and the single tint operand is mapped to RGB through getSample.
                    PDFSeparationColorspace scs = new PDFSeparationColorspace(graphicsstate.colorspace, doc);

                    var tint = PDFUtils.FloatParse(sar[sar.Length - 2]);
                    var rgb = scs.getSample(tint);

                    red = rgb[0];
                    green = rgb[1];
                    blue = rgb[2];
                }

                // Components above 255 are treated as operands given on a 0-255 scale rather than
                // 0-1: "255 0 0 RG" yields 65025, which divides back to 255. The division is
                // applied to all three channels together.
                if (red > 255 || green > 255 || blue > 255)
                {
                    red = red / 255;
                    green = green / 255;
                    blue = blue / 255;
                }

                alpha = (int)(255 * graphicsstate.CA);
                if (alpha > 255) alpha /= 255;
                // Negative components and alpha are clamped to 0 for the stroking colour.
                graphicsstate.SCN = Color.FromArgb(alpha < 0 ? 0 : alpha, red < 0 ? 0 : red, green < 0 ? 0 : green, blue < 0 ? 0 : blue);
            }
            else if (PDFUtils.EndsWith(s, " scn") || PDFUtils.EndsWith(s, " rg") || PDFUtils.EndsWith(s, " k") || PDFUtils.EndsWith(s, " g"))
            {
                int red = 0, green = 0, blue = 0, alpha = 0;

                // The same DeviceN shortcut for the non-stroking colour, using ca.
                if (PDFUtils.StartsWith(graphicsstate.ncolorspace, "/DeviceN"))
                {
                    alpha = (int)(255 * graphicsstate.ca);
                    if (alpha > 255) alpha /= 255;
                    graphicsstate.scn = Color.FromArgb(alpha, 0, 0, 0);

                    return;
                }

                if (PDFUtils.EndsWith(s, " rg")) graphicsstate.ncolorspace = "/DeviceRGB";
                if (PDFUtils.EndsWith(s, " k")) graphicsstate.ncolorspace = "/DeviceCMYK";
                if (PDFUtils.EndsWith(s, " g")) graphicsstate.ncolorspace = "/DeviceGray";
                if (PDFUtils.StartsWith(graphicsstate.ncolorspace, "/Pattern"))
                {
                    // A name operand such as "/P1 scn" appends that pattern's resource value to
                    // ncolorspace, after a space, and returns without changing scn; an unknown
                    // name throws.
                    if (PDFUtils.StartsWith(sar[sar.Length - 2], '/'))
                    {
                        string pname = sar[sar.Length - 2];
                        foreach (DictionaryEntry dictionaryEntry in patterns)
                        {
                            if ((string)dictionaryEntry.Key == pname)
                            {
                                if (!PDFUtils.EndsWith(graphicsstate.ncolorspace, " ")) graphicsstate.ncolorspace += " ";
                                graphicsstate.ncolorspace += (string)dictionaryEntry.Value;
                                return;
                            }
                        }
                        throw new PDFCore.Utils.PDFException("cannot find named pattern in context");
                    }
                    else
                    {
                        // Components given before a pattern name use the same offsets from the end
                        // as in the stroking branch.
                        if (graphicsstate.ncolorspace.IndexOf("/DeviceRGB") > -1)
                        {
                            red = (int)(PDFUtils.FloatParse(sar[sar.Length - 5]) * 255);
                            green = (int)(PDFUtils.FloatParse(sar[sar.Length - 4]) * 255);
                            blue = (int)(PDFUtils.FloatParse(sar[sar.Length - 3]) * 255);
                        }
                        else if (graphicsstate.ncolorspace.IndexOf("/DeviceGray") > -1)
                        {
                            red = (int)(PDFUtils.FloatParse(sar[sar.Length - 3]) * 255);
                            green = (int)(PDFUtils.FloatParse(sar[sar.Length - 3]) * 255);
                            blue = (int)(PDFUtils.FloatParse(sar[sar.Length - 3]) * 255);
                        }
                        else if (graphicsstate.ncolorspace.IndexOf("/DeviceCMYK") > -1)
                        {
                            //reference blog http://www.codeproject.com/useritems/cmyk_to_rgb.asp
                            var C = (int)(PDFUtils.FloatParse(sar[sar.Length - 6]) * 255);
                            var M = (int)(PDFUtils.FloatParse(sar[sar.Length - 5]) * 255);
                            var Y = (int)(PDFUtils.FloatParse(sar[sar.Length - 4]) * 255);
                            var K = (int)(PDFUtils.FloatParse(sar[sar.Length - 3]) * 255);
                            var key_value = (255 - K);
                            red = key_value * (255 - C) / 255;
                            green = key_value * (255 - M) / 255;
                            blue = key_value * (255 - Y) / 255;
                        }

                    }
                    // As in the stroking branch, ncolorspace becomes "/Pattern/" plus the resource
                    // value, so none of the exact-match branches below apply.
                    graphicsstate.ncolorspace = "/Pattern/" + patterns[sar[sar.Length - 2]];
                }

                if (graphicsstate.ncolorspace == "/DeviceRGB")
                {
                    try
                    {
                        if ((sar.Length - 4) >= 0)
                        {
                            red = (int)(PDFUtils.FloatParse(sar[sar.Length - 4]) * 255);
                            green = (int)(PDFUtils.FloatParse(sar[sar.Length - 3]) * 255);
                            blue = (int)(PDFUtils.FloatParse(sar[sar.Length - 2]) * 255);
                        }
                        else
                        {
                            blue = green = red = (int)(PDFUtils.FloatParse(sar[sar.Length - 2]) * 255);
                        }
                    }
                    catch
                    {

                        blue = green = red = (int)(PDFUtils.FloatParse(sar[sar.Length - 2]) * 255);
                    }
                }
                else if (graphicsstate.ncolorspace == "/DeviceGray")
                {
                    blue = green = red = (int)(PDFUtils.FloatParse(sar[sar.Length - 2]) * 255);
                }
                else if (graphicsstate.ncolorspace == "/DeviceCMYK")
                {
                    try
                    {
                        //reference blog http://www.codeproject.com/useritems/cmyk_to_rgb.asp
                        var C = (int)(PDFUtils.FloatParse(sar[sar.Length - 5]) * 255);
                        var M = (int)(PDFUtils.FloatParse(sar[sar.Length - 4]) * 255);
                        var Y = (int)(PDFUtils.FloatParse(sar[sar.Length - 3]) * 255);
                        var K = (int)(PDFUtils.FloatParse(sar[sar.Length - 2]) * 255);
                        var key_value = (255 - K);
                        red = key_value * (255 - C) / 255;
                        green = key_value * (255 - M) / 255;
                        blue = key_value * (255 - Y) / 255;
                    }
                    catch
                    {
                        blue = green = red = (int)(PDFUtils.FloatParse(sar[sar.Length - 2]) * 255);
                    }
                }
                else if (PDFUtils.StartsWith(graphicsstate.ncolorspace, "/Separation"))
                {
                    PDFSeparationColorspace scs = new PDFSeparationColorspace(graphicsstate.ncolorspace, doc);

                    var tint = PDFUtils.FloatParse(sar[sar.Length - 2]);
                    var rgb = scs.getSample(tint);

                    red = rgb[0];
                    green = rgb[1];
                    blue = rgb[2];
                }

                // The same 0-255 rescaling as for the stroking colour.
                if (red > 255 || green > 255 || blue > 255)
                {
                    red = red / 255;
                    green = green / 255;
                    blue = blue / 255;
                }

                alpha = (int)(255 * graphicsstate.ca);
                if (alpha > 255) alpha /= 255;
                graphicsstate.scn = Color.FromArgb(alpha, red, green, blue);
            }
        }

        /// <summary>
        /// Tries to turn the bytes collected in bytear into text. While the font cannot decode them
        /// yet it returns false and changes nothing. On success it appends the characters to
        /// returnstring, their widths to stringwidths and the bytes to returnbytes, advances
        /// textLineMatrix and renderingMatrix by the scaled width, and empties bytear.
        /// fontglyphfactorX converts glyph-space widths to text space, e.g. 1000 for a font matrix
        /// of 0.001.
        /// </summary>
        private bool DecodeByteSequence(ref List<byte> bytear, ref List<double> stringwidths, ref string returnstring, ref List<byte> returnbytes, ref byte readbyte, ref double fontglyphfactorX, ref double fontglyphfactorY)
        {
            bool result = true;

            FontDecode d = font.Decode(readbyte);

            if (font.Type == FontType.CIDFontType0 || font.Type == FontType.CIDFontType2
                || (font.Type == FontType.Type0 && font.DescendantFont != null &&
                    (font.DescendantFont.Type == FontType.CIDFontType2 ||
                     font.DescendantFont.Type == FontType.CIDFontType0)))//in case of CIDFonts we should take two chars for one
            {
                // CID fonts use two-byte codes, so an odd byte count means the code is incomplete;
                // returning false lets the caller add the next byte first.
                if (bytear.Count % 2 != 0) d = null;//if not all symbols in buffer we'll continue now
            }

            if (d != null)
            {
                textstate.charcount += d.Charcount;
                double b = 0;
                byte[] arr = bytear.ToArray();


                // Example: a 500-unit glyph with fontglyphfactorX 1000 and Tfs 12 gives 6. orig
                // keeps that value, and Tc is added before the horizontal scaling Th/100 is
                // applied below.
                b = font.getWidth(arr) / fontglyphfactorX;
                b = b * textstate.Tfs;
                double orig = b;
                b = b + textstate.Tc;

                string s = "";

                // A literal decode maps each byte to one char, and the scaled advance is split
                // evenly among them, so "ab" with width 10 gets 5 and 5.
                if (d.Literal)
                {
                    foreach (byte bb in d.Bytes)
                    {
                        s += Convert.ToChar(bb);
                    }
                    b = b * (textstate.Th / 100);
                    textLineMatrix = textLineMatrix.updateMatrix(b);
                    renderingMatrix = renderingMatrix.updateMatrix(b);
                    foreach (char lc in s)
                    {
                        stringwidths.Add(b / s.Length);
                    }
                    returnstring = returnstring + s;
                    returnbytes.AddRange(bytear.ToArray());
                    bytear.Clear();
                }
                else
                {
                    //with fontdecode disabled we should convert it only during drawing
                    // when fontdecode is disabled and there is more than 1 symbol bytes there need to be passed back as is (not decoded)
                    if (d.Bytes.Length / 2 > 1 && fontdecode)
                    {
                        // A code that decodes to more than one UTF-16 unit: each big-endian byte
                        // pair becomes one char with an equal share of the width, e.g. 4 bytes and
                        // width 10 give two chars of 5, while the matrices still move by the full
                        // width.
                        b = b * (textstate.Th / 100);

                        if (!fontdecode)
                        {
                            stringwidths.Add(b * 1);
                        }

                        // the width of a wide (compared with 1 byte) character is split evenly over the characters it holds, so word spans get the right widths
                        b = b / (d.Bytes.Length / 2);

                        for (var i = 0; i < d.Bytes.Length / 2; i++)
                        {
                            byte[] tmparray = { d.Bytes[i * 2], d.Bytes[i * 2 + 1] };

                            s += Encoding.BigEndianUnicode.GetString(tmparray);
                            if (fontdecode)
                            {
                                stringwidths.Add(b * 1);
                            }

                        }
                        textLineMatrix = textLineMatrix.updateMatrix(b * (d.Bytes.Length / 2));
                        renderingMatrix = renderingMatrix.updateMatrix(b * (d.Bytes.Length / 2));
                        returnstring = returnstring + s;
                        returnbytes.AddRange(bytear.ToArray());
                        bytear.Clear();
                    }
                    else
                    {
                        //with fontdecode disabled we should convert it only during drawing
                        // when fontdecode is disabled and there is more than 1 symbol bytes there need to be passed back as is (not decoded)
                        if (!fontdecode && d.Bytes.Length > 2)
                        {
                            // With decoding disabled, a result longer than one unit is replaced by
                            // the raw collected bytes read as big-endian text.
                            s = Encoding.BigEndianUnicode.GetString(arr);
                        }
                        else
                        {
                            s = Encoding.BigEndianUnicode.GetString(d.Bytes);
                        }


                        // Word spacing Tw is added only when the decoded text is exactly one
                        // space, and before the Th scaling.
                        if (s == " ") b += textstate.Tw;

                        // The two-byte code 0, 160 is emitted as an ordinary space after the Tw
                        // check, so it does not receive word spacing.
                        if (d.Bytes[0] == 0 && d.Bytes[1] == 160)
                        {
                            s = " ";
                        }

                        b = b * (textstate.Th / 100);
                        textLineMatrix = textLineMatrix.updateMatrix(b);
                        renderingMatrix = renderingMatrix.updateMatrix(b);
                       
                        // Average character width in text space; a Tc above 30% of it counts as a
                        // visible gap. Example: an average width of 500 units, factor 1000, Tfs 12
                        // and Th 100 give 6, so any Tc above 1.8 inserts a space after the
                        // character.
                        var txtheight = textstate.Tfs * (font.AverageWidth / fontglyphfactorX) * (textstate.Th / 100);
                        char lastchar = '\0';
                        if (returnstring.Length > 0)
                            lastchar = returnstring[returnstring.Length - 1];
                        // A space directly after fl, fi, ff, ffi or ffl is dropped and its advance
                        // added to the previous width entry, so the word is not split.
                        if (s == " " && (lastchar == fl || lastchar == fi || lastchar == ff || lastchar == ffi || lastchar == ffl))
                        {
                            s = "";
                            bytear = new List<byte>();
                            stringwidths[stringwidths.Count - 1] += b;
                        }
                        else if (s != " " && textstate.Tc > txtheight * 0.3f && ExtractTcSpace)
                        {
                            // The inserted space gets byte 32 and its own width entry: the glyph
                            // keeps its width without Tc (orig), and the Tc part becomes the
                            // space's width, both scaled by Th.
                            s += " ";
                            bytear.Add(32);
                            stringwidths.Add(orig * textstate.Th / 100);
                            stringwidths.Add(textstate.Tc * textstate.Th / 100);
                        }
                        else
                        {
                            // Otherwise one width entry holds the full advance, including Tc and
                            // any word spacing.
                            stringwidths.Add(b * 1);
                        }
                        returnstring = returnstring + s;
                        returnbytes.AddRange(bytear.ToArray());
                        bytear.Clear();
                    }
                }

                DebugWriteConsole(font.Name + " " + textstate.Tfs + " " + BitConverter.ToString(arr, 0) + " " + b + " " + textLineMatrix[2][0]);
            }
            else
            {
                result = false;
            }

            return result;
        }

        /// <summary>
        /// Executes state and text commands: q, Q, cm, Tr, T*, ", ', Tc, Tz, Tw, TL, Ts, Tf, Tm, TD, Td, Tj, TJ
        /// </summary>
        private PDFRenderingSnapshot executetextcommand(string s, bool fontdecode)
        {
            // Operands are read from the end of sar, the space-split token array, so the operator
            // is its last token. Only cm with an open path and Tj/TJ produce a snapshot; ' and "
            // return the result of the Tj they are rewritten to.
            DebugWriteConsole(s);
            string[] sar = s.Split(new char[] { ' ' });
            double sx, sy;
            string phr;

            if (PDFUtils.EndsWith(s, "q"))
            {
                // The saved entry captures CTM, text and graphics states via newCopy, together
                // with the current font.
                qstack.Add(new SavedGraphicsState(CTM.newCopy(), textstate.newCopy(), graphicsstate.newCopy(), font));
                return null;

            }
            if (PDFUtils.EndsWith(s, "Q"))
            {
                if (qstack.Count == 0) return null;
                // Q writes the saved values field by field into the existing state objects, builds
                // a fresh clipping list from the saved paths, and sets clearclippingtext to true.
                SavedGraphicsState lasttm = qstack[qstack.Count - 1];
                CTM = lasttm.CTM.newCopy();
                graphicsstate.clippingpaths = new List<GraphicsPath>();
                graphicsstate.clippingpaths.AddRange(lasttm.clippingpaths.ToArray());
                font = lasttm.font;
                graphicsstate.TR = lasttm.TR;
                graphicsstate.SM = lasttm.SM * 1;
                graphicsstate.SA = lasttm.SA;
                graphicsstate.i = lasttm.i;

                graphicsstate.OP = lasttm.OP;
                graphicsstate.softmask = lasttm.softmask != null ? new string(lasttm.softmask.ToCharArray()) : null;
                graphicsstate.OPM = lasttm.OPM;
                graphicsstate.op = lasttm.op;
                graphicsstate.ca = lasttm.ca;
                graphicsstate.CA = lasttm.CA;
                graphicsstate.linecap = lasttm.linecap;
                graphicsstate.linedash = lasttm.linedash;
                graphicsstate.linejoin = lasttm.linejoin;
                graphicsstate.miterlimit = lasttm.miterlimit;
                graphicsstate.linewidth = (float)(lasttm.w * 1);
                graphicsstate.scn = Color.FromArgb(lasttm.scn.A, lasttm.scn);
                graphicsstate.SCN = Color.FromArgb(lasttm.SCN.A, lasttm.SCN);
                graphicsstate.colorspace = lasttm.CS;
                graphicsstate.ncolorspace = lasttm.cs;
                textstate.Tfs = lasttm.Tfs * 1;
                textstate.Tc = lasttm.Tc * 1;
                textstate.clearclippingtext = true;

                textstate.Tr = lasttm.Tr * 1;
                textstate.Th = lasttm.Th * 1;
                textstate.Tl = lasttm.Tl * 1;
                textstate.Ts = lasttm.Ts * 1;
                textstate.Tw = lasttm.Tw * 1;
                textstate.horizontalmode = lasttm.Hm;

                qstack.RemoveAt(qstack.Count - 1);
                return null;

            }
            else if (PDFUtils.EndsWith(s, "cm"))
            {

                // The cm operands a b c d e f are the six tokens before the operator.
                PDFMatrix currentTransformationMatrix = new PDFMatrix();
                currentTransformationMatrix[0][0] = PDFUtils.FloatParse(sar[sar.Length - 7]);
                currentTransformationMatrix[0][1] = PDFUtils.FloatParse(sar[sar.Length - 6]);
                currentTransformationMatrix[1][0] = PDFUtils.FloatParse(sar[sar.Length - 5]);
                currentTransformationMatrix[1][1] = PDFUtils.FloatParse(sar[sar.Length - 4]);
                var ctm_e = PDFUtils.FloatParse(sar[sar.Length - 3]);
                var ctm_f = PDFUtils.FloatParse(sar[sar.Length - 2]);

                //old CTM values
                var oldE = CTM[2][0] * 1;
                var oldF = CTM[2][1] * 1;

                var newE = 0d;
                var newF = 0d;

                // The new translation (e, f) is mapped through the current CTM before the CTM
                // translation is zeroed. The product below then combines only the linear parts,
                // and the mapped translation is written back afterwards.
                PointD p = new PointD(ctm_e, ctm_f);
                PointD newP = CTM.CoordinateTransformation(p);

                newE = newP.X;
                newF = newP.Y;


                CTM[2][0] = CTM[2][1] = 0;

                // In this branch the cm translation is rotated by the CTM's rotation angle, scaled
                // by its horizontal and vertical scale, and added to the previous translation,
                // instead of being mapped through the full matrix.
                if (!type3font)
                {
                    CTM = currentTransformationMatrix * (CTM);
                    CTM[2][0] = newE * 1;
                    CTM[2][1] = newF * 1;
                }
                else
                {   //no need scaling
                    var transe = ctm_e*Utils.PDFUtils.Cosd(CTM.RotationAnglei) + ctm_f*Utils.PDFUtils.Sind(CTM.RotationAnglei);
                    var transf = ctm_f*Utils.PDFUtils.Cosd(CTM.RotationAnglei) + ctm_e*Utils.PDFUtils.Sind(CTM.RotationAnglei);
                    transe *= CTM.HScale;
                    transf *= CTM.VScale;
                    CTM = currentTransformationMatrix * (CTM);
                    CTM[2][0] = oldE + transe;
                    CTM[2][1] = oldF + transf;
                }

                // A new CTM clears the accumulated advance, so the next Tj starts from the text
                // matrix alone.
                renderingMatrix = new PDFMatrix();
               
                // An open path is split here: the part built so far is returned with its old CTM,
                // and building continues in a new empty path carrying the new CTM. Each fragment
                // is thus drawn with the transform that was current while it was built.
                if (vectorpath != null)
                {
                    PDFRenderingSnapshot snapshot = vectorpath.newCopy();
                    vectorpath = new PDFRenderingSnapshot(CTM.newCopy(), graphicsstate.newCopy(), textstate.newCopy(), "", PDFUtils.VectorOperator.None);
                    return snapshot;
                }
                return null;
            }
            else if (PDFUtils.EndsWith(s, "Tr"))
            {
                // Sets the rendering mode from the single operand.
                textstate.Tr = PDFUtils.FloatParse(sar[sar.Length - 2]);
                return null;
            }

            else if (PDFUtils.EndsWith(s, "T*"))
            {
                // T* is rewritten as a Td by minus the leading, e.g. Tl 14 gives "0 -14 Td", and
                // is then handled by the Td branch below.
                s = "0 " + (textstate.Tl * -1).ToString(CultureInfo.InvariantCulture) + " Td";
                sar = s.Split(new char[] { ' ' });
            }
            // Example: "2 1 (Hi) \"" first sets Tw 2 and Tc 1. It then rebuilds "(Hi) '" from the
            // remaining tokens, dropping the trailing space and the quote, and handles that
            // recursively as '.
            if (PDFUtils.EndsWith(s, "\""))
            {
                //"aw ac string
                ExecuteCommand(sar[0] + " Tw", fontdecode);
                ExecuteCommand(sar[1] + " Tc", fontdecode);
                s = "";
                for (int xx = 2; xx < sar.Length; xx++)
                {
                    s = s + sar[xx] + " ";
                }
                s = s.Substring(0, s.Length - 2) + "'";

                return ExecuteCommand(s, fontdecode);
            }
            if (PDFUtils.EndsWith(s, "'"))
            {
                // ' moves to the next line with T* and then shows the string as Tj. sar still ends
                // with the quote, so the checks below fall through to the Tj branch.
                ExecuteCommand("T*", fontdecode);
                s = s.Substring(0, s.Length - 1) + "Tj";
            }

            if (sar[sar.Length - 1] == "Tc")
            {
                textstate.Tc = PDFUtils.FloatParse(sar[sar.Length - 2]);
                return null;
            }
            else if (sar[sar.Length - 1] == "Tz")
            {
                // Tz stores horizontal scaling as a percentage; widths elsewhere are multiplied by
                // Th / 100.
                textstate.Th = PDFUtils.FloatParse(sar[sar.Length - 2]);
                return null;
            }
            else if (sar[sar.Length - 1] == "Tw")
            {
                textstate.Tw = PDFUtils.FloatParse(sar[sar.Length - 2]);
                return null;
            }
            else if (sar[sar.Length - 1] == "TL")
            {
                textstate.Tl = PDFUtils.FloatParse(sar[sar.Length - 2]);
                return null;
            }
            else if (sar[sar.Length - 1] == "Ts")
            {
                textstate.Ts = PDFUtils.FloatParse(sar[sar.Length - 2]);
                return null;
            }
            else if (sar[sar.Length - 1] == "Tr")
            {
                textstate.horizontalmode = PDFUtils.IntParseFast(sar[sar.Length - 2])==0;
                return null;
            }
            else if (sar[sar.Length - 1] == "Tf")
            {
                DebugWriteConsole(s);
                // The font name comes before the size. An unknown name keeps the current font,
                // while the size is still applied.
                phr = sar[sar.Length - 3];
                textstate.Tfs = PDFUtils.FloatParse(sar[sar.Length - 2]);
                font = fonts[phr] == null ? font : fonts[phr];
                return null;
            }
            else if (sar[sar.Length - 1] == "Tm")
            {
                if (textMatrix == null)
                {
                    textMatrix = new PDFMatrix();
                }
                // Tm replaces all six entries of the text matrix rather than combining with them.
                textMatrix[0][0] = PDFUtils.FloatParse(sar[sar.Length - 7]);
                textMatrix[0][1] = PDFUtils.FloatParse(sar[sar.Length - 6]);
                textMatrix[1][0] = PDFUtils.FloatParse(sar[sar.Length - 5]);
                textMatrix[1][1] = PDFUtils.FloatParse(sar[sar.Length - 4]);
                textMatrix[2][0] = PDFUtils.FloatParse(sar[sar.Length - 3]);
                textMatrix[2][1] = PDFUtils.FloatParse(sar[sar.Length - 2]);

                renderingMatrix = new PDFMatrix();
                return null;
            }
            else if (sar[sar.Length - 1] == "TD")
            {
                // TD also sets the leading to minus its ty operand, then continues as Td.
                textstate.Tl = -1 * PDFUtils.FloatParse(sar[sar.Length - 2]);
                sar[sar.Length - 1] = "Td";
            }
            if (sar[sar.Length - 1] == "Td")
            {
                if (textMatrix == null)
                {
                    textMatrix = new PDFMatrix();
                }

                sx = PDFUtils.FloatParse(sar[sar.Length - 3]);
                sy = PDFUtils.FloatParse(sar[sar.Length - 2]);

                // Td moves by (tx, ty) through the linear part of the text matrix: e += tx*a +
                // ty*c and f += tx*b + ty*d. With a=d=1 and b=c=0, "5 -12 Td" simply adds 5 and
                // -12.
                textMatrix[2][0] += sx * textMatrix[0][0] + sy * textMatrix[1][0];
                textMatrix[2][1] += sy * textMatrix[1][1] + sx * textMatrix[0][1];

                renderingMatrix = new PDFMatrix();
                return null;
            }
            else if (PDFUtils.EndsWith(s, "Tj") || PDFUtils.EndsWith(s, "TJ"))
            {
                // Inner parentheses are escaped first so that, in the loop below, the first
                // unescaped ')' ends a literal.
                s = FixParenthesis(s);
                string TestStr = "";
                List<double> stringwidths = new List<double>();
                // charcount restarts for each show operator; DecodeByteSequence adds to it, and so
                // does each kerning space inserted below.
                textstate.charcount = 0;

                if (textMatrix == null)
                {
                    textMatrix = new PDFMatrix();
                }

                if (renderingMatrix == null)
                {
                    renderingMatrix = new PDFMatrix();
                }

                // The line matrix starts from the text matrix times the CTM, is offset by the
                // advance left by earlier show operators, rotated for the page and raised by the
                // text rise Ts. textStartMatrix keeps this starting point for the snapshot.
                textLineMatrix = textMatrix.newCopy() * CTM.newCopy();
                textLineMatrix = textLineMatrix.updateMatrix(renderingMatrix[2][0], renderingMatrix[2][1]);

                if (pagerotation != 0)
                {
                    textLineMatrix = textLineMatrix.PageRotate(pagewidth, pageheight, pagerotation);
                }
                textLineMatrix = textLineMatrix.updateMatrix(0, textstate.Ts);
                textStartMatrix = textLineMatrix.newCopy();

                // Divisors from glyph space to text space: a font matrix entry of 0.001 gives
                // 1000, so a font-unit height or width divided by it and multiplied by Tfs is in
                // text units.
                double horizontalscaling = System.Math.Round(1 / font.fontmatrix[0][0], 4);//DIV 1000
                double verticalscaling = System.Math.Round(1 / font.fontmatrix[1][1], 4);//DIV 1000

                // FontHeightD, FontHeight and spacewidth are recomputed for each show operator
                // from the current font and size.
                textstate.FontHeightD = font.getHeightD() / verticalscaling * textstate.Tfs;

                textstate.FontHeight = font.getHeight() / verticalscaling * textstate.Tfs;
                textstate.spacewidth = font.getSpaceWidth() / horizontalscaling * textstate.Tfs;


                // ba collects the bytes of the current code until DecodeByteSequence accepts them;
                // returnbytes gathers every decoded byte of the operator.
                List<byte> ba = new List<byte>();
                List<byte> returnbytes = new List<byte>();
                bool ishex = false;
                bool isliteral = false;
                bool isTJ = PDFUtils.EndsWith(s, "TJ");
                byte b = 0;
                bool testspace = true;
                // Single pass over the normalised operator. '(' and '<' open literal or hex
                // strings, the characters inside become bytes in b, and after each string closes
                // the isTJ block reads the kerning numbers up to the next string.
                for (int q = 0; q < s.Length; q++)
                {
                    char c = s[q];

                    if (!ishex && !isliteral && c == '(')
                    {
                        isliteral = true;//brackets
                    }
                    else if (!ishex && !isliteral && c == '<')
                    {
                        ishex = true;//mark as hex strings, i.e. <AF04>, no brackets
                    }
                    else
                    {
                        if (ishex)
                        {
                            if (c == '>')
                            {
                                // '>' closes the hex string and drops any incomplete code left in
                                // ba.
                                ba.Clear();
                                ishex = false;
                                isTJ = true;
                            }
                            else if (c != ' ')
                            {
                                string hb;
                                // A pair of hex digits may be split by one space; that space is
                                // skipped and the digit after it completes the byte, with q moved
                                // past the second digit.
                                if (s[q + 1] == ' ')
                                {
                                    hb = c.ToString() + "" + s[q + 2];
                                    q++;
                                }
                                else
                                {
                                    hb = c.ToString() + "" + s[q + 1];
                                }

                                b = byte.Parse(hb, System.Globalization.NumberStyles.AllowHexSpecifier);
                                q++;

                            }
                            else if (c == ' ')
                            {
                                // A space inside a hex string becomes byte 32 and clears
                                // testspace; after that, a 32 is added to ba only while a code is
                                // already partly collected.
                                b = 32;
                                testspace = false;
                            }
                        }
                        else
                            if (isliteral)
                            {
                                //IS IT ESCAPED CHARACTER
                                //http://www.pdfreference.com/files/adobe_supplement_iso32000_1-7.pdf
                                /*Within a string, if the backslash character appears read sequence, when interpreting the character, the backslash and following three characters as an octal code to represent the character.
                                For example, the string (This is an \245) would be interpreted as “This is an ¥” where the code 245 is interpreted in the WinAnsiEncoding. The following three characters of the string might not be organized in three-character group that represents an octal number.
                                After the backslash if the following three characters is not a valid octal number code, attempts to read the next character only, and if it will be a valid octal number to interpret it correctly, otherwise the following character is considered as the code itself.
                                For example, the character string (This is an \2456 signal example) would be interpreted as “This is an §6 signal example”.
                                By this way if after slash character is space character it would be escape sequence as well, otherwise it should be treated as value 32, for instance:
                                (Data \ analysis)*/



                                if (c == '\\')
                                {
                                    try
                                    {
                                        // Escapes in literals: three octal digits give one byte
                                        // ("\101" gives 65), and a non-digit after the backslash
                                        // is taken as the byte itself. When three digits fail or
                                        // exceed 255, the code tries two digits, then one, then
                                        // the next character.
                                        string numberstring = s.Substring(q + 1, 3);
                                        if (Char.IsDigit(numberstring[0]))
                                        {
                                            if (Convert.ToInt32(numberstring, 8) > 255)
                                            {
                                                throw new Exception("out of range");
                                            }

                                            b = Convert.ToByte(Convert.ToInt32(numberstring, 8));
                                            q = q + 3;
                                        }
                                        else
                                        {
                                            b = Convert.ToByte(numberstring[0]);
                                            q++;
                                        }
                                    }
                                    catch
                                    {

                                        try
                                        {
                                            string numberstring = "" + s[q + 1] + "" + s[q + 2] + "";
                                            b = Convert.ToByte(Convert.ToInt32(numberstring, 8));
                                            q = q + 2;
                                        }
                                        catch
                                        {
                                            string numberstring = "" + s[q + 1] + "";
                                            try
                                            {
                                                b = Convert.ToByte(Convert.ToInt32(numberstring, 8));
                                                q++;
                                            }
                                            catch
                                            {
                                                if (numberstring.Length == 1)
                                                {
                                                    b = Convert.ToByte(numberstring[0]);
                                                    q++;
                                                }
                                                else
                                                {
                                                    throw new Exception("can not decode string (length is too long)" + numberstring);
                                                }
                                            }
                                        }
                                    }
                                }
                                else if (c == ')')
                                {
                                    // A single collected byte is padded with a leading zero to
                                    // form a two-byte code before the final decode.
                                    if (ba.Count == 1)
                                    {
                                        ba.Insert(0, 0);
                                        DecodeByteSequence(ref ba, ref stringwidths, ref TestStr, ref returnbytes, ref b, ref horizontalscaling, ref verticalscaling);
                                    }
                                    else if (ba.Count > 1)
                                    {
                                        DecodeByteSequence(ref ba, ref stringwidths, ref TestStr, ref returnbytes, ref b, ref horizontalscaling, ref verticalscaling);
                                        //could be some dirty symbol skipped
                                    }

                                    isliteral = false;
                                    ba.Clear();
                                    isTJ = true;
                                }
                                else
                                {
                                    // Any other character inside a literal becomes one byte.
                                    b = System.Convert.ToByte(c);
                                }
                            }

                        // After a string closes, everything up to the next '(', '<' or ']' is read
                        // as the TJ number list, e.g. "-250"; for Tj this collects only the
                        // operator name and reaches the end.
                        if (isTJ)
                        {
                            string fontindi = "";

                            q++;
                            while (q < s.Length && s[q] != '(' && s[q] != '<' && s[q] != ']')
                            {
                                fontindi += s[q];
                                q++;
                            }
                            if (q < s.Length)
                            {

                                if (s[q] == '(' || s[q] == '<')
                                {
                                    if (fontindi.Length > 0)
                                    {
                                        // The kerning numbers are summed and converted to text
                                        // space: -250 at Tfs 10 and Th 100 gives correct = -2.5. A
                                        // negative value moves the next glyph right.
                                        double correct = 0;
                                        fontindi = fontindi.Trim();
                                        while (fontindi.IndexOf("  ") > -1) fontindi = fontindi.Replace("  ", " ");
                                        if (fontindi.Length > 0)
                                        {
                                            string[] arr = fontindi.Split(new char[] { ' ' });
                                            foreach (string f in arr)
                                            {
                                                correct += PDFUtils.FloatParse(f);
                                            }
                                            correct = correct / 1000.0;


                                            correct = correct * (textstate.Th / 100 * textstate.Tfs);
                                        }


                                        // The thresholds are device X distances. The average
                                        // character width and the space width are each pushed
                                        // through textLineMatrix and measured as an X difference,
                                        // then scaled by CharScalingFactor and SpaceScalingFactor;
                                        // a zero or negative result disables that threshold.
                                        double charDiff = font.AverageWidth / horizontalscaling * (textstate.Th / 100) * textstate.Tfs;

                                        var test1 = textLineMatrix.updateMatrix(charDiff);


                                        charDiff = test1.XDifference(textLineMatrix);
                                        var spaceDiff = textstate.spacewidth * (textstate.Th / 100);

                                        var test2 = textLineMatrix.updateMatrix(spaceDiff);
                                        spaceDiff = test2.XDifference(textLineMatrix);

                                        fontindi = fontindi.Trim();
                                        while (fontindi.IndexOf("  ") > -1) fontindi = fontindi.Replace("  ", " ");



                                        double charDiffCorrected = charDiff * CharScalingFactor;
                                        double spaceDiffCorrected = spaceDiff * SpaceScalingFactor;

                                        if (charDiffCorrected <= 0) charDiffCorrected = Double.MaxValue;
                                        if (spaceDiffCorrected <= 0) spaceDiffCorrected = Double.MaxValue;

                                        // A negative number moves the position right by -correct.
                                        // A gap wider than the smaller threshold becomes a space
                                        // of width -correct; a narrower one is added to the last
                                        // character's width.
                                        if (correct < 0)
                                        {
                                            //negative value decreases character spacing in the text, i.e. will contibute spaces
                                            PDFMatrix test = textLineMatrix.updateMatrix(-1 * correct);
                                            renderingMatrix = renderingMatrix.updateMatrix(-1 * correct);

                                            double diff = test.XDifference(textLineMatrix);


                                            if (diff > Math.Min(charDiffCorrected, spaceDiffCorrected) && ExtractTcSpace)
                                            {
                                                TestStr = TestStr + " ";
                                                returnbytes.Add(32);
                                                textstate.charcount++;

                                                stringwidths.Add(-1 * correct);
                                            }
                                            else if (stringwidths.Count > 0)
                                            {
                                                stringwidths[stringwidths.Count - 1] += -1 * correct;
                                            }

                                            textLineMatrix = test.newCopy();

                                        }
                                        else if (correct > 0)
                                        {
                                            //positive value increases character spacing in the text, try to cut previous space character
                                            //if text length is null there is nothing to decrease yet
                                            double lastcorrections = 0;
                                            if (stringwidths.Count > 0)
                                            {
                                                // lastcorrections is the last width entry without
                                                // horizontal scaling; a positive number moves the
                                                // position left by correct.
                                                lastcorrections = stringwidths[stringwidths.Count - 1] * 100 / textstate.Th;
                                            }


                                            renderingMatrix = renderingMatrix.updateMatrix(-1 * correct);
                                            textLineMatrix = textLineMatrix.updateMatrix(-1 * correct);

                                            // crop to next one non-space-only character
                                            if (lastcorrections > 0 && (correct > (lastcorrections) * 0.85f))
                                            {
                                                // When the leftward shift exceeds 85% of the last
                                                // character's width, that character is removed with
                                                // its byte, or its two bytes when returnbytes holds
                                                // exactly two per width entry. Example: with a last
                                                // width of 6, correct 5.5 removes the character,
                                                // while correct 3 reduces its width to 3.
                                                bool removechar = stringwidths.Count * 2 == returnbytes.Count;
                                                stringwidths.RemoveAt(stringwidths.Count - 1);
                                                TestStr = TestStr.Substring(0, TestStr.Length - 1);
                                                returnbytes.RemoveAt(returnbytes.Count - 1);
                                                if (removechar)
                                                {
                                                    returnbytes.RemoveAt(returnbytes.Count - 1);
                                                }
                                            }
                                            else if (lastcorrections > 0)
                                            {
                                                stringwidths[stringwidths.Count - 1] -= correct;
                                            }
                                            else if (lastcorrections == 0 && stringwidths.Count > 0)
                                            {
                                                // A last width of zero is replaced by 1 - correct.
                                                stringwidths[stringwidths.Count-1] = 1 - correct;
                                            }

                                        }
                                    }
                                }
                            }

                            //switching to literal string or hex strings
                            if (q < s.Length && s[q] == '(')
                            {

                                // Setting the flag here opens the next string without re-entering
                                // the opening branch; the for loop's increment then skips the '('
                                // or '<' itself.
                                isliteral = true;
                            }
                            if (q < s.Length && s[q] == '<')
                            {

                                ishex = true;
                            }
                            isTJ = false;

                        }
                        else if (isliteral || ishex && (b != ' ' || ba.Count != 0 || testspace))
                        {
                            ba.Add(b);

                            //if we can't decode the symbol and it is single byte then mark with double zero

                            int oldcount = returnbytes.Count;
                            DecodeByteSequence(ref ba, ref stringwidths, ref TestStr, ref returnbytes, ref b, ref horizontalscaling, ref verticalscaling);
                            // oldcount shows whether the first attempt appended anything; only if
                            // it did not is the padded retry made, and ba is cleared afterwards
                            // whether or not the retry succeeds.
                            if (oldcount == returnbytes.Count && font.encoding != null && ba.Count == 1)
                            {
                                if (b != 0) ba.Insert(0, 0);
                                DecodeByteSequence(ref ba, ref stringwidths, ref TestStr, ref returnbytes, ref b, ref horizontalscaling, ref verticalscaling);
                                ba.Clear();
                            }
                        }

                    }


                }

                DebugWriteConsole(TestStr);

                // A show operator that produced no text returns no snapshot.
                if (TestStr.Length == 0)
                {
                    return null;
                }
                if (TestStr.Length != returnbytes.Count)
                {
                    TestStr = TestStr + "";
                }

                // twobytes is the byte count expected if each space took one byte and every other
                // char two.
                int twobytes = 0;
                foreach (char dd in TestStr)
                {
                    if (dd == ' ') twobytes++;
                    else twobytes += 2;
                }

                var correctedStr = new StringBuilder();

                // Without a ToUnicode entry, and when there are enough bytes, the text is rebuilt
                // from returnbytes: each space consumes one byte and every other char a big-endian
                // pair. Example: "A B" with bytes 0,65,32,0,66 is read back as 'A', ' ', 'B'.
                if (font.Dictionary["/ToUnicode"] == null && returnbytes.Count > 0 && returnbytes.Count >= twobytes)
                {
                    int k = 0;
                    for (int tc = 0; tc < TestStr.Length; tc++)
                    {
                        char c = TestStr[tc];
                        if (c != ' ')
                        {
                            byte[] tmparray = { returnbytes[k], returnbytes[k + 1] };
                            c = Encoding.BigEndianUnicode.GetString(tmparray)[0];
                            correctedStr.Append(c);
                            k = k + 2;
                        }
                        else
                        {
                            correctedStr.Append(c);
                            k++;
                        }
                    }

                    TestStr = correctedStr.ToString();
                }


                // Widths are rounded to two decimals before they go into the snapshot.
                for (int a = 0; a < stringwidths.Count; a++)
                {
                    stringwidths[a] = Math.Round(stringwidths[a], 2);
                }

                PDFRenderingSnapshot rslt = new PDFRenderingSnapshot(textStartMatrix, textLineMatrix, TestStr, textstate, graphicsstate, font, stringwidths, returnbytes);
                textstate.clearclippingtext = false;
                return rslt;
            }
            return null;
        }

        /// <summary>
        /// Normalises a Tj or TJ operator so that the parser in executetextcommand sees every inner
        /// parenthesis of a literal as an octal escape (\050 or \051), and hex operands without
        /// whitespace. It returns "[...]TJ", "(...)Tj" or "&lt;...&gt;Tj"; any other input yields
        /// an empty string.
        /// </summary>
        private string FixParenthesis(string s)
        {
            string res = "";
            if (PDFUtils.EndsWith(s, "TJ"))
            {
                // Example "[(a) -120 (b)] TJ": cutting from '[' and removing '[', "TJ" and ']'
                // leaves "(a) -120 (b)". An array that starts with a number gets "()" in front, so
                // the loop begins at a string.
                s = s.Substring(s.IndexOf("[", StringComparison.Ordinal));
                s = s.Substring(1, s.Length - 3).Trim();
                s = s.Substring(0, s.Length - 1).Trim();
                if (!PDFUtils.StartsWith(s, '(') && !PDFUtils.StartsWith(s, '<'))
                {
                    s = "()" + s;
                }

                res = "[";
                string bracketstring = "";
                string spacing = "";

                bool isincorrectLiteral = false;
                while (s.Length > 0)
                {
                    // Each pass takes one string (a hex one up to '>', a literal up to the first
                    // ')') plus the numbers after it, and appends both to res.
                    if (!isincorrectLiteral && PDFUtils.StartsWith(s, '<'))
                    {
                        bracketstring = s.Substring(0, s.IndexOf(">") + 1);
                        s = s.Substring(s.IndexOf(">") + 1);

                        int Indexl = s.IndexOf("(");
                        int Indexh = s.IndexOf("<");

                        if (Indexl == -1 && Indexh == -1)
                        {
                            spacing = s.Trim();
                            s = "";
                        }
                        else
                        {
                            if (Indexl > -1 && ((Indexh == -1) || (Indexl < Indexh)))
                            {
                                spacing = s.Substring(0, s.IndexOf("("));
                                s = s.Substring(s.IndexOf("("));
                            }
                            else if (Indexh > -1)
                            {
                                if ((Indexl == -1) || (Indexh < Indexl))
                                {
                                    spacing = s.Substring(0, s.IndexOf("<"));
                                    s = s.Substring(s.IndexOf("<"));
                                }
                            }
                        }

                    }
                    else
                    {
                        // If the text before the next string does not parse as numbers, the ')'
                        // just taken belonged to the literal, and isincorrectLiteral makes the
                        // next pass extend it to the following ')'. Example: "(f(x)y) -5 (z)"
                        // first takes "(f(x)", finds "y) -5" unparsable, then extends it to
                        // "(f(x)y)".
                        bracketstring += s.Substring(0, s.IndexOf(")") + 1);
                        s = s.Substring(s.IndexOf(")") + 1);
                        int Indexl = s.IndexOf("(");
                        int Indexh = s.IndexOf("<");

                        if (Indexl == -1 && Indexh == -1)
                        {
                            spacing = s.Trim();
                            s = "";
                        }
                        else
                        {
                            if (Indexl > -1 && ((Indexh == -1) || (Indexl < Indexh)))
                            {
                                spacing = s.Substring(0, s.IndexOf("(")).Trim();
                                while (spacing.IndexOf("  ") > -1) spacing = spacing.Replace("  ", " ");
                                if (spacing.Length > 0 && spacing != " ")
                                {
                                    string[] spacearr = spacing.Split(new char[] { ' ' });
                                    double q = 0;
                                    try
                                    {
                                        foreach (string s1 in spacearr)
                                        {
                                            q += PDFUtils.FloatParse(s1);
                                        }
                                    }
                                    catch
                                    {
                                        isincorrectLiteral = true;
                                        continue;
                                    }
                                }
                                isincorrectLiteral = false;
                                s = s.Substring(s.IndexOf("("));
                            }
                            else if (Indexh > -1)
                            {
                                if ((Indexl == -1) || (Indexh < Indexl))
                                {
                                    spacing = s.Substring(0, s.IndexOf("<")).Trim();
                                    while (spacing.IndexOf("  ") > -1) spacing = spacing.Replace("  ", " ");
                                    if (spacing.Length > 0 && spacing != " ")
                                    {
                                        string[] spacearr = spacing.Split(new char[] { ' ' });
                                        double q = 0;

                                        try
                                        {
                                            foreach (string s1 in spacearr)
                                            {
                                                q += PDFUtils.FloatParse(s1);
                                            }
                                        }
                                        catch
                                        {
                                            isincorrectLiteral = true;
                                            continue;
                                        }
                                    }
                                    isincorrectLiteral = false;
                                    s = s.Substring(s.IndexOf("<"));

                                }
                            }
                        }

                        //escape backslashes
                        bracketstring = bracketstring.Substring(1, bracketstring.Length - 2);
                        // Escaped parentheses are unescaped first, so every parenthesis, escaped
                        // or not, ends up as exactly one octal escape: "(f(x)y)" becomes
                        // "(f\050x\051y)".
                        bracketstring = bracketstring.Replace("\\(", "(").Replace("\\)", ")");
                        bracketstring = bracketstring.Replace("(", "\\050").Replace(")", "\\051");
                        bracketstring = "(" + bracketstring + ")";

                    }

                    res = res + bracketstring + spacing;
                    bracketstring = "";
                    spacing = "";
                }
                res += "]TJ";

            }

            else if (PDFUtils.EndsWith(s, "Tj"))
            {
                // For a Tj literal, the text from the first '(' has its outer parentheses stripped
                // and inner ones escaped as in the TJ case; a hex operand is cut from its first
                // '<' with spaces and line breaks removed.
                s = s.Substring(0, s.Length - 2).Trim();
                if (PDFUtils.EndsWith(s, ')'))
                {
                    int i = s.IndexOf("(");
                    if (i > -1) s = s.Substring(i);
                    s = s.Substring(1, s.Length - 2);
                    s = s.Replace("\\(", "(").Replace("\\)", ")");
                    s = s.Replace("(", "\\050").Replace(")", "\\051");

                    res = "(" + s + ")Tj";
                }
                else
                {
                    int i = s.IndexOf('<');
                    if (i > 0) s = s.Substring(i);
                    s = s.Replace(" ", "").Replace("\r", "").Replace("\n", "");
                    res = s + "Tj";
                }
                res = res + "";
            }
            return res;
        }
        #endregion


    }
}
