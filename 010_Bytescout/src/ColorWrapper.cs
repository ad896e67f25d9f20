using System;
internal class ColorWrapper : ColorSpace
{
    //
    // Методы
    //
    public ColorWrapper(ColorspaceDescriptor descriptor, Brush2 color)
    {
        bool flag = descriptor.N != color.Colorspace.N;
        if (flag)
        {
            throw new ColorspaceMismatchException();
        }
        this.descriptor = descriptor;
        this.color = color;
    }
    public override object Clone()
    {
        ColorWrapper clone = base.MemberwiseClone() as ColorWrapper;
        clone.descriptor = (this.descriptor.Clone() as ColorspaceDescriptor);
        clone.color = (this.color.Clone() as Brush2);
        return clone;
    }
    public override string ToString()
    {
        return this.color.ToString();
    }
    public override bool Equals(object obj)
    {
        Boolean flag = !(obj is ColorWrapper);
        bool result;
        if (flag)
        {
            result = false;
        }
        else
        {
            ColorWrapper other = obj as ColorWrapper;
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
    private ColorspaceDescriptor descriptor;
    private Brush2 color;
}
