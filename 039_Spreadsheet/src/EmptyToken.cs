/// <summary>
/// Operand token that renders as empty text and always evaluates to null.
/// </summary>
internal class EmptyToken : ValueToken
{
	public override string ToString()
	{
		return "";
	}

	internal override object GetValue()
	{
		return null;
	}

	internal EmptyToken(byte[] rgce, ushort position)
		: base(rgce, position)
	{
	}
}
