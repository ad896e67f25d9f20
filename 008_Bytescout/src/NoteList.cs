/// <summary>
/// List of Note objects over an ArrayList, readable and replaceable by position and appendable
/// through Add.
/// </summary>
class NoteList
{
	public Note this[int index]
	{
		get
		{
			return (Note)items[index];
		}
		set
		{
            items[index] = value;
		}
	}

	public int Count
	{
		get
		{
			return items.Count;
		}
	}

	public void Add(Note item)
	{
		items.Add(item);
	}

	System.Collections.ArrayList items = new System.Collections.ArrayList();
}
