/*
 * Turns a nested XML element into a tree of property holders: ObjectProperties reads its own
 * attributes, then hands child elements to ShapeOptions, ObjectImage and XmlAnchorReader, while
 * ShapeOptions in turn builds ConnectionInfo and ShapeInfo, and ConnectionInfo builds
 * ShapeLockFlags and two CellMarker objects. Each element-reading constructor expects the reader
 * to sit on its start element. It records that depth and reads on until a node comes back at or
 * above it, so it consumes its own subtree and leaves the caller's loop to go on from there.
 */
using System.Linq;
using System.Globalization;
using System.Xml;
using Bytescout.Spreadsheet.OpenXML;
using Bytescout.Spreadsheet.OpenXML.Types;
using Bytescout.Spreadsheet.MSODrawing;
using Bytescout.Spreadsheet.Core;
using Bytescout.Spreadsheet.Charts;
using Bytescout.Spreadsheet.Crypto;

/// <summary>
/// Properties of an embedded object of the anchor
/// </summary>
internal class ObjectProperties
{
    /// <summary>
    /// Stays false when the attribute is absent; the other fields stay null when their attribute or
    /// child element is missing.
    /// </summary>
    private bool _locksWithSheet;
    private ShapeOptions _shape = null;
    private ObjectImage _image = null;
    private XmlAnchorReader _extension = null;
    private string _macro = null;

    /// <summary>
    /// Create object properties by XmlReader
    /// </summary>
    /// <param name="reader">XmlReader object</param>
    /// <param name="context">Package the object belongs to</param>
    public ObjectProperties(XmlReader reader, PackageContext context)
    {
        // Attributes are read first because an empty element still carries them; GetAttribute does
        // not move the reader, so the IsEmptyElement check below still sees the start element.
        string attr = reader.GetAttribute("");
        if (attr != null)
            _locksWithSheet = StyleConverter.ParseFlag(attr);

        attr = reader.GetAttribute("");
        if (attr != null)
            _macro = attr;

        // An empty element has no children and no end tag, so reading on would consume the
        // parent's following siblings.
        if (reader.IsEmptyElement)
            return;

        // For example, with this element at depth 3, its children are at depth 4 and its end tag
        // is back at 3, which ends the loop.
        int depth = reader.Depth;

        while (reader.Read() && reader.Depth > depth)
        {
            // IsStartElement also skips whitespace and comments, so only element starts reach the
            // name checks.
            if (!reader.IsStartElement())
                continue;

            string name = reader.LocalName;

            // A repeated child replaces the object built from an earlier one. Unmatched children
            // are not skipped as a whole; the loop's Read descends into them, so their descendants
            // are checked against the same names.
            if (name == "")
                _shape = new ShapeOptions(reader);
            else if (name == "")
                _image = new ObjectImage(reader, context);
            else if (name == "")
                _extension = new XmlAnchorReader(reader);
        }
    }

    public ShapeOptions Shape
    {
        get { return _shape; }
        set { _shape = value; }
    }

    public XmlAnchorReader Extension
    {
        get { return _extension; }
        set { _extension = value; }
    }

    public ObjectImage Image
    {
        get { return _image; }
        set { _image = value; }
    }

    public bool LocksWithSheet
    {
        get { return _locksWithSheet; }
        set { _locksWithSheet = value; }
    }

    public string Macro
    {
        get { return _macro; }
        set { _macro = value; }
    }
}

/// <summary>
/// Lock flags of a shape read from attributes
/// </summary>
internal class ShapeLockFlags
{
    /// <summary>
    /// Each flag is false unless its attribute is present with the integer value 1.
    /// </summary>
    private bool _noGroup;
    private bool _noSelect;
    private bool _noRotate;
    private bool _noChangeAspect;
    private bool _noMove;
    private bool _noResize;
    private bool _noEditPoints;
    private bool _noAdjustHandles;
    private bool _noTextEdit;
    private bool _noCrop;

    /// <summary>
    /// Create lock flags by the attributes of the current element
    /// </summary>
    /// <param name="reader">XmlReader object</param>
    public ShapeLockFlags(XmlReader reader)
    {
        // Any integer other than 1 gives false, e.g. "0" or "2"; a non-integer value makes
        // int.Parse throw FormatException, which ends construction.
        while (reader.MoveToNextAttribute())
        {
            string name = reader.Name;

            if (name == "")
                NoGroup = int.Parse(reader.Value, CultureInfo.InvariantCulture) == 1;
            else if (name == "")
                NoSelect = int.Parse(reader.Value, CultureInfo.InvariantCulture) == 1;
            else if (name == "")
                NoRotate = int.Parse(reader.Value, CultureInfo.InvariantCulture) == 1;
            else if (name == "")
                NoChangeAspect = int.Parse(reader.Value, CultureInfo.InvariantCulture) == 1;
            else if (name == "")
                NoMove = int.Parse(reader.Value, CultureInfo.InvariantCulture) == 1;
            else if (name == "")
                NoResize = int.Parse(reader.Value, CultureInfo.InvariantCulture) == 1;
            else if (name == "")
                NoEditPoints = int.Parse(reader.Value, CultureInfo.InvariantCulture) == 1;
            else if (name == "")
                NoAdjustHandles = int.Parse(reader.Value, CultureInfo.InvariantCulture) == 1;
            else if (name == "")
                NoTextEdit = int.Parse(reader.Value, CultureInfo.InvariantCulture) == 1;
            else if (name == "")
                NoCrop = int.Parse(reader.Value, CultureInfo.InvariantCulture) == 1;
        }

        // Puts the reader back from the last attribute onto the element, so the caller's next Read
        // starts from the element itself.
        reader.MoveToElement();
    }

    public bool NoGroup
    {
        get { return _noGroup; }
        set { _noGroup = value; }
    }

    public bool NoSelect
    {
        get { return _noSelect; }
        set { _noSelect = value; }
    }

    public bool NoRotate
    {
        get { return _noRotate; }
        set { _noRotate = value; }
    }

    public bool NoChangeAspect
    {
        get { return _noChangeAspect; }
        set { _noChangeAspect = value; }
    }

    public bool NoMove
    {
        get { return _noMove; }
        set { _noMove = value; }
    }

    public bool NoResize
    {
        get { return _noResize; }
        set { _noResize = value; }
    }

    public bool NoEditPoints
    {
        get { return _noEditPoints; }
        set { _noEditPoints = value; }
    }

    public bool NoAdjustHandles
    {
        get { return _noAdjustHandles; }
        set { _noAdjustHandles = value; }
    }

    public bool NoTextEdit
    {
        get { return _noTextEdit; }
        set { _noTextEdit = value; }
    }

    public bool NoCrop
    {
        get { return _noCrop; }
        set { _noCrop = value; }
    }
}

/// <summary>
/// Connection of a shape: lock flags and start and end markers
/// </summary>
internal class ConnectionInfo
{
    /// <summary>
    /// Each part stays null when its child element does not appear.
    /// </summary>
    private ShapeLockFlags _lockFlags = null;
    private CellMarker _fromMarker = null;
    private CellMarker _toMarker = null;

    /// <summary>
    /// Create connection info by XmlReader
    /// </summary>
    /// <param name="reader">XmlReader object</param>
    public ConnectionInfo(XmlReader reader)
    {
        // An empty element has no children to read, so all three parts stay null.
        if (reader.IsEmptyElement)
            return;

        int depth = reader.Depth;

        while (reader.Read() && reader.Depth > depth)
        {
            if (!reader.IsStartElement())
                continue;

            string name = reader.LocalName;

            // ShapeLockFlags reads only attributes, so any children of that element are visited by
            // this same loop. CellMarker leaves the reader on an attribute, and the next Read
            // still moves on to the following node.
            if (name == "")
                _lockFlags = new ShapeLockFlags(reader);
            else if (name == "")
                _fromMarker = new CellMarker(reader);
            else if (name == "")
                _toMarker = new CellMarker(reader);
        }
    }

    public ShapeLockFlags LockFlags
    {
        get { return _lockFlags; }
        set { _lockFlags = value; }
    }

    public CellMarker FromMarker
    {
        get { return _fromMarker; }
        set { _fromMarker = value; }
    }

    public CellMarker ToMarker
    {
        get { return _toMarker; }
        set { _toMarker = value; }
    }
}

/// <summary>
/// Options of a shape: connection and body
/// </summary>
internal class ShapeOptions
{
    /// <summary>
    /// Both parts stay null when the element is empty or lacks the matching child.
    /// </summary>
    private ConnectionInfo _connection = null;
    private ShapeInfo _body = null;

    /// <summary>
    /// Create shape options by XmlReader
    /// </summary>
    /// <param name="reader">XmlReader object</param>
    public ShapeOptions(XmlReader reader)
    {
        if (reader.IsEmptyElement)
            return;

        int depth = reader.Depth;

        while (reader.Read() && reader.Depth > depth)
        {
            if (!reader.IsStartElement())
                continue;

            string name = reader.LocalName;

            // ConnectionInfo reads its own subtree and stops on its end tag, which is deeper than
            // this depth, so this loop carries on with the next sibling.
            if (name == "")
                _connection = new ConnectionInfo(reader);
            else if (name == "")
                _body = new ShapeInfo(reader);
        }
    }

    public ConnectionInfo Connection
    {
        get { return _connection; }
        set { _connection = value; }
    }

    public ShapeInfo Body
    {
        get { return _body; }
        set { _body = value; }
    }
}
