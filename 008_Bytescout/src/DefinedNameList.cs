/// <summary>
/// Named formulas of one workbook. Each DefinedName gets its list position through UpdateIndex when
/// added, and later entries are renumbered after a removal. Name lookups are linear, case-sensitive
/// string comparisons.
/// </summary>
class DefinedNameList : dgy
{
	internal DefinedNameList(Workbook book)
	{
		this.book = book;
	}

	public DefinedName this[int index]
	{
		get
		{
			return (DefinedName)names[index];
		}
	}

	public DefinedName this[string name]
	{
		get
		{
			int i = IndexOfName(name);
			if (i <= -1)
			{
				// Unlike the integer indexer, an unknown name throws DefinedNameException with the
				// name formatted into the message.
				throw new Bytescout.Spreadsheet.DefinedNameException(string.Format(ConstantStrings.WorkbookNameNotFound, name));
			}
			return (DefinedName)names[i];
		}
	}

	public int Count
	{
		get
		{
			return names.Count;
		}
	}

	internal void Add(DefinedName item)
	{
		item.UpdateIndex(names.Count);
		names.Add(item);
	}

	public DefinedName Add(string name, string formula)
	{
        int i = IndexOfName(name);
        DefinedName item;
        // Adding a name that already exists only replaces its formula, so names stay unique and
        // the existing object is returned.
        if (i <= -1)
        {
            item = new DefinedName(name);
            item.Workbook = book;
            item.Value = formula;
            item.UpdateIndex(names.Count);
            names.Add(item);
        }
        else
        {
            item = (DefinedName)names[i];
            item.Value = formula;
        }
        return item;
	}

	public void UpdateIndicesFrom(int index)
	{
        // Removes the entry first, then renumbers the rest: with A, B, C at 0, 1, 2, passing 1
        // drops B and gives C index 1.
        names.RemoveAt(index);
        for (int i = index; i < names.Count; i++)
        {
            this[i].UpdateIndex(i);
        }
	}

	public int IndexOfName(string name)
	{
		for (int i = 0; i < Count; i++)
		{
			if (name == ((DefinedName)names[i]).Name)
			{
				return i;
			}
		}
		return -1;
	}

	Workbook book;

	System.Collections.ArrayList names = new System.Collections.ArrayList();
}
