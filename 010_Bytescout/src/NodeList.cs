/*
 * Keeps a list of NodeItem objects in step with a backing PdfArray. Construction builds items from
 * the array's elements, and each edit applies to both the item list and the array so their order
 * matches.
 */
using System;
using System.Collections.Generic;

internal class NodeList : NodeItem
{
    private readonly PdfArray array;
    private readonly List<NodeItem> items;

    public int Count => this.items.Count;

    public override csm Type => csm.yas;

    public NodeList()
    {
        this.array = new PdfArray();
        this.items = new List<NodeItem>();
    }

    internal NodeList(PdfArray array)
    {
        this.array = array;
        this.items = new List<NodeItem>();
        // Strings become TextNode3, dictionaries ReferenceNode2 and nested arrays recursive
        // NodeLists; other element types get no item. A string item holds a new PdfString built
        // from the decoded text, not the array element itself.
        for (int index = 0; index < array.atya; ++index)
        {
            PdfObject element = array[index];
            if (element is PdfString)
                this.items.Add(new TextNode3((element as PdfString).DecodeText()));
            else if (element is PdfDictionary)
                this.items.Add(new ReferenceNode2(Layer.Wrap(element as PdfDictionary)));
            else if (element is PdfArray)
                this.items.Add(new NodeList(element as PdfArray));
        }
    }

    public NodeItem this[int index] => this.items[index];

    public void Add(NodeItem item)
    {
        if (item == null)
            throw new ArgumentNullException();
        this.items.Add(item);
        this.array.Add(item.GetNode());
    }

    public void InsertAt(int index, NodeItem item)
    {
        if (item == null)
            throw new ArgumentNullException();
        // An index equal to Count is allowed and appends at the end.
        if (index < 0 || index > this.Count)
            throw new IndexOutOfRangeException();
        this.items.Insert(index, item);
        this.array.amtl(index, item.GetNode());
    }

    public void RemoveAt(int index)
    {
        if (index < 0 || index >= this.Count)
            throw new IndexOutOfRangeException();
        this.items.RemoveAt(index);
        this.array.amtk(index);
    }

    public void Clear()
    {
        // The array and the item list are both emptied so they stay aligned.
        this.array.amtm();
        this.items.Clear();
    }

    internal override PdfObject GetNode() => this.array;
}
