/*
 * Keeps watermarks in insertion order in a private list. Every member forwards to that List, so
 * duplicates, nulls, ordering and index errors follow List<T> rules. The indexer is read-only, so
 * items are placed only through Add.
 */
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace Bytescout.PDF
{
    /// <summary>
    /// Represents watermark collection
    /// </summary>
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [DebuggerDisplay("Count = {Count}")]
    public class WatermarkCollection : ICollection<Watermark>
    {
        private readonly List<Watermark> items = new List<Watermark>();
        
        /// <summary>
        /// Gets watermark at specified index
        /// </summary>
        public Watermark this[int index]
        {
            get { return items[index]; }
        }

        /// <summary>
        /// Gets watermark count
        /// </summary>
        public int Count
        {
            get { return items.Count; }
        }

        public bool IsReadOnly
        {
            get { return false; }
        }

        public void Add(Watermark item)
        {
            items.Add(item);
        }

        public void Clear()
        {
            items.Clear();
        }

        public bool Contains(Watermark item)
        {
            // Contains and Remove match with Equals. Neither Watermark nor TextWatermark overrides
            // it, so a watermark matches only itself, and Remove deletes the first such entry.
            return items.Contains(item);
        }

        public void CopyTo(Watermark[] array, int arrayIndex)
        {
            items.CopyTo(array, arrayIndex);
        }

        public bool Remove(Watermark item)
        {
            return items.Remove(item);
        }

        /// <summary>
        /// The generic enumerator is hidden from COM clients; the non-generic one below still
        /// enumerates the same list.
        /// </summary>
        [ComVisible(false)]
        public IEnumerator<Watermark> GetEnumerator()
        {
            return items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
