/// <summary>
/// Builds a new PdfDictionary from selected entries of another. It starts with one fixed name entry
/// and then copies each listed key that is present. Plain entries go through Copy and number arrays
/// are rebuilt element by element. Four dictionary entries are handed to PdfCloner,
/// AnnotationDictionaryFilter, PdfEntryCopier and PdfSubsetCloner. Keys absent from the original
/// are left out of the result.
/// </summary>
class DocumentCopier
{
    internal static PdfDictionary CopyDocument(PdfDictionary original)
    {

        var result = new PdfDictionary();
        result.Set(StringDecryptor.DecryptString("", 62248), new PdfName(StringDecryptor.DecryptString("", 57982)));

        string[] keys =
        {
        StringDecryptor.DecryptString("", 63267),
        StringDecryptor.DecryptString("", 57635),
        StringDecryptor.DecryptString("", 59160),
        StringDecryptor.DecryptString("", 62867),
        StringDecryptor.DecryptString("", 61090),
        StringDecryptor.DecryptString("", 58197),
        StringDecryptor.DecryptString("", 63552),
        StringDecryptor.DecryptString("", 61679)
    };

        for (var i = 0; i < keys.Length; i++)
        {
            var value = original[keys[i]];
            if (value != null) result.Set(keys[i], value.Copy());
        }

        var box = original[StringDecryptor.DecryptString("", 59209)] as PdfDictionary;
        if (box != null) result.Set(StringDecryptor.DecryptString("", 59209), PdfCloner.CloneDictionary(box));

        string[] arrays = { StringDecryptor.DecryptString("", 57803), StringDecryptor.DecryptString("", 58848), StringDecryptor.DecryptString("", 63624), StringDecryptor.DecryptString("", 63237), StringDecryptor.DecryptString("", 59095) };
        for (var i = 0; i < arrays.Length; i++)
        {
            var source = original[arrays[i]] as PdfArray;
            if (source != null)
            {
                var arr = new PdfArray();
                for (var j = 0; j < source.Count; j++)
                {
                    // Each element is cast to PdfNumber and its Copy is added to a new array in
                    // the same order.
                    var t = source[j] as PdfNumber;
                    arr.Add(t.Copy());
                }
                result.Set(arrays[i], arr);
            }
        }
        var border = original[StringDecryptor.DecryptString("", 57495)] as PdfDictionary;
        if (border != null) result.Set(StringDecryptor.DecryptString("", 57495), AnnotationDictionaryFilter.FilterAnnotationDictionary(border));

        // This entry may be a single stream or an array. A single stream is copied whole. From an
        // array only PdfStream elements are copied and the others are dropped, so the new array
        // can be shorter. A value of any other type leaves copy null.
        var streams = original[StringDecryptor.DecryptString("", 58702)];
        if (streams != null)
        {
            PdfObject copy = null;
            if (streams is PdfStream) copy = streams.Copy();
            else if (streams is PdfArray)
            {
                var list = streams as PdfArray;
                var copies = new PdfArray();
                for (var j = 0; j < list.Count; j++)
                {
                    var stream = list[j] as PdfStream;
                    if (stream != null) copies.Add(stream.Copy());
                }
                copy = copies;
            }
            result.Set(StringDecryptor.DecryptString("", 58702), copy);
        }

        var entries = original[StringDecryptor.DecryptString("", 62438)] as PdfDictionary;
        if (entries != null) result.Set(StringDecryptor.DecryptString("", 62438), PdfEntryCopier.CopyEntries(entries));

        var content = original[StringDecryptor.DecryptString("", 59344)] as PdfStream;
        // Unlike the other entries, this stream is stored as the same reference, so the result and
        // the original share it.
        if (content != null) result.Set(StringDecryptor.DecryptString("", 59344), content);

        var actions = original[StringDecryptor.DecryptString("", 63173)] as PdfDictionary;
        if (actions != null) result.Set(StringDecryptor.DecryptString("", 63173), PdfSubsetCloner.CloneSubset(actions));

        return result;
    }
}
