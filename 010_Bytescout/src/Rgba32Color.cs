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
        this.red = red;
        this.green = green;
        this.blue = blue;
        this.alpha = alpha;
        this.colorspace = new DeviceCMYKColorspace();
    }
    public override object Clone()
    {
        ColorCMYK clone = base.MemberwiseClone() as ColorCMYK;
        clone.colorspace = (this.colorspace.Clone() as Colorspace);
        return clone;
    }
    public override string ToString()
    {
        String text = TextHelper.FormatDecimal(this.red * 1f / 255f)
            + StringLookup.Get("", 59467)
            + TextHelper.FormatDecimal(this.green * 1f / 255f)
            + StringLookup.Get("", 59467)
            + TextHelper.FormatDecimal(this.blue * 1f / 255f)
            + StringLookup.Get("", 59467)
            + TextHelper.FormatDecimal(this.alpha * 1f / 255f);
        return text;
    }
    public override bool Equals(object obj)
    {
        Boolean flag = !(obj is ColorCMYK);
        bool result;
        if (flag)
        {
            result = false;
        }
        else
        {
            ColorCMYK other = obj as ColorCMYK;
            bool result2;
            if (other.red != red)
            {
                result2 = false;
            }
            else
            {
                bool flag2 = other.green != green;
                if (flag2)
                {
                    result2 = false;
                }
                else
                {
                    bool flag3 = other.blue != blue;
                    if (flag3)
                    {
                        result2 = false;
                    }
                    else
                    {
                        bool flag4 = other.alpha != alpha;
                        result2 = !flag4;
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
        return new float[]
        {
            this.red / 255f,
            this.green / 255f,
            this.blue / 255f,
            this.alpha / 255f
        };
    }


    //
    // Свойства
    //
    public byte C
    {
        get
        {
            return this.red;
        }
    }
    public byte M
    {
        get
        {
            return this.green;
        }
    }
    public byte Y
    {
        get
        {
            return this.blue;
        }
    }
    public byte K
    {
        get
        {
            return this.alpha;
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
    private readonly byte alpha;
    private Colorspace colorspace;
}

}
