/// <summary>
/// Describes a stroke paint that draws through a ShadingPattern. Line width, cap, join, miter
/// limit, color and opacity live in its own fields, while the brush, bounds, size, tiling, steps
/// and matrix live in the wrapped pattern. Opacity is held as a fraction but read and written as a
/// percentage. WriteChanges treats this object as the current state and its argument as the next
/// one, writing an operation only for each property that differs, and then passes the pattern or
/// color space change on. Clone gives the copy its own pattern, so later edits to one pattern do
/// not reach the other.
/// </summary>
internal class BitmapPaint : PaintBase2
{
    private ShadingPattern pattern;
    private float currentLineWidth;
    private float miterLimit;
    private float lineWidth;
    private CacheMode lineCap;
    private ZoomMode lineJoin;
    private NonNegativeVector color;
    private float opacity;
    /// <summary>
    /// Reads and writes the pattern's aszf brush directly; null is refused with a
    /// NullReferenceException rather than an argument exception.
    /// </summary>
    public Brush2 Color
    {
        get
        {
            return pattern.aszf;
        }
        set
        {
            if (value == null)
            {
                throw new System.NullReferenceException();
            }
            pattern.aszf = value;
        }
    }
    public BoundingBox Bounds
    {
        get
        {
            return pattern.aszg;
        }
    }
    public TilingKind TilingMode
    {
        get
        {
            return pattern.TilingType;
        }
        set
        {
            pattern.TilingType = value;
        }
    }
    public float Height
    {
        get
        {
            return pattern.Height;
        }
    }
    public float Width
    {
        get
        {
            return pattern.Width;
        }
    }
    /// <summary>
    /// Must be strictly positive: zero and negatives throw, while the constructor's width and
    /// height only reject negatives.
    /// </summary>
    public float XStep
    {
        get
        {
            return pattern.XStep;
        }
        set
        {
            if (value <= 0f)
            {
                throw new System.ArgumentOutOfRangeException();
            }
            pattern.XStep = value;
        }
    }
    public float YStep
    {
        get
        {
            return pattern.YStep;
        }
        set
        {
            if (value <= 0f)
            {
                throw new System.ArgumentOutOfRangeException();
            }
            pattern.YStep = value;
        }
    }
    /// <summary>
    /// Zero is accepted; only negative widths throw.
    /// </summary>
    public override float LineWidth
    {
        get
        {
            return lineWidth;
        }
        set
        {
            if (value < 0f)
            {
                throw new System.ArgumentOutOfRangeException();
            }
            lineWidth = value;
        }
    }
    public override float MiterLimit
    {
        get
        {
            return miterLimit;
        }
        set
        {
            // The range check runs only when the value changes, so assigning the current value
            // never throws; otherwise any value from 0 through 11.5 inclusive is accepted.
            if (miterLimit != value)
            {
                if (value < 0f || value > 11.5f)
                {
                    throw new InvalidMiterLimitException();
                }
                miterLimit = value;
            }
        }
    }
    /// <summary>
    /// Stored as a fraction and exposed as a percentage: setting 50 keeps 0.5 and reading returns
    /// 50, and values below 0 or above 100 throw.
    /// </summary>
    public override float Opacity
    {
        get
        {
            return opacity * 100f;
        }
        set
        {
            if (value < 0f || value > 100f)
            {
                throw new InvalidOpacityException();
            }
            opacity = value / 100f;
        }
    }
    public override NonNegativeVector PaintColor
    {
        get
        {
            return color;
        }
        set
        {
            if (value == null)
            {
                throw new System.NullReferenceException();
            }
            color = value;
        }
    }
    public override CacheMode LineCap
    {
        get
        {
            return lineCap;
        }
        set
        {
            lineCap = value;
        }
    }
    public override ZoomMode LineJoin
    {
        get
        {
            return lineJoin;
        }
        set
        {
            lineJoin = value;
        }
    }
    /// <summary>
    /// Needs exactly six numbers; a null array throws NullReferenceException when its Length is
    /// read.
    /// </summary>
    internal float[] TransformMatrix
    {
        get
        {
            return pattern.Matrix;
        }
        set
        {
            if (value.Length != 6)
            {
                throw new InvalidMatrixException();
            }
            pattern.Matrix = value;
        }
    }
    /// <summary>
    /// Zero width or height is allowed and only negatives throw. Defaults are line width 1, butt
    /// cap, miter join, a new NonNegativeVector color, full opacity and miter limit 10.
    /// </summary>
    public BitmapPaint(float width, float height)
    {
        if (width < 0f)
        {
            throw new System.ArgumentOutOfRangeException(StringDecryptor.DecryptString("Bytescout.PDFRenderer", 60434));
        }
        if (height < 0f)
        {
            throw new System.ArgumentOutOfRangeException(StringDecryptor.DecryptString("Bytescout.PDFRenderer", 57898));
        }
        pattern = new ShadingPattern(width, height);
        lineWidth = 1f;
        lineCap = CacheMode.ButtCap;
        lineJoin = ZoomMode.MiterJoin;
        color = new NonNegativeVector();
        opacity = 1f;
        miterLimit = 10f;
    }
    /// <summary>
    /// MemberwiseClone shares every reference field, so the pattern is cloned separately; the color
    /// vector object stays shared by both copies.
    /// </summary>
    public override object Clone()
    {
        BitmapPaint clone = base.MemberwiseClone() as BitmapPaint;
        clone.pattern = (pattern.Clone() as ShadingPattern);
        return clone;
    }
    internal override void WriteStrokeColorSpace(System.IO.MemoryStream stream, AcroFormManager manager)
    {
        pattern.WriteColorSpaceForStroking(stream, manager);
    }
    internal override void WriteNonStrokeColorSpace(System.IO.MemoryStream stream, AcroFormManager manager)
    {
        pattern.WriteColorSpaceForNotStroking(stream, manager);
    }
    /// <summary>
    /// Compares each of this paint's values with those of paint and, for each mismatch, writes an
    /// operation that carries paint's value; equal values write nothing. The float comparisons are
    /// exact, and the order is color, cap, join, miter limit, opacity, width, then pattern or color
    /// space.
    /// </summary>
    internal override void WriteChanges(PaintBase2 paint, System.IO.MemoryStream stream, AcroFormManager manager)
    {
        if (!color.Equals(paint.PaintColor))
        {
            ContentOperation colorOp = new ColorSpecOp(paint.PaintColor);
            colorOp.__nc5fac057f999ea320baaf605(stream);
        }
        if (!lineCap.Equals(paint.LineCap))
        {
            ContentOperation capOp = new LineCapOp(paint.LineCap);
            capOp.__nc5fac057f999ea320baaf605(stream);
        }
        if (!lineJoin.Equals(paint.LineJoin))
        {
            ContentOperation joinOp = new LineJoinOp(paint.LineJoin);
            joinOp.__nc5fac057f999ea320baaf605(stream);
        }
        if (!miterLimit.Equals(paint.MiterLimit))
        {
            ContentOperation miterOp = new MiterLimitOp(paint.MiterLimit);
            miterOp.__nc5fac057f999ea320baaf605(stream);
        }
        // paint.Opacity is a percentage, so it is divided by 100 to match the stored fraction. A
        // change adds a new ExtGState dictionary holding that fraction to the manager and writes
        // the resource name it returns.
        if (!opacity.Equals(paint.Opacity / 100f))
        {
            PdfDictionary dictionary = new PdfDictionary();
            dictionary.Set(StringDecryptor.DecryptString("Bytescout.PDFRenderer", 60259), new PdfNumber(paint.Opacity / 100f));
            string name = manager.AddObject(ResourceKind.ExtGState, dictionary);
            ContentOperation stateOp = new ResourceNameOp(name);
            stateOp.__nc5fac057f999ea320baaf605(stream);
        }
        if (!lineWidth.Equals(paint.LineWidth))
        {
            ContentOperation widthOp = new LineWidthOp(paint.LineWidth);
            widthOp.__nc5fac057f999ea320baaf605(stream);
        }
        // When both paints are bitmap paints, the pattern writes only its own differences from the
        // other pattern; any other kind of paint writes its full stroke color space.
        if (paint is BitmapPaint)
        {
            pattern.WriteChangesForStroking((paint as BitmapPaint).pattern, stream, manager);
            return;
        }
        paint.WriteStrokeColorSpace(stream, manager);
    }
}
