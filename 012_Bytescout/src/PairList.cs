using System;
using System.Collections;

internal class ExtensionPair
{
	internal UInt16 Key;
	internal Int32 Value;

	internal ExtensionPair(UInt16 key, Int32 value)
	{
		Key = key;
		Value = value;
	}
}

internal class PairList
{
	#region Fields		
	/// <summary>
	/// Collection of records.
	/// </summary>
	ArrayList alHlinks = new ArrayList();
	#endregion

	#region Public properties
	[System.Runtime.CompilerServices.IndexerName("Item")]
	public ExtensionPair this[Int32 index]
	{
		get
		{
			return ((ExtensionPair)alHlinks[index]);
		}
	}

	public Int32 Count
	{
		get { return alHlinks.Count; }
	}
	#endregion
	#region Public methods
	/// <summary>
	/// Add an item.
	/// </summary>
	/// <param name="value">ExtensionPair type</param>
	public void Add(ExtensionPair value)
	{
		alHlinks.Add(value);
	}


	/// <summary>
	/// Clear a collection.
	/// </summary>
	public void Clear()
	{
		alHlinks.Clear();
	}
	#endregion
}
