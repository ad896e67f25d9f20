/*
 * Holds a kind value, a PictureFrame layout, an EmptyShapeXml options object and a flag. These are
 * either set through the properties after the parameterless constructor, or filled in from XML by
 * the reader constructor. That constructor parses the "t" attribute with
 * StyleConverter.ParseBorderStyle and then scans the element's descendants, building the layout
 * and options from recognised child elements and setting the flag when its marker element is
 * present.
 */
using System.Xml;

class ObjectImage
{
    private ValueKind kind;

    private PictureFrame layout;
    
    private EmptyShapeXml options;

    private bool isFlagged;

    public ObjectImage()
    { }

    public ObjectImage(XmlReader r, PackageContext package)
    {
        // When "t" is absent, Kind keeps its default value.
        string val = r.GetAttribute("t"); //type
        if (val != null) Kind = StyleConverter.ParseBorderStyle(val);

        // A self-closing element has no children to scan.
        if (r.IsEmptyElement) return;
        int startDepth = r.Depth;
        // Every start element below the opening one is checked, at any depth. A name that appears
        // again replaces the object built earlier.
        while (r.Read() && r.Depth > startDepth)
        {
            if (r.IsStartElement())
                 switch (r.LocalName)
                {
                        case "SharedStringItems":
                            layout = 
                                new PictureFrame(r, package);
                            break;
                        case "CommonNumbersItems":
                            options = 
                                new EmptyShapeXml(r);
                            break;
                        case "HasColorInfo":
                            // Only the element's presence is recorded; its content is not read.
                            isFlagged = true;
                            break;
                }
        }
    }

    public ValueKind Kind
    {
        get { return kind; }
        set { kind = value; }
    }

    public PictureFrame Layout
    {
        get { return layout; }
        set { layout = value; }
    }

    public EmptyShapeXml Options
    {
        get { return options; }
        set { options = value; }
    }

    public bool IsFlagged
    {
        get { return isFlagged; }
        set { isFlagged = value; }
    }
}
