/// <summary>
/// ReferenceToken subclass that adds nothing and reuses the same five-byte layout.
/// </summary>
internal class ExtendedReferenceToken : ReferenceToken
{
	internal ExtendedReferenceToken(byte[] rgce, ushort position)
		: base(rgce, position)
	{
	}
}
