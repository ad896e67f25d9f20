/// <summary>
/// CellRefToken subclass that adds no members and only forwards the parsing constructor.
/// </summary>
internal class CellRefValueToken : CellRefToken
{
	internal CellRefValueToken(byte[] rgce, ushort position) : base(rgce, position)
	{
	}
}
