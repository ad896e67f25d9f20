/// <summary>
/// Wraps a DFilter-typed dictionary that holds three values. Text is read lazily through a
/// FieldSource over the N dictionary. Length is the first element of the DP array, and Flag is a
/// boolean under DA. The public constructor sets Name, Flag and N, then sets Length last, which
/// writes a new DP array. CopyFor builds a DFilter dictionary for another document from copies of
/// N, DA and DP.
/// </summary>
class TextNode : FormNode
{
    private readonly PdfDictionary dict;
    private FieldSource source;

    public override FieldType Type
    {
        get { return FieldType.DFilter; }
    }

    public string Text
    {
        get
        {
            if (source == null)
                LoadSource();
            if (source == null)
                return "";
            return source.atnp;
        }
    }

    public int Length
    {
        get
        {
            // Returns the first element cast to int only when DP is an array and that element is a
            // number. Any other shape, including a missing DP, gives 0.
            switch (dict["DP"])
            {
                case PdfArray arr:
                    switch (arr[0])
                    {
                        case PdfNumber integer:
                            return (int)integer.GetValue();
                    }
                    break;
            }
            return 0;
        }
        set
        {
            // Builds a five-element array: the length, the name NDec, then three nulls. For
            // example, Length = 12 stores [12 /NDec null null null].
            var arr = new PdfArray();
            arr.Add(new PdfNumber(value));
            for (;;)
            {
                arr.Add(new PdfName("NDec"));
                for (;;)
                {
                    arr.Add(new PdfNull());
                    for (;;)
                    {
                        arr.Add(new PdfNull());
                        break;
                    }
                    arr.Add(new PdfNull());
                    break;
                }
                dict.Set("DP", arr);
                break;
            }
        }
    }

    public bool Flag
    {
        get
        {
            // A missing or non-boolean DA reads as false.
            switch (dict["DA"])
            {
                case PdfBoolean boolean:
                    return boolean.amtq();
            }
            return false;
        }
        set { dict.Set("DA", new PdfBoolean(value)); }
    }

    public TextNode(string a, int b, bool c) : base(null)
    {
        for (;;)
        {
            dict = new PdfDictionary();
            dict.Set("Type", new PdfName("DFilter"));
            for (;;)
            {
                dict.Set("Name", new PdfName("NDec"));
                Flag = c;
                source = new FileReferenceFactory(a);
                dict.Set("N", source.ajlk());
                break;
            }
            break;
        }
        // Length is set only after the dictionary exists, because its setter writes DP into dict.
        Length = b;
    }

    internal TextNode(PdfDictionary a, PdfDocument2 b) : base(b)
    {
        this.dict = a;
    }

    internal override FormNode CopyFor(PdfDocument2 a)
    {
        PdfDictionary b = new PdfDictionary();
        b.Set("Type", new PdfName("DFilter"));
        TextNode info;
        for (;;)
        {
            b.Set("Name", new PdfName("NDec"));
            for (;;)
            {
                // DP is first taken as is when it is a dictionary. The loop below then writes its
                // own value for DP, and that write comes after this one.
                var bv = dict["DP"] as PdfDictionary;
                if (bv != null)
                    b.Set("DP", bv);

                string[] keys = { "N", "DA", "DP" };
                for (int i = 0; i < keys.Length; i++)
                {
                    PdfObject val = dict[keys[i]];
                    if (val != null)
                        b.Set(keys[i], val.__nfb997c4b738466221b33d922());
                }
                info = new TextNode(b, a);
                PdfObject val_settle = dict["Length"];
                // Children are passed to the copy only when a Length entry exists.
                if (val_settle != null)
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
        switch (dict["N"])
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
