/// <summary>
/// Growable list of ushort values held in an array with a separate count, with indexed access
/// limited to positions below Count, a linear IndexOf, append, and a trimmed copy through ToArray.
/// Add grows the array by doubling through EnsureCapacity and the Capacity setter, which copies
/// existing items into each new array.
/// </summary>
class MergedIndexList
{ // Class ice.UInt16List
    // Fields
    private const int DefaultCapacity = 10;
    // Instance fields
    private ushort[] items = new ushort[10];
    private int count;

    // Constructors
    public MergedIndexList() 
    { // ice.UInt16List.UInt16List
    } // ice.UInt16List.UInt16List

    // Indexers
    [System.Runtime.CompilerServices.IndexerName("Item")]
    public ushort this[int index]
    { // ice.UInt16List.Item
        get
        { // ice.UInt16List.get_Item
            // A negative index passes this test and then fails at the array access with the same
            // exception type.
            if (index < count)
                return items[index];
            else
                throw new System.IndexOutOfRangeException();
        } // ice.UInt16List.get_Item
        set
        { // ice.UInt16List.set_Item
            if (index < count)
                items[index] = value;
            else
                throw new System.IndexOutOfRangeException();
        } // ice.UInt16List.set_Item
    } // ice.UInt16List.Item

    // Methods
    public virtual int IndexOf(ushort value)
    { // ice.UInt16List.IndexOf
        // Scans only the first count slots, so spare slots past Count are never matched, and
        // returns the first match or -1.
        for (int i = 0; i < count; i++)
            if (value == items[i])
                return i;
        return -1;
    } // ice.UInt16List.IndexOf

    public int Count
    { // ice.UInt16List.Count
        get
        { // ice.UInt16List.get_Count
            return count;
        } // ice.UInt16List.get_Count
    } // ice.UInt16List.Count
    public int Capacity
    { // ice.UInt16List.Capacity
        get
        { // ice.UInt16List.get_Capacity
            return items.Length;
        } // ice.UInt16List.get_Capacity
        set
        { // ice.UInt16List.set_Capacity
            ushort[] newItems = new ushort[value];
            // Whenever value exceeds count all items fit and are copied; a value of 0 on an empty
            // list ends in the last branch and gives a 10-slot array.
            if (value > items.Length || value > count)
            {
                System.Array.Copy(items, 0, newItems, 0, count);
                items = newItems;
            }
            else if (value > 0)
            {
                System.Array.Copy(items, 0, newItems, 0, value);
                items = newItems;
            }
            else
                items = new ushort[DefaultCapacity];
        } // ice.UInt16List.set_Capacity
    } // ice.UInt16List.Capacity

    // Methods
    public int Add(ushort value)
    { // ice.UInt16List.Add
        if (count == items.Length)
            EnsureCapacity(count + 1);
        items[count] = value;
        // Returns the position just written, then counts it.
        return count++;
    } // ice.UInt16List.Add
    public ushort[] ToArray()
    { // ice.UInt16List.ToArray
        ushort[] r = new ushort[count];
        System.Array.Copy(items, 0, r, 0, count);
        return r;
    } // ice.UInt16List.ToArray
    private void EnsureCapacity(int minimum)
    { // ice.UInt16List.EnsureSize
        while (items.Length < minimum)
        {
            // A full 10-slot list needing 11 grows to 20; nextSize is never below minimum, so one
            // pass suffices.
            int r = items.Length == 0 ? DefaultCapacity : items.Length * 2;
            int nextSize = r < minimum ? minimum : r;
            Capacity = nextSize;
        }
    } // ice.UInt16List.EnsureSize
} // Class ice.UInt16List
