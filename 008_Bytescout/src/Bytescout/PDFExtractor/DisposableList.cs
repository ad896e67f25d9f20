using System;
using System.Collections.Generic;

namespace Bytescout.PDFExtractor
{
    internal class DisposableList<T>: List<T> where T: IDisposable
    {
        private int currentIndex = -1;
        private bool ownsItems = false;

        public int CurrentIndex
        {
            get => this.currentIndex;

            private set => this.currentIndex = value;
        }

        public bool OwnsItems
        {
            get => this.ownsItems;

            set => this.ownsItems = value;
        }

        public DisposableList(IEnumerable<T> input): this(input, ownsItems: false)
        {
        }

        /// <param name="ownsItems">
        /// true if the previously accessed item is disposed when another index is accessed.
        /// </param>
        public DisposableList(IEnumerable<T> input, bool ownsItems)
        {
            this.OwnsItems = ownsItems;
            this.AddRange(input);
        }

        public new T this[int index]
        {
            get
            {
                if (this.OwnsItems)
                {
                    if (this.CurrentIndex != -1 && this.CurrentIndex != index)
                    {
                        this.DisposeAt(this.CurrentIndex);
                    }
                }

                if (this.CurrentIndex != index)
                {
                    this.CurrentIndex = index;
                }

                return base[index];
            }

            set => base[index] = value;
        }

        public void DisposeAt(int index)
        {
            if (this[index] == null)
            {
                throw new Exception("null must be perfomed on KDFile");
            }

            if (this[index] != null)
            {
                this[index].Dispose();
                this[index] = default(T);
            }
        }

        public void DisposeAll()
        {
            foreach (T item in this)
            {
                if (item == null)
                {
                    continue;
                }

                item.Dispose();
            }

            this.Clear();
        }
    }
}
