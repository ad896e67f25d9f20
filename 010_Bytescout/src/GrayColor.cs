/*
 * Holds a single 0–255 gray level in the device gray colour space and exposes it scaled to the 0–1
 * range, both as text and as a one-element component array.
 */
using System;
namespace Bytescout.PDF
{
public class ColorGray : DeviceColor
{
    //
    // Методы
    //
    public ColorGray(byte level)
    {
        this.level = level;
        this.colorspace = new DeviceGrayColorspace();
    }
    public override object Clone()
    {
        ColorGray clone = base.MemberwiseClone() as ColorGray;
        // The level byte is copied by MemberwiseClone, so only the colour space reference needs
        // its own copy.
        clone.colorspace = (this.colorspace.Clone() as Colorspace);
        return clone;
    }
    public override string ToString()
    {
        return TextHelper.FormatDecimal(this.level * 1f / 255f);
    }
    public override bool Equals(object obj)
    {
        Boolean otherType = !(obj is ColorGray);
        bool result;
        if (otherType)
        {
            result = false;
        }
        else
        {
            ColorGray other = obj as ColorGray;
            // Equality looks only at the level, not at the colour space object.
            bool levelDiffers = other.level != this.level;
            result = !levelDiffers;
        }
        return result;
    }
    public override int GetHashCode()
    {
        return base.GetHashCode();
    }
    internal override float[] ToArray()
    {
        // Dividing by the float 255f gives a fraction, so level 51 yields 0.2 and level 255 yields
        // 1.
        return new float[]
        {
            this.level / 255f
        };
    }


    //
    // Свойства
    //
    public byte G
    {
        get
        {
            return this.level;
        }
    }
    public override Colorspace Colorspace
    {
        get
        {
            return this.colorspace;
        }
    }


    //
    // Поля
    //
    private readonly byte level;
    private Colorspace colorspace;
}

}
