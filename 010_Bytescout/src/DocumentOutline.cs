/*
 * Wraps raw PDF dictionaries and arrays with typed accessors, and searches a tree of dictionaries
 * for a key. ResolverBase starts at a root dictionary and walks down through child arrays. At each
 * level it picks a child by that child's limits array, then asks the subclass to find the key in a
 * leaf's names array; a visited list stops cycles. NodeWrapper and DocumentWrapper expose string
 * properties over dictionary entries. They build their collection wrappers lazily on first read
 * and insert an empty array or dictionary when the entry is absent, so merely reading a property
 * can change the stored data.
 */
using System.Collections.Generic;

internal abstract class ResolverBase
{
    /// <summary>
    /// Root dictionary searched by Resolve; left null by the parameterless constructor, in which
    /// case Resolve returns null.
    /// </summary>
    protected PdfDictionary store;
    /// <summary>
    /// Key of the array that holds a leaf's key/value entries; set by the subclass constructor and
    /// read by ResolveInStore.
    /// </summary>
    protected string namesKey;

    /// <summary>
    /// Decides whether a child's limits array covers the key, which selects the branch to descend
    /// into.
    /// </summary>
    protected abstract bool IsMatch(PdfArray limits, object key);

    /// <summary>
    /// Looks the key up in a leaf's names array; null means the key was not found.
    /// </summary>
    protected abstract PdfObject ResolveTarget(PdfArray names, object key);

    internal ResolverBase()
    {
    }

    internal ResolverBase(PdfDictionary dictionary) => this.store = dictionary;

    internal PdfDictionary GetStore() => this.store;

    internal void Commit() => this.store.amuc();

    internal PdfObject Resolve(object key) => this.ResolveInStore(this.store, key);

    /// <summary>
    /// Each of these entry points starts a fresh visited list, so cycle tracking spans one lookup
    /// only.
    /// </summary>
    protected PdfObject ResolveInStore(PdfDictionary node, object key) => this.ResolveInStore(node, key, new List<PdfDictionary>());

    protected PdfObject ResolveInChildren(PdfArray kids, object key) => this.ResolveInChildren(kids, key, new List<PdfDictionary>());

    private PdfObject ResolveInStore(PdfDictionary node, object key, List<PdfDictionary> visited)
    {
        if (node == null)
            return null;
        // Nodes are matched by reference, not by value; a dictionary that points back to an
        // ancestor would otherwise recurse without end.
        if (visited.Exists(n => ReferenceEquals(n, node)))
            return null;
        visited.Add(node);
        // A node that holds a names array is treated as a leaf, and any child array it also has is
        // never examined.
        if (node[this.namesKey] is PdfArray names)
            return this.ResolveTarget(names, key);
        if (node[StringDecryptor.DecryptString("", 63228)] is PdfArray kids)
            return this.ResolveInChildren(kids, key, visited);
        return null;
    }

    private PdfObject ResolveInChildren(PdfArray kids, object key, List<PdfDictionary> visited)
    {
        // Children that are not dictionaries, or that carry no limits array, are skipped.
        for (int index = 0; index < kids.atya; ++index)
        {
            if (kids[index] is PdfDictionary child)
            {
                if (child[StringDecryptor.DecryptString("", 59393)] is PdfArray limits && this.IsMatch(limits, key))
                    return this.ResolveInStore(child, key, visited);
            }
        }
        return null;
    }
}
internal class NodeWrapper
{
    private readonly PdfDictionary dictionary;
    private LayerCollection primary;
    private LayerCollection secondary;
    private NodeList tertiary;

    /// <summary>
    /// Reading gives an empty string when the entry is missing or not a PdfString; setting null or
    /// empty removes the entry rather than storing an empty string.
    /// </summary>
    public string Name
    {
        get => !(this.dictionary[StringDecryptor.DecryptString("", 57516)] is PdfString text) ? "" : text.DecodeText();
        set
        {
            if (string.IsNullOrEmpty(value))
                this.dictionary.Remove(StringDecryptor.DecryptString("", 61576));
            else
                this.dictionary.Set(StringDecryptor.DecryptString("", 61576), new PdfString(value, false));
        }
    }

    public string Title
    {
        get => !(this.dictionary[StringDecryptor.DecryptString("", 61774)] is PdfString text) ? "" : text.DecodeText();
        set
        {
            if (string.IsNullOrEmpty(value))
                this.dictionary.Remove(StringDecryptor.DecryptString("", 59732));
            else
                this.dictionary.Set(StringDecryptor.DecryptString("", 59732), new PdfString(value, false));
        }
    }

    public csn Details
    {
        // The getter hands PdfEnumMapper null when the entry is absent or not a PdfName.
        get => PdfEnumMapper.NameToTextJustification(this.dictionary[StringDecryptor.DecryptString("", 62727)] as PdfName);
        set => this.dictionary.Set(StringDecryptor.DecryptString("", 59844), PdfEnumMapper.TextJustificationToName(value));
    }

    /// <summary>
    /// Built on first read and cached, so later reads return the same LayerCollection over the same
    /// array.
    /// </summary>
    public LayerCollection Primary
    {
        get
        {
            if (this.primary == null)
                this.LoadPrimary();
            return this.primary;
        }
    }

    public LayerCollection Secondary
    {
        get
        {
            if (this.secondary == null)
                this.LoadSecondary();
            return this.secondary;
        }
    }

    public NodeList Tertiary
    {
        get
        {
            if (this.tertiary == null)
                this.LoadTertiary();
            return this.tertiary;
        }
    }

    internal NodeWrapper()
    {
    }

    internal NodeWrapper(PdfDictionary dictionary) => this.dictionary = dictionary;

    internal PdfDictionary GetStore() => this.dictionary;

    /// <summary>
    /// A missing or non-array entry is replaced by a new empty array before wrapping, so edits
    /// through the collection land in this dictionary.
    /// </summary>
    private void LoadPrimary()
    {
        PdfArray array = this.dictionary[StringDecryptor.DecryptString("", 61862)] as PdfArray;
        if (array == null)
        {
            array = new PdfArray();
            this.dictionary.Set(StringDecryptor.DecryptString("", 61862), array);
        }
        this.primary = new LayerCollection(array);
    }

    private void LoadSecondary()
    {
        PdfArray array = this.dictionary[StringDecryptor.DecryptString("", 60564)] as PdfArray;
        if (array == null)
        {
            array = new PdfArray();
            this.dictionary.Set(StringDecryptor.DecryptString("", 60564), array);
        }
        this.secondary = new LayerCollection(array);
    }

    private void LoadTertiary()
    {
        PdfArray array = this.dictionary[StringDecryptor.DecryptString("", 58797)] as PdfArray;
        if (array == null)
        {
            array = new PdfArray();
            this.dictionary.Set(StringDecryptor.DecryptString("", 58797), array);
        }
        this.tertiary = new NodeList(array);
    }
}
/// <summary>
/// Applies the same lazy pattern at the outer level: one layer collection and one nested
/// NodeWrapper.
/// </summary>
internal class DocumentWrapper
{
    private readonly PdfDictionary dictionary;
    private LayerCollection primary;
    private NodeWrapper secondary;

    public LayerCollection Primary
    {
        get
        {
            if (this.primary == null)
                this.LoadPrimary();
            return this.primary;
        }
    }

    public NodeWrapper Secondary
    {
        get
        {
            if (this.secondary == null)
                this.LoadSecondary();
            return this.secondary;
        }
    }

    /// <summary>
    /// The parameterless form owns a new empty dictionary, so every entry is created on first
    /// access.
    /// </summary>
    internal DocumentWrapper() => this.dictionary = new PdfDictionary();

    internal DocumentWrapper(PdfDictionary dictionary) => this.dictionary = dictionary;

    internal PdfDictionary GetStore() => this.dictionary;

    private void LoadSecondary()
    {
        // A missing or non-dictionary entry is replaced by a new dictionary, so edits through
        // Secondary persist in this store.
        PdfDictionary child = this.dictionary[StringDecryptor.DecryptString("", 61206)] as PdfDictionary;
        if (child == null)
        {
            child = new PdfDictionary();
            this.dictionary.Set(StringDecryptor.DecryptString("", 61206), child);
        }
        this.secondary = new NodeWrapper(child);
    }

    private void LoadPrimary()
    {
        PdfArray array = this.dictionary[StringDecryptor.DecryptString("", 61201)] as PdfArray;
        if (array == null)
        {
            array = new PdfArray();
            this.dictionary.Set(StringDecryptor.DecryptString("", 61201), array);
        }
        this.primary = new LayerCollection(array);
    }
}
