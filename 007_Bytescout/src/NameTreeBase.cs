/// <summary>
/// Searches a name tree stored in PDF dictionaries for a key, with subclasses supplying the
/// leaf-array entry name in searchKey, the range test and the leaf search. Lookup starts at the
/// root dictionary: a node holding a searchKey array is searched directly, otherwise its Kids are
/// scanned in order and the search recurses into the first kid whose Limits accept the key. A null
/// root, missing arrays or no matching kid yield null. Flush empties the root dictionary.
/// </summary>
internal abstract class NameTreeBase
{
    protected PdfDictionary2 dictionary;

    protected string searchKey;

    internal NameTreeBase()
    {
    }

    internal NameTreeBase(PdfDictionary2 dictionary)
    {
        this.dictionary = dictionary;
    }

    internal PdfDictionary2 GetDictionary()
    {
        return dictionary;
    }

    internal void Flush()
    {
        dictionary.Clear();
    }

    internal IChainNode Lookup(object key)
    {
        return LookupNode(dictionary, key);
    }

    protected IChainNode LookupNode(PdfDictionary2 node, object key)
    {
        if (node == null)
        {
            return null;
        }

        PdfArray values = node[searchKey] as PdfArray;
        if (values != null)
        {
            return FindValue(values, key);
        }

        PdfArray kids = node["Kids"] as PdfArray;
        if (kids != null)
        {
            return LookupKids(kids, key);
        }

        return null;
    }

    protected IChainNode LookupKids(PdfArray kids, object key)
    {
        int index = 0;
        while (index < kids.Count)
        {
            PdfDictionary2 kid = kids[index] as PdfDictionary2;
            if (kid != null)
            {
                PdfArray limits = kid["Limits"] as PdfArray;
                if (limits != null && IsWithinLimits(limits, key))
                {
                    return LookupNode(kid, key);
                }
            }

            index++;
        }

        return null;
    }

    protected abstract bool IsWithinLimits(PdfArray limits, object key);

    protected abstract IChainNode FindValue(PdfArray names, object key);
}
