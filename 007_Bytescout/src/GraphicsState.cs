/*
 * Holds the pen, brush, string format, rendering intent and blend mode that drawing currently
 * uses, starting from a default solid pen, a default solid brush, relative colorimetric intent and
 * normal blend mode. Clone returns a copy that holds its own pen, brush and string format objects.
 */
using System;
using System.Security.Permissions;
using Bytescout.PDF;

internal class GraphicsState : ICloneable
{
    private Pen pen;
    private Brush brush;
    private RenderingIntentType renderingIntentType;
    private BlendMode blendMode;

    private StringFormat stringFormat;

    public Brush CurrentBrush
    {
        get{return brush;}
        set{brush=value;}
    }

    public Pen CurrentPen
    {
        get{return pen;}
        set{pen=value;}
    }

    public StringFormat CurrentStringFormat
    {
        get {return stringFormat;}
        set {stringFormat = value;}
    }

    public RenderingIntentType CurrentRenderingIntent
    {
        get{return renderingIntentType;}
        set{renderingIntentType=value;}
    }

    public BlendMode CurrentBlendMode
    {
        get{return blendMode;}
        set{blendMode=value;}
    }

    public GraphicsState()
    {
        pen = new SolidPen();
        brush = new SolidBrush();
        renderingIntentType = RenderingIntentType.RelativeColorimetric;
        blendMode = BlendMode.Normal;
        stringFormat = new StringFormat();
    }

    public object Clone()
    {
        // MemberwiseClone copies the two enum values as they are; the three reference fields are
        // then replaced with clones so the copy shares none of those objects.
        GraphicsState gs = MemberwiseClone() as GraphicsState;
        gs.pen = pen.Clone() as Pen;
        gs.brush = brush.Clone() as Brush;
        gs.stringFormat = stringFormat.Clone() as StringFormat;
        return gs;
    }
}
