/*
 * Stores an RGB colour as three bytes in the device RGB colour space. Each channel is scaled by
 * 1/255 for output: ToString formats the three fractions joined by a separator string, and ToArray
 * returns them as a red, green, blue array, in the order the constructor takes them.
 */
using System;
namespace Bytescout.PDF
{
public class ColorRGB : DeviceColor
{
    //
    // Методы
    //
    public ColorRGB(byte red, byte green, byte blue)
    {
        this.red = red;
        this.green = green;
        this.blue = blue;
        this.colorspace = new DeviceRGBColorspace();
    }
    public override object Clone()
    {
        ColorRGB clone = base.MemberwiseClone() as ColorRGB;
        // MemberwiseClone copies the channel bytes, and the colour space is cloned so the copy
        // does not share it.
        clone.colorspace = (this.colorspace.Clone() as Colorspace);
        return clone;
    }
    public override string ToString()
    {
        // Each channel becomes a decimal fraction, so red 255 gives 1 and blue 0 gives 0. The same
        // looked-up separator goes between each pair of values.
        String text = TextHelper.FormatDecimal(this.red * 1f / 255f)
            + StringLookup.Get("", 59680)
            + TextHelper.FormatDecimal(this.green * 1f / 255f)
            + StringLookup.Get("", 59680)
            + TextHelper.FormatDecimal(this.blue * 1f / 255f);
        return text;
    }
    public override bool Equals(object obj)
    {
        Boolean otherType = !(obj is ColorRGB);
        bool result;
        if (otherType)
        {
            result = false;
        }
        else
        {
            ColorRGB other = obj as ColorRGB;
            // Channels are checked in the order red, green, blue, and the first difference settles
            // the result. The colour space is not compared.
            bool redDiffers = other.red != this.red;
            if (redDiffers)
            {
                result = false;
            }
            else
            {
                bool greenDiffers = other.green != this.green;
                if (greenDiffers)
                {
                    result = false;
                }
                else
                {
                    bool blueDiffers = other.blue != this.blue;
                    result = !blueDiffers;
                }
            }
        }
        return result;
    }
    public override int GetHashCode()
    {
        return base.GetHashCode();
    }
    internal override float[] ToArray()
    {
        // For (255, 51, 0) this returns {1, 0.2, 0}.
        return new float[]
        {
            this.red / 255f,
            this.green / 255f,
            this.blue / 255f
        };
    }


    //
    // Свойства
    //
    public byte R
    {
        get
        {
            return this.red;
        }
    }
    public byte G
    {
        get
        {
            return this.green;
        }
    }
    public byte B
    {
        get
        {
            return this.blue;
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
    private readonly byte red;
    private readonly byte green;
    private readonly byte blue;
    private Colorspace colorspace;
}

}
