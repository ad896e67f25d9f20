/// <summary>
/// Copies a few entries of a PDF dictionary and models the non-stroking paints a content stream can
/// use. CopyResources builds a new dictionary from two number arrays, one number and one name read
/// from the source, leaving out any key whose value has another type. Each PaintBase subclass wraps
/// a colour or pattern object and writes it into a MemoryStream, registering the resources it needs
/// through the AcroFormManager. WriteNonStrokingColor emits a paint in full.
/// WriteChangesForNonStroking is called on the paint already in effect, emits only what differs in
/// the given paint, and falls back to a full write when the two paints are of different kinds.
/// </summary>
class ResourceCopier
{
    /// <summary>
    /// Returns a new dictionary, not the source, and every value in it is the result of a Clone
    /// call. A source with none of the looked-up entries yields an empty dictionary.
    /// </summary>
    internal static PdfDictionary CopyResources(PdfDictionary source)
    {
        PdfDictionary result = new PdfDictionary();
        // Both keys name entries expected to hold arrays of numbers, and each array is copied
        // element by element below.
        var arrayKeys = new string[] { StringDecryptor.DecryptString("errOYl^SntJXf", 61682), StringDecryptor.DecryptString("r", 62310) };
        for (int i = 0; i < arrayKeys.Length; i++)
        {
            // The as cast gives null when the value is not a PdfArray, so that key is left out of
            // the result instead of raising.
            var array = source[arrayKeys[i]] as PdfArray;
            if (array != null)
            {
                var copy = new PdfArray();
                // Elements are cloned in order, so the copy keeps the source array's length and
                // order.
                for (int j = 0; j < array.Count; j++)
                {
                    var number = array[j] as PdfNumber;
                    copy.Add(number.Clone());
                }
                // The copied array is stored under the same key it was read from.
                result.Add(arrayKeys[i], copy);
            }
        }
        // A single number entry is copied only when its value is a PdfNumber.
        var numberValue = source[StringDecryptor.DecryptString("errOYl^SntJXf", 62546)] as PdfNumber;
        if (numberValue != null)
            result.Add(StringDecryptor.DecryptString("errOYl^SntJXf", 62546), numberValue.Clone());
        // A name-valued entry is handled the same way, and the key is produced again with the same
        // arguments for the Add call.
        var nameValue = source[StringDecryptor.DecryptString("errOYl^SntJXf", 61320)] as PdfName;
        if (nameValue != null)
        {
            result.Add(StringDecryptor.DecryptString("errOYl^SntJXf", 61320), nameValue.Clone());
        }
        return result;
    }
}
/// <summary>
/// Base type for non-stroking paints. Subclasses return a MemberwiseClone with their wrapped object
/// cloned as well. They append content-stream operators to the given stream and register any
/// resources through the manager.
/// </summary>
abstract class PaintBase
{
    public abstract object Clone();
    internal abstract void WriteNonStrokingColor(System.IO.MemoryStream stream, AcroFormManager manager);
    internal abstract void WriteChangesForNonStroking(PaintBase paint, System.IO.MemoryStream stream, AcroFormManager manager);
}
/// <summary>
/// Tiling pattern paint that forwards every property and both write calls to a TilingPattern2
/// instance.
/// </summary>
class TilingPattern : PaintBase
{
    /// <summary>
    /// The inner pattern is replaced in Clone, so a clone does not share it with the original.
    /// </summary>
    private TilingPattern2 pattern;
    public BoundingBox Bounds
    {
        get
        {
            return this.pattern.Bounds;
        }
    }
    public TilingKind TilingKind
    {
        get
        {
            return this.pattern.TilingType;
        }
        set
        {
            this.pattern.TilingType = value;
        }
    }
    public float Height
    {
        get
        {
            return this.pattern.Height;
        }
    }
    public float Width
    {
        get
        {
            return this.pattern.Width;
        }
    }
    /// <summary>
    /// Zero is accepted and only negatives throw, while ValidatedTilingPattern rejects zero as
    /// well.
    /// </summary>
    public float HorizontalStep
    {
        get
        {
            return this.pattern.XStep;
        }
        set
        {
            if (value < 0)
            {
                throw new System.ArgumentException();
            }
            this.pattern.XStep = value;
        }
    }
    public float VerticalStep
    {
        get
        {
            return this.pattern.YStep;
        }
        set
        {
            if (value < 0)
            {
                throw new System.ArgumentException();
            }
            this.pattern.YStep = value;
        }
    }
    /// <summary>
    /// Only the length is checked: anything other than six entries throws InvalidMatrixException,
    /// and the values are stored as given.
    /// </summary>
    internal float[] TransformMatrix
    {
        get
        {
            return this.pattern.Matrix;
        }
        set
        {
            if (!(value.Length == 6))
            {
                throw new InvalidMatrixException();
            }
            this.pattern.Matrix = value;
        }
    }
    /// <summary>
    /// Zero width or height is allowed, and only negative values throw.
    /// </summary>
    public TilingPattern(float width, float height)
    {
        if (width < 0)
        {
            throw new System.ArgumentOutOfRangeException(StringDecryptor.DecryptString("BXyJr\u007FYv~a\u007FFzg|_fb", 63529));
        }
        if (height < 0)
            throw new System.ArgumentOutOfRangeException(StringDecryptor.DecryptString("BXyJr\u007FYv~a\u007FFzg|_fb", 63217));
        this.pattern = new TilingPattern2(width, height);
    }
    public override object Clone()
    {
        // MemberwiseClone copies the field reference, so the inner pattern is swapped for its own
        // clone right after.
        var copy = base.MemberwiseClone() as TilingPattern;
        copy.pattern = this.pattern.Clone() as TilingPattern2;
        return copy;
    }
    internal override void WriteNonStrokingColor(System.IO.MemoryStream stream, AcroFormManager manager)
    {
        this.pattern.WriteColorSpaceForNotStroking(stream, manager);
    }
    internal override void WriteChangesForNonStroking(PaintBase paint, System.IO.MemoryStream stream, AcroFormManager manager)
    {
        // When both paints are tiling patterns, only the differences between their inner patterns
        // are written. Otherwise the new paint is written in full, since there is nothing of its
        // kind to compare against.
        if (paint is TilingPattern)
            this.pattern.WriteChangesForNotStroking((paint as TilingPattern).pattern, stream, manager);
        else
            paint.WriteNonStrokingColor(stream, manager);
    }
}
/// <summary>
/// Colour paint made of a ColorSpace plus a tint fraction, which is applied through an ExtGState
/// dictionary.
/// </summary>
class TintedColor : PaintBase
{
    private ColorSpace colorSpace;
    /// <summary>
    /// Stored as a fraction from 0 to 1, while the Tint property shows it as a percentage.
    /// </summary>
    private float tint;
    /// <summary>
    /// For example, setting 40 stores 0.4 and reading returns 40. Values below 0 or above 100 throw
    /// InvalidOpacityException.
    /// </summary>
    public float Tint
    {
        get
        {
            return this.tint * 100;
        }
        set
        {
            if (value < 0 || value > 100)
            {
                throw new InvalidOpacityException();
            }
            this.tint = value / 100;
        }
    }
    public ColorSpace ColorSpace
    {
        get
        {
            return this.colorSpace;
        }
        set
        {
            if (value == null)
            {
                throw new System.NullReferenceException();
            }
            this.colorSpace = value;
        }
    }
    /// <summary>
    /// Defaults to an RgbColor with all components zero at full tint, stored as 1 and reported as
    /// 100.
    /// </summary>
    public TintedColor()
    {
        this.colorSpace = new RgbColor(0, 0, 0);
        this.tint = 1F;
    }
    public TintedColor(ColorSpace colorSpace)
    {
        if (colorSpace == null)
        {
            throw new System.ArgumentNullException();
        }
        this.colorSpace = colorSpace;
        this.tint = 1F;
    }
    public override object Clone()
    {
        var copy = base.MemberwiseClone() as TintedColor;
        copy.colorSpace = this.colorSpace.Clone() as ColorSpace;
        return copy;
    }
    /// <summary>
    /// Writes the colour space operator, then adds an ExtGState dictionary holding the tint and
    /// writes a reference to the name the manager returns. A ColorWrapper first has its underlying
    /// colour space written so the operator can refer to it.
    /// </summary>
    internal override void WriteNonStrokingColor(System.IO.MemoryStream stream, AcroFormManager manager)
    {
        if (this.colorSpace is ColorWrapper)
        {
            this.colorSpace.Colorspace.WriteColorSpaceForNotStroking(stream, manager);
        }
        var colorOperation = new NonStrokeColorSpaceOp(this.colorSpace);
        colorOperation.Write(stream);
        // A new dictionary is added on every call, and the resource name comes from the manager.
        var graphicsState = new PdfDictionary();
        graphicsState.Add(StringDecryptor.DecryptString("szg|_fb", 58926), new PdfNumber(this.tint));
        var resourceName = manager.AddObject(ResourceKind.ExtGState, graphicsState);
        var stateOperation = new ResourceNameOp(resourceName);
        stateOperation.Write(stream);
    }
    /// <summary>
    /// The receiver is the current paint and the argument is the next one. Colour space and tint
    /// are compared separately. For example, with the same colour space but tints 1 and 0.5, only a
    /// new ExtGState holding 0.5 is written.
    /// </summary>
    internal override void WriteChangesForNonStroking(PaintBase paint, System.IO.MemoryStream stream, AcroFormManager manager)
    {
        if (paint is TintedColor)
        {
            var other = paint as TintedColor;
            if (!this.colorSpace.Equals(other.colorSpace))
            {
                // The other paint's values are written here, because it is the paint that takes
                // effect.
                if (other.colorSpace is ColorWrapper)
                    other.colorSpace.Colorspace.WriteColorSpaceForNotStroking(stream, manager);
                var colorOperation = new NonStrokeColorSpaceOp(other.ColorSpace);
                colorOperation.Write(stream);
            }
            if (!this.tint.Equals(other.tint))
            {
                var graphicsState = new PdfDictionary();
                graphicsState.Add(StringDecryptor.DecryptString("szg|_fb", 57600), new PdfNumber(other.tint));
                var resourceName = manager.AddObject(ResourceKind.ExtGState, graphicsState);
                var stateOperation = new ResourceNameOp(resourceName);
                stateOperation.Write(stream);
            }
            // Returning here keeps the full write below for paints of another type only.
            return;
        }
        paint.WriteNonStrokingColor(stream, manager);
    }
}
/// <summary>
/// Pattern paint backed by a ShadingPattern. It has the same shape as TilingPattern, adds a
/// Resources property and requires strictly positive steps.
/// </summary>
class ValidatedTilingPattern : PaintBase
{
    private ShadingPattern pattern;
    public Brush2 PatternResources
    {
        get
        {
            return this.pattern.Resources;
        }
        set
        {
            // A null value is rejected before it reaches the inner pattern.
            if (value == null)
            {
                throw new System.NullReferenceException();
            }
            this.pattern.Resources = value;
        }
    }
    public BoundingBox Bounds
    {
        get
        {
            return this.pattern.Bounds;
        }
    }
    public TilingKind TilingKind
    {
        get
        {
            return this.pattern.TilingType;
        }
        set
        {
            this.pattern.TilingType = value;
        }
    }
    public float Height
    {
        get
        {
            return this.pattern.Height;
        }
    }
    public float Width
    {
        get
        {
            return this.pattern.Width;
        }
    }
    public float HorizontalStep
    {
        get
        {
            return this.pattern.XStep;
        }
        set
        {
            // Zero and negative values throw, while TilingPattern accepts zero.
            if (value <= 0)
            {
                throw new System.ArgumentOutOfRangeException();
            }
            this.pattern.XStep = value;
        }
    }
    public float VerticalStep
    {
        get
        {
            return this.pattern.YStep;
        }
        set
        {
            if (value <= 0)
            {
                throw new System.ArgumentOutOfRangeException();
            }
            this.pattern.YStep = value;
        }
    }
    internal float[] TransformMatrix
    {
        get
        {
            return this.pattern.Matrix;
        }
        set
        {
            if (!(value.Length == 6))
            {
                throw new InvalidMatrixException();
            }
            this.pattern.Matrix = value;
        }
    }
    /// <summary>
    /// Only a negative width or height throws, and zero passes.
    /// </summary>
    public ValidatedTilingPattern(float width, float height)
    {
        if (width < 0)
        {
            throw new System.ArgumentOutOfRangeException(StringDecryptor.DecryptString("\u007Fyg|_fb", 59392));
        }
        if (height < 0)
            throw new System.ArgumentOutOfRangeException(StringDecryptor.DecryptString("~WtSjMgrx^mcv", 62717));
        this.pattern = new ShadingPattern(width, height);
    }
    public override object Clone()
    {
        // The copied reference to the inner pattern is replaced with its clone, so the two objects
        // stay independent.
        var copy = base.MemberwiseClone() as ValidatedTilingPattern;
        copy.pattern = this.pattern.Clone() as ShadingPattern;
        return copy;
    }
    internal override void WriteNonStrokingColor(System.IO.MemoryStream stream, AcroFormManager manager)
    {
        this.pattern.WriteColorSpaceForNotStroking(stream, manager);
    }
    internal override void WriteChangesForNonStroking(PaintBase paint, System.IO.MemoryStream stream, AcroFormManager manager)
    {
        // Matching kinds get a diff of their inner patterns, and any other paint is written in
        // full.
        if (paint is ValidatedTilingPattern)
            this.pattern.WriteChangesForNotStroking((paint as ValidatedTilingPattern).pattern, stream, manager);
        else
            paint.WriteNonStrokingColor(stream, manager);
    }
}
