internal class CodestreamHeader
{
	private ImageHeader header;
	private Pool[] tiles;

	public CodestreamHeader()
	{
		header = new ImageHeader();
	}

	public ImageHeader Header
	{
		get
		{
			return header;
		}
	}

	public int ImageX1 { get; set; }

	public int ImageY1 { get; set; }

	public int ImageX0 { get; set; }

	public int ImageY0 { get; set; }

	public int TileWidth { get; set; }

	public int TileHeight { get; set; }

	public int TileX0 { get; set; }

	public int TileY0 { get; set; }

	public int ComponentCount { get; set; }

	public int TilesAcross
	{
		get
		{
			return (ImageX1 - TileX0 + TileWidth - 1) / TileWidth;
		}
	}

	public int TilesDown
	{
		get
		{
			return (ImageY1 - TileY0 + TileHeight - 1) / TileHeight;
		}
	}

	public Pool[] Tiles
	{
		get
		{
			return tiles;
		}
	}

	public void SetLayout(int imageX1, int imageY1, int imageX0, int imageY0, int tileWidth, int tileHeight, int tileX0, int tileY0, int componentCount)
	{
		ImageX1 = imageX1;
		ImageY1 = imageY1;
		ImageX0 = imageX0;
		ImageY0 = imageY0;
		TileWidth = tileWidth;
		TileHeight = tileHeight;
		TileX0 = tileX0;
		TileY0 = tileY0;
		ComponentCount = componentCount;
	}

	public void AllocateTiles(int count)
	{
		tiles = new Pool[count];
		for (int i = 0; i < count; i++)
			tiles[i] = new Pool(ComponentCount);
	}
}
