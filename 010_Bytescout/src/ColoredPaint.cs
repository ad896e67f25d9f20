/// <summary>
/// Describes a stroke paint in a plain color space. It stores line width, cap, join, miter limit,
/// color and opacity directly, and starts with an RGB black space by default. The write methods
/// emit the color space operation for stroking or non-stroking, and first let the inner color space
/// write itself when the space is a ColorWrapper. WriteChanges takes this paint as the current
/// state and its argument as the target, emitting one operation per differing property with the
/// target's value. It ends with a color space change only when the space differs or the target is
/// another kind of paint.
/// </summary>
internal class ColoredPaint : PaintBase2
{
    private float miterLimit;
    private float lineWidth;
    private ColorSpace colorSpace;
    private CacheMode lineCap;
    private ZoomMode lineJoin;
    private NonNegativeVector color;
    private float opacity;
    public override float MiterLimit
    {
        get
        {
            return miterLimit;
        }
        set
        {
            // The range check runs only when the value changes, so assigning the current value
            // never throws; otherwise 0 through 11.5 inclusive is accepted.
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
    /// Kept as a fraction and exposed as a percentage: setting 25 stores 0.25 and reading returns
    /// 25, and values outside 0 to 100 throw.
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
    /// <summary>
    /// Zero and negative widths throw here, whereas the two-argument constructor accepts a width of
    /// zero.
    /// </summary>
    public override float LineWidth
    {
        get
        {
            return lineWidth;
        }
        set
        {
            if (value <= 0f)
            {
                throw new System.ArgumentOutOfRangeException();
            }
            lineWidth = value;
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
    /// Null throws NullReferenceException, so the stored space is never null after assignment.
    /// </summary>
    public ColorSpace ColorSpace
    {
        get
        {
            return colorSpace;
        }
        set
        {
            if (value == null)
            {
                throw new System.NullReferenceException();
            }
            colorSpace = value;
        }
    }
    /// <summary>
    /// Black RGB space, width 1, butt cap, miter join, full opacity and miter limit 10.
    /// </summary>
    public ColoredPaint()
    {
        lineWidth = 1f;
        colorSpace = new RgbColor(0, 0, 0);
        lineCap = CacheMode.ButtCap;
        lineJoin = ZoomMode.MiterJoin;
        color = new NonNegativeVector();
        opacity = 1f;
        miterLimit = 10f;
    }
    public ColoredPaint(ColorSpace space)
    {
        if (space == null)
        {
            throw new System.ArgumentNullException();
        }
        lineWidth = 1f;
        colorSpace = space;
        lineCap = CacheMode.ButtCap;
        lineJoin = ZoomMode.MiterJoin;
        color = new NonNegativeVector();
        opacity = 1f;
        miterLimit = 10f;
    }
    /// <summary>
    /// A null space throws ArgumentNullException and a negative width throws
    /// ArgumentOutOfRangeException; a width of zero is kept as given.
    /// </summary>
    public ColoredPaint(ColorSpace space, float width)
    {
        if (space == null)
        {
            throw new System.ArgumentNullException(StringDecryptor.DecryptString("Bytescout.PDFRenderer", 61391));
        }
        if (width < 0f)
        {
            throw new System.ArgumentOutOfRangeException(StringDecryptor.DecryptString("Bytescout.PDFRenderer", 60016));
        }
        lineWidth = width;
        colorSpace = space;
        lineCap = CacheMode.ButtCap;
        lineJoin = ZoomMode.MiterJoin;
        color = new NonNegativeVector();
        opacity = 1f;
        miterLimit = 10f;
    }
    /// <summary>
    /// The color space is cloned so each copy owns its own; other reference fields, such as the
    /// color vector, are shared by MemberwiseClone.
    /// </summary>
    public override object Clone()
    {
        ColoredPaint clone = base.MemberwiseClone() as ColoredPaint;
        clone.colorSpace = (colorSpace.Clone() as ColorSpace);
        return clone;
    }
    /// <summary>
    /// For a ColorWrapper, the inner Colorspace first writes its stroking color space; in every
    /// case a ColorSpaceOp for colorSpace itself follows.
    /// </summary>
    internal override void WriteStrokeColorSpace(System.IO.MemoryStream stream, AcroFormManager manager)
    {
        if (colorSpace is ColorWrapper)
        {
            colorSpace.Colorspace.WriteColorSpaceForStroking(stream, manager);
        }
        ContentOperation operation = new ColorSpaceOp(colorSpace);
        operation.__nc5fac057f999ea320baaf605(stream);
    }
    /// <summary>
    /// Same steps as the stroking version, using the non-stroking writer and NonStrokeColorSpaceOp.
    /// </summary>
    internal override void WriteNonStrokeColorSpace(System.IO.MemoryStream stream, AcroFormManager manager)
    {
        if (colorSpace is ColorWrapper)
        {
            colorSpace.Colorspace.WriteColorSpaceForNotStroking(stream, manager);
        }
        ContentOperation operation = new NonStrokeColorSpaceOp(colorSpace);
        operation.__nc5fac057f999ea320baaf605(stream);
    }
    /// <summary>
    /// Compares this paint with the target paint property by property and writes an operation only
    /// for each mismatch, always using the target's value. Float comparisons are exact, so even a
    /// tiny difference writes an operation.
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
        // The target's percentage is divided by 100 before comparison; a change adds an ExtGState
        // dictionary with that fraction to the manager and writes the returned resource name.
        if (!opacity.Equals(paint.Opacity / 100f))
        {
            PdfDictionary dictionary = new PdfDictionary();
            dictionary.Set(StringDecryptor.DecryptString("Bytescout.PDFRenderer", 58871), new PdfNumber(paint.Opacity / 100f));
            string name = manager.AddObject(ResourceKind.ExtGState, dictionary);
            ContentOperation stateOp = new ResourceNameOp(name);
            stateOp.__nc5fac057f999ea320baaf605(stream);
        }
        if (!lineWidth.Equals(paint.LineWidth))
        {
            ContentOperation widthOp = new LineWidthOp(paint.LineWidth);
            widthOp.__nc5fac057f999ea320baaf605(stream);
        }
        // For another ColoredPaint, the color space is written only when Equals reports a
        // different space; when they are equal, nothing more is written. Any other paint type
        // always writes its stroke color space.
        if (paint is ColoredPaint)
        {
            if (!colorSpace.Equals((paint as ColoredPaint).ColorSpace))
            {
                // With a wrapped target space, the inner space's stroking color space is written
                // before the target paint writes its own.
                if ((paint as ColoredPaint).colorSpace is ColorWrapper)
                {
                    (paint as ColoredPaint).colorSpace.Colorspace.WriteColorSpaceForStroking(stream, manager);
                }
                paint.WriteStrokeColorSpace(stream, manager);
                return;
            }
        }
        else
        {
            paint.WriteStrokeColorSpace(stream, manager);
        }
    }
}
