/// <summary>
/// Ordered list of StringRecord objects backed by an ArrayList, with indexed read, replace and
/// append.
/// </summary>
class RowTable
{ // Class ice.SharedFormulaList
  // Instance fields
  private System.Collections.ArrayList records;
    
  // Constructors
    public RowTable()
    { // ice.SharedFormulaList.SharedFormulaList
        records = new System.Collections.ArrayList();
    } // ice.SharedFormulaList.SharedFormulaList
    public RowTable(int capacity) 
    { // ice.SharedFormulaList.SharedFormulaList
        // Only presizes the storage; Count starts at 0 either way.
        records = new System.Collections.ArrayList(capacity);
    } // ice.SharedFormulaList.SharedFormulaList

    // Indexers
    [System.Runtime.CompilerServices.IndexerName("Item")]
    public StringRecord this[int index]
    { // ice.SharedFormulaList.Item
        get { return (StringRecord)records[index]; }
        // Replacing needs an index below Count.
        set { records[index] = value; }
    } // ice.SharedFormulaList.Item

    // Properties
    public int Count
    { // ice.SharedFormulaList.Count
        get { return records.Count; }
    } // ice.SharedFormulaList.Count

    // Methods
    public void Add(StringRecord record)
    { // ice.SharedFormulaList.Add
        // Appends at the end; the position ArrayList.Add returns is not passed on.
        records.Add(record);
    } // ice.SharedFormulaList.Add
} // Class ice.SharedFormulaList
