/*
 * Source whose output step hands the stored count to a new Counter.
 */
using System.Windows.Forms;
internal partial class CountedSource : SourceBase
{
    public CountedSource(int count)
    {
        tlt = count;
    }

    public override Output __n5af0acca57065538ce20fc86()
    {
        return new Counter(tlt);
    }
}
