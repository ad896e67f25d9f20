using System;
internal class RgbColor : Brush2
{
    //
    // Методы
    //
    public RgbColor(byte red, byte green, byte blue)
    {
        this.red = red;
        this.green = green;
        this.blue = blue;
        this.colorspace = new RgbColorspace();
    }
    public override object Clone()
    {
        RgbColor clone = base.MemberwiseClone() as RgbColor;
        clone.colorspace = (this.colorspace.Clone() as Colorspace);
        return clone;
    }
    public override string ToString()
    {
        String text = TextHelpers.FormatInvariant(this.red * 1f / 255f)
            + StringDecryptor.DecryptString("", 59680)
            + TextHelpers.FormatInvariant(this.green * 1f / 255f)
            + StringDecryptor.DecryptString("", 59680)
            + TextHelpers.FormatInvariant(this.blue * 1f / 255f);
        return text;
    }
    public override bool Equals(object obj)
    {
        Boolean flag = !(obj is RgbColor);
        bool result;
        if (flag)
        {
            result = false;
        }
        else
        {
            RgbColor other = obj as RgbColor;
            bool flag2 = other.red != this.red;
            if (flag2)
            {
                result = false;
            }
            else
            {
                bool flag3 = other.green != this.green;
                if (flag3)
                {
                    result = false;
                }
                else
                {
                    bool flag4 = other.blue != this.blue;
                    result = !flag4;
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
