/*
 * Pools ExtendedFormat instances for a workbook so that equal formats share one stored entry, with
 * lookup mapping each format to its list position. Every 200 new additions trigger Compact, which
 * counts how many columns, rows and cells use each format and drops the unused ones.
 */
using System;
using System.Collections;
using Bytescout.Spreadsheet;

internal class FormatTable
{
    int addCount = 0;
    Workbook workbook;
    ArrayList formats = new ArrayList();
	Hashtable lookup = new Hashtable();

	public FormatTable(Workbook owner)
	{
        workbook = owner;
	}

    public ExtendedFormat this[int index]
	{
		get
		{
            return (ExtendedFormat)formats[index];
		}
    }
		
    public int Count
	{
		get
		{
            return formats.Count;
        }
    }

	/// <summary>
	/// Reuse depends on how ExtendedFormat defines Equals and GetHashCode. An equal format returns
	/// the stored instance, not format.
	/// </summary>
	public ExtendedFormat GetOrAdd(ExtendedFormat format)
	{
        if (lookup.ContainsKey(format))
			return (ExtendedFormat)formats[(int)lookup[format]];

        lookup.Add(format, formats.Count);

        formats.Add(format);

        addCount++;

		// On the 201st addition since the last compaction the list is compacted; the new format
		// may not be used by anything yet, so it is added again if Compact removed it.
		if (addCount > 200)
		{
            Compact();
            addCount = 0;

            if (!lookup.ContainsKey(format))
            {
                lookup.Add(format, formats.Count);
                formats.Add(format);
            }
        }

		return format;
	}

	
	public ExtendedFormat Create(ExtendedFormatRecord record)
	{
		ExtendedFormat format = new ExtendedFormat(record, workbook.Colors);
		return GetOrAdd(format);
    }

	public void Clear()
	{
        formats.Clear();
		lookup.Clear();
    }

	private void Compact()
	{
		for (int j = 0; j < formats.Count; j++)
		{
			ExtendedFormat c = (ExtendedFormat)formats[j];
			// xfIndex is reset here and then reused as a use counter by the passes below.
			c.xfIndex = 0;
		}

		for (int i = 0; i < workbook.Worksheets.Count; i++)
			for (int k = 0; k < workbook.Worksheets[i].Columns.columnList.Count; k++)
			{
				Column l = workbook.Worksheets[i].Columns[k];
				l.ExtFormat.xfIndex++;
			}

		for (int i = 0; i < workbook.Worksheets.Count; i++)
		{
			for (int k = 0; k < workbook.Worksheets[i].Rows.rowStore.Count; k++)
			{
				workbook.Worksheets[i].Rows[k].rowFormat.xfIndex++;

				for (int l = 0; l < workbook.Worksheets[i].Rows[k].cells.Count; l++)
					workbook.Worksheets[i].Rows[k].cells[l].extFormat.xfIndex++;
			}
		}

		int n = formats.Count - 1;

		// Walks from the end so RemoveAt does not shift entries not yet visited; the loop stops at
		// 1, so entry 0 is always kept.
		while (n > 0)
		{
			if (((ExtendedFormat)formats[n]).xfIndex == 0)
				formats.RemoveAt(n);

			n--;
		}

		// Positions changed after the removals, so the map is rebuilt from scratch.
		lookup.Clear();

		for (int j = 0; j < formats.Count; j++)
			lookup.Add((ExtendedFormat)formats[j], j);
	}
}
