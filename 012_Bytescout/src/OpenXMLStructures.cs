/*
 * Places one picture or chart on a worksheet drawing and converts it between in-memory objects and
 * Open XML. A DrawingAnchor is built in one of two ways. From a PictureShape or Chart, it derives
 * the anchor kind, edit type, two AnchorMarker cell positions and LockSettings. From an XML
 * element, ImageData and nested parsers fill the same fields. WriteXml then either emits stored
 * raw picture XML or builds an absolute or two-cell anchor element: markers or position and size
 * first, then the shape or chart content, then the lock options. ImageData loads image bytes by
 * resolving a relationship id through the PackageContext.
 */
using System;
using System.IO;
using System.Xml;
using System.Globalization;
using Bytescout.Spreadsheet;
using Bytescout.Spreadsheet.MSODrawing;
using Bytescout.Spreadsheet.OpenXML.Types;

/// <summary>
/// At write time the content comes from the first non-null of picture data, shape part and chart
/// writer, in that order.
/// </summary>
internal class DrawingAnchor
{
    private ScopeKind _type;
    private AnchorEditType _nEditType;
    private LockSettings _objectProperties;
    private AnchorMarker _xdrBegin;
    private AnchorMarker _xdrEnd;
    private ShapeXmlPart _transform2d;
    private ChartXmlWriter2 _xlinkReference;
    private SheetReader _shapeProperties;
    private ImageData _geometryRectangle;
    /// <summary>
    /// Holds the ImagePart or ChartPart given to the object constructors and exposes it untyped
    /// through Context; it stays null for anchors parsed from XML or built from a kind alone.
    /// </summary>
    private object _native;
    /// <summary>
    /// _x, _y, _cx and _cy are position and size in EMUs. They are set only for a free-floating
    /// chart and read only by ProcessAbsoluteAnchor; otherwise they stay zero.
    /// </summary>
    private int _x;
    private int _y;
    private int _cx;
    private int _cy;

    /// <summary>
    /// Sets only the kind, with edit type twoCell; markers and lock settings keep struct defaults.
    /// Content must be assigned through ChartLink before WriteXml, or the two-cell and absolute
    /// writers throw InvalidOperationException.
    /// </summary>
    public DrawingAnchor(ScopeKind type)
    {
        _type = type;
        _nEditType = AnchorEditType.twoCell;
    }

    public DrawingAnchor(PackageContext wb, XmlReader wfsReader)
    {
        // ReadOuterXml returns the whole element as a string and moves wfsReader past it, so the
        // caller's reader continues at the next sibling; the string is then parsed twice.
        string wfsXml = wfsReader.ReadOuterXml();
        // ImageData scans the same XML for picture data and is kept only when image bytes were
        // loaded, which later makes WriteXml emit this raw XML instead of building an anchor.
        _geometryRectangle = new ImageData(wb, wfsXml);
        if (_geometryRectangle.Data == null)
        {
            _geometryRectangle = null;
        }
        // A second, independent reader walks the element, and each handler consumes its element's
        // children up to the closing tag. Every start element this loop reaches, including the
        // outermost one, must be from, to or ext, otherwise OpenXMLParserException is thrown.
        XmlTextReader reader = new XmlTextReader(new StringReader(wfsXml));
        while (reader.Read())
        {
            if (reader.IsStartElement())
            {
                switch (reader.LocalName)
                {
                    // The last handler run decides Kind: from and to set Absolute, while ext sets
                    // TwoCellAnchor and also reads the edit type.
                    case "from":
                        ParseXdrFrom(wb, reader);
                        break;
                    case "to":
                        ParseXdrTo(wb, reader);
                        break;
                    case "ext":
                        ParseXdrExt(wb, reader);
                        break;
                    default:
                        throw new OpenXMLParserException(StringDecoder.Decode(XorHelper.XorString("", 60753), 61849));
                }
            }
        }
        reader.Close();
    }

    /// <summary>
    /// Kind is TwoCellAnchor whatever the placement; only EditType follows PlacementType.
    /// </summary>
    public DrawingAnchor(PictureShape page, ImagePart imagePart, int shapeIndex)
    {
        _type = ScopeKind.TwoCellAnchor;
        _native = imagePart;
        // FreeFloating maps to absolute, Move to oneCell and MoveAndSize to twoCell; any other
        // value leaves the field at its default.
        switch (page.PlacementType)
        {
            case Placement.FreeFloating:
                _nEditType = AnchorEditType.absolute;
                break;
            case Placement.Move:
                _nEditType = AnchorEditType.oneCell;
                break;
            case Placement.MoveAndSize:
                _nEditType = AnchorEditType.twoCell;
                break;
            default:
                break;
        }
        _objectProperties = new LockSettings(page);
        _xdrBegin = new AnchorMarker(page, true);
        _xdrEnd = new AnchorMarker(page, false);
        // Both this shape part and the picture's ShapeData are kept. When ShapeData is non-null,
        // WriteXml writes it raw and WritePicture takes the alt text from this part's shape id.
        _transform2d = new ShapeXmlPart(page, shapeIndex);
        _xlinkReference = null;
        _shapeProperties = null;
        _geometryRectangle = page.ShapeData;
    }

    /// <summary>
    /// Unlike the picture constructor, Kind here follows the placement. Content comes from a
    /// ChartXmlWriter2, and _transform2d stays null so the write methods fall through to the chart
    /// writer.
    /// </summary>
    public DrawingAnchor(Bytescout.Spreadsheet.Charts.Chart chart, ChartPart chartPart, int shapeIndex)
    {
        _native = chartPart;
        switch (chart.PlacementType)
        {
            case Placement.FreeFloating:
                _nEditType = AnchorEditType.absolute;
                _type = ScopeKind.Absolute;
                // Only free-floating charts get an explicit position and size. Other placements
                // leave _x, _y, _cx and _cy at zero and rely on the cell markers alone.
                _x = XlsxStyleConverter.PointsToEmu(chart.ChartArea.Left);
                _y = XlsxStyleConverter.PointsToEmu(chart.ChartArea.Top);
                _cx = XlsxStyleConverter.PointsToEmu(chart.ChartArea.Width);
                _cy = XlsxStyleConverter.PointsToEmu(chart.ChartArea.Height);
                break;
            case Placement.Move:
                _nEditType = AnchorEditType.oneCell;
                // WriteXml has no branch for OneCellAnchor, so with this placement it writes no
                // element for the chart unless Kind is changed afterwards.
                _type = ScopeKind.OneCellAnchor;
                break;
            case Placement.MoveAndSize:
                _nEditType = AnchorEditType.twoCell;
                _type = ScopeKind.TwoCellAnchor;
                break;
            default:
                break;
        }
        // Chart lock settings are always locked and printable, so WriteLockOptions writes the
        // element with no attributes.
        _objectProperties = new LockSettings(chart);
        _xdrBegin = new AnchorMarker(chart, true);
        _xdrEnd = new AnchorMarker(chart, false);
        _transform2d = null;
        _xlinkReference = new ChartXmlWriter2(chart, shapeIndex);
        _shapeProperties = null;
        _geometryRectangle = null;
    }

    /// <summary>
    /// Null for anchors built from XML or from a kind alone.
    /// </summary>
    public object Context
    {
        get { return _native; }
    }

    public ScopeKind Kind
    {
        get { return _type; }
        set { _type = value; }
    }

    public AnchorEditType EditType
    {
        get { return _nEditType; }
        set { _nEditType = value; }
    }

    public AnchorMarker FromMarker
    {
        get { return _xdrBegin; }
        set { _xdrBegin = value; }
    }

    public LockSettings LockOptions
    {
        get { return _objectProperties; }
        set { _objectProperties = value; }
    }

    public ShapeXmlPart ChartLink
    {
        get { return _transform2d; }
        set { _transform2d = value; }
    }

    public SheetReader ShapeProperties
    {
        get { return _shapeProperties; }
        set { _shapeProperties = value; }
    }

    /// <summary>
    /// Non-null only when the XML parse loaded image bytes or a picture supplied ShapeData.
    /// </summary>
    public ImageData PictureData
    {
        get { return _geometryRectangle; }
    }

    public AnchorMarker ToMarker
    {
        get { return _xdrEnd; }
        set { _xdrEnd = value; }
    }

    /// <summary>
    /// Picture data takes precedence over Kind: when present, the stored XML is written raw and no
    /// anchor element is built here. Otherwise Absolute and TwoCellAnchor each have their own
    /// writer, and any other kind writes nothing.
    /// </summary>
    public void WriteXml(XmlWriter writer, string drawingNamespace)
    {
        if (_geometryRectangle != null)
        {
            WritePicture(writer, drawingNamespace);
            return;
        }
        switch (_type)
        {
            case ScopeKind.Absolute:
                ProcessAbsoluteAnchor(writer, drawingNamespace);
                return;
            case ScopeKind.TwoCellAnchor:
                ProcessTwoCellAnchor(writer, drawingNamespace);
                return;
            default:
                return;
        }
    }

    private void WritePicture(XmlWriter writer, string drawingNamespace)
    {
        // The drawingNamespace argument is stored as the relation id, and the alt text becomes the
        // shape id. _transform2d and its TextBody and ShapeProperties chain must therefore be set
        // before this call.
        _geometryRectangle.RelationId = drawingNamespace;
        _geometryRectangle.AltText = _transform2d.TextBody.ShapeProperties.Id.ToString(CultureInfo.InvariantCulture);
        // WriteRaw emits the stored string unchanged and unchecked, so it must already be
        // well-formed XML at this point in the surrounding document.
        writer.WriteRaw(_geometryRectangle.Xml);
    }

    /// <summary>
    /// Writes the edit type attribute from the enum member name (absolute, oneCell or twoCell),
    /// then the start and end markers, then the content, then the lock options element, in that
    /// order.
    /// </summary>
    private void ProcessTwoCellAnchor(XmlWriter writer, string drawingNamespace)
    {
        writer.WriteStartElement(StringDecoder.Decode(XorHelper.XorString("", 58476), 60787));
        writer.WriteAttributeString(StringDecoder.Decode(XorHelper.XorString("", 60740), 61626), _nEditType.ToString());
        _xdrBegin.WriteMarker(writer, true);
        _xdrEnd.WriteMarker(writer, false);
        // With neither a shape part nor a chart writer, InvalidOperationException is thrown after
        // the element and markers were already written, leaving the writer inside an open element.
        if (_transform2d != null)
        {
            _transform2d.WriteXml(writer, drawingNamespace);
        }
        else if (_xlinkReference != null)
        {
            _xlinkReference.WriteChart(writer, drawingNamespace);
        }
        else
        {
            throw new InvalidOperationException();
        }
        _objectProperties.WriteLockOptions(writer);
        writer.WriteEndElement();
    }

    /// <summary>
    /// Handles a to element: it marks the anchor Absolute and reads lock settings, shape
    /// properties, a marker and shape content from its children. The marker it finds is assigned to
    /// FromMarker, not ToMarker.
    /// </summary>
    private void ParseXdrTo(PackageContext wb, XmlReader reader)
    {
        _type = ScopeKind.Absolute;
        if (reader.IsEmptyElement)
        {
            return;
        }
        // Reading stops when the depth falls back to this element's level, leaving the reader on
        // the closing tag so the caller's Read moves to the next sibling; children with other
        // names are skipped.
        int depth = reader.Depth;
        while (reader.Read() && reader.Depth > depth)
        {
            if (!reader.IsStartElement())
            {
                continue;
            }
            if (reader.LocalName == StringDecoder.Decode(XorHelper.XorString("", 63126), 57536))
            {
                LockOptions = new LockSettings(reader);
            }
            else if (reader.LocalName == StringDecoder.Decode(XorHelper.XorString("", 60787), 61444))
            {
                ShapeProperties = new SheetReader(reader, wb);
            }
            else if (reader.LocalName == StringDecoder.Decode(XorHelper.XorString("", 58355), 61004))
            {
                FromMarker = new AnchorMarker(reader);
            }
            else if (reader.LocalName == StringDecoder.Decode(XorHelper.XorString("", 59344), 57662))
            {
                ChartLink = new ShapeXmlPart(reader, wb);
            }
        }
    }

    /// <summary>
    /// Handles an ext element: it marks the anchor TwoCellAnchor, reads the edit type, and is the
    /// only handler that also fills ToMarker.
    /// </summary>
    private void ParseXdrExt(PackageContext wb, XmlReader reader)
    {
        _type = ScopeKind.TwoCellAnchor;
        // The attribute must be read while the reader is still on the ext element, because after
        // the first Read below GetAttribute would look at a child.
        EditType = ReadEditType(reader);
        if (reader.IsEmptyElement)
        {
            return;
        }
        int depth = reader.Depth;
        while (reader.Read() && reader.Depth > depth)
        {
            if (!reader.IsStartElement())
            {
                continue;
            }
            if (reader.LocalName == StringDecoder.Decode(XorHelper.XorString("", 63126), 57536))
            {
                LockOptions = new LockSettings(reader);
            }
            else if (reader.LocalName == StringDecoder.Decode(XorHelper.XorString("", 60787), 61444))
            {
                ShapeProperties = new SheetReader(reader, wb);
            }
            else if (reader.LocalName == StringDecoder.Decode(XorHelper.XorString("", 58355), 61004))
            {
                FromMarker = new AnchorMarker(reader);
            }
            else if (reader.LocalName == StringDecoder.Decode(XorHelper.XorString("", 59344), 57662))
            {
                ChartLink = new ShapeXmlPart(reader, wb);
            }
            else if (reader.LocalName == StringDecoder.Decode(XorHelper.XorString("", 57526), 58439))
            {
                ToMarker = new AnchorMarker(reader);
            }
        }
    }

    /// <summary>
    /// Returns twoCell when the attribute is absent, which matches the default of the kind-only
    /// constructor.
    /// </summary>
    private AnchorEditType ReadEditType(XmlReader reader)
    {
        AnchorEditType editType = AnchorEditType.twoCell;
        string value = reader.GetAttribute(StringDecoder.Decode(XorHelper.XorString("", 60740), 61626));
        if (value != null)
        {
            editType = XlsxStyleConverter.ParseAnchorEditType(value);
        }
        return editType;
    }

    /// <summary>
    /// Writes a position element with the x and y EMUs and a size element with cx and cy, then
    /// content and lock options, with the same precedence and failure rule as the two-cell writer.
    /// Invariant culture keeps the numbers as plain digits, for example 914400, never a
    /// culture-grouped form.
    /// </summary>
    private void ProcessAbsoluteAnchor(XmlWriter writer, string drawingNamespace)
    {
        writer.WriteStartElement(StringDecoder.Decode(XorHelper.XorString("", 57438), 62417));
        writer.WriteStartElement(StringDecoder.Decode(XorHelper.XorString("", 62668), 60091));
        writer.WriteAttributeString(StringDecoder.Decode(XorHelper.XorString("", 61258), 63636), _x.ToString(CultureInfo.InvariantCulture));
        writer.WriteAttributeString(StringDecoder.Decode(XorHelper.XorString("", 62156), 59159), _y.ToString(CultureInfo.InvariantCulture));
        writer.WriteEndElement();
        writer.WriteStartElement(StringDecoder.Decode(XorHelper.XorString("", 60817), 60873));
        writer.WriteAttributeString(StringDecoder.Decode(XorHelper.XorString("", 58612), 58892), _cx.ToString(CultureInfo.InvariantCulture));
        writer.WriteAttributeString(StringDecoder.Decode(XorHelper.XorString("", 61430), 60381), _cy.ToString(CultureInfo.InvariantCulture));
        writer.WriteEndElement();
        if (_transform2d != null)
        {
            _transform2d.WriteXml(writer, drawingNamespace);
        }
        else if (_xlinkReference != null)
        {
            _xlinkReference.WriteChart(writer, drawingNamespace);
        }
        else
        {
            throw new InvalidOperationException();
        }
        _objectProperties.WriteLockOptions(writer);
        writer.WriteEndElement();
    }

    /// <summary>
    /// Handles a from element like ParseXdrTo, marking the anchor Absolute, but reads no marker,
    /// only lock settings, shape properties and shape content.
    /// </summary>
    private void ParseXdrFrom(PackageContext wb, XmlReader reader)
    {
        _type = ScopeKind.Absolute;
        if (reader.IsEmptyElement)
        {
            return;
        }
        int depth = reader.Depth;
        while (reader.Read() && reader.Depth > depth)
        {
            if (!reader.IsStartElement())
            {
                continue;
            }
            if (reader.LocalName == StringDecoder.Decode(XorHelper.XorString("", 63126), 57536))
            {
                LockOptions = new LockSettings(reader);
            }
            else if (reader.LocalName == StringDecoder.Decode(XorHelper.XorString("", 60787), 61444))
            {
                ShapeProperties = new SheetReader(reader, wb);
            }
            else if (reader.LocalName == StringDecoder.Decode(XorHelper.XorString("", 59344), 57662))
            {
                ChartLink = new ShapeXmlPart(reader, wb);
            }
        }
    }
}

/// <summary>
/// Holds the two flags of the lock options element. Both default to true, and only a false flag is
/// ever written, so reading back a written element restores the same pair.
/// </summary>
internal struct LockSettings
{
    public bool locked;
    public bool printable;

    public LockSettings(PictureShape shape)
    {
        locked = shape.Locked;
        printable = shape.Print;
    }

    public LockSettings(Bytescout.Spreadsheet.Charts.Chart chart)
    {
        // The chart argument is not read; both flags are simply true.
        locked = true;
        printable = true;
    }

    public LockSettings(XmlReader reader)
    {
        // A missing attribute means true. For example, an element carrying only the second
        // attribute, with a value ParseBoolean reads as false, yields locked true and printable
        // false.
        string attribute = reader.GetAttribute(StringDecoder.Decode(XorHelper.XorString("", 62784), 61097));
        if (attribute == null)
        {
            locked = true;
        }
        else
        {
            locked = XlsxStyleConverter.ParseBoolean(attribute);
        }
        attribute = reader.GetAttribute(StringDecoder.Decode(XorHelper.XorString("", 62600), 61616));
        if (attribute != null)
        {
            printable = XlsxStyleConverter.ParseBoolean(attribute);
        }
        else
        {
            printable = true;
        }
    }

    /// <summary>
    /// Each attribute is added only when its flag is false, with the same value for both, so the
    /// default pair true, true produces an empty element.
    /// </summary>
    public void WriteLockOptions(XmlWriter writer)
    {
        writer.WriteStartElement(StringDecoder.Decode(XorHelper.XorString("", 60116), 61808));
        if (!locked)
        {
            writer.WriteAttributeString(StringDecoder.Decode(XorHelper.XorString("", 62784), 61097), StringDecoder.Decode(XorHelper.XorString("", 62928), 61428));
        }
        if (!printable)
        {
            writer.WriteAttributeString(StringDecoder.Decode(XorHelper.XorString("", 62600), 61616), StringDecoder.Decode(XorHelper.XorString("", 62928), 61428));
        }
        writer.WriteEndElement();
    }
}

/// <summary>
/// Holds an anchor's raw XML together with the image bytes and package path it references, plus a
/// relation id and alt text.
/// </summary>
internal class ImageData
{
    private string _str;
    private byte[] _bytes;
    private string _fileName;
    private string _rId;
    private string _altText;

    public ImageData(PackageContext wb, string wfsXml)
    {
        _str = wfsXml;
        XmlTextReader reader = new XmlTextReader(new StringReader(_str));
        if (!reader.IsEmptyElement)
        {
            // Every element with the matching name is scanned. Inside it, one child kind loads
            // image bytes through Save and another reads the alt text through ReadDescription, so
            // later matches overwrite earlier ones.
            while (reader.Read())
            {
                if (!reader.IsStartElement() || !(reader.LocalName == StringDecoder.Decode(XorHelper.XorString("", 59344), 57662)))
                    continue;
                int depth = reader.Depth;
                while (reader.Read() && reader.Depth > depth)
                {
                    if (!reader.IsStartElement())
                        continue;
                    string localname = reader.LocalName;
                    if (localname == StringDecoder.Decode(XorHelper.XorString("", 60179), 60374))
                    {
                        Save(wb, reader);
                    }
                    else if (localname == StringDecoder.Decode(XorHelper.XorString("", 58186), 61517))
                    {
                        ReadDescription(reader);
                    }
                }
            }
        }
        reader.Close();
    }

    public string Xml
    {
        get { return _str; }
    }

    public byte[] Data
    {
        get { return _bytes; }
    }

    public string FileName
    {
        get { return _fileName; }
    }

    public string RelationId
    {
        get { return _rId; }
        set { _rId = value; }
    }

    public string AltText
    {
        get { return _altText; }
        set { _altText = value; }
    }

    /// <summary>
    /// Parses the file name from its first digit to its end, or returns -1 when there is no digit.
    /// For example, a path ending in image12.png gives image12, first digit at index 5, result 12.
    /// int.Parse throws if a non-digit follows that first digit.
    /// </summary>
    public int GetFileNumber()
    {
        string name = Path.GetFileNameWithoutExtension(_fileName);
        int start = -1;
        for (int i = 0; i < name.Length; i++)
        {
            if (char.IsDigit(name[i]))
            {
                start = i;
                break;
            }
        }
        if (start == -1)
        {
            return -1;
        }
        return int.Parse(name.Substring(start));
    }

    /// <summary>
    /// For each child carrying a relationship id, the id is looked up in the package relationships.
    /// Its target is combined with the relationships base path, and that entry's stream is read
    /// into _bytes. The last such child wins, and Data stays null if none has an id.
    /// </summary>
    private void Save(PackageContext wb, XmlReader reader)
    {
        if (reader.IsEmptyElement)
        {
            return;
        }
        int depth = reader.Depth;
        while (reader.Read() && reader.Depth > depth)
        {
            if (!reader.IsStartElement() || !(reader.LocalName == StringDecoder.Decode(XorHelper.XorString("", 61448), 59233)))
            {
                continue;
            }
            string id = reader.GetAttribute(StringDecoder.Decode(XorHelper.XorString("", 61831), 57373));
            if (id == null)
            {
                continue;
            }
            LinkInfo link = wb.Relationships[id];
            string path = XlsxStyleConverter.CombineRelativePath(wb.Relationships.BasePath, link.Third);
            Stream stream = wb.FindEntryStream(path);
            _bytes = new byte[stream.Length];
            // The stream length is narrowed to int for the count, so the entry must fit in a
            // single int-sized array.
            stream.Read(_bytes, 0, (int)stream.Length);
            _fileName = path;
            _rId = id;
        }
    }

    /// <summary>
    /// The alt text comes from the last matching descendant and is null if that element lacks the
    /// attribute.
    /// </summary>
    private void ReadDescription(XmlReader reader)
    {
        if (reader.IsEmptyElement)
        {
            return;
        }
        int depth = reader.Depth;
        while (reader.Read() && reader.Depth > depth)
        {
            if (reader.IsStartElement() && reader.LocalName == StringDecoder.Decode(XorHelper.XorString("", 57699), 59625))
            {
                _altText = reader.GetAttribute(StringDecoder.Decode(XorHelper.XorString("", 63525), 58314));
            }
        }
    }
}

/// <summary>
/// Holds one cell marker as four integers, each written as its own child element in field order:
/// columnOffset, rowOffset, column, row.
/// </summary>
internal struct AnchorMarker
{
    public int columnOffset;
    public int rowOffset;
    public int column;
    public int row;

    /// <summary>
    /// from selects the top-left corner, otherwise the bottom-right. Fields are filled
    /// positionally, and EMU offsets are narrowed to int. The written sequence is therefore left
    /// column, left EMU offset, top row, top EMU offset.
    /// </summary>
    public AnchorMarker(PictureShape shape, bool from)
    {
        if (from)
        {
            columnOffset = shape.LeftColumn;
            rowOffset = (int)shape.LeftOffsetEmu;
            column = shape.TopRow;
            row = (int)shape.TopOffsetEmu;
        }
        else
        {
            columnOffset = shape.RightColumn;
            rowOffset = (int)shape.RightOffsetEmu;
            column = shape.BottomRow;
            row = (int)shape.BottomOffsetEmu;
        }
    }

    /// <summary>
    /// Charts anchor to whole cells with zero offsets. For example, LeftColumn 2 and TopRow 5 give
    /// a start marker written as 2, 0, 5, 0.
    /// </summary>
    public AnchorMarker(Bytescout.Spreadsheet.Charts.Chart chart, bool from)
    {
        if (from)
        {
            columnOffset = chart.ChartArea.LeftColumn;
            rowOffset = 0;
            column = chart.ChartArea.TopRow;
            row = 0;
        }
        else
        {
            columnOffset = chart.ChartArea.RightColumn;
            rowOffset = 0;
            column = chart.ChartArea.BottomRow;
            row = 0;
        }
    }

    /// <summary>
    /// A struct constructor must assign every field before calling an instance method, hence the
    /// zeroing first; children missing from the XML leave their field at 0.
    /// </summary>
    public AnchorMarker(XmlReader reader)
    {
        columnOffset = 0;
        rowOffset = 0;
        column = 0;
        row = 0;
        FillContent(reader);
    }

    /// <summary>
    /// left selects the start-marker element name, otherwise the end-marker one; the four children
    /// follow in the same field order FillContent reads.
    /// </summary>
    public void WriteMarker(XmlWriter writer, bool left)
    {
        if (left)
        {
            writer.WriteStartElement(StringDecoder.Decode(XorHelper.XorString("", 63507), 62534));
        }
        else
        {
            writer.WriteStartElement(StringDecoder.Decode(XorHelper.XorString("", 58954), 58921));
        }
        writer.WriteStartElement(StringDecoder.Decode(XorHelper.XorString("", 61223), 60300));
        writer.WriteString(columnOffset.ToString());
        writer.WriteEndElement();
        writer.WriteStartElement(StringDecoder.Decode(XorHelper.XorString("", 57716), 62854));
        writer.WriteString(rowOffset.ToString());
        writer.WriteEndElement();
        writer.WriteStartElement(StringDecoder.Decode(XorHelper.XorString("", 59827), 61116));
        writer.WriteString(column.ToString());
        writer.WriteEndElement();
        writer.WriteStartElement(StringDecoder.Decode(XorHelper.XorString("", 62729), 59201));
        writer.WriteString(row.ToString());
        writer.WriteEndElement();
        writer.WriteEndElement();
    }

    /// <summary>
    /// ReadString takes each child's text. int.Parse throws FormatException on non-integer text and
    /// OverflowException outside the int range. A repeated child overwrites the earlier value.
    /// </summary>
    private void FillContent(XmlReader reader)
    {
        if (reader.IsEmptyElement)
        {
            return;
        }
        int depth = reader.Depth;
        while (reader.Read() && reader.Depth > depth)
        {
            if (!reader.IsStartElement())
            {
                continue;
            }
            string localname = reader.LocalName;
            if (localname == StringDecoder.Decode(XorHelper.XorString("", 62878), 59709))
            {
                columnOffset = int.Parse(reader.ReadString(), CultureInfo.InvariantCulture);
            }
            else if (localname == StringDecoder.Decode(XorHelper.XorString("", 59508), 60041))
            {
                rowOffset = int.Parse(reader.ReadString(), CultureInfo.InvariantCulture);
            }
            else if (localname == StringDecoder.Decode(XorHelper.XorString("", 61480), 63384))
            {
                column = int.Parse(reader.ReadString(), CultureInfo.InvariantCulture);
            }
            else if (localname == StringDecoder.Decode(XorHelper.XorString("", 63458), 57534))
            {
                row = int.Parse(reader.ReadString(), CultureInfo.InvariantCulture);
            }
        }
    }
}
