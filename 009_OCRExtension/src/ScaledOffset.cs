/// <summary>
/// Holds integer X and Y offsets with separate float X and Y scale factors.
/// </summary>
internal struct ScaledOffset
{
	public int OffsetX;
	public int OffsetY;
	public float ScaleX;
	public float ScaleY;
}
