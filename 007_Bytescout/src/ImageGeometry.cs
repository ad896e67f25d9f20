internal class ImageGeometry
{
	public int Left;
	public int Top;
	public int Right;
	public int Bottom;
	public int Depth;
	public int Step;
	public int Flags;
}
