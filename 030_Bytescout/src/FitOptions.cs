/*
 * Fit filter options made of an integer MaxSize, kept in the offset field, and an interpolation
 * mode that defaults to HighQualityBicubic. GetParameters returns a one-element array, and Clone
 * carries both values into a new instance.
 */
using System.Diagnostics;
using System.Drawing.Drawing2D;

internal class FitOptions : FilterOptions
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private InterpolationMode mode = InterpolationMode.HighQualityBicubic;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private int offset;

    public int MaxSize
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

    public FitOptions(int offset)
    {
        MaxSize = offset;
    }

    /// <summary>
    /// Only MaxSize is passed. Mode is not part of the arguments.
    /// </summary>
    public object[] GetParameters()
    {
        return new object[1]
        {
            MaxSize
        };
    }

    public FilterOptions Clone()
    {
        FitOptions copy = new FitOptions(MaxSize);
        // The constructor only sets MaxSize, so without this line a clone of an instance with
        // another mode would fall back to HighQualityBicubic.
        copy.Mode = Mode;
        return copy;
    }
}
