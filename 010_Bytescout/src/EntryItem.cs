/*
 * Describes one form field as plain properties: page index, type and value as text, position and
 * size as doubles, and optional item lists, each backed by a private field with no validation.
 * AltValue, Items and AltItems are left out of Newtonsoft.Json output when null, while the rest
 * are written even when null under default serializer settings.
 */
using System.Diagnostics;
using Newtonsoft.Json;

namespace Bytescout.PDF
{
public class FormFieldSummary
{
    /// <summary>
    /// PageIndex is stored as given; nothing here fixes whether it counts from zero or one, so
    /// callers must match the producer.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private int pageIndex;

    /// <summary>
    /// Type is free text, not an enum, so any string is accepted and written verbatim to JSON.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private string type;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private string fieldName;

    /// <summary>
    /// altFieldName, altValue and altItems sit beside fieldName, fieldValue and items with no rule
    /// linking them; for example, altItems may differ in length from items.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private string altFieldName;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private string fieldValue;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private string altValue;

    /// <summary>
    /// The four geometry values are independent doubles with no checks, so zero or negative Width
    /// and Height are stored as given.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private double left;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private double top;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private double width;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private double height;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private string[] items;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private string[] altItems;

    public int PageIndex
    {
        get
        {
            return this.pageIndex;
        }
        set
        {
            this.pageIndex = value;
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
            return this.fieldName;
        }
        set
        {
            this.fieldName = value;
        }
    }

    public string AltFieldName
    {
        get
        {
            return this.altFieldName;
        }
        set
        {
            this.altFieldName = value;
        }
    }

    public string Value
    {
        get
        {
            return this.fieldValue;
        }
        set
        {
            this.fieldValue = value;
        }
    }

    [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
    public string AltValue
    {
        get
        {
            return this.altValue;
        }
        set
        {
            this.altValue = value;
        }
    }

    public double Left
    {
        get
        {
            return this.left;
        }
        set
        {
            this.left = value;
        }
    }

    public double Top
    {
        get
        {
            return this.top;
        }
        set
        {
            this.top = value;
        }
    }

    public double Width
    {
        get
        {
            return this.width;
        }
        set
        {
            this.width = value;
        }
    }

    public double Height
    {
        get
        {
            return this.height;
        }
        set
        {
            this.height = value;
        }
    }

    /// <summary>
    /// A null array is omitted from JSON, while an empty array is still written as [], so null and
    /// empty stay distinguishable in the output.
    /// </summary>
    [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
    public string[] Items
    {
        get
        {
            return this.items;
        }
        set
        {
            this.items = value;
        }
    }

    [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
    public string[] AltItems
    {
        get
        {
            return this.altItems;
        }
        set
        {
            this.altItems = value;
        }
    }
}
}
