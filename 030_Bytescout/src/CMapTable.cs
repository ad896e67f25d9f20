/*
 * Stores byte-key to byte-value mappings in a list that must be sorted before any key lookup,
 * because Contains, RemoveKey and the indexer all binary-search by key. Keys are ordered by length
 * first and then byte by byte, so every one-byte key comes before every two-byte key. Reverse
 * lookup builds a second list sorted by value on first use and reuses it on later calls.
 */
using System;
using System.Collections.Generic;

class CMapTable
{
    /// <summary>
    /// Stays unsorted after Add until Sort is called; duplicate keys are all kept.
    /// </summary>
    List<ByteMapping> entries = new List<ByteMapping>();

    /// <summary>
    /// Key and value must be byte arrays, or the cast throws. Adding does not update the reverse
    /// index, so entries added after a reverse lookup are missing from it until BuildReverseIndex
    /// runs again.
    /// </summary>
    public void Add(object key, object value)
    {
        entries.Add(new ByteMapping((byte[])key, (byte[])value));
    }

    public void RemoveKey(object key)
    {
        // Throws ArgumentException when the key is not found.
        int index = entries.BinarySearch(new ByteMapping((byte[])key, null), keyComparer);
        if (index < 0)
        {
            throw new ArgumentException("Key does not exist in the collection.", "key");
        }
        entries.RemoveAt(index);
    }

    internal int Count {
        get {
            return entries.Count;
        }
    }

    /// <summary>
    /// Returns null past the end; once the list is sorted, index 0 holds a shortest key.
    /// </summary>
    internal ByteMapping GetEntry(int index)
    {
        if (index < entries.Count)
        {
            return entries[index];
        }

        return null;
    }

    public byte[] this[byte[] key]
    {
        get
        {
            // When keys are duplicated, the entry the search happens to land on is the one
            // returned.
            int index = entries.BinarySearch(new ByteMapping(key, null), keyComparer);

            if (index >= 0)
            {
                return entries[index].TargetBytes;
            }

            return null;
        }
    }

    /// <summary>
    /// Null until the first reverse lookup or an explicit BuildReverseIndex call.
    /// </summary>
    List<ByteMapping> reverseEntries = null;
    ByteValueComparer valueComparer = new ByteValueComparer();

    public byte[] ReverseLookup(byte[] value)
    {
        if (reverseEntries == null)
        {
            BuildReverseIndex();
        }

        int index = reverseEntries.BinarySearch(new ByteMapping(null, value), valueComparer);

        if (index >= 0)
        {
            return reverseEntries[index].SourceBytes;
        }

        return null;
    }

    ByteKeyComparer keyComparer = new ByteKeyComparer();

    public bool Contains(byte[] key)
    {
        int index = entries.BinarySearch(new ByteMapping(key, null), keyComparer);

        return (index >= 0);
    }

    public void Sort()
    {
        entries.Sort(keyComparer);
    }

    /// <summary>
    /// Copies the current entries and sorts the copy by value, replacing any earlier index.
    /// </summary>
    public void BuildReverseIndex()
    {
        if (reverseEntries != null)
        {
            reverseEntries.Clear();
            reverseEntries = null;
        }
        
        reverseEntries = new List<ByteMapping>(entries);
        reverseEntries.Sort(valueComparer);
    }

    /// <summary>
    /// Orders by key length first, then by unsigned byte values, e.g. {0xFF} sorts before
    /// {0x00,0x00}.
    /// </summary>
    private class ByteKeyComparer : IComparer<ByteMapping> 
    {
        public int Compare(ByteMapping x, ByteMapping y)
        {
            int lengthDifferential = x.SourceBytes.Length - y.SourceBytes.Length;
            if (lengthDifferential != 0)
            {
                if (lengthDifferential > 0)
                {
                    return 1;
                }

                return -1;
            }

            for (int i = 0; i < x.SourceBytes.Length; i++)
            {
                int cDifferential = x.SourceBytes[i] - y.SourceBytes[i];
                if (cDifferential > 0)
                {
                    return 1;
                }

                if (cDifferential < 0)
                {
                    return -1;
                }
            }

            return 0;
        }
    }

    /// <summary>
    /// Applies the same ordering as ByteKeyComparer to the target bytes.
    /// </summary>
    private class ByteValueComparer : IComparer<ByteMapping>
    {
        public int Compare(ByteMapping x, ByteMapping y)
        {
            int lengthDifferential = x.TargetBytes.Length - y.TargetBytes.Length;
            if (lengthDifferential != 0)
            {
                if (lengthDifferential > 0)
                {
                    return 1;
                }

                return -1;
            }

            for (int i = 0; i < x.TargetBytes.Length; i++)
            {
                int cDifferential = x.TargetBytes[i] - y.TargetBytes[i];
                if (cDifferential > 0)
                {
                    return 1;
                }

                if (cDifferential < 0)
                {
                    return -1;
                }
            }

            return 0;
        }
    }
}
