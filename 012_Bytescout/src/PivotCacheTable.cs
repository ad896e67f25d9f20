/// <summary>
/// Maps uint keys to strings in a SortedList, so entries stay in ascending key order and can be
/// reached by key or by sorted position.
/// </summary>
class PivotCacheTable
{ // Class ice.SortableUInt32StringDictionary
  // Instance fields
  private System.Collections.SortedList entries = new System.Collections.SortedList();

  // Indexers
  [System.Runtime.CompilerServices.IndexerName("Item")]
  public string this[uint key]
  { // ice.SortableUInt32StringDictionary.Item
    // Returns null when the key is absent rather than throwing.
    get { return (string) entries[key]; }
  } // ice.SortableUInt32StringDictionary.Item

  // Methods
  public void Add(uint key, string value)
  { // ice.SortableUInt32StringDictionary.Add
    // A key already present makes Add throw ArgumentException.
    entries.Add(key, value);
  } // ice.SortableUInt32StringDictionary.Add
  
  //  Properties
  public int Count
  { // ice.SortableUInt32StringDictionary.Count
    get { return entries.Count; }
  } // ice.SortableUInt32StringDictionary.Count

  // Methods
  public bool ContainsKey(uint key)
  { // ice.SortableUInt32StringDictionary.ContainsKey
    return entries.ContainsKey(key);
  } // ice.SortableUInt32StringDictionary.ContainsKey
  public string GetValueByIndex(int index)
  { // ice.SortableUInt32StringDictionary.GetByIndex
    return (string) entries.GetByIndex(index);
  } // ice.SortableUInt32StringDictionary.GetByIndex
  /// <summary>
  /// Positions follow key order, not insertion: after Add(5, "a") and Add(2, "b"), position 0 holds
  /// key 2.
  /// </summary>
  public uint GetKeyByIndex(int index)
  { // ice.SortableUInt32StringDictionary.GetKey
    return (uint) entries.GetKey(index);
  } // ice.SortableUInt32StringDictionary.GetKey
} // Class ice.SortableUInt32StringDictionary
