/*
 * Median filter options whose Level defaults to 3. GetParameters sends Level only when it differs
 * from that, and Clone copies it.
 */
using System.Diagnostics;

internal class MedianOptions : FilterOptions
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private int level = 3;

    public int Level
    {
        get
        {
            return level;
        }
        set
        {
            level = value;
        }
    }

    public MedianOptions()
    {
    }

    public MedianOptions(int level) => Level = level;

    public object[] GetParameters()
    {
        // Example: Level 5 gives { 5 }, and Level 3 gives an empty array.
        bool isCustom = !(Level == 3);
        if (isCustom)
        {
            return new object[]
            {
                Level
            };
        }
        return new object[0];
    }

    public FilterOptions Clone() => new MedianOptions(Level);
}
