using System.Collections;

/// <summary>
/// The 3-D areas referenced by a formula.
/// </summary>
internal class ExternalRangeList
{
	private ArrayList items = new ArrayList();

	public ExternalRange this[int index]
	{
		get { return (ExternalRange)items[index]; }
	}

	/// <summary>Number of areas.</summary>
	public int Count
	{
		get { return items.Count; }
	}

	/// <summary>Adds an area.</summary>
	public void Add(ExternalRange area)
	{
		items.Add(area);
	}
}
