/// <summary>
/// Ordered list of ShapePropertyBase objects with indexed read, replace and append, backed by an
/// ArrayList.
/// </summary>
class PropertyList
{
   // Fields
   private System.Collections.ArrayList items = new System.Collections.ArrayList();
   // Constructors
   public PropertyList() 
   {
   }
   // Indexers
   [System.Runtime.CompilerServices.IndexerName("Item")]
   public ShapePropertyBase this[int index]
   { // ice.ExtentCollection.Item
      get { return (ShapePropertyBase) items[index]; }
      // The index must be below Count; setting does not extend the list.
      set { items[index] = value; }
   } // ice.ExtentCollection.Item

   // Properties
   public int Count
   { // ice.ExtentCollection.Count
      get { return items.Count; }
   } // ice.ExtentCollection.Count

   // Methods
   public void Add(ShapePropertyBase item) 
   { // ice.ExtentCollection.Add
      items.Add(item);
   } // ice.ExtentCollection.Add
} // Class ice.ExtentCollection
