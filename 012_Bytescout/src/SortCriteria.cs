using System.Collections;
using Bytescout.Spreadsheet;
using Bytescout.Spreadsheet.Constants;

/// <summary>
/// Orders rows by up to three key cells (positions in each row; -1 means unused), each with its
/// own order and data option, comparing cell values as SortComparer does.
/// </summary>
internal class SortCriteria : IComparer
{
	private int[] keys;
	private SortOrder[] orders;
	private SortDataOption[] options;
	private bool matchCase;

	public SortCriteria(int key, SortOrder order, SortDataOption option, bool matchCase)
		: this(key, order, option, -1, order, option, -1, order, option, matchCase)
	{
	}

	public SortCriteria(int key0, SortOrder order0, SortDataOption option0,
		int key1, SortOrder order1, SortDataOption option1,
		int key2, SortOrder order2, SortDataOption option2, bool matchCase)
	{
		keys = new int[] { key0, key1, key2 };
		orders = new SortOrder[] { order0, order1, order2 };
		options = new SortDataOption[] { option0, option1, option2 };
		this.matchCase = matchCase;
	}

	public int Compare(object x, object y)
	{
		Row left = (Row)x;
		Row right = (Row)y;
		for (int i = 0; i < keys.Length; i++)
		{
			if (keys[i] < 0)
				continue;
			int result = SortComparer.CompareValues(left[keys[i]].Value, right[keys[i]].Value, orders[i], options[i], matchCase);
			if (result != 0)
				return result;
		}
		return 0;
	}
}
