using System.Diagnostics;
using Newtonsoft.Json;

namespace Bytescout.PDF
{
public class FormFieldSummary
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

    public int PageIndex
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

    public string FieldName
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

    public string AltFieldName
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

    public string Value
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

    [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
    public string AltValue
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

    public double Left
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

    public double Top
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

    public double Width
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

    public double Height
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

    [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
    public string[] Items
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

    [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
    public string[] AltItems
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
}
