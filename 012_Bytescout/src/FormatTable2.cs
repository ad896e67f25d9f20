class FormatTable2
{ // Class ice.RowList
    // Fields
    private System.Collections.ArrayList records = new System.Collections.ArrayList();

    // Indexers
    [System.Runtime.CompilerServices.IndexerName("Item")]
    public ObjectRecord this[int index]
    { // ice.RowList.Item
        get { return (ObjectRecord)records[index]; }
        set { records[index] = value; }
    } // ice.RowList.Item

    // Properties
    public int Capacity
    { // ice.RowList.Capacity
        get { return records.Capacity; }
        set { records.Capacity = value; }
    } // ice.RowList.Capacity

    public int Count
    { // ice.RowList.Count
        get { return records.Count; }
    } // ice.RowList.Count

    // Methods
    public void Add(ObjectRecord record)
    { // ice.RowList.Add
        records.Add(record);
    } // ice.RowList.Add
    public void Clear()
    { // ice.RowList.Clear
        records.Clear();
    } // ice.RowList.Clear
} // Class ice.RowList
