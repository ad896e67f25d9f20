/// <summary>
/// Holds a header plus up to two children tagged 0 and 2, read from and written back to a sequence
/// whose first item is the header; a second class wraps one value and returns it unchanged.
/// </summary>
internal class BranchNode : yg {
    private ank header;
    private yp left;
    private yp right;

    public BranchNode(ank header, yp left, yp right) {
        this.header = header;
        this.left = left;
        this.right = right;
    }

    /// <summary>
    /// The first item becomes the header, then each later item tagged 0 sets left and tagged 2 sets
    /// right; other tags are skipped and a repeated tag overwrites the earlier one.
    /// </summary>
    public BranchNode(ys sequence) {
        System.Collections.IEnumerator enumerator = sequence.GetEnumerator();
        enumerator.MoveNext();
        header = new ank((ys)enumerator.Current);
        while (enumerator.MoveNext()) {
            zz element = (zz)enumerator.Current;
            if (element.xsw == 0) {
                left = (yp)element.zqf();
            } else if (element.xsw == 2) {
                right = (yp)element.zqf();
            }
        }
    }
    public ank Header { get { return header; } }
    public yp Left { get { return left; } }
    public yp Right { get { return right; } }
    /// <summary>
    /// Emits header, tagged-0 left, tagged-2 right, mirroring the order the sequence constructor
    /// reads; left is left out when null.
    /// </summary>
    public override yl __n5af0acca57065538ce20fc86() {
        yg[] items = new yg[] {header};
        yh result = new yh(items);
        if (left != null) {
            result.lib(new yg[] {new zz(0, (yg)left)});
        }
        result.lib(new yg[] {new zz(2, (yg)right)});
        return new zr(result);
    }
}
internal class ValueWrapper : yg, adr {
    private yl inner;

    public ValueWrapper(aom source) {
        inner = source.lhz();
    }
    public ValueWrapper(acn source) {
        inner = source;
    }

    public ValueWrapper(yl value) {
        inner = value;
    }
    /// <summary>
    /// Also true when an acn arrives through the yl constructor.
    /// </summary>
    public bool IsSource { get { return inner is acn; } }
    public yl Value { get { return inner; } }
    public override yl __n5af0acca57065538ce20fc86() {
        return inner;
    }
}
