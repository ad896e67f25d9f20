/// <summary>
/// Holds per-state text settings and copies them one field at a time through Clone: the visibility
/// flags, spacings, rise, horizontal scale (default 100), text offsets, scales, size, render mode
/// and line leading (default -1). Every field is a value type, so the clone can be changed without
/// affecting the source. Multiplying each double by 1 leaves its value unchanged.
/// </summary>
internal class GraphicsState3
{
    public GraphicsState3 Clone()
    {
        GraphicsState3 myA = new GraphicsState3();
        myA.Hidden = this.Hidden;
        myA.Visible = this.Visible;
        myA.CharacterSpacing = this.CharacterSpacing*1d;
        myA.WordSpacing = this.WordSpacing*1d;
        myA.Rise = this.Rise*1d;
        myA.HorizontalScale = this.HorizontalScale*1d;
        myA.TextOffsetX = this.TextOffsetX*1d;
        myA.TextOffsetY = this.TextOffsetY*1d;
        myA.ScaleX = this.ScaleX*1d;
        myA.ScaleY = this.ScaleY*1d;
        myA.Size = this.Size*1d;
        myA.RenderMode = this.RenderMode;
        myA.LineLeading = this.LineLeading*1d;
        return myA;
    }
    public bool Hidden=false;
    public bool Visible=true;
    public double CharacterSpacing = 0d;
    public double WordSpacing = 0d;
    public double Rise = 0d;
    public double HorizontalScale = 100d;
    public double TextOffsetX = 0d;
    public double TextOffsetY = 0d;
    public double ScaleX = 1d;
    public double ScaleY = 1d;
    public double Size = 1.0d;
    public int RenderMode = 0;
    public double LineLeading = -1d;
}
