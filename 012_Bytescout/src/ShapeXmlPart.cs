/*
 * Holds one picture shape as three parts read from or written to drawing XML: shape properties,
 * element data and extension settings. One constructor parses the current element's children,
 * building each part from the matching child; the other builds the parts from a PictureShape and
 * an index. WriteXml writes the element data and the properties, followed by a fixed tree of
 * nested elements, and does not write Extensions.
 */
using System.Xml;

using Bytescout.Spreadsheet;
using Bytescout.Spreadsheet.BaseClasses;
using Bytescout.Spreadsheet.Constants;
using Bytescout.Spreadsheet.MSODrawing;

internal class ShapeXmlPart {
	
	private PictureShapeData properties;
	
	private PictureElements textBody;
	
	private SheetSettings extensions;
	
	/// <summary>
	/// Reads only the subtree of the current element. Each Read advances the reader, and reaching a
	/// depth no deeper than the starting one means the closing tag has been passed. An empty
	/// element leaves all three parts null.
	/// </summary>
	public ShapeXmlPart(System.Xml.XmlReader reader, PackageContext context) {
		if (!reader.IsEmptyElement) {
			int depth = reader.Depth;
			while (reader.Read()) {
				if (reader.Depth <= depth) {
					break;
				}
				// End tags and other non-element nodes are skipped, and child names other than the
				// three recognised ones are ignored. Each recognised child's constructor starts
				// reading at that child's start tag.
				if (!reader.IsStartElement()) {
					continue;
				}
				string name;
				if ((name = reader.LocalName) != null) {
					if (name == StringDecoder.Decode(XorHelper.XorString("", 60179), 60374)) {
						Properties = new PictureShapeData(reader, context);
					} else {
						if (name == StringDecoder.Decode(XorHelper.XorString("", 58186), 61517)) {
							TextBody = new PictureElements(reader);
						} else {
							if (name == StringDecoder.Decode(XorHelper.XorString("", 57991), 59325)) {
								Extensions = new SheetSettings(reader, context);
							}
						}
					}
				}
			}
		}
	}
	
	public ShapeXmlPart(Bytescout.Spreadsheet.MSODrawing.PictureShape shape, int index) {
		properties = new PictureShapeData(shape);
		textBody = new PictureElements(shape, index);
		// Shapes built this way carry no extension settings.
		extensions = null;
	}
	
	public PictureShapeData Properties {
		get {
			return properties;
		}
		set {
			properties = value;
		}
	}
	
	public PictureElements TextBody {
		get {
			return textBody;
		}
		set {
			textBody = value;
		}
	}
	
	public SheetSettings Extensions {
		get {
			return extensions;
		}
		set {
			extensions = value;
		}
	}
	
	/// <summary>
	/// reference is passed through to SaveShape. The outer element holds the element data, then the
	/// properties, then a second element. That second element contains an empty child, a child
	/// wrapping one empty element, another empty child, and an attributed child holding four more
	/// children; every start below has its matching end.
	/// </summary>
	public void WriteXml(System.Xml.XmlWriter writer, string reference) {
		writer.WriteStartElement(StringDecoder.Decode(XorHelper.XorString("", 63412), 57831));
		textBody.Write(writer);
		properties.SaveShape(writer, reference);
		writer.WriteStartElement(StringDecoder.Decode(XorHelper.XorString("", 63539), 63726));
		writer.WriteAttributeString(StringDecoder.Decode(XorHelper.XorString("", 58953), 62186), StringDecoder.Decode(XorHelper.XorString("", 57405), 62599));
		writer.WriteStartElement(StringDecoder.Decode(XorHelper.XorString("", 62898), 62563));
		writer.WriteEndElement();
		writer.WriteStartElement(StringDecoder.Decode(XorHelper.XorString("", 61457), 60695));
		writer.WriteAttributeString(StringDecoder.Decode(XorHelper.XorString("", 58509), 59975), StringDecoder.Decode(XorHelper.XorString("", 62472), 63221));
		writer.WriteStartElement(StringDecoder.Decode(XorHelper.XorString("", 61471), 61925));
		writer.WriteEndElement();
		writer.WriteEndElement();
		writer.WriteStartElement(StringDecoder.Decode(XorHelper.XorString("", 62682), 60665));
		writer.WriteEndElement();
		writer.WriteStartElement(StringDecoder.Decode(XorHelper.XorString("", 62212), 61333));
		writer.WriteAttributeString(StringDecoder.Decode(XorHelper.XorString("", 59132), 63428), StringDecoder.Decode(XorHelper.XorString("", 57384), 58556));
		writer.WriteStartElement(StringDecoder.Decode(XorHelper.XorString("", 62682), 60665));
		writer.WriteEndElement();
		writer.WriteStartElement(StringDecoder.Decode(XorHelper.XorString("", 63253), 61872));
		writer.WriteAttributeString(StringDecoder.Decode(XorHelper.XorString("", 58058), 58730), StringDecoder.Decode(XorHelper.XorString("", 62893), 61080));
		writer.WriteEndElement();
		writer.WriteStartElement(StringDecoder.Decode(XorHelper.XorString("", 63164), 62102));
		writer.WriteEndElement();
		writer.WriteStartElement(StringDecoder.Decode(XorHelper.XorString("", 60919), 58283));
		writer.WriteEndElement();
		writer.WriteEndElement();
		writer.WriteEndElement();
		writer.WriteEndElement();
	}
}
