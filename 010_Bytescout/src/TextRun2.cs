/*
 * Holds one element read from a page's content. Depending on which constructor built it, the
 * element is a text run with per-character widths, offsets, adjustments and raw codes, an
 * executable segment tied to a function-chain index or a pinned resource, a shading, or a bitmap
 * mask. Text runs keep their text in a StringBuilder and cache leading and trailing space counts
 * and widths, size and total length; the text setter, AppendText, RemoveRange and the trims clear
 * those caches. Geometry comes from a start matrix (Transform) and an end matrix
 * (SecondTransform), read through apeg, apeh, apei, apej, apek and apel. Overlaps, CompareTo,
 * GetSpacingCount and CanMergeWith combine those values with the cached widths and scale to order
 * runs and decide whether two runs may be joined. Clone rebuilds an element through the
 * constructor that matches its kind.
 */
using System.Collections.Generic;
using System.Text;

/// <summary>
/// Represents loaded elements on page
/// </summary>
internal class TextRun2 : System.IComparable
{

    /// <summary>
    /// GetTolerance multiplies this by GetMinimumGap, so a gap of 5 gives a tolerance of about
    /// 0.005, and GetVisibleText drops characters whose width magnitude is not above that
    /// tolerance.
    /// </summary>
    private const double ToleranceFactor = 0.001f;

    /// <summary>
    /// ZIndex of action
    /// </summary>
    internal int ZOrder;

    /// <summary>
    /// Text, shading and segment constructors set this, but the mask constructor leaves it null.
    /// </summary>
    private DrawState style = null;

    private GraphicsState2 paint = null;

    /// <summary>
    /// Each constructor fills this with newCopy of the matrix it receives; ToString reports its
    /// apeg and apeh as Start.X and Start.Y.
    /// </summary>
    private Matrix3 transform = null;

    /// <summary>
    /// Only the text constructors set this. Segments, shadings and masks leave it null, which makes
    /// Overlaps and CanMergeWith return false for them.
    /// </summary>
    private Matrix3 secondTransform = null;

    /// <summary>
    /// Only text constructors set this, and there is no setter, so members that read Font apply to
    /// text runs.
    /// </summary>
    private PdfFont font = null;

    /// <summary>
    /// Represents widths of the letters
    /// </summary>
    public System.Collections.Generic.List<double> CharWidths = null;

    /// <summary>
    /// Represents offsets of the letters
    /// </summary>
    public System.Collections.Generic.List<double> CharOffsets = null;

    /// <summary>
    /// Represents adjustments of the letters
    /// </summary>
    public System.Collections.Generic.List<double> CharAdjustments = null;

    /// <summary>
    /// Represents letters code
    /// </summary>
    public System.Collections.Generic.List<byte> RawBytes = null; // list of char codes


    /// <summary>
    /// Return string dump of object
    /// </summary>
    /// <returns></returns>
    public override string ToString()
    {
        string s = Text;

        // Needs Transform, which every constructor sets from a copy of its matrix argument.
        return s + ", Start.X = " + Transform.apeg.ToString() + ", Start.Y =  " + Transform.apeh.ToString();
    }

    /// <summary>
    /// Clone assigns this same list to the copy, so the original and the copy share it.
    /// </summary>
    [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
    private System.Collections.Generic.List<CellLocation> children = new System.Collections.Generic.List<CellLocation>();

    /// <summary>
    /// Which object is it
    /// </summary>
    internal Action Kind = default(Action);

    /// <summary>
    /// Used in form fields
    /// </summary>
    internal string FontName = "";

    /// <summary>
    /// Used in form fields
    /// </summary>
    internal Permissions Justification = default(Permissions);

    /// <summary>
    /// Used in form fields
    /// </summary>
    internal int CheckState = 0;

    /// <summary>
    /// Used in form fields
    /// </summary>
    internal string FieldValue = "";

    /// <summary>
    /// Used in wide chars
    /// </summary>
    internal string[][] FontNames = null;

    /// <summary>
    /// Used in wide chars
    /// </summary>
    internal int[] CodeIndices = null;

    /// <summary>
    /// Shading object
    /// </summary>
    public PdfShading Shading = null;

    /// <summary>
    /// Bitmap of the mask
    /// </summary>
    public System.Drawing.Bitmap Image = null;

    /// <summary>
    /// Whether the object for mask
    /// </summary>
    public bool IsBitmap = false;

    /// <summary>
    /// Resource of the pinned object
    /// </summary>
    public PdfDictionary3 Resource = null;

    /// <summary>
    /// Whether the action is executable
    /// </summary>
    private bool isSegment = false;

    /// <summary>
    /// Type of object to render
    /// </summary>
    private PdfValueParser.FontFlags blend = PdfValueParser.FontFlags.FixedPitch;

    /// <summary>
    /// If this is executable object then this index in list of List of Functions
    /// </summary>
    private int index = -1;

    /// <summary>
    /// Set by the resource constructor; GetImage then returns Resource instead of looking up Index.
    /// </summary>
    private bool isPinned = false;

    /// <summary>
    /// Holds the leading-space width from GetTotalWidth, with -1 meaning not computed; ResetCache
    /// restores -1 and TrimStart sets it to 0.
    /// </summary>
    private double leadingWidthCache = -1;

    /// <summary>
    /// Holds the GetTotalLength result; that method treats any value above -0.01 as already
    /// computed.
    /// </summary>
    private double totalLengthCache = -1;

    /// <summary>
    /// Holds the gpw count from GetLeadingSpaces, with -1 meaning not computed.
    /// </summary>
    private int leadingSpacesCache = -1;

    /// <summary>
    /// Holds the GetTrailingWidth result, with -1 meaning not computed.
    /// </summary>
    private double trailingWidthCache = -1;

    /// <summary>
    /// Holds the gpn count from GetTrailingSpaces, with -1 meaning not computed.
    /// </summary>
    private int trailingSpacesCache = -1;

    /// <summary>
    /// Represents the char spacing between the letters
    /// </summary>
    internal float Spacing = 0;


    /// <summary>
    /// WordSet value
    /// </summary>
    private System.Text.StringBuilder text = null;

    /// <summary>
    /// Used only after scaling by 0.01 (0.2 by default), as the x argument NeedsRealign passes to
    /// gos.
    /// </summary>
    public double SnapX = 20;

    /// <summary>
    /// Scaled by 0.01 (0.3 by default) for the y comparisons in NeedsRealign and CompareTo.
    /// </summary>
    public double SnapY = 30;

    /// <summary>
    /// Overlaps needs a gth result above this value, or a gti result at or above it, before it
    /// treats two runs as overlapping.
    /// </summary>
    public int MatchThreshold = 50;

    /// <summary>
    /// Holds the GetSize result; a negative value means not computed, and ResetCache puts it back
    /// to -1.
    /// </summary>
    private double sizeCache = -1;

    /// <summary>
    /// Gimme object
    /// </summary>
    public object Tag = null;

    /// <summary>
    /// Holds the GetScale result, or a value copied in by Clone through SetCachedScale. ResetCache
    /// does not clear it, so text edits keep the earlier scale.
    /// </summary>
    private double scaleCache = -1;

    /// <summary>
    /// Represents shape fill color
    /// </summary>
    public System.Drawing.Color Color = System.Drawing.Color.White;

    /// <summary>
    /// Pinned object with a resource
    /// </summary>
    public TextRun2(Matrix3 p, PdfDictionary3 resource, string t, DrawState s, GraphicsState2 g)
    {
        // Unlike the text and shading constructors, the state objects g and s are stored without
        // calling Clone.
        paint = g;
        style = s;
        isSegment = true;
        // Setting int.MaxValue keeps Index away from -1, so IsStandalone is false and Clone
        // reaches its pinned branch.
        index = int.MaxValue;
        IsPinned = true;
        transform = p.newCopy();
        Text = t;

        Resource = resource;

    }

    /// <summary>
    /// Gets bitmap, do not render or draw it
    /// </summary>
    /// <param name="document"></param>
    /// <returns></returns>
    public PdfDictionary3 GetImage(PdfDocument3 document)
    {
        // Pinned elements return their own dictionary; every other element passes Index to
        // getObjectFromID.
        if (isPinned)
            return Resource;

        return document.getObjectFromID(Index);
    }

    /// <summary>
    /// Action, which is described by matrix
    /// </summary>
    public TextRun2(Matrix3 p, int funcChainIndex, string t, DrawState s, GraphicsState2 g)
    {
        paint = g;
        style = s;
        isSegment = true;
        // If the caller passes -1, the element counts as standalone, and Clone will rebuild it
        // through a shading constructor.
        index = funcChainIndex;
        transform = p.newCopy();
        Text = t;
    }

    /// <summary>
    /// Text
    /// </summary>
    public TextRun2(Matrix3 mat, Matrix3 d, string t, DrawState s, GraphicsState2 g, PdfFont f, System.Collections.Generic.List<double> x, System.Collections.Generic.List<double> y, System.Collections.Generic.List<byte> c)
    {
        // Paint and style go through Clone here, unlike in the segment constructors.
        paint = g.Clone();
        transform = mat.newCopy();
        secondTransform = d.newCopy();
        Text = t;
        CharWidths = new System.Collections.Generic.List<double>();
        // Widths and raw codes are copied into new lists, while CharOffsets keeps the caller's
        // list y itself.
        CharWidths.AddRange(x.ToArray());
        CharOffsets = y;
        CharAdjustments = new System.Collections.Generic.List<double>();
        // Adds one zero per width, so CharAdjustments starts with the same count as CharWidths.
        for (int i = 0; i < x.Count; i++)
            CharAdjustments.Add(0);
        RawBytes = new System.Collections.Generic.List<byte>();
        RawBytes.AddRange(c.ToArray());
        font = f;
        style = s.Clone();
    }
    public TextRun2(Matrix3 mat, Matrix3 d, string t, DrawState s, GraphicsState2 g, PdfFont f, System.Collections.Generic.List<double> x, System.Collections.Generic.List<double> y, System.Collections.Generic.List<double> w, System.Collections.Generic.List<byte> c) :
        this(mat, d, t, s, g, f, x, y, c)
    {
        // A null w keeps the zero adjustments; otherwise the entries of w replace them, with no
        // check that the count matches CharWidths.
        if (w != null)
        {
            CharAdjustments = new System.Collections.Generic.List<double>();
            CharAdjustments.AddRange(w.ToArray());
        }
    }

    /// <summary>
    /// Shading
    /// </summary>
    public TextRun2(Matrix3 mat, GraphicsState2 g, DrawState s, string t, PdfValueParser.FontFlags st)
    {
        transform = mat.newCopy();
        paint = g.Clone();
        Text = t;
        style = s.Clone();
        isSegment = true;
        // Index -1 makes the element standalone. Clone tells the two shading constructors apart
        // only by Text being "shading".
        Index = -1;
        blend = st;
    }

    /// <summary>
    /// Shading
    /// </summary>
    public TextRun2(Matrix3 mat, GraphicsState2 g, DrawState s, string t, PdfValueParser.FontFlags st, PdfShading shdng)
    {
        // Only this shading constructor stores a PdfShading; apart from that it matches the
        // previous constructor.
        Shading = shdng;

        transform = mat.newCopy();
        paint = g.Clone();
        Text = t;
        style = s.Clone();
        isSegment = true;
        Index = -1;
        blend = st;
    }

    /// <summary>
    /// Mask
    /// </summary>
    /// <param name="mat"></param>
    /// <param name="img"></param>
    public TextRun2(Matrix3 mat, System.Drawing.Bitmap img)
    {
        transform = mat.newCopy();
        // IsBitmap sends Clone to its mask branch and makes GetTotalWidth and GetTrailingWidth
        // return 0; style, paint and font stay null.
        IsBitmap = true;
        // Stores a new Bitmap built from img instead of holding the caller's instance.
        Image = new System.Drawing.Bitmap(img);
    }

    public System.Collections.Generic.List<CellLocation> Children
    {
        get => children;
        set => children = value;
    }

    internal bool ContainsCode(int code)
    {
        // Passes CodeIndices to gtu and treats any result above -1 as a match.
        return PdfValueParser.gtu(code, CodeIndices) > -1;
    }

    public bool IsPinned
    {
        get
        {
            return isPinned;
        }
        set
        {
            isPinned = value;
        }
    }

    public string Text
    {
        get
        {
            // A run whose builder was never created reads as an empty string.
            return text == null ? string.Empty : text.ToString();
        }
        set
        {
            text = new System.Text.StringBuilder(value);
            // Replacing the text clears every width, space, size and length cache, but not
            // scaleCache.
            ResetCache();
        }
    }

    public int TextLength
    {
        get
        {
            return text == null ? 0 : text.Length;
        }
    }

    public void AppendText(string value)
    {
        // Creates the builder on first append, so appending works on runs built without text.
        if (text == null)
            text = new System.Text.StringBuilder();
        text.Append(value);
        ResetCache();
    }

    private void ResetCache()
    {
        // Puts each derived cache back to its unset marker, -1; scaleCache is left unchanged.
        leadingWidthCache = -1;
        leadingSpacesCache = -1;
        trailingWidthCache = -1;
        trailingSpacesCache = -1;
        sizeCache = -1;
        totalLengthCache = -1;
    }

    public void RemoveFrom(int start)
    {
        // Keeps everything from start to the end; start 2 on "abcdef" gives "cdef".
        RemoveRange(start, TextLength - start);
    }

    public void RemoveRange(int start, int length)
    {
        if (text == null)
            text = new System.Text.StringBuilder();
        // Keeps only the window [start, start + length); for "abcdef" with start 1 and length 3,
        // the text becomes "bcd".
        text = new System.Text.StringBuilder(text.ToString(), start, length, 0);
        // The tail is cut before the head so that start still points at the same widths. With 6
        // widths, start 1 and length 3, this removes 2 widths from index 4 and then 1 from index
        // 0, leaving 3. Only CharWidths is trimmed; offsets, adjustments and raw bytes keep their
        // length.
        CharWidths.RemoveRange(start + length, CharWidths.Count - length - start);
        CharWidths.RemoveRange(0, start);
        ResetCache();
    }

    public void TrimStart()
    {
        if (text == null)
        {
            text = new System.Text.StringBuilder();
            return;
        }
        // Counts only leading ' ' characters; a tab or any other character stops the scan.
        int count = 0;
        for (int i = 0; i < text.Length; i++)
        {
            if (text[i] == ' ')
                count++;
            else
                break;
        }
        if (!(count > 0))
            return;
        text.Remove(0, count);
        // CharWidths needs at least count entries, one for each removed space.
        CharWidths.RemoveRange(0, count);
        // No leading spaces remain, so the leading width is set to 0 directly; the other caches
        // keep their values.
        leadingWidthCache = 0;
    }

    public void TrimEnd()
    {
        if (text == null)
        {
            text = new System.Text.StringBuilder();
            return;
        }
        int count = 0;
        for (int i = text.Length - 1; i >= 0; i--)
        {
            if (text[i] == ' ')
                count++;
            else
                break;
        }
        if (!(count > 0))
            return;
        // For "ab  " the count is 2 and start is 2, so the last two characters and their two
        // widths are removed.
        int start = text.Length - count;
        text.Remove(start, count);
        CharWidths.RemoveRange(start, count);
        ResetCache();
    }

    public void Trim()
    {
        // Trims the start first, then the end; both trims edit CharWidths in step with the text.
        TrimStart();
        TrimEnd();
    }

    public System.Text.StringBuilder TextBuilder
    {
        get
        {
            // Creates the builder on first use. Edits made through the returned builder do not
            // clear the caches.
            if (text == null)
                text = new System.Text.StringBuilder();
            return text;
        }
    }

    public double GetScaledWidth(int i)
    {
        // Applies ScaleX and adds OffsetY before the percentage: width 0.5, ScaleX 12, OffsetY 1
        // and ScalePercent 100 give (6 + 1) × 100 / 100 = 7.
        return (CharWidths[i] * style.ScaleX + style.OffsetY) * style.ScalePercent / 100d;
    }

    public double BaselineOffset
    {
        get
        {
            // Multiplies style SkewX by the apei of the font matrix and the apei of the start
            // matrix; it reads Font, so it applies to text runs.
            return style.SkewX * font.FontMatrix.apei * transform.apei;
        }
    }

    public double ScaledHeight
    {
        get
        {
            // Uses the same product as BaselineOffset, with style OffsetY in place of SkewX.
            return style.OffsetY * font.FontMatrix.apei * transform.apei;
        }
    }

    /// <summary>
    /// Copies action
    /// </summary>
    /// <returns></returns>
    public TextRun2 Clone()
    {
        // Masks are checked first because they have no style or paint to clone.
        if (IsBitmap) // masks
        {
            TextRun2 newMask = new TextRun2(transform, new System.Drawing.Bitmap(Image));
            newMask.ZOrder = ZOrder;
            return newMask;

        }
        else if (IsSegment && Index == -1)
        {
            // For standalone segments, Text serves as a type tag; only the literal "shading"
            // carries the Shading object into the copy.
            string type = Text;

            if (type == "shading") {

                TextRun2 res = new TextRun2(transform, paint.Clone(), style.Clone(), type, blend, Shading);
                res.ZOrder = ZOrder;
                return res;
            }
            else
            {
                TextRun2 res = new TextRun2(transform, paint.Clone(), style.Clone(), type, blend);
                res.ZOrder = ZOrder;
                return res;
            }
        }
        else if (IsSegment && IsPinned)
        {
            // Pinned segments keep index, which is int.MaxValue from the resource constructor, and
            // the copy is given the same Resource reference.
            TextRun2 res = new TextRun2(transform, index, Text, style.Clone(), paint.Clone());
            res.Resource = Resource;
            res.IsPinned = true;
            res.ZOrder = ZOrder;
            return res;
        }
        else if (IsSegment)
        {
            // Other segments keep their function-chain index; their Resource is not copied.
            TextRun2 res = new TextRun2(transform, index, Text, style.Clone(), paint.Clone());
            res.ZOrder = ZOrder;
            return res;
        }

        // Text runs are rebuilt through the nine-argument constructor. It clones style and paint
        // and copies widths and raw bytes, but it shares CharOffsets and resets CharAdjustments to
        // zeros.
        TextRun2 csn = new TextRun2(transform, secondTransform, Text, style, paint, font, CharWidths, CharOffsets, RawBytes);
        csn.Kind = Kind;
        csn.FontName = FontName;
        csn.CheckState = CheckState;
        csn.FieldValue = FieldValue;
        csn.ZOrder = ZOrder;
        csn.Children = Children;
        // Array.Clone is shallow: the copy gets a new CodeIndices array and a new outer FontNames
        // array, but the inner name arrays are shared.
        if (CodeIndices != null) csn.CodeIndices = (int[])CodeIndices.Clone();
        if (FontNames != null) csn.FontNames = (string[][])FontNames.Clone();
        csn.Spacing = Spacing;

        // Copying the scale lets the clone skip recomputing GetScale.
        csn.SetCachedScale(GetScale());
        csn.IsHiddenFlag = IsHiddenFlag;
        csn.IsLockedFlag = IsLockedFlag;

        csn.Color = Color;

        return csn;
    }

    /// <summary>
    /// Compares two text actions
    /// </summary>
    /// <param name="r"></param>
    /// <returns></returns>
    public bool IsAlignedWith(TextRun2 r)
    {
        // Requires the apej values of the two start matrices to differ by less than 0.1 and their
        // apei values by less than 0.5; no positions are compared.
        return System.Math.Abs(transform.apej - r.transform.apej) < 0.1f &&
        System.Math.Abs(transform.apei - r.transform.apei) < 0.5;
    }

    /// <summary>
    /// Compares levels of actions
    /// </summary>
    /// <param name="r"></param>
    /// <returns></returns>
    public bool HasSameLevel(TextRun2 r)
    {
        // Category is apek of the start matrix, or 0 when there is no start matrix.
        return r.Category == Category;
    }

    /// <summary>
    /// Whether the line is rotated
    /// </summary>
    /// <returns></returns>
    internal bool IsRotated
    {
        get
        {
            // Any non-zero apek counts as rotated; a missing matrix does not.
            return Transform != null && Transform.apek != 0;
        }
    }

    /// <summary>
    /// Whether the line is vertical
    /// </summary>
    /// <returns></returns>
    internal bool IsVertical
    {
        get
        {
            // Divides apel by 90: 90 and -90 give 1 and 270 gives 3, all vertical; 0 and 180 give
            // 0 and 2, which fall outside the bands (0.8, 1.3) and (2.8, 3.3).
            double u = System.Math.Abs(Transform.apel / 90d);

            if ((u > 0.8f && u < 1.3f) || (u > 2.8f && u < 3.3f))
                return true;
            return false;
        }
    }

    /// <summary>
    /// Whether the line is upside down
    /// </summary>
    /// <returns></returns>
    internal bool IsUpsideDown
    {
        get
        {
            double u;
            // Negative angles are shifted by 360 first, so -90 becomes 270; only quotients by 90
            // inside (2.8, 3.3), such as 270 / 90 = 3, return true.
            if (Transform.apel < 0) u = Transform.apel + 360;
            else u = Transform.apel;
            u = System.Math.Abs(u / 90d);

            return u > 2.8f && u < 3.3f;
        }
    }

    internal int Category
    {
        get
        {
            return Transform != null ? Transform.apek : 0;
        }
    }

    internal double Angle
    {
        get
        {
            return Transform != null ? Transform.apel : 0;
        }
    }

    /// <summary>
    /// Compares object to last action
    /// </summary>
    /// <param name="obj"></param>
    /// <returns></returns>
    public int CompareTo(object obj)
    {
        // Throws InvalidCastException when obj is not a TextRun2.
        TextRun2 other = (TextRun2)obj;

        double x1 = Transform.apeg;
        double x2 = other.Transform.apeg;

        double y1 = Transform.apeh;
        double y2 = other.Transform.apeh;
        // grs decides, for each run, whether its text is blank; blank runs keep their raw start
        // point.
        bool isBlank1 = PdfValueParser.grs(Text);
        bool isBlank2 = PdfValueParser.grs(other.Text);

        //if it's vertical text, then use y instead of X
        if (IsVertical)
        {
            // Non-blank vertical runs move y down by their scaled leading-space width, and
            // non-blank horizontal runs move x right by it, so comparison starts where the first
            // non-space character would be.
            if (!isBlank1)
                y1 -= GetScaledSpacing();
        } else
        {
            if (!isBlank1)
                x1 += GetScaledSpacing();
        }
        if (other.IsVertical)
        {
            if (!isBlank2)
                y2 -= other.GetScaledSpacing();
        }
        else
        {
            if (!isBlank2)
                x2 += other.GetScaledSpacing();
        }

        Sign newLine;

        // Runs that do not overlap are ordered by y first, with y2 passed before y1 and SnapY ×
        // 0.01 (0.3 by default) as the last argument; a zero result, or an overlap, falls through
        // to x.
        bool no = Overlaps(other);
        if (!no)
        {
            newLine = PdfValueParser.gos(y2, y1, SnapY * 0.01);
            if (newLine != 0)
                return (int)newLine;
        }
        // The x comparison passes 0 as the last argument, and the Sign result is returned as an
        // int.
        newLine = PdfValueParser.gos(x1, x2, 0d);
        return (int)newLine;
    }

    public double GetScaledSpacing()
    {
        // Converts the leading-space width to page units with the start matrix's apei.
        return GetTotalWidth() * Transform.apei;
    }

    public double GetTotalWidth()
    {
        // Segments and masks have no glyph widths, so they report 0 without filling the cache.
        if (IsSegment || IsBitmap)
            return 0;
        if (leadingWidthCache > -1)
            return leadingWidthCache;
        double width = 0;
        bool standard = Font.IsStandardFont;
        double fallback = 0;
        // For standard fonts, a zero width (below float.Epsilon) is replaced by Style.Limit.
        if (standard)
            fallback = Style.Limit;
        // The sum runs only when gpl on the builder and ' ' passes; the count from
        // GetLeadingSpaces then indexes CharWidths from 0.
        if (PdfValueParser.gpl(TextBuilder, ' '))
        {
            int count = GetLeadingSpaces();
            for (int i = 0; i < count; i++)
            {
                // Worked example: "  ab" with widths [0, 250, 500, 500], a standard font and Limit
                // 12 gives 12 + 250 = 262.
                double w = CharWidths[i];
                if (standard && w < float.Epsilon)
                    width += fallback;
                else
                    width += w;
            }
        }
        leadingWidthCache = width;
        return leadingWidthCache;
    }

    internal double GetLeftOffset()
    {
        // Passes 0 and Style.Weight to hkc on the start matrix, then gives that result to hjt;
        // GetRightOffset does the same with Style.ScaleY.
        double offset = Style.Weight;
        offset = Transform.hjt(Transform.hkc(0d, offset));
        return offset;
    }

    internal double GetRightOffset()
    {
        double offset = Style.ScaleY;
        offset = Transform.hjt(Transform.hkc(0d, offset));
        return offset;
    }

    internal double GetAverageWidth()
    {
        double sum = 0;
        int count = 0;
        foreach (double w in CharWidths)
        {
            // Entries equal to double.MinValue and zeros are skipped, so widths [2, 0, 4,
            // MinValue] average to 3 before scaling by apei.
            if (w == double.MinValue)
                continue;
            if (w != 0)
            {
                sum += w;
                count++;
            }
        }
        // Returns 0 when no usable width exists, so the division never runs on a zero count.
        if (count == 0)
            return 0;
        return sum / count * transform.apei;
    }

    internal double GetMinWidth()
    {
        double min = double.MaxValue;
        foreach (double w in CharWidths)
        {
            if (w == double.MinValue)
                continue;
            if (w == 0)
                continue;
            if (w < min)
                min = w;
        }
        // Unlike the average, the minimum is not scaled by apei; it is 0 when no usable width
        // exists.
        if (min == double.MaxValue)
            min = 0;
        return min;
    }

    internal double GetScaledHeight()
    {
        // Multiplies GetSize by the start matrix's apei.
        return GetSize() * transform.apei;
    }

    internal double GetSize()
    {
        if (sizeCache < 0)
        {
            double size = Style.Limit;
            // Glyph runs use the average width, which is already scaled by apei. For other runs, a
            // negative Limit combined with a negative ScaleX is flipped, so Limit -10 with ScaleX
            // -1 gives 10.
            if (Kind == Action.Glyph)
                size = GetAverageWidth();
            else if (size < 0 && Style.ScaleX < 0)
                size = -1 * size;
            sizeCache = size;
        }
        return sizeCache;
    }

    internal double GetMinimumSize()
    {
        // Never returns less than 4: an average of 2.5 gives 4, and an average of 9 gives 9.
        return System.Math.Max(4, GetAverageWidth());
    }

    public double GetScaledPadding()
    {
        // Converts the trailing-space width to page units with the start matrix's apei.
        return GetTrailingWidth() * Transform.apei;
    }

    public double GetTrailingWidth()
    {
        if (IsSegment || IsBitmap)
            return 0;
        if (trailingWidthCache > -1)
            return trailingWidthCache;
        double width = 0;
        bool standard = Font.IsStandardFont;
        double fallback = 0;
        // Standard fonts fill zero widths with Font.SpaceWidth here, whereas GetTotalWidth uses
        // Style.Limit.
        if (standard)
            fallback = Font.SpaceWidth;
        if (PdfValueParser.gqk(TextBuilder, ' '))
        {
            int count = GetTrailingSpaces();
            int last = TextBuilder.Length - 1;
            for (int i = 0; i < count; i++)
            {
                // Walks backward from the last index; for "ab  " with a count of 2, it sums the
                // widths at indices 3 and 2.
                double w = CharWidths[last - i];
                if (standard && w < float.Epsilon)
                    width += fallback;
                else
                    width += w;
            }
        }
        trailingWidthCache = width;
        return trailingWidthCache;
    }

    internal int GetTrailingSpaces()
    {
        if (trailingSpacesCache == -1)
            trailingSpacesCache = PdfValueParser.gpn(TextBuilder, ' ');
        return trailingSpacesCache;
    }

    internal int GetLeadingSpaces()
    {
        if (leadingSpacesCache == -1)
            leadingSpacesCache = PdfValueParser.gpw(TextBuilder, ' ');
        return leadingSpacesCache;
    }

    public double GetMinimumGap()
    {
        // Returns the smaller of the font's average width and GetScaledHeight; GetTolerance scales
        // this by ToleranceFactor.
        double average = font.AverageWidth;
        double height = GetScaledHeight();
        return System.Math.Min(average, height);
    }

    public double GetTolerance()
    {
        return ToleranceFactor * GetMinimumGap();
    }

    public string GetVisibleText()
    {
        System.Text.StringBuilder sb = new System.Text.StringBuilder();
        double tolerance = GetTolerance();
        // Walks CharWidths rather than the text, so the builder must be at least that long;
        // characters whose width lies within the tolerance of zero are left out.
        for (int i = 0; i < CharWidths.Count; i++)
        {
            if (System.Math.Abs(CharWidths[i]) > tolerance)
                sb.Append(TextBuilder[i]);
        }
        return sb.ToString();
    }

    internal void SetCachedScale(double scale)
    {
        // Clone uses this to carry a computed scale over, so the copy does not recompute it.
        scaleCache = scale;
    }

    internal double GetScale()
    {
        // A cached value of 0 or more is returned as is; -1 means not computed.
        if (scaleCache > -1)
            return scaleCache;

        double size = 12;
        if (Style != null)
            size = Style.ScaleX * Style.ScalePercent / 100d;
        // Without a font it returns -1 and caches nothing, so a later call tries again.
        if (Font == null)
            return -1;
        Matrix3 matrix = Font.FontMatrix.newCopy();
        // Type3 fonts with an average width above 1 scale the diagonal by icj(); other fonts with
        // an average width above 160 scale it by 1000.
        if (Font.Type == PDFCore.Font.FontType.Type3 && Font.AverageWidth > 1)
        {
            double factor = Font.icj();
            matrix[0, 0] = matrix[0, 0] * (float)factor;
            matrix[1, 1] = matrix[1, 1] * (float)factor;
        }
        else if (Font.AverageWidth > 160)
        {
            matrix[0, 0] = matrix[0, 0] * 1000d;
            matrix[1, 1] = matrix[1, 1] * 1000d;
        }
        // The x scale gets size (ScaleX × ScalePercent / 100) and the y scale gets ScaleX alone;
        // ScaleX 10 and ScalePercent 50 multiply [0,0] by 5 and [1,1] by 10.
        matrix[0, 0] = matrix[0, 0] * size;
        matrix[1, 1] = matrix[1, 1] * Style.ScaleX;
        matrix *= Transform;
        // The combined matrix's apej becomes the scale; 0 is replaced by 1, so GetSpacingCount and
        // similar divisors never see zero from here.
        double scale = matrix.apej;
        if (scale == 0)
            scale = 1;
        scaleCache = scale;
        return scale;
    }

    internal bool IsEquivalentTo(TextRun2 r, bool checkColor = true)
    {
        // Font name, ScaleX and alignment must match; colour is compared only when checkColor is
        // true.
        bool same = HasSameFont(r);
        if (same && checkColor)
            same = HasSameFillColor(r);
        return same;
    }

    internal bool IsControl
    {
        get
        {
            // Lists the six form-field kinds; GetTextRepresentation throws for any other kind.
            return Kind == Action.TextField || Kind == Action.CheckBox || Kind == Action.ComboBox ||
                Kind == Action.RadioButton || Kind == Action.PushButton || Kind == Action.Signature;
        }
    }

    internal string GetTextRepresentation(string value)
    {
        if (!IsControl)
            throw new ContentParseException("the object is not a control so can not get text representation");

        System.Text.StringBuilder sb = new System.Text.StringBuilder();
        if (Kind == Action.TextField)
        {
            sb.Append(value);
        }
        else if (Kind == Action.CheckBox)
        {
            // A checked box with value "Yes" gives "[X] Yes"; a CheckState other than 0 or 1 adds
            // no marker, only the value.
            if (CheckState == 1)
                sb.Append("[X] ");
            else if (CheckState == 0)
                sb.Append("[_] ");
            sb.Append(value);
        }
        else if (Kind == Action.RadioButton)
        {
            if (CheckState == 1)
                sb.Append("(*) ");
            else if (CheckState == 0)
                sb.Append("( ) ");
            sb.Append(value);
        }
        else if (Kind == Action.ComboBox)
        {
            // Combo boxes wrap the value in braces, so "A" becomes "{A}".
            sb.Append('{');
            sb.Append(value);
            sb.Append('}');
        }
        if (Kind == Action.PushButton)
        {
            sb.Append('[');
            sb.Append(value);
            sb.Append(']');
        }
        // Signature is a control but matches none of the branches, so it yields an empty string.
        return sb.ToString();
    }

    internal bool HasSameSize(TextRun2 r)
    {
        // ScaleX must match exactly, and IsAlignedWith must also hold.
        return r != null && r.Style.ScaleX == Style.ScaleX && IsAlignedWith(r);
    }

    internal bool HasSameFont(TextRun2 r)
    {
        // Adds a font-name match on top of HasSameSize; Font must be set on both runs.
        return r != null && r.Font.Name == Font.Name && HasSameSize(r);
    }

    internal bool IsSameFontName(TextRun2 r)
    {
        return r != null && r.Font.Name == Font.Name;
    }

    internal bool HasSameFillColor(TextRun2 r)
    {
        // Compares R, G and B of the StrokeColor on both paints; alpha is ignored.
        return r != null &&
            r.Paint.StrokeColor.R == Paint.StrokeColor.R &&
            r.Paint.StrokeColor.G == Paint.StrokeColor.G &&
            r.Paint.StrokeColor.B == Paint.StrokeColor.B;
    }

    internal bool MatchesFillColor(System.Drawing.Color c)
    {
        // Uses the same R, G and B test as HasSameFillColor, against a given colour.
        return c.R == Paint.StrokeColor.R && c.G == Paint.StrokeColor.G && c.B == Paint.StrokeColor.B;
    }

    internal bool HasSameColor(TextRun2 r)
    {
        // Compares the public Color field rather than the paint, again ignoring alpha.
        return r != null && r.Color.R == Color.R && r.Color.G == Color.G && r.Color.B == Color.B;
    }

    internal bool MatchesColor(System.Drawing.Color c)
    {
        return c.R == Color.R && c.G == Color.G && c.B == Color.B;
    }

    internal System.Drawing.Color GetFillColor()
    {
        System.Drawing.Color result = System.Drawing.Color.Black;
        // Style.OffsetX of 1 or 5 selects FillColor. Otherwise StrokeColor is used when Paint
        // exists, and black when it does not.
        if (Style != null && (Style.OffsetX == 1 || Style.OffsetX == 5))
            result = Paint.FillColor;
        else if (Paint != null)
            result = Paint.StrokeColor;
        return result;
    }

    internal int GetSpacingCount(TextRun2 r)
    {
        if (r == null)
            return 0;
        // Overlapping runs, and runs with a different Category, count as no spacing.
        if (Overlaps(r))
            return 0;
        if (!HasSameLevel(r))
            return 0;
        double otherScale = r.GetScale();
        double scale = GetScale();
        // Measures from this run's start to r's end along apeh, or along apeg when this run is
        // vertical.
        double end = r.SecondTransform.apeh;
        double start = Transform.apeh;
        if (IsVertical)
        {
            end = r.SecondTransform.apeg;
            start = Transform.apeg;
        }
        // Divides by the larger scale and floors: end 30, start 10 and scales 8 and 12 give
        // floor(20 / 12) = 1. If r ends before this run starts, the count is negative.
        return (int)System.Math.Floor((end - start) / System.Math.Max(scale, otherScale));
    }

    internal int GetColumnIndex(TextRun2 r, double factor)
    {
        // Runs that do not overlap get column 0.
        if (!Overlaps(r))
            return 0;
        double start = Transform.apeg;
        double end = r.secondTransform.apeg;
        // Switches to apeh only when both runs are vertical.
        if (IsVertical && r.IsVertical)
        {
            start = Transform.apeh;
            end = r.SecondTransform.apeh;
        }
        double height = GetScaledHeight();
        int column = int.MinValue;
        // Without a positive height the result stays int.MinValue.
        if (height > 0)
        {
            // Worked example: start 100 with leading width 0, r ending at 40 with no trailing
            // width, height 10 and factor 2 give round(60 / 20) = 3; a negative result is clamped
            // to 0.
            column = (int)System.Math.Round((start + GetScaledSpacing() - (end - r.GetScaledPadding())) / (GetScaledHeight() * factor), System.MidpointRounding.AwayFromZero);
            if (column < 0)
                column = 0;
        }
        return column;
    }

    internal double GetEffectiveSize()
    {
        // With no style the size is 12; with no font or font matrix, the plain style size is
        // returned.
        if (Style == null)
            return 12;
        double size = Style.ScaleX * Style.ScalePercent / 100d;
        if (Font == null || Font.FontMatrix == null)
            return size;
        Matrix3 matrix = Font.FontMatrix.newCopy();
        // Unlike GetScale, Type3 fonts here use a fixed factor of 100, and only when the average
        // width lies between 1 and 160.
        if (Font.AverageWidth > 1 && Font.AverageWidth < 160 && Font.Type == PDFCore.Font.FontType.Type3)
        {
            matrix[0, 0] = matrix[0, 0] * 100d;
            matrix[1, 1] = matrix[1, 1] * 100d;
        }
        else if (Font.AverageWidth > 160)
        {
            matrix[0, 0] = matrix[0, 0] * 1000d;
            matrix[1, 1] = matrix[1, 1] * 1000d;
        }
        matrix[0, 0] = matrix[0, 0] * size;
        matrix[1, 1] = matrix[1, 1] * Style.ScaleX;
        matrix *= Transform;
        double width = matrix.apei;
        double height = matrix.apej;
        // Zero components count as missing: apei 0 and apej 8 give 8, and both zero give min(1,
        // MaxValue) = 1.
        if (width == 0)
            width = double.MaxValue;
        if (height == 0)
            height = double.MaxValue;
        if (width == height && height == double.MaxValue)
            width = 1;
        return System.Math.Min(width, height);
    }

    internal bool IsBelow(TextRun2 r)
    {
        // Compares end points after subtracting trailing width. Vertical runs return true when
        // this run's apeh is smaller; horizontal runs return true when this run's apeg is larger.
        if (IsVertical)
        {
            double y1 = SecondTransform.apeh;
            double y2 = r.SecondTransform.apeh;
            y1 -= GetScaledPadding();
            y2 -= r.GetScaledPadding();
            return y1 < y2;
        }
        double x1 = SecondTransform.apeg;
        double x2 = r.SecondTransform.apeg;
        x1 -= GetScaledPadding();
        x2 -= r.GetScaledPadding();
        return x1 > x2;
    }

    internal bool IsAbove(TextRun2 r)
    {
        if (IsVertical)
        {
            // Compares this run's end with r's start: vertically this end plus trailing width
            // against r's start minus leading width, horizontally this end minus trailing width
            // against r's start plus leading width.
            double y1 = SecondTransform.apeh;
            double y2 = r.Transform.apeh;
            y1 += GetScaledPadding();
            y2 -= r.GetScaledSpacing();
            return y1 > y2;
        }
        double x1 = SecondTransform.apeg;
        double x2 = r.Transform.apeg;
        x1 -= GetScaledPadding();
        x2 += r.GetScaledSpacing();
        return x1 < x2;
    }

    internal bool IsBesideOf(TextRun2 r)
    {
        if (IsVertical)
        {
            double y1 = Transform.apeh;
            double y2 = r.Transform.apeh;
            y1 -= GetScaledSpacing();
            y2 -= r.GetScaledSpacing();
            return y1 > y2;
        }
        // Horizontally adds trailing width to this run's start but leading width to r's start
        // before comparing.
        double x1 = Transform.apeg;
        double x2 = r.Transform.apeg;
        x1 += GetScaledPadding();
        x2 += r.GetScaledSpacing();
        return x1 < x2;
    }

    internal bool NeedsRealign
    {
        get
        {
            double snapX = SnapX;
            double snapY = SnapY;
            // Vertical runs pass both snap values to gtg by reference before the comparisons.
            if (IsVertical)
                PdfValueParser.gtg(ref snapX, ref snapY);
            // True only when both the apeh pair and the apeg pair of start and end give non-zero
            // gos results, with 0.3 and 0.2 as the last arguments by default.
            return PdfValueParser.gos(transform.apeh, secondTransform.apeh, snapY * 0.01) != 0 &&
                PdfValueParser.gos(transform.apeg, secondTransform.apeg, snapX * 0.01) != 0;
        }
    }

    internal bool IsSameLine(TextRun2 r)
    {
        // Start positions are compared after PDFCoordinateRound, but apel must match exactly.
        return PdfValueParser.PDFCoordinateRound(Transform.apeg) == PdfValueParser.PDFCoordinateRound(r.Transform.apeg) &&
            PdfValueParser.PDFCoordinateRound(Transform.apeh) == PdfValueParser.PDFCoordinateRound(r.Transform.apeh) &&
            Transform.apel == r.Transform.apel;
    }

    internal bool IsDuplicateOf(TextRun2 r)
    {
        // Start and end positions use 0.6 and the angle uses 0.006 as the gos argument. Text must
        // match exactly, font name and size must match, and colour is not checked.
        return PdfValueParser.gos(Transform.apeg, r.Transform.apeg, 0.6) == 0 &&
            PdfValueParser.gos(Transform.apeh, r.Transform.apeh, 0.6) == 0 &&
            Text == r.Text &&
            PdfValueParser.gos(SecondTransform.apeg, r.SecondTransform.apeg, 0.6) == 0 &&
            PdfValueParser.gos(SecondTransform.apeh, r.SecondTransform.apeh, 0.6) == 0 &&
            PdfValueParser.gos(Angle, r.Angle, 0.006) == 0 &&
            IsEquivalentTo(r, false) &&
            IsControl == r.IsControl;
    }

    internal string GetFontName()
    {
        if (CodeIndices == null || CodeIndices.Length == 0)
            return "";
        // Only the first code index is used; it returns the first name in that FontNames entry, or
        // "" when the index is past the end.
        int i = CodeIndices[0];
        if (i < FontNames.Length)
            return FontNames[i][0];
        return "";
    }

    internal double GetTotalLength()
    {
        // The cache test is above -0.01 rather than above -1, so any stored length from -0.01
        // upward is reused.
        if (totalLengthCache > -0.01f)
            return totalLengthCache;
        Matrix3 m = Transform.newCopy();
        foreach (double w in CharWidths)
            m = m.hkd(w);
        totalLengthCache = m.apeg - Transform.apeg;
        return totalLengthCache;
    }

    /// <summary>
    /// Are this in one line
    /// </summary>
    /// <param name="r"></param>
    /// <returns></returns>
    public bool Overlaps(TextRun2 r)
    {
        // Segments, shadings and masks have no end matrix, so they never count as overlapping.
        if (r == null || r.transform == null || r.secondTransform == null || transform == null || secondTransform == null)
            return false;

        double y1 = Transform.apeh, y2 = SecondTransform.apeh;
        double x1 = Transform.apeg, x2 = SecondTransform.apeg;
        double oldY1 = r.Transform.apeh, oldY2 = r.SecondTransform.apeh;
        double oldX1 = r.Transform.apeg, oldX2 = r.SecondTransform.apeg;
        bool islh = IsVertical, isoh = r.IsVertical;
        // Along the text direction, leading width is added at the start and trailing width is
        // taken from the end; across it, GetScale extends the end unless NeedsRealign is true.
        if (islh) {
            if (!NeedsRealign)
                x2 += GetScale();
            y1 += GetTotalWidth();
            y2 -= GetTrailingWidth();
        } else {
            if (!NeedsRealign)
                y2 += GetScale();
            x1 += GetTotalWidth();
            x2 -= GetTrailingWidth();
        }


        if (isoh) {
            if (!r.NeedsRealign)
                oldX2 += r.GetScale();
            oldY1 += r.GetTotalWidth();
            oldY2 -= r.GetTrailingWidth();
        } else {
            if (!r.NeedsRealign)
                oldY2 += r.GetScale();
            oldX1 += r.GetTotalWidth();
            oldX2 -= r.GetTrailingWidth();
        }
        bool ret = false;

        // The gth result on the two apeh intervals must exceed MatchThreshold.
        ret = PdfValueParser.gth(y1, y2, oldY1, oldY2) > MatchThreshold;

        // Expresses where r's y edges fall relative to this run's span: y1 0, y2 10 and oldY1 4
        // give dy1y1 = 0.6.
        double dy1y1 = (y2 - oldY1) / (y2 - y1);
        double dy1y2 = (oldY2 - y1) / (y2 - y1);
        // Short runs (fewer than 4 characters) whose apej is under 0.6 times r's, whose x1 lies
        // within r.GetSize() of r's end and which have a y fraction in (0.3, 1) also count as
        // overlapping. When y2 equals y1 the quotients are infinite or NaN, so this test cannot
        // pass.
        if (Transform.apej / r.Transform.apej < 0.6 && Text.Length < 4 && System.Math.Abs(x1 - oldX2) < r.GetSize() && ((dy1y1 > 0.3 && dy1y1 < 1) || (dy1y2 > 0.3 && dy1y2 < 1))) {
            ret = true;
        }

        // Two vertical runs get a second test through gti, first with y1 and then with x1 in its
        // place.
        if (!ret && IsVertical && r.IsVertical)
        {
            ret = PdfValueParser.gti(y1, y2, oldY1, oldY2, true) >= MatchThreshold;
            if (!ret)
                ret = PdfValueParser.gti(x1, y2, oldY1, oldY2, true) >= MatchThreshold;
        }
        return ret;
    }

    internal bool CanMergeWith(TextRun2 r, bool sameFont, bool sameSize, bool sameColor)
    {
        if (r == null) return false;

        // Runs without both matrices cannot merge, matching Overlaps returning false for them.
        if (r.transform == null || r.secondTransform == null || transform == null || secondTransform == null) return false;
        if (sameFont && !IsSameFontName(r)) return false;
        if (sameSize && !HasSameSize(r)) return false;
        if (sameColor && !HasSameFillColor(r)) return false;
        if (Overlaps(r)) return false;
        int z = GetSpacingCount(r);
        // Only a spacing count of 0 or 1 allows merging.
        if (z > 1 || z < 0) return false;
        // Two runs that both end in ':' are kept apart.
        if (PdfValueParser.EndsWith(r.Text, ":") && PdfValueParser.EndsWith(Text, ":")) return false;
        return true;
    }

    /// <summary>
    /// calculates distance between items
    /// </summary>
    /// <param name="r"></param>
    /// <returns></returns>
    private double GetDistance(TextRun2 r)
    {
        // Vertical runs measure along apeh after subtracting each run's leading width; horizontal
        // runs add trailing width to this run and leading width to r.
        if (IsVertical)
        {
            double y1 = Transform.apeh;
            double y2 = r.Transform.apeh;
            y1 -= GetScaledSpacing();
            y2 -= r.GetScaledSpacing();
            return y1 - y2;
        }

        double x1 = Transform.apeg;
        double x2 = r.Transform.apeg;
        x1 += GetScaledPadding();
        x2 += r.GetScaledSpacing();

        return (x1 - x2);
    }

    public PdfValueParser.FontFlags Blend
    {
        get
        {
            return blend;
        }
        set
        {
            blend = value;
        }
    }

    /// <summary>
    /// Whether the obect is executable - Function
    /// </summary>
    public bool IsSegment
    {
        get
        {
            return isSegment;
        }
    }

    /// <summary>
    /// Whether the obect is executable - Function with state Continue
    /// </summary>
    public bool IsStandalone
    {
        get
        {
            // True only for segments whose index is -1, as set by the shading constructors or
            // passed to the function-chain constructor.
            return isSegment && index == -1;
        }
    }

    /// <summary>
    /// Index in Functions list
    /// </summary>
    public int Index
    {
        get
        {
            return index;
        }
        set
        {
            index = value;
        }
    }

    public DrawState Style
    {
        get
        {
            return style;
        }
        set
        {
            style = value;
        }
    }

    public GraphicsState2 Paint
    {
        get
        {
            return paint;
        }
        set
        {
            paint = value;
        }
    }

    /// <summary>
    /// Font of text
    /// </summary>
    public PdfFont Font
    {
        get
        {
            return font;
        }
    }

    public bool IsHiddenFlag
    {
        get;set;
    }

    public bool IsLockedFlag
    {
        get;set;
    }

    /// <summary>
    /// End Matrix (Sx = 1 Sy = 0 dx = Tx  ; Sx = 0 Sy = 1 dx = Ty ; Sx = 0 Sy = 0 dx = 1)
    /// </summary>
    public Matrix3 SecondTransform
    {
        get
        {
            return secondTransform;
        }
        set
        {
            // The setter stores the given matrix directly, whereas the constructors store newCopy
            // results; no cache is cleared.
            secondTransform = value;
        }
    }

    /// <summary>
    /// Begin Matrix (Sx = 1 Sy = 0 dx = Tx  ; Sx = 0 Sy = 1 dx = Ty ; Sx = 0 Sy = 0 dx = 1)
    /// </summary>
    public Matrix3 Transform
    {
        get
        {
            return transform;
        }
        set
        {
            // The setter stores the given matrix directly; scaleCache and the width caches keep
            // values computed from the earlier matrix.
            transform = value;
        }
    }
}
