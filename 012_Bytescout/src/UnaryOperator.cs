internal abstract class UnaryOperator : ConstantToken
{
	internal abstract object Evaluate(object p0);

	internal UnaryOperator(byte[] b, ushort c) : base(b, c)
	{
		this.options = ViewKind.Default;
	}

	internal UnaryOperator(byte b) : base(b)
	{
		base.data = new byte[]
		{
			b
		};
		this.options = ViewKind.Default;
	}
}
