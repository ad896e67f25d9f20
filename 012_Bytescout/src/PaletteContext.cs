/// <summary>
/// Wraps a color array and answers reverse lookups from a color to its position through a Hashtable
/// keyed by the color's hash code.
/// </summary>
class PaletteContext
{
    // Fields
    private System.Drawing.Color[] colors;
    private System.Collections.Hashtable colorIndex;
    // Constructors
    public PaletteContext(System.Drawing.Color[] palette)
    {
        // Keeps the caller's array itself, so later changes to it show in the indexer and Colors
        // but not in the lookup table built below.
        colors = palette;
        colorIndex = new System.Collections.Hashtable(colors.Length);
        for (int i = 0; i < colors.Length; i++)
        {
            // Only the first position per hash code is kept: in a palette Red, Blue, Red, Red maps
            // to 0 and position 2 is never returned.
            if (!colorIndex.ContainsKey(colors[i].GetHashCode()))
                colorIndex.Add(colors[i].GetHashCode(), i);
        }
    }
    // Indexers
    [System.Runtime.CompilerServices.IndexerName("Item")]
    public System.Drawing.Color this[int i]
    { // ice.ExtendedColorCollection.Item
        get { return colors[i]; }
    } // ice.ExtendedColorCollection.Item

    // Methods
    public int IndexOf(System.Drawing.Color color)
    {
        int hash = color.GetHashCode();
        if (colorIndex.ContainsKey(hash))
            return (int)colorIndex[hash];
        return -1;
    }
    
    // Properties
    public int Count
    { // ice.ExtendedColorCollection.Count
        get { return colors.Length; }
    } // ice.ExtendedColorCollection.Count
    public System.Drawing.Color[] Colors
    { // ice.ExtendedColorCollection.Colors
        get { return colors; }
    } // ice.ExtendedColorCollection.Colors
} // Class ice.ExtendedColorCollection
