/// <summary>
/// Holds one set of drawing parameters with defaults: no offset, skew, rotation or shear,
/// ScalePercent 100, unit ScaleX, ScaleY and Weight, Enabled true, Reversed false, Mode 0 and Limit
/// -1. Clone copies every field into a new instance, so a caller can change the copy and leave the
/// original as it was.
/// </summary>
internal class DrawState
{
    public DrawState()
    {
    }

    public DrawState Clone()
    {
        DrawState state = new DrawState();
        state.Reversed = Reversed;
        state.Enabled = Enabled;
        state.Weight = Weight;
        state.OffsetX = OffsetX;
        state.OffsetY = OffsetY;
        state.SkewX = SkewX;
        state.ScalePercent = ScalePercent;
        state.Rotation = Rotation;
        state.Shear = Shear;
        state.ScaleX = ScaleX;
        state.ScaleY = ScaleY;
        state.Mode = Mode;
        state.Limit = Limit;

        return state;
    }

    public bool Reversed = false;
    public bool Enabled = true;
    public double OffsetX = 0;
    public double OffsetY = 0;
    public double SkewX = 0;
    public double ScalePercent = 100;
    public double Rotation = 0;
    public double Shear = 0;
    public double ScaleX = 1;
    public double ScaleY = 1;
    public double Weight = 1;
    public int Mode = 0;
    public double Limit = -1;
}
