using System;
using System.Xml;
using System.Globalization;
using Bytescout.Spreadsheet;
using Bytescout.Spreadsheet.OpenXML.Types;
using Bytescout.Spreadsheet.MSODrawing;
using Bytescout.Spreadsheet.Core;
using Bytescout.Spreadsheet.Charts;

/// <summary>
/// This class represents drawing anchor object, which places a picture or a chart on the sheet
/// </summary>
internal class DrawingAnchor
{
    /// <summary>
    /// Type of the anchor
    /// </summary>
    private DrawingAnchorKind _type;
    /// <summary>
    /// Edit Type of the Anchor
    /// </summary>
    private AnchorEditType _editType;
    /// <summary>
    /// Lock and print flags of the anchor
    /// </summary>
    private ShapeLocks _msoData;
    /// <summary>
    /// Coordinates of the top left point of the bottom relatively drawing
    /// </summary>
    private ShapeAnchor _from;
    /// <summary>
    /// Coordinates of the bottom right point of the bottom relatively drawing
    /// </summary>
    private ShapeAnchor _to;
    /// <summary>
    /// Object the anchor was created for
    /// </summary>
    private object _source;
    /// <summary>
    /// Position of the object
    /// </summary>
    private int _x;
    private int _y;
    /// <summary>
    /// Size of the object
    /// </summary>
    private int _cx;
    private int _cy;
    /// <summary>
    /// Specific for pictures
    /// The object, representing the picture
    /// </summary>
    private PictureShapeXml _pictureProperties = null;
    /// <summary>
    /// Chart written inside the anchor
    /// </summary>
    private ChartWriter _gObject = null;
    /// <summary>
    /// Properties of the embedded object
    /// </summary>
    private ObjectProperties _properties = null;
    /// <summary>
    /// drawing anchor can have alternative content for some specific formulas
    /// </summary>
    private SheetPart _alternateContent = null;

    /// <summary>
    /// Do nothing creation of the object
    /// </summary>
    /// <param name="type"></param>
    public DrawingAnchor(DrawingAnchorKind type)
    {
        _type = type;
        _editType = AnchorEditType.twoCell;
    }

    /// <summary>
    /// Load an Anchor from XML fragment given
    /// </summary>
    /// <param name="parentCellFile"></param>
    /// <param name="xmlr"></param>
    public DrawingAnchor(PackageContext parentCellFile, XmlReader xmlr)
    {
        string outerXML = xmlr.ReadOuterXml();
        _alternateContent = new SheetPart(parentCellFile, outerXML);
        if (_alternateContent.Data == null)
            _alternateContent = null;

        XmlTextReader xmlReader = new XmlTextReader(new System.IO.StringReader(outerXML));
        
        while (xmlReader.Read())
        {
            if (!xmlReader.IsStartElement())
                continue;

            switch (xmlReader.LocalName)
            {
                case "absoluteAnchor":
                    LoadAbsoluteAnchorFromXml(parentCellFile, xmlReader);
                    break;
                case "oneCellAnchor":
                    LoadOneCellAnchorFromXml(parentCellFile, xmlReader);
                    break;
                case "twoCellAnchor":
                case "":
                    LoadTwoCellAnchorFromXml(parentCellFile, xmlReader);
                    break;
                default:
                    throw new OpenXMLParserException("One of the anchors was corrupted!");
            }
        }

        xmlReader.Close();
    }

    /// <summary>
    /// Create anchor object from the picture shape
    /// </summary>
    /// <param name="shape">PictureShape object which properties we'll use</param>
    /// <param name="parent">Image part the anchor belongs to</param>
    /// <param name="objNum">Number of the object</param>
    public DrawingAnchor(PictureShape shape, ImagePart parent, int objNum)
    {
        _type = DrawingAnchorKind.imageAnchor;
        _source = parent;

        switch(shape.PlacementType)
        {
            case Placement.FreeFloating:
                _editType = AnchorEditType.absolute;
                break;
            case Placement.Move:
                _editType = AnchorEditType.oneCell;
                break;
            case Placement.MoveAndSize:
                _editType = AnchorEditType.twoCell;
                break;
        }

        _msoData = new ShapeLocks(shape);
        _from = new ShapeAnchor(shape, true);
        _to = new ShapeAnchor(shape, false);
        _pictureProperties = new PictureShapeXml(shape, objNum);
        _gObject = null;
        _properties = null;

        _alternateContent = shape.MsOffRep;
    }

    /// <summary>
    /// Object the anchor was created for
    /// </summary>
    public object Source
    {
        get { return _source; }
    }

    /// <summary>
    /// Type of the anchor
    /// </summary>
    public DrawingAnchorKind Type
    {
        get { return _type; }
        set { _type = value; }
    }

    /// <summary>
    /// Anchor behaviour type
    /// </summary>
    public AnchorEditType EditType
    {
        get { return _editType; }
        set { _editType = value; }
    }

    /// <summary>
    /// Lock and print flags of the anchor
    /// </summary>
    public ShapeLocks Locks
    {
        get { return _msoData; }
        set { _msoData = value; }
    }

    /// <summary>
    /// Properties of the embedded object
    /// </summary>
    public ObjectProperties Properties
    {
        get { return _properties; }
        set { _properties = value; }
    }

    /// <summary>
    /// Position of the point
    /// </summary>
    public ShapeAnchor FromAnchor
    {
        get { return _from; }
        set { _from = value; }
    }

    /// <summary>
    /// End position of the point
    /// </summary>
    public ShapeAnchor ToAnchor
    {
        get { return _to; }
        set { _to = value; }
    }

    /// <summary>
    /// Specific for pictures
    /// Details of the picture
    /// </summary>
    public PictureShapeXml Transform
    {
        get { return _pictureProperties; }
        set { _pictureProperties = value; }
    }

    /// <summary>
    /// Alternative content of the anchor
    /// </summary>
    public SheetPart ShapeInfo
    {
        get { return _alternateContent; }
    }

    /// <summary>
    /// Save anchor to xlsx file in XML format
    /// Writes an string by transmitted xmlFragment
    /// </summary>
    /// <param name="xmlw">XmlWriter object</param>
    public void WriteShape(XmlWriter xmlw, string xmlFragment)
    {
        if(_alternateContent != null)
            WriteAlternateContent(xmlw, xmlFragment);
        else if(_type == DrawingAnchorKind.chartAnchor)
            WriteChartString(xmlw, xmlFragment);
        else if(_type == DrawingAnchorKind.imageAnchor)
            WriteAnchorFragment(xmlw, xmlFragment);
    }

    private void WriteAlternateContent(XmlWriter xmlw, string xmlFragment)
    {
        _alternateContent.RelationId = xmlFragment;
        _alternateContent.SheetName = _pictureProperties.Anchor.ShapeInfo.ShapeId.ToString(CultureInfo.InvariantCulture);
        xmlw.WriteRaw(_alternateContent.XmlText);
    }

    /// <summary>
    /// Writes an XML fragment with the position and size of the anchor
    /// </summary>
    /// <param name="xmlw">XmlWriter object</param>
    /// <param name="fragment">String which describes a shape</param>
    private void WriteChartString(XmlWriter xmlw, string fragment)
    {
        xmlw.WriteStartElement("");

        xmlw.WriteStartElement("");
        xmlw.WriteAttributeString("", _x.ToString(CultureInfo.InvariantCulture));
        xmlw.WriteAttributeString("", _y.ToString(CultureInfo.InvariantCulture));
        xmlw.WriteEndElement();

        xmlw.WriteStartElement("");
        xmlw.WriteAttributeString("", _cx.ToString(CultureInfo.InvariantCulture));
        xmlw.WriteAttributeString("", _cy.ToString(CultureInfo.InvariantCulture));
        xmlw.WriteEndElement();

        if (_pictureProperties != null)
            _pictureProperties.WriteXml(xmlw, fragment);
        else if (_gObject != null)
            _gObject.WriteChart(xmlw, fragment);
        else
            throw new InvalidOperationException();

        _msoData.WriteLocks(xmlw);

        xmlw.WriteEndElement();
    }

    /// <summary>
    /// Writes an XML fragment populated with anchor data to xmlw, when the anchor is bound to two cells
    /// </summary>
    /// <param name="xmlw">XmlWriter object</param>
    /// <param name="xmlFragment">String which describes a shape</param>
    private void WriteAnchorFragment(XmlWriter xmlw, string xmlFragment)
    {
        xmlw.WriteStartElement("");
        xmlw.WriteAttributeString("", _editType.ToString());

        _from.WriteXml(xmlw, "", "");
        _to.WriteXml(xmlw, "", "");

        if (_pictureProperties != null)
            _pictureProperties.WriteXml(xmlw, xmlFragment);
        else if (_gObject != null)
            _gObject.WriteChart(xmlw, xmlFragment);
        else
            throw new InvalidOperationException();

        _msoData.WriteLocks(xmlw);

        xmlw.WriteEndElement();
    }

    /// <summary>
    /// Writes the start and end points of the anchor
    /// </summary>
    /// <param name="xmlw">XmlWriter object</param>
    public void WriteNonVisualProperties(XmlWriter xmlw)
    {
        xmlw.WriteStartElement("");
        xmlw.WriteAttributeString("", "");
        xmlw.WriteAttributeString("", "");

        _from.WriteXml(xmlw, "", "");
        _to.WriteXml(xmlw, "", "");

        xmlw.WriteEndElement();
    }

    /// <summary>
    /// Method takes an anchor which has no cell coordinates
    /// </summary>
    /// <param name="textr">XmlReader object in needed position</param>
    private void LoadAbsoluteAnchorFromXml(PackageContext parentCellFile, XmlReader textr)
    {
        _type = DrawingAnchorKind.chartAnchor;

        if (textr.IsEmptyElement)
            return;

        int depth = textr.Depth;

        while (textr.Read() && textr.Depth > depth)
        {
            if (!textr.IsStartElement())
                continue;

            if (textr.LocalName == "clientData")
                Locks = new ShapeLocks(textr);
            else if (textr.LocalName == "txSp")
                Properties = new ObjectProperties(textr, parentCellFile);
            else if (textr.LocalName == "pic")
                Transform = new PictureShapeXml(textr, parentCellFile);
        }
    }

    /// <summary>
    ///  Method takes an anchor which is bound to one cell
    /// </summary>
    /// <param name="textr">XML Reader</param>
    private void LoadOneCellAnchorFromXml(PackageContext parentCellFile, XmlReader textr)
    {
        _type = DrawingAnchorKind.chartAnchor;

        if (textr.IsEmptyElement)
            return;

        int depth = textr.Depth;

        while (textr.Read() && textr.Depth > depth)
        {
            if (!textr.IsStartElement())
                continue;

            if (textr.LocalName == "clientData")
                Locks = new ShapeLocks(textr);
            else if (textr.LocalName == "txSp")
                Properties = new ObjectProperties(textr, parentCellFile);
            else if (textr.LocalName == "")
                FromAnchor = new ShapeAnchor(textr);
            else if (textr.LocalName == "pic")
                Transform = new PictureShapeXml(textr, parentCellFile);
        }
    }

    /// <summary>
    /// Method takes an anchor which is bound to two cells
    /// </summary>
    /// <param name="textr">XmlReader</param>
    private void LoadTwoCellAnchorFromXml(PackageContext parentCellFile, XmlReader textr)
    {
        _type = DrawingAnchorKind.imageAnchor;
        EditType = LoadEditTypeFromXml(textr);

        if (textr.IsEmptyElement)
            return;

        int depth = textr.Depth;

        while (textr.Read() && textr.Depth > depth)
        {
            if (!textr.IsStartElement())
                continue;

            if (textr.LocalName == "clientData")
                Locks = new ShapeLocks(textr);
            else if (textr.LocalName == "txSp")
                Properties = new ObjectProperties(textr, parentCellFile);
            // First left upper angle anchor
            else if (textr.LocalName == "")
                FromAnchor = new ShapeAnchor(textr);
            else if (textr.LocalName == "pic")
                Transform = new PictureShapeXml(textr, parentCellFile);
            // Second right lower angle anchor
            else if (textr.LocalName == "")
                ToAnchor = new ShapeAnchor(textr);
        }
    }

    private AnchorEditType LoadEditTypeFromXml(XmlReader textr)
    {
        AnchorEditType editType = AnchorEditType.twoCell;

        string attr = textr.GetAttribute("editAs");
        if (attr != null)
            editType = StyleConverter.ParseAnchorEditType(attr);

        return editType;
    }
}

/// <summary>
/// Every anchor can have client data about locking and printing
/// </summary>
internal struct ShapeLocks
{
    public bool locked;
    public bool printable;

    /// <summary>
    /// Create client data by shape properties
    /// </summary>
    /// <param name="shape"></param>
    public ShapeLocks(PictureShape shape)
    {
        this.locked = shape.Locked;
        this.printable = shape.Print;
    }

    /// <summary>
    /// Create client data for a chart
    /// </summary>
    /// <param name="shape"></param>
    public ShapeLocks(Chart shape)
    {
        this.locked = true;
        this.printable = true;
    }

    /// <summary>
    /// Create client data by XmlReader
    /// </summary>
    /// <param name="xmlr">XmlReader object</param>
    public ShapeLocks(XmlReader xmlr)
    {
        string attr = xmlr.GetAttribute("fLocksWithSheet");

        if (attr != null)
            this.locked = StyleConverter.ParseFlag(attr);
        else
            this.locked = true;

        attr = xmlr.GetAttribute("fPrintWithSheet");

        if (attr != null)
            this.printable = StyleConverter.ParseFlag(attr);
        else
            this.printable = true;
    }

    /// <summary>
    /// Create XML-fragment by object fields
    /// </summary>
    /// <param name="xmlw"></param>
    public void WriteLocks(XmlWriter xmlw)
    {
        xmlw.WriteStartElement("xdr:clientData");

        if(locked == false)
            xmlw.WriteAttributeString("fLocksWithSheet", "0");
        if (printable == false)
            xmlw.WriteAttributeString("fPrintWithSheet", "0");

        xmlw.WriteEndElement();
    }
}
