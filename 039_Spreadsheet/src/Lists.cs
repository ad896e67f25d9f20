/*
 * Growable typed collections keep bytes, booleans and doubles in plain arrays with a separate
 * count of live items. Thin wrappers over the non-generic Stack and ArrayList hold bytes, drawing
 * records and images. The three array-backed lists share one scheme: slots from count onward are
 * spare capacity, and the indexer reaches only live slots. Before an append or insert that would
 * overflow, EnsureCapacity doubles the array, or jumps straight to the needed size. ToArray
 * returns a fresh array holding only the live items. ImageList refuses duplicates, matching
 * entries by hash code.
 */
using System;
using System.Collections;

internal class ByteList
{
    /// <summary>
    /// Only live slots can be reached: an index at or past Count throws even when the backing array
    /// is longer, and a negative index fails in the array access itself with the same exception
    /// type.
    /// </summary>
    public byte this[int index]
    {
        get
        {
            if (index < count)
            {
                return items[index];
            }
            else
            {
                throw new IndexOutOfRangeException();
            }
        }
        set
        {
            if (index < count)
            {
                items[index] = value;
                return;
            }
            else
            {
                throw new IndexOutOfRangeException();
            }
        }
    }

    /// <summary>
    /// Backing store; only the first count slots hold items, the rest are spare room for growth.
    /// </summary>
    private byte[] items = new byte[DefaultCapacity];
    private int count = 0;
    private const int DefaultCapacity = 10;

    public int Count
    {
        get
        {
            return count;
        }
    }

    public int Capacity
    {
        get
        {
            return items.Length;
        }

        // Replaces the backing array; when growing, the first count items are copied into the new
        // one. A value of zero falls through to a fresh array of DefaultCapacity.
        set
        {
            byte[] newItems = new byte[value];
            if (value > items.Length || value > count)
            {
                Array.Copy(items, 0, newItems, 0, count);
                items = newItems;
                return;
            }
            if (value > 0)
            {
                Array.Copy(items, 0, newItems, 0, value);
                items = newItems;
                return;
            }
            items = new byte[DefaultCapacity];
        }
    }

    /// <summary>
    /// Returns the index the item was stored at, which is the old count because of the
    /// post-increment; for example, the first Add on an empty list returns 0.
    /// </summary>
    public int Add(byte item)
    {
        if (count == items.Length)
        {
            EnsureCapacity(count + 1);
        }
        items[count] = item;
        return this.count++;
    }

    public void AddRange(byte[] bytes)
    {
        InsertRange(count, bytes);
    }

    /// <summary>
    /// Only the first list.count slots are taken, so the other list's spare capacity is not
    /// appended. Because they are copied out first, a list can also append itself.
    /// </summary>
    public void AppendList(ByteList list)
    {
        byte[] copy = new byte[list.count];
        Array.Copy(list.items, 0, copy, 0, list.count);
        InsertRange(count, copy);
    }

    public void Clear()
    {
        // Zeroes only the live slots and keeps the current capacity for reuse.
        Array.Clear(items, 0, this.count);
        this.count = 0;
    }

    /// <summary>
    /// An index equal to count appends. Items from index onward move up one slot; for example,
    /// inserting x at 1 into [a,b,c] copies b and c to slots 2 and 3, giving [a,x,b,c].
    /// </summary>
    public void Insert(int index, byte value)
    {
        if (index < 0 || index > this.count)
        { throw new ArgumentOutOfRangeException(); }
        if (this.count == items.Length)
        { EnsureCapacity(count + 1); }
        if (index < this.count)
        {
            Array.Copy(items, index, items, index + 1, count - index);
        }
        items[index] = value;
        count++;
    }

    /// <summary>
    /// A null array throws, while an empty one changes nothing.
    /// </summary>
    public void InsertRange(int index, byte[] bytes)
    {
        if (bytes == null)
            throw new ArgumentNullException();

        if (index < 0 || index > this.count)
            throw new ArgumentOutOfRangeException();

        int length = bytes.Length;
        if (length > 0)
        {
            // Growth comes before the shift so the moved tail fits; for example, inserting 3 bytes
            // at 2 into a list of count 5 moves items 2..4 to 5..7, then the new bytes fill 2..4.
            EnsureCapacity(count + length);
            if (index < this.count)
            {
                Array.Copy(items, index, items, index + length, count - index);
            }
            bytes.CopyTo(items, index);
            count = count + length;
        }
    }

    /// <summary>
    /// The result has exactly count items and is a separate array, so later changes to the list do
    /// not reach it.
    /// </summary>
    public byte[] ToArray()
    {
        byte[] result = new byte[count];
        Array.Copy(items, 0, result, 0, count);
        return result;
    }

    /// <summary>
    /// Doubles the current length, or uses min when doubling is too small: length 10 and min 11
    /// gives 20, while length 10 and min 40 gives 40. Nothing happens when the array already holds
    /// min items.
    /// </summary>
    private void EnsureCapacity(int min)
    {
        if (items.Length < min)
        {
            int capacity = items.Length == 0
                ? DefaultCapacity : (items.Length * 2);
            if (capacity < min)
                capacity = min;

            Capacity = capacity;
        }
    }
}

/// <summary>
/// Each value is boxed on Push and unboxed by the casts in Peek and Pop; Peek or Pop on an empty
/// stack throws InvalidOperationException from Stack.
/// </summary>
internal class ByteStack
{
    private System.Collections.Stack stack = new System.Collections.Stack();

    public int Count
    {
        get
        {
            return stack.Count;
        }
    }

    public void Push(byte value)
    {
        stack.Push(value);
    }

    public byte Peek()
    {
        return (byte)stack.Peek();
    }

    public byte Pop()
    {
        return (byte)stack.Pop();
    }
}

/// <summary>
/// Same array-and-count scheme as ByteList, limited to appending, indexed access and ToArray.
/// </summary>
internal class BoolList
{
    public bool this[int index]
    {
        get
        {
            if (index < count)
            {
                return items[index];
            }
            else
            {
                throw new IndexOutOfRangeException();
            }
        }
        set
        {
            if (index < count)
            {
                items[index] = value;
                return;
            }
            else
            {
                throw new IndexOutOfRangeException();
            }
        }
    }

    private bool[] items = new bool[DefaultCapacity];
    private int count = 0;
    private const int DefaultCapacity = 10;

    public int Count
    {
        get
        {
            return count;
        }
    }

    public int Capacity
    {
        get
        {
            return items.Length;
        }

        set
        {
            bool[] newItems = new bool[value];
            if (value > items.Length || value > count)
            {
                Array.Copy(items, 0, newItems, 0, count);
                items = newItems;
                return;
            }
            if (value > 0)
            {
                Array.Copy(items, 0, newItems, 0, value);
                items = newItems;
                return;
            }
            items = new bool[DefaultCapacity];
        }
    }

    public int Add(bool item)
    {
        if (count == items.Length)
        {
            EnsureCapacity(count + 1);
        }
        items[count] = item;
        return this.count++;
    }

    public bool[] ToArray()
    {
        bool[] result = new bool[count];
        Array.Copy(items, 0, result, 0, count);
        return result;
    }

    private void EnsureCapacity(int min)
    {
        if (items.Length < min)
        {
            int capacity = items.Length == 0
                ? DefaultCapacity : (items.Length * 2);
            if (capacity < min)
                capacity = min;

            Capacity = capacity;
        }
    }
}

/// <summary>
/// Typed view over an ArrayList of DrawingRecord; an index outside 0..Count-1 throws
/// ArgumentOutOfRangeException from ArrayList.
/// </summary>
internal class CfaList
{
    public DrawingRecord this[int index]
    {
        get
        {
            return (DrawingRecord)items[index];
        }
        set
        {
            items[index] = value;
        }
    }

    private System.Collections.ArrayList items = new System.Collections.ArrayList();

    public int Count
    {
        get
        {
            return items.Count;
        }
    }

    public void Add(DrawingRecord item)
    {
        items.Add(item);
    }
}

internal class ImageList
{
    public System.Drawing.Image this[int index]
    {
        get
        {
            return (System.Drawing.Image)items[index];
        }
    }
    private System.Collections.ArrayList items = new System.Collections.ArrayList();

    /// <summary>
    /// Hands out the backing ArrayList itself, so items added through it skip the duplicate check
    /// in Add.
    /// </summary>
    public System.Collections.ArrayList Items
    {
        get
        {
            return items;
        }
    }

    public int Count
    {
        get
        {
            return items.Count;
        }
    }

    /// <summary>
    /// When an entry with a matching hash code exists, its index is returned and nothing is added,
    /// so the same image added twice yields the same index both times.
    /// </summary>
    public int Add(System.Drawing.Image item)
    {
        int index = IndexOf(item);
        if (index == -1)
        {
            index = items.Add(item);
        }
        return index;
    }

    /// <summary>
    /// Linear scan comparing GetHashCode values of stored images with the given one; returns -1
    /// when none matches.
    /// </summary>
    public int IndexOf(System.Drawing.Image image)
    {
        for (int i = 0; i < items.Count; i++)
        {
            if (((System.Drawing.Image)(items[i])).GetHashCode() == image.GetHashCode())
                return i;
        }
        return -1;
    }
}

/// <summary>
/// Same scheme as ByteList, with appending of whole arrays.
/// </summary>
internal class DoubleList
{
    public double this[int index]
    {
        get
        {
            if (index < count)
            {
                return items[index];
            }
            else
            {
                throw new IndexOutOfRangeException();
            }
        }
        set
        {
            if (index < count)
            {
                items[index] = value;
                return;
            }
            else
            {
                throw new IndexOutOfRangeException();
            }
        }
    }

    private double[] items = new double[DefaultCapacity];
    private int count = 0;
    private const int DefaultCapacity = 10;

    public int Count
    {
        get
        {
            return count;
        }
    }

    public int Capacity
    {
        get
        {
            return items.Length;
        }

        set
        {
            double[] newItems = new double[value];
            if (value > items.Length || value > count)
            {
                Array.Copy(items, 0, newItems, 0, count);
                items = newItems;
                return;
            }
            if (value > 0)
            {
                Array.Copy(items, 0, newItems, 0, value);
                items = newItems;
                return;
            }
            items = new double[DefaultCapacity];
        }
    }

    public int Add(double item)
    {
        if (count == items.Length)
        {
            EnsureCapacity(count + 1);
        }
        items[count] = item;
        return this.count++;
    }

    /// <summary>
    /// Appends at the end without shifting anything; an empty array changes nothing, and null
    /// throws ArgumentNullException.
    /// </summary>
    public void AddRange(double[] values)
    {
        if (values != null)
        {
            int length = values.Length;
            if (length > 0)
            {
                // Growing first guarantees room for all length values at positions count through
                // count+length-1 before CopyTo writes them.
                EnsureCapacity(count + length);
                values.CopyTo(items, count);
                count = count + length;
            }
        }
        else
        {
            throw new ArgumentNullException();
        }
    }

    public double[] ToArray()
    {
        double[] result = new double[count];
        Array.Copy(items, 0, result, 0, count);
        return result;
    }

    private void EnsureCapacity(int min)
    {
        if (items.Length < min)
        {
            int capacity = items.Length == 0
                ? DefaultCapacity : (items.Length * 2);
            if (capacity < min)
                capacity = min;

            Capacity = capacity;
        }
    }
}
