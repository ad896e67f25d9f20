/*
 * Produces the XML for one chart part of the package. The constructor takes the next chart number
 * from the shared PackageContext counter to fix the part name. WritePart opens that zip entry and
 * then builds the chartSpace document from the chart's properties. The document holds the root
 * namespaces, the rounded-corner flag and a chart element. That element contains the title, the
 * optional 3D view and walls, the plot area, the legend and the display flags. The plot area body
 * comes from a ChartXmlSerializer that _Save creates for each save, so _SavePlotArea only works
 * when reached through _Save.
 */
using Bytescout.Spreadsheet;
using Bytescout.Spreadsheet.Charts;
using Bytescout.Spreadsheet.Constants;
using Bytescout.Spreadsheet.OpenXML.Parser;
using System;
using System.Globalization;
using System.Xml;

/// <summary>
/// Writes a chart part of the package.
/// MSOffice 2007 specification.
/// </summary>
internal class ChartPart
{
	public const string NS_Drawing_ML_Chart = @"http://schemas.openxmlformats.org/drawingml/2006/chart";
	public const string ChartRelationshipType = @"http://schemas.openxmlformats.org/officeDocument/2006/relationships/chart";
	/// <summary>
	/// Holds a format template until the constructor replaces it with the final part name.
	/// </summary>
	private string _fileName_Chart = "chart{0:d}.xml";
	private Bytescout.Spreadsheet.Charts.Chart _chart;

	ChartXmlSerializer _writer;

	public ChartPart(PackageContext ids, Bytescout.Spreadsheet.Charts.Chart chart)
	{
		// The counter is incremented before use, so a counter at 0 gives "chart1.xml" and leaves
		// the counter at 1; each chart part gets the next number in creation order.
		_fileName_Chart = string.Format(_fileName_Chart, ++ids.next_id_Chart);

		_chart = chart;
	}

	public string PartName
	{
		get { return _fileName_Chart; }
	}

	public void WritePart(ZipXmlWriter zip)
	{
		// The entry has to be opened first, because _Save writes to the zip's current text writer
		// and its output lands in whichever entry is open.
		zip.StartEntry(PartName);
		_Save(zip.TextWriter);
	}

	private void _Save(XmlWriter writer)
	{
		// The serializer is bound to this writer here and stored in a field, because _SavePlotArea
		// uses it later in the same save to write the plot area body.
		_writer = new ChartXmlSerializer(_chart, writer);

		// write XML to the stream
		writer.WriteStartDocument(true);
		{
			// The root name is built as "prefix:chartSpace", and the three xmlns attributes that
			// follow declare the prefixes used throughout the part.
			writer.WriteStartElement(OOXMLTags.ns_Drawing_ML_Chart + @":" + OOXMLTags.TAG_chartSpace);
			writer.WriteAttributeString(@"xmlns", OOXMLTags.NS_Drawing_ML_Chart, null, @"http://schemas.openxmlformats.org/drawingml/2006/chart");
			writer.WriteAttributeString(@"xmlns", OOXMLTags.NS_Drawing_ML_Ext, null, @"http://schemas.openxmlformats.org/drawingml/2006/main");
			writer.WriteAttributeString(@"xmlns", OOXMLTags.NS_Spreadsheet_Drawing_ML_ChartRelationship, null, @"http://schemas.openxmlformats.org/officeDocument/2006/relationships");
			{
				writer.WriteStartElement(OOXMLTags.TAG_roundedCorners);
				writer.WriteAttributeString(OOXMLTags.ATTR_val, StyleConverter.BoolToXmlFlag(_chart.RoundedCorners));
				writer.WriteEndElement(); // roundedCorners
			}
			writer.WriteStartElement(OOXMLTags.TAG_chart);
			{
				TitleSectionWriter.WriteTitleSection(writer, _chart.ChartTitle);

				_SaveLayout(writer);
			}
			writer.WriteEndElement(); // chart

			writer.WriteEndElement(); // chartSpace
		}
		writer.WriteEndDocument();
	}

	private void _SaveLayout(XmlWriter writer)
	{
		writer.WriteStartElement(OOXMLTags.TAG_autoTitleDeleted);
		// The flag is the inverse of ShowAutoTitle: a chart that shows its auto title writes false
		// for autoTitleDeleted.
		writer.WriteAttributeString(OOXMLTags.ATTR_val, StyleConverter.BoolToXmlFlag(!_chart.ShowAutoTitle));
		writer.WriteEndElement();

		// View and wall elements are written only for chart types that Chart.Is3D accepts, and
		// they come before the plot area.
		if (Bytescout.Spreadsheet.Charts.Chart.Is3D(_chart.ChartType))
			WriteWalls(writer);

		writer.WriteStartElement(OOXMLTags.TAG_plotArea);
		_SavePlotArea(writer);
		writer.WriteEndElement(); // plotArea

		writer.WriteStartElement(OOXMLTags.TAG_legend);
		_SaveLegend(writer);
		writer.WriteEndElement(); // legend

		writer.WriteStartElement(OOXMLTags.TAG_plotVisOnly);
		writer.WriteAttributeString(OOXMLTags.ATTR_val, StyleConverter.BoolToXmlFlag(_chart.PlotVisibleOnly));
		writer.WriteEndElement();

		writer.WriteStartElement(OOXMLTags.TAG_dispBlanksAs);
		// The attribute value is the enum member's name in lower case, so it follows the member's
		// spelling exactly.
		writer.WriteAttributeString(OOXMLTags.ATTR_val, _chart.DisplayBlanksAs.ToString().ToLower());
		writer.WriteEndElement();

		writer.WriteStartElement(OOXMLTags.TAG_showDLblsOverMax);
		writer.WriteAttributeString(OOXMLTags.ATTR_val, StyleConverter.BoolToXmlFlag(_chart.ShowDataLabelsOverMax));
		writer.WriteEndElement();
	}

	public void WriteWalls(XmlWriter writer)
	{
		WriteView3D(writer);

		// The surfaces are written in a fixed order: floor, then side wall, then back wall.
		Surface walFloor = _chart.Floor;

		WriteSurface(OOXMLTags.TAG_floor, walFloor, writer);
		WriteSurface(OOXMLTags.TAG_sideWall, _chart.SideWall, writer);

		WriteSurface(OOXMLTags.TAG_backWall, _chart.BackWall, writer);
	}

	protected void WriteView3D(XmlWriter writer)
	{
		// The height and depth percentages are dropped only when Perspective is 0 and
		// RightAngleAxes is false. With Perspective 0 and RightAngleAxes true, or with Perspective
		// 30, both are still written.
		bool skipPercents = _chart.Perspective == 0 && !_chart.RightAngleAxes;

		writer.WriteStartElement(OOXMLTags.TAG_view3D);
		{
			writer.WriteStartElement(OOXMLTags.TAG_rotX);
			// Invariant culture keeps the number free of locale-specific formatting.
			writer.WriteAttributeString(OOXMLTags.ATTR_val, _chart.Elevation.ToString(CultureInfo.InvariantCulture));
			writer.WriteEndElement();

			if (!skipPercents)
			{
				writer.WriteStartElement(OOXMLTags.TAG_hPercent);
				writer.WriteAttributeString(OOXMLTags.ATTR_val, _chart.HeightPercent.ToString(CultureInfo.InvariantCulture));
				writer.WriteEndElement();
			}

			writer.WriteStartElement(OOXMLTags.TAG_rotY);
			writer.WriteAttributeString(OOXMLTags.ATTR_val, _chart.Rotation.ToString(CultureInfo.InvariantCulture));
			writer.WriteEndElement();

			if (!skipPercents)
			{
				writer.WriteStartElement(OOXMLTags.TAG_depthPercent);
				writer.WriteAttributeString(OOXMLTags.ATTR_val, _chart.DepthPercent.ToString(CultureInfo.InvariantCulture));
				writer.WriteEndElement();
			}

			writer.WriteStartElement(OOXMLTags.TAG_rAngAx);
			writer.WriteAttributeString(OOXMLTags.ATTR_val, StyleConverter.BoolToXmlFlag(_chart.RightAngleAxes));
			writer.WriteEndElement();

			writer.WriteStartElement(OOXMLTags.TAG_perspective);
			writer.WriteAttributeString(OOXMLTags.ATTR_val, _chart.Perspective.ToString(CultureInfo.InvariantCulture));
			writer.WriteEndElement();
		}
		writer.WriteEndElement();
	}

	protected void WriteSurface(string tag, Surface wall, XmlWriter writer)
	{
		// The prefix is fixed as "c", and the inner ln element is written without a prefix,
		// carrying only the line width taken from Thickness.
		writer.WriteStartElement(@"c" + @":" + tag);
		{
			writer.WriteStartElement(@"ln");

			writer.WriteAttributeString(@"w", wall.Thickness.ToString(CultureInfo.InvariantCulture));
			writer.WriteEndElement();
		}
		writer.WriteEndElement();
	}

	private void _SavePlotArea(XmlWriter writer)
	{
		// An empty layout element is written ahead of the chart body.
		writer.WriteStartElement(OOXMLTags.TAG_layout);
		writer.WriteEndElement();

		// The serializer writes the plot area contents into the same XmlWriter, inside the
		// plotArea element that _SaveLayout opened.
		_writer.WriteChart();
	}

	/// <summary>
	/// Write Chart Legend
	/// </summary>
	/// <param name="writer"></param>
	private void _SaveLegend(XmlWriter writer)
	{
		writer.WriteStartElement(OOXMLTags.TAG_legendPos);

		// StyleConverter maps the legend's Position to its attribute string.
		writer.WriteAttributeString(OOXMLTags.ATTR_val, StyleConverter.LegendPositionToString(_chart.Legend.Position));
		writer.WriteEndElement();

		// An empty text-properties element is written between the position and the overlay flag.
		writer.WriteStartElement(OOXMLTags.TAG_txPr);
		writer.WriteEndElement();

		writer.WriteStartElement(OOXMLTags.TAG_overlay);
		writer.WriteAttributeString(OOXMLTags.ATTR_val, StyleConverter.BoolToXmlFlag(_chart.Legend.MayBeOverlapped));
		writer.WriteEndElement();
	}
}
