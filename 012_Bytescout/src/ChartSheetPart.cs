/*
 * Builds the chartsheet part that hosts one Chart. The constructor numbers the file, creates its
 * relationship index and a SheetDrawingPart, and registers the drawing in that index. WriteTo then
 * emits the sheet XML, adds the sheet to the caller's relationship set, writes the sheet's own
 * relationships entry and finally saves the drawing part. WriteXml looks up the drawing's
 * relationship id in the index the constructor filled.
 */
using System;
using System.Xml;

using Bytescout.Spreadsheet.Charts;
using Bytescout.Spreadsheet.OpenXML.Types;

internal class ChartSheetPart
{
	public const string SpreadsheetNamespace = "http://schemas.openxmlformats.org/spreadsheetml/2006/main";
	public const string ChartSheetRelationshipNamespace = "http://schemas.openxmlformats.org/officeDocument/2006/relationships/chartsheet";

	#region Variables

	private Chart _chart;
	
	private ResourceIndex _relationships;
	private SheetDrawingPart _drawing;
	private ChartWriterCollection _chartWriters;

	private string _filename = "xl/chartsheets/sheet{0}.xml";
	
	#endregion
	#region Constructors

	public ChartSheetPart(PackageContext container, Chart chart)
	{
		// The container's counter is incremented before formatting, so a count of 0 gives
		// xl/chartsheets/sheet1.xml.
		_filename = String.Format(_filename, ++container.HyperlinkCount);
		_relationships = new ResourceIndex(_filename);
		_chart = chart;
		_chartWriters = new ChartWriterCollection(chart);

		_drawing = new SheetDrawingPart(container, _chart);
		// This registration must come before WriteXml, which finds the drawing's id by its
		// PartName.
		_relationships.AddEntry("http://schemas.openxmlformats.org/officeDocument/2006/relationships/drawing", _drawing.PartName);
	}

	#endregion
	#region Basic Properties

	public string ChartName
	{
		get { return _chart.Name; }
	}
	
	internal ResourceIndex Relationships
	{
		get { return _relationships; }
	}
	
	internal SheetDrawingPart ChartPart
	{
		get { return _drawing; }
		// Setting this to null makes both WriteXml and WriteTo skip the drawing.
		set { _drawing = value;	}
	}
	
	/// <summary>Gets part of filename in XLSX</summary>
	public string FileName
	{
		get { return _filename; }
	}

	public SheetState SheetVisibility
	{
		// This always reports visible, because the getter returns a constant.
		get { return SheetState.visible; }
	}

	#endregion

	public void WriteTo(RelationshipSet relationships, ZipXmlWriter package)
	{
		package.StartEntry(FileName);
		WriteXml(package.ActiveWriter);
		relationships.AddTarget(FileName, ChartSheetRelationshipNamespace);

		if (Relationships != null)
		{
			package.StartEntry(Relationships.BasePath);
			Relationships.WriteXml(FileName, package.ActiveWriter);
		}

		if (ChartPart != null)
		{
			ChartPart.Save(relationships, package);
		}
	}

	private void WriteXml(XmlWriter writer)
	{
		writer.WriteStartDocument(true);
		writer.WriteStartElement("chartsheet", "http://schemas.openxmlformats.org/spreadsheetml/2006/main");
		writer.WriteAttributeString("xmlns", "r", null, "http://schemas.openxmlformats.org/officeDocument/2006/relationships");

		writer.WriteStartElement("sheetViews");
		// The sheetViews children come from the ChartWriterCollection built for this chart.
		_chartWriters.WriteElements(writer);
		writer.WriteEndElement();

		if (_drawing != null)
		{
			writer.WriteStartElement("drawing");
			LinkInfo link = _relationships.FindByPath(_drawing.PartName);
			// link.First is written as the r:id attribute that references the drawing
			// relationship.
			writer.WriteAttributeString("r", "id", null, link.First);
			writer.WriteEndElement();
		}
		
		writer.WriteEndElement();
		writer.WriteEndDocument();
	}
}
