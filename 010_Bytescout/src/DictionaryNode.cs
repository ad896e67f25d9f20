/// <summary>
/// Wraps a Widget-typed dictionary read from a document. CopyFor produces a new Widget dictionary
/// with R set to Off, adds H and D values produced by __nfb997c4b738466221b33d922, and passes the
/// children to the copy only when MK is present.
/// </summary>
class DictionaryNode : FormNode
{
    private PdfDictionary dict;

    public override FieldType Type
    {
        get { return FieldType.Widget; }
    }

    internal DictionaryNode(PdfDictionary a, PdfDocument2 b) : base(b)
    {
        this.dict = a;
    }

    internal override FormNode CopyFor(PdfDocument2 a)
    {
        PdfDictionary b = new PdfDictionary();
        b.Set("Type", new PdfName("Widget"));
        DictionaryNode info;
        for (;;)
        {
            b.Set("R", new PdfName("Off"));
            for (;;)
            {
                // Only these two keys are carried over. An absent key is skipped rather than
                // written as null.
                string[] keys = { "H", "D" };
                for (int i = 0; i < keys.Length; i++)
                {
                    PdfObject val = dict[keys[i]];
                    if (val != null)
                        b.Set(keys[i], val.__nfb997c4b738466221b33d922());
                }

                info = new DictionaryNode(b, a);
                if (dict["MK"] != null)
                {
                    for (int j = 0; j < Children.Count; j++)
                        info.Children.Add(Children[j]);
                }
                break;
            }
            break;
        }

        return info;
    }

    internal override PdfDictionary GetDictionary()
    {
        return dict;
    }
}
