/*
 * Presents one entry of a PDF dictionary as a list of actions, where the entry may be a single
 * action dictionary or an array of them. The constructor wraps whatever it finds, and Add, Remove
 * and Clear change both the in-memory list and the underlying dictionary entry. Indexes in the
 * list and the PDF array are kept equal, so Remove can drop the same position from both.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Bytescout.PDF
{
    internal class ActionCollection : IEnumerable<Action>
    {
        private readonly List<Action> _actions = new List<Action>();
        private readonly PDFDictionary _parent;
        private readonly string _key;
        private readonly IDocumentEssential _owner;

        public Action this[int index]
        {
            get { return _actions[index]; }
        }

        public int Count
        {
            get { return _actions.Count; }
        }

        internal ActionCollection(IPDFObject obj, IDocumentEssential owner, PDFDictionary parent, string key)
        {
            _owner = owner;
            _parent = parent;
            _key = key;
            // A missing entry gives an empty collection; the parent and key are still kept so that
            // a later Add can create the entry.
            if (obj == null)
            {
                return;
            }
            if (obj is PDFDictionary)
            {
                _actions.Add(Action.Create(obj as PDFDictionary, owner));
            }
            else if (obj is PDFArray)
            {
                PDFArray arr = obj as PDFArray;
                for (int i = 0; i < arr.Count; i++)
                {
                    // Each array element is cast to a dictionary; an element of another type is
                    // passed to Action.Create as null.
                    _actions.Add(Action.Create(arr[i] as PDFDictionary, owner));
                }
            }
        }

        public void Add(Action action)
        {
            if (action == null)
            {
                throw new ArgumentNullException();
            }

            IPDFObject obj = _parent[_key];
            if (obj == null || obj is PDFDictionary)
            {
                // A missing entry or a single dictionary is replaced by an array, and any existing
                // dictionary is moved into it at index 0, so it keeps the same index as in the
                // list.
                _parent.AddItem(_key, new PDFArray());
            }
            PDFArray arr = _parent[_key] as PDFArray;
            if (obj is PDFDictionary)
            {
                arr.AddItem(obj);
            }
            // A clone bound to this collection's owner is stored, not the caller's object, so
            // later changes to the caller's action do not reach the document.
            Action c = action.Clone(_owner);
            _actions.Add(c);
            arr.AddItem(c.GetDictionary());
        }

        public void Remove(int index)
        {
            if (index < 0 || index >= Count)
            {
                throw new IndexOutOfRangeException();
            }

            _actions.RemoveAt(index);
            // When the last action is removed, the whole key is deleted rather than leaving an
            // empty array.
            if (_actions.Count == 0)
            {
                _parent.RemoveItem(_key);
                return;
            }
            PDFArray arr = _parent[_key] as PDFArray;
            arr.RemoveItem(index);
        }

        public void Clear()
        {
            _actions.Clear();
            _parent.RemoveItem(_key);
        }

        [ComVisible(false)]
        public IEnumerator<Action> GetEnumerator()
        {
            return _actions.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
