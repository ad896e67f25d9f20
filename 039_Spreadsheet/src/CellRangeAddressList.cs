using System.Collections;
using System.Runtime.CompilerServices;
using Bytescout.Spreadsheet.BaseClasses;

/// <summary>
///		DESCR:	Cell range addresses list
/// </summary>
internal class CellRangeAddressList {
	#region Vars
	
	/// <summary>
	/// Cell range addresses
	/// </summary>
	private ArrayList mItems = new ArrayList();

	/// <summary>
	/// Cell range addresses count
	/// </summary>
	public int Count {
		get {
			return mItems.Count;
		}
	}

	/// <summary>
	/// Get or set cell range address by specified position index
	/// </summary>
	[IndexerName("CellRangeAddress")]
	public CellRangeAddress this[int index] {
		get {
			return (CellRangeAddress)mItems[index];
		}
		// Replaces in place. The index must already exist, since the setter never grows the list.
		set {
			mItems[index] = value;
		}
	}

	#endregion

	/// <summary>
	/// Add cell range address
	/// </summary>
	public void Add(CellRangeAddress item) {
		mItems.Add(item);
	}
	
	/// <summary>
	/// Remove cell range address by specified position index
	/// </summary>
	public void RemoveAt(int index) {
		// Throws ArgumentOutOfRangeException when index is not below Count.
		mItems.RemoveAt(index);
	}
}
