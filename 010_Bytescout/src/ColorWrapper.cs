/*
 * Pairs an ICC-based colour space descriptor with a device colour that has the same component
 * count. Component values, text and equality come from the wrapped device colour, while Colorspace
 * reports the descriptor.
 */
using System;
namespace Bytescout.PDF
{
public class ColorICC : Color
{
    //
    // Методы
    //
    public ColorICC(ICCBasedColorspace descriptor, DeviceColor color)
    {
        // N is the component count; a mismatch throws before any field is set, so a constructed
        // instance always holds a matching pair.
        bool colorspacesDiffer = descriptor.N != color.Colorspace.N;
        if (colorspacesDiffer)
        {
            throw new PDFNotEqualColorspacesException();
        }
        this.descriptor = descriptor;
        this.color = color;
    }
    public override object Clone()
    {
        // MemberwiseClone copies only references, so both fields are replaced with their own
        // clones and the copy shares neither object with the original.
        ColorICC clone = base.MemberwiseClone() as ColorICC;
        clone.descriptor = (this.descriptor.Clone() as ICCBasedColorspace);
        clone.color = (this.color.Clone() as DeviceColor);
        return clone;
    }
    public override string ToString()
    {
        return this.color.ToString();
    }
    public override bool Equals(object obj)
    {
        Boolean otherType = !(obj is ColorICC);
        bool result;
        if (otherType)
        {
            result = false;
        }
        else
        {
            ColorICC other = obj as ColorICC;
            // Only the wrapped colours are compared, so two wrappers with different descriptors
            // but equal device colours are equal.
            result = this.color.Equals(other.color);
        }
        return result;
    }
    public override int GetHashCode()
    {
        return base.GetHashCode();
    }
    internal override float[] ToArray()
    {
        return this.color.ToArray();
    }


    //
    // Свойства
    //
    public override Colorspace Colorspace
    {
        get
        {
            return this.descriptor;
        }
    }


    //
    // Поля
    //
    private ICCBasedColorspace descriptor;
    private DeviceColor color;
}

}
