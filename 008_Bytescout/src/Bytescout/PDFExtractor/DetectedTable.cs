using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;

namespace Bytescout.PDFExtractor
{
    /// <summary>
    /// DetectedTable class. Holds coordinates and columns information for automatically detected table in PDF page.
    /// </summary>
    [ClassInterface(ClassInterfaceType.AutoDual)]
    public class DetectedTable
    {
        private int pageIndex;

        /// <summary>
        /// Index of page (tables is detected by page);
        /// </summary>
        public int PageIndex
        {
            get { return pageIndex; }
            internal set { pageIndex = value; }
        }

        private RectangleF bounds;

        /// <summary>
        /// Table bounds
        /// </summary>
        [ComVisible(false)]
        public RectangleF Bounds
        {
            get { return bounds; }
            internal set { bounds = value; }
        }

        /// <summary>
        /// Coordinate on x axis of top-left corner
        /// </summary>
        public float X { get { return Bounds.X; } }
     
        /// <summary>
        /// Coordinate on y axis of top-left corner
        /// </summary>    
        public float Y { get { return Bounds.Y; } }
        
        /// <summary>
        /// Table width
        /// </summary>    
        public float Width { get { return Bounds.Width; } }

        /// <summary>
        /// Table height
        /// </summary>    
        public float Height { get { return Bounds.Height; } }

        /// <summary>
        /// Absolute X positions on the page, not offsets from X.
        /// </summary>
        private float[] columns;

        /// <summary>
        /// X coordinates (absolute) of table columns 
        /// </summary>
        public float[] Columns
        {
            get { return columns; }
            internal set { columns = value; }
        }

        internal DetectedTable(int pageIndex, float x, float y, float width, float height, float[] columns)
        {
            this.PageIndex = pageIndex;
            this.Bounds = new RectangleF(x, y, width, height);
            // The array is stored as given, not copied, so later changes by the caller show
            // through Columns.
            this.Columns = columns;


        }

        internal DetectedTable (int pageIndex, RectangleF bounds, float[] columns)
        {
            this.PageIndex = pageIndex;
            this.Bounds = bounds;
            this.Columns = columns;
        }
    }

    /// <summary>
    /// List of detected tables
    /// </summary>
    [ClassInterface(ClassInterfaceType.AutoDual)]
    public class DetectedTableList : ICollection<DetectedTable>
    {
        private readonly List<DetectedTable> list = new List<DetectedTable>();

        /// <summary>
        /// Exposes the same list instance, not a copy; Sort reorders it in place.
        /// </summary>
        internal List<DetectedTable> Items { get { return list; } }

        /// <summary>
        /// Get element at index
        /// </summary>
        /// <param name="index">Index to request element </param>
        public DetectedTable this[int index]
        {
            get { return list[index]; }
            set { list[index] = value; }    
        }

        /// <summary>
        /// Get count of elements in collection
        /// </summary>
        public int Count
        {
            get
            {
                return list.Count;
            }
        }

        /// <summary>
        /// Check if this collection is in read-only mode
        /// </summary>
        public bool IsReadOnly
        {
            // Always reports read-only, yet the indexer setter and the explicit ICollection
            // members below still change the list.
            get { return true; }
        }

        /// <summary>
        /// Get enumerator for this collection
        /// </summary>
        [ComVisible(false)]
        public IEnumerator<DetectedTable> GetEnumerator()
        {
            return list.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return list.GetEnumerator();
        }

        /// <summary>
        /// Returns all items as an array
        /// </summary>
        [ComVisible(false)]
        public DetectedTable[] ToArray()
        {
            // GetRange copies the whole list, so the returned array is detached from later changes
            // to the list, although it holds the same table objects.
            return list.GetRange(0, Count).ToArray();
        }

        internal void Add(int pageIndex, float x, float y, float width, float height, float[] columns)
        {
            list.Add(new DetectedTable(pageIndex, x, y, width, height, columns));
        }

        internal void Add(int pageIndex, RectangleF bounds, float[] columns)
        {
            list.Add(new DetectedTable(pageIndex, bounds, columns));
        }

        /// <summary>
        /// The ICollection members are explicit, so callers must cast to
        /// ICollection&lt;DetectedTable&gt; to reach them; in-assembly code uses the internal Add
        /// overloads instead.
        /// </summary>
        void ICollection<DetectedTable>.Add(DetectedTable item)
        {
            list.Add(item);
        }

        void ICollection<DetectedTable>.Clear()
        {
            list.Clear();
        }

        bool ICollection<DetectedTable>.Contains(DetectedTable item)
        {
            return list.Contains(item);
        }

        void ICollection<DetectedTable>.CopyTo(DetectedTable[] array, int arrayIndex)
        {
            list.CopyTo(array, arrayIndex);    
        }

        bool ICollection<DetectedTable>.Remove(DetectedTable item)
        {
            return list.Remove(item);
        }

        internal int IndexOf(DetectedTable item)
        {
            return list.IndexOf(item);
        }

        internal void Insert(int index, DetectedTable item)
        {
            list.Insert(index, item);
        }

        internal void RemoveAt(int index)
        {
            list.RemoveAt(index);
        }

        /// <summary>
        /// Sorts by page index, by Y, by X
        /// </summary>
        public void Sort()
        {
            this.Items.Sort((a, b) =>
                               {
                                   // Page decides first; only tables on the same page are ordered
                                   // by position. The difference of two int indexes can overflow
                                   // for extreme values, but page indexes stay small.
                                   var ap = a.PageIndex - b.PageIndex;
                                   if (ap > 0) return 1;
                                   if (ap < 0) return -1;
                                   var y = a.Y - b.Y;
                                   // Y values closer than Single.Epsilon count as equal, so the X
                                   // difference decides. Example: a.Y = 100, b.Y = 100, a.X = 50,
                                   // b.X = 20 gives x = 30, so a sorts after b. Otherwise the Y
                                   // difference decides and a smaller Y comes first.
                                   var x = (Math.Abs(y) < Single.Epsilon) ? (a.X - b.X) : y;
                                   if (x > 0) return 1;
                                   if (x < 0) return -1;
                                   // Equal page, Y and X gives 0; List.Sort is not stable, so such
                                   // tables may end in any order.
                                   return 0;
                               });
        }
    }
}
