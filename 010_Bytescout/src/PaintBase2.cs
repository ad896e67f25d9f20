/// <summary>
/// Defines what every paint must offer: read-write stroke settings, color and opacity, cloning,
/// writing its stroking or non-stroking color space, and writing the operations that lead from it
/// to another paint.
/// </summary>
internal abstract class PaintBase2
{
    public abstract float MiterLimit
    {
        get;
        set;
    }
    public abstract NonNegativeVector PaintColor
    {
        get;
        set;
    }
    public abstract float LineWidth
    {
        get;
        set;
    }
    public abstract CacheMode LineCap
    {
        get;
        set;
    }
    public abstract ZoomMode LineJoin
    {
        get;
        set;
    }
    public abstract float Opacity
    {
        get;
        set;
    }
    public abstract object Clone();
    internal abstract void WriteStrokeColorSpace(System.IO.MemoryStream stream, AcroFormManager manager);
    /// <summary>
    /// Called on the current paint, with the next paint as the argument.
    /// </summary>
    internal abstract void WriteChanges(PaintBase2 paint, System.IO.MemoryStream stream, AcroFormManager manager);
    internal abstract void WriteNonStrokeColorSpace(System.IO.MemoryStream stream, AcroFormManager manager);
}
