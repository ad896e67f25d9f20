class NameRegistry
{ // Class ice.ImageKeeper
  // Fields
  private System.Collections.Hashtable entries = new System.Collections.Hashtable();

  // Indexers
  [System.Runtime.CompilerServices.IndexerName("Item")]
  public byte[] this[string key]
  { // ice.ImageKeeper.Item
    get { return (byte[]) entries[key]; }
  } // ice.ImageKeeper.Item

  // Methods
  public void Add(string key, byte[] value)
  { // ice.ImageKeeper.Add
    entries.Add(key, value);
  } // ice.ImageKeeper.Add
  public bool ContainsKey(string key)
  { // ice.ImageKeeper.ContainsKey
    return entries.ContainsKey(key);
  } // ice.ImageKeeper.ContainsKey
} // Class ice.ImageKeeper
