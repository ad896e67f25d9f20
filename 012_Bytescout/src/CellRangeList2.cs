using System;
using System.Collections;

using Bytescout.Spreadsheet.BaseClasses;

internal class CellRangeList2
{
	private ArrayList alList = new ArrayList();

	#region Public properties
	[System.Runtime.CompilerServices.IndexerName("Item")]
	public CellRangeAddress this[Int32 index]
	{
		get
		{
			return ((CellRangeAddress)alList[index]);
		}
		set
		{
			alList[index] = value;
		}
	}

	public Int32 Count
	{
		get { return alList.Count; }
	}
	#endregion

	#region Public methods
	/// <summary>
	/// Add an item.
	/// </summary>
	/// <param name="range">CellRangeAddress type</param>
	public void Add(CellRangeAddress range)
	{
		alList.Add(range);
	}

	/// <summary>
	/// Remove an item.
	/// </summary>
	/// <param name="index">Index of the object to remove.</param>
	public void RemoveAt(Int32 index)
	{
		alList.RemoveAt(index);
	}
	#endregion
}
