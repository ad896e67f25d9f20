using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;

internal class DocumentEntry
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private int id;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private string title;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private string author;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private string publisher;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private string subject;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private string keywords;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private string language;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private string version;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private string path;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private bool isVisible;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private bool isLocked;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private RectangleF bounds;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private string label;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private int order;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private FillRule2 style;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private bool isEnabled;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private bool isHidden;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private bool isSelected;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private bool isReadOnly;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private bool isDirty;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private bool isCollapsed;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private bool isPinned;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private bool isExpanded;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private List<KeyValuePair<string, string>> attributes;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private EntryGroup group;

    public int Id
    {
        get
        {
            return this.id;
        }
        set
        {
            this.id = value;
        }
    }

    public string Title
    {
        get
        {
            return this.title;
        }
        set
        {
            this.title = value;
        }
    }

    public string Author
    {
        get
        {
            return this.author;
        }
        set
        {
            this.author = value;
        }
    }

    public string Publisher
    {
        get
        {
            return this.publisher;
        }
        set
        {
            this.publisher = value;
        }
    }

    public string Subject
    {
        get
        {
            return this.subject;
        }
        set
        {
            this.subject = value;
        }
    }

    public string Keywords
    {
        get
        {
            return this.keywords;
        }
        set
        {
            this.keywords = value;
        }
    }

    public string Language
    {
        get
        {
            return this.language;
        }
        set
        {
            this.language = value;
        }
    }

    public string Version
    {
        get
        {
            return this.version;
        }
        set
        {
            this.version = value;
        }
    }

    public string Path
    {
        get
        {
            return this.path;
        }
        set
        {
            this.path = value;
        }
    }

    public bool IsVisible
    {
        get
        {
            return this.isVisible;
        }
        set
        {
            this.isVisible = value;
        }
    }

    public bool IsLocked
    {
        get
        {
            return this.isLocked;
        }
        set
        {
            this.isLocked = value;
        }
    }

    public RectangleF Bounds
    {
        get
        {
            return this.bounds;
        }
        set
        {
            this.bounds = value;
        }
    }

    public string Label
    {
        get
        {
            return this.label;
        }
        set
        {
            this.label = value;
        }
    }

    public int Order
    {
        get
        {
            return this.order;
        }
        set
        {
            this.order = value;
        }
    }

    [BindingAttribute(typeof(StyleTarget))]
    public FillRule2 Style
    {
        get
        {
            return this.style;
        }
        set
        {
            this.style = value;
        }
    }

    public bool IsEnabled
    {
        get
        {
            return this.isEnabled;
        }
        set
        {
            this.isEnabled = value;
        }
    }

    public bool IsHidden
    {
        get
        {
            return this.isHidden;
        }
        set
        {
            this.isHidden = value;
        }
    }

    public bool IsSelected
    {
        get
        {
            return this.isSelected;
        }
        set
        {
            this.isSelected = value;
        }
    }

    public bool IsReadOnly
    {
        get
        {
            return this.isReadOnly;
        }
        set
        {
            this.isReadOnly = value;
        }
    }

    public bool IsDirty
    {
        get
        {
            return this.isDirty;
        }
        set
        {
            this.isDirty = value;
        }
    }

    public bool IsCollapsed
    {
        get
        {
            return this.isCollapsed;
        }
        set
        {
            this.isCollapsed = value;
        }
    }

    public bool IsPinned
    {
        get
        {
            return this.isPinned;
        }
        set
        {
            this.isPinned = value;
        }
    }

    public bool IsExpanded
    {
        get
        {
            return this.isExpanded;
        }
        set
        {
            this.isExpanded = value;
        }
    }

    [SerializationAttribute(apnb = SerializationMode.Optional)]
    public List<KeyValuePair<string, string>> Attributes
    {
        get
        {
            return this.attributes;
        }
        set
        {
            this.attributes = value;
        }
    }

    [SerializationAttribute(apnb = SerializationMode.Optional)]
    public EntryGroup Group
    {
        get
        {
            return this.group;
        }
        set
        {
            this.group = value;
        }
    }
}
