/*
 * Wraps a names dictionary and builds two views of it on first access: a name tree read from its
 * "Dests" entry and an embedded-files collection read from its "EmbeddedFiles" entry, each cached
 * after loading.
 */
using Bytescout.PDF;

internal class CatalogNames
{
    private readonly PdfDictionary2 dictionary;

    private NameTree nameTree;

    private Bytescout.PDF.EmbeddedFilesCollection embeddedFiles;

    internal PdfDictionary2 Dictionary
    {
        get
        {
            return dictionary;
        }
    }

    internal NameTree NameTree
    {
        get
        {
            if (nameTree == null)
            {
                LoadNameTree();
            }

            return nameTree;
        }
    }

    internal Bytescout.PDF.EmbeddedFilesCollection EmbeddedFiles
    {
        get
        {
            if (embeddedFiles == null)
            {
                LoadEmbeddedFiles();
            }

            return embeddedFiles;
        }
    }

    internal CatalogNames()
    {
        dictionary = new PdfDictionary2();
    }

    internal CatalogNames(PdfDictionary2 dictionary)
    {
        this.dictionary = dictionary;
    }

    /// <summary>
    /// When "Dests" is missing or not a dictionary, an empty tree is used and nothing is written
    /// back to the dictionary.
    /// </summary>
    private void LoadNameTree()
    {
        PdfDictionary2 namesDictionary = dictionary["Dests"] as PdfDictionary2;
        nameTree = ((namesDictionary == null) ? new NameTree() : new NameTree(namesDictionary));
    }

    private void LoadEmbeddedFiles()
    {
        PdfDictionary2 embeddedFilesDictionary = dictionary["EmbeddedFiles"] as PdfDictionary2;
        // A missing entry is filled with the new collection's own dictionary, so the collection
        // and this names dictionary share one object.
        if (embeddedFilesDictionary == null)
        {
            embeddedFiles = new Bytescout.PDF.EmbeddedFilesCollection(this);
            dictionary.Set("EmbeddedFiles", embeddedFiles.GetDictionary());
        }
        else
        {
            embeddedFiles = new Bytescout.PDF.EmbeddedFilesCollection(embeddedFilesDictionary, this);
        }
    }
}
