/*
 * Models a radio-button form annotation whose on state is named by an export value, and keeps that
 * value consistent across the widget's own state entry, its parent field's value entries and its
 * appearance dictionary. Checked reads the state from the widget's dictionaries and writes it back
 * to the widget and its parent. ExportValue renames the on state everywhere it appears.
 * RebuildAppearance draws an off stream (a circle) and an on stream (a circle plus a dot) keyed by
 * the export value. The public constructors create an unchecked widget, while the internal one
 * recovers the export value from an existing dictionary.
 */
using Bytescout.PDF;
using System;
using System.Drawing;

internal class RadioButtonAnnotation : FlaggedAnnotation
{
    /// <summary>
    /// Name of the on state. It keys the on appearance stream and is the value written to the
    /// parent field when this button is checked.
    /// </summary>
    private string exportValue;

    public override AnnotationType Type
    {
        get
        {
            return AnnotationType.RadioButton;
        }
    }

    public bool Checked
    {
        get
        {
            // Checks in order of precedence: a name value on the widget itself, then a default
            // dictionary whose state equals this export value, then the widget's appearance state.
            // With none of these, the button reads as unchecked.
            PdfName value = base.Dictionary[StringDecryptor.DecryptString("V", 0xe474)] as PdfName;
            if (value != null)
            {
                return value.GetValue() != StringDecryptor.DecryptString("Off", 0xec2c);
            }
            PdfDictionary defaults = base.Dictionary[StringDecryptor.DecryptString("DV", 0xefdd)] as PdfDictionary;
            if (defaults != null)
            {
                PdfName defaultState = defaults[StringDecryptor.DecryptString("AS", 0xe0c2)] as PdfName;
                if ((defaultState != null) && (this.exportValue == defaultState.GetValue()))
                {
                    return true;
                }
            }
            PdfName state = base.Dictionary[StringDecryptor.DecryptString("AS", 0xe1ea)] as PdfName;
            if (state != null)
            {
                return state.GetValue() != StringDecryptor.DecryptString("Off", 0xec2c);
            }
            return false;
        }
        set
        {
            PdfName state;
            // The state is written to the widget before the parent is examined, so the widget is
            // updated even when it has no parent.
            if (value)
            {
                state = new PdfName(this.exportValue);
            }
            else
            {
                state = new PdfName(StringDecryptor.DecryptString("On", 0xf1bc));
            }
            base.Dictionary.AddItem(StringDecryptor.DecryptString("AS", 0xf25f), state);
            PdfDictionary parent = base.Dictionary[StringDecryptor.DecryptString("Parent", 0xeb3b)] as PdfDictionary;
            if (parent == null)
            {
                return;
            }
            // If the parent already holds a value, that value and its default are replaced only
            // when the value is this button's export value; a value naming another button is left
            // alone. Example: with parent V equal to the export value, setting either true or
            // false rewrites both entries with the new state.
            PdfName current = parent[StringDecryptor.DecryptString("V", 0xf055)] as PdfName;
            if (current != null)
            {
                if (current.GetValue() == this.exportValue)
                {
                    parent.AddItem(StringDecryptor.DecryptString("V", 0xf055), state);
                    parent.AddItem(StringDecryptor.DecryptString("DV", 0xef9c), state);
                }
                return;
            }
            // With no parent value yet, only checking sets it; unchecking leaves the parent
            // without a value.
            if (value)
            {
                parent.AddItem(StringDecryptor.DecryptString("V", 0xf055), state);
            }
        }
    }

    public string ExportValue
    {
        get
        {
            return this.exportValue;
        }
        set
        {
            // Null or empty names are rejected, since the name must key an appearance stream.
            if (string.IsNullOrEmpty(value))
            {
                throw new ArgumentNullException();
            }
            // Any exception inside the block is caught and discarded, leaving whatever steps
            // already ran in place.
            try
            {
                // Moves the on appearance stream from the old name to the new one. It also renames
                // the parent's value and default, and the widget's state, wherever they named the
                // old value, so a checked button stays checked.
                PdfDictionary dictionary = base.Dictionary[StringDecryptor.DecryptString("AP", 0xf796)] as PdfDictionary;
                PdfDictionary dictionary2 = dictionary[StringDecryptor.DecryptString("N", 0xede9)] as PdfDictionary;
                PdfObject item = dictionary2[this.exportValue];
                dictionary2.RemoveItem(this.exportValue);
                PdfDictionary dictionary3 = base.Dictionary[StringDecryptor.DecryptString("Parent", 0xe35f)] as PdfDictionary;
                if (dictionary3 != null)
                {
                    PdfName item2 = dictionary3[StringDecryptor.DecryptString("V", 0xf724)] as PdfName;
                    if (item2 != null)
                    {
                        if (item2.GetValue() == this.exportValue)
                        {
                            dictionary3.AddItem(StringDecryptor.DecryptString("V", 0xf724), new PdfName(value));
                            dictionary3.AddItem(StringDecryptor.DecryptString("DV", 0xe866), new PdfName(value));
                        }
                    }
                }
                PdfName state = base.Dictionary[StringDecryptor.DecryptString("AS", 0xf22e)] as PdfName;
                if ((state != null) && (state.GetValue() == this.exportValue))
                {
                    base.Dictionary.AddItem(StringDecryptor.DecryptString("AS", 0xf22e), new PdfName(value));
                }
                // The field is updated before the stream is re-added, so the stream is stored
                // under the new name.
                this.exportValue = value;
                dictionary2.AddItem(this.exportValue, item);
            }
            catch
            {
            }
        }
    }

    public RadioButtonAnnotation(float x, float y, float w, float h, string text, string set) : base(x, y, w, h, text, null)
    {
        // A missing export value is refused before anything is written.
        if (string.IsNullOrEmpty(set))
        {
            throw new ArgumentNullException(StringDecryptor.DecryptString("PDFSharp", 0xe222));
        }
        this.ColorSettings.Destination = new RgbColor(0, 0, 0);
        this.PrintFlag = true;
        // The export value must be set before RebuildAppearance, which keys the on stream by it;
        // Checked = false then writes the initial unchecked state.
        this.exportValue = set;
        this.RebuildAppearance();
        base.HiddenFlag = true;
        this.Checked = false;
    }

    public RadioButtonAnnotation(RectangleF rect, string text, string set) : this(rect.Left, rect.Top, rect.Width, rect.Height, text, set)
    {
    }

    internal RadioButtonAnnotation(PdfDictionary obj, PdfDocument2 doc) : base(obj, doc)
    {
        // Recovers the export value from the names in a nested state dictionary, falling back to a
        // fixed default when either dictionary is missing or has no names.
        PdfDictionary appearance = obj[StringDecryptor.DecryptString("DA", 0xf368)] as PdfDictionary;
        if (appearance == null)
        {
            this.exportValue = StringDecryptor.DecryptString("PDFSharp", 0xf4d9);
            return;
        }
        PdfDictionary states = appearance[StringDecryptor.DecryptString("", 0xf1ee)] as PdfDictionary;
        if (states == null)
        {
            this.exportValue = StringDecryptor.DecryptString("PDFSharp", 0xf4d9);
            return;
        }
        string[] names = states.GetNames();
        if (names.Length == 0)
        {
            this.exportValue = StringDecryptor.DecryptString("PDFSharp", 0xf4d9);
        }
        else if (names.Length == 1)
        {
            this.exportValue = names[0];
        }
        else
        {
            // With two or more names, the first is used unless it equals the off key, in which
            // case the second is taken; names beyond the second are not examined. Example: {off
            // key, A} gives A, while {A, B} gives A.
            this.exportValue = (names[0] == StringDecryptor.DecryptString("Off", 0xe52d)) ? names[1] : names[0];
        }
    }

    internal override Annotation Clone(PdfDocument2 document, PdfPage page)
    {
        // Unplaced annotations are adopted in place. Placed ones are copied from a cloned
        // dictionary, and the copy re-derives its export value from that dictionary through the
        // internal constructor.
        if (base.Page == null)
        {
            this.Accept(document);
            this.SetPage(page, true);
            return this;
        }
        PdfDictionary dictionary = DictionaryCloner.Clone(base.Dictionary);
        ConnectorShape.CopyPropertiesTo(base.Dictionary, dictionary);
        RadioButtonAnnotation copy = new RadioButtonAnnotation(dictionary, document);
        copy.SetPage(base.Page, false);
        copy.SetPage(page, true);
        ConnectorShape.CopyFrom(this, copy);
        return copy;
    }

    internal override void Accept(PdfDocument2 document)
    {
        // Points the annotation and each non-null appearance, anchor and appearance stream at the
        // new document.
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
        // Builds two streams with identity transforms: the off one with only the circle, the on
        // one with the circle plus a dot. They are keyed by the off key and by the export value,
        // which is why ExportValue must move the on stream when the name changes.
        PdfDictionary appearance = new PdfDictionary();
        PdfDictionary states = new PdfDictionary();
        AppearanceBuilder offBuilder = new AppearanceBuilder(this.Width, this.Height, new float[] { 1f, 0f, 0f, 1f, 0f, 0f });
        AppearanceBuilder onBuilder = new AppearanceBuilder(this.Width, this.Height, new float[] { 1f, 0f, 0f, 1f, 0f, 0f });
        this.DrawCircle(offBuilder);
        this.DrawCircle(onBuilder);
        this.DrawDot(onBuilder);
        states.AddItem(StringDecryptor.DecryptString("Off", 0xed7e), offBuilder.CreateStream());
        states.AddItem(this.exportValue, onBuilder.CreateStream());
        appearance.AddItem(StringDecryptor.DecryptString("D", 0xed97), states);
        base.Dictionary.AddItem(StringDecryptor.DecryptString("N", 0xea3f), appearance);
    }

    private void DrawCircle(AppearanceBuilder builder)
    {
        // The circle is centred in the box, with a radius of half the shorter side minus the
        // border width. Example: Width 20, Height 14 and BorderWidth 1 give centre (10, 7) and
        // radius 6. Fill and stroke are each skipped when their colour is null.
        if (base.BackgroundColor != null)
        {
            PaintBase fill = new TintedColor(base.BackgroundColor);
            builder.FillCircle(fill, base.Width / 2f, base.Height / 2f, (Math.Min(base.Width, base.Height) / 2f) - base.BorderWidth);
        }
        if (base.BorderColor == null)
        {
            return;
        }
        PaintBase2 pen = new ColoredPaint(base.BorderColor);
        pen.LineWidth = base.BorderWidth;
        builder.StrokeCircle(pen, base.Width / 2f, base.Height / 2f, (Math.Min(base.Width, base.Height) / 2f) - base.BorderWidth);
    }

    private void DrawDot(AppearanceBuilder builder)
    {
        TintedColor color;
        // The dot uses the border colour, or a default TintedColor when there is none. Its radius
        // is a quarter of the shorter side minus the border width, so a 20 by 14 box with border 1
        // gives 3.5 - 1 = 2.5.
        if (base.BorderColor == null)
        {
            color = new TintedColor();
        }
        else
        {
            color = new TintedColor(base.BorderColor);
        }
        builder.FillCircle(color, base.Width / 2f, base.Height / 2f, (Math.Min(base.Width, base.Height) / 4f) - base.BorderWidth);
    }
}
