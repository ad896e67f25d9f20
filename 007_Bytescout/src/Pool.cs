/// <summary>
/// Owns a fixed-size array of Node2 objects created up front, along with integer counters and
/// positions exposed as unchecked get/set properties. Nothing here ties those counters to the
/// array, so keeping them consistent with it is up to callers.
/// </summary>
internal class Pool
{
	private Node2[] nodes;

	private int cursor;

	private int limit;

	private int head;

	private int tail;

	private int capacity;

	private int used;

	private int free;

	private int spare;

	private int peak;

	private int total;

	private int marker;

	private int epoch;

	public Pool(int b)
	{
		// b fixes the array length for the pool's lifetime; a negative value throws
		// OverflowException and zero gives an empty pool.
		nodes = new Node2[b];
		for (int i = 0; i < b; i++)
		{
			nodes[i] = new Node2();
		}
		epoch = (marker = (peak = (total = 0)));
	}

	/// <summary>
	/// Returns the live array, not a copy, so writes through it replace the pool's own slots.
	/// </summary>
	public Node2[] Nodes => nodes;

	public int Cursor
	{
		get
		{
			return cursor;
		}
		set
		{
			cursor = value;
		}
	}

	public int Limit
	{
		get
		{
			return limit;
		}
		set
		{
			limit = value;
		}
	}

	public int Head
	{
		get
		{
			return head;
		}
		set
		{
			head = value;
		}
	}

	public int Tail
	{
		get
		{
			return tail;
		}
		set
		{
			tail = value;
		}
	}

	public int Capacity
	{
		get
		{
			return capacity;
		}
		set
		{
			capacity = value;
		}
	}

	public int Used
	{
		get
		{
			return used;
		}
		set
		{
			used = value;
		}
	}

	public int Free
	{
		get
		{
			return free;
		}
		set
		{
			free = value;
		}
	}

	public int Spare
	{
		get
		{
			return spare;
		}
		set
		{
			spare = value;
		}
	}

	public int Peak
	{
		get
		{
			return peak;
		}
		set
		{
			peak = value;
		}
	}

	public int Total
	{
		get
		{
			return total;
		}
		set
		{
			total = value;
		}
	}

	public int Marker
	{
		get
		{
			return marker;
		}
		set
		{
			marker = value;
		}
	}

	public int Epoch
	{
		get
		{
			return epoch;
		}
		set
		{
			epoch = value;
		}
	}
}
