/*
 * Pairs a string name with an optional byte payload and compares items by name and payload
 * contents, while NameComparer orders them by name alone; StringCodec reads the pair when encoding
 * and writes back IsUnicode.
 */
using System.Collections;

internal class NameValue
{
    private string name;
    private byte[] data;
    /// <summary>
    /// EncodeRichString sets this to true when the name could not be stored as one byte per
    /// character.
    /// </summary>
    internal bool IsUnicode;

    public NameValue(string name)
    {
        this.name = name;
    }

    public NameValue(string name, byte[] data) : this(name)
    {
        this.data = data;
    }

    public string Name
    {
        get
        {
            return name;
        }
        set
        {
            name = value;
        }
    }

    public byte[] Value
    {
        get
        {
            return data;
        }
        set
        {
            data = value;
        }
    }

    public override int GetHashCode()
    {
        byte[] array = data;
        if (array != null)
        {
            // Array ToString gives the type name, not the contents, so the hash depends only on
            // the name and whether data is null, which keeps equal items hashing equal.
            return (name + data.ToString()).GetHashCode();
        }
        return (name.GetHashCode());
    }

    public static bool operator ==(NameValue left, NameValue right)
    {
        if (ReferenceEquals(left, right))
        {
            return true;
        }
        if (((object) left == null) || ((object) right == null))
        {
            return false;
        }
        // Equality is decided by payload contents through ByteArraysEqual, not by array reference.
        if ((left.name == right.name) && CellConversionHelper.ByteArraysEqual(left.data, right.data))
        {
            return true;
        }
        return false;
    }

    public static bool operator !=(NameValue left, NameValue right)
    {
        return !(left == right);
    }

    public override bool Equals(object obj)
    {
        if (obj == null)
        {
            return false;
        }
        NameValue other = obj as NameValue;
        if ((object) other == null)
        {
            return false;
        }
        return (this == other);
    }

    public override string ToString()
    {
        return name;
    }
}

internal class NameComparer : IComparer
{
    public NameComparer()
    {
    }

    public int Compare(object x, object y)
    {
        // Case-sensitive, culture-sensitive comparison; an argument that is not a NameValue throws
        // InvalidCastException.
        return string.Compare(((NameValue) x).Name, ((NameValue) y).Name, false);
    }
}
