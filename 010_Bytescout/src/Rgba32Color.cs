using System;
internal class Rgba32Color : Brush2
{
    //
    // Методы
    //
    public Rgba32Color(byte red, byte green, byte blue, byte alpha)
    {
        this.red = red;
        this.green = green;
        this.blue = blue;
        this.alpha = alpha;
        this.colorspace = new RgbaColorspace();
    }
    public override object Clone()
    {
        Rgba32Color clone = base.MemberwiseClone() as Rgba32Color;
        clone.colorspace = (this.colorspace.Clone() as Colorspace);
        return clone;
    }
    public override string ToString()
    {
        String text = TextHelpers.FormatInvariant(this.red * 1f / 255f)
            + StringDecryptor.DecryptString("", 59467)
            + TextHelpers.FormatInvariant(this.green * 1f / 255f)
            + StringDecryptor.DecryptString("", 59467)
            + TextHelpers.FormatInvariant(this.blue * 1f / 255f)
            + StringDecryptor.DecryptString("", 59467)
            + TextHelpers.FormatInvariant(this.alpha * 1f / 255f);
        return text;
    }
    public override bool Equals(object obj)
    {
        Boolean flag = !(obj is Rgba32Color);
        bool result;
        if (flag)
        {
            result = false;
        }
        else
        {
            Rgba32Color other = obj as Rgba32Color;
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
    public byte Red
    {
        get
        {
            return this.red;
        }
    }
    public byte Green
    {
        get
        {
            return this.green;
        }
    }
    public byte Blue
    {
        get
        {
            return this.blue;
        }
    }
    public byte Alpha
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
