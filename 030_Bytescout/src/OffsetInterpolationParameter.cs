using System.Diagnostics;
using System.Drawing.Drawing2D;

internal class OffsetInterpolationParameter : FilterParameter
{
    /// <summary>
    /// Starts as HighQualityBicubic until Mode is set.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private InterpolationMode mode = InterpolationMode.HighQualityBicubic;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private int offset;

    public int Offset
    {
        get
        {
            return offset;
        }
        set
        {
            offset = value;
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

    public OffsetInterpolationParameter(int offset)
    {
        Offset = offset;
    }

    /// <summary>
    /// Only Offset is passed. Mode is not part of the arguments.
    /// </summary>
    public object[] GetArguments()
    {
        return new object[1]
        {
            Offset
        };
    }

    /// <summary>
    /// The constructor takes only the offset, so Mode has to be copied separately, or the copy
    /// falls back to HighQualityBicubic.
    /// </summary>
    public FilterParameter CreateCopy()
    {
        OffsetInterpolationParameter copy = new OffsetInterpolationParameter(Offset);
        copy.Mode = Mode;
        return copy;
    }
}
