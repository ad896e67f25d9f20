using System.Collections;

/// <summary>
/// The 3-D areas referenced by a formula.
/// </summary>
internal class ee
{
	private ArrayList items = new ArrayList();

	public tl this[int index]
	{
		get { return (tl)items[index]; }
	}

	/// <summary>Number of areas.</summary>
	public int igf
	{
		get { return items.Count; }
	}

	/// <summary>Adds an area.</summary>
	public void dcm(tl area)
	{
		items.Add(area);
	}
}
