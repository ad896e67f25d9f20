/// <summary>
/// Holds geometry and mode integers plus two ValidityInfo arrays and a CodeBlock array behind plain
/// properties. Clone copies the integers and gives the new object fresh arrays made with
/// Array.Clone, which is shallow: the arrays are new, but their elements are copied as they are, so
/// for reference-type elements both objects share the same instances.
/// </summary>
internal class Subband : System.ICloneable
{
	private int width;

	private int height;

	private int depth;

	private int offset;

	private int stride;

	private int rank;

	private int mode;

	private ValidityInfo[] slots;

	private ValidityInfo[] buffers;

	private CodeBlock[] tiles;

	public int Width
	{
		get
		{
			return width;
		}
		set
		{
			width = value;
		}
	}

	public int Height
	{
		get
		{
			return height;
		}
		set
		{
			height = value;
		}
	}

	public int Depth
	{
		get
		{
			return depth;
		}
		set
		{
			depth = value;
		}
	}

	public int Offset
	{
		get
		{
			return offset;
		}
		set
		{
			offset = value;
		}
	}

	public int Stride
	{
		get
		{
			return stride;
		}
		set
		{
			stride = value;
		}
	}

	public int Rank
	{
		get
		{
			return rank;
		}
		set
		{
			rank = value;
		}
	}

	public int Mode
	{
		get
		{
			return mode;
		}
		set
		{
			mode = value;
		}
	}

	public ValidityInfo[] Slots
	{
		get
		{
			return slots;
		}
		set
		{
			slots = value;
		}
	}

	public ValidityInfo[] Buffers
	{
		get
		{
			return buffers;
		}
		set
		{
			buffers = value;
		}
	}

	public CodeBlock[] Tiles
	{
		get
		{
			return tiles;
		}
		set
		{
			tiles = value;
		}
	}

	public object Clone()
	{
		Subband b = new Subband();
		b.width = width;
		b.height = height;
		b.depth = depth;
		b.offset = offset;
		b.stride = stride;
		b.rank = rank;
		b.mode = mode;
		// Array.Clone is called on each array field, so slots, buffers and tiles must all be
		// non-null or Clone throws NullReferenceException.
		b.Slots = (ValidityInfo[])slots.Clone();
		b.Buffers = (ValidityInfo[])buffers.Clone();
		b.Tiles = (CodeBlock[])tiles.Clone();
		return b;
	}
}
