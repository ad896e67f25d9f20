/*
 * Holds the settings of one picture fill: resolution, aspect flag, image link, crop and clip
 * rectangles. They come either from a drawing-layer picture shape or from reading XML, and WriteTo
 * writes them back as XML. Reading walks the element's descendants and hands each recognized child
 * to ImageData or ReadRectangle, and WriteRectangle is its writing counterpart. Edges become X, Y,
 * Width and Height on the way in, and Left, Top, Right and Bottom on the way out.
 */
using System.Xml;
using System;
using System.Drawing;
using System.Globalization;
using Bytescout.Spreadsheet.MSODrawing;
using Bytescout.Spreadsheet;



internal class PictureFrame
{
    private int resolution;

    private bool keepAspect = false;

    private ImageData image;

    private RectangleF crop;

    private RectangleF clipRect;

    public PictureFrame( global::Bytescout.Spreadsheet.MSODrawing.PictureShape shape )
    {
        // The cast truncates, so a vertical resolution of 71.9 becomes 71.
        resolution = (int)shape.Picture.VerticalResolution;

        keepAspect = false;
        image = new ImageData();

        // The four crop values go into X, Y, Width and Height in that order, so WriteRectangle
        // later writes left crop plus right crop, and top crop plus bottom crop, as the right and
        // bottom attributes.
        crop = new RectangleF( (float)shape.CropFromLeft, (float)shape.CropFromTop, (float)shape.CropFromRight, (float)shape.CropFromBottom );
        clipRect = new RectangleF();
    }


    public PictureFrame( global::System.Xml.XmlReader reader, PackageContext context )
    {
        string value = reader.GetAttribute( StringTable3.GetString( "3C1F413C3727", 0xE30A ) );
        // Numbers are parsed with the invariant culture; bool.Parse below accepts only true or
        // false text, ignoring case, and throws otherwise.
        if ( value != null ) Resolution = int.Parse( value, CultureInfo.InvariantCulture );

        value = reader.GetAttribute( StringTable3.GetString( "093535121A1C340A0035", 0xE871 ) );
        if ( value != null ) KeepAspect = bool.Parse( value );

        if ( !reader.IsEmptyElement )
        {
            int depth = reader.Depth;

            // Reads every descendant and stops once the reader climbs back to this element's depth
            // or input ends.
            while (reader.Read() &&
                   (reader.Depth > depth))
            {
                if ( reader.IsStartElement() )
                {
                    string localName = reader.LocalName;

                    if ( localName == StringTable3.GetString( "310C0C050C1C", 0xE8A0 ) )
                    {
                        Image = new ImageData( reader, context );
                    }
                    else if ( localName == StringTable3.GetString( "0C0C", 0xF5FB ) )
                    {
                        Crop = ReadRectangle( reader );
                    }
                    else if ( localName == StringTable3.GetString( "310B090203", 0xF7B7 ) )
                    {
                        // Steps onto the first child of this element so the rectangle is read from
                        // that child's attributes.
                        reader.Read();
                        ClipRect = ReadRectangle( reader );
                    }
                }
            }
        }
    }

    public int Resolution { get { return resolution; } set { resolution = value; } }

    public bool KeepAspect { get { return keepAspect; } set { keepAspect = value; } }

    public ImageData Image { get { return image; } set { image = value; } }

    public RectangleF Crop { get { return crop; } set { crop = value; } }

    public RectangleF ClipRect { get { return clipRect; } set { clipRect = value; } }

    public void WriteTo( global::System.Xml.XmlWriter writer, string embedRef )
    {
        writer.WriteStartElement( StringTable3.GetString( "1C0B0C060C1C", 0xE96C ) );

        if ( keepAspect )
        {
            writer.WriteAttributeString( StringTable3.GetString( "310C35093727", 0xEE25 ), StringTable3.GetString( "16060B09163F7A7A7A7A7A7A", 0xF61E ) );
        }

        {
            // Image must be non-null here; the reader constructor assigns it only when the
            // matching child appears.
            image.WriteLink( embedRef, writer );
        }

        writer.WriteStartElement( StringTable3.GetString( "1F0C0C0E310B09020D2E2D2F", 0xE6ED ) );
        // A zero crop, which RectangleF.IsEmpty reports as empty, leaves this element without
        // attributes.
        if ( !crop.IsEmpty ) WriteRectangle( crop, writer );
        writer.WriteEndElement();

        writer.WriteStartElement( StringTable3.GetString( "310C0C050C", 0xE5F3 ) );
        writer.WriteStartElement( StringTable3.GetString( "2F0B1806130D", 0xEC69 ) );
        writer.WriteEndElement();
        writer.WriteEndElement();

        writer.WriteEndElement();
    }

    private void WriteRectangle( RectangleF rect, System.Xml.XmlWriter writer )
    {
        writer.WriteAttributeString( StringTable3.GetString( "2F0A0201", 0xEF04 ), rect.Bottom.ToString( CultureInfo.InvariantCulture ) );
        writer.WriteAttributeString( StringTable3.GetString( "131300", 0xE9B2 ), rect.Left.ToString( CultureInfo.InvariantCulture ) );
        writer.WriteAttributeString( StringTable3.GetString( "121300", 0xEE3F ), rect.Right.ToString( CultureInfo.InvariantCulture ) );
        writer.WriteAttributeString( StringTable3.GetString( "010F", 0xF8D9 ), rect.Top.ToString( CultureInfo.InvariantCulture ) );
    }

    private RectangleF ReadRectangle( global::System.Xml.XmlReader reader )
    {
        float bottom = 0, left = 0, top = 0, right = 0;

        // The first pass tests the node the reader is on; MoveToNextAttribute then walks its
        // attributes and leaves the reader on the last one, and the caller's Read continues from
        // there.
        do
        {
            string attributeName = reader.Name;
            string text;
            text = reader.Value;

            int percent = text.IndexOf( '%' );
            // A percent sign and anything after it are dropped, so 25.5% parses as 25.5; edges
            // that are not present stay 0.
            if ( percent != -1 ) text = text.Substring( 0, percent );

            if ( attributeName == StringTable3.GetString( "2F0A0201", 0xE862 ) )
            {
                bottom = float.Parse( text, CultureInfo.InvariantCulture );
            }
            else if ( attributeName == StringTable3.GetString( "131300", 0xE707 ) )
            {
                left = float.Parse( text, CultureInfo.InvariantCulture );
            }
            else if ( attributeName == StringTable3.GetString( "121300", 0xF79F ) )
            {
                right = float.Parse( text, CultureInfo.InvariantCulture );
            }
            else if ( attributeName == StringTable3.GetString( "010F", 0xE0B9 ) )
            {
                top = float.Parse( text, CultureInfo.InvariantCulture );
            }
        }
        while (reader.MoveToNextAttribute());

        // Negative spans clamp to zero: left 10 and right 60 give width 50, while left 10 and
        // right 5 give width 0.
        return new RectangleF( left, top, Math.Max( right - left, 0 ), Math.Max( bottom - top, 0 ) );
    }
}
