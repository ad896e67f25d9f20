/// <summary>
/// Five-byte range-class token whose two 16-bit words, at positions 1 and 3, are exposed as
/// FirstIndex and SecondIndex.
/// </summary>
internal class ReferenceToken : FormulaToken
{
	public uint FirstIndex
	{
		get
		{
			return GetUInt16At(1);
		}
	}

	public uint SecondIndex
	{
		get
		{
			return GetUInt16At(3);
		}
	}

	internal ReferenceToken(byte[] rgce, ushort position)
		: base(rgce, position)
	{

		tokenClass = TokenClass.xlRange;
		size = 5;
	}
}
