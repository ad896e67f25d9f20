using System.Diagnostics;

internal class EntryItem
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private int index;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private string type;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private string name;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private string unit;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private string format;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private string note;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private double minimum;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private double maximum;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private double step;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private double defaultValue;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private string[] tags;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private string[] aliases;

    public int Index
    {
        get
        {
            return this.index;
        }
        set
        {
            this.index = value;
        }
    }

    public string Type
    {
        get
        {
            return this.type;
        }
        set
        {
            this.type = value;
        }
    }

    public string Name
    {
        get
        {
            return this.name;
        }
        set
        {
            this.name = value;
        }
    }

    public string Unit
    {
        get
        {
            return this.unit;
        }
        set
        {
            this.unit = value;
        }
    }

    public string Format
    {
        get
        {
            return this.format;
        }
        set
        {
            this.format = value;
        }
    }

    [SerializationAttribute(apnb = SerializationMode.Optional)]
    public string Note
    {
        get
        {
            return this.note;
        }
        set
        {
            this.note = value;
        }
    }

    public double Minimum
    {
        get
        {
            return this.minimum;
        }
        set
        {
            this.minimum = value;
        }
    }

    public double Maximum
    {
        get
        {
            return this.maximum;
        }
        set
        {
            this.maximum = value;
        }
    }

    public double Step
    {
        get
        {
            return this.step;
        }
        set
        {
            this.step = value;
        }
    }

    public double DefaultValue
    {
        get
        {
            return this.defaultValue;
        }
        set
        {
            this.defaultValue = value;
        }
    }

    [SerializationAttribute(apnb = SerializationMode.Optional)]
    public string[] Tags
    {
        get
        {
            return this.tags;
        }
        set
        {
            this.tags = value;
        }
    }

    [SerializationAttribute(apnb = SerializationMode.Optional)]
    public string[] Aliases
    {
        get
        {
            return this.aliases;
        }
        set
        {
            this.aliases = value;
        }
    }
}
