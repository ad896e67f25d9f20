/*
 * Exposes a PDF form-field annotation dictionary through typed properties that read and write its
 * entries directly, so the dictionary is the only lasting state. Field names are built and split
 * across the Parent chain. Flag properties go through the F entry, which may be inherited from an
 * ancestor. Four appearance nodes are cached lazily from the AP subdictionary and written back
 * into it when set. Static helpers copy field entries or whole appearance sets between instances,
 * and two drawing methods emit background and border graphics into an AppearanceBuilder.
 */
using System;
using System.Drawing;
using System.Text;

internal abstract class ConnectorShape : AnnotationBase2
{
    /// <summary>
    /// Cached appearance nodes, one per AP key (N, R, D, I); null means not loaded yet or absent,
    /// and StoreAppearance is the only method that writes them.
    /// </summary>
    private TextNode2 leftAnchor;

    private TextNode2 topAnchor;

    private TextNode2 rightAnchor;

    private TextNode2 bottomAnchor;

    /// <summary>
    /// Held only in memory and never written to the dictionary.
    /// </summary>
    private string caption;

    public string Caption
    {
        get
        {
            return caption;
        }

        internal set
        {
            caption = value;
        }
    }

    public string Name
    {
        get
        {
            // Returns an empty string when N is missing or is not a string.
            return dictionary["N"] is PdfString name ? name.DecodeText() : "";
        }

        internal set
        {
            // A null value leaves any existing N entry untouched.
            if (value == null)
            {
                return;
            }

            dictionary.Set("N", new PdfString(value, false));
        }
    }

    public string QualifiedName
    {
        get
        {
            // Joins T entries from this dictionary up through every ancestor, innermost last; for
            // example own T "b" and parent T "a" give "a.b". Ancestors without T add nothing, and
            // no leading dot is added.
            StringBuilder stringBuilder = new StringBuilder();
            PdfString text = dictionary["T"] as PdfString;
            if (text != null)
            {
                stringBuilder.Append(text.DecodeText());
            }
            else if (this is RadioButtonAnnotation && (this as RadioButtonAnnotation).ExportValue != "")
            {
                stringBuilder.Append((this as RadioButtonAnnotation).ExportValue);
            }

            PdfDictionary parent = dictionary["Parent"] as PdfDictionary;
            while (parent != null)
            {
                text = parent["T"] as PdfString;
                if (text != null)
                {
                    stringBuilder.Insert(0, text.DecodeText() + ".");
                }

                parent = parent["Parent"] as PdfDictionary;
            }

            return stringBuilder.ToString();
        }

        internal set
        {
            if (value != null)
            {
                // The last segment goes into this dictionary's T and earlier segments go to
                // successive ancestors; for "x.y.z" the own T becomes "z", the parent's "y" and
                // the grandparent's "x".
                string[] array = value.Split('.');
                if (array[array.Length - 1] != "")
                {
                    string text3 = "";
                    // When both T and TU exist, the old T text is removed from TU so the remainder
                    // can be kept after the new name.
                    if (dictionary["T"] != null && dictionary["TU"] != null)
                    {
                        string text = dictionary["T"].ToString();
                        string text2 = dictionary["TU"].ToString();
                        text3 = text2.Replace(text, "");
                    }

                    dictionary.Set("T", new PdfString(array[array.Length - 1], false));
                    if (dictionary["TU"] != null)
                    {
                        dictionary.Set("TU", new PdfString(array[array.Length - 1] + text3, false));
                    }
                }
                else
                {
                    // A value ending in a dot, or an empty string, removes this dictionary's T
                    // instead of setting it empty.
                    dictionary.Remove("T");
                }

                PdfDictionary parent = dictionary["Parent"] as PdfDictionary;
                // Stops at whichever runs out first, so extra leading segments are dropped and
                // ancestors beyond the segments keep their names.
                for (var num = array.Length - 2; num >= 0 && parent != null; num--)
                {
                    parent.Set("T", new PdfString(array[num], false));
                    parent = parent["Parent"] as PdfDictionary;
                }
            }
        }
    }

    internal string Text
    {
        get
        {
            return dictionary["A"] is PdfString text ? text.DecodeText() : "";
        }

        set
        {
            // Null is stored as an empty string rather than being ignored, unlike Name and
            // Comment.
            if (value == null)
            {
                value = "";
            }

            dictionary.Set("A", new PdfString(value, false));
        }
    }

    public override bool IsFilled
    {
        get
        {
            // Bit numbers are 1-based; see GetFlag.
            return GetFlag(1);
        }

        set
        {
            SetFlag(1, value);
        }
    }

    public bool IsGrouped
    {
        get
        {
            return GetFlag(2);
        }

        set
        {
            SetFlag(2, value);
        }
    }

    public bool IsFlipped
    {
        get
        {
            return GetFlag(3);
        }

        set
        {
            SetFlag(3, value);
        }
    }

    public TextNode2 LeftAnchor
    {
        get
        {
            // Loaded lazily; if AP or its N entry is missing the field stays null, so every later
            // read tries the load again.
            if (leftAnchor == null)
            {
                LoadAppearance("N");
            }

            return leftAnchor;
        }

        set
        {
            // Assigning copies the node and writes it into AP; null removes the N entry.
            SetAppearance(value, "N");
        }
    }

    public TextNode2 TopAnchor
    {
        get
        {
            if (topAnchor == null)
            {
                LoadAppearance("R");
            }

            return topAnchor;
        }

        set
        {
            SetAppearance(value, "R");
        }
    }

    public TextNode2 RightAnchor
    {
        get
        {
            if (rightAnchor == null)
            {
                LoadAppearance("D");
            }

            return rightAnchor;
        }

        set
        {
            SetAppearance(value, "D");
        }
    }

    public TextNode2 BottomAnchor
    {
        get
        {
            if (bottomAnchor == null)
            {
                LoadAppearance("I");
            }

            return bottomAnchor;
        }

        set
        {
            SetAppearance(value, "I");
        }
    }

    internal string Comment
    {
        get
        {
            return dictionary["MK"] is PdfString comment ? comment.DecodeText() : "";
        }

        set
        {
            if (value == null)
            {
                return;
            }

            dictionary.Set("MK", new PdfString(value, false));
        }
    }

    internal uint Flags
    {
        get
        {
            PdfNumber flags = dictionary["F"] as PdfNumber;
            // Without its own F, the getter climbs the Parent chain to the first ancestor that has
            // one; if none has it, the result is 0.
            if (flags == null && dictionary["Parent"] != null)
            {
                PdfDictionary parent = dictionary["Parent"] as PdfDictionary;
                while (parent["F"] == null && parent["Parent"] != null)
                {
                    parent = parent["Parent"] as PdfDictionary;
                }

                flags = parent["F"] as PdfNumber;
            }

            return flags == null ? 0u : (uint)flags.GetValue();
        }

        set
        {
            // Always writes to this dictionary, so one SetFlag call on an inherited value copies
            // all of the ancestor's bits into a local F.
            dictionary.Set("F", new PdfNumber(value));
        }
    }

    internal ConnectorShape(float x, float y, float width, float height, string name, PdfDocument2 document)
        : base(x, y, width, height, document)
    {
        // Empty names are rejected as well as null, both with ArgumentNullException.
        if (string.IsNullOrEmpty(name))
        {
            throw new ArgumentNullException("name");
        }

        Name = name;
    }

    internal ConnectorShape(PdfDictionary dictionary, PdfDocument2 document)
        : base(dictionary, document)
    {
    }

    internal static void CopyPropertiesTo(PdfDictionary source, PdfDictionary target)
    {
        // These entries are cloned, so later edits to the target do not reach the source.
        string[] keys = new string[8] { "FT", "V", "DV", "AA", "Ff", "DA", "Q", "DR" };
        foreach (string key in keys)
        {
            PdfObject entry = source[key];
            if (entry != null)
            {
                target.Set(key, entry.Clone());
            }
        }

        if (source["Kids"] is PdfDictionary kids)
        {
            // Kids is passed without Clone, so both dictionaries refer to the same object.
            target.Set("Kids", kids);
        }

        if (source["Opt"] is PdfDictionary options)
        {
            target.Set("Opt", FormFieldState.CopyEntries(options));
        }

        if (source["TI"] is PdfDictionary topIndex)
        {
            target.Set("TI", AnnotationState.ExtractProperties(topIndex));
        }
    }

    internal void DrawFill(AppearanceBuilder builder)
    {
        // With no background colour nothing is painted.
        if (base.BackgroundColor == null)
        {
            return;
        }

        PaintBase paint = new TintedColor((ColorSpace)base.BackgroundColor);
        // Covers the whole annotation box from the origin, in the annotation's own coordinates.
        builder.agvy(paint, new RectangleF(0f, 0f, base.Width, base.Height));
    }

    internal void DrawOutline(AppearanceBuilder builder)
    {
        if (base.BorderColor == null)
        {
            return;
        }

        PaintBase2 paint = new ColoredPaint((ColorSpace)base.BorderColor);
        paint.LineWidth = Border.Thickness;
        if (Border.Caption == BorderStyle2.Underline)
        {
            // Underline draws one line, lowered by half the line width so the stroke lies fully
            // inside the box.
            builder.agvt(paint, 0f, base.Height - paint.LineWidth / 2f, base.Width, base.Height - paint.LineWidth / 2f);
        }
        else
        {
            // Inset by half the line width on every side so the stroke stays inside the box; for
            // width 100 and line width 2 it spans x from 1 to 99.
            RectangleF arc = new RectangleF(paint.LineWidth / 2f, paint.LineWidth / 2f, base.Width - paint.LineWidth, base.Height - paint.LineWidth);
            if (Border.Caption == BorderStyle2.Dashed)
            {
                paint.PaintColor = Border.Dashes;
            }

            builder.agvw(paint, arc);
            if (Border.Caption == BorderStyle2.Beveled)
            {
                // Beveled adds two mid-grey lines at 1.5 times the thickness from the edges near y
                // = 0 and x = 0.
                PaintBase2 shadowPaint = new ColoredPaint(new RgbColor(128, 128, 128));
                shadowPaint.LineWidth = Border.Thickness;
                builder.agvt(shadowPaint, shadowPaint.LineWidth, 1.5f * shadowPaint.LineWidth, base.Width - shadowPaint.LineWidth, 1.5f * shadowPaint.LineWidth);
                builder.agvt(shadowPaint, 1.5f * shadowPaint.LineWidth, 1.5f * shadowPaint.LineWidth, 1.5f * shadowPaint.LineWidth, base.Height - shadowPaint.LineWidth);
            }

            // Both Beveled and Inset fill a light-grey L-shaped band between offsets t and 2t
            // along the edges near y = Height and x = Width, where t is the border thickness.
            if (Border.Caption == BorderStyle2.Beveled || Border.Caption == BorderStyle2.Inset)
            {
                var num = Border.Thickness;
                PathBuilder path = new PathBuilder();
                path.MoveTo(num, base.Height - num);
                path.LineTo(2f * num, base.Height - 2f * num);
                path.LineTo(base.Width - 2f * num, base.Height - 2f * num);
                path.LineTo(base.Width - 2f * num, 2f * num);
                path.LineTo(base.Width - num, num);
                path.LineTo(base.Width - num, base.Height - num);
                path.ClosePath();
                PaintBase fill = new TintedColor(new RgbColor(192, 192, 192));
                builder.agxe(fill, path);
            }
        }
    }

    internal static void CopyFrom(ConnectorShape source, ConnectorShape target)
    {
        // Each assignment goes through the target's setters, so the anchor nodes are copied into
        // the target's AP dictionary rather than shared.
        target.NormalAppearance = ((AnnotationBase2)source).NormalAppearance;
        target.HoverAppearance = source.HoverAppearance;
        target.PressedAppearance = source.PressedAppearance;
        target.DisabledAppearance = source.DisabledAppearance;
        target.ActiveAppearance = source.ActiveAppearance;
        target.FocusAppearance = source.FocusAppearance;
        target.CheckedAppearance = source.CheckedAppearance;
        target.UncheckedAppearance = source.UncheckedAppearance;
        target.IndeterminateAppearance = source.IndeterminateAppearance;
        target.PressedCheckAppearance = source.PressedCheckAppearance;
        target.LeftAnchor = source.LeftAnchor;
        target.TopAnchor = source.TopAnchor;
        target.RightAnchor = source.RightAnchor;
        target.BottomAnchor = source.BottomAnchor;
        ((AnnotationBase2)target).AppearanceStream = ((AnnotationBase2)source).AppearanceStream;
    }

    private bool GetFlag(byte bit)
    {
        // Bit n is read by shifting right n-1 and taking the low bit; with Flags 5 (binary 101),
        // bits 1 and 3 are set and bit 2 is clear.
        return ((Flags >> (bit - 1)) % 2u) != 0;
    }

    private void SetFlag(byte bit, bool value)
    {
        if (value)
        {
            Flags |= 1u << (bit - 1);
        }
        else
        {
            // Masks with all bits except bit n, so only that bit is cleared; clearing bit 2 of 7
            // gives 5.
            Flags &= uint.MaxValue ^ (1u << (bit - 1));
        }
    }

    private void LoadAppearance(string key)
    {
        PdfDictionary appearances = dictionary["AP"] as PdfDictionary;
        // Leaves the cached field null when AP is missing or the key does not hold a dictionary.
        if (appearances == null)
        {
            return;
        }

        if (appearances[key] is PdfDictionary appearance)
        {
            // Wraps the existing AP subentry as a node and caches it under the matching field.
            StoreAppearance(new TextNode2(appearance, asoq), key);
        }
    }

    private void SetAppearance(TextNode2 node, string key)
    {
        if (node == null)
        {
            // Clears the cache first so a later getter reload finds nothing and returns null.
            StoreAppearance(null, key);
            if (dictionary["AP"] is PdfDictionary)
            {
                (dictionary["AP"] as PdfDictionary).Remove(key);
                if ((dictionary["AP"] as PdfDictionary).atyd == 0)
                {
                    dictionary.Remove("AP");
                }
            }

            return;
        }

        // A copy made for this instance's asoq is cached and stored, so the caller's node is never
        // placed into this dictionary.
        TextNode2 copy = (TextNode2)node.CopyFor(asoq);
        StoreAppearance(copy, key);
        if ((dictionary["AP"] as PdfDictionary) == null)
        {
            // Creates AP on demand when the first appearance is set.
            dictionary.Set("AP", new PdfDictionary());
        }

        (dictionary["AP"] as PdfDictionary).Set(key, copy.GetDictionary());
    }

    private void StoreAppearance(TextNode2 node, string key)
    {
        // Keys other than the four listed are ignored.
        switch (key)
        {
            case "N":
                leftAnchor = node;
                break;
            case "R":
                topAnchor = node;
                break;
            case "D":
                rightAnchor = node;
                break;
            case "I":
                bottomAnchor = node;
                break;
        }
    }
}
