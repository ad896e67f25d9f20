/// <summary>
/// Three-byte operand token that shows as empty text and evaluates to null; ColumnOffset reads the
/// word at position 1.
/// </summary>
internal class MissingArgToken : OperandToken
{
	public ushort ColumnOffset
	{
		get
		{
			return (ushort) GetUInt16At(1);
		}
	}

	public override string ToString()
	{
		return string.Empty;
	}

	// Not a value
	internal override object GetValue()
	{
		return null;
	}

	internal MissingArgToken(byte[] rgce, ushort position)
		: base(rgce, position)
	{

		size = 3;
	}
}
