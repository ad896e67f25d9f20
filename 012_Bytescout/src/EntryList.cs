/// <summary>
/// Keeps CryptoParameters objects in insertion order in an ArrayList, with indexed access,
/// insertion, removal and appending of another EntryList's items. Every way in takes a
/// CryptoParameters or another EntryList, so the cast in the indexer getter never fails.
/// </summary>
class EntryList
{
   // Fields
   private System.Collections.ArrayList items = new System.Collections.ArrayList();
   // Constructors
   public EntryList() 
   {
   }
   // Indexers
   [System.Runtime.CompilerServices.IndexerName("Item")]
   public CryptoParameters this[int index]
   { // ice.NamedRangeCollection.Item
      get { return (CryptoParameters) items[index]; }
      set { items[index] = value; }
   } // ice.NamedRangeCollection.Item

   // Properties
   public int Count
   { // ice.NamedRangeCollection.Count
      get { return items.Count; }
   } // ice.NamedRangeCollection.Count

   // Methods
   public void Add(CryptoParameters item) 
   { // ice.NamedRangeCollection.Add
      items.Add(item);
   } // ice.NamedRangeCollection.Add
   public void AddRange(EntryList list) 
   { // ice.NamedRangeCollection.AddRange
      // Copies the other list's references at the time of the call; later adds or removals in
      // either list do not reach the other.
      items.AddRange(list.items);
   } // ice.NamedRangeCollection.AddRange
   public int IndexOf(CryptoParameters item) 
   { // ice.NamedRangeCollection.IndexOf
      // Matches with Equals and returns the first match, or -1.
      return items.IndexOf(item);
   } // ice.NamedRangeCollection.IndexOf
   public void Insert(int index, CryptoParameters item) 
   { // ice.NamedRangeCollection.Insert
      items.Insert(index, item);
   } // ice.NamedRangeCollection.Insert
   public void RemoveAt(int index) 
   { // ice.NamedRangeCollection.Remove
      items.RemoveAt(index);
   } // ice.NamedRangeCollection.Remove
   public void Clear() 
   { // ice.NamedRangeCollection.Clear
      items.Clear();
   } // ice.NamedRangeCollection.Clear
} // Class ice.NamedRangeCollection
