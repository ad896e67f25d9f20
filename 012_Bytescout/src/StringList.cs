/// <summary>
/// Ordered list of strings backed by an ArrayList, with indexed access, reversal, sorting, search
/// and conversion to a string array.
/// </summary>
class StringList : System.Collections.IEnumerable
{ // Class ice.StringArray
  // Instance fields
  private System.Collections.ArrayList items;
  
  // Constructors
  public StringList() 
  { // ice.StringArray.StringArray
    items = new System.Collections.ArrayList();
  } // ice.StringArray.StringArray
  public StringList(int capacity) 
  { // ice.StringArray.StringArray
    items = new System.Collections.ArrayList(capacity);
  } // ice.StringArray.StringArray
    public System.Collections.IEnumerator GetEnumerator()
    {
        return items.GetEnumerator();
    }
  // Indexers
  [System.Runtime.CompilerServices.IndexerName("Item")]
  public string this[int index]
  { // ice.StringArray.Item
    get { return (string) items[index]; }
    set { items[index] = value; }
  } // ice.StringArray.Item

  // Methods
  public void Reverse() 
  { // ice.StringArray.Reverse
    items.Reverse();
  } // ice.StringArray.Reverse
  // Properties
  public int Count2
  { // ice.StringArray.Count
    get { return items.Count; }
  } // ice.StringArray.Count

  // Methods
  public void Add(string value) 
  { // ice.StringArray.Add
    items.Add(value);
  } // ice.StringArray.Add
  public int IndexOf(string value) 
  { // ice.StringArray.IndexOf
    // String equality compares by value, so this returns the first equal string, not only the same
    // instance, or -1.
    return items.IndexOf(value);
  } // ice.StringArray.IndexOf
  public virtual string[] ToArray() 
  { // ice.StringArray.ToArray
    // Returns a new array, so changes to it do not reach the list.
    return (string[]) items.ToArray(typeof(string));
  } // ice.StringArray.ToArray
  public void Clear() 
  { // ice.StringArray.Clear
    items.Clear();
  } // ice.StringArray.Clear
  public void Sort()
  {
    // Uses each string's CompareTo, which orders by the current culture; null entries sort before
    // all strings.
    items.Sort();
  }
} // Class ice.StringArray
