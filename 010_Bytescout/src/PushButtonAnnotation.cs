/*
 * Builds a push-button form annotation whose appearance is drawn from a fill, an outline and a
 * centred caption, and keeps that drawing in step with the button's state. Setting the caption,
 * font or back colour calls RebuildAppearance, and so does a Changed event from the current font;
 * the rebuild writes a fresh appearance dictionary into the annotation's dictionary. Clone and
 * Accept move the annotation between documents and pages. An annotation with no page is adopted in
 * place, while one already placed is copied through a cloned dictionary.
 */
using Bytescout.PDF;
using System;
using System.Drawing;

internal class PushButtonAnnotation : FlaggedAnnotation
{
    /// <summary>
    /// Caption font. The instance subscribes to its Changed event, so the subscription must move
    /// with it whenever this field is replaced.
    /// </summary>
    private Font2 font;
    private Brush2 backColor;

    public override AnnotationType Type
    {
        get
        {
            return AnnotationType.PushButton;
        }
    }

    public FitMode Target
    {
        get
        {
            // Reads a name entry from the dictionary and maps it to a FitMode through
            // PdfEnumMapper; a missing or non-name entry reaches the mapper as null.
            return PdfEnumMapper.NameToFitMode(base.Dictionary[StringDecryptor.DecryptString("PDFSharp", 0xe9e6)] as PdfName);
        }
        set
        {
            base.Dictionary.AddItem(StringDecryptor.DecryptString("Font", 0xe07c), PdfEnumMapper.FitModeToName(value));
        }
    }

    public string Caption2
    {
        get
        {
            // The caption text is held in ColorSettings.Uri, not in a field of this class; the
            // setter rebuilds the appearance so the drawn text follows it.
            return this.ColorSettings.Uri;
        }
        set
        {
            this.ColorSettings.Uri = value;
            this.RebuildAppearance();
        }
    }

    public Font2 Font
    {
        get
        {
            return this.font;
        }
        set
        {
            // A null font is rejected before the old handler is detached, so the current field and
            // its subscription stay intact.
            if (value == null)
            {
                throw new NullReferenceException();
            }
            // Detach from the old font first, so its later changes no longer rebuild this button.
            this.font.Changed -= new FontChangedHandler(this.OnFontChanged);
            this.font = value;
            this.font.Changed += new FontChangedHandler(this.OnFontChanged);
            this.RebuildAppearance();
        }
    }

    public Brush2 BackColor
    {
        get
        {
            return this.backColor;
        }
        set
        {
            if (value == null)
            {
                throw new NullReferenceException();
            }
            this.backColor = value;
            this.RebuildAppearance();
        }
    }

    public PushButtonAnnotation(float x, float y, float w, float h, string text) : base(x, y, w, h, text, null)
    {
        // Sets the default colours, a 12-point Helvetica font and a black back colour, then draws
        // the first appearance. The font and back colour must be set before RebuildAppearance
        // because DrawCaption reads both.
        this.NoZoomFlag = true;
        this.ColorSettings.Action = new GrayColor(0x99);
        this.ColorSettings.Destination = new RgbColor(0, 0, 0);
        this.font = new Font2(StandardFonts.Helvetica, 12f);
        this.font.Changed += new FontChangedHandler(this.OnFontChanged);
        this.backColor = new RgbColor(0, 0, 0);
        this.RebuildAppearance();
    }

    public PushButtonAnnotation(RectangleF rect, string text) : this(rect.Left, rect.Top, rect.Width, rect.Height, text)
    {
    }

    internal PushButtonAnnotation(PdfDictionary dictionary, PdfDocument2 document) : this(dictionary, document, true)
    {
    }

    internal PushButtonAnnotation(PdfDictionary dictionary, PdfDocument2 document, bool initialize) : base(dictionary, document)
    {
        // When initialize is false, the font and back colour stay unset; Clone uses that path and
        // assigns both from the source right after.
        if (initialize)
        {
            this.font = new Font2(StandardFonts.Helvetica, 12f);
            this.font.Changed += new FontChangedHandler(this.OnFontChanged);
            this.backColor = new RgbColor(0, 0, 0);
        }
    }

    internal override Annotation Clone(PdfDocument2 document, PdfPage page)
    {
        // An annotation not yet on a page is moved rather than copied: it is bound to the new
        // document and page and returned itself.
        if (base.Page == null)
        {
            this.Accept(document);
            this.SetPage(page, true);
            return this;
        }
        // For a placed annotation, the dictionary is cloned and the copy is built without
        // defaults. The copy then shares this button's font and back colour objects, and because
        // it also subscribes to the shared font, one font change rebuilds both buttons.
        PdfDictionary dictionary = DictionaryCloner.Clone(base.Dictionary);
        ConnectorShape.CopyPropertiesTo(base.Dictionary, dictionary);
        PushButtonAnnotation copy = new PushButtonAnnotation(dictionary, document, false);
        copy.SetPage(base.Page, false);
        copy.SetPage(page, true);
        copy.backColor = this.backColor;
        copy.font = this.font;
        copy.font.Changed += new FontChangedHandler(copy.OnFontChanged);
        ConnectorShape.CopyFrom(this, copy);
        return copy;
    }

    internal override void Accept(PdfDocument2 document)
    {
        // Binds the annotation and each non-null appearance, anchor and appearance stream to the
        // given document; null members are skipped.
        base.Document = document;
        if (this.NormalAppearance != null)
        {
            this.NormalAppearance.SetDocument(document);
        }
        if (this.HoverAppearance != null)
        {
            this.HoverAppearance.SetDocument(document);
        }
        if (this.PressedAppearance != null)
        {
            this.PressedAppearance.SetDocument(document);
        }
        if (this.DisabledAppearance != null)
        {
            this.DisabledAppearance.SetDocument(document);
        }
        if (this.ActiveAppearance != null)
        {
            this.ActiveAppearance.SetDocument(document);
        }
        if (this.FocusAppearance != null)
        {
            this.FocusAppearance.SetDocument(document);
        }
        if (this.CheckedAppearance != null)
        {
            this.CheckedAppearance.SetDocument(document);
        }
        if (this.UncheckedAppearance != null)
        {
            this.UncheckedAppearance.SetDocument(document);
        }
        if (this.IndeterminateAppearance != null)
        {
            this.IndeterminateAppearance.SetDocument(document);
        }
        if (this.PressedCheckAppearance != null)
        {
            this.PressedCheckAppearance.SetDocument(document);
        }
        if (this.LeftAnchor != null)
        {
            this.LeftAnchor.SetDocument(document);
        }
        if (this.TopAnchor != null)
        {
            this.TopAnchor.SetDocument(document);
        }
        if (this.RightAnchor != null)
        {
            this.RightAnchor.SetDocument(document);
        }
        if (this.BottomAnchor != null)
        {
            this.BottomAnchor.SetDocument(document);
        }
        if (this.AppearanceStream != null)
        {
            this.AppearanceStream.SetDocument(document);
        }
    }

    internal override void RebuildAppearance()
    {
        // Draws fill, outline and caption in that order, so the text lands on top, using an
        // identity transform. It then stores two streams from the same builder under two state
        // keys and places the result in the annotation dictionary.
        PdfDictionary appearance = new PdfDictionary();
        AppearanceBuilder builder = new AppearanceBuilder(this.Width, this.Height, new float[] { 1f, 0f, 0f, 1f, 0f, 0f });
        this.DrawFill(builder);
        this.DrawOutline(builder);
        this.DrawCaption(builder);
        appearance.AddItem(StringDecryptor.DecryptString("ON", 0xedf6), builder.CreateStream());
        appearance.AddItem(StringDecryptor.DecryptString("Off", 0xf1a3), builder.CreateStream());
        base.Dictionary.AddItem(StringDecryptor.DecryptString("N", 0xe69b), appearance);
    }

    private void DrawCaption(AppearanceBuilder builder)
    {
        // Centres the caption both ways inside the full Width by Height box; the text is painted
        // with the back colour wrapped in a TintedColor.
        Settings settings = new Settings();
        settings.Fill = VerticalAlignment.Center;
        settings.Direction = HorizontalAlignment.Center;
        builder.DrawText(this.Caption2, this.font, new TintedColor(this.backColor), new RectangleF(0f, 0f, this.Width, this.Height), settings);
    }

    /// <summary>
    /// Handler for the font's Changed event; it redraws so the stored appearance uses the font's
    /// new settings.
    /// </summary>
    private void OnFontChanged(object sender)
    {
        this.RebuildAppearance();
    }
}
