using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Bytescout.PDF
{
public class DocumentSummary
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
    private EncryptionAlgorithm style;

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
    private FieldsSummary group;

    public int PageCount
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

    public string Producer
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

    public string CreationDate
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

    public string Bookmarks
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

    public string Creator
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

    public bool Encrypted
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

    public bool PasswordProtected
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

    public RectangleF PageRectangle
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

    public string ModificationDate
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

    public int AttachmentCount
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

    [JsonConverter(typeof(StringEnumConverter))]
    public EncryptionAlgorithm EncryptionAlgorithm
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

    public bool PermissionPrinting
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

    public bool PermissionModifyDocument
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

    public bool PermissionContentExtraction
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

    public bool PermissionModifyAnnotations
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

    public bool PermissionFillForms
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

    public bool PermissionAccessibility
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

    public bool PermissionAssemble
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

    public bool PermissionHighQualityPrint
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

    [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
    public List<KeyValuePair<string, string>> CustomProperties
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

    [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
    public FieldsSummary FieldsInfo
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
}
