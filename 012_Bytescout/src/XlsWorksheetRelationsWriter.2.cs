/*
 * Classes that turn chart and picture objects into XML elements and, for several of them, rebuild
 * the same objects from XML. ChartElements writes a chartsheet element: a sheetPr from
 * ChartReference, then an empty sheetView from EmptyMarker. PictureElements pairs a
 * ShapeProperties with a PictureLocks and writes them in that order inside one wrapper element.
 * The XmlReader constructors expect the reader on a start element and consume its whole subtree
 * with the same depth-bounded loop, so they leave the reader at the element's end tag.
 * PictureImage loads its bitmap from the package through a relationship id held in an attribute.
 */
using Bytescout.Spreadsheet;
using Bytescout.Spreadsheet.MSODrawing;
using Bytescout.Spreadsheet.Charts;

using System.Xml;
using System.Globalization;
using System.IO;
using System.Drawing;

/// <summary>
/// class ChartReference
/// </summary>
internal class ChartReference
{
    /// <summary>
    /// Written out as the sheetId attribute; the chart's Name becomes the name attribute.
    /// </summary>
    private int chartIndex;
    private string chartName;

    public ChartReference(Chart chart, int index)
    {
        this.chartIndex = index;
        this.chartName = chart.Name;
    }

    public void Write(XmlWriter xw)
    {
        xw.WriteStartElement("sheetPr");
        {
            xw.WriteAttributeString("sheetId", chartIndex.ToString());
            xw.WriteAttributeString("name", chartName);
        }
        xw.WriteEndElement();
    }
}

/// <summary>
/// class ChartParts
/// </summary>
internal class ChartParts
{
    private FontFlagsReader primaryPart;
    private PositionReader secondaryPart;
    private PositionReader tertiaryPart;

    /// <summary>
    /// Unrecognised children are skipped, and a repeated child replaces the part read earlier. An
    /// empty element leaves all three parts null.
    /// </summary>
    public ChartParts(XmlReader xr)
    {
        if (!xr.IsEmptyElement)
        {
            int depth = xr.Depth;
            // Read stops on the end tag, where Depth equals the start depth again, so only this
            // element's descendants are visited.
            while (xr.Read() && xr.Depth > depth)
            {
                if (xr.IsStartElement())
                {
                    string name = xr.LocalName;
                    if (name == StringDecoder.Decode(XorHelper.XorString("", 59544), 61233))
                    {
                        primaryPart = new FontFlagsReader(xr);
                    }
                    else if (name == StringDecoder.Decode(XorHelper.XorString("", 57354), 62777))
                    {
                        // Secondary and tertiary parts share the PositionReader type and differ
                        // only in the child name that selects them.
                        secondaryPart = new PositionReader(xr);
                    }
                    else if (name == StringDecoder.Decode(XorHelper.XorString("", 58725), 60866))
                    {
                        tertiaryPart = new PositionReader(xr);
                    }
                }
            }
        }
    }

    public FontFlagsReader PrimaryPart
    {
        get { return primaryPart; }
        set { primaryPart = value; }
    }

    public PositionReader SecondaryPart
    {
        get { return secondaryPart; }
        set { secondaryPart = value; }
    }

    public PositionReader TertiaryPart
    {
        get { return tertiaryPart; }
        set { tertiaryPart = value; }
    }
}

/// <summary>
/// class ChartSpace
/// </summary>
internal class ChartSpace
{
    private ChartParts layoutParts;
    private ShapeProperties shapePart;

    /// <summary>
    /// Uses the same subtree loop as ChartParts; a child that never appears leaves its part null.
    /// </summary>
    public ChartSpace(XmlReader xr)
    {
        if (!xr.IsEmptyElement)
        {
            int depth = xr.Depth;
            while (xr.Read() && xr.Depth > depth)
            {
                if (xr.IsStartElement())
                {
                    string name = xr.LocalName;
                    if (name == StringDecoder.Decode(XorHelper.XorString("", 59690), 59741))
                    {
                        layoutParts = new ChartParts(xr);
                    }
                    else if (name == StringDecoder.Decode(XorHelper.XorString("", 57699), 59625))
                    {
                        shapePart = new ShapeProperties(xr);
                    }
                }
            }
        }
    }

    public ChartParts LayoutParts
    {
        get { return layoutParts; }
        set { layoutParts = value; }
    }

    public ShapeProperties ShapePart
    {
        get { return shapePart; }
        set { shapePart = value; }
    }
}

/// <summary>
/// class ShapeProperties
/// </summary>
internal class ShapeProperties
{
    private string description;
    private bool hidden;
    private int id;
    private string name;
    private string title;

    /// <summary>
    /// Description and title start null and hidden starts false, so Write emits only sheetId and
    /// name for a shape built this way.
    /// </summary>
    public ShapeProperties(PictureShape shape, int id)
    {
        this.description = null;
        this.hidden = false;
        this.id = id;
        this.name = shape.Name;
        this.title = null;
    }

    /// <summary>
    /// Reads attributes only, not child elements. bool.Parse and int.Parse throw FormatException on
    /// text they cannot parse, for example "yes" for the hidden flag or "1.5" for sheetId. The id
    /// is parsed with the invariant culture.
    /// </summary>
    public ShapeProperties(XmlReader xr)
    {
        while (xr.MoveToNextAttribute())
        {
            string attributeName = xr.Name;
            if (attributeName == null)
                continue;

            if (attributeName == StringDecoder.Decode(XorHelper.XorString("", 59782), 63456))
                Description = xr.Value;
            else if (attributeName == StringDecoder.Decode(XorHelper.XorString("", 63706), 57597))
                Hidden = bool.Parse(xr.Value);
            else if (attributeName == "sheetId")
                Id = int.Parse(xr.Value, CultureInfo.InvariantCulture);
            else if (attributeName == "name")
                Name = xr.Value;
            else if (attributeName == StringDecoder.Decode(XorHelper.XorString("", 59162), 63273))
                Title = xr.Value;
        }
        // Moves the reader back from the last attribute to the element, so the caller's
        // IsEmptyElement and Depth checks still refer to this element.
        xr.MoveToElement();
    }

    public string Description
    {
        get { return description; }
        set { description = value; }
    }

    public bool Hidden
    {
        get { return hidden; }
        set { hidden = value; }
    }

    public int Id
    {
        get { return id; }
        set { id = value; }
    }

    public string Name
    {
        get { return name; }
        set { name = value; }
    }

    public string Title
    {
        get { return title; }
        set { title = value; }
    }

    /// <summary>
    /// sheetId and name are always written. Description and title are written only when they are
    /// non-null, and the hidden attribute only when it is true, always with the same fixed value.
    /// </summary>
    public void Write(XmlWriter xw)
    {
        xw.WriteStartElement("sheetPr");
        xw.WriteAttributeString("sheetId", id.ToString());
        xw.WriteAttributeString("name", name);
        if (description != null)
        {
            xw.WriteAttributeString(StringDecoder.Decode(XorHelper.XorString("", 59782), 63456), description);
        }
        if (hidden)
        {
            xw.WriteAttributeString(StringDecoder.Decode(XorHelper.XorString("", 63706), 57597), StringDecoder.Decode(XorHelper.XorString("", 57490), 58692));
        }
        if (title != null)
        {
            xw.WriteAttributeString(StringDecoder.Decode(XorHelper.XorString("", 59162), 63273), title);
        }
        xw.WriteEndElement();
    }
}

/// <summary>
/// class EmptyMarker
/// </summary>
internal class EmptyMarker
{
    /// <summary>
    /// Writes a sheetView element with no attributes or content.
    /// </summary>
    public void Write(XmlWriter xw)
    {
        xw.WriteStartElement("sheetView");
        xw.WriteEndElement();
    }
}

/// <summary>
/// class ChartElements
/// </summary>
internal class ChartElements
{
    private ChartReference chartReference;
    private EmptyMarker emptyMarker;

    public ChartElements(Chart chart, int chartIndex)
    {
        chartReference  = new ChartReference(chart, chartIndex);
        emptyMarker     = new EmptyMarker();
    }

    /// <summary>
    /// Writes the chart reference first and the empty sheetView second, both inside chartsheet.
    /// </summary>
    public void Write(XmlWriter xw)
    {
        xw.WriteStartElement("chartsheet");
        {
            chartReference.Write(xw);
            emptyMarker.Write(xw);
        }
        xw.WriteEndElement();
    }
}

/// <summary>
/// class PictureLocks
/// </summary>
internal class PictureLocks
{
    /// <summary>
    /// These defaults stay in place when the XML constructor finds neither the attribute nor the
    /// child element.
    /// </summary>
    private bool enabled = true;
    private PictureOptions locks = new PictureOptions();

    public PictureLocks(PictureShape shape)
    {
        // The enabled flag comes from the shape's isScaled value, and the lock options are built
        // from the same shape.
        enabled = shape.isScaled;
        locks = new PictureOptions(shape);
    }

    public PictureLocks(XmlReader xr)
    {
        // When the attribute is absent, Enabled stays true. A value that bool.Parse rejects throws
        // FormatException.
        string value = xr.GetAttribute(StringDecoder.Decode(XorHelper.XorString("", 63108), 59191));
        if (value != null)
        {
            Enabled = bool.Parse(value);
        }
        if (!xr.IsEmptyElement)
        {
            int depth = xr.Depth;
            while (xr.Read() && xr.Depth > depth)
            {
                if (xr.IsStartElement())
                {
                    if (xr.LocalName == StringDecoder.Decode(XorHelper.XorString("", 58564), 58695))
                    {
                        Locks = new PictureOptions(xr);
                    }
                }
            }
        }
    }

    public bool Enabled
    {
        get { return enabled; }
        set { enabled = value; }
    }

    public PictureOptions Locks
    {
        get { return locks; }
        set { locks = value; }
    }

    /// <summary>
    /// The enabled attribute is written only when enabled is false, so the default true is
    /// expressed by leaving the attribute out.
    /// </summary>
    public void Write(XmlWriter xw)
    {
        xw.WriteStartElement(StringDecoder.Decode(XorHelper.XorString("", 63032), 58989));
        locks.WriteXml(xw);
        if (!enabled)
        {
            xw.WriteAttributeString(StringDecoder.Decode(XorHelper.XorString("", 63108), 59191), StringDecoder.Decode(XorHelper.XorString("", 62928), 61428));
        }
        xw.WriteEndElement();
    }
}

/// <summary>
/// class PictureElements
/// </summary>
internal class PictureElements
{
    private ShapeProperties shapeProperties;
    private PictureLocks locks;

    public PictureElements(PictureShape shape, int id)
    {
        shapeProperties = new ShapeProperties(shape, id);
        locks = new PictureLocks(shape);
    }

    /// <summary>
    /// A part whose child element is missing stays null. Write calls both parts, so both must be
    /// set before it is called.
    /// </summary>
    public PictureElements(XmlReader xr)
    {
        if (!xr.IsEmptyElement)
        {
            int depth = xr.Depth;
            while (xr.Read() && xr.Depth > depth)
            {
                if (xr.IsStartElement())
                {
                    string name = xr.LocalName;
                    if (name == StringDecoder.Decode(XorHelper.XorString("", 57699), 59625))
                    {
                        ShapeProperties = new ShapeProperties(xr);
                    }
                    else if (name == StringDecoder.Decode(XorHelper.XorString("", 63699), 58644))
                    {
                        Locks = new PictureLocks(xr);
                    }
                }
            }
        }
    }

    public ShapeProperties ShapeProperties
    {
        get { return shapeProperties; }
        set { shapeProperties = value; }
    }

    public PictureLocks Locks
    {
        get { return locks; }
        set { locks = value; }
    }

    public void Write(XmlWriter xw)
    {
        // Output order is fixed: shape properties first, then locks.
        xw.WriteStartElement(StringDecoder.Decode(XorHelper.XorString("", 62197), 60223));
        shapeProperties.Write(xw);
        locks.Write(xw);
        xw.WriteEndElement();
    }
}

/// <summary>
/// class ChartOffset
/// </summary>
internal class ChartOffset
{
    private int offsetX;
    private int offsetY;

    public ChartOffset(Chart chart)
    {
        offsetX = 0;
        offsetY = 0;
    }

    /// <summary>
    /// Both offsets are set only in the constructor, to zero, so the two attributes are always
    /// written as "0".
    /// </summary>
    public void Write(XmlWriter xw)
    {
        xw.WriteStartElement(StringDecoder.Decode(XorHelper.XorString("", 58504), 57990));
        xw.WriteAttributeString(StringDecoder.Decode(XorHelper.XorString("", 61258), 63636), offsetX.ToString());
        xw.WriteAttributeString(StringDecoder.Decode(XorHelper.XorString("", 62156), 59159), offsetY.ToString());
        xw.WriteEndElement();
    }
}

/// <summary>
/// class PictureImage
/// </summary>
internal class PictureImage
{
    private Image image;

    public PictureImage()
    {
        image = null;
    }

    /// <summary>
    /// If the attribute is absent, Image stays null. Otherwise the relationship's Third value is
    /// resolved against the relationships' base path, and the resulting package entry is decoded
    /// into a Bitmap. The Bitmap constructor throws ArgumentException if the stream is not a valid
    /// image.
    /// </summary>
    public PictureImage(XmlReader xr, PackageContext context)
    {
        string relationId = xr.GetAttribute(StringDecoder.Decode(XorHelper.XorString("", 61831), 57373));
        if (relationId != null)
        {
            LinkInfo info = context.Relationships[relationId];
            string path = XlsxStyleConverter.CombineRelativePath(context.Relationships.BasePath, info.Third);
            Stream stream = context.FindEntryStream(path);
            Image = new Bitmap(stream);
        }
    }

    public Image Image
    {
        get { return image; }
        set { image = value; }
    }

    public void Write(string relationId, XmlWriter xw)
    {
        xw.WriteStartElement(StringDecoder.Decode(XorHelper.XorString("", 60727), 58085));
        // Uses the prefix, local name, namespace, value overload with a null namespace. The local
        // name written here is the prefix used by the next attribute.
        xw.WriteAttributeString(StringDecoder.Decode(XorHelper.XorString("", 62507), 62425), StringDecoder.Decode(XorHelper.XorString("", 58553), 62553), null, StringDecoder.Decode(XorHelper.XorString("", 63312), 62865));
        // This attribute carries the caller's relationId, which links the element to the image
        // part.
        xw.WriteAttributeString(StringDecoder.Decode(XorHelper.XorString("", 58553), 62553), StringDecoder.Decode(XorHelper.XorString("", 57938), 59014), null, relationId);
        xw.WriteAttributeString(StringDecoder.Decode(XorHelper.XorString("", 62976), 62426), StringDecoder.Decode(XorHelper.XorString("", 61049), 63270));
        xw.WriteEndElement();
    }
}
