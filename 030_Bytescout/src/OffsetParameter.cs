using System.Diagnostics;

internal class OffsetParameter : FilterParameter
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private int offset = 0;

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

    public OffsetParameter(int offset)
    {
        Offset = offset;
    }

    /// <summary>
    /// Offset is always passed, even when it is zero.
    /// </summary>
    public object[] GetArguments()
    {
        return new object[1]
        {
            Offset
        };
    }

    public FilterParameter CreateCopy()
    {
        return new OffsetParameter(Offset);
    }
}
