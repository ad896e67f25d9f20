internal partial class IntegerSource : SourceBase
{
    public IntegerSource(int a)
    {
      this.tlv = a;
    }

    public override Layout __n5af0acca57065538ce20fc86()
    {
      // Builds a fresh IntegerLayout from the stored integer on each call.
      return (Layout) new IntegerLayout(this.tlv);
    }
}
