using System.Collections;
using Bytescout.Zip;

/// <summary>
/// The entry list of a zip package (zip entries, or the package parts kept for the VBA project).
/// </summary>
internal class DataSourceInfo : IEnumerable
{
	private ArrayList items = new ArrayList();

	public ZipEntry this[int index]
	{
		get { return (ZipEntry)items[index]; }
	}

	public int Count
	{
		get { return items.Count; }
	}

	/// <summary>Adds an entry.</summary>
	public void Add(ZipEntry item)
	{
		items.Add(item);
	}

	public IEnumerator GetEnumerator()
	{
		return items.GetEnumerator();
	}
}
