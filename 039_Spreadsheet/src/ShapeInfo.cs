/*
 * Stores the identity of one drawing shape, an id, a name and an optional description, lock flag
 * and title, and reads or writes them as attributes of a single element. Values come from a
 * picture shape plus a caller-chosen id, or from the attributes of the element the reader is on.
 */
using System.Xml;
using System.Globalization;
using Bytescout.Spreadsheet.MSODrawing;
using Bytescout.Spreadsheet;



internal class ShapeInfo
{
    private int shapeId;

    private string name;
    

    private string description = null;

    private bool locked = false;

    private string title = null;

    public ShapeInfo( global::Bytescout.Spreadsheet.MSODrawing.PictureShape shape, int id )
    {
        description = null;
        locked = false;
        shapeId = id;
        name = shape.Name;
        title = null;
    }


    public ShapeInfo( global::System.Xml.XmlReader reader )
    {
        // Each attribute is matched against the names below in order; unmatched names are ignored.
        while (reader.MoveToNextAttribute())
        {
            string attributeName = reader.Name;

            if ( attributeName == StringTable3.GetString( "121C010A170C", 0xE54F ) )
            {
                Description = reader.Value;
            }
            else if ( attributeName == StringTable3.GetString( "121C010A170C", 0xE54D ) )
            {
                // bool.Parse throws FormatException on text other than true or false, and
                // int.Parse below throws on non-numeric ids.
                Locked = bool.Parse( reader.Value );
            }
            else if ( attributeName == StringTable3.GetString( "121D00160A110308", 0xE38C ) )
            {
                ShapeId = int.Parse( reader.Value, CultureInfo.InvariantCulture );
            }
            else if ( attributeName == StringTable3.GetString( "", 0xF308 ) )
            {
                Name = reader.Value;
            }
            else if ( attributeName == StringTable3.GetString( "0C000B0A170F0003", 0xE01F ) )
            {
                Title = reader.Value;
            }
        }
        // Returns the reader from the last attribute to the element, so the caller's descendant
        // loop resumes from the right node.
        reader.MoveToElement();
    }

    public string Description { get { return description; } set { description = value; } }

    public bool Locked { get { return locked; } set { locked = value; } }

    public int ShapeId { get { return shapeId; } set { shapeId = value; } }

    public string Name { get { return name; } set { name = value; } }

    public string Title { get { return title; } set { title = value; } }

    public void WriteTo( global::System.Xml.XmlWriter writer )
    {
        writer.WriteStartElement( StringTable3.GetString( "1D010E060C", 0xE564 ) );

        // The id and name are always written; the three optional attributes follow only when set,
        // so default values produce nothing.
        writer.WriteAttributeString( StringTable3.GetString( "121C010A170C", 0xE986 ), shapeId.ToString() );
        writer.WriteAttributeString( StringTable3.GetString( "", 0xF697 ), name );

        
        if ( description != null ) writer.WriteAttributeString( StringTable3.GetString( "121C010A170C", 0xEAF7 ), description );
        if ( locked ) writer.WriteAttributeString( StringTable3.GetString( "121C010A170C", 0xE737 ), StringTable3.GetString( "040102", 0xE6B1 ) );
        if ( title != null ) writer.WriteAttributeString( StringTable3.GetString( "0C000B0A170F0003", 0xEBF6 ), title );

        writer.WriteEndElement();
    }
}
