/*
 * Produces the XML for one chartsheet part together with its relationships and drawing. The
 * constructor claims the next chartsheet number and creates a relationship collection for the
 * part. It also builds a chart writer list and a DrawingPart, then registers a relationship that
 * targets the drawing's part name. WriteContent writes the chartsheet document, registers its
 * content type, then writes the relationships part and the drawing. The drawing element's id is
 * looked up by the drawing's part name, so it depends on the relationship that the constructor
 * added.
 */
using Bytescout.Spreadsheet.Constants;
using Bytescout.Spreadsheet.OpenXML.IO;
using Bytescout.Spreadsheet.OpenXML.Parser;
using Bytescout.Spreadsheet.OpenXML.Types;
using System.IO;
using System.Xml;

/// <summary>
/// Writes a chart sheet part of the package.
/// </summary>
internal class ChartSheetPart
{
	public const string NS_SpreadsheetMain = @"http://schemas.openxmlformats.org/spreadsheetml/2006/main";
	public const string NS_Drawing_ML_ChartSheetRelationships = @"http://schemas.openxmlformats.org/officeDocument/2006/relationships/chartsheet";
	private string _fileName_Chartsheet = @"csheet{0:d}.xml";
	private RelationshipCollection _csheetRelationships;
	private DrawingPart _drawing;
	private ChartWriterList _chartWriters;
	private Bytescout.Spreadsheet.Charts.Chart _parentChart;

	public ChartSheetPart(PackageContext ids, Bytescout.Spreadsheet.Charts.Chart chart)
	{
		// Pre-increment: a counter at 0 gives "csheet1.xml" and leaves the counter at 1.
		_fileName_Chartsheet = string.Format(_fileName_Chartsheet, ++ids.next_id_Chartsheet);

		_csheetRelationships = new RelationshipCollection(_fileName_Chartsheet);
		_parentChart = chart;
		_chartWriters = new ChartWriterList(chart);
		_drawing = new DrawingPart(ids, _parentChart);

		// The relationship's target is the drawing part's name, which _SaveRoot later uses to find
		// the id.
		_csheetRelationships.Add(@"http://schemas.openxmlformats.org/officeDocument/2006/relationships/chart", _drawing.PartName);
	}

	public string Name
	{
		get { return _parentChart.Name; }
	}

	internal RelationshipCollection Relationships
	{
		get { return _csheetRelationships; }
	}

	internal DrawingPart Drawing
	{
		get { return _drawing; }
		set { _drawing = value; }
	}

	public string PartName
	{
		get { return _fileName_Chartsheet; }
	}

	public SheetState State
	{
		// The state is fixed at visible, whatever the chart's settings.
		get { return SheetState.visible; }
	}

	public void WriteContent(ContentTypesFile contentTypes, ZipXmlWriter zip)
	{
		zip.StartEntry(PartName);
		// The chartsheet document goes into the entry opened just above, before any other entry is
		// started.
		_SaveRoot(zip.TextWriter);
		contentTypes.AddOverride(PartName, OOXMLTags.CONTENT_TYPE_chartsheet);

		// save chartsheet relations and drawing
		if (Relationships != null)
		{
			// The relationships part gets its own entry, at the path the collection computes from
			// the chartsheet's file name.
			zip.StartEntry(Relationships.PartPath);
			Relationships.WriteRelationships(PartName, zip.TextWriter);
		}

		if (Drawing != null)
			Drawing.WriteDrawings(contentTypes, zip);
	}

	private void _SaveRoot(XmlWriter writer)
	{
		writer.WriteStartDocument(true);
		{
			writer.WriteStartElement(OOXMLTags.TAG_chartsheet, OOXMLTags.NS_Spreadsheet_Drawing_ML);
			writer.WriteAttributeString(@"xmlns",
				OOXMLTags.NS_Spreadsheet_Drawing_ML, null, @"http://schemas.openxmlformats.org/spreadsheetml/2006/main");

			writer.WriteStartElement(OOXMLTags.TAG_sheetPr);
			// The chart writer list writes its child elements inside sheetPr.
			_chartWriters.WriteChildren(writer);
			writer.WriteEndElement(); // sheetPr

			if (_drawing != null)
			{
				writer.WriteStartElement(OOXMLTags.TAG_drawing);
				{
					// The id comes from the relationship registered for this drawing's part name
					// in the constructor.
					FormatInfo relationship = _csheetRelationships.FindByTarget(_drawing.PartName);
					writer.WriteAttributeString(OOXMLTags.NS_Spreadsheet_Drawing_ML, OOXMLTags.ATTR_id, null, relationship.Id);
				}
				writer.WriteEndElement();
			}

			writer.WriteEndElement(); // chartsheet
		}
		writer.WriteEndDocument();
	}
}
