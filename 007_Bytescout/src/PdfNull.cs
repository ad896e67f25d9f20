/// <summary>
/// Represents the PDF null object: writing emits the four ASCII bytes of the null keyword, Index is
/// fixed at -1 so it is never indirect, and Bind does nothing.
/// </summary>
internal class PdfNull : IChainNode {
    public int Index {
        get { return -1; }
        set { }
    }

    public void Subscribe(WriteContext common) {
        System.IO.Stream output = common.output;
        output.WriteByte((byte) 'n');
        output.WriteByte((byte) 'u');
        output.WriteByte((byte) 'l');
        output.WriteByte((byte) 'l');
    }

    public override string ToString() {
        return StringLookup.Get("null", 59258);
    }

    public IChainNode Clone() { return new PdfNull(); }

    public void Bind(CrossRefBuilder common) {
    }
}
