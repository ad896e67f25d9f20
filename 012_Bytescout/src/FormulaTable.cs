/// <summary>
/// Stores NameValue items once each, keeping a list for positions and a Hashtable from item to
/// position, matched by the item's Equals and GetHashCode.
/// </summary>
class FormulaTable
{ // Class ice.BasicStyleElementList
    // Fields
    protected System.Collections.ArrayList items = new System.Collections.ArrayList();
    /// <summary>
    /// Protected, like items, so a subclass that changes one must change the other to keep each
    /// index entry pointing at its item.
    /// </summary>
    protected System.Collections.Hashtable itemIndex = new System.Collections.Hashtable();

    // Indexers
    [System.Runtime.CompilerServices.IndexerName("Item")]
    public NameValue this[int index]
    { // ice.BasicStyleElementList.Item
        get { return (NameValue)items[index]; }
    } // ice.BasicStyleElementList.Item

    // Properties
    public int Count
    { // ice.BasicStyleElementList.Count
        get { return items.Count; }
    } // ice.BasicStyleElementList.Count

    // Methods
    public int IndexOf(NameValue item)
    { // ice.BasicStyleElementList.IndexOf
        if (itemIndex.ContainsKey(item))
            return (int)itemIndex[item];

        return -1;
    } // ice.BasicStyleElementList.IndexOf
    public virtual int GetOrAdd(NameValue item)
    { // ice.BasicStyleElementList.AddFast
        int pos = IndexOf(item);
        if (pos == -1)
        {
            // Entering items.Count before appending records the new position: the first item in an
            // empty table maps to 0, and GetOrAdd of it again returns 0.
            itemIndex.Add(item, items.Count);
            items.Add(item);
            return items.Count - 1;
        }

        return pos;
    } // ice.BasicStyleElementList.AddFast
} // Class ice.BasicStyleElementList
