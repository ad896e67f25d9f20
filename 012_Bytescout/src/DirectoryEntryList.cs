/*
 * Collects DirectoryEntry items in insertion order and finds one by exact, case-sensitive name.
 */
using System.Collections;

internal class DirectoryEntryList
{
	ArrayList entries = new ArrayList();

	public DirectoryEntryList()
	{
	}				

    public DirectoryEntry this[int index]
	{
		get
		{
            return (DirectoryEntry)entries[index];
		}
    }

    public int Count
	{
		get
		{
            return entries.Count;
        }
    }

	public void Add(DirectoryEntry entry)
	{
        entries.Add(entry);
	}

	/// <summary>
	/// Returns the first matching position, or -1 when no entry has that name.
	/// </summary>
	public int IndexOfName(string name)
	{
        for (int i = 0; i < entries.Count; i++)
            if (this[i].Name == name)
                return i;

        return -1;
	}
}
