/// <summary>
/// Growable list of uint values held in an array with a separate count, reading and writing only
/// positions below Count. Add appends and grows the array by doubling through EnsureCapacity and
/// the Capacity setter; Clear and ToArray work only on the first count slots.
/// </summary>
class IntList
{ // Class ice.Uint32List
    // Fields
    private const int DefaultCapacity = 10;
    // Instance fields
    private uint[] items = new uint[10];
    private int count;

    // Constructors
    public IntList() 
    { // ice.Uint32List.Uint32List
    } // ice.Uint32List.Uint32List
    public IntList(int capacity) 
    { // ice.Uint32List.Uint32List
        // On the empty list this replaces the default 10-slot array: 5 gives a 5-slot array, 0
        // gives a fresh 10-slot one, and a negative value throws when the array is allocated.
        Capacity = capacity;
    } // ice.Uint32List.Uint32List

    // Indexers
    [System.Runtime.CompilerServices.IndexerName("Item")]
    public uint this[int index]
    { // ice.Uint32List.Item
        get
        { // ice.Uint32List.get_Item
            // A negative index passes this check but fails at the array access with the same
            // IndexOutOfRangeException.
            if (index < count)
                return items[index];
            else
                throw new System.IndexOutOfRangeException();
        } // ice.Uint32List.get_Item
        set
        { // ice.Uint32List.set_Item
            if (index < count)
                items[index] = value;
            else
                throw new System.IndexOutOfRangeException();
        } // ice.Uint32List.set_Item
    } // ice.Uint32List.Item

    // Properties
    public int Capacity
    { // ice.Uint32List.Capacity
        get
        { // ice.Uint32List.get_Capacity
            return items.Length;
        } // ice.Uint32List.get_Capacity
        set
        { // ice.Uint32List.set_Capacity
            uint[] newItems = new uint[value];
            // Runs whenever value exceeds count, so all count items fit and are copied into the
            // new array.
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
                items = new uint[DefaultCapacity];
        } // ice.Uint32List.set_Capacity
    } // ice.Uint32List.Capacity
    public int Count
    { // ice.Uint32List.Count
        get
        { // ice.Uint32List.get_Count
            return count;
        } // ice.Uint32List.get_Count
    } // ice.Uint32List.Count

    // Methods
    public int Add(uint value)
    { // ice.Uint32List.Add
        if (count == items.Length)
            EnsureCapacity(count + 1);
        items[count] = value;
        // Returns the index of the value just stored before counting it, e.g. 0 for the first Add.
        return count++;
    } // ice.Uint32List.Add
    public void Clear()
    { // ice.Uint32List.Clear
        // Zeroes the used slots and resets count while keeping the array and its capacity.
        System.Array.Clear(items, 0, count);
        count = 0;
    } // ice.Uint32List.Clear
    public uint[] ToArray()
    { // ice.Uint32List.ToArray
        uint[] r = new uint[count];
        // Copies exactly Count items, so the result has no spare slots and is independent of later
        // changes.
        System.Array.Copy(items, 0, r, 0, count);
        return r;
    } // ice.Uint32List.ToArray
    private void EnsureCapacity(int minimum)
    { // ice.Uint32List.EnsureSize
        while (items.Length < minimum)
        {
            // A full 10-slot list growing to 11 gets 20 slots; since nextSize is at least minimum
            // the loop runs once.
            int r = items.Length == 0 ? DefaultCapacity : items.Length * 2;
            int nextSize = r < minimum ? minimum : r;
            Capacity = nextSize;
        }
    } // ice.Uint32List.EnsureSize
} // Class ice.Uint32List
