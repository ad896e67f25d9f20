internal partial class ResourceSource : SourceBase
{
    /// <summary>
    /// Gets the node from SourceNode.nix rather than labelling it with a name.
    /// </summary>
    internal ResourceSource(SourceBase source)
    {
      this.tjy = SourceNode.nix(source);
    }

    public ResourceSource(string name, SourceBase source)
    {
      // Pairs a label from the name with an adapter over the source; the next constructor does
      // this for a handler.
      this.tjy = new SourceNode(new SourceLabel(name), (ISourceAdapter) new SourceAdapter(source));
    }

    public ResourceSource(string name, ISourceHandler handler)
    {
      this.tjy = new SourceNode(new SourceLabel(name), (ISourceAdapter) new SourceAdapter(handler));
    }

    public string SourceName
    {
      get
      {
        return this.tjy.ygg.xys;
      }
    }

    public override Layout __n5af0acca57065538ce20fc86()
    {
      return this.tjy.lib();
    }
}
