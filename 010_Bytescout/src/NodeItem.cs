/// <summary>
/// Base for list entries that expose a kind and their backing PDF object.
/// </summary>
internal abstract class NodeItem
{
    public abstract csm Type { get; }

    internal abstract PdfObject GetNode();
}
