/*
 * Keeps a list of wrapped form nodes in step with one entry of a parent dictionary, which holds
 * either a single dictionary or an array of them. Adding turns a single dictionary into an array,
 * and removing the last item or clearing deletes the entry.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;

internal class ItemCollection : IEnumerable<FormNode>
{
    private readonly List<FormNode> _items;
    private readonly PdfDictionary _parent;
    private readonly string _key;
    private readonly PdfDocument2 _document;

    public FormNode this[int index]
    {
        get { return _items[index]; }
    }

    public int Count
    {
        get { return _items.Count; }
    }

    internal ItemCollection(PdfObject source, PdfDocument2 document, PdfDictionary parent, string key)
    {
        _items = new List<FormNode>();
        _document = document;
        _parent = parent;
        _key = key;

        if (source == null)
            return;

        // A dictionary gives one item and an array gives one per element; any other object leaves
        // the collection empty.
        if (source is PdfDictionary)
        {
            _items.Add(FormNode.Create(source as PdfDictionary, document));
        }
        else if (source is PdfArray)
        {
            PdfArray array = source as PdfArray;
            for (int i = 0; i < array.Count; i++)
                _items.Add(FormNode.Create(array[i] as PdfDictionary, document));
        }
    }

    public void Add(FormNode action)
    {
        if (action == null)
            throw new ArgumentNullException();

        // A lone dictionary is replaced by a new array and then re-added as its first element, so
        // index 0 still matches _items[0].
        PdfObject existing = _parent[_key];
        if (existing == null || existing is PdfDictionary)
            _parent.Set(_key, new PdfArray());

        PdfArray array = _parent[_key] as PdfArray;
        if (existing is PdfDictionary)
            array.Add(existing);

        // The copy made for this document is what gets stored, not the argument.
        FormNode copy = action.CopyFor(_document);
        _items.Add(copy);
        array.Add(copy.GetDictionary());
    }

    public void RemoveAt(int index)
    {
        if (index < 0 || index >= Count)
            throw new IndexOutOfRangeException();

        _items.RemoveAt(index);

        // The key is removed rather than left holding an empty array.
        if (_items.Count == 0)
        {
            _parent.Remove(_key);
            return;
        }

        // List and array positions match, so the same index removes the corresponding entry.
        PdfArray array = _parent[_key] as PdfArray;
        array.RemoveAt(index);
    }

    public void Clear()
    {
        _items.Clear();
        _parent.Remove(_key);
    }

    [ComVisible(false)]
    public IEnumerator<FormNode> GetEnumerator()
    {
        return _items.GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }
}
