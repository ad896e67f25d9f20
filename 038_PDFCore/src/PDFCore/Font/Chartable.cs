/*
 * Maps byte-sequence keys to byte-sequence values and back, keeping Bytes2Bytes pairs in one
 * ArrayList. Add only appends, while the indexer, Contains and Remove binary-search by key, so
 * Sort must run after the last Add and before any key lookup. Reverse lookup searches a second
 * list sorted by value. That list is built on the first getKeyByValue call or by SortByValues, and
 * it is not refreshed by Add or Remove. Both comparers put shorter arrays first and only then
 * compare byte by byte.
 */
using System.Collections;
namespace PDFCore.Font
{
      using PDFCore.Utils;
    class Chartable
    {
        /// <summary>
        /// Pairs in insertion order until Sort is called; key searches are only correct once it is
        /// sorted.
        /// </summary>
        ArrayList _arrayList = new ArrayList();
        /// <summary>
        /// Value-sorted snapshot of the pairs; it stays null until first needed and goes stale when
        /// pairs are added or removed.
        /// </summary>
        ArrayList _valuesSorted = null;

        Bytes2BytesComparerByKey _comparer = new Bytes2BytesComparerByKey();
        Bytes2BytesComparerByValue _comparerByValue = new Bytes2BytesComparerByValue();

        public void Add(object key, object value)
        {
            // A key or value that is not a byte[] throws InvalidCastException here. Duplicate keys
            // are accepted, and a later search may then hit any one of them.
            _arrayList.Add(new Bytes2Bytes((byte[])key, (byte[])value));
        }

        public void Remove(object key)
        {
            // Throws ArgumentException when no pair has an equal key, which includes lookups on an
            // unsorted list that miss.
            int index = _arrayList.BinarySearch(new Bytes2Bytes((byte[])key, null), _comparer);
            if (index < 0)
            {
                throw new System.ArgumentException("Key does not exist in the collection.", "key");
            }
            _arrayList.RemoveAt(index);
        }

        public byte[] this[byte[] key]
        {
            get
            {
                // An absent key yields null rather than an exception.
                int index = _arrayList.BinarySearch(new Bytes2Bytes(key, null), _comparer);
                if (index >= 0)
                {
                    return ((Bytes2Bytes)_arrayList[index]).Value;
                }
                return null;
            }
        }

        public byte[] getKeyByValue(byte[] val)
        {
            if (this._valuesSorted == null)
            {
                this.SortByValues();
            }

            // If several pairs share a value, the key returned is whichever one the binary search
            // lands on.
            int index = _valuesSorted.BinarySearch(new Bytes2Bytes(null, val), _comparerByValue);
            if (index >= 0)
            {
                return ((Bytes2Bytes)_valuesSorted[index]).Key;
            }

            return null;
        }

        public bool Contains(byte[] key)
        {
            int index = _arrayList.BinarySearch(new Bytes2Bytes(key, null), _comparer);
            return index >= 0;
        }

        public void Sort()
        {
            _arrayList.Sort(_comparer);
        }

        public void SortByValues()
        {
            if (_valuesSorted != null)
            {
                _valuesSorted.Clear();
                _valuesSorted = null;
            }

            // The new list is a shallow copy, so it shares the Bytes2Bytes objects with _arrayList
            // but keeps its own order.
            _valuesSorted = new ArrayList(_arrayList);
            _valuesSorted.Sort(_comparerByValue);
        }


        #region Nested types

        #region Nested type: Bytes2BytesComparerByKey

        private class Bytes2BytesComparerByKey : IComparer
        {
            #region IComparer Members

            public int Compare(object x, object y)
            {
                var tempx = (Bytes2Bytes)x;
                var tempy = (Bytes2Bytes)y;

                // Length decides first: {0xFF} sorts before {0x00, 0x00}. Equal lengths then
                // compare as unsigned bytes, so 0x80 is greater than 0x7F. A null key throws
                // NullReferenceException, so neither stored pairs nor probes may have one.
                int retn = tempx.Key.Length - tempy.Key.Length;
                if (retn > 0)
                    return 1;

                if (retn < 0)
                    return -1;

                for (int i = 0; i < tempx.Key.Length; i++)
                {
                    retn = tempx.Key[i] - tempy.Key[i];
                    if (retn > 0)
                        return 1;

                    if (retn < 0)
                        return -1;
                }

                return 0;
            }

            #endregion
        }

        #endregion

        #region Nested type: Bytes2BytesComparerByValue

        private class Bytes2BytesComparerByValue : IComparer
        {
            #region IComparer Members

            public int Compare(object x, object y)
            {
                var tempx = (Bytes2Bytes)x;
                var tempy = (Bytes2Bytes)y;

                // Same ordering as the key comparer, applied to Value. A pair added with a null
                // value throws here once the value-sorted list is built.
                int retn = tempx.Value.Length - tempy.Value.Length;
                if (retn > 0)
                    return 1;

                if (retn < 0)
                    return -1;

                for (int i = 0; i < tempx.Value.Length; i++)
                {
                    retn = tempx.Value[i] - tempy.Value[i];
                    if (retn > 0)
                        return 1;

                    if (retn < 0)
                        return -1;
                }

                return 0;
            }

            #endregion
        }

        #endregion

        #endregion
    }
}
