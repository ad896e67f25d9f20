using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace Bytescout.PDF
{
    /// <summary>
    /// Actions collection.
    /// </summary>
    ///
    [DebuggerDisplay("Count = {Count}")]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    public class ActionCollection : IEnumerable<Action>
    {

        private readonly List<Action> actions;

        private readonly PdfDictionary2 ownerDictionary;

        private readonly string key;

        private readonly IDocumentAccessor document;

        /// <summary>
        /// Gets an action from the specified index.
        /// </summary>
        ///
        /// <param name="index">
        /// Index.
        /// </param>
        public Bytescout.PDF.Action this[int index]
        {
            get
            {
                return this.actions[index];
            }
        }

        /// <summary>
        /// Gets a number of actions in the collection.
        /// </summary>
        ///
        public int Count
        {
            get
            {
                return this.actions.Count;
            }
        }

        internal ActionCollection(IChainNode source, IDocumentAccessor document, PdfDictionary2 ownerDictionary, string key)
        {
            this.actions = new System.Collections.Generic.List<Bytescout.PDF.Action>();
            this.document = document;
            this.ownerDictionary = ownerDictionary;
            this.key = key;
            if (source == null) return;
            if (source is PdfDictionary2)
            {
                this.actions.Add(Bytescout.PDF.Action.Create((source as PdfDictionary2), document));
            }
            else if (source is PdfArray)
            {
                PdfArray array = (source as PdfArray);

                int index;
                for (index = 0; index < array.Count; index++)
                {
                    this.actions.Add(Bytescout.PDF.Action.Create((array[index] as PdfDictionary2), document));
                }
            }
        }

        /// <summary>
        /// Adds an action.
        /// </summary>
        ///
        /// <param name="action">
        /// Action that must be added.
        /// </param>
        ///
        /// <exception cref="System.ArgumentNullException">
        /// Thrown when one or more required arguments are null.
        /// </exception>
        public void Add(Bytescout.PDF.Action action)
        {
            if (action == null)
            {
                throw new System.ArgumentNullException();
            }

            IChainNode existing;
            existing = this.ownerDictionary[this.key];

            if (existing == null || existing is PdfDictionary2)
            {
                this.ownerDictionary.Set(this.key, new PdfArray());
            }

            PdfArray array;
            array = (this.ownerDictionary[this.key] as PdfArray);

            if (existing is PdfDictionary2)
            {
                array.Add(existing);
            }

            Bytescout.PDF.Action copy;
            copy = action.CloneFor(this.document);
            this.actions.Add(copy);

            array.Add(copy.GetDictionary());
        }

        /// <summary>
        /// Removes a specific action form the collection.
        /// </summary>
        ///
        /// <param name="index">
        /// Index.
        /// </param>
        ///
        /// <exception cref="System.IndexOutOfRangeException">
        /// Thrown when the index that is out of range.
        /// </exception>
        public void Remove(int index)
        {
            if (index < 0 || index >= this.Count)
            {
                throw new System.IndexOutOfRangeException();
            }

            this.actions.RemoveAt(index);

            if (this.actions.Count == 0)
            {
                this.ownerDictionary.Remove(this.key);
                return;
            }

            PdfArray array;
            array = (this.ownerDictionary[this.key] as PdfArray);
            array.RemoveAt(index);
        }

        /// <summary>
        /// Removes all the actions from the collection.
        /// </summary>
        ///
        public void Clear()
        {
            this.actions.Clear();
            this.ownerDictionary.Remove(this.key);
        }

        /// <summary>
        /// Gets an enumerator.
        /// </summary>
        ///
        /// <returns>
        /// An enumerator that allows foreach to be used to process the actions in
        /// this collection.
        /// </returns>
        [ComVisible(false)]
        public System.Collections.Generic.IEnumerator<Bytescout.PDF.Action> GetEnumerator()
        {
            return this.actions.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }
    }
}
