using System.Collections;
using System.Runtime.CompilerServices;

/// <summary>
///		DESCR:	Record index entries list
/// </summary>
internal class RecordIndexEntryList {
	#region Vars

	/// <summary>
	/// Entries list
	/// </summary>
	private ArrayList mEntries = new ArrayList();

	/// <summary>
	/// Entries count
	/// </summary>
	public int Count {
		get {
			return mEntries.Count;
		}
	}

	/// <summary>
	/// Get entry by specified position index
	/// </summary>
	[IndexerName("EntryItem")]
	public RecordIndexEntry this[int index] {
		// Throws ArgumentOutOfRangeException for an index outside 0..Count-1, and
		// InvalidCastException if a non-entry was stored.
		get {
			return (RecordIndexEntry)mEntries[index];
		}
	}

	#endregion

	/// <summary>
	/// Add entry
	/// </summary>
	public void Add(RecordIndexEntry item) {
		mEntries.Add(item);
	}

	/// <summary>
	/// Clear entries list
	/// </summary>
	public void Clear() {
		mEntries.Clear();
	}
}
