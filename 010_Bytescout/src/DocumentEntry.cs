/*
 * Carries a flat snapshot of document-level facts: page count, text metadata, dates kept as
 * strings, encryption state and algorithm, eight permission flags, the page rectangle, attachment
 * count, custom key/value pairs and form-field details, all as plain properties for
 * Newtonsoft.Json to serialize. Each property reads and writes one private field with no checks or
 * conversion, so whatever a producer assigns is what gets serialized. FieldsInfo links to
 * FieldsSummary, whose Fields list holds FormFieldSummary entries, giving a three-level JSON tree.
 * Properties left unset keep their defaults: null strings, zero counts, false flags and an empty
 * rectangle.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Bytescout.PDF
{
public class DocumentSummary
{
    /// <summary>
    /// DebuggerBrowsable(Never) hides each backing field from debugger variable windows, so the
    /// watch view shows only the public property and not the same value twice.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private int pageCount;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private string title;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private string author;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private string producer;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private string subject;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private string keywords;

    /// <summary>
    /// Dates are held as text, not DateTime, so the summary passes on the string it was given and
    /// does no parsing or formatting of its own.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private string creationDate;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private string bookmarks;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private string creator;

    /// <summary>
    /// Encrypted and PasswordProtected are separate flags with no rule tying them together here; a
    /// producer may set either without the other.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private bool encrypted;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private bool passwordProtected;

    /// <summary>
    /// RectangleF is a value type, so the getter returns a copy and changing X or Width on that
    /// copy does not alter the stored rectangle.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private RectangleF pageRectangle;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private string modificationDate;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private int attachmentCount;

    /// <summary>
    /// Enum field whose JSON form is set by the converter attribute on its property.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private EncryptionAlgorithm encryptionAlgorithm;

    /// <summary>
    /// Each permission flag defaults to false, so a summary left unfilled reports every permission
    /// as false.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private bool permissionPrinting;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private bool permissionModifyDocument;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private bool permissionContentExtraction;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private bool permissionModifyAnnotations;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private bool permissionFillForms;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private bool permissionAccessibility;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private bool permissionAssemble;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private bool permissionHighQualityPrint;

    /// <summary>
    /// An ordered list of pairs rather than a dictionary, so repeated keys and insertion order
    /// survive; Newtonsoft.Json writes each pair as an object with Key and Value members.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private List<KeyValuePair<string, string>> attributes;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private FieldsSummary fieldsInfo;

    /// <summary>
    /// Plain pass-through: negative or zero values are accepted as given, since the setter does no
    /// range check.
    /// </summary>
    public int PageCount
    {
        get
        {
            return this.pageCount;
        }
        set
        {
            this.pageCount = value;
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
            return this.producer;
        }
        set
        {
            this.producer = value;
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
            return this.creationDate;
        }
        set
        {
            this.creationDate = value;
        }
    }

    /// <summary>
    /// Bookmarks is a single string field with no structure of its own in this class.
    /// </summary>
    public string Bookmarks
    {
        get
        {
            return this.bookmarks;
        }
        set
        {
            this.bookmarks = value;
        }
    }

    public string Creator
    {
        get
        {
            return this.creator;
        }
        set
        {
            this.creator = value;
        }
    }

    public bool Encrypted
    {
        get
        {
            return this.encrypted;
        }
        set
        {
            this.encrypted = value;
        }
    }

    public bool PasswordProtected
    {
        get
        {
            return this.passwordProtected;
        }
        set
        {
            this.passwordProtected = value;
        }
    }

    public RectangleF PageRectangle
    {
        get
        {
            return this.pageRectangle;
        }
        set
        {
            this.pageRectangle = value;
        }
    }

    public string ModificationDate
    {
        get
        {
            return this.modificationDate;
        }
        set
        {
            this.modificationDate = value;
        }
    }

    public int AttachmentCount
    {
        get
        {
            return this.attachmentCount;
        }
        set
        {
            this.attachmentCount = value;
        }
    }

    /// <summary>
    /// StringEnumConverter makes Newtonsoft.Json write the enum member's name instead of its
    /// integer value, and read the name back on deserialization.
    /// </summary>
    [JsonConverter(typeof(StringEnumConverter))]
    public EncryptionAlgorithm EncryptionAlgorithm
    {
        get
        {
            return this.encryptionAlgorithm;
        }
        set
        {
            this.encryptionAlgorithm = value;
        }
    }

    public bool PermissionPrinting
    {
        get
        {
            return this.permissionPrinting;
        }
        set
        {
            this.permissionPrinting = value;
        }
    }

    public bool PermissionModifyDocument
    {
        get
        {
            return this.permissionModifyDocument;
        }
        set
        {
            this.permissionModifyDocument = value;
        }
    }

    public bool PermissionContentExtraction
    {
        get
        {
            return this.permissionContentExtraction;
        }
        set
        {
            this.permissionContentExtraction = value;
        }
    }

    public bool PermissionModifyAnnotations
    {
        get
        {
            return this.permissionModifyAnnotations;
        }
        set
        {
            this.permissionModifyAnnotations = value;
        }
    }

    public bool PermissionFillForms
    {
        get
        {
            return this.permissionFillForms;
        }
        set
        {
            this.permissionFillForms = value;
        }
    }

    public bool PermissionAccessibility
    {
        get
        {
            return this.permissionAccessibility;
        }
        set
        {
            this.permissionAccessibility = value;
        }
    }

    public bool PermissionAssemble
    {
        get
        {
            return this.permissionAssemble;
        }
        set
        {
            this.permissionAssemble = value;
        }
    }

    public bool PermissionHighQualityPrint
    {
        get
        {
            return this.permissionHighQualityPrint;
        }
        set
        {
            this.permissionHighQualityPrint = value;
        }
    }

    /// <summary>
    /// NullValueHandling.Ignore omits the property from JSON output while it is null, whereas under
    /// default serializer settings null string properties without this attribute are written as
    /// null.
    /// </summary>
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

    /// <summary>
    /// Null here means no form-field data, and the attribute drops the whole FieldsInfo member from
    /// the JSON rather than writing null.
    /// </summary>
    [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
    public FieldsSummary FieldsInfo
    {
        get
        {
            return this.fieldsInfo;
        }
        set
        {
            this.fieldsInfo = value;
        }
    }
}
}
