/// <summary>
/// List entry wrapping a Layer; its PDF object is whatever that layer's GetBag returns.
/// </summary>
internal class ReferenceNode2 : NodeItem
{
    private readonly Layer reference;

    public Layer Reference => this.reference;

    public override csm Type => csm.yth;

    public ReferenceNode2(Layer reference) => this.reference = reference;

    internal override PdfObject GetNode() => this.reference.GetBag();
}
