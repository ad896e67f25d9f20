/// <summary>
/// Keeps fonts in a list with a Hashtable mapping each font to its list position, so GetOrAdd can
/// return an existing index instead of storing an equal font twice. Matching uses the font type's
/// Equals and GetHashCode through the Hashtable.
/// </summary>
class FontCollection : System.Collections.IEnumerable
{
   // Fields
   private System.Collections.ArrayList fonts = new System.Collections.ArrayList();
   // Instance fields
    private System.Collections.Hashtable fontIndex = new System.Collections.Hashtable();
   // Constructors
   public FontCollection() 
   {
   }
   public System.Collections.IEnumerator GetEnumerator()
   { // ice.FontCollection.GetEnumerator
      return fonts.GetEnumerator();
   } // ice.FontCollection.GetEnumerator
   // Indexers
   [System.Runtime.CompilerServices.IndexerName("Item")]
   public Bytescout.Spreadsheet.SpreadsheetFont this[int index]
   { // ice.FontCollection.Item
      get { return (Bytescout.Spreadsheet.SpreadsheetFont) fonts[index]; }
   } // ice.FontCollection.Item

   // Methods
   public virtual int IndexOf(Bytescout.Spreadsheet.SpreadsheetFont font) 
   { // ice.FontCollection.IndexOf
      int r = -1;
      if (fontIndex.ContainsKey(font))
         r = (int) fontIndex[font];
      return r;
   } // ice.FontCollection.IndexOf
   public virtual int GetOrAdd(Bytescout.Spreadsheet.SpreadsheetFont font) 
   { // ice.FontCollection.AddFast
      if (fontIndex.ContainsKey(font))
         return (int) fontIndex[font];

      int r = fonts.Add(font);
      fontIndex.Add(font, r);
      
      return r;
   } // ice.FontCollection.AddFast
    /// <summary>
    /// Adds to the list without a fontIndex entry, so IndexOf returns -1 for a font added only
    /// here, and a later GetOrAdd of an equal font stores a second copy.
    /// </summary>
    internal virtual int Append(Bytescout.Spreadsheet.SpreadsheetFont font) 
    { // ice.FontCollection.Add
        return fonts.Add(font);
    } // ice.FontCollection.Add


  // Properties
   public int Count
   { // ice.FontCollection.Count
      get { return fonts.Count; }
   } // ice.FontCollection.Count

    public void Clear()
    { // ice.FontCollection.Clear
        fonts.Clear();
        // Clearing both keeps list positions and the index in step.
        fontIndex.Clear();
    } // ice.FontCollection.Clear
} // Class ice.FontCollection
