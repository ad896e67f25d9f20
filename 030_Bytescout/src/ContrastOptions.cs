/*
 * Filter options holding one integer contrast value, kept in the field named offset. GetParameters
 * wraps it in a one-element array, and Clone builds a new instance from the same value.
 */
using System.Diagnostics;

internal class ContrastOptions : FilterOptions
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private int offset = 0;

    public int Contrast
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

    public ContrastOptions(int offset)
    {
        Contrast = offset;
    }

    /// <summary>
    /// Contrast is always passed, even when it is zero.
    /// </summary>
    public object[] GetParameters()
    {
        return new object[1]
        {
            Contrast
        };
    }

    public FilterOptions Clone()
    {
        return new ContrastOptions(Contrast);
    }
}
