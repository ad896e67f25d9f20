/// <summary>
/// Ordered list of BiffRecord objects with indexed read, replace and append, backed by an
/// ArrayList.
/// </summary>
class OutputList
{ // Class ice.ValidationCollection
    // Fields
    private System.Collections.ArrayList records = new System.Collections.ArrayList();
    // Indexers
    [System.Runtime.CompilerServices.IndexerName("Item")]
    public BiffRecord this[int index]
    { // ice.ValidationRangesCollection.Item
        get { return (BiffRecord)records[index]; }
        // Replaces in place; the index must already be below Count, as the list does not grow on
        // set.
        set { records[index] = value; }
    } // ice.ValidationRangesCollection.Item

    // Properties
    public int Count
    { // ice.ValidationRangesCollection.Count
        get { return records.Count; }
    } // ice.ValidationRangesCollection.Count

    // Methods
    public void Add(BiffRecord record)
    { // ice.ValidationRangesCollection.Add
        // Appends at the end, so records keep the order they were added in.
        records.Add(record);
    } // ice.ValidationRangesCollection.Add
} // Class ice.ValidationCollection
