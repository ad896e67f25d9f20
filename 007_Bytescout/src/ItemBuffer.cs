/*
 * Fixed-length array wrapper with value semantics. Both + operators allocate a new buffer and copy
 * into it, leaving the operands unchanged; for example [1,2] + 3 gives [1,2,3]. == compares
 * lengths and then elements with the default equality comparer, and GetHashCode hashes the
 * elements structurally, so equal contents give equal hashes and buffers can serve as keys.
 */
using System;

class ItemBuffer<T0>
{
    private readonly T0[] items = null;

    public T0 this[int index]
    {
        get { return items[index]; }
        set { items[index] = value; }
    }
    public int Length{get{ return items.Length;}}

    public ItemBuffer(long arrlen)
    {
        // For a negative length, items stays null and no array is created.
        if (arrlen <= -1)
            return;
        items = new T0[arrlen];
    }
    public ItemBuffer(T0 ch)
    {
        items = new T0[1] { ch };
    }

    public static ItemBuffer<T0> operator +(ItemBuffer<T0> ba1, ItemBuffer<T0> ba2)
    {
        var res = new ItemBuffer<T0>(ba1.Length + ba2.Length);
        T0[] ba1_tmp = ba1.items;
        T0[] res_tmp = res.items;
        int ba1_len = ba1.Length;
        Array.Copy(ba1_tmp, res_tmp, ba1_len);
        Array.Copy(ba2.items, 0, res.items, ba1.Length, ba2.Length);
        return res;
    }
    public static ItemBuffer<T0> operator +(ItemBuffer<T0> ba1, T0 ba2)
    {
        var res = new ItemBuffer<T0>(ba1.Length + 1);
        T0[] ba1_tmp = ba1.items;
        T0[] res_tmp = res.items;
        int ba1_len = ba1.Length;
        Array.Copy(ba1_tmp, res_tmp, ba1_len);

        res.items[ba1.Length] = ba2;
        return res;
    }

    public override bool Equals(object obj)
    {
        return this == (ItemBuffer<T0>)obj;
    }
    public override int GetHashCode()
    {
        // The hash is computed over the element values rather than the array reference, which
        // keeps it consistent with ==.
        return ((System.Collections.IStructuralEquatable)items).GetHashCode(System.Collections.Generic.EqualityComparer<T0>.Default);
    }
    public static bool operator ==(ItemBuffer<T0> ba1, ItemBuffer<T0> ba2)
    {
        if (ba1.Length != ba2.Length)
            return false;
        return ((System.Collections.IStructuralEquatable)ba1.items).Equals(ba2.items, System.Collections.Generic.EqualityComparer<T0>.Default);
    }

    public static bool operator !=(ItemBuffer<T0> ba1, ItemBuffer<T0> ba2)
    {
        return !(ba1 == ba2);
    }
}
