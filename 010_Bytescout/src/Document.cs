/*
 * Models a PDF document catalog on top of a backing dictionary. Most sub-objects are built lazily
 * on first access: each loader either wraps an existing entry or creates a new object and writes
 * its dictionary back under the same key, so reading a property can change the document. Action
 * properties go through SetAction and StoreAction, which keep a cached field and a nested actions
 * dictionary in step. EmbeddedFile, EmbeddedFileCollection and ResourceSet expose attached files,
 * with the collection keeping a sorted map and a flat name/value array aligned.
 */
using System;
#pragma warning disable 1591

internal class Document
{
    /// <summary>
    /// Backing dictionary that every property reads and writes; it is assigned once in a
    /// constructor and never replaced.
    /// </summary>
    private readonly PdfDictionary dictionary;
    private readonly DocumentContext context;
    /// <summary>
    /// Only the IsDirty setter changes this flag; none of the loaders or setters here touch it.
    /// </summary>
    private bool isDirty;
    private ResourceSet resources;
    private PageList pages;
    private AnnotationSettings annotationSettings;
    private PageLabelCollection pageLabels;
    private OutlineCollection outlineCollection;
    private DocumentCatalog documentRoot;
    private DocumentWrapper documentInfo;
    private FormNode contents;
    private TextNode2 openAction;
    private TextNode2 additionalActions;
    private TextNode2 namedActions;
    private TextNode2 actionSet;
    private TextNode2 actionMap;
    /// <summary>
    /// The first read may add a new pages entry to the dictionary when none exists, so even a
    /// read-only caller can modify the document.
    /// </summary>
    public PageList Pages { get { if (pages == null) LoadPages(); return pages; } }
    public bool IsDirty { get { return isDirty; } set { isDirty = value; } }
    /// <summary>
    /// If the entry is missing or is not a dictionary, an empty wrapper is created and its store is
    /// written under the same key, replacing any non-dictionary value.
    /// </summary>
    public DocumentWrapper DocumentInfo { get { if (documentInfo == null) { var infoDictionary = dictionary[StringDecryptor.DecryptString("", 58088)] as PdfDictionary; if (infoDictionary != null) documentInfo = new DocumentWrapper(infoDictionary); else { documentInfo = new DocumentWrapper(); dictionary.Set(StringDecryptor.DecryptString("", 58088), documentInfo.GetStore()); } } return documentInfo; } }
    public AnnotationSettings Outlines { get { if (annotationSettings == null) LoadAnnotationSettings(); return annotationSettings; } }
    public OutlineCollection FormFields { get { if (outlineCollection == null) LoadOutlineCollection(); return outlineCollection; } }
    internal PageLabelCollection Viewer { get { if (pageLabels == null) LoadPageLabels(); return pageLabels; } }
    /// <summary>
    /// A missing or non-name value reaches NameToDirection as null, because the 'as' cast yields
    /// null.
    /// </summary>
    public PenCap Author { get { return PdfEnumMapper.NameToDirection(dictionary[StringDecryptor.DecryptString("", 59791)] as PdfName); } set { dictionary.Set(StringDecryptor.DecryptString("", 59481), PdfEnumMapper.DirectionToName(value)); } }
    public ColorSpace2 Keywords { get { return PdfEnumMapper.NameToLayoutMode(dictionary[StringDecryptor.DecryptString("", 59557)] as PdfName); } set { dictionary.Set(StringDecryptor.DecryptString("", 58948), PdfEnumMapper.LayoutModeToName(value)); } }
    /// <summary>
    /// The setter stores a copy made with CopyFor for this document's context, so the caller's node
    /// stays detached; null removes the entry and clears the cache.
    /// </summary>
    public FormNode Contents { get { if (contents == null) LoadContents(); return contents; } set { if (value == null) { dictionary.Remove(StringDecryptor.DecryptString("", 62101)); contents = null; } else dictionary.Set(StringDecryptor.DecryptString("", 62101), (contents = value.CopyFor(context)).GetDictionary()); } }
    /// <summary>
    /// The getter retries the lookup on every read while nothing is stored, because a failed load
    /// leaves the cached field null.
    /// </summary>
    public TextNode2 OpenAction { get { if (openAction == null) LoadAction(StringDecryptor.DecryptString("", 58188)); return openAction; } set { SetAction(value, StringDecryptor.DecryptString("", 62416)); } }
    public TextNode2 AdditionalActions { get { if (additionalActions == null) LoadAction(StringDecryptor.DecryptString("", 60415)); return additionalActions; } set { SetAction(value, StringDecryptor.DecryptString("", 63212)); } }
    public TextNode2 NamedActions { get { if (namedActions == null) LoadAction(StringDecryptor.DecryptString("", 60180)); return namedActions; } set { SetAction(value, StringDecryptor.DecryptString("", 62832)); } }
    public TextNode2 ActionSet { get { if (actionSet == null) LoadAction(StringDecryptor.DecryptString("", 59097)); return actionSet; } set { SetAction(value, StringDecryptor.DecryptString("", 61323)); } }
    public TextNode2 ActionMap { get { if (actionMap == null) LoadAction(StringDecryptor.DecryptString("", 62094)); return actionMap; } set { SetAction(value, StringDecryptor.DecryptString("", 59490)); } }
    internal ResourceSet Resources { get { if (resources == null) LoadResources(); return resources; } }
    internal DocumentCatalog DocumentRoot { get { if (documentRoot == null) LoadDocumentRoot(); return documentRoot; } }
    /// <summary>
    /// Scans the array stored under one catalog key and returns the first stream found in a
    /// qualifying item. An item qualifies when it is a dictionary, its type entry's text matches a
    /// fixed string and it has a nested entry. The out array is taken from each qualifying item
    /// before its stream is checked, so it can be set even when the method returns null.
    /// </summary>
    internal PdfStream FindPage(out PdfArray array)
    {
        array = null;
        if (DocumentRoot == null)
            return null;
        // The DocumentRoot getter above has already filled documentRoot, so the field can be used
        // directly.
        PdfDictionary rootDictionary = documentRoot.afeu();
        PdfArray items = rootDictionary[StringDecryptor.DecryptString("", 59725)] as PdfArray;
        if (items == null)
            return null;
        for (int index = 0; index < items.atya; index++)
        {
            PdfDictionary item = items[index] as PdfDictionary;
            if (item == null || item[StringDecryptor.DecryptString("", 61093)] == null || item[StringDecryptor.DecryptString("", 61093)].ToString() != StringDecryptor.DecryptString("", 62544) || item[StringDecryptor.DecryptString("", 62008)] == null)
                continue;
            if (item[StringDecryptor.DecryptString("", 62901)] != null)
                array = item[StringDecryptor.DecryptString("", 62901)] as PdfArray;
            PdfDictionary entry = item[StringDecryptor.DecryptString("", 62008)] as PdfDictionary;
            // The value is looked up again after the 'is' test, and only a PdfStream is returned;
            // any other type moves on to the next item.
            if (entry != null && entry[StringDecryptor.DecryptString("", 57582)] != null && entry[StringDecryptor.DecryptString("", 57582)] is PdfStream)
                return entry[StringDecryptor.DecryptString("", 57582)] as PdfStream;
        }
        return null;
    }
    /// <summary>
    /// The context is built last because DocumentContext receives this instance, and the dictionary
    /// must already exist with its one name entry.
    /// </summary>
    internal Document()
    {
        dictionary = new PdfDictionary();
        dictionary.Set(StringDecryptor.DecryptString("", 58209), new PdfName(StringDecryptor.DecryptString("", 59134)));
        context = new DocumentContext(this);
    }
    /// <summary>
    /// The source dictionary is adopted, not copied, so every later change is made in the caller's
    /// dictionary.
    /// </summary>
    internal Document(PdfDictionary source)
    {
        if (source == null)
            throw new CorruptDocumentException();
        dictionary = source;
        context = new DocumentContext(this);
    }
    internal PdfDictionary GetRoot()
    {
        return dictionary;
    }
    /// <summary>
    /// Does nothing until the page labels have been loaded through Viewer; it never triggers that
    /// load.
    /// </summary>
    internal void SetPageMode(int index)
    {
        if (pageLabels == null)
            return;
        pageLabels.EnsureLabel(index);
    }
    private void LoadPages()
    {
        PdfDictionary pagesDictionary = dictionary[StringDecryptor.DecryptString("", 59894)] as PdfDictionary;
        // The context is cast to PdfDocument2, so a context of another type throws
        // InvalidCastException.
        if (pagesDictionary != null) pages = new PageList(pagesDictionary, (PdfDocument2)context); else { pages = new PageList((PdfDocument2)context); dictionary.Set(StringDecryptor.DecryptString("", 59894), pages.afnr()); }
    }
    private void LoadAnnotationSettings()
    {
        PdfDictionary settingsDictionary = dictionary[StringDecryptor.DecryptString("", 58903)] as PdfDictionary;
        if (settingsDictionary != null) annotationSettings = new AnnotationSettings(settingsDictionary); else { annotationSettings = new AnnotationSettings(); dictionary.Set(StringDecryptor.DecryptString("", 58903), annotationSettings.GetDictionary()); }
    }
    private void LoadOutlineCollection()
    {
        PdfDictionary outlineDictionary = dictionary[StringDecryptor.DecryptString("", 58770)] as PdfDictionary;
        if (outlineDictionary != null)
            outlineCollection = new OutlineCollection(outlineDictionary, (PdfDocument2)context);
        else
        {
            outlineCollection = new OutlineCollection((PdfDocument2)context);
            dictionary.Set(StringDecryptor.DecryptString("", 58770), outlineCollection.GetItemStore());
        }
    }
    private void LoadPageLabels()
    {
        PdfDictionary labelDictionary = dictionary[StringDecryptor.DecryptString("", 60504)] as PdfDictionary;
        if (labelDictionary != null)
            pageLabels = new PageLabelCollection(labelDictionary);
        else
        {
            pageLabels = new PageLabelCollection();
            dictionary.Set(StringDecryptor.DecryptString("", 60504), pageLabels.GetTreeDictionary());
        }
    }
    private void LoadResources()
    {
        PdfDictionary resourceDictionary = dictionary[StringDecryptor.DecryptString("", 58320)] as PdfDictionary;
        if (resourceDictionary == null)
        {
            resources = new ResourceSet();
            dictionary.Set(StringDecryptor.DecryptString("", 58320), resources.Dictionary);
            return;
        }
        resources = new ResourceSet(resourceDictionary);
    }

    private void LoadDocumentRoot()
    {
        PdfDictionary rootDictionary = dictionary[StringDecryptor.DecryptString("", 58216)] as PdfDictionary;
        if (rootDictionary == null)
        {
            documentRoot = new DocumentCatalog();
            dictionary.Set(StringDecryptor.DecryptString("", 58216), documentRoot.afeu());
            return;
        }
        documentRoot = new DocumentCatalog(rootDictionary);
    }

    /// <summary>
    /// Leaves left and bottom unchanged when index is past the last page. RectangleF.Bottom is Y
    /// plus Height, so bounds of (10, 20, 100, 50) give left 10 and bottom 70.
    /// </summary>
    private void GetPageOrigin(int index, ref float left, ref float bottom)
    {
        if (Pages.Count <= index)
            return;
        System.Drawing.RectangleF bounds = Pages[index].atkb;
        left = bounds.Left;
        bottom = bounds.Bottom;
    }

    private void LoadContents()
    {
        // A dictionary entry is wrapped as is. An array entry is wrapped in an AppearanceNode, and
        // its dictionary then replaces the array in the catalog. Any other value leaves contents
        // null, so the next read tries again.
        switch (dictionary[StringDecryptor.DecryptString("", 58486)])
        {
            case PdfDictionary formDictionary:
                contents = FormNode.Create(formDictionary, context);
                return;
            case PdfArray appearanceArray:
                contents = new AppearanceNode(new Appearance(appearanceArray, (PdfDocument2)context)) { Owner = context };
                break;
            default:
                return;
        }
        dictionary.Set(StringDecryptor.DecryptString("", 58486), contents.GetDictionary());
    }

    /// <summary>
    /// Reads from a nested actions dictionary; when that dictionary or the keyed entry is missing,
    /// the cache stays null.
    /// </summary>
    private void LoadAction(string key)
    {
        PdfDictionary actions = dictionary[StringDecryptor.DecryptString("", 58973)] as PdfDictionary;
        if (actions == null)
            return;
        PdfDictionary actionDictionary = actions[key] as PdfDictionary;
        if (actionDictionary != null)
            StoreAction(new TextNode2(actionDictionary, (PdfDocument2)context), key);
    }

    /// <summary>
    /// Clearing removes the key and then drops the whole nested dictionary once atyd reports zero.
    /// Setting stores a CopyFor copy in both the cache and the nested dictionary, and creates that
    /// dictionary on demand.
    /// </summary>
    private void SetAction(TextNode2 value, string key)
    {
        if (value == null)
        {
            StoreAction(null, key);
            if ((dictionary[StringDecryptor.DecryptString("", 58849)] as PdfDictionary) is PdfDictionary)
            {
                (dictionary[StringDecryptor.DecryptString("", 58849)] as PdfDictionary).Remove(key);
                if ((dictionary[StringDecryptor.DecryptString("", 58849)] as PdfDictionary).atyd == 0)
                    dictionary.Remove(StringDecryptor.DecryptString("", 58849));
            }
            return;
        }
        TextNode2 copy = (TextNode2)value.CopyFor(context);
        StoreAction(copy, key);
        if ((dictionary[StringDecryptor.DecryptString("", 58849)] as PdfDictionary) == null)
            dictionary.Set(StringDecryptor.DecryptString("", 58849), new PdfDictionary());
        (dictionary[StringDecryptor.DecryptString("", 58849)] as PdfDictionary).Set(key, copy.GetDictionary());
    }

    /// <summary>
    /// Routes a value to one of the five cache fields by comparing strings; a key that matches none
    /// of them leaves every field unchanged.
    /// </summary>
    private void StoreAction(TextNode2 value, string key)
    {
        if (key == StringDecryptor.DecryptString("", 59247))
            openAction = value;
        else if (key == StringDecryptor.DecryptString("", 60073))
            additionalActions = value;
        else if (key == StringDecryptor.DecryptString("", 60802))
            namedActions = value;
        else if (key == StringDecryptor.DecryptString("", 57951))
            actionSet = value;
        else if (key == StringDecryptor.DecryptString("", 62399))
            actionMap = value;
    }
}

/// <summary>
/// Represents an embedded (attached) file.
/// </summary>
internal class EmbeddedFile
{
    private readonly PdfDictionary dictionary;
    private readonly PdfArray parent;
    private FieldSource source;
    /// <summary>
    /// Falls back to an empty string when Source is null.
    /// </summary>
    public string FileName { get { var fileSource = Source; if (fileSource != null) return fileSource.atnr; else return ""; } }
    /// <summary>
    /// Lazily wraps the same backing dictionary, so the file name and content come from one place.
    /// </summary>
    internal FieldSource Source { get { if (source == null) source = new FieldSource(dictionary); return source; } }
    /// <summary>
    /// Used when loading from an existing names array; the dictionary comes from that array.
    /// </summary>
    internal EmbeddedFile(PdfDictionary fileDictionary, PdfArray names)
    {
        parent = names;
        dictionary = fileDictionary;
    }
    public EmbeddedFile(string path)
    {
        dictionary = new FileLoader(path).ajlk();
    }
    public EmbeddedFile(System.IO.Stream stream, string name)
    {
        dictionary = new FileLoader(stream, name).ajlk();
    }

    /// <summary>
    /// FileMode.Create truncates an existing file, and the using block disposes the file stream
    /// after writing.
    /// </summary>
    public void Save(string path)
    {
        using (System.IO.FileStream fileStream = new System.IO.FileStream(path, System.IO.FileMode.Create))
            WriteContent(fileStream);
    }

    public void Save(System.IO.Stream stream)
    {
        // The caller's stream is written but not disposed or rewound.
        WriteContent(stream);
    }

    /// <summary>
    /// amuu is called before amuv is read. WriteTo copies the memory stream's whole buffer to the
    /// output. Any failure, including a missing entry or a failed cast, is rethrown as
    /// InvalidMatrixException that carries only the original message.
    /// </summary>
    private void WriteContent(System.IO.Stream output)
    {
        try
        {
            PdfStream fileStream = (PdfStream)Source.atns[StringDecryptor.DecryptString("", 57428)];
            fileStream.amuu();
            System.IO.MemoryStream content = fileStream.amuv();
            content.Position = 0;
            content.WriteTo(output);
        }
        catch (Exception e)
        {
            throw new InvalidMatrixException(e.Message);
        }
    }
}

/// <summary>
/// Represents a collection of files attached to a PDF file (portfolio).
/// </summary>
internal class EmbeddedFileCollection : System.Collections.Generic.IEnumerable<EmbeddedFile>
{
    private readonly PdfDictionary dictionary;
    private readonly ResourceSet owner;
    /// <summary>
    /// Flat array of alternating name and file-dictionary elements; its pairs must stay aligned
    /// with the files map.
    /// </summary>
    private PdfArray names = new PdfArray();
    /// <summary>
    /// Ordinal order makes the rebuilt names array list its keys sorted by code unit, as a PDF name
    /// tree expects.
    /// </summary>
    private readonly System.Collections.Generic.SortedList<string, EmbeddedFile> files = new System.Collections.Generic.SortedList<string, EmbeddedFile>(System.StringComparer.Ordinal);

    internal EmbeddedFileCollection(ResourceSet resourceSet)
    {
        owner = resourceSet;
        dictionary = new PdfDictionary();
        // The new names array is attached at once, so later Add calls show up in the stored
        // dictionary.
        dictionary.Set(StringDecryptor.DecryptString("", 61712), names);
    }
    internal EmbeddedFileCollection(PdfDictionary source, ResourceSet resourceSet)
    {
        owner = resourceSet;
        dictionary = source;
        Load();
    }

    public int Count { get => files.Count; }
    public EmbeddedFile this[string fileName] { get => files[fileName]; }
    /// <summary>
    /// Throws on a null file or on a name that is already present. After the file is added, amtm is
    /// called and every pair is appended in key order. Adding "b" and then "a" leaves the array as
    /// "a", dictionary a, "b", dictionary b.
    /// </summary>
    public void Add(EmbeddedFile embeddedFile)
    {
        if (embeddedFile == null)
            throw new System.ArgumentNullException(StringDecryptor.DecryptString("", 60262));
        string fileName = embeddedFile.FileName;
        if (files.ContainsKey(fileName))
            throw new InvalidMatrixException(StringDecryptor.DecryptString("", 59300));
        files.Add(fileName, embeddedFile);
        names.amtm();
        foreach (System.Collections.Generic.KeyValuePair<string, EmbeddedFile> entry in files)
        {
            names.Add(new PdfString(entry.Key, true));
            names.Add(entry.Value.Source.ajlk());
        }
    }
    /// <summary>
    /// Empties the names array and the map together so the two stay aligned.
    /// </summary>
    public void Reset()
    {
        names.amtm();
        files.Clear();
    }

    internal PdfDictionary GetDictionary()
    {
        return dictionary;
    }

    /// <summary>
    /// Adopts an existing names array, or installs the empty one when none is stored. Each odd
    /// index is paired with the element before it: a five-element array yields two files from
    /// indices 1 and 3, and index 4 is ignored. A repeated key makes SortedList.Add throw.
    /// </summary>
    private void Load()
    {
        PdfArray namesArray = dictionary[StringDecryptor.DecryptString("", 58331)] as PdfArray;
        if (namesArray != null)
            names = namesArray;
        else
            dictionary.Set(StringDecryptor.DecryptString("", 58331), names);
        for (int index = 0; index < names.atya; index++)
            if (index % 2 == 1)
                files.Add(names[index - 1].ToString(), new EmbeddedFile(names[index] as PdfDictionary, names));
    }

    [System.Runtime.InteropServices.ComVisible(false)]
    public System.Collections.Generic.IEnumerator<EmbeddedFile> GetEnumerator() => files.Values.GetEnumerator();
    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
}

internal class ResourceSet
{
    private readonly PdfDictionary dictionary;
    private NameResolver nameTree;
    private EmbeddedFileCollection embeddedFiles;
    internal PdfDictionary Dictionary { get => dictionary; }
    /// <summary>
    /// Unlike EmbeddedFiles, a newly created resolver is not written back into the dictionary.
    /// </summary>
    internal NameResolver NameTree { get { if (nameTree == null) LoadNameTree(); return nameTree; } }
    internal EmbeddedFileCollection EmbeddedFiles { get { if (embeddedFiles == null) LoadEmbeddedFiles(); return embeddedFiles; } }

    internal ResourceSet() => dictionary = new PdfDictionary();
    internal ResourceSet(PdfDictionary source) => dictionary = source;

    private void LoadNameTree()
    {
        PdfDictionary nameTreeDictionary = dictionary[StringDecryptor.DecryptString("", 59487)] as PdfDictionary;
        if (nameTreeDictionary == null)
            nameTree = new NameResolver();
        else
            nameTree = new NameResolver(nameTreeDictionary);
    }

    /// <summary>
    /// Creates an empty collection and stores its dictionary when no entry exists, so attached
    /// files added later are kept in the resource dictionary.
    /// </summary>
    private void LoadEmbeddedFiles()
    {
        PdfDictionary filesDictionary = dictionary[StringDecryptor.DecryptString("", 63265)] as PdfDictionary;
        if (filesDictionary == null)
        {
            embeddedFiles = new EmbeddedFileCollection(this);
            dictionary.Set(StringDecryptor.DecryptString("", 63265), embeddedFiles.GetDictionary());
            return;
        }
        embeddedFiles = new EmbeddedFileCollection(filesDictionary, this);
    }
}
#pragma warning restore 1591
