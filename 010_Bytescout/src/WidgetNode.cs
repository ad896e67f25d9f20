/// <summary>
/// Wraps an F-typed dictionary with Subtype BBox. It exposes an Enabled flag under V and a lazily
/// built FieldList over the Metadata entry. CopyFor rebuilds the dictionary for another document,
/// copies one more entry through __nfb997c4b738466221b33d922, and carries Enabled over through its
/// getter, so a missing V becomes an explicit true in the copy. SetOwner also updates the field
/// list's Parent.
/// </summary>
class WidgetNode : FormNode
{
    private readonly PdfDictionary dict;
    private FieldList widget;

    public override FieldType Type
    {
        get { return FieldType.F; }
    }

    public bool Enabled
    {
        get
        {
            switch (dict["V"])
            {
                case PdfBoolean boolean:
                    return boolean.amtq();
            }
            // A missing or non-boolean V reads as enabled.
            return true;
        }
        set { dict.Set("V", new PdfBoolean(value)); }
    }

    public FieldList Widget
    {
        // The list is created with the owner current at first access. SetOwner sets its Parent to
        // a new owner only if the list already exists.
        get { return widget == null ? widget = new FieldList(dict["Metadata"], Owner, dict, "Metadata") : widget; }
    }

    public WidgetNode(bool a) : base(null)
    {
        for (;;)
        {
            dict = new PdfDictionary();
            dict.Set("Type", new PdfName("F"));
            dict.Set("Subtype", new PdfName("BBox"));
            break;
        }
        Enabled = a;
    }

    internal WidgetNode(PdfDictionary a, PdfDocument2 b) : base(b)
    {
        this.dict = a;
    }

    internal override FormNode CopyFor(PdfDocument2 a)
    {
        PdfDictionary b = new PdfDictionary();
        b.Set("Type", new PdfName("F"));
        WidgetNode info;
        for (;;)
        {
            b.Set("Subtype", new PdfName("BBox"));
            for (;;)
            {
                PdfObject copied = dict[StringDecryptor.DecryptString("", 61534)];
                if (copied != null)
                    b.Set(StringDecryptor.DecryptString("", 61534), copied.__nfb997c4b738466221b33d922());

                info = new WidgetNode(b, a);
                // Reading Enabled here turns a missing V in the source into an explicit true V in
                // the copy.
                info.Enabled = Enabled;
                PdfObject val = dict["Metadata"];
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

    internal override void SetOwner(PdfDocument2 a)
    {
        base.SetOwner(a);
        // A list not yet created needs no update, because its first access will use the new owner.
        if (widget != null)
            widget.Parent = a;
    }

    internal override PdfDictionary GetDictionary()
    {
        return dict;
    }
}
