/// <summary>
/// Holds a mutable set of integer attributes, an array of Link2 entries and three integer arrays,
/// all exposed through plain get/set properties with no validation. Clone copies the scalar
/// counters by value and replaces each non-null array with a new one, cloning every Link2 element
/// in turn, so writes to the copy's arrays leave this instance's arrays unchanged.
/// </summary>
internal class Node2 : System.ICloneable
{
	private int id;

	private int kind;

	private int flags;

	private int weight;

	private int score;

	private int priority;

	private int timeout;

	private int retries;

	private int generation;

	private bool isActive;

	private Link2[] links;

	private int[] masks;

	private int size;

	private int start;

	private int end;

	private int lap;

	private int phase;

	private int[] samples;

	private int[] extras;

	public int Id
	{
		get
		{
			return id;
		}
		set
		{
			id = value;
		}
	}

	public int Kind
	{
		get
		{
			return kind;
		}
		set
		{
			kind = value;
		}
	}

	public int Flags
	{
		get
		{
			return flags;
		}
		set
		{
			flags = value;
		}
	}

	public int Weight
	{
		get
		{
			return weight;
		}
		set
		{
			weight = value;
		}
	}

	public int Score
	{
		get
		{
			return score;
		}
		set
		{
			score = value;
		}
	}

	public int Priority
	{
		get
		{
			return priority;
		}
		set
		{
			priority = value;
		}
	}

	public int Timeout
	{
		get
		{
			return timeout;
		}
		set
		{
			timeout = value;
		}
	}

	public int Retries
	{
		get
		{
			return retries;
		}
		set
		{
			retries = value;
		}
	}

	public int Generation
	{
		get
		{
			return generation;
		}
		set
		{
			generation = value;
		}
	}

	public int[] Masks
	{
		get
		{
			return masks;
		}
		set
		{
			// The setter stores a private copy, so later changes to the caller's array don't show
			// here, and a null value throws NullReferenceException; the getter still returns the
			// stored array itself.
			masks = (int[])value.Clone();
		}
	}

	public int Size
	{
		get
		{
			return size;
		}
		set
		{
			size = value;
		}
	}

	public Link2[] Links
	{
		get
		{
			return links;
		}
		set
		{
			// Unlike Masks, this keeps the caller's array reference, so both sides share and see
			// each other's writes; Samples and Extras behave the same way.
			links = value;
		}
	}

	public int Start
	{
		get
		{
			return start;
		}
		set
		{
			start = value;
		}
	}

	public int End
	{
		get
		{
			return end;
		}
		set
		{
			end = value;
		}
	}

	public int Lap
	{
		get
		{
			return lap;
		}
		set
		{
			lap = value;
		}
	}

	public int Phase
	{
		get
		{
			return phase;
		}
		set
		{
			phase = value;
		}
	}

	public int[] Samples
	{
		get
		{
			return samples;
		}
		set
		{
			samples = value;
		}
	}

	public int[] Extras
	{
		get
		{
			return extras;
		}
		set
		{
			extras = value;
		}
	}

	public bool IsActive
	{
		get
		{
			return isActive;
		}
		set
		{
			isActive = value;
		}
	}

	public object Clone()
	{
		Node2 b = new Node2();
		b.id = id;
		b.kind = kind;
		b.flags = flags;
		b.weight = weight;
		b.score = score;
		b.priority = priority;
		b.timeout = timeout;
		b.retries = retries;
		b.generation = generation;
		// A null array stays null in the copy rather than becoming an empty one.
		if (links != null)
		{
			b.links = new Link2[links.Length];
			for (int i = 0; i < links.Length; i++)
			{
				// Each element goes through Link2.Clone, so a null entry in links throws
				// NullReferenceException here.
				b.links[i] = (Link2)links[i].Clone();
			}
		}
		if (masks != null)
		{
			b.masks = (int[])masks.Clone();
		}
		if (samples != null)
		{
			b.samples = (int[])samples.Clone();
		}
		if (extras != null)
		{
			b.extras = (int[])extras.Clone();
		}
		return b;
	}
}
