/*
 * Holds a picture's lock flag, image, crop rectangle and child rectangle, filled either from a
 * PictureShape or by parsing an imgLayer XML element. The XML constructor reads attributes first,
 * then walks the children: blip goes to PictureImage, and duotone and the node after extLst go
 * through ReadRectangle. SaveShape writes imgLayer back, using WriteRectangle for the crop. The
 * rectangles are stored as position plus size, and edges are converted on the way in and out.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Xml;
using Bytescout.Spreadsheet.MSODrawing;

internal class PictureShapeData {
	// Fields
	private int shapeId;
	private bool isLocked;
	private PictureImage extension;
	private RectangleF cropRectangle;
	private RectangleF childRectangle;

	// Methods
	public PictureShapeData(PictureShape shape) {
		this.isLocked = false;
		this.extension = new PictureImage();
		// The four crop values go straight into the X, Y, Width and Height slots, with no
		// edge-to-size conversion as in ReadRectangle.
		this.cropRectangle = new RectangleF((float) shape.CropFromLeft, (float) shape.CropFromTop, (float) shape.CropFromRight, (float) shape.CropFromBottom);
		this.childRectangle = new RectangleF();
	}

	public PictureShapeData(XmlReader reader, PackageContext context) {
		// GetAttribute does not move the reader, so the child walk below still starts from the
		// element; int.Parse and bool.Parse throw on values they cannot parse.
		string attribute = reader.GetAttribute("imgLayer");
		if (attribute != null) {
			this.ShapeId = int.Parse(attribute, CultureInfo.InvariantCulture);
		}
		attribute = reader.GetAttribute("mute");
		if (attribute != null) {
			this.IsLocked = bool.Parse(attribute);
		}
		if (!reader.IsEmptyElement) {
			int depth = reader.Depth;
			while (reader.Read() && (reader.Depth > depth)) {
				if (reader.IsStartElement()) {
					string localName = reader.LocalName;
					if (!(localName == "blip")) {
						if (!(localName == "duotone")) {
							if (localName == "extLst") {
								// Steps off the extLst start tag to the next node, whose
								// attributes are read as the child rectangle.
								reader.Read();
								this.ChildRectangle = this.ReadRectangle(reader);
							}
						}
						else {
							this.CropRectangle = this.ReadRectangle(reader);
						}
					}
					else {
						// Extension stays null unless a blip child is read, since this constructor
						// does not create a default PictureImage.
						this.Extension = new PictureImage(reader, context);
					}
				}
			}
		}
	}

	public void SaveShape(XmlWriter writer, string relationshipId) {
		writer.WriteStartElement("imgLayer");
		if (this.isLocked) {
			writer.WriteAttributeString("mute", "true");
		}
		this.extension.Write(relationshipId, writer);
		writer.WriteStartElement("duotone");
		// duotone is always written, but it gets edge attributes only when the crop rectangle is
		// not IsEmpty.
		if (!this.cropRectangle.IsEmpty) {
			this.WriteRectangle(this.cropRectangle, writer);
		}
		writer.WriteEndElement();
		writer.WriteStartElement("extLst");
		writer.WriteStartElement("ext");
		writer.WriteEndElement();
		writer.WriteEndElement();
		writer.WriteEndElement();
	}

	private void WriteRectangle(RectangleF rectangle, XmlWriter writer) {
		// Right and Bottom are X plus Width and Y plus Height, so a rectangle read from l="10"
		// r="30" is written back as l="10" r="30".
		writer.WriteAttributeString("b", rectangle.Bottom.ToString(CultureInfo.InvariantCulture));
		writer.WriteAttributeString("l", rectangle.Left.ToString(CultureInfo.InvariantCulture));
		writer.WriteAttributeString("r", rectangle.Right.ToString(CultureInfo.InvariantCulture));
		writer.WriteAttributeString("t", rectangle.Top.ToString(CultureInfo.InvariantCulture));
	}

	private RectangleF ReadRectangle(XmlReader reader) {
		float x = 0f;
		float y = 0f;
		float width = 0f;
		float height = 0f;
		while (reader.MoveToNextAttribute()) {
			string name = reader.Name;
			string value = reader.Value;
			// A percent sign and anything after it are cut off before parsing, so "25%" parses as
			// 25.
			int index = value.IndexOf('%');
			if (index != -1) {
				value = value.Substring(0, index);
			}
			switch (name) {
				case "r": {
					width = float.Parse(value, CultureInfo.InvariantCulture);
					continue;
				}
				case "b": {
					height = float.Parse(value, CultureInfo.InvariantCulture);
					continue;
				}
				case "l": {
					x = float.Parse(value, CultureInfo.InvariantCulture);
					continue;
				}
				case "t": {
					y = float.Parse(value, CultureInfo.InvariantCulture);
					continue;
				}
			}
		}
		// Turns edges into a size: l="10" t="5" r="30" b="2" gives X 10, Y 5, Width 20, and Height
		// 0, because a negative size is clamped to zero; missing edges count as 0.
		return new RectangleF(x, y, Math.Max(width - x, 0f), Math.Max(height - y, 0f));
	}

	// Properties
	public int ShapeId {
		get {
			return this.shapeId;
		}
		set {
			this.shapeId = value;
		}
	}

	public bool IsLocked {
		get {
			return this.isLocked;
		}
		set {
			this.isLocked = value;
		}
	}

	public PictureImage Extension {
		get {
			return this.extension;
		}
		set {
			this.extension = value;
		}
	}

	public RectangleF CropRectangle {
		get {
			return this.cropRectangle;
		}
		set {
			this.cropRectangle = value;
		}
	}

	/// <summary>
	/// Set only from the node after an extLst start tag; it stays empty when the shape is built
	/// from a PictureShape.
	/// </summary>
	public RectangleF ChildRectangle {
		get {
			return this.childRectangle;
		}
		set {
			this.childRectangle = value;
		}
	}
}
