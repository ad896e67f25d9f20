/// <summary>
/// Wraps a Filespec-typed dictionary and exposes Text, read through a FieldSource built from the
/// dictionary under F. The public constructor creates the dictionary and fills F from a
/// FileReferenceFactory, so Text needs no loading. A node read from a document loads its source on
/// the first Text read.
/// </summary>
class StringNode : FormNode
{
    private readonly PdfDictionary dict;
    private FieldSource source;

    public override FieldType Type
    {
        get { return FieldType.Filespec; }
    }

    public string Text
    {
        get
        {
            if (source == null)
                LoadSource();

            // The value is checked a second time because LoadSource leaves source null when F is
            // not a dictionary. In that case Text is empty.
            if (source == null)
                return "";
            return source.atnp;
        }
    }

    public StringNode(string a) : base(null)
    {
        for (;;)
        {
            dict = new PdfDictionary();
            dict.Set("Type", new PdfName("Filespec"));
            for (;;)
            {
                dict.Set(StringDecryptor.DecryptString("", 60370), new PdfName(StringDecryptor.DecryptString("", 62807)));
                // A null argument becomes an empty string before the factory is built.
                if (a == null)
                    a = "";
                source = new FileReferenceFactory(a);
                dict.Set("F", source.ajlk());
                break;
            }
            break;
        }
    }

    internal StringNode(PdfDictionary a, PdfDocument2 b) : base(b)
    {
        this.dict = a;
    }

    internal override FormNode CopyFor(PdfDocument2 a)
    {
        PdfDictionary b = new PdfDictionary();
        b.Set("Type", new PdfName("Filespec"));
        StringNode info;
        for (;;)
        {
            // F starts as the name Int. It is replaced only when the source's F is a dictionary,
            // and that dictionary is shared, not copied.
            b.Set("F", new PdfName("Int"));
            for (;;)
            {
                var bv = dict["F"] as PdfDictionary;
                if (bv != null)
                    b.Set("F", bv);
                info = new StringNode(b, a);
                PdfObject val = dict["FS"];
                // Children are passed to the copy only when the source has an FS entry.
                if (val != null)
                {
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

    private void LoadSource()
    {
        PdfDictionary bv;
        switch (dict["F"])
        {
            case PdfDictionary dictionary:
                bv = dictionary as PdfDictionary;
                break;
            default:
                return;
        }
        source = new FieldSource(bv);
    }
}
