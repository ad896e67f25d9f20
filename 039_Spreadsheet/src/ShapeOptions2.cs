/*
 * Keeps the visibility flag and the lock settings of a picture shape, built either from the shape
 * or from an element and its children, and writes them back as one element.
 */
using System.Xml;
using Bytescout.Spreadsheet.MSODrawing;
using Bytescout.Spreadsheet;



internal class ShapeOptions2
{
    /// <summary>
    /// Visible defaults to true and Anchor to a fresh PictureLockXml, so reading an element without
    /// that attribute or child leaves both usable.
    /// </summary>
    private bool visible = true;

    private PictureLockXml pictureLocks = new PictureLockXml();

    public ShapeOptions2( global::Bytescout.Spreadsheet.MSODrawing.PictureShape shape )
    {
        visible = shape.IsVisible;
        pictureLocks = new PictureLockXml( shape );
    }


    public ShapeOptions2( global::System.Xml.XmlReader reader )
    {
        string value = reader.GetAttribute( StringTable3.GetString( "0A0000120C", 0xF3AD ) );
        if ( value != null ) Visible = bool.Parse( value );

        if ( !reader.IsEmptyElement )
        {
            int depth = reader.Depth;

            while (reader.Read() &&
                   (reader.Depth > depth))
            {
                if ( reader.IsStartElement() )
                {
                    if ( reader.LocalName == StringTable3.GetString( "09001105", 0xF425 ) )
                    {
                        Anchor = new PictureLockXml( reader );
                    }
                }
            }
        }
    }

    public bool Visible { get { return visible; } set { visible = value; } }

    public PictureLockXml Anchor { get { return pictureLocks; } set { pictureLocks = value; } }

    public void WriteTo( global::System.Xml.XmlWriter writer )
    {
        writer.WriteStartElement( StringTable3.GetString( "100C0B0309001105", 0xF55C ) );

        Anchor.WriteXml( writer );

        // Only a hidden shape gets the visibility attribute; visible is the default and is left
        // out.
        if ( !visible )
        {
            writer.WriteAttributeString( StringTable3.GetString( "0A0000120C", 0xEFB7 ), StringTable3.GetString( "7979797979797A", 0xE28C ) );
        }

        writer.WriteEndElement();
    }
}
