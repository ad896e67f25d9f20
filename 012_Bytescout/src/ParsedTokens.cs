/// <summary>
/// Ordered list of Row objects with indexed access, insertion, removal, an add that skips
/// duplicates, and range sorting with a caller's comparer.
/// </summary>
class ParsedTokens
{
   // Fields
   private System.Collections.ArrayList rows = new System.Collections.ArrayList();
   // Constructors
   public ParsedTokens() 
   {
   }
   // Indexers
   [System.Runtime.CompilerServices.IndexerName("Item")]
   public Bytescout.Spreadsheet.Row this[int index]
   { // ice.RowCollection.Item
      get { return (Bytescout.Spreadsheet.Row) rows[index]; }
      set { rows[index] = value; }
   } // ice.RowCollection.Item

   // Properties
   public int Count
   { // ice.RowCollection.Count
      get { return rows.Count; }
   } // ice.RowCollection.Count

   // Methods
   public void Add(Bytescout.Spreadsheet.Row row) 
   { // ice.RowCollection.Add
      rows.Add(row);
   } // ice.RowCollection.Add
   public void AddIfMissing(Bytescout.Spreadsheet.Row row) 
   { // ice.RowCollection.Add
      // Presence is decided by ArrayList.IndexOf, which uses Equals and scans the whole list, so
      // each call costs time in proportion to Count.
      if (rows.IndexOf(row) < 0)
          rows.Add(row);
   } // ice.RowCollection.Add
   public void Insert(int index, Bytescout.Spreadsheet.Row row) 
   { // ice.RowCollection.Insert
      rows.Insert(index, row);
   } // ice.RowCollection.Insert
   public void RemoveAt(int index) 
   { // ice.RowCollection.Remove
      rows.RemoveAt(index);
   } // ice.RowCollection.Remove
   public virtual void Sort(int index, int count, System.Collections.IComparer comparer) 
   { // ice.RowCollection.Sort
      // Sorts only count rows starting at index, in place; ArrayList.Sort is not stable, so rows
      // the comparer calls equal may change order.
      rows.Sort(index, count, comparer);
   } // ice.RowCollection.Sort
} // Class ice.RowCollection
