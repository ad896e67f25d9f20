/// <summary>
/// Abstract base that adds a paramCount field; both constructors only forward to FormulaToken.
/// </summary>
internal abstract class TokenBase : FormulaToken
{
	internal int paramCount;

	internal TokenBase(byte[] rgce, ushort position)
		: base(rgce, position)
	{
	}

	internal TokenBase(byte tokenId)
		: base(tokenId)
	{
	}
}
