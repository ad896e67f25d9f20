/// <summary>
/// Wraps a double as a direct PDF number; writing goes through TextHelper.WriteDouble, while
/// ToString uses the default formatting of the current culture.
/// </summary>
internal class PdfNumber : IChainNode {
    private readonly double value;

    public int Index {
        get { return -1; }
        set { }
    }

    public PdfNumber(double number) => value = number;

    public double GetValue() { return value; }

    public void Subscribe(WriteContext common) { TextHelper.WriteDouble(value, common.output); }

    public override string ToString() {
        return value.ToString();
    }

    public IChainNode Clone() { return new PdfNumber(value); }

    public void Bind(CrossRefBuilder common) {
    }
}
