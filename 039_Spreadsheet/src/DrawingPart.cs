/*
 * Builds and reads the drawing part that ties a worksheet's pictures and charts to their anchors.
 * For saving, a constructor turns each picture or chart into an anchor plus a relationship to its
 * image or chart part. WriteDrawings then emits the drawing XML, its relationships entry and each
 * referenced part. For loading, the context-only constructor is followed by LoadPart, which parses
 * anchors while context.auoh points at this part, and ApplyToWorksheet then turns picture anchors
 * back into worksheet pictures. The XmlReader constructor scans worksheet XML and collects the
 * targets of drawing relationships.
 */
using System;
using System.IO;
using Bytescout.Spreadsheet;
using Bytescout.Spreadsheet.MSODrawing;
using Bytescout.Spreadsheet.Charts;
using Bytescout.Spreadsheet.OpenXML.Types;

internal class DrawingPart
{
	public const string SpreadsheetDrawingNamespace = "http://schemas.openxmlformats.org/drawingml/2006/spreadsheetDrawing";

	public const string DrawingRelationshipType = "http://schemas.openxmlformats.org/officeDocument/2006/relationships/drawing";

	/// <summary>
	/// Picture shape ids start here: AddPicture uses 1025 + context.auoj - 1, so an auoj of 1 gives
	/// 1025.
	/// </summary>
	private const int FirstPictureShapeId = 1025;

	/// <summary>
	/// AddChart numbers charts as 1 + context.auok, so an auok of 0 gives 1.
	/// </summary>
	private const int FirstChartId = 1;

	private PackageContext context;

	/// <summary>
	/// Targets found by ReadWorksheet, with forward slashes turned into backslashes; stays null
	/// until the first one is found.
	/// </summary>
	private System.Collections.Generic.List<string> drawingPaths;

	private RelationshipCollection relationships = null;

	private string partName = "";

	private DrawingList anchors = null;

	/// <summary>
	/// Pictures are added before charts, so anchors and relationships list every picture first, in
	/// the worksheet's order.
	/// </summary>
	public DrawingPart(PackageContext a, Worksheet b)
	{
		context = a;
		// context.auoi is incremented once for each part built this way.
		partName = string.Format(partName, ++context.auoi);
		relationships = new RelationshipCollection(partName);
		anchors = new DrawingList();
		foreach (PictureShape item in b.Pictures)
		{
			AddPicture(item);
		}
		foreach (Chart chart in b.Charts)
		{
			AddChart(chart);
		}
	}

	public DrawingPart(PackageContext a, Chart b)
	{
		relationships = null;
		partName = "";
		anchors = null;
		context = a;
		partName = string.Format(partName, ++context.auoi);
		relationships = new RelationshipCollection(partName);
		anchors = new DrawingList();
		AddChart(b);
	}

	/// <summary>
	/// Leaves relationships and anchors unset; LoadPart fills them and must run before the part is
	/// written or applied.
	/// </summary>
	public DrawingPart(PackageContext a)
	{
		relationships = null;
		partName = "";
		anchors = null;
		context = a;
	}

	/// <summary>
	/// c names the relationships to load; only worksheet elements are examined, wherever they sit
	/// in the document.
	/// </summary>
	public DrawingPart(PackageContext a, System.Xml.XmlReader b, string c)
	{
		relationships = null;
		partName = "";
		anchors = null;
		context = a;
		relationships = new RelationshipCollection(a, c);
		while (b.Read())
		{
			if (!b.IsStartElement())
			{
				continue;
			}
			string localName = b.LocalName;
			if (localName == "worksheet")
			{
				ReadWorksheet(b);
			}
		}
	}

	private void ReadWorksheet(System.Xml.XmlReader a)
	{
		// An empty worksheet element has no end tag, so the depth loop below would run past it.
		if (a.IsEmptyElement)
		{
			return;
		}
		// The start depth is recorded so reading stops at the worksheet's end tag instead of
		// consuming the rest of the document.
		int depth = a.Depth;
		while (a.Read() && a.Depth > depth)
		{
			if (a.IsStartElement() && a.LocalName == "drawing")
			{
				if (a.IsEmptyElement)
				{
					continue;
				}
				int depth2 = a.Depth;
				while (a.Read() && a.Depth > depth2)
				{
					if (a.IsStartElement() && a.LocalName == "relationship")
					{
						string directoryName = Path.GetDirectoryName(partName);
						// The relationship selected by the attribute value supplies its Third
						// member as the path to collect.
						string item = relationships[a.GetAttribute("http://schemas.openxmlformats.org/officeDocument/2006/relationships/drawing")].Third.Replace("/", "\\");
						if (drawingPaths == null)
						{
							drawingPaths = new System.Collections.Generic.List<string>();
						}
						drawingPaths.Add(item);
					}
				}
			}
		}
	}

	public void LoadPart(string a)
	{
		// context.auoh points at this part while the drawing is parsed, so code run during parsing
		// can reach it, and the earlier value is put back once parsing ends.
		DrawingPart previousPart = context.auoh;
		context.auoh = this;
		partName = a;
		relationships = new RelationshipCollection(context, partName);
		System.IO.Stream input = context.FindEntryStream(a);
		using (System.Xml.XmlTextReader reader = new System.Xml.XmlTextReader(input))
		{
			// With no resolver, external DTDs and entities referenced by the XML are not fetched.
			reader.XmlResolver = null;
			ReadDrawing(reader);
		}
		context.auoh = previousPart;
	}

	public void WriteDrawings(ContentTypesFile a, ZipXmlWriter b)
	{
		// Order written: the drawing XML, then its relationships entry when present, then one part
		// for each anchor.
		b.StartEntry(PartName);
		System.Xml.XmlWriter writer = b.TextWriter;
		WriteDrawingXml(writer);
		a.AddOverride(PartName, "http://schemas.openxmlformats.org/officeDocument/2006/relationships/worksheet");
		if (Relationships != null)
		{
			b.StartEntry(Relationships.PartPath);
			Relationships.WriteRelationships(PartName, b.TextWriter);
		}
		foreach (DrawingAnchor anchor in anchors)
		{
			// Chart parts also get a content-type override; any other source is taken to be an
			// ImagePart.
			if (anchor.Source is ChartPart)
			{
				ChartPart chartPart = anchor.Source as ChartPart;
				a.AddOverride(chartPart.PartName, "http://schemas.openxmlformats.org/officeDocument/2006/relationships/chart");
				chartPart.WritePart(b);
				continue;
			}
			ImagePart imagePart = anchor.Source as ImagePart;
			imagePart.WritePart(b);
			a.AddDefault("http://schemas.openxmlformats.org/officeDocument/2006/relationships/hyperlink", "External");
			a.AddDefault("http://schemas.openxmlformats.org/officeDocument/2006/relationships/image", "External");
		}
	}

	private void WriteDrawingXml(System.Xml.XmlWriter a)
	{
		a.WriteStartDocument(true);
		a.WriteStartElement("xdr:wsDr");
		a.WriteAttributeString("xmlns", "a", null, "http://schemas.openxmlformats.org/drawingml/2006/main");
		a.WriteAttributeString("xmlns", "xdr", null, "http://schemas.openxmlformats.org/drawingml/2006/spreadsheetDrawing");
		// Each anchor is written with the relationship id whose target is its part name, as
		// registered by AddPicture or AddChart or loaded with the part.
		for (int i = 0; i < anchors.auqw; i++)
		{
			DrawingAnchor anchor = anchors[i];
			if (anchor.Source is ChartPart chartPart)
			{
				anchor.WriteShape(a, relationships.FindByTarget(chartPart.PartName).aupf);
			}
			else
			{
				anchor.WriteShape(a, relationships.FindByTarget((anchor.Source as ImagePart).PartName).aupf);
			}
		}
		a.WriteEndElement();
		a.WriteEndDocument();
	}

	internal RelationshipCollection Relationships => relationships;

	public string PartName => partName;

	public void ApplyToWorksheet(Worksheet a)
	{
		foreach (DrawingAnchor anchor in anchors)
		{
			ApplyAnchor(anchor, a);
		}
	}

	/// <summary>
	/// Replaces any earlier anchors; only children of wsDr that are one of the three anchor element
	/// kinds become DrawingAnchor objects built from the reader.
	/// </summary>
	private void ReadDrawing(System.Xml.XmlReader a)
	{
		anchors = new DrawingList();
		if (a.IsEmptyElement)
		{
			return;
		}
		while (a.Read())
		{
			if (!a.IsStartElement() || !(a.LocalName == "wsDr"))
			{
				continue;
			}
			if (a.IsEmptyElement)
			{
				continue;
			}
			int depth = a.Depth;
			while (a.Read() && a.Depth > depth)
			{
				if (!a.IsStartElement())
				{
					continue;
				}
				while (a.LocalName == "twoCellAnchor" || a.LocalName == "oneCellAnchor" || a.LocalName == "absoluteAnchor")
				{
					anchors.Add(new DrawingAnchor(context, a));
				}
			}
		}
	}

	private void AddPicture(PictureShape a)
	{
		ImagePart imagePart = new ImagePart(context, a);
		// Example: an auoj of 3 gives shape id 1025 + 3 - 1 = 1027.
		DrawingAnchor anchor = new DrawingAnchor(a, imagePart, 1025 + context.auoj - 1);
		anchors.Add(anchor);
		// This relationship is what WriteDrawingXml later finds by the image part's name.
		relationships.Add("http://schemas.openxmlformats.org/officeDocument/2006/relationships/image", imagePart.PartName);
	}

	private void AddChart(Chart a)
	{
		ChartPart chartPart = new ChartPart(context, a);
		// Example: an auok of 4 gives chart id 5.
		DrawingAnchor anchor = new DrawingAnchor(a, chartPart, 1 + context.auok);
		anchors.Add(anchor);
		relationships.Add("http://schemas.openxmlformats.org/officeDocument/2006/relationships/chart", chartPart.PartName);
	}

	private void ApplyAnchor(DrawingAnchor a, Worksheet b)
	{
		// Anchors with no transform or no aunu image data produce no picture.
		if (a.Transform == null)
		{
			return;
		}
		if (a.Transform.Properties.aunx.aunu == null)
		{
			return;
		}
		PictureShape pictureShape = null;
		// Only the two picture kinds create a picture; any other Type leaves pictureShape null and
		// the method returns below.
		switch (a.Type)
		{
		case DrawingAnchorKind.oneCellPicture:
			// ajrl and ajrj are the same from-anchor fields that set TopRow and LeftColumn in the
			// two-cell case.
			pictureShape = b.Pictures.Add(a.FromAnchor.ajrl, a.FromAnchor.ajrj, a.Transform.Properties.aunx.aunu);
			if (pictureShape != null)
			{
				pictureShape.atny = (uint)a.FromAnchor.ajrk;
				pictureShape.atnw = (uint)a.FromAnchor.ajrm;
			}
			break;
		case DrawingAnchorKind.twoCellPicture:
			pictureShape = b.Pictures.Add(a.Transform.Properties.aunx.aunu);
			if (pictureShape != null)
			{
				pictureShape.LeftColumn = a.FromAnchor.ajrj;
				pictureShape.TopRow = a.FromAnchor.ajrl;
				pictureShape.atnr = a.ToAnchor.ajrj;
				pictureShape.atnq = a.ToAnchor.ajrl;
				pictureShape.atny = (uint)a.FromAnchor.ajrk;
				pictureShape.atnw = (uint)a.FromAnchor.ajrm;
				pictureShape.atnz = (uint)a.ToAnchor.ajrk;
				pictureShape.atnx = (uint)a.ToAnchor.ajrm;
			}
			break;
		}
		if (pictureShape == null)
		{
			return;
		}
		ShapeEntry shapeEntry = a.Transform.Anchor;
		pictureShape.ahxb = shapeEntry.Options.aunq;
		pictureShape.Name = shapeEntry.Info.Name;
		// An EditType outside these three leaves the picture's PlacementType as it was.
		switch (a.EditType)
		{
		case AnchorEditType.absolute:
			pictureShape.PlacementType = Placement.FreeFloating;
			break;
		case AnchorEditType.oneCell:
			pictureShape.PlacementType = Placement.Move;
			break;
		case AnchorEditType.twoCell:
			pictureShape.PlacementType = Placement.MoveAndSize;
			break;
		}
		pictureShape.Locked = a.Locks.ajny;
		pictureShape.Print = a.Locks.ajnz;
		pictureShape.CropFromLeft = a.Transform.Properties.auny.Left;
		pictureShape.CropFromTop = a.Transform.Properties.auny.Top;
		pictureShape.CropFromRight = a.Transform.Properties.auny.Right;
		pictureShape.CropFromBottom = a.Transform.Properties.auny.Bottom;
		pictureShape.LockAspectRatio = shapeEntry.Options.aunr.auow;
		pictureShape.atoa = a.ShapeInfo;
	}
}
