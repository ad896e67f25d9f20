/*
 * Stores a CMYK colour as four bytes in the device CMYK colour space. Output scales each byte by
 * 1/255: ToString formats four fractions with a looked-up separator between them, and ToArray
 * returns them as a cyan, magenta, yellow, black array. Equals compares the same four bytes in
 * that order.
 */
using System;
namespace Bytescout.PDF
{
public class ColorCMYK : DeviceColor
{
    //
    // Методы
    //
    public ColorCMYK(byte red, byte green, byte blue, byte alpha)
    {
        // Arguments are stored by position, so the first becomes cyan and the fourth black,
        // whatever the parameter names.
        this.cyan = red;
        this.magenta = green;
        this.yellow = blue;
        this.black = alpha;
        this.colorspace = new DeviceCMYKColorspace();
    }
    public override object Clone()
    {
        // MemberwiseClone copies the four bytes, and the colour space is then cloned so the
        // original and the copy hold separate objects.
        ColorCMYK clone = base.MemberwiseClone() as ColorCMYK;
        clone.colorspace = (this.colorspace.Clone() as Colorspace);
        return clone;
    }
    public override string ToString()
    {
        // Each channel becomes a fraction, so black 255 gives 1 and cyan 0 gives 0. The looked-up
        // separator is written between consecutive values.
        String text = TextHelper.FormatDecimal(this.cyan * 1f / 255f)
            + StringLookup.Get("", 59467)
            + TextHelper.FormatDecimal(this.magenta * 1f / 255f)
            + StringLookup.Get("", 59467)
            + TextHelper.FormatDecimal(this.yellow * 1f / 255f)
            + StringLookup.Get("", 59467)
            + TextHelper.FormatDecimal(this.black * 1f / 255f);
        return text;
    }
    public override bool Equals(object obj)
    {
        Boolean otherType = !(obj is ColorCMYK);
        bool result;
        if (otherType)
        {
            result = false;
        }
        else
        {
            ColorCMYK other = obj as ColorCMYK;
            bool result2;
            // The first channel that differs ends the check with false, and the result is true
            // only when all four match. The colour space is not compared.
            if (other.cyan != cyan)
            {
                result2 = false;
            }
            else
            {
                bool magentaDiffers = other.magenta != magenta;
                if (magentaDiffers)
                {
                    result2 = false;
                }
                else
                {
                    bool yellowDiffers = other.yellow != yellow;
                    if (yellowDiffers)
                    {
                        result2 = false;
                    }
                    else
                    {
                        bool blackDiffers = other.black != black;
                        result2 = !blackDiffers;
                    }
                }
            }
            result = result2;
        }
        return result;
    }
    public override int GetHashCode()
    {
        return base.GetHashCode();
    }
    internal override float[] ToArray()
    {
        // For (0, 51, 0, 255) this returns {0, 0.2, 0, 1}.
        return new float[]
        {
            this.cyan / 255f,
            this.magenta / 255f,
            this.yellow / 255f,
            this.black / 255f
        };
    }


    //
    // Свойства
    //
    public byte C
    {
        get
        {
            return this.cyan;
        }
    }
    public byte M
    {
        get
        {
            return this.magenta;
        }
    }
    public byte Y
    {
        get
        {
            return this.yellow;
        }
    }
    public byte K
    {
        get
        {
            return this.black;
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
    private readonly byte cyan;
    private readonly byte magenta;
    private readonly byte yellow;
    private readonly byte black;
    private Colorspace colorspace;
}

}
