/// <summary>
/// Base for operand tokens: subclasses supply GetValue, and both constructors set the token class
/// to xlOperand.
/// </summary>
internal abstract class OperandToken : FormulaToken
{
	internal abstract object GetValue();

	internal OperandToken(byte tokenId)
		: base(tokenId)
	{

		tokenClass = TokenClass.xlOperand;
	}

	internal OperandToken(byte[] rgce, ushort position)
		: base(rgce, position)
	{

		tokenClass = TokenClass.xlOperand;
	}
}
