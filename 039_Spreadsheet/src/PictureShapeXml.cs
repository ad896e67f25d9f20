/*
 * Holds a picture shape's frame properties, anchor and image fill, built either by parsing XML or
 * from a PictureShape, and writes them back as XML. The reader constructor hands each recognised
 * child element to that part's own reader constructor. WriteXml emits the anchor, then the
 * properties, then a block of fixed elements.
 */
using System.Xml;
using Bytescout.Spreadsheet.MSODrawing;

internal class PictureShapeXml
{
	private PictureFrame properties;

	private ShapeEntry anchor;

	private ObjectImage fill;

	public PictureFrame Properties
	{
		get
		{
			return this.properties;
		}
		set
		{
			this.properties = value;
		}
	}

	public ShapeEntry Anchor
	{
		get
		{
			return this.anchor;
		}
		set
		{
			this.anchor = value;
		}
	}

	public ObjectImage Fill
	{
		get
		{
			return this.fill;
		}
		set
		{
			this.fill = value;
		}
	}

	/// <summary>
	/// The loop runs until the reader leaves this element's subtree; its first pass looks at the
	/// starting element itself. Unrecognised names are skipped, and a repeated name replaces the
	/// earlier part. An empty element leaves all three fields null.
	/// </summary>
	public PictureShapeXml(XmlReader reader, PackageContext context)
	{
		if (!reader.IsEmptyElement)
		{
			int depth = reader.Depth;
			do
			{
				if (reader.IsStartElement())
				{
					string localName = reader.LocalName;
					if (!(localName == StringTable3.GetString("", 63165)))
					{
						if (!(localName == StringTable3.GetString("", 60682)))
						{
							if (localName == StringTable3.GetString("", 62917))
							{
								this.fill = new ObjectImage(reader, context);
							}
						}
						else
						{
							this.anchor = new ShapeEntry(reader);
						}
					}
					else
					{
						this.properties = new PictureFrame(reader, context);
					}
				}
			}
			while (reader.Read() && reader.Depth > depth);
		}
	}

	/// <summary>
	/// Fill stays null here, so only the frame and the anchor are built from the shape; index goes
	/// only to ShapeEntry.
	/// </summary>
	public PictureShapeXml(PictureShape shape, int index)
	{
		this.properties = new PictureFrame(shape);
		this.anchor = new ShapeEntry(shape, index);
		this.fill = null;
	}

	/// <summary>
	/// Anchor and properties must be non-null; the reader constructor can leave them null when
	/// those children are absent.
	/// </summary>
	public void WriteXml(XmlWriter writer, string relationshipId)
	{
		writer.WriteStartElement(StringTable3.GetString("", 61033));
		this.anchor.WriteTo(writer);
		this.properties.WriteTo(writer, relationshipId);
		// Everything from here on is fixed markup whose attribute values do not depend on any
		// field.
		writer.WriteStartElement(StringTable3.GetString("", 58471));
		writer.WriteAttributeString(StringTable3.GetString("", 60180), StringTable3.GetString("", 62761));
		writer.WriteStartElement(StringTable3.GetString("", 61833));
		writer.WriteEndElement();
		writer.WriteStartElement(StringTable3.GetString("", 58575));
		writer.WriteAttributeString(StringTable3.GetString("", 60759), StringTable3.GetString("", 62405));
		writer.WriteStartElement(StringTable3.GetString("", 59672));
		writer.WriteEndElement();
		writer.WriteEndElement();
		writer.WriteEndElement();
		writer.WriteStartElement(StringTable3.GetString("", 63664));
		writer.WriteEndElement();
		writer.WriteStartElement(StringTable3.GetString("", 58143));
		writer.WriteAttributeString(StringTable3.GetString("", 59138), StringTable3.GetString("", 60083));
		writer.WriteStartElement(StringTable3.GetString("", 63664));
		writer.WriteEndElement();
		writer.WriteStartElement(StringTable3.GetString("", 62206));
		writer.WriteAttributeString(StringTable3.GetString("", 61790), StringTable3.GetString("", 63482));
		writer.WriteEndElement();
		writer.WriteStartElement(StringTable3.GetString("", 58188));
		writer.WriteEndElement();
		writer.WriteStartElement(StringTable3.GetString("", 59936));
		writer.WriteEndElement();
		// This method closes one more element than it opens, so the last end call closes an
		// element opened before it, either by the caller or inside one of the WriteTo calls.
		writer.WriteEndElement();
		writer.WriteEndElement();
		writer.WriteEndElement();
	}
}
