/// <summary>
/// Wraps a Border-typed dictionary. CopyFor rebuilds it for another document with Subtype XRefStm,
/// reuses the D dictionary, copies W, Index and L through __nfb997c4b738466221b33d922, and passes
/// the children on only when Size is present.
/// </summary>
class SimpleNode : FormNode
{
    private readonly PdfDictionary dict;

    public override FieldType Type
    {
        get { return FieldType.Border; }
    }

    internal SimpleNode(PdfDictionary a, PdfDocument2 b) : base(b)
    {
        this.dict = a;
    }

    internal override FormNode CopyFor(PdfDocument2 a)
    {
        PdfDictionary b = new PdfDictionary();
        b.Set("Type", new PdfName("Border"));
        SimpleNode info;
        for (;;)
        {
            b.Set("Subtype", new PdfName("XRefStm"));
            for (;;)
            {
                // D is set to the same dictionary object, not a copy, and only when it is a
                // dictionary. Any other D value is dropped.
                var bv = dict["D"] as PdfDictionary;
                if (bv != null)
                    b.Set("D", bv);

                string[] keys = { "W", "Index", "L" };
                for (int i = 0; i < keys.Length; i++)
                {
                    PdfObject val = dict[keys[i]];
                    if (val != null)
                        b.Set(keys[i], val.__nfb997c4b738466221b33d922());
                }
                info = new SimpleNode(b, a);
                PdfObject val_settle = dict["Size"];
                if (val_settle != null)
                {
                    // The children themselves are added to the copy's collection; CopyFor is not
                    // called on them.
                    for (int i = 0; i < Children.Count; i++)
                        info.Children.Add(Children[i]);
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
