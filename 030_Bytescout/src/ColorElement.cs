/*
 * Form element of kind Color carrying a size, color, label and alignment. Until set, Size is -1,
 * Color is Color.Empty and Label is an empty string.
 */
using System;
using System.Drawing;

internal class ColorElement : FormElement
{
    public override ElementKind Type
    {
        get
        {
            return ElementKind.Color;
        }
    }
    public MatchMode Alignment = default(MatchMode);
    public int Size = -1;
    public Color Color = Color.Empty;
    public string Label = string.Empty;

    public ColorElement()
    {
    }

    public ColorElement(int size, Color color, string label, MatchMode alignment)
    {
        Size = size;
        Color = color;
        Label = label;
        Alignment = alignment;
    }
}
