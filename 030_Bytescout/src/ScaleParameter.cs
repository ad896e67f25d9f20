/*
 * Filter parameter wrapping one double scale. GetArguments returns it as the only element of a new
 * array, and CreateCopy builds a separate instance with the same value.
 */
using System.Diagnostics;

internal class ScaleParameter : FilterParameter
{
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

    public ScaleParameter(double scale)
    {
        Scale = scale;
    }

    public object[] GetArguments()
    {
        return new object[1]
        {
            Scale
        };
    }

    public FilterParameter CreateCopy()
    {
        return new ScaleParameter(Scale);
    }
}
