/*
 * Turns a spreadsheet chart model into XML through a caller-supplied XmlWriter. WriteChart is the
 * entry point: it splits the series collection into runs of neighbouring series that share a chart
 * type, hands each run to a per-type group writer, then writes the axes (except for pie-like
 * kinds) and the plot area's fill and line. Each group writer opens its own element, writes group
 * options read from the chart and ChartGroups[0], writes one element per usable series, and closes
 * with the axis identifiers. The series and formatting helpers only emit elements into whatever
 * element is open, so the order of calls fixes the order of the output.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Xml;
using Bytescout.Spreadsheet;
using Bytescout.Spreadsheet.Charts;
using Border = Bytescout.Spreadsheet.Charts.Border;
using Interior = Bytescout.Spreadsheet.Charts.Interior;
using Bytescout.Spreadsheet.Constants;

internal class ChartXmlWriter {
	/// <summary>
	/// Model read by WriteChart and every group and series writer; it stays null when the
	/// one-argument constructor is used.
	/// </summary>
	private Chart chart;
	/// <summary>
	/// Shared output target; no helper opens or closes a root element, so the caller owns the
	/// document structure around the chart.
	/// </summary>
	protected XmlWriter writer;

	/// <summary>
	/// Leaves chart null, so WriteChart and the group writers need the two-argument constructor;
	/// only helpers that take all their data as arguments work after this one.
	/// </summary>
	public ChartXmlWriter(XmlWriter xmlWriter) {
		writer = xmlWriter;
	}

	public ChartXmlWriter(Chart chart, XmlWriter xmlWriter) {
		this.chart = chart;
		writer = xmlWriter;
	}

	/// <summary>
	/// Walks the series once, closing a group whenever the type changes. Example: chart type
	/// ColumnClustered, series types 0, Line, Line, 0. Series 0 becomes ColumnClustered and starts
	/// group [0]; series 1 differs, so [0] is written as a bar group and [1] starts; series 2 joins
	/// to give [1,2]; series 3 becomes ColumnClustered, so [1,2] is written as a line group; the
	/// loop ends and [3] is written as a bar group.
	/// </summary>
	public void WriteChart() {
		IndexList indices = new IndexList();
		// The group type starts from the chart's type and is replaced by the first series' own
		// type when that series has one set.
		ChartType groupType = chart.ChartType;
		if (chart.SeriesCollection.Count > 0) {
			if (chart.SeriesCollection[0].ChartType != 0) {
				groupType = chart.SeriesCollection[0].ChartType;
			} else {
				// A series type of 0 means unset. It is overwritten with the chart type, which
				// changes the model as a side effect, so later readers such as WritePieSeries see
				// the filled-in type.
				chart.SeriesCollection[0].ChartType = chart.ChartType;
			}
		}
		// Index 0 is added even when the collection is empty, so every call ends up passing at
		// least one index to a group writer. Of the group writers, only WriteBarChart checks the
		// series count before using it.
		indices.Add(0);
		for (int g = 1; g < chart.SeriesCollection.Count; g++) {
			if (chart.SeriesCollection[g].ChartType == 0) {
				chart.SeriesCollection[g].ChartType = chart.ChartType;
			}
			ChartType seriesType = chart.SeriesCollection[g].ChartType;
			// Only consecutive series are merged. Types A, B, A give three groups, not two.
			if (seriesType == groupType) {
				indices.Add(g);
			} else {
				WriteChartGroup(indices, groupType);
				indices = new IndexList();
				indices.Add(g);
				groupType = seriesType;
			}
		}
		// Writes the last open group, which the loop never closes itself.
		if (indices.Count > 0) {
			WriteChartGroup(indices, groupType);
		}
		// The axis decision uses the chart's own type, not the series types, so a mixed chart
		// keeps or drops all axes together.
		SlotKind kind = Chart.GetChartGroupKind(chart.ChartType);
		if (kind != SlotKind.Pie && kind != SlotKind.Doughnut && kind != SlotKind.PieOfPie) {
			// The horizontal and vertical axes are written as a pair, each naming the other as the
			// axis it crosses.
			WriteHorizontalAxis(chart.PlotArea);
			WriteVerticalAxis(chart.PlotArea);
			if (chart.PlotArea.ThirdAxis != null) {
				WriteSeriesAxis(chart.PlotArea);
			}
			// The fourth and fifth axes are written only when both exist, because each names the
			// other as its crossing partner.
			if (chart.PlotArea.FourthAxis != null && chart.PlotArea.FifthAxis != null) {
				WriteStockAxisA(chart.PlotArea);
				WriteStockAxisB(chart.PlotArea);
			}
		}
		// Plot-area formatting comes last, after all groups and axes.
		WritePlotAreaFormat(chart.PlotArea);
	}

	/// <summary>
	/// Writes one empty element that carries the id as its only attribute. It uses the same element
	/// name as the first child written by WriteAxisCommon, so group writers can refer to axes
	/// declared later.
	/// </summary>
	protected void WriteAxisIdentifier(uint id) {
		writer.WriteStartElement(StringDecoder.Decode(XorHelper.XorString("", 58337), 57435));
		writer.WriteAttributeString(StringDecoder.Decode(XorHelper.XorString("", 62357), 62726), id.ToString(CultureInfo.InvariantCulture));
		writer.WriteEndElement();
	}

	/// <summary>
	/// Writes two nested elements. The inner one holds the colour as the hex string from
	/// XlsxStyleConverter.ColorToRgbHex.
	/// </summary>
	protected void WriteColor(Color color) {
		writer.WriteStartElement(StringDecoder.Decode(XorHelper.XorString("", 59038), 60252));
		writer.WriteStartElement(StringDecoder.Decode(XorHelper.XorString("", 59740), 62027));
		writer.WriteAttributeString(StringDecoder.Decode(XorHelper.XorString("", 62357), 62726), XlsxStyleConverter.ColorToRgbHex(color));
		writer.WriteEndElement();
		writer.WriteEndElement();
	}

	/// <summary>
	/// The width attribute is written only for a positive width. The value is Width times 12700,
	/// rounded to an integer; for example, 0.25 gives 3175. It is formatted with the current
	/// culture, unlike the invariant-culture numbers elsewhere in this class.
	/// </summary>
	protected void WriteOutline(Outline outline) {
		writer.WriteStartElement(StringDecoder.Decode(XorHelper.XorString("", 62212), 61333));
		if (outline.Width > 0d) {
			int width = (int)Math.Round(outline.Width * 12700d);
			writer.WriteAttributeString(StringDecoder.Decode(XorHelper.XorString("", 59132), 63428), width.ToString());
		}
		// The colour and the dash child go inside the line element, so they must come after the
		// width attribute has been written.
		WriteColor(outline.Color);
		writer.WriteStartElement(StringDecoder.Decode(XorHelper.XorString("", 62963), 58392));
		// The dash value is the LineStyle enum name passed through XlsxStyleConverter.ToCamelCase,
		// so renaming an enum member changes the output.
		writer.WriteAttributeString(StringDecoder.Decode(XorHelper.XorString("", 62357), 62726), XlsxStyleConverter.ToCamelCase(outline.LineStyle.ToString()));
		writer.WriteEndElement();
		writer.WriteEndElement();
	}

	/// <summary>
	/// The first axis must be a CategoryAxis or a ValueAxis, and it is paired with the second axis
	/// as its crossing axis. Any other axis type throws NotSupportedException, which aborts the
	/// chart midway with the writer left inside open elements.
	/// </summary>
	protected void WriteHorizontalAxis(PlotArea plotArea) {
		CategoryAxis categoryAxis = (object)plotArea.FirstAxis as CategoryAxis;
		if (categoryAxis != null) {
			WriteCategoryAxis(categoryAxis, plotArea.SecondAxis);
			return;
		}
		if (plotArea.FirstAxis is ValueAxis) {
			WriteValueAxis((object)plotArea.FirstAxis as ValueAxis, plotArea.SecondAxis);
			return;
		}
		throw new NotSupportedException();
	}

	/// <summary>
	/// Mirror of WriteHorizontalAxis. The second axis is written with the first axis as its
	/// crossing partner.
	/// </summary>
	protected void WriteVerticalAxis(PlotArea plotArea) {
		CategoryAxis categoryAxis = (object)plotArea.SecondAxis as CategoryAxis;
		if (categoryAxis != null) {
			WriteCategoryAxis(categoryAxis, plotArea.FirstAxis);
			return;
		}
		if (plotArea.SecondAxis is ValueAxis) {
			WriteValueAxis((object)plotArea.SecondAxis as ValueAxis, plotArea.FirstAxis);
			return;
		}
		throw new NotSupportedException();
	}

	/// <summary>
	/// The third axis is written only as a SeriesAxis, and it crosses the first axis; WriteChart
	/// calls this only when ThirdAxis is non-null.
	/// </summary>
	protected void WriteSeriesAxis(PlotArea plotArea) {
		if (plotArea.ThirdAxis is SeriesAxis) {
			WriteSeriesAxisElement((object)plotArea.ThirdAxis as SeriesAxis, plotArea.FirstAxis);
			return;
		}
		throw new NotSupportedException();
	}

	/// <summary>
	/// Same category-or-value dispatch, applied to the fourth axis with the fifth as its partner.
	/// </summary>
	protected void WriteStockAxisA(PlotArea plotArea) {
		CategoryAxis categoryAxis = (object)plotArea.FourthAxis as CategoryAxis;
		if (categoryAxis != null) {
			WriteCategoryAxis(categoryAxis, plotArea.FifthAxis);
			return;
		}
		if (plotArea.FourthAxis is ValueAxis) {
			WriteValueAxis((object)plotArea.FourthAxis as ValueAxis, plotArea.FifthAxis);
			return;
		}
		throw new NotSupportedException();
	}

	/// <summary>
	/// Fifth axis with the fourth as its partner, completing the pair that WriteStockChart refers
	/// to for volume stock types.
	/// </summary>
	protected void WriteStockAxisB(PlotArea plotArea) {
		CategoryAxis categoryAxis = (object)plotArea.FifthAxis as CategoryAxis;
		if (categoryAxis != null) {
			WriteCategoryAxis(categoryAxis, plotArea.FourthAxis);
			return;
		}
		if (plotArea.FifthAxis is ValueAxis) {
			WriteValueAxis((object)plotArea.FifthAxis as ValueAxis, plotArea.FourthAxis);
			return;
		}
		throw new NotSupportedException();
	}

	/// <summary>
	/// Writes six flag elements in a fixed order with no wrapping element, so the caller must
	/// already have the parent element open. The leader-line flag is added only when it is true, so
	/// false is expressed by leaving it out.
	/// </summary>
	protected void WriteDataLabels(DataLabels labels) {
		writer.WriteStartElement(StringDecoder.Decode(XorHelper.XorString("", 60218), 61643));
		writer.WriteAttributeString(StringDecoder.Decode(XorHelper.XorString("", 62357), 62726), XlsxStyleConverter.BooleanToXml(labels.ShowLegendKey));
		writer.WriteEndElement();
		writer.WriteStartElement(StringDecoder.Decode(XorHelper.XorString("", 63106), 62657));
		writer.WriteAttributeString(StringDecoder.Decode(XorHelper.XorString("", 62357), 62726), XlsxStyleConverter.BooleanToXml(labels.ShowValue));
		writer.WriteEndElement();
		writer.WriteStartElement(StringDecoder.Decode(XorHelper.XorString("", 61945), 62956));
		writer.WriteAttributeString(StringDecoder.Decode(XorHelper.XorString("", 62357), 62726), XlsxStyleConverter.BooleanToXml(labels.ShowCategoryName));
		writer.WriteEndElement();
		writer.WriteStartElement(StringDecoder.Decode(XorHelper.XorString("", 63296), 63010));
		writer.WriteAttributeString(StringDecoder.Decode(XorHelper.XorString("", 62357), 62726), XlsxStyleConverter.BooleanToXml(labels.ShowSeriesName));
		writer.WriteEndElement();
		writer.WriteStartElement(StringDecoder.Decode(XorHelper.XorString("", 62881), 63276));
		writer.WriteAttributeString(StringDecoder.Decode(XorHelper.XorString("", 62357), 62726), XlsxStyleConverter.BooleanToXml(labels.ShowPercent));
		writer.WriteEndElement();
		writer.WriteStartElement(StringDecoder.Decode(XorHelper.XorString("", 59748), 62641));
		writer.WriteAttributeString(StringDecoder.Decode(XorHelper.XorString("", 62357), 62726), XlsxStyleConverter.BooleanToXml(labels.ShowBubbleSize));
		writer.WriteEndElement();
		if (labels.ShowLeaderLines) {
			writer.WriteStartElement(StringDecoder.Decode(XorHelper.XorString("", 58257), 63475));
			writer.WriteAttributeString(StringDecoder.Decode(XorHelper.XorString("", 62357), 62726), XlsxStyleConverter.BooleanToXml(labels.ShowLeaderLines));
			writer.WriteEndElement();
		}
	}

	/// <summary>
	/// Writes two sibling elements, the index and then the order, using invariant-culture digits.
	/// Most series writers pass the same number twice; WriteLineSeries passes two different
	/// numbers.
	/// </summary>
	protected void WriteSeriesIndex(int index, int order) {
		writer.WriteStartElement(StringDecoder.Decode(XorHelper.XorString("", 59609), 62779));
		writer.WriteAttributeString(StringDecoder.Decode(XorHelper.XorString("", 62357), 62726), index.ToString(CultureInfo.InvariantCulture));
		writer.WriteEndElement();
		writer.WriteStartElement(StringDecoder.Decode(XorHelper.XorString("", 62423), 59274));
		writer.WriteAttributeString(StringDecoder.Decode(XorHelper.XorString("", 62357), 62726), order.ToString(CultureInfo.InvariantCulture));
		writer.WriteEndElement();
	}

	/// <summary>
	/// A null or empty name writes nothing, so the series carries no name element at all instead of
	/// an empty one.
	/// </summary>
	protected void WriteSeriesName(string name) {
		if (name != null && name.Length > 0) {
			writer.WriteStartElement(StringDecoder.Decode(XorHelper.XorString("", 62002), 58693));
			writer.WriteStartElement(StringDecoder.Decode(XorHelper.XorString("", 63537), 62808));
			// WriteString escapes markup characters in the name, so any text can be passed.
			writer.WriteString(name);
			writer.WriteEndElement();
			writer.WriteEndElement();
		}
	}

	/// <summary>
	/// Writes the range reference text from XlsxStyleConverter.FormatRangeReference, followed by a
	/// cache of the current cell values, both inside one reference element.
	/// </summary>
	protected void WriteNumericReference(Range range) {
		writer.WriteStartElement(StringDecoder.Decode(XorHelper.XorString("", 58724), 62924));
		writer.WriteStartElement(StringDecoder.Decode(XorHelper.XorString("", 58606), 63296));
		writer.WriteString(XlsxStyleConverter.FormatRangeReference(range));
		writer.WriteEndElement();
		WriteNumericCache(range);
		writer.WriteEndElement();
	}

	/// <summary>
	/// The point count is the longer side of the range, and the cells are read along that side
	/// only. Example: rows 2 to 6 in column 3 give rows = 5 and columns = 1, so points 0 to 4 are
	/// read from column 3. A range of 2 rows by 3 columns is read along its top row only, so the
	/// second row is ignored.
	/// </summary>
	private void WriteNumericCache(Range range) {
		writer.WriteStartElement(StringDecoder.Decode(XorHelper.XorString("", 61134), 62067));
		writer.WriteStartElement(StringDecoder.Decode(XorHelper.XorString("", 59397), 60512));
		// A fixed format-code text is written before the count.
		writer.WriteString(StringDecoder.Decode(XorHelper.XorString("", 59268), 57666));
		writer.WriteEndElement();
		int rows = range.BottomRowIndex - range.TopRowIndex + 1;
		int columns = range.RightColumnIndex - range.LeftColumnIndex + 1;
		writer.WriteStartElement(StringDecoder.Decode(XorHelper.XorString("", 60733), 62322));
		writer.WriteAttributeString(StringDecoder.Decode(XorHelper.XorString("", 62357), 62726), Math.Max(rows, columns).ToString(CultureInfo.InvariantCulture));
		writer.WriteEndElement();
		// Taller than wide: walks down the left column, and point indexes start at 0 relative to
		// the top row.
		if (rows > columns) {
			for (int i = range.TopRowIndex; i <= range.BottomRowIndex; i++) {
				// ValueAsDouble is formatted with the invariant culture, so the decimal separator
				// is a dot whatever the thread culture is.
				WritePoint(i - range.TopRowIndex, range.OwnerSheet[i, range.LeftColumnIndex].ValueAsDouble.ToString(CultureInfo.InvariantCulture));
			}
		} else if (rows < columns) {
			for (int r = range.LeftColumnIndex; r <= range.RightColumnIndex; r++) {
				WritePoint(r - range.LeftColumnIndex, range.OwnerSheet[range.TopRowIndex, r].ValueAsDouble.ToString(CultureInfo.InvariantCulture));
			}
		} else {
			WritePoint(0, range.OwnerSheet[range.TopRowIndex, range.LeftColumnIndex].ValueAsDouble.ToString(CultureInfo.InvariantCulture));
		}
		writer.WriteEndElement();
	}

	/// <summary>
	/// Writes one point element with the index as an attribute and the value as nested text.
	/// </summary>
	private void WritePoint(int index, string value) {
		writer.WriteStartElement(StringDecoder.Decode(XorHelper.XorString("", 62762), 63462));
		writer.WriteAttributeString(StringDecoder.Decode(XorHelper.XorString("", 59718), 58887), index.ToString(CultureInfo.InvariantCulture));
		writer.WriteStartElement(StringDecoder.Decode(XorHelper.XorString("", 63537), 62808));
		writer.WriteString(value);
		writer.WriteEndElement();
		writer.WriteEndElement();
	}

	/// <summary>
	/// The shared axis children come first; then come four category-only settings: the
	/// automatic-category flag, label alignment, label offset in invariant digits, and the
	/// flat-text flag.
	/// </summary>
	private void WriteCategoryAxis(CategoryAxis axis, ChartAxis crossAxis) {
		writer.WriteStartElement(StringDecoder.Decode(XorHelper.XorString("", 60658), 59301));
		WriteAxisCommon(axis, crossAxis);
		writer.WriteStartElement(StringDecoder.Decode(XorHelper.XorString("", 59948), 60530));
		writer.WriteAttributeString(StringDecoder.Decode(XorHelper.XorString("", 62357), 62726), XlsxStyleConverter.BooleanToXml(axis.AutomaticCategory));
		writer.WriteEndElement();
		writer.WriteStartElement(StringDecoder.Decode(XorHelper.XorString("", 62906), 59983));
		writer.WriteAttributeString(StringDecoder.Decode(XorHelper.XorString("", 62357), 62726), XlsxStyleConverter.LabelAlignmentToString(axis.LabelAlignment));
		writer.WriteEndElement();
		writer.WriteStartElement(StringDecoder.Decode(XorHelper.XorString("", 60039), 57729));
		writer.WriteAttributeString(StringDecoder.Decode(XorHelper.XorString("", 62357), 62726), axis.LabelOffset.ToString(CultureInfo.InvariantCulture));
		writer.WriteEndElement();
		writer.WriteStartElement(StringDecoder.Decode(XorHelper.XorString("", 61636), 58621));
		writer.WriteAttributeString(StringDecoder.Decode(XorHelper.XorString("", 62357), 62726), XlsxStyleConverter.BooleanToXml(axis.ShowLabelAsFlatText));
		writer.WriteEndElement();
		writer.WriteEndElement();
	}

	/// <summary>
	/// The crossing-between setting picks one of two fixed values from CrossesBetweenCategories.
	/// </summary>
	private void WriteValueAxis(ValueAxis axis, ChartAxis crossAxis) {
		writer.WriteStartElement(StringDecoder.Decode(XorHelper.XorString("", 61188), 62911));
		WriteAxisCommon(axis, crossAxis);
		writer.WriteStartElement(StringDecoder.Decode(XorHelper.XorString("", 59705), 61266));
		if (axis.CrossesBetweenCategories) {
			writer.WriteAttributeString(StringDecoder.Decode(XorHelper.XorString("", 62357), 62726), StringDecoder.Decode(XorHelper.XorString("", 59793), 59366));
		} else {
			writer.WriteAttributeString(StringDecoder.Decode(XorHelper.XorString("", 62357), 62726), StringDecoder.Decode(XorHelper.XorString("", 58620), 58894));
		}
		writer.WriteEndElement();
		// Major and minor units are written only when they are at least 1. A fractional unit such
		// as 0.5 is dropped, along with 0 and negative values.
		if (axis.MajorUnit >= 1d) {
			writer.WriteStartElement(StringDecoder.Decode(XorHelper.XorString("", 58076), 58756));
			writer.WriteAttributeString(StringDecoder.Decode(XorHelper.XorString("", 62357), 62726), axis.MajorUnit.ToString(CultureInfo.InvariantCulture));
			writer.WriteEndElement();
		}
		if (axis.MinorUnit >= 1d) {
			writer.WriteStartElement(StringDecoder.Decode(XorHelper.XorString("", 63249), 58085));
			writer.WriteAttributeString(StringDecoder.Decode(XorHelper.XorString("", 62357), 62726), axis.MinorUnit.ToString(CultureInfo.InvariantCulture));
			writer.WriteEndElement();
		}
		writer.WriteEndElement();
	}

	/// <summary>
	/// A series axis has no settings beyond the shared ones.
	/// </summary>
	private void WriteSeriesAxisElement(SeriesAxis axis, ChartAxis crossAxis) {
		writer.WriteStartElement(StringDecoder.Decode(XorHelper.XorString("", 61422), 57408));
		WriteAxisCommon(axis, crossAxis);
		writer.WriteEndElement();
	}

	/// <summary>
	/// Writes the children common to every axis kind, in this fixed order: id, orientation, the
	/// DoNotDraw flag, position, optional major and then minor gridlines, major and minor tick
	/// marks, tick-label position, and the crossing axis id. Moving a call changes the order of the
	/// written children.
	/// </summary>
	private void WriteAxisCommon(ChartAxis axis, ChartAxis crossAxis) {
		writer.WriteStartElement(StringDecoder.Decode(XorHelper.XorString("", 58337), 57435));
		writer.WriteAttributeString(StringDecoder.Decode(XorHelper.XorString("", 62357), 62726), axis.AxisId.ToString(CultureInfo.InvariantCulture));
		writer.WriteEndElement();
		writer.WriteStartElement(StringDecoder.Decode(XorHelper.XorString("", 58705), 60615));
		// Orientation is nested one level deeper than its siblings and comes from the enum name
		// run through ToCamelCase.
		writer.WriteStartElement(StringDecoder.Decode(XorHelper.XorString("", 60466), 62294));
		writer.WriteAttributeString(StringDecoder.Decode(XorHelper.XorString("", 62357), 62726), XlsxStyleConverter.ToCamelCase(axis.Orientation.ToString()));
		writer.WriteEndElement();
		writer.WriteEndElement();
		writer.WriteStartElement(StringDecoder.Decode(XorHelper.XorString("", 63220), 60766));
		writer.WriteAttributeString(StringDecoder.Decode(XorHelper.XorString("", 62357), 62726), XlsxStyleConverter.BooleanToXml(axis.DoNotDraw));
		writer.WriteEndElement();
		writer.WriteStartElement(StringDecoder.Decode(XorHelper.XorString("", 58500), 60717));
		writer.WriteAttributeString(StringDecoder.Decode(XorHelper.XorString("", 62357), 62726), XlsxStyleConverter.AxisPositionToString(axis.Position));
		writer.WriteEndElement();
		// Gridlines are written as empty elements only when they are enabled; absence means off.
		if (axis.ShowMajorGridLines) {
			writer.WriteStartElement(StringDecoder.Decode(XorHelper.XorString("", 63674), 61232));
			writer.WriteEndElement();
		}
		if (axis.ShowMinorGridLines) {
			writer.WriteStartElement(StringDecoder.Decode(XorHelper.XorString("", 61980), 61050));
			writer.WriteEndElement();
		}
		writer.WriteStartElement(StringDecoder.Decode(XorHelper.XorString("", 61598), 59956));
		writer.WriteAttributeString(StringDecoder.Decode(XorHelper.XorString("", 62357), 62726), XlsxStyleConverter.TickMarkToString(axis.MajorTickMark));
		writer.WriteEndElement();
		writer.WriteStartElement(StringDecoder.Decode(XorHelper.XorString("", 63318), 63567));
		writer.WriteAttributeString(StringDecoder.Decode(XorHelper.XorString("", 62357), 62726), XlsxStyleConverter.TickMarkToString(axis.MinorTickMark));
		writer.WriteEndElement();
		writer.WriteStartElement(StringDecoder.Decode(XorHelper.XorString("", 57371), 60351));
		writer.WriteAttributeString(StringDecoder.Decode(XorHelper.XorString("", 62357), 62726), XlsxStyleConverter.ToCamelCase(axis.TickLabelPosition.ToString()));
		writer.WriteEndElement();
		writer.WriteStartElement(StringDecoder.Decode(XorHelper.XorString("", 59525), 59477));
		// crossAxis must not be null. Its AxisId links this axis to its partner, so both axes of a
		// pair must carry matching ids.
		writer.WriteAttributeString(StringDecoder.Decode(XorHelper.XorString("", 62357), 62726), crossAxis.AxisId.ToString(CultureInfo.InvariantCulture));
		writer.WriteEndElement();
		// Only one crossing element is written. A CrossingPoint of 0 selects the explicit
		// CrossingValue, and the early return stops the enum-based element from following it.
		if (axis.CrossingPoint == 0) {
			writer.WriteStartElement(StringDecoder.Decode(XorHelper.XorString("", 63360), 61704));
			writer.WriteAttributeString(StringDecoder.Decode(XorHelper.XorString("", 62357), 62726), axis.CrossingValue.ToString(CultureInfo.InvariantCulture));
			writer.WriteEndElement();
			return;
		}
		writer.WriteStartElement(StringDecoder.Decode(XorHelper.XorString("", 59583), 59926));
		// A non-zero CrossingPoint is written as its camel-cased enum name, and CrossingValue is
		// ignored.
		writer.WriteAttributeString(StringDecoder.Decode(XorHelper.XorString("", 62357), 62726), XlsxStyleConverter.ToCamelCase(axis.CrossingPoint.ToString()));
		writer.WriteEndElement();
	}

	/// <summary>
	/// The style is always written, and the size only when the style is not None, so a hidden
	/// marker carries no size.
	/// </summary>
	protected void WriteMarker(Marker marker) {
		writer.WriteStartElement(StringDecoder.Decode(XorHelper.XorString("", 59033), 61748));
		writer.WriteStartElement(StringDecoder.Decode(XorHelper.XorString("", 63630), 63534));
		writer.WriteAttributeString(StringDecoder.Decode(XorHelper.XorString("", 62357), 62726), XlsxStyleConverter.ToCamelCase(marker.Style.ToString()));
		writer.WriteEndElement();
		if (marker.Style != MarkerStyle.None) {
			writer.WriteStartElement(StringDecoder.Decode(XorHelper.XorString("", 61102), 61735));
			writer.WriteAttributeString(StringDecoder.Decode(XorHelper.XorString("", 62357), 62726), marker.Size.ToString(CultureInfo.InvariantCulture));
			writer.WriteEndElement();
		}
		writer.WriteEndElement();
	}

	/// <summary>
	/// Opens the same wrapper and line elements that WriteBorder uses, gives the line a fixed width
	/// value, and puts only an empty child inside it. Bubble series and stock line series use this
	/// to suppress the connecting line.
	/// </summary>
	protected void WriteNoLine() {
		writer.WriteStartElement(StringDecoder.Decode(XorHelper.XorString("", 60253), 60099));
		writer.WriteStartElement(StringDecoder.Decode(XorHelper.XorString("", 62212), 61333));
		writer.WriteAttributeString(StringDecoder.Decode(XorHelper.XorString("", 59132), 63428), StringDecoder.Decode(XorHelper.XorString("", 58961), 61906));
		writer.WriteStartElement(StringDecoder.Decode(XorHelper.XorString("", 62682), 60665));
		writer.WriteEndElement();
		writer.WriteEndElement();
		writer.WriteEndElement();
	}

	/// <summary>
	/// Same layout as WriteBorder, except that a fill colour is written first, and only when the
	/// interior pattern is Solid; every other pattern leaves the fill out.
	/// </summary>
	protected void WritePlotAreaFormat(PlotArea plotArea) {
		writer.WriteStartElement(StringDecoder.Decode(XorHelper.XorString("", 60253), 60099));
		if (plotArea.Interior.Pattern == PatternStyle.Solid) {
			WriteColor(plotArea.Interior.Color);
		}
		writer.WriteStartElement(StringDecoder.Decode(XorHelper.XorString("", 62212), 61333));
		// Only four weights map to a width attribute. Any other weight leaves the line element
		// without one.
		switch (plotArea.Border.Weight) {
		case BorderWeight.Medium:
			writer.WriteAttributeString(StringDecoder.Decode(XorHelper.XorString("", 59132), 63428), StringDecoder.Decode(XorHelper.XorString("", 62047), 61673));
			break;
		case BorderWeight.Hairline:
			writer.WriteAttributeString(StringDecoder.Decode(XorHelper.XorString("", 59132), 63428), StringDecoder.Decode(XorHelper.XorString("", 60432), 62404));
			break;
		case BorderWeight.Thick:
			writer.WriteAttributeString(StringDecoder.Decode(XorHelper.XorString("", 59132), 63428), StringDecoder.Decode(XorHelper.XorString("", 60721), 62307));
			break;
		case BorderWeight.Thin:
			writer.WriteAttributeString(StringDecoder.Decode(XorHelper.XorString("", 59132), 63428), StringDecoder.Decode(XorHelper.XorString("", 59837), 59790));
			break;
		}
		// With no line style, an empty child replaces the colour and the dash element.
		if (plotArea.Border.LineStyle == BorderLineStyle.LineStyleNone) {
			writer.WriteStartElement(StringDecoder.Decode(XorHelper.XorString("", 62682), 60665));
			writer.WriteEndElement();
		} else {
			WriteColor(plotArea.Border.Color);
			// WriteDashStyle adds an attribute, so it has to run right after this start element
			// and before any child is written.
			writer.WriteStartElement(StringDecoder.Decode(XorHelper.XorString("", 62963), 58392));
			WriteDashStyle(plotArea.Border.LineStyle);
			writer.WriteEndElement();
		}
		writer.WriteEndElement();
		writer.WriteEndElement();
	}

	/// <summary>
	/// Wraps a line element in the same wrapper as the plot-area format. Width comes from the four
	/// known weights, and either an empty child or a colour plus dash element follows, depending on
	/// LineStyle.
	/// </summary>
	protected void WriteBorder(Border border) {
		writer.WriteStartElement(StringDecoder.Decode(XorHelper.XorString("", 60253), 60099));
		writer.WriteStartElement(StringDecoder.Decode(XorHelper.XorString("", 62212), 61333));
		switch (border.Weight) {
		case BorderWeight.Medium:
			writer.WriteAttributeString(StringDecoder.Decode(XorHelper.XorString("", 59132), 63428), StringDecoder.Decode(XorHelper.XorString("", 62047), 61673));
			break;
		case BorderWeight.Hairline:
			writer.WriteAttributeString(StringDecoder.Decode(XorHelper.XorString("", 59132), 63428), StringDecoder.Decode(XorHelper.XorString("", 60432), 62404));
			break;
		case BorderWeight.Thick:
			writer.WriteAttributeString(StringDecoder.Decode(XorHelper.XorString("", 59132), 63428), StringDecoder.Decode(XorHelper.XorString("", 60721), 62307));
			break;
		case BorderWeight.Thin:
			writer.WriteAttributeString(StringDecoder.Decode(XorHelper.XorString("", 59132), 63428), StringDecoder.Decode(XorHelper.XorString("", 59837), 59790));
			break;
		}
		if (border.LineStyle == BorderLineStyle.LineStyleNone) {
			writer.WriteStartElement(StringDecoder.Decode(XorHelper.XorString("", 62682), 60665));
			writer.WriteEndElement();
		} else {
			WriteColor(border.Color);
			writer.WriteStartElement(StringDecoder.Decode(XorHelper.XorString("", 62963), 58392));
			WriteDashStyle(border.LineStyle);
			writer.WriteEndElement();
		}
		writer.WriteEndElement();
		writer.WriteEndElement();
	}

	/// <summary>
	/// Writes an attribute on the element the caller just opened; it writes no element of its own.
	/// Styles outside the five cases add nothing, so the dash element stays empty.
	/// </summary>
	private void WriteDashStyle(BorderLineStyle lineStyle) {
		switch (lineStyle) {
		case BorderLineStyle.Dot:
			writer.WriteAttributeString(StringDecoder.Decode(XorHelper.XorString("", 62357), 62726), StringDecoder.Decode(XorHelper.XorString("", 57653), 61678));
			break;
		case BorderLineStyle.Dash:
			writer.WriteAttributeString(StringDecoder.Decode(XorHelper.XorString("", 62357), 62726), StringDecoder.Decode(XorHelper.XorString("", 60359), 61605));
			break;
		case BorderLineStyle.Continuous:
			writer.WriteAttributeString(StringDecoder.Decode(XorHelper.XorString("", 62357), 62726), StringDecoder.Decode(XorHelper.XorString("", 62217), 61471));
			break;
		case BorderLineStyle.DashDot:
			writer.WriteAttributeString(StringDecoder.Decode(XorHelper.XorString("", 62357), 62726), StringDecoder.Decode(XorHelper.XorString("", 61054), 59003));
			break;
		case BorderLineStyle.DashDotDot:
			writer.WriteAttributeString(StringDecoder.Decode(XorHelper.XorString("", 62357), 62726), StringDecoder.Decode(XorHelper.XorString("", 60411), 62271));
			break;
		}
	}

	/// <summary>
	/// Emits the flag as a single element. Every caller in this class passes true, and only when
	/// ChartGroups[0].VaryByCategories is set.
	/// </summary>
	protected void WriteVaryByCategories(bool vary) {
		writer.WriteStartElement(StringDecoder.Decode(XorHelper.XorString("", 59451), 57443));
		writer.WriteAttributeString(StringDecoder.Decode(XorHelper.XorString("", 62357), 62726), XlsxStyleConverter.BooleanToXml(vary));
		writer.WriteEndElement();
	}

	/// <summary>
	/// Routes each family of chart types to its group writer. A type not listed here writes
	/// nothing, and its series disappear from the output without an error.
	/// </summary>
	private void WriteChartGroup(IndexList indices, ChartType groupType) {
		switch (groupType) {
		case ChartType.Area:
		case ChartType.Area3D:
		case ChartType.AreaStacked:
		case ChartType.AreaStacked100:
		case ChartType.AreaStacked3D:
		case ChartType.AreaStacked1003D:
			WriteAreaChart(indices);
			break;
		case ChartType.Bubble:
		case ChartType.Bubble3DEffect:
			WriteBubbleChart(indices);
			break;
		case ChartType.Column3D:
		case ChartType.ColumnClustered:
		case ChartType.ColumnStacked:
		case ChartType.ColumnStacked100:
		case ChartType.ColumnClustered3D:
		case ChartType.ColumnStacked3D:
		case ChartType.ColumnStacked1003D:
		case ChartType.BarClustered:
		case ChartType.BarStacked:
		case ChartType.BarStacked100:
		case ChartType.BarClustered3D:
		case ChartType.BarStacked3D:
		case ChartType.BarStacked1003D:
			WriteBarChart(indices);
			break;
		case ChartType.Doughnut:
		case ChartType.DoughnutExploded:
			WriteDoughnutChart(indices);
			break;
		case ChartType.Line:
		case ChartType.Line3D:
		case ChartType.LineStacked:
		case ChartType.LineStacked100:
		case ChartType.LineMarkers:
		case ChartType.LineMarkersStacked:
		case ChartType.LineMarkersStacked100:
			WriteLineChart(indices);
			break;
		case ChartType.Pie:
		case ChartType.Pie3D:
		case ChartType.PieExploded:
		case ChartType.PieExploded3D:
			WritePieChart(indices);
			break;
		case ChartType.PieOfPie:
		case ChartType.BarOfPie:
			WriteOfPieChart(indices);
			break;
		case ChartType.Radar:
		case ChartType.RadarMarkers:
		case ChartType.RadarFilled:
			WriteRadarChart(indices);
			break;
		case ChartType.StockHLC:
		case ChartType.StockOHLC:
		case ChartType.StockVHLC:
		case ChartType.StockVOHLC:
			WriteStockChart(indices);
			break;
		case ChartType.Surface:
		case ChartType.SurfaceWireframe:
		case ChartType.SurfaceTopView:
		case ChartType.SurfaceTopViewWireframe:
			WriteSurfaceChart(indices);
			break;
		case ChartType.XYScatter:
		case ChartType.XYScatterSmooth:
		case ChartType.XYScatterSmoothNoMarkers:
		case ChartType.XYScatterLines:
		case ChartType.XYScatterLinesNoMarkers:
			WriteScatterChart(indices);
			break;
		}
	}

	/// <summary>
	/// The 3D choice and the grouping are read from the chart's type, not from the group's type,
	/// and group options come from ChartGroups[0] whichever group is being written.
	/// </summary>
	private void WriteAreaChart(IndexList indices) {
		bool is3D = Chart.IsThreeDimensional(chart.ChartType);
		if (is3D) {
			writer.WriteStartElement(StringDecoder.Decode(XorHelper.XorString("", 60520), 59354));
		} else {
			writer.WriteStartElement(StringDecoder.Decode(XorHelper.XorString("", 63698), 60619));
		}
		writer.WriteStartElement(StringDecoder.Decode(XorHelper.XorString("", 63380), 61924));
		// Stacked types map to one grouping value and the 100-percent types to another; every
		// remaining type falls back to the default value.
		switch (chart.ChartType) {
		case ChartType.AreaStacked:
		case ChartType.AreaStacked3D:
			writer.WriteAttributeString(StringDecoder.Decode(XorHelper.XorString("", 62357), 62726), XlsxStyleConverter.ToCamelCase(StringDecoder.Decode(XorHelper.XorString("", 58876), 61366)));
			break;
		case ChartType.AreaStacked100:
		case ChartType.AreaStacked1003D:
			writer.WriteAttributeString(StringDecoder.Decode(XorHelper.XorString("", 62357), 62726), XlsxStyleConverter.ToCamelCase(StringDecoder.Decode(XorHelper.XorString("", 62917), 58532)));
			break;
		default:
			writer.WriteAttributeString(StringDecoder.Decode(XorHelper.XorString("", 62357), 62726), XlsxStyleConverter.ToCamelCase(StringDecoder.Decode(XorHelper.XorString("", 57924), 58629)));
			break;
		}
		writer.WriteEndElement();
		if (chart.ChartGroups[0].VaryByCategories) {
			WriteVaryByCategories(true);
		}
		// Each series is written with its position in the whole collection, not its position
		// inside the group.
		for (int g = 0; g < indices.Count; g++) {
			WriteAreaSeries(chart.SeriesCollection[indices[g]], indices[g]);
		}
		// The X and Y axis ids close the group; XAxis and YAxis must be non-null here.
		WriteAxisIdentifier(chart.XAxis.AxisId);
		WriteAxisIdentifier(chart.YAxis.AxisId);
		writer.WriteEndElement();
	}

	/// <summary>
	/// A series without Values is skipped completely, so the written index and order values can
	/// have gaps.
	/// </summary>
	private void WriteAreaSeries(Series series, int index) {
		if (series.Values == null) {
			return;
		}
		writer.WriteStartElement(StringDecoder.Decode(XorHelper.XorString("", 62175), 59537));
		WriteSeriesIndex(index, index);
		WriteSeriesName(series.Name);
		writer.WriteStartElement(StringDecoder.Decode(XorHelper.XorString("", 62001), 57973));
		WriteNumericReference(series.Values);
		writer.WriteEndElement();
		writer.WriteEndElement();
	}

	/// <summary>
	/// Writes a direction value taken from the first series of the group, then a grouping value
	/// taken from the chart's own type, then the series, the gap width and the axis ids.
	/// </summary>
	private void WriteBarChart(IndexList indices) {
		bool is3D = Chart.IsThreeDimensional(chart.ChartType);
		if (is3D) {
			writer.WriteStartElement(StringDecoder.Decode(XorHelper.XorString("", 59129), 59874));
		} else {
			writer.WriteStartElement(StringDecoder.Decode(XorHelper.XorString("", 59978), 58693));
		}
		writer.WriteStartElement(StringDecoder.Decode(XorHelper.XorString("", 59465), 63022));
		ChartType firstType;
		// With an empty collection the chart type decides the direction, because indices still
		// holds 0 and reading series 0 would fail.
		if (chart.SeriesCollection.Count == 0) {
			firstType = chart.ChartType;
		} else {
			firstType = chart.SeriesCollection[indices[0]].ChartType;
		}
		// Every Bar type selects one direction value; Column types and anything else select the
		// other.
		switch (firstType) {
		case ChartType.BarClustered:
		case ChartType.BarStacked:
		case ChartType.BarStacked100:
		case ChartType.BarClustered3D:
		case ChartType.BarStacked3D:
		case ChartType.BarStacked1003D:
			writer.WriteAttributeString(StringDecoder.Decode(XorHelper.XorString("", 62357), 62726), StringDecoder.Decode(XorHelper.XorString("", 61031), 60359));
			break;
		default:
			writer.WriteAttributeString(StringDecoder.Decode(XorHelper.XorString("", 62357), 62726), StringDecoder.Decode(XorHelper.XorString("", 62878), 59709));
			break;
		}
		writer.WriteEndElement();
		writer.WriteStartElement(StringDecoder.Decode(XorHelper.XorString("", 63380), 61924));
		// Clustered, 100-percent stacked and stacked types each get their own grouping value, and
		// any other type gets the default one.
		switch (chart.ChartType) {
		case ChartType.ColumnClustered:
		case ChartType.ColumnClustered3D:
		case ChartType.BarClustered:
		case ChartType.BarClustered3D:
			writer.WriteAttributeString(StringDecoder.Decode(XorHelper.XorString("", 62357), 62726), XlsxStyleConverter.ToCamelCase(StringDecoder.Decode(XorHelper.XorString("", 63187), 63638)));
			break;
		case ChartType.ColumnStacked100:
		case ChartType.ColumnStacked1003D:
		case ChartType.BarStacked100:
		case ChartType.BarStacked1003D:
			writer.WriteAttributeString(StringDecoder.Decode(XorHelper.XorString("", 62357), 62726), XlsxStyleConverter.ToCamelCase(StringDecoder.Decode(XorHelper.XorString("", 62917), 58532)));
			break;
		case ChartType.ColumnStacked:
		case ChartType.ColumnStacked3D:
		case ChartType.BarStacked:
		case ChartType.BarStacked3D:
			writer.WriteAttributeString(StringDecoder.Decode(XorHelper.XorString("", 62357), 62726), XlsxStyleConverter.ToCamelCase(StringDecoder.Decode(XorHelper.XorString("", 58876), 61366)));
			break;
		default:
			writer.WriteAttributeString(StringDecoder.Decode(XorHelper.XorString("", 62357), 62726), XlsxStyleConverter.ToCamelCase(StringDecoder.Decode(XorHelper.XorString("", 57924), 58629)));
			break;
		}
		writer.WriteEndElement();
		if (chart.ChartGroups[0].VaryByCategories) {
			WriteVaryByCategories(true);
		}
		if (chart.SeriesCollection.Count > 0) {
			for (int g = 0; g < indices.Count; g++) {
				WriteBarSeries(chart.SeriesCollection[indices[g]], indices[g]);
			}
		}
		// Only a gap width other than 150 is written, so a gap width of 150 leaves no element.
		if (chart.ChartGroups[0].GapWidth != 150) {
			writer.WriteStartElement(StringDecoder.Decode(XorHelper.XorString("", 59691), 62279));
			writer.WriteAttributeString(StringDecoder.Decode(XorHelper.XorString("", 62357), 62726), chart.ChartGroups[0].GapWidth.ToString(CultureInfo.InvariantCulture));
			writer.WriteEndElement();
		}
		WriteAxisIdentifier(chart.XAxis.AxisId);
		WriteAxisIdentifier(chart.YAxis.AxisId);
		// 3D bar groups add a third axis id, and they write 0 when ZAxis is null so that the third
		// reference is still present.
		if (is3D) {
			if (chart.ZAxis != null) {
				WriteAxisIdentifier(chart.ZAxis.AxisId);
			} else {
				WriteAxisIdentifier(0u);
			}
		}
		writer.WriteEndElement();
	}

	/// <summary>
	/// Like WriteAreaSeries, with an invert-if-negative element written, using a fixed value, only
	/// when InvertIfNegative is set.
	/// </summary>
	private void WriteBarSeries(Series series, int index) {
		if (series.Values == null) {
			return;
		}
		writer.WriteStartElement(StringDecoder.Decode(XorHelper.XorString("", 62175), 59537));
		WriteSeriesIndex(index, index);
		WriteSeriesName(series.Name);
		if (series.InvertIfNegative) {
			writer.WriteStartElement(StringDecoder.Decode(XorHelper.XorString("", 58476), 63567));
			writer.WriteAttributeString(StringDecoder.Decode(XorHelper.XorString("", 62357), 62726), StringDecoder.Decode(XorHelper.XorString("", 60330), 62568));
			writer.WriteEndElement();
		}
		writer.WriteStartElement(StringDecoder.Decode(XorHelper.XorString("", 62001), 57973));
		WriteNumericReference(series.Values);
		writer.WriteEndElement();
		writer.WriteEndElement();
	}

	/// <summary>
	/// Bubble groups write no grouping. The bubble scale is always written; negative bubbles appear
	/// only when enabled, and the size-represents element only when SizeRepresents is non-zero, in
	/// which case it uses a fixed value whatever that non-zero value is.
	/// </summary>
	private void WriteBubbleChart(IndexList indices) {
		writer.WriteStartElement(StringDecoder.Decode(XorHelper.XorString("", 60667), 57401));
		if (chart.ChartGroups[0].VaryByCategories) {
			WriteVaryByCategories(true);
		}
		for (int c = 0; c < indices.Count; c++) {
			WriteBubbleSeries(chart.SeriesCollection[indices[c]], indices[c]);
		}
		writer.WriteStartElement(StringDecoder.Decode(XorHelper.XorString("", 58350), 59724));
		writer.WriteAttributeString(StringDecoder.Decode(XorHelper.XorString("", 62357), 62726), chart.ChartGroups[0].BubbleScale.ToString(CultureInfo.InvariantCulture));
		writer.WriteEndElement();
		if (chart.ChartGroups[0].ShowNegativeBubbles) {
			writer.WriteStartElement(StringDecoder.Decode(XorHelper.XorString("", 61748), 58830));
			writer.WriteAttributeString(StringDecoder.Decode(XorHelper.XorString("", 62357), 62726), StringDecoder.Decode(XorHelper.XorString("", 60330), 62568));
			writer.WriteEndElement();
		}
		if (chart.ChartGroups[0].SizeRepresents != 0) {
			writer.WriteStartElement(StringDecoder.Decode(XorHelper.XorString("", 57430), 58519));
			writer.WriteAttributeString(StringDecoder.Decode(XorHelper.XorString("", 62357), 62726), StringDecoder.Decode(XorHelper.XorString("", 59132), 63428));
			writer.WriteEndElement();
		}
		WriteAxisIdentifier(chart.XAxis.AxisId);
		WriteAxisIdentifier(chart.YAxis.AxisId);
		writer.WriteEndElement();
	}

	/// <summary>
	/// A series is skipped only when X values, Y values and sizes are all null; any one of them is
	/// enough to write it. Each part present then gets its own reference element, in the order X,
	/// Y, sizes.
	/// </summary>
	private void WriteBubbleSeries(Series series, int index) {
		if (series.Values == null && series.XValues == null && series.BubbleSizes == null) {
			return;
		}
		writer.WriteStartElement(StringDecoder.Decode(XorHelper.XorString("", 62175), 59537));
		WriteSeriesIndex(index, index);
		WriteSeriesName(series.Name);
		// The no-line shape comes before the other children, so bubbles have no connecting line.
		WriteNoLine();
		if (series.InvertIfNegative) {
			writer.WriteStartElement(StringDecoder.Decode(XorHelper.XorString("", 58476), 63567));
			writer.WriteAttributeString(StringDecoder.Decode(XorHelper.XorString("", 62357), 62726), StringDecoder.Decode(XorHelper.XorString("", 60330), 62568));
			writer.WriteEndElement();
		}
		if (series.XValues != null) {
			writer.WriteStartElement(StringDecoder.Decode(XorHelper.XorString("", 63195), 58511));
			WriteNumericReference(series.XValues);
			writer.WriteEndElement();
		}
		if (series.Values != null) {
			writer.WriteStartElement(StringDecoder.Decode(XorHelper.XorString("", 58175), 61203));
			WriteNumericReference(series.Values);
			writer.WriteEndElement();
		}
		if (series.BubbleSizes != null) {
			writer.WriteStartElement(StringDecoder.Decode(XorHelper.XorString("", 59680), 61972));
			WriteNumericReference(series.BubbleSizes);
			writer.WriteEndElement();
		}
		// The 3D-effect flag is taken from the series, not from the Bubble3DEffect chart type.
		if (series.Has3DEffect) {
			writer.WriteStartElement(StringDecoder.Decode(XorHelper.XorString("", 61387), 60095));
			writer.WriteAttributeString(StringDecoder.Decode(XorHelper.XorString("", 62357), 62726), StringDecoder.Decode(XorHelper.XorString("", 60330), 62568));
			writer.WriteEndElement();
		}
		writer.WriteEndElement();
	}

	/// <summary>
	/// Doughnut groups write the series, then the first-slice angle, then the hole size, both from
	/// ChartGroups[0].
	/// </summary>
	private void WriteDoughnutChart(IndexList indices) {
		writer.WriteStartElement(StringDecoder.Decode(XorHelper.XorString("", 58546), 60155));
		if (chart.ChartGroups[0].VaryByCategories) {
			WriteVaryByCategories(true);
		}
		// For DoughnutExploded, the last series of the whole collection, not of this group, gets
		// Explosion set to 25. This changes the model before writing, and the value appears only
		// if that series also has an exploded type.
		if (chart.ChartType == ChartType.DoughnutExploded) {
			Series lastSeries = chart.SeriesCollection[chart.SeriesCollection.Count - 1];
			lastSeries.Explosion = 25;
		}
		for (int c = 0; c < indices.Count; c++) {
			WritePieSeries(chart.SeriesCollection[indices[c]], indices[c]);
		}
		writer.WriteStartElement(StringDecoder.Decode(XorHelper.XorString("", 58045), 58843));
		writer.WriteAttributeString(StringDecoder.Decode(XorHelper.XorString("", 62357), 62726), chart.ChartGroups[0].FirstSliceAngle.ToString(CultureInfo.InvariantCulture));
		writer.WriteEndElement();
		writer.WriteStartElement(StringDecoder.Decode(XorHelper.XorString("", 62610), 58168));
		writer.WriteAttributeString(StringDecoder.Decode(XorHelper.XorString("", 62357), 62726), chart.ChartGroups[0].DoughnutHoleSize.ToString(CultureInfo.InvariantCulture));
		writer.WriteEndElement();
		writer.WriteEndElement();
	}

	/// <summary>
	/// Pie groups write only the vary flag, the series and the first-slice angle, and no axis ids,
	/// since WriteChart skips axes for pie kinds.
	/// </summary>
	private void WritePieChart(IndexList indices) {
		bool is3D = Chart.IsThreeDimensional(chart.ChartType);
		if (is3D) {
			writer.WriteStartElement(StringDecoder.Decode(XorHelper.XorString("", 61991), 58167));
		} else {
			writer.WriteStartElement(StringDecoder.Decode(XorHelper.XorString("", 60204), 62903));
		}
		if (chart.ChartGroups[0].VaryByCategories) {
			WriteVaryByCategories(true);
		}
		for (int g = 0; g < indices.Count; g++) {
			WritePieSeries(chart.SeriesCollection[indices[g]], indices[g]);
		}
		writer.WriteStartElement(StringDecoder.Decode(XorHelper.XorString("", 58045), 58843));
		writer.WriteAttributeString(StringDecoder.Decode(XorHelper.XorString("", 62357), 62726), chart.ChartGroups[0].FirstSliceAngle.ToString(CultureInfo.InvariantCulture));
		writer.WriteEndElement();
		writer.WriteEndElement();
	}

	/// <summary>
	/// PieOfPie selects one of-pie type value, and every other type routed here, BarOfPie, selects
	/// the other. The gap width and the second element after the series use fixed values instead of
	/// model values.
	/// </summary>
	private void WriteOfPieChart(IndexList indices) {
		writer.WriteStartElement(StringDecoder.Decode(XorHelper.XorString("", 61188), 59058));
		writer.WriteStartElement(StringDecoder.Decode(XorHelper.XorString("", 60607), 62704));
		if (chart.ChartType == ChartType.PieOfPie) {
			writer.WriteAttributeString(StringDecoder.Decode(XorHelper.XorString("", 62357), 62726), StringDecoder.Decode(XorHelper.XorString("", 61670), 63115));
		} else {
			writer.WriteAttributeString(StringDecoder.Decode(XorHelper.XorString("", 62357), 62726), StringDecoder.Decode(XorHelper.XorString("", 61031), 60359));
		}
		writer.WriteEndElement();
		if (chart.ChartGroups[0].VaryByCategories) {
			WriteVaryByCategories(true);
		}
		for (int c = 0; c < indices.Count; c++) {
			WritePieSeries(chart.SeriesCollection[indices[c]], indices[c]);
		}
		writer.WriteStartElement(StringDecoder.Decode(XorHelper.XorString("", 59691), 62279));
		writer.WriteAttributeString(StringDecoder.Decode(XorHelper.XorString("", 62357), 62726), StringDecoder.Decode(XorHelper.XorString("", 59490), 59857));
		writer.WriteEndElement();
		writer.WriteStartElement(StringDecoder.Decode(XorHelper.XorString("", 60141), 61557));
		writer.WriteAttributeString(StringDecoder.Decode(XorHelper.XorString("", 62357), 62726), StringDecoder.Decode(XorHelper.XorString("", 57416), 63475));
		writer.WriteEndElement();
		writer.WriteEndElement();
	}

	/// <summary>
	/// The explosion is written only for the three exploded types, and only when Explosion is
	/// non-zero, so an explosion set on an unexploded type is ignored.
	/// </summary>
	private void WritePieSeries(Series series, int index) {
		if (series.Values == null) {
			return;
		}
		writer.WriteStartElement(StringDecoder.Decode(XorHelper.XorString("", 62175), 59537));
		WriteSeriesIndex(index, index);
		WriteSeriesName(series.Name);
		if (series.ChartType == ChartType.PieExploded || series.ChartType == ChartType.PieExploded3D || series.ChartType == ChartType.DoughnutExploded) {
			if (series.Explosion != 0) {
				writer.WriteStartElement(StringDecoder.Decode(XorHelper.XorString("", 59888), 61295));
				writer.WriteAttributeString(StringDecoder.Decode(XorHelper.XorString("", 62357), 62726), series.Explosion.ToString(CultureInfo.InvariantCulture));
				writer.WriteEndElement();
			}
		}
		writer.WriteStartElement(StringDecoder.Decode(XorHelper.XorString("", 62001), 57973));
		WriteNumericReference(series.Values);
		writer.WriteEndElement();
		writer.WriteEndElement();
	}

	/// <summary>
	/// Line groups write the grouping from the chart type, the series, a marker flag element with a
	/// fixed value, and the X and Y axis ids.
	/// </summary>
	private void WriteLineChart(IndexList indices) {
		bool is3D = Chart.IsThreeDimensional(chart.ChartType);
		if (is3D) {
			writer.WriteStartElement(StringDecoder.Decode(XorHelper.XorString("", 61828), 57681));
		} else {
			writer.WriteStartElement(StringDecoder.Decode(XorHelper.XorString("", 60408), 58738));
		}
		writer.WriteStartElement(StringDecoder.Decode(XorHelper.XorString("", 63380), 61924));
		switch (chart.ChartType) {
		case ChartType.LineStacked:
		case ChartType.LineMarkersStacked:
			writer.WriteAttributeString(StringDecoder.Decode(XorHelper.XorString("", 62357), 62726), XlsxStyleConverter.ToCamelCase(StringDecoder.Decode(XorHelper.XorString("", 58876), 61366)));
			break;
		case ChartType.LineStacked100:
		case ChartType.LineMarkersStacked100:
			writer.WriteAttributeString(StringDecoder.Decode(XorHelper.XorString("", 62357), 62726), XlsxStyleConverter.ToCamelCase(StringDecoder.Decode(XorHelper.XorString("", 62917), 58532)));
			break;
		default:
			writer.WriteAttributeString(StringDecoder.Decode(XorHelper.XorString("", 62357), 62726), XlsxStyleConverter.ToCamelCase(StringDecoder.Decode(XorHelper.XorString("", 57924), 58629)));
			break;
		}
		writer.WriteEndElement();
		if (chart.ChartGroups[0].VaryByCategories) {
			WriteVaryByCategories(true);
		}
		for (int g = 0; g < indices.Count; g++) {
			// Unlike the other series writers, this passes the series' position within the group
			// as the index and its position in the collection as the order. For example, group
			// [1,2] gives index 0 with order 1, then index 1 with order 2.
			WriteLineSeries(chart.SeriesCollection[indices[g]], g, indices[g], false);
		}
		writer.WriteStartElement(StringDecoder.Decode(XorHelper.XorString("", 59033), 61748));
		writer.WriteAttributeString(StringDecoder.Decode(XorHelper.XorString("", 62357), 62726), StringDecoder.Decode(XorHelper.XorString("", 60330), 62568));
		writer.WriteEndElement();
		WriteAxisIdentifier(chart.XAxis.AxisId);
		WriteAxisIdentifier(chart.YAxis.AxisId);
		writer.WriteEndElement();
	}

	/// <summary>
	/// stockSeries switches the behaviour to stock mode: the line is suppressed, a marker is always
	/// written, and the smoothing element is always present with a fixed value. Otherwise the
	/// marker is written only for a visible marker style or one of the three plain line types.
	/// </summary>
	private void WriteLineSeries(Series series, int index, int order, bool stockSeries) {
		if (series.Values == null) {
			return;
		}
		writer.WriteStartElement(StringDecoder.Decode(XorHelper.XorString("", 62175), 59537));
		WriteSeriesIndex(index, order);
		WriteSeriesName(series.Name);
		if (stockSeries) {
			WriteNoLine();
		}
		// The type test uses the series' own ChartType, which WriteChart has already filled in
		// from the chart type when it was unset.
		if (stockSeries || series.MarkerStyle != MarkerStyle.None || series.ChartType == ChartType.Line || series.ChartType == ChartType.LineStacked || series.ChartType == ChartType.LineStacked100) {
			WriteMarker(series.SeriesMarker);
		}
		writer.WriteStartElement(StringDecoder.Decode(XorHelper.XorString("", 62001), 57973));
		WriteNumericReference(series.Values);
		writer.WriteEndElement();
		// For stock series the smoothing element is always written, with a value different from
		// the one used when Smooth is set; for other series it appears only when Smooth is true.
		if (stockSeries) {
			writer.WriteStartElement(StringDecoder.Decode(XorHelper.XorString("", 58452), 60463));
			writer.WriteAttributeString(StringDecoder.Decode(XorHelper.XorString("", 62357), 62726), StringDecoder.Decode(XorHelper.XorString("", 62768), 59224));
			writer.WriteEndElement();
		} else if (series.Smooth) {
			writer.WriteStartElement(StringDecoder.Decode(XorHelper.XorString("", 58452), 60463));
			writer.WriteAttributeString(StringDecoder.Decode(XorHelper.XorString("", 62357), 62726), StringDecoder.Decode(XorHelper.XorString("", 60330), 62568));
			writer.WriteEndElement();
		}
		writer.WriteEndElement();
	}

	/// <summary>
	/// Radar and RadarMarkers share one style value and RadarFilled has its own; the else branch is
	/// reached only if another type were routed here.
	/// </summary>
	private void WriteRadarChart(IndexList indices) {
		writer.WriteStartElement(StringDecoder.Decode(XorHelper.XorString("", 58799), 61340));
		writer.WriteStartElement(StringDecoder.Decode(XorHelper.XorString("", 62843), 61106));
		if (chart.ChartType == ChartType.Radar || chart.ChartType == ChartType.RadarMarkers) {
			writer.WriteAttributeString(StringDecoder.Decode(XorHelper.XorString("", 62357), 62726), StringDecoder.Decode(XorHelper.XorString("", 58467), 57568));
		} else if (chart.ChartType == ChartType.RadarFilled) {
			writer.WriteAttributeString(StringDecoder.Decode(XorHelper.XorString("", 62357), 62726), StringDecoder.Decode(XorHelper.XorString("", 62726), 60556));
		} else {
			writer.WriteAttributeString(StringDecoder.Decode(XorHelper.XorString("", 62357), 62726), StringDecoder.Decode(XorHelper.XorString("", 57924), 58629));
		}
		writer.WriteEndElement();
		if (chart.ChartGroups[0].VaryByCategories) {
			WriteVaryByCategories(true);
		}
		for (int c = 0; c < indices.Count; c++) {
			WriteRadarSeries(chart.SeriesCollection[indices[c]], indices[c]);
		}
		WriteAxisIdentifier(chart.XAxis.AxisId);
		WriteAxisIdentifier(chart.YAxis.AxisId);
		writer.WriteEndElement();
	}

	/// <summary>
	/// Every radar series except filled ones gets a marker element, and the test uses the series
	/// type, not the chart type.
	/// </summary>
	private void WriteRadarSeries(Series series, int index) {
		if (series.Values == null) {
			return;
		}
		writer.WriteStartElement(StringDecoder.Decode(XorHelper.XorString("", 62175), 59537));
		WriteSeriesIndex(index, index);
		WriteSeriesName(series.Name);
		if (series.ChartType != ChartType.RadarFilled) {
			WriteMarker(series.SeriesMarker);
		}
		writer.WriteStartElement(StringDecoder.Decode(XorHelper.XorString("", 62001), 57973));
		WriteNumericReference(series.Values);
		writer.WriteEndElement();
		writer.WriteEndElement();
	}

	/// <summary>
	/// Each of the five scatter types has its own style value, and the default case covers any
	/// other type that reaches this method.
	/// </summary>
	private void WriteScatterChart(IndexList indices) {
		writer.WriteStartElement(StringDecoder.Decode(XorHelper.XorString("", 60560), 61386));
		writer.WriteStartElement(StringDecoder.Decode(XorHelper.XorString("", 63144), 59389));
		switch (chart.ChartType) {
		case ChartType.XYScatter:
			writer.WriteAttributeString(StringDecoder.Decode(XorHelper.XorString("", 62357), 62726), XlsxStyleConverter.ToCamelCase(StringDecoder.Decode(XorHelper.XorString("", 58467), 57568)));
			break;
		case ChartType.XYScatterLines:
			writer.WriteAttributeString(StringDecoder.Decode(XorHelper.XorString("", 62357), 62726), XlsxStyleConverter.ToCamelCase(StringDecoder.Decode(XorHelper.XorString("", 62912), 59307)));
			break;
		case ChartType.XYScatterLinesNoMarkers:
			writer.WriteAttributeString(StringDecoder.Decode(XorHelper.XorString("", 62357), 62726), XlsxStyleConverter.ToCamelCase(StringDecoder.Decode(XorHelper.XorString("", 61276), 62412)));
			break;
		case ChartType.XYScatterSmooth:
			writer.WriteAttributeString(StringDecoder.Decode(XorHelper.XorString("", 62357), 62726), XlsxStyleConverter.ToCamelCase(StringDecoder.Decode(XorHelper.XorString("", 57490), 61254)));
			break;
		case ChartType.XYScatterSmoothNoMarkers:
			writer.WriteAttributeString(StringDecoder.Decode(XorHelper.XorString("", 62357), 62726), XlsxStyleConverter.ToCamelCase(StringDecoder.Decode(XorHelper.XorString("", 61084), 61646)));
			break;
		default:
			writer.WriteAttributeString(StringDecoder.Decode(XorHelper.XorString("", 62357), 62726), XlsxStyleConverter.ToCamelCase(StringDecoder.Decode(XorHelper.XorString("", 57373), 62779)));
			break;
		}
		writer.WriteEndElement();
		if (chart.ChartGroups[0].VaryByCategories) {
			WriteVaryByCategories(true);
		}
		for (int c = 0; c < indices.Count; c++) {
			WriteScatterSeries(chart.SeriesCollection[indices[c]], indices[c]);
		}
		WriteAxisIdentifier(chart.XAxis.AxisId);
		WriteAxisIdentifier(chart.YAxis.AxisId);
		writer.WriteEndElement();
	}

	/// <summary>
	/// A series is skipped only when both X and Y values are null. Its line format comes from
	/// SeriesBorder through WriteBorder, followed by the marker, X, Y and an optional smoothing
	/// flag.
	/// </summary>
	private void WriteScatterSeries(Series series, int index) {
		if (series.XValues == null && series.Values == null) {
			return;
		}
		writer.WriteStartElement(StringDecoder.Decode(XorHelper.XorString("", 62175), 59537));
		WriteSeriesIndex(index, index);
		WriteSeriesName(series.Name);
		WriteBorder(series.SeriesBorder);
		WriteMarker(series.SeriesMarker);
		if (series.XValues != null) {
			writer.WriteStartElement(StringDecoder.Decode(XorHelper.XorString("", 63195), 58511));
			WriteNumericReference(series.XValues);
			writer.WriteEndElement();
		}
		if (series.Values != null) {
			writer.WriteStartElement(StringDecoder.Decode(XorHelper.XorString("", 58175), 61203));
			WriteNumericReference(series.Values);
			writer.WriteEndElement();
		}
		if (series.Smooth) {
			writer.WriteStartElement(StringDecoder.Decode(XorHelper.XorString("", 58452), 60463));
			writer.WriteAttributeString(StringDecoder.Decode(XorHelper.XorString("", 62357), 62726), StringDecoder.Decode(XorHelper.XorString("", 60330), 62568));
			writer.WriteEndElement();
		}
		writer.WriteEndElement();
	}

	/// <summary>
	/// Stock groups write every series in stock mode, then optional high-low lines, and up-down
	/// bars for the two types with an open value.
	/// </summary>
	private void WriteStockChart(IndexList indices) {
		writer.WriteStartElement(StringDecoder.Decode(XorHelper.XorString("", 57730), 58946));
		for (int c = 0; c < indices.Count; c++) {
			Series series = chart.SeriesCollection[indices[c]];
			WriteLineSeries(series, c, indices[c], true);
		}
		// High-low lines are an empty element written only when the flag is set.
		if (chart.ChartGroups[0].HasHiLoLines) {
			writer.WriteStartElement(StringDecoder.Decode(XorHelper.XorString("", 59404), 59891));
			writer.WriteEndElement();
		}
		if (chart.ChartType == ChartType.StockOHLC || chart.ChartType == ChartType.StockVOHLC) {
			WriteUpDownBars();
		}
		// The volume types, StockVHLC and StockVOHLC, refer to the fourth and fifth axes, which
		// must both exist; the other stock types use X and Y.
		if (chart.ChartType == ChartType.StockVHLC || chart.ChartType == ChartType.StockVOHLC) {
			WriteAxisIdentifier(chart.PlotArea.FourthAxis.AxisId);
			WriteAxisIdentifier(chart.PlotArea.FifthAxis.AxisId);
		} else {
			WriteAxisIdentifier(chart.XAxis.AxisId);
			WriteAxisIdentifier(chart.YAxis.AxisId);
		}
		writer.WriteEndElement();
	}

	/// <summary>
	/// The wireframe types add a flag element with a fixed value. All surface groups write three
	/// axis ids, so ZAxis must be non-null here.
	/// </summary>
	private void WriteSurfaceChart(IndexList indices) {
		writer.WriteStartElement(StringDecoder.Decode(XorHelper.XorString("", 59648), 60191));
		if (chart.ChartType == ChartType.SurfaceWireframe || chart.ChartType == ChartType.SurfaceTopViewWireframe) {
			writer.WriteStartElement(StringDecoder.Decode(XorHelper.XorString("", 59365), 62666));
			writer.WriteAttributeString(StringDecoder.Decode(XorHelper.XorString("", 62357), 62726), StringDecoder.Decode(XorHelper.XorString("", 60330), 62568));
			writer.WriteEndElement();
		}
		for (int c = 0; c < indices.Count; c++) {
			WriteSurfaceSeries(chart.SeriesCollection[indices[c]], indices[c]);
		}
		WriteAxisIdentifier(chart.XAxis.AxisId);
		WriteAxisIdentifier(chart.YAxis.AxisId);
		WriteAxisIdentifier(chart.ZAxis.AxisId);
		writer.WriteEndElement();
	}

	/// <summary>
	/// Writes a fixed gap width, then up bars with a white fill and down bars with a black fill.
	/// Both get a black outline of 0.25, which WriteOutline turns into a width of 3175.
	/// </summary>
	private void WriteUpDownBars() {
		writer.WriteStartElement(StringDecoder.Decode(XorHelper.XorString("", 61068), 58186));
		writer.WriteStartElement(StringDecoder.Decode(XorHelper.XorString("", 59691), 62279));
		writer.WriteAttributeString(StringDecoder.Decode(XorHelper.XorString("", 62357), 62726), StringDecoder.Decode(XorHelper.XorString("", 62866), 63159));
		writer.WriteEndElement();
		writer.WriteStartElement(StringDecoder.Decode(XorHelper.XorString("", 61043), 63695));
		// The up bars' fill and outline share one wrapper element, opened here and closed after
		// the outline.
		writer.WriteStartElement(StringDecoder.Decode(XorHelper.XorString("", 60253), 60099));
		WriteColor(Color.White);
		WriteOutline(new Outline(0.25, Color.Black));
		writer.WriteEndElement();
		writer.WriteEndElement();
		writer.WriteStartElement(StringDecoder.Decode(XorHelper.XorString("", 61232), 58615));
		WriteColor(Color.Black);
		WriteOutline(new Outline(0.25, Color.Black));
		writer.WriteEndElement();
		writer.WriteEndElement();
	}

	/// <summary>
	/// Surface series carry only the index, name and values; a series without Values is skipped.
	/// </summary>
	private void WriteSurfaceSeries(Series series, int index) {
		if (series.Values == null) {
			return;
		}
		writer.WriteStartElement(StringDecoder.Decode(XorHelper.XorString("", 62175), 59537));
		WriteSeriesIndex(index, index);
		WriteSeriesName(series.Name);
		writer.WriteStartElement(StringDecoder.Decode(XorHelper.XorString("", 62001), 57973));
		WriteNumericReference(series.Values);
		writer.WriteEndElement();
		writer.WriteEndElement();
	}
}
