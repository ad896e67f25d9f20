/*
 * Builds, loads and saves one worksheet drawing part and the anchors it holds. The worksheet and
 * chart constructors number a new part from the context's ListObjectCount, then create an
 * ImagePart or ChartPart and a relationship entry for each picture and chart. Save writes the
 * drawing XML, its relationships entry, and each chart or image entry. The context-only
 * constructor is for reading: Load parses anchors from an existing part, and ApplyToWorksheet
 * places the loaded picture anchors on a worksheet. With that constructor, the anchors and
 * relations stay null until Load runs.
 */
using System.IO;
using System.Xml;
using System.Drawing.Imaging;
using Bytescout.Spreadsheet;
using Bytescout.Spreadsheet.OpenXML;
using Bytescout.Spreadsheet.OpenXML.Types;
using Bytescout.Spreadsheet.Charts;
using Bytescout.Spreadsheet.MSODrawing;

/// <summary>
/// A class representing an XLSX drawing part.
/// </summary>
internal class SheetDrawingPart
{
	#region Constants
	public const string SpreadsheetDrawingNamespace = "http://schemas.openxmlformats.org/drawingml/2006/spreadsheetDrawing";
	public const string DrawingRelationshipType = "http://schemas.openxmlformats.org/officeDocument/2006/relationships/drawing";

	private const int DrawingObjectId = 1025;
	private const int MinDrawingId = 1;
	#endregion

	#region Member variables

	private PackageContext m_oContext;
	private ResourceIndex m_oDrawingPartRelations;
	private ItemList m_oAnchors;
	private string m_sCurrentDrawingFileName = Resources.DrawingNameFormat;
	#endregion

	#region Constructor
	public SheetDrawingPart(PackageContext context, Worksheet worksheet)
	{
		m_oContext = context;

		// The pre-increment means that if ListObjectCount starts at 0, the first drawing is
		// numbered 1, the next 2, and so on.
		m_sCurrentDrawingFileName = string.Format(m_sCurrentDrawingFileName, ++m_oContext.ListObjectCount);

		m_oDrawingPartRelations = new ResourceIndex(m_sCurrentDrawingFileName);
		m_oAnchors = new ItemList();

		foreach (PictureShape picture in worksheet.Pictures)
			Add(picture);
		foreach (Chart chart in worksheet.Charts)
			Add(chart);
	}

	public SheetDrawingPart(PackageContext context, Chart chart)
	{
		m_oContext = context;

		m_sCurrentDrawingFileName = string.Format(m_sCurrentDrawingFileName, ++m_oContext.ListObjectCount);

		m_oDrawingPartRelations = new ResourceIndex(m_sCurrentDrawingFileName);
		m_oAnchors = new ItemList();

		Add(chart);
	}

	public SheetDrawingPart(PackageContext context)
	{
		m_oContext = context;
	}
	#endregion

	#region DrawingPart

	#region methods

	public void Load(string partName)
	{
		// The context's Drawing points at this part while the anchors parse, and the previous
		// value is put back afterwards.
		SheetDrawingPart originalDrawing = m_oContext.Drawing;
		m_oContext.Drawing = this;
		m_sCurrentDrawingFileName = partName;
		m_oDrawingPartRelations = new ResourceIndex(m_oContext, partName);
		Stream partStream = m_oContext.FindEntryStream(partName);

		using (XmlTextReader reader = new XmlTextReader(partStream))
		{
			reader.XmlResolver = null;
			ParseWorksheetDrawing(reader);
		}

		m_oContext.Drawing = originalDrawing;
	}


	public void Save(RelationshipSet relations, ZipXmlWriter writer)
	{
		writer.StartEntry(PartName);
		SerializeDrawingPart(writer.ActiveWriter);
		relations.AddTarget(PartName, StringDecoder.Decode(XorHelper.XorString("", 63550), 62629));

		// Relations is null only for a part made with the context-only constructor and never
		// loaded.
		if (Relations != null)
		{
			writer.StartEntry(Relations.BasePath);
			Relations.WriteXml(PartName, writer.ActiveWriter);
		}

		// Charts and images are written after the drawing entry. Any anchor whose Context is not a
		// ChartPart is handled as an ImagePart.
		foreach (DrawingAnchor anchor in m_oAnchors)
		{
			ChartPart chart = anchor.Context as ChartPart;
			ImagePart image = anchor.Context as ImagePart;

			if (chart != null)
			{
				relations.AddTarget(chart.FileName, StringDecoder.Decode(XorHelper.XorString("", 57954), 62226));
				chart.Save(writer);
				continue;
			}

			image.WriteImage(writer);
			relations.AddDefault(StringDecoder.Decode(XorHelper.XorString("", 61542), 58224), StringDecoder.Decode(XorHelper.XorString("", 62827), 63354));
			relations.AddDefault(StringDecoder.Decode(XorHelper.XorString("", 60559), 60140), StringDecoder.Decode(XorHelper.XorString("", 61101), 59126));
		}
	}
	#endregion

	#region properties

	internal ResourceIndex Relations
	{
		get { return m_oDrawingPartRelations; }
	}

	public string PartName
	{
		get { return m_sCurrentDrawingFileName; }
	}
	#endregion

	#endregion

	#region public methods

	/// <summary>
	/// Anchors are applied in the order they were loaded.
	/// </summary>
	public void ApplyToWorksheet(Worksheet worksheet)
	{
		for (int i = 0; i < m_oAnchors.Count; ++i)
		{
			DrawingAnchor anchor = m_oAnchors[i];
			ApplyAnchor(anchor, worksheet);
		}
	}
	#endregion

	#region private methods


	/// <summary>
	/// Parses the anchors of a drawing part.
	/// </summary>
	/// <param name="reader"></param>
	private void ParseWorksheetDrawing(XmlReader reader)
	{
		// Any anchors from an earlier Load are discarded.
		m_oAnchors = new ItemList();

		if (reader.IsEmptyElement == false)
		{
			while (reader.Read() == true)
			{
				bool isStartElement = reader.IsStartElement();

				if (isStartElement == false)
					continue;

				// Start elements with other names are skipped, so anchors are searched for only
				// among the children of matching elements.
				if (reader.LocalName != StringDecoder.Decode(XorHelper.XorString("", 63689), 63605))
					continue;

				if (reader.IsEmptyElement)
					continue;

				int depth = reader.Depth;

				// Comparing Depth keeps the inner loop within the descendants of the matched
				// element.
				while (reader.Read() && reader.Depth > depth)
				{
					if (!reader.IsStartElement())
						continue;

					while (reader.LocalName == Resources.ElTwoCellAnchor
						|| reader.LocalName == Resources.ElAbsoluteAnchor
						|| reader.LocalName == Resources.ElOneCellAnchor)
					{
						m_oAnchors.Add(new DrawingAnchor(m_oContext, reader));
					}
				}
			}
		}
	}

	/// <summary>
	/// Adds a picture to the drawing part.
	/// </summary>
	/// <param name="shape">The picture to add.</param>
	private void Add(PictureShape shape)
	{
		ImagePart image = new ImagePart(m_oContext, shape);
		// The ImagePart constructor has just incremented MergeCount, so the first picture in the
		// context gets 1025 + 1 - 1 = 1025 and the next one 1026.
		DrawingAnchor anchor = new DrawingAnchor(shape, image, DrawingObjectId + m_oContext.MergeCount - 1);
		m_oAnchors.Add(anchor);

		// SerializeDrawingPart later looks up this entry by the image's PartName.
		m_oDrawingPartRelations.AddEntry(Resources.PictureRelationElementFormat, image.PartName);
	}

	private void Add(Chart chart)
	{
		ChartPart chartPart = new ChartPart(m_oContext, chart);
		// The anchor id is one more than the context's NamedRangeCount at the moment of adding,
		// e.g. a count of 3 gives 4.
		DrawingAnchor anchor = new DrawingAnchor(chart, chartPart, 1 + m_oContext.NamedRangeCount);
		m_oAnchors.Add(anchor);

		m_oDrawingPartRelations.AddEntry(Resources.ChartRelationElementFormat, chartPart.FileName);
	}

	/// <summary>
	/// Writes the drawing part.
	/// </summary>
	/// <param name="writer">The XmlWriter object to serialize to.</param>
	private void SerializeDrawingPart(XmlWriter writer)
	{
		writer.WriteStartDocument(true); // standalone = yes

		writer.WriteStartElement(Resources.ElWsDr);

		writer.WriteAttributeString(StringDecoder.Decode(XorHelper.XorString("", 62507), 62425), StringDecoder.Decode(XorHelper.XorString("", 62389), 58685), null, StringDecoder.Decode(XorHelper.XorString("", 63574), 59342));
		writer.WriteAttributeString(StringDecoder.Decode(XorHelper.XorString("", 62507), 62425), StringDecoder.Decode(XorHelper.XorString("", 61698), 63025), null, StringDecoder.Decode(XorHelper.XorString("", 57401), 63207));

		for (int i = 0; i < m_oAnchors.Count; ++i)
		{
			DrawingAnchor anchor = m_oAnchors[i];
			ChartPart chart = anchor.Context as ChartPart;
			ImagePart image = anchor.Context as ImagePart;

			// Each anchor is written with the First value of the entry that Add registered for its
			// chart or image path.
			if (chart != null)
				anchor.WriteXml(writer, m_oDrawingPartRelations.FindByPath(chart.FileName).First);
			else
				anchor.WriteXml(writer, m_oDrawingPartRelations.FindByPath(image.PartName).First);
		}

		writer.WriteEndElement();

		writer.WriteEndDocument();
	}

	/// <summary>
	/// Places the picture described by a loaded anchor on the worksheet.
	/// </summary>
	private void ApplyAnchor(DrawingAnchor anchor, Worksheet worksheet)
	{
		// Only anchors that carry an image in their link properties become pictures; all other
		// anchors are ignored.
		if (anchor.ChartLink == null)
			return;

		if (anchor.ChartLink.Properties.Extension.Image == null)
			return;

		PictureShape picture = null;

		// Picture adds a new shape at the from-cell with its offsets. ExistingPicture finds a
		// shape with FindById using the image value and moves it to both markers. Any other Kind
		// leaves picture null, so the method returns below.
		switch (anchor.Kind)
		{
			case ScopeKind.Picture:
				picture = worksheet.Pictures.Add(anchor.FromMarker.row, anchor.FromMarker.column, anchor.ChartLink.Properties.Extension.Image);
				if (picture != null)
				{
					picture.LeftOffsetEmu = (uint)anchor.FromMarker.columnOffset;
					picture.TopOffsetEmu = (uint)anchor.FromMarker.rowOffset;
				}
				break;
			case ScopeKind.ExistingPicture:
				picture = worksheet.Pictures.FindById(anchor.ChartLink.Properties.Extension.Image);
				if (picture != null)
				{
					picture.LeftColumn = anchor.FromMarker.column;
					picture.TopRow = anchor.FromMarker.row;
					picture.RightColumn = anchor.ToMarker.column;
					picture.BottomRow = anchor.ToMarker.row;
					picture.LeftOffsetEmu = (uint)anchor.FromMarker.columnOffset;
					picture.TopOffsetEmu = (uint)anchor.FromMarker.rowOffset;
					picture.RightOffsetEmu = (uint)anchor.ToMarker.columnOffset;
					picture.BottomOffsetEmu = (uint)anchor.ToMarker.rowOffset;
				}
				break;
		}

		if (picture == null)
			return;

		PictureElements elements = anchor.ChartLink.TextBody;
		picture.isScaled = elements.Locks.Enabled;
		picture.Name = elements.ShapeProperties.Name;

		// absolute maps to FreeFloating, oneCell to Move and twoCell to MoveAndSize; any other
		// value leaves PlacementType unchanged.
		switch (anchor.EditType)
		{
			case AnchorEditType.absolute:
				picture.PlacementType = Placement.FreeFloating;
				break;
			case AnchorEditType.oneCell:
				picture.PlacementType = Placement.Move;
				break;
			case AnchorEditType.twoCell:
				picture.PlacementType = Placement.MoveAndSize;
				break;
		}

		// Locking, printing and the four crop edges are copied from the anchor for both new and
		// existing shapes.
		picture.Locked = anchor.LockOptions.locked;
		picture.Print = anchor.LockOptions.printable;
		picture.CropFromLeft = anchor.ChartLink.Properties.CropRectangle.Left;
		picture.CropFromTop = anchor.ChartLink.Properties.CropRectangle.Top;
		picture.CropFromRight = anchor.ChartLink.Properties.CropRectangle.Right;
		picture.CropFromBottom = anchor.ChartLink.Properties.CropRectangle.Bottom;
		picture.LockAspectRatio = elements.Locks.Locks.LockAspectRatio;
		picture.ShapeData = anchor.PictureData;
	}
	#endregion
}
