/*
 * Keeps a list of Layer wrappers alongside the PDF array it was built from, and applies each
 * change to both so they stay in step. The constructor wraps every dictionary element of the array
 * and skips the rest, so list positions match array positions only when the array holds nothing
 * but dictionaries.
 */
using System;
using System.Collections.Generic;

class LayerCollection : System.Collections.Generic.IEnumerable<Layer>
{
    readonly List<Layer> layersCollection;
    readonly PdfArray cData;

    public int Count
    {
        get { return layersCollection.Count; }
    }

    public Layer this[int index]
    {
        get { return layersCollection[index]; }
    }

    internal LayerCollection(PdfArray CpdfOcg)
    {
        layersCollection = new List<Layer>();
        cData = CpdfOcg;

        for (int i = 0; i < cData.atya; i++)
        {
            PdfDictionary obj = cData[i] as PdfDictionary;
            // Wrap reuses a Layer already tagged on the dictionary, so two collections built over
            // one array share the same Layer objects.
            if (obj != null) layersCollection.Add( Layer.Wrap(obj) );
        }
    }

    public void Add(Layer layer)
    {
        if (layer == null)
            throw new NullReferenceException();

        layersCollection.Add(layer);
        cData.Add(layer.GetBag());
    }

    public void Insert(int index, Layer layer)
    {
        if (layer == null)
            throw new ArgumentNullException(StringDecryptor.DecryptString("OBFUSCATED", 61062) );

        // An index equal to Count is allowed and appends at the end; anything outside 0..Count is
        // rejected before either store changes.
        if (index < 0 || index > Count) throw new System.IndexOutOfRangeException();

        layersCollection.Insert(index, layer);
        cData.amtl(index, layer.GetBag());
    }

    public void RemoveAt(int index)
    {
        if (index < 0 || index >= Count) throw new System.IndexOutOfRangeException();

        layersCollection.RemoveAt(index);
        cData.amtk(index);
    }

    public void Clear()
    {
        layersCollection.Clear();
        cData.amtm();
    }

    [System.Runtime.InteropServices.ComVisible(false)]
    public System.Collections.Generic.IEnumerator<Layer> GetEnumerator()
    {
        return (System.Collections.Generic.IEnumerator<Layer>)layersCollection.GetEnumerator();
    }

    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }
}
