/*
 * Source that wraps another source or a provider in a Pipeline, paired with a Name when one is
 * given; output comes from the pipeline's lhz call.
 */
using System.Windows.Forms;
internal partial class NamedSource : SourceBase
{
    /// <summary>
    /// Unnamed wrap: the pipeline comes from Pipeline.niv instead of a Name plus Adapter2.
    /// </summary>
    internal NamedSource(SourceBase source)
    {
        tjw = Pipeline.niv(source);
    }

    public NamedSource(string name, SourceBase source)
    {
        tjw = new Pipeline(new Name(name), new Adapter2(source));
    }

    public NamedSource(string name, Provider provider)
    {
        tjw = new Pipeline(new Name(name), new Adapter2(provider));
    }
    public string Name
    {
        get
        {
            return tjw.yez.xxl;
        }
    }
    public override Output __n5af0acca57065538ce20fc86()
    {
        return tjw.lhz();
    }
}
