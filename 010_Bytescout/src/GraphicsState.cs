/// <summary>
/// Bundles the paint, resources, blend mode, rendering intent and style that make up one graphics
/// state. It starts with a ColoredPaint, TintedColor resources, Normal blend mode and relative
/// colorimetric intent.
/// </summary>
internal class GraphicsState : System.ICloneable
{
    private PaintBase2 paint;
    private PaintBase resources;
    private BorderStyle3 blendMode;
    private ControlCode renderingIntent;
    private Settings style;
    public PaintBase Resources
    {
        get
        {
            return resources;
        }
        set
        {
            resources = value;
        }
    }
    public PaintBase2 Paint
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
    public Settings Style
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
    public BorderStyle3 BlendMode
    {
        get
        {
            return blendMode;
        }
        set
        {
            blendMode = value;
        }
    }
    public ControlCode RenderingIntent
    {
        get
        {
            return renderingIntent;
        }
        set
        {
            renderingIntent = value;
        }
    }
    public GraphicsState()
    {
        paint = new ColoredPaint();
        resources = new TintedColor();
        blendMode = BorderStyle3.Normal;
        renderingIntent = ControlCode.RelativeColorimetric;
        style = new Settings();
    }
    public object Clone()
    {
        // MemberwiseClone copies blend mode and rendering intent; paint and style are then
        // replaced by their own clones, and resources by what its method returns, cast to
        // PaintBase.
        GraphicsState clone = base.MemberwiseClone() as GraphicsState;
        clone.paint = (paint.Clone() as PaintBase2);
        clone.resources = (resources.__n67af429dd03abef4eab8c0be() as PaintBase);
        clone.style = (style.Clone() as Settings);
        return clone;
    }
}
