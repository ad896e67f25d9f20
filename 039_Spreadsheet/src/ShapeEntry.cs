/*
 * Pairs the identity record of a shape with its display options and writes both inside one wrapper
 * element. A shape and an id fill both parts directly, while the reader constructor fills each
 * part only if its child element appears.
 */
using System.Xml;
using Bytescout.Spreadsheet.MSODrawing;
using Bytescout.Spreadsheet;



internal class ShapeEntry
{
    private ShapeInfo info;

    private ShapeOptions2 options = null;

    public ShapeEntry( global::Bytescout.Spreadsheet.MSODrawing.PictureShape shape, int id )
    {
        info = new ShapeInfo( shape, id );
        options = new ShapeOptions2( shape );
    }


    public ShapeEntry( global::System.Xml.XmlReader reader )
    {
        if ( !reader.IsEmptyElement )
        {
            int depth = reader.Depth;

            // Loops over descendants until the reader returns to the entry's depth; unrecognized
            // children are skipped.
            while (reader.Read() &&
                   (reader.Depth > depth))
            {
                if ( reader.IsStartElement() )
                {
                    string localName = reader.LocalName;

                    if ( localName == StringTable3.GetString( "08120C09", 0xE820 ) )
                    {
                        Info = new ShapeInfo( reader );
                    }
                    else if ( localName == StringTable3.GetString( "0F000C000A00", 0xE447 ) )
                    {
                        Options = new ShapeOptions2( reader );
                    }
                }
            }
        }
    }

    public ShapeInfo Info { get { return info; } set { info = value; } }

    public ShapeOptions2 Options { get { return options; } set { options = value; } }

    public void WriteTo( global::System.Xml.XmlWriter writer )
    {
        writer.WriteStartElement( StringTable3.GetString( "1C0B010B0C0B140B", 0xE107 ) );

        // Info and Options must both be set; after reading XML, either one stays null if its child
        // element was absent.
        info.WriteTo( writer );
        options.WriteTo( writer );

        writer.WriteEndElement();
    }
}
