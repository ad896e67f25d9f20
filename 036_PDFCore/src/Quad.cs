/// <summary>
/// A four-corner EdgePair built from grid points that passes 7 to its base, with static integer
/// pattern tables and a copy constructor.
/// </summary>
internal class Quad : EdgePair
{
	public static readonly int[][] FinderPattern = new int[][]
	{
		new int[] { 1, 1, 3, 1, 1 }
	};

	public static readonly int[][] CenterPattern = new int[][]
	{
		new int[] { 1, 3, 1 }
	};

	public static readonly int[] Spacing = new int[] { 1, 1 };

	public Quad(GridPoint a, GridPoint b, GridPoint c, GridPoint d) : base((FloatPoint)a, (FloatPoint)b, (FloatPoint)c, (FloatPoint)d, 7)
	{
	}

	public Quad(Quad other) : base(other)
	{
	}
}
