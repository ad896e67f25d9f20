using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Bytescout.PDF
{
    /// <summary>
    /// Describes the top-level structure of the optional content.
    /// </summary>
    [ClassInterface(ClassInterfaceType.AutoDual)]
	public class OptionalContentGroup : OptionalContentGroupItem
	{
        private readonly PdfArray array;

        private readonly List<OptionalContentGroupItem> items;

        /// <summary>
        /// Number of the items in the collection.
        /// </summary>
        public int Count
        {
            get
            {
                return items.Count;
            }
        }

        /// <summary>
        /// Type of the item in the collection.
        /// </summary>
        public override OptionalContentGroupItemType Type
        {
            get
            {
                return OptionalContentGroupItemType.Group;
            }
        }

        /// <summary>
        /// Create an instance of <see cref="T:OptionalContentGroup"/>.
        /// </summary>
        public OptionalContentGroup()
        {
            array = new PdfArray();
            items = new List<OptionalContentGroupItem>();
        }

        internal OptionalContentGroup(PdfArray array)
        {
            this.array = array;
            items = new List<OptionalContentGroupItem>();
            int index = 0;
            while (index < array.Count)
            {
                IChainNode node = array[index];
                if (node is PdfString)
                {
                    items.Add(new OptionalContentGroupLabel((node as PdfString).GetText()));
                }
                else if (node is PdfDictionary2)
                {
                    items.Add(new OptionalContentGroupLayer(Layer.FromDictionary(node as PdfDictionary2)));
                }
                else if (node is PdfArray)
                {
                    items.Add(new OptionalContentGroup(node as PdfArray));
                }

                index++;
            }
        }

        /// <summary>
        /// Gets the item with specified index.
        /// </summary>
        /// <param name="index">Index of item.</param>
        /// <returns><see cref="T:OptionalContentGroupItem"/> object.</returns>
        public OptionalContentGroupItem this[int index]
        {
            get
            {
                return items[index];
            }
        }

        /// <summary>
        /// Adds item to the end of collection.
        /// </summary>
        /// <param name="item">New item.</param>
        /// <exception cref="T:System.ArgumentNullException">
        ///			The value of 'item' cannot be null.
        /// </exception>
        public void Add(OptionalContentGroupItem item)
        {
            if (item == null)
            {
                throw new ArgumentNullException();
            }

            items.Add(item);
            array.Add(item.GetPdfObject());
        }

        /// <summary>
        /// Inserts item at specified index.
        /// </summary>
        /// <param name="index">Index</param>
        /// <param name="item">New item.</param>
        /// <exception cref="T:System.ArgumentNullException">
        ///			The value of 'item' cannot be null.
        /// </exception>
        /// <exception cref="T:System.IndexOutOfRangeException">
        ///			index is less than zero or greater than number of items in the collection.
        ///		</exception>
        public void Insert(int index, OptionalContentGroupItem item)
        {
            if (item == null)
            {
                throw new ArgumentNullException();
            }

            if (index < 0 || index > Count)
            {
                throw new IndexOutOfRangeException();
            }

            items.Insert(index, item);
            array.Insert(index, item.GetPdfObject());
        }

        /// <summary>
        /// Removes item with specified index.
        /// </summary>
        /// <param name="index">Index.</param>
        /// <exception cref="T:System.IndexOutOfRangeException">Index should not be negative and should be smaller then Count.</exception>
        public void Remove(int index)
        {
            if (index < 0 || index >= Count)
            {
                throw new IndexOutOfRangeException();
            }

            items.RemoveAt(index);
            array.RemoveAt(index);
        }

        /// <summary>
        /// Clears the collection, removes all items from it.
        /// </summary>
        public void Clear()
        {
            array.Clear();
            items.Clear();
        }

        internal override IChainNode GetPdfObject()
        {
            return array;
        }
    }
}
