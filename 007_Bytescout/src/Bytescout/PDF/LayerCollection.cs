using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace Bytescout.PDF
{
    /// <summary>
    /// Collection of <see cref="T:Layer"/> objects.
    /// </summary>
    /// <example>
    /// <code title="Example">
    /// // Specify content layers
    /// Layer layer1 = new Layer("Layer 1");
    /// Layer layer2 = new Layer("Layer 2");
    /// 
    /// // Add layers to the document
    /// document.OptionalContents.Layers.Add(layer1);
    /// document.OptionalContents.Layers.Add(layer2);
    /// 
    /// // Specify document optional content layers visibility
    /// document.OptionalContents.Configuration.ON.Add(layer1);
    /// document.OptionalContents.Configuration.OFF.Add(layer2);
    /// </code>
    /// </example>
    [DebuggerDisplay("Count = {Count}")]
    [ClassInterface(ClassInterfaceType.AutoDual)]
	public class LayerCollection : IEnumerable<Layer>
	{
        private readonly List<Layer> items;

        private readonly PdfArray array;

        /// <summary>
        /// Gets the number of layer objects actually contained in the collection.
        /// </summary>
        public int Count
        {
            get
            {
                return items.Count;
            }
        }

        /// <summary>
        /// Get layer by index
        /// </summary>
        /// <param name="index">Index (starting with zero) of the layer to get.</param>
        /// <returns>Layer with specified index</returns>
        public Layer this[int index]
        {
            get
            {
                return items[index];
            }
        }

        internal LayerCollection(PdfArray array)
        {
            items = new List<Layer>();
            this.array = array;
            int index = 0;
            while (index < this.array.Count)
            {
                PdfDictionary2 layerDictionary = this.array[index] as PdfDictionary2;
                if (layerDictionary != null)
                {
                    items.Add(Layer.FromDictionary(layerDictionary));
                }

                index++;
            }
        }

        /// <summary>
        /// Adds the specified layer to the end of the collection
        /// </summary>
        /// <param name="layer">Layer object to add.</param>
        /// <exception cref="T:System.NullReferenceException">layer is null.</exception>
        public void Add(Layer layer)
        {
            if (layer == null)
            {
                throw new NullReferenceException();
            }

            items.Add(layer);
            array.Add(layer.GetDictionary());
        }

        /// <summary>
        /// Inserts a layer into the collection at the specified index.
        /// </summary>
        /// <param name="index">The index at which layer should be inserted.</param>
        /// <param name="layer">Layer object to insert.</param>
        /// <exception cref="T:System.ArgumentNullException">layer is null.</exception>
        /// <exception cref="T:System.IndexOutOfRangeException">index is less than zero.-or-index is greater than the number of layers in the collection.</exception>
        public void Insert(int index, Layer layer)
        {
            if (layer == null)
            {
                throw new ArgumentNullException("layer");
            }

            if (index < 0 || index > Count)
            {
                throw new IndexOutOfRangeException();
            }

            items.Insert(index, layer);
            array.Insert(index, layer.GetDictionary());
        }

        /// <summary>
        /// Removes the layer at the specified index from the collection
        /// </summary>
        /// <param name="index">Specifies index of the item to remove.</param>
        /// <exception cref="T:System.IndexOutOfRangeException">index is less than zero.-or-index is equal to or greater than total number of layers.</exception>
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
        /// Remove all layers.
        /// </summary>
        public void Clear()
        {
            items.Clear();
            array.Clear();
        }

        /// <summary>
        /// Returns an enumerator that iterates through the LayerCollection.
        /// </summary>
        /// <returns>An enumerator that iterates through the LayerCollection.</returns>
        [ComVisible(false)]
        public IEnumerator<Layer> GetEnumerator()
        {
            return items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
