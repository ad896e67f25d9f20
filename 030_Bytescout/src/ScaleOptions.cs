/*
 * Scale filter options made of a double ScaleFactor and an interpolation mode that defaults to
 * HighQualityBicubic. GetParameters returns a one-element array, and Clone carries both values
 * into a new instance.
 */
using System.Diagnostics;
using System.Drawing.Drawing2D;

internal class ScaleOptions : FilterOptions
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private InterpolationMode mode = InterpolationMode.HighQualityBicubic;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private double scale;

    public double ScaleFactor
    {
        get
        {
            return scale;
        }
        set
        {
            scale = value;
        }
    }

    public InterpolationMode Mode
    {
        get
        {
            return mode;
        }
        set
        {
            mode = value;
        }
    }

    public ScaleOptions(double scale)
    {
        ScaleFactor = scale;
    }

    /// <summary>
    /// Only ScaleFactor is passed. Mode is not part of the arguments.
    /// </summary>
    public object[] GetParameters()
    {
        return new object[1]
        {
            ScaleFactor
        };
    }

    public FilterOptions Clone()
    {
        ScaleOptions copy = new ScaleOptions(ScaleFactor);
        // The constructor only sets ScaleFactor, so without this line a clone of an instance with
        // another mode would revert to HighQualityBicubic.
        copy.Mode = Mode;
        return copy;
    }
}
