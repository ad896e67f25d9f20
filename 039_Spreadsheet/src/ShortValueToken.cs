/// <summary>
/// Abstract base whose constructors set the token class to xlReference after the base constructor
/// has run.
/// </summary>
internal abstract class ShortValueToken : TokenBase
{
	internal ShortValueToken(byte tokenId) : base(tokenId)
	{

		tokenClass = TokenClass.xlReference;
	}

	internal ShortValueToken(byte[] rgce, ushort position) : base(rgce, position)
	{

		tokenClass = TokenClass.xlReference;
	}
}
