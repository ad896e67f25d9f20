using System.Diagnostics;
using System.Drawing.Drawing2D;

internal class ScaledInterpolationParameter : FilterParameter
{
    /// <summary>
    /// Starts as HighQualityBicubic until Mode is set.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private InterpolationMode mode = InterpolationMode.HighQualityBicubic;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private double scale;

    public double Scale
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

    public ScaledInterpolationParameter(double scale)
    {
        Scale = scale;
    }

    /// <summary>
    /// Only Scale is passed. Mode is not part of the arguments.
    /// </summary>
    public object[] GetArguments()
    {
        return new object[1]
        {
            Scale
        };
    }

    /// <summary>
    /// The constructor takes only the scale, so Mode has to be copied separately, or the copy falls
    /// back to HighQualityBicubic.
    /// </summary>
    public FilterParameter CreateCopy()
    {
        ScaledInterpolationParameter copy = new ScaledInterpolationParameter(Scale);
        copy.Mode = Mode;
        return copy;
    }
}
