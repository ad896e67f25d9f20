/// <summary>
/// List entry holding a PdfString that Value decodes on every read; the public constructor wraps
/// plain text in a new PdfString.
/// </summary>
internal class TextNode3 : NodeItem
{
    private readonly PdfString text;

    public string Value => this.text.DecodeText();

    public override csm Type => csm.xum;

    public TextNode3(string value) => this.text = new PdfString(value, false);

    internal TextNode3(PdfString value) => this.text = value;

    internal override PdfObject GetNode() => this.text;
}
