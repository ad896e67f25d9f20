/// <summary>
/// Keeps a kind and two ValueParser operands, and its override builds a yh list starting with the
/// kind, adds a zz tagged 0 holding left only when left is non-null, always adds a zz tagged 2
/// holding right, then wraps the list in a zr.
/// </summary>
internal class OperationBuilder : yg
{
    private ank kind;
    private ValueParser left;
    private ValueParser right;

    public OperationBuilder(ank kind, ValueParser left, ValueParser right)
    {
        this.kind = kind;
        this.left = left;
        this.right = right;
	}

    public ank Kind
    {
        get
        {
            return this.kind;
        }
    }

    public ValueParser Left
    {
        get
        {
            return this.left;
        }
    }

    public ValueParser Right
    {
        get
        {
            return this.right;
        }
    }

    public override yl __n5af0acca57065538ce20fc86()
    {
		yh list = new yh(new yg[]
		{
			this.kind
		});
		if (this.left != null)
		{
			list.lid(new yg[] { new zz(0, this.left) });
		}
		list.lid(new yg[] { new zz(2, this.right) });
		return new zr(list);
	}
}
