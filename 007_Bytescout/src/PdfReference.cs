/*
 * Models an indirect reference by object number: Subscribe writes the number followed by a
 * looked-up suffix, and Resolve asks the CrossRefBuilder to load the object, or returns a new
 * PdfNull when no builder is held.
 */
using System.Text;

internal class PdfReference : IChainNode {
    private int objectNumber;

    private CrossRefBuilder builder;

    public int Index {
        get { return -1; }
        set { }
    }

    public int ObjectNumber {
        get { return objectNumber; }
    }

    public PdfReference(CrossRefBuilder common, int idx) {
        builder = common;
        objectNumber = idx;
    }

    public IChainNode Resolve() {
        if (builder != null) return builder.LoadObject(objectNumber);
        return new PdfNull();
    }

    /// <summary>
    /// MemberwiseClone is shallow, so the clone shares the same builder.
    /// </summary>
    public IChainNode Clone() { return MemberwiseClone() as IChainNode; }

    public void Subscribe(WriteContext common) {
        byte[] bytes = Encoding.ASCII.GetBytes(objectNumber + StringLookup.Get(" 0 R", 60277));
        common.output.Write(bytes, 0, bytes.Length);
    }

    public override string ToString() {
        return objectNumber + StringLookup.Get(" 0 R", 63212);
    }

    public void Bind(CrossRefBuilder common) {
    }
}
