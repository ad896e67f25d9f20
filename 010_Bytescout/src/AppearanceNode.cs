/// <summary>
/// Wraps an annotation dictionary with Type Annot and keeps it in step with an Appearance object.
/// The public constructor builds a new dictionary and stores the appearance's operands under P. The
/// internal constructor adopts an existing dictionary and rebuilds the Appearance from P if that
/// entry exists. CopyFor makes a new Link-subtype dictionary for another document and carries the
/// appearance over.
/// </summary>
class AppearanceNode : FormNode
{
    private Appearance appearance;
    private readonly PdfDictionary dict;

    public Appearance Appearance
    {
        get { return appearance; }
        set { SetAppearance(value); }
    }

    public override FieldType Type
    {
        get { return FieldType.Annot; }
    }

    /// <summary>
    /// A null appearance is rejected before the dictionary is created, so a node built this way has
    /// both a dictionary and an appearance.
    /// </summary>
    public AppearanceNode(Appearance a) : base(null)
    {
        for (;;)
        {
            if (a == null)

                throw new System.ArgumentNullException();
            dict = new PdfDictionary();

            dict.Set("Type", new PdfName("Annot"));
            dict.Set(StringDecryptor.DecryptString("", 58637), new PdfName(StringDecryptor.DecryptString("", 60606)));
            break;
        }
        // Assigning through the property makes SetAppearance write the operands under P in the new
        // dictionary.
        Appearance = a;
    }

    internal AppearanceNode(PdfDictionary a, PdfDocument2 b) : base(b)
    {
        this.dict = a;
        LoadAppearance();
    }

    internal override FormNode CopyFor(PdfDocument2 a)
    {
        PdfDictionary b = new PdfDictionary();
        b.Set("Type", new PdfName("Annot"));
        AppearanceNode info;
        for (;;)
        {
            b.Set("Subtype", new PdfName("Link"));
            for (;;)
            {
                // The copy takes the target document as owner. Assigning Appearance writes its
                // operands into the new dictionary's P entry.
                info = new AppearanceNode(b, a);
                if (Appearance != null)
                    info.Appearance = Appearance;

                if (dict[StringDecryptor.DecryptString("", 62028)] != null)
                {
                    // Each child object is added to the copy's collection as it is, without
                    // calling CopyFor on it.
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

    private void SetAppearance(Appearance a)
    {
        // The P entry is written before the field is cached, so a null argument leaves both
        // unchanged.
        if (a == null)
            throw new System.NullReferenceException();

        dict.Set("P", a.GetOperands());
        appearance = a;
    }

    private void LoadAppearance()
    {
        PdfObject val = dict["P"];
        if (val == null)
            return;
        appearance = new Appearance(val, Owner);
    }
}
