/// <summary>
/// Ordered collection of Worksheet objects backed by an ArrayList, enumerable and convertible to a
/// typed array. Each constructor sets the list it starts from: empty, presized, or filled from a
/// given array.
/// </summary>
class SheetList : System.Collections.IEnumerable
{ // Class ice.WorksheetCollection
  // Instance fields
  private System.Collections.ArrayList sheets = new System.Collections.ArrayList();

  // Constructors
    public SheetList()
    { // ice.WorksheetCollection.WorksheetCollection
    // Each constructor assigns sheets again, so the list an instance uses is the one made in its
    // constructor.
    sheets = new System.Collections.ArrayList();
    } // ice.WorksheetCollection.WorksheetCollection
    public SheetList(int capacity) 
    { // ice.WorksheetCollection.WorksheetCollection
    sheets = new System.Collections.ArrayList(capacity);
    } // ice.WorksheetCollection.WorksheetCollection
    public SheetList(Bytescout.Spreadsheet.Worksheet[] worksheets) 
    { // ice.WorksheetCollection.WorksheetCollection
    // The ArrayList copies the array's elements, so later changes to the passed array do not
    // affect this list; a null array throws ArgumentNullException.
    sheets = new System.Collections.ArrayList(worksheets);
    } // ice.WorksheetCollection.WorksheetCollection
    public System.Collections.IEnumerator GetEnumerator()
    { // ice.WorksheetCollection.GetEnumerator
      // Changing the list while an enumerator is in use makes the enumerator throw
      // InvalidOperationException on its next step.
      return sheets.GetEnumerator();
    } // ice.WorksheetCollection.GetEnumerator

    // Indexers
    [System.Runtime.CompilerServices.IndexerName("Item")]
    public Bytescout.Spreadsheet.Worksheet this[int index]
    { // ice.WorksheetCollection.Item
      get { return (Bytescout.Spreadsheet.Worksheet) sheets[index]; }
    } // ice.WorksheetCollection.Item

    // Properties
    public int Count
    { // ice.WorksheetCollection.Count
      get { return sheets.Count; }
    } // ice.WorksheetCollection.Count

    // Methods
    public void Add(Bytescout.Spreadsheet.Worksheet worksheet) 
    { // ice.WorksheetCollection.Add
      sheets.Add(worksheet);
    } // ice.WorksheetCollection.Add
    public void Clear() 
    { // ice.WorksheetCollection.Clear
      sheets.Clear();
    } // ice.WorksheetCollection.Clear
    public bool Contains(Bytescout.Spreadsheet.Worksheet worksheet) 
    { // ice.WorksheetCollection.Contains
      // Compares with Equals across the whole list.
      return sheets.Contains(worksheet);
    } // ice.WorksheetCollection.Contains
    public void Insert(int index, Bytescout.Spreadsheet.Worksheet worksheet) 
    { // ice.WorksheetCollection.Insert
      sheets.Insert(index, worksheet);
    } // ice.WorksheetCollection.Insert
    public void RemoveAt(int index) 
    { // ice.WorksheetCollection.Remove
      sheets.RemoveAt(index);
    } // ice.WorksheetCollection.Remove
    public Bytescout.Spreadsheet.Worksheet[] ToArray() 
    { // ice.WorksheetCollection.ToArray
      // Builds a new Worksheet[] of exactly Count items, so changing it does not change this list.
      return (Bytescout.Spreadsheet.Worksheet[]) sheets.ToArray(typeof(Bytescout.Spreadsheet.Worksheet));
    } // ice.WorksheetCollection.ToArray
} // Class ice.WorksheetCollection
