/// <summary>
/// Stores image and tile geometry with a colour specification created at construction, and derives
/// tile counts by ceiling division. For example, Width 1000, TileXOffset 0 and TileWidth 256 give
/// (1000+255)/256 = 4 tiles across. TileWidth and TileHeight must be nonzero. Tiles stays null
/// until CreateTiles runs. CreateTiles gives each Pool the current ComponentCount, so SetSize must
/// run first.
/// </summary>
internal class CodestreamHeader
{
	private ImageHeader header;
	private Pool[] tiles;

	public CodestreamHeader()
	{
		header = new ImageHeader();
	}

	public ImageHeader ColourSpecification
	{
		get
		{
			return header;
		}
	}

	public int Width { get; set; }

	public int Height { get; set; }

	public int XOffset { get; set; }

	public int YOffset { get; set; }

	public int TileWidth { get; set; }

	public int TileHeight { get; set; }

	public int TileXOffset { get; set; }

	public int TileYOffset { get; set; }

	public int ComponentCount { get; set; }

	public int TilesAcross
	{
		get
		{
			return (Width - TileXOffset + TileWidth - 1) / TileWidth;
		}
	}

	public int TilesDown
	{
		get
		{
			return (Height - TileYOffset + TileHeight - 1) / TileHeight;
		}
	}

	public Pool[] Tiles
	{
		get
		{
			return tiles;
		}
	}

	public void SetSize(int imageX1, int imageY1, int imageX0, int imageY0, int tileWidth, int tileHeight, int tileX0, int tileY0, int componentCount)
	{
		Width = imageX1;
		Height = imageY1;
		XOffset = imageX0;
		YOffset = imageY0;
		TileWidth = tileWidth;
		TileHeight = tileHeight;
		TileXOffset = tileX0;
		TileYOffset = tileY0;
		ComponentCount = componentCount;
	}

	public void CreateTiles(int count)
	{
		tiles = new Pool[count];
		for (int i = 0; i < count; i++)
			tiles[i] = new Pool(ComponentCount);
	}
}
