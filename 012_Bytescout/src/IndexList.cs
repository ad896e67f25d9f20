/// <summary>
/// Growable list of ints held in a plain array with a separate count, plus a dispose pattern that
/// drops the array. Add writes at position count and grows the array by doubling through
/// EnsureCapacity and the Capacity setter; Remove shifts later items left. After Dispose the array
/// is null, so every member that touches it throws NullReferenceException.
/// </summary>
class IndexList : System.IDisposable
{ // Class ice.IntegerList
  // Fields
    // Constants
    private const int DefaultCapacity = 10;
    private bool disposed;
   // Instance fields
    private int count;
    private int[] items;
    // Constructors
    public IndexList() 
    {
        items = new int[10];
    }
    // Indexers
    [System.Runtime.CompilerServices.IndexerName("Item")]
    public int this[int index]
    { // ice.IntegerList.Item
        get
        { // ice.IntegerList.get_Item
            // Only the upper bound is tested; a negative index still fails at the array access
            // with the same exception type.
            if (index < count)
                return items[index];
            else
                throw new System.IndexOutOfRangeException();
        } // ice.IntegerList.get_Item
        set
        { // ice.IntegerList.set_Item
            // Only the array bounds are checked here, so a write past Count but inside Capacity is
            // stored while Count stays the same and the getter still refuses that index.
            items[index] = value;
        } // ice.IntegerList.set_Item
    } // ice.IntegerList.Item

    // Properties
    public int Count
    { // ice.IntegerList.Count
        get
        { // ice.IntegerList.get_Count
            return count;
        } // ice.IntegerList.get_Count
    } // ice.IntegerList.Count
    public int Capacity
    { // ice.IntegerList.Capacity
        get
        { // ice.IntegerList.get_Capacity
            return items.Length;
        } // ice.IntegerList.get_Capacity
        set
        { // ice.IntegerList.set_Capacity
            int[] newItems = new int[value];
            // This branch runs whenever value exceeds count, so all count items fit and are
            // copied; a value of 0 on an empty list falls to the last branch and yields a 10-slot
            // array.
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
                items = new int[DefaultCapacity];
        } // ice.IntegerList.set_Capacity
    } // ice.IntegerList.Capacity

    // Methods
    public int Add(int value)
    {	// ice.IntegerList.Add
        if (count == items.Length)
            EnsureCapacity(count + 1);
        items[count] = value;
        // Returns the slot just written, then counts it: on an empty list the first Add returns 0
        // and Count becomes 1.
        return count++;
    }	// ice.IntegerList.Add
    public int IndexOf(int value)
    {
        for (int i = 0; i < count; i++)
            if (value == items[i])
                return i;
        return -1;
    }
    public void Remove(int value)
    {
        for (int i = 0; i < count; i++)
            if (items[i] == value)
            {
                // Shifts every later item one place left over the match, so only the first
                // occurrence goes and order is kept; a value not present leaves the list
                // unchanged.
                for (int j = i; j < count - 1; j++)
                    items[j] = items[j + 1];
                count--;
                return;
            }
    }
    private void EnsureCapacity(int minimum)
    {
        while (items.Length < minimum)
        {
            // Doubling with a floor at minimum: a full 10-slot array needing 11 grows to 20, and
            // since nextSize is never below minimum the loop runs once.
            int r = items.Length == 0 ? 10 : items.Length * 2;
            int nextSize = r < minimum ? minimum : r;
            Capacity = nextSize;
        }
    }
    ~IndexList()
    {
        // The finalizer passes false, so it only marks the object disposed and leaves the array
        // alone.
        Dispose(false);
    }

    public void Dispose()
    {
        Dispose(true);
        // After an explicit dispose the finalizer has nothing left to do, so it is suppressed.
        System.GC.SuppressFinalize(this);
    }

    protected virtual void Dispose(bool disposeManagedResources)
    {
        if (!this.disposed)
        {
            if (disposeManagedResources)
            {
                this.items = null;
            }

            disposed = true;
        }
    }
} // Class ice.IntegerList
