/*
 * Serializes one Chart into a chart XML part of the package. Save opens the entry, and WriteXml
 * emits the chartSpace root with its namespace declarations and rounded-corner flag. WriteChart
 * then fills c:chart with the title flag, the 3D view and surfaces for three-dimensional types,
 * the plot area, the legend and the display options. The plot area's chart-type content comes from
 * a ChartXmlWriter that WriteXml creates over the same XmlWriter, so that writer must exist before
 * WritePlotArea runs.
 */
using System;
using System.Xml;
using System.Globalization;

using Bytescout.Spreadsheet.Charts;

internal class ChartPart
{
	#region Constants

    public const string ChartNamespace = "http://schemas.openxmlformats.org/drawingml/2006/chart";
    public const string ChartRelationshipNamespace = "http://schemas.openxmlformats.org/officeDocument/2006/relationships/chart";

	#endregion
	#region Variables

	private Chart _chart;
	private ChartXmlWriter _chartWriter;

    /// <summary>
    /// This is a format template; the constructor replaces it with the numbered part name.
    /// </summary>
    private string _filename = "xl/charts/chart{0}.xml";

	#endregion
	#region Constructors

	public ChartPart(PackageContext container, Chart chart)
	{
		// The container's counter is incremented before formatting, so a count of 0 yields
		// xl/charts/chart1.xml and leaves the count at 1 for the next part.
		_filename = String.Format(_filename, ++container.NamedRangeCount);
		_chart = chart;
	}

	#endregion
	#region Base Properties

	public string FileName
	{
		get { return _filename; }
	}

	#endregion

    public void Save(ZipXmlWriter package)
    {
        package.StartEntry(FileName);
		// ActiveWriter is read after StartEntry so the XML lands in the newly opened entry.
		WriteXml(package.ActiveWriter);
    }
	
	private void WriteXml(XmlWriter xmlWriter)
    {
		// A new writer is created on each write and bound to the same XmlWriter, so its output
		// nests inside the open c:plotArea element when WritePlotArea calls it.
		_chartWriter = new ChartXmlWriter(_chart, xmlWriter);

        // Passing true writes standalone="yes" in the XML declaration.
        xmlWriter.WriteStartDocument(true);
        xmlWriter.WriteStartElement("c:chartSpace");
        xmlWriter.WriteAttributeString("xmlns", "c", null, ChartNamespace);
        xmlWriter.WriteAttributeString("xmlns", "a", null, "http://schemas.openxmlformats.org/drawingml/2006/main");
        xmlWriter.WriteAttributeString("xmlns", "r", null, "http://schemas.openxmlformats.org/officeDocument/2006/relationships");
        xmlWriter.WriteStartElement("c:roundedCorners");
        xmlWriter.WriteAttributeString("val", XlsxStyleConverter.BooleanToXml(_chart.RoundedCorners));
        xmlWriter.WriteEndElement();
        xmlWriter.WriteStartElement("c:chart");

		WriteChart(xmlWriter);

		xmlWriter.WriteEndElement();	// c:chart
        xmlWriter.WriteEndElement();	// c:chartSpace
        xmlWriter.WriteEndDocument();
    }

	private void WriteChart(XmlWriter xmlWriter)
	{
		xmlWriter.WriteStartElement("c:title");
		xmlWriter.WriteAttributeString("val", XlsxStyleConverter.BooleanToXml(!_chart.ShowAutoTitle));
		xmlWriter.WriteEndElement();	// c:title

		// Only three-dimensional chart types get c:view3D and the floor and wall elements, and
		// these are written before the plot area.
		if (Chart.IsThreeDimensional(_chart.ChartType))
		{
			WriteWallsAndView(xmlWriter);
		}

		xmlWriter.WriteStartElement("c:plotArea");
		WritePlotArea(xmlWriter);
		xmlWriter.WriteEndElement();	// c:plotArea

		xmlWriter.WriteStartElement("c:legend");
		WriteLegend(xmlWriter);
		xmlWriter.WriteEndElement();	// c:legend

		xmlWriter.WriteStartElement("c:plotVisOnly");
		xmlWriter.WriteAttributeString("val", XlsxStyleConverter.BooleanToXml(_chart.PlotVisibleOnly));
		xmlWriter.WriteEndElement();	// c:plotVisOnly

		xmlWriter.WriteStartElement("c:dispBlanksAs");
		// The enum member name is lowercased to form the XML value, so member names must match the
		// expected values apart from case.
		xmlWriter.WriteAttributeString("val", _chart.DisplayBlanksAs.ToString().ToLower());
		xmlWriter.WriteEndElement();	// c:dispBlanksAs

        xmlWriter.WriteStartElement("c:showDLblsOverMax");
        xmlWriter.WriteAttributeString("val", XlsxStyleConverter.BooleanToXml(_chart.ShowDataLabelsOverMax));
        xmlWriter.WriteEndElement();	// c:showDLblsOverMax
	}

    public void WriteWallsAndView(XmlWriter xmlWriter)
    {
        WriteView3D(xmlWriter);
        WriteSurface("floor", _chart.Floor, xmlWriter);
        WriteSurface("sideWall", _chart.SideWall, xmlWriter);
        WriteSurface("backWall", _chart.BackWall, xmlWriter);
    }

    protected void WriteView3D(XmlWriter xmlWriter)
	{
		// The percent elements are dropped only when Perspective is 0 and RightAngleAxes is false.
		// Perspective 0 with RightAngleAxes true, or Perspective 30 with either setting, still
		// writes both.
		bool skipPercents = (_chart.Perspective == 0 ? !_chart.RightAngleAxes : false);

		xmlWriter.WriteStartElement("c:view3D");

		xmlWriter.WriteStartElement("c:rotX");
		// The invariant culture keeps numbers in one format whatever the current thread culture
		// is.
		xmlWriter.WriteAttributeString("val", _chart.Elevation.ToString(CultureInfo.InvariantCulture));
		xmlWriter.WriteEndElement();    // c:rotX

		if (!skipPercents)
		{
			xmlWriter.WriteStartElement("c:hPercent");
			xmlWriter.WriteAttributeString("val", _chart.HeightPercent.ToString(CultureInfo.InvariantCulture));
			xmlWriter.WriteEndElement();    // c:hPercent
		}

		xmlWriter.WriteStartElement("c:rotY");
		xmlWriter.WriteAttributeString("val", _chart.Rotation.ToString(CultureInfo.InvariantCulture));
		xmlWriter.WriteEndElement();    // c:rotY

		if (!skipPercents)
		{
			xmlWriter.WriteStartElement("c:depthPercent");
			xmlWriter.WriteAttributeString("val", _chart.DepthPercent.ToString(CultureInfo.InvariantCulture));
			xmlWriter.WriteEndElement();    // c:depthPercent
		}

		xmlWriter.WriteStartElement("c:rAngAx");
		xmlWriter.WriteAttributeString("val", XlsxStyleConverter.BooleanToXml(_chart.RightAngleAxes));
		xmlWriter.WriteEndElement();    // c:rAngAx

		xmlWriter.WriteStartElement("c:perspective");
		xmlWriter.WriteAttributeString("val", _chart.Perspective.ToString(CultureInfo.InvariantCulture));
		xmlWriter.WriteEndElement();    // c:perspective

		xmlWriter.WriteEndElement();	// c:view3D
	}

    /// <summary>
    /// The name is prefixed with c:, so "floor" produces c:floor holding a single c:thickness
    /// child.
    /// </summary>
    protected void WriteSurface(string name, Surface surface, XmlWriter xmlWriter)
    {
        xmlWriter.WriteStartElement("c:" + name);

        xmlWriter.WriteStartElement("c:thickness");
        xmlWriter.WriteAttributeString("val", surface.Thickness.ToString(CultureInfo.InvariantCulture));
        xmlWriter.WriteEndElement();    // c:thickness

        xmlWriter.WriteEndElement();
    }

    private void WritePlotArea(XmlWriter xmlWriter)
    {
        // An empty c:layout precedes the chart-type content that the ChartXmlWriter produces.
        xmlWriter.WriteStartElement("c:layout");
        xmlWriter.WriteEndElement();    // c:layout

        _chartWriter.WriteChart();
    }

    private void WriteLegend(XmlWriter xmlWriter)
	{
		xmlWriter.WriteStartElement("c:legendPos");
		// Legend children are written in the order legendPos, layout, overlay, with the layout
		// element left empty.
		xmlWriter.WriteAttributeString("val", XlsxStyleConverter.LegendPositionToString(_chart.Legend.Position));
		xmlWriter.WriteEndElement();	// c:legendPos
		xmlWriter.WriteStartElement("c:layout");
		xmlWriter.WriteEndElement();	// c:layout
		xmlWriter.WriteStartElement("c:overlay");
		xmlWriter.WriteAttributeString("val", XlsxStyleConverter.BooleanToXml(_chart.Legend.MayBeOverlapped));
		xmlWriter.WriteEndElement();	// c:overlay
	}
}
