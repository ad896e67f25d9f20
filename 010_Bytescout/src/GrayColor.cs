using System;
internal class GrayColor : Brush2
{
    //
    // Методы
    //
    public GrayColor(byte level)
    {
        this.level = level;
        this.colorspace = new GrayColorspace();
    }
    public override object Clone()
    {
        GrayColor clone = base.MemberwiseClone() as GrayColor;
        clone.colorspace = (this.colorspace.Clone() as Colorspace);
        return clone;
    }
    public override string ToString()
    {
        return TextHelpers.FormatInvariant(this.level * 1f / 255f);
    }
    public override bool Equals(object obj)
    {
        Boolean flag = !(obj is GrayColor);
        bool result;
        if (flag)
        {
            result = false;
        }
        else
        {
            GrayColor other = obj as GrayColor;
            bool flag2 = other.level != this.level;
            result = !flag2;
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
            this.level / 255f
        };
    }


    //
    // Свойства
    //
    public byte Level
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
