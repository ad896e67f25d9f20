/// <summary>
/// Base for literal operand tokens; both constructors replace the xlOperand class with xlValue.
/// </summary>
internal abstract class ValueToken : OperandToken
{
	internal ValueToken(byte tokenId)
		: base(tokenId)
	{

		tokenClass = TokenClass.xlValue;
	}

	internal ValueToken(byte[] rgce, ushort position)
		: base(rgce, position)
	{

		tokenClass = TokenClass.xlValue;
	}
}
