/// <summary>
/// Ordered list of Parameter objects, with a lookup that returns the first position whose bipy
/// equals the given name, or -1.
/// </summary>
class ParameterList
{
	public Parameter this[int index]
	{
		get
		{
			return (Parameter)items[index];
		}
	}

	public int Count
	{
		get
		{
			return items.Count;
		}
	}

	public void Add(Parameter item)
	{
		items.Add(item);
	}

	public int IndexOfName(string name)
	{
		for (int i = 0; i < items.Count; i++)
		{
			if (this[i].bipy == name)
			{
				return i;
			}
		}
		return -1;
	}

	System.Collections.ArrayList items = new System.Collections.ArrayList();
}
