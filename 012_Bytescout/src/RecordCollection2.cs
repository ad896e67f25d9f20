/// <summary>
/// Ordered list of CellBlockRecord objects backed by an ArrayList, with indexed access, append,
/// insertion and removal by position.
/// </summary>
class RecordCollection2
{ // Class ice.BiffRecordList
    // Instance fields
    private System.Collections.ArrayList records;

    // Constructors
    public RecordCollection2() 
    { // ice.BiffRecordList.BiffRecordList
        records = new System.Collections.ArrayList();
    } // ice.BiffRecordList.BiffRecordList
    public RecordCollection2(int capacity) 
    { // ice.BiffRecordList.BiffRecordList
        // The capacity only presizes the backing storage; Count still starts at 0.
        records = new System.Collections.ArrayList(capacity);
    } // ice.BiffRecordList.BiffRecordList

    // Indexers
    [System.Runtime.CompilerServices.IndexerName("Item")]
    public CellBlockRecord this[int index]
    { // ice.BiffRecordList.Item
        get { return (CellBlockRecord)records[index]; }
        set { records[index] = value; }
    } // ice.BiffRecordList.Item

    // Properties
    public int Count
    { // ice.BiffRecordList.Count
        get { return records.Count; }
    } // ice.BiffRecordList.Count

    // Methods
    public void Add(CellBlockRecord record)
    { // ice.BiffRecordList.Add
        records.Add(record);
    } // ice.BiffRecordList.Add
    public void Insert(int index, CellBlockRecord record)
    { // ice.BiffRecordList.Insert
        // Inserting shifts the record at index and all later ones up by one, and index may equal
        // Count to append.
        records.Insert(index, record);
    } // ice.BiffRecordList.Insert
    public void RemoveAt(int index)
    { // ice.BiffRecordList.Remove
        // Later records move down one place, so indexes held for them become stale.
        records.RemoveAt(index);
    } // ice.BiffRecordList.Remove
} // Class ice.BiffRecordList
