/*
 * Loads a picture that an element points to by relationship id, and writes a link element that
 * carries a caller-supplied reference. WriteLink never uses the stored image.
 */
using System.Xml;
using System.Drawing;
using System.IO;
using Bytescout.Spreadsheet.MSODrawing;
using Bytescout.Spreadsheet;



internal class ImageData
{
    private global::System.Drawing.Image image;

    public ImageData()
    {
        image = null;
    }


    public ImageData( global::System.Xml.XmlReader reader, PackageContext context )
    {
        // Without this attribute the constructor returns early and Image stays null.
        string embedId = reader.GetAttribute( StringTable3.GetString( "192D13051500", 0xEBB3 ) );
        if ( embedId == null )
        {
            return;
        }

        FormatInfo target = context.Relationships.Items[embedId];

        // The relationship target is resolved against the relationships' base path before the
        // package opens it as a stream.
        string path = StyleConverter.CombineRelativePath( context.Relationships.BasePath, target.Target );
        Stream stream = context.OpenStream( path );
        Image = new Bitmap( stream );
    }

    public global::System.Drawing.Image Image { get { return image; } set { image = value; } }

    public void WriteLink( string embedRef, global::System.Xml.XmlWriter writer )
    {
        writer.WriteStartElement( StringTable3.GetString( "0B0F0C00", 0xEDF1 ) );

        writer.WriteAttributeString( StringTable3.GetString( "0F13", 0xEEC4 ), StringTable3.GetString( "250426162416172A2D302D23360A", 0xEBEE ), null, StringTable3.GetString( "", 0xE4CA ) );
        // This attribute's prefix is the local name written just above, so keep these two calls in
        // this order.
        writer.WriteAttributeString( StringTable3.GetString( "250426162416172A2D302D23360A", 0xEBEE ), StringTable3.GetString( "", 0xED5D ), null, embedRef );
        writer.WriteAttributeString( StringTable3.GetString( "0C1B1700", 0xED4B ), StringTable3.GetString( "7979797979797A", 0xF58F ) );

        writer.WriteEndElement();
    }
}
