/// <summary>
/// Base for operators that act on one operand; options is set to ViewKind.Default, and a token
/// built from a code holds only that byte.
/// </summary>
internal abstract class UnaryOperator : ConstantToken
{
	internal abstract object Evaluate(object operand);

	internal UnaryOperator(byte[] buffer, ushort position) : base(buffer, position)
	{
		this.options = ViewKind.Default;
	}

	internal UnaryOperator(byte code) : base(code)
	{
		base.data = new byte[]
		{
			code
		};
		this.options = ViewKind.Default;
	}
}
