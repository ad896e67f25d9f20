/*
 * Serializes one chart into a sequence of binary records, all appended through the inherited
 * WriteBytes, in the fixed order set by the constructor. The constructor writes the header
 * records, then the chart body through WriteChart, then a cache of the series' cell values through
 * WriteCellValues, then the closing records. Many of the block methods share one shape: a leading
 * record, an EmptyRecord, the block's content, and a closing EmptyMarkerRecord. The seriesTypes
 * list is shared state: WriteSeries fills it while the series are written, and WriteAxis, which
 * runs later in WriteChart, reads it. Because of that, series must be written before axes.
 */
using System;

internal class ChartBiffWriter : RecordWriter
{
	/// <summary>
	/// Holds the distinct ChartGroupKind values in the order the series first use them. A kind's
	/// position in this list is the group number that WriteSeries writes for each series of that
	/// kind. WriteAxis and WriteSeriesEntry later resolve that number back to the kind. Nothing
	/// clears the list, so it describes only the chart written by the constructor.
	/// </summary>
	private SeriesTypeList seriesTypes = new SeriesTypeList();

	/// <summary>
	/// All serialization happens inside the constructor. WriteChart must run before
	/// WriteCellValues. WriteSeries, called within WriteChart, throws BiffChartSaveException for a
	/// series without a Values range or with more than 32767 points, and that exception leaves the
	/// constructor uncaught. As a result, WriteCellValues only sees series whose Values are set.
	/// </summary>
	public ChartBiffWriter(Bytescout.Spreadsheet.Charts.Chart a)
	{
		this.WriteBiffHeader();
		this.WriteBytes(IndexRecord3.BuildIndex(3));
		this.WriteBytes(ConfigRecord.BuildConfig(false, 5));
		this.WriteBytes(ConfigRecord.BuildConfig(true, 6));
		this.WriteBytes(FlagRecord3.BuildFlagRecord(false));
		this.WriteBytes(BlankRecord.BuildBlank());
		this.WriteChart(a);
		this.WriteCellValues(a);
		// The closing records are written only after the whole chart body and the value cache.
		this.WriteRecordHeader(BofType.Chart);
		this.WriteEmptyHeader();
	}

	/// <summary>
	/// Builds three raw records by hand from 16-bit values, then appends the page setup record.
	/// BitConverter writes each value in the machine's byte order.
	/// </summary>
	internal void WriteBiffHeader()
	{
		byte[] array = new byte[8];
		BitConverter.GetBytes((ushort)20).CopyTo(array, 0);
		BitConverter.GetBytes((ushort)0).CopyTo(array, 2);
		BitConverter.GetBytes((ushort)21).CopyTo(array, 4);
		BitConverter.GetBytes((ushort)0).CopyTo(array, 6);
		this.WriteBytes(array);
		// Each of the next two records is three 16-bit values. The middle value, 2, equals the
		// size of the trailing zero field.
		array = new byte[6];
		BitConverter.GetBytes((ushort)131).CopyTo(array, 0);
		BitConverter.GetBytes((ushort)2).CopyTo(array, 2);
		BitConverter.GetBytes((ushort)0).CopyTo(array, 4);
		this.WriteBytes(array);
		array = new byte[6];
		BitConverter.GetBytes((ushort)132).CopyTo(array, 0);
		BitConverter.GetBytes((ushort)2).CopyTo(array, 2);
		BitConverter.GetBytes((ushort)0).CopyTo(array, 4);
		this.WriteBytes(array);
		this.WriteBytes(PageSetupRecord2.Serialize(null));
	}

	/// <summary>
	/// Writes the chart body in this order: a fixed rectangle of 470 by 320 that does not depend on
	/// the chart, the frame, one block per series, two default-object blocks, the axis group
	/// blocks, and the optional title.
	/// </summary>
	internal void WriteChart(Bytescout.Spreadsheet.Charts.Chart a)
	{
		byte[] pos = RectangleRecord.BuildRectangle(0.0, 0.0, 470.0, 320.0);
		this.WriteBytes(pos);
		byte[] d = EmptyRecord.BuildEmpty();
		this.WriteBytes(d);
		byte[] d2 = ProgressRecord.BuildProgress(100u);
		this.WriteBytes(d2);
		this.WriteBytes(PointRecord.BuildPoint(1.0, 1.0));
		this.WriteChartFrame(a);
		// The series loop has to come before WriteAxis, because only this loop fills seriesTypes.
		// The loop index becomes the series number passed to WriteSeries.
		for (int i = 0; i < a.SeriesCollection.Count; i++)
		{
			this.WriteSeries((ushort)i, a.SeriesCollection[i], a);
		}
		this.WriteBytes(ColorIndexRecord.BuildDefault());
		this.WriteDefaultObject(a);
		this.WriteDefaultObject(a);
		// Stock charts with volume get two axis group blocks, numbered 1 and 2, and a text index
		// of 2. Every other chart type gets one block. WriteAxis compares each series' GroupIndex
		// with this block number.
		if (a.ChartType == Bytescout.Spreadsheet.Charts.ChartType.StockVHLC || a.ChartType == Bytescout.Spreadsheet.Charts.ChartType.StockVOHLC)
		{
			this.WriteBytes(TextIndexRecord.BuildTextIndex(2));
			this.WriteAxis(a, 1);
			this.WriteAxis(a, 2);
		}
		else
		{
			this.WriteBytes(TextIndexRecord.BuildTextIndex(1));
			this.WriteAxis(a, 1);
		}
		// A title block is written only when ChartTitle is set. The number 1 selects the
		// chart-title form in WriteTitle.
		if (a.ChartTitle != null)
		{
			this.WriteTitle(a, a.ChartTitle, 1);
		}
		this.WriteBytes(EmptyMarkerRecord.BuildEmptyMarker());
	}

	/// <summary>
	/// Writes the outer frame with no shadow, a default border built from null, and the default
	/// interior. It has the same layout as WriteAreaFormat, but without any styling taken from the
	/// chart.
	/// </summary>
	internal void WriteChartFrame(Bytescout.Spreadsheet.Charts.Chart a)
	{
		byte[] pos = OptionFlagsRecord.BuildOptionFlags(false, false, true);
		this.WriteBytes(pos);
		byte[] d = EmptyRecord.BuildEmpty();
		this.WriteBytes(d);
		byte[] d2 = BorderRecord.BuildBorder(null);
		this.WriteBytes(d2);
		this.WriteBytes(InteriorFormatRecord.BuildDefaultInterior());
		this.WriteBytes(EmptyMarkerRecord.BuildEmptyMarker());
	}

	/// <summary>
	/// Writes a frame block whose border and interior come from the arguments. WriteChartAxes uses
	/// it for the plot area.
	/// </summary>
	internal void WriteAreaFormat(Bytescout.Spreadsheet.Border a, Bytescout.Spreadsheet.Interior b)
	{
		byte[] pos = OptionFlagsRecord.BuildOptionFlags(false, false, true);
		this.WriteBytes(pos);
		byte[] d = EmptyRecord.BuildEmpty();
		this.WriteBytes(d);
		byte[] d2 = BorderRecord.BuildBorder(a);
		this.WriteBytes(d2);
		this.WriteBytes(InteriorFormatRecord.BuildInterior(b));
		this.WriteBytes(EmptyMarkerRecord.BuildEmptyMarker());
	}

	/// <summary>
	/// Writes a title's frame: the shadow flag comes from the title's Shadow, the border from its
	/// Border, and the fill from its Fill. WriteTitle calls it only when the title text is
	/// non-empty.
	/// </summary>
	internal void WriteTitleFormat(Bytescout.Spreadsheet.Charts.AbstractTitle a)
	{
		byte[] pos = OptionFlagsRecord.BuildOptionFlags(a.Shadow, true, true);
		this.WriteBytes(pos);
		byte[] d = EmptyRecord.BuildEmpty();
		this.WriteBytes(d);
		byte[] d2 = BorderRecord.BuildBorder(a.Border);
		this.WriteBytes(d2);
		this.WriteBytes(InteriorFormatRecord.BuildFill(a.Fill));
		this.WriteBytes(EmptyMarkerRecord.BuildEmptyMarker());
	}

	/// <summary>
	/// Writes one series block. The block has a header sized by the point count, four reference
	/// slots (name, values, X values, bubble sizes), a format block, and the index of the series'
	/// group kind within seriesTypes.
	/// </summary>
	internal void WriteSeries(ushort a, Bytescout.Spreadsheet.Charts.Series b, Bytescout.Spreadsheet.Charts.Chart c)
	{
		string text = null;
		Bytescout.Spreadsheet.Range range = null;
		if (b != null)
		{
			text = b.Name;
			range = b.Values;
		}
		// If the series is null, range stays null as well, so both cases throw here. Past this
		// point, b is not null.
		if (range == null)
		{
			throw new Bytescout.Spreadsheet.BiffChartSaveException();
		}
		// The point count is the longer side of the Values range. For example, B2:B11 has 10 rows
		// and 1 column, so num3 is 10. The 32767 limit keeps the count inside a 16-bit value for
		// the casts below.
		int num = range.BottomRowIndex - range.TopRowIndex + 1;
		int num2 = range.RightColumnIndex - range.LeftColumnIndex + 1;
		int num3 = System.Math.Max(num, num2);
		if (num3 > 32767)
		{
			throw new Bytescout.Spreadsheet.BiffChartSaveException();
		}
		// Only bubble series repeat the point count in the third field, which pairs with the
		// bubble-size slot. Other series pass 0 there.
		if (b.ChartType == Bytescout.Spreadsheet.Charts.ChartType.Bubble || b.ChartType == Bytescout.Spreadsheet.Charts.ChartType.Bubble3DEffect)
		{
			this.WriteBytes(AxisLineRecord.CreateAxisRecord((ushort)num3, (ushort)num3, (ushort)num3));
		}
		else
		{
			this.WriteBytes(AxisLineRecord.CreateAxisRecord((ushort)num3, (ushort)num3, 0));
		}
		this.WriteBytes(EmptyRecord.BuildEmpty());
		// Each slot starts as an empty 2-byte formula with kind 1. A slot switches to kind 2 when
		// a compiled range formula replaces it. The values slot starts at kind 2 because it always
		// gets a formula.
		byte[] b2 = new byte[2];
		byte[] b3 = new byte[2];
		byte[] b4 = new byte[2];
		byte b6 = 1;
		byte b7 = 2;
		byte b8 = 0;
		byte b9 = 1;
		// The Values range is compiled as a formula that includes its sheet name, resolved against
		// the chart's owning workbook.
		byte[] b10 = FormulaParser.CompileFormula(range.FormatWithSheetName(), c.OwnerWorkbook);
		// X values are written only for the scatter types and, in the next branch, for bubble
		// types. For any other type, an XValues range is ignored.
		if ((b.ChartType == Bytescout.Spreadsheet.Charts.ChartType.XYScatter || b.ChartType == Bytescout.Spreadsheet.Charts.ChartType.XYScatterLines || b.ChartType == Bytescout.Spreadsheet.Charts.ChartType.XYScatterLinesNoMarkers || b.ChartType == Bytescout.Spreadsheet.Charts.ChartType.XYScatterSmooth || b.ChartType == Bytescout.Spreadsheet.Charts.ChartType.XYScatterSmoothNoMarkers) && b.XValues != null)
		{
			Bytescout.Spreadsheet.Range xValues = b.XValues;
			b3 = FormulaParser.CompileFormula(xValues.FormatWithSheetName(), c.OwnerWorkbook);
			b8 = 2;
		}
		else if (b.ChartType == Bytescout.Spreadsheet.Charts.ChartType.Bubble || b.ChartType == Bytescout.Spreadsheet.Charts.ChartType.Bubble3DEffect)
		{
			if (b.XValues != null)
			{
				Bytescout.Spreadsheet.Range xValues2 = b.XValues;
				b3 = FormulaParser.CompileFormula(xValues2.FormatWithSheetName(), c.OwnerWorkbook);
				b8 = 2;
			}
			if (b.BubbleSizes != null)
			{
				Bytescout.Spreadsheet.Range bubbleSizes = b.BubbleSizes;
				b4 = FormulaParser.CompileFormula(bubbleSizes.FormatWithSheetName(), c.OwnerWorkbook);
				b9 = 2;
			}
		}
		// Slot 0 carries the series name. A string record follows it only when the name is
		// non-empty.
		this.WriteSeriesText(0, b6, b2, text);
		this.WriteSeriesText(1, b7, b10, null);
		this.WriteSeriesText(2, b8, b3, null);
		this.WriteSeriesText(3, b9, b4, null);
		// The choice uses the chart's type together with the series number. The third series of a
		// StockHLC chart, or the fourth series of a StockVHLC chart, gets WriteSeriesStyle, which
		// adds a default interior and an axis position record. Every other series gets
		// WriteSeriesFormat.
		if (((c.ChartType == Bytescout.Spreadsheet.Charts.ChartType.StockHLC && a == 2) || (c.ChartType == Bytescout.Spreadsheet.Charts.ChartType.StockVHLC && a == 3)))
		{
			this.WriteSeriesStyle(a, c, b);
		}
		else
		{
			this.WriteSeriesFormat(a, c, b);
		}
		ChartGroupKind kind = Bytescout.Spreadsheet.Charts.Chart.GetChartGroupKind(b.ChartType);
		// A negative result from andn means the kind is not in the list yet, so it is appended and
		// its new position is used. For example, series of kinds Column, Line, Column get group
		// numbers 0, 1, 0.
		int num4 = this.seriesTypes.andn(kind);
		if (num4 < 0)
		{
			num4 = this.seriesTypes.Count;
			this.seriesTypes.Add(kind);
		}
		this.WriteBytes(ObjectIdRecord2.BuildObjectId((ushort)num4));
		this.WriteBytes(EmptyMarkerRecord.BuildEmptyMarker());
	}

	/// <summary>
	/// Writes one reference slot: a is the slot number, b its kind, and c the formula bytes. A
	/// string record follows only for a non-null, non-empty d.
	/// </summary>
	internal void WriteSeriesText(byte a, byte b, byte[] c, string d)
	{
		byte[] pos = CellRecord.BuildCellData(a, b, c);
		this.WriteBytes(pos);
		string text = d;
		if (text != null && text.Length > 0)
		{
			this.WriteBytes(StringRecord.BuildString(d));
		}
	}

	/// <summary>
	/// Writes a series format block. The border and marker records are skipped when anhj returns
	/// true for the series.
	/// </summary>
	internal void WriteSeriesFormat(ushort a, Bytescout.Spreadsheet.Charts.Chart b, Bytescout.Spreadsheet.Charts.Series c)
	{
		byte[] pos = ReferenceRecord.BuildReference(a);
		this.WriteBytes(pos);
		byte[] d = EmptyRecord.BuildEmpty();
		this.WriteBytes(d);
		byte[] d2 = DefaultFlagsRecord.BuildDefaultFlags();
		this.WriteBytes(d2);
		if (!c.anhj())
		{
			this.WriteBytes(BorderRecord.BuildBorder(c.SeriesBorder));
			this.WriteBytes(MarkerRecord.BuildMarkerBytes(c.SeriesMarker, false));
		}
		this.WriteBytes(EmptyMarkerRecord.BuildEmptyMarker());
	}

	/// <summary>
	/// Same as WriteSeriesFormat, but it never skips: it always writes the border, the default
	/// interior, axis position 0, and the marker.
	/// </summary>
	internal void WriteSeriesStyle(ushort a, Bytescout.Spreadsheet.Charts.Chart b, Bytescout.Spreadsheet.Charts.Series c)
	{
		byte[] pos = ReferenceRecord.BuildReference(a);
		this.WriteBytes(pos);
		byte[] d = EmptyRecord.BuildEmpty();
		this.WriteBytes(d);
		byte[] d2 = DefaultFlagsRecord.BuildDefaultFlags();
		this.WriteBytes(d2);
		this.WriteBytes(BorderRecord.BuildBorder(c.SeriesBorder));
		this.WriteBytes(InteriorFormatRecord.BuildDefaultInterior());
		this.WriteBytes(AxisPositionRecord.BuildAxisPositionBytes(0));
		this.WriteBytes(MarkerRecord.BuildMarkerBytes(c.SeriesMarker, false));
		this.WriteBytes(EmptyMarkerRecord.BuildEmptyMarker());
	}

	/// <summary>
	/// Writes the series data block that WriteChartType and WriteSeriesEntry append for certain
	/// chart types. It uses the fixed reference values 0, 0, 65533, not the series number.
	/// </summary>
	internal void WriteSeriesData(Bytescout.Spreadsheet.Charts.Chart a, Bytescout.Spreadsheet.Charts.Series b)
	{
		byte[] pos = ReferenceRecord.BuildReferenceWithValues(0, 0, 65533);
		this.WriteBytes(pos);
		byte[] d = EmptyRecord.BuildEmpty();
		this.WriteBytes(d);
		byte[] d2 = DefaultFlagsRecord.BuildDefaultFlags();
		this.WriteBytes(d2);
		// This first test looks at the series' own type, while the tests below look at the chart's
		// type. A scatter series uses its own border. Stock charts get an explicit None border.
		// All other cases get a border built from null.
		if (b.ChartType == Bytescout.Spreadsheet.Charts.ChartType.XYScatter)
		{
			this.WriteBytes(BorderRecord.BuildBorder(b.SeriesBorder));
		}
		else if (a.ChartType == Bytescout.Spreadsheet.Charts.ChartType.StockHLC || a.ChartType == Bytescout.Spreadsheet.Charts.ChartType.StockOHLC || a.ChartType == Bytescout.Spreadsheet.Charts.ChartType.StockVHLC || a.ChartType == Bytescout.Spreadsheet.Charts.ChartType.StockVOHLC)
		{
			this.WriteBytes(BorderRecord.BuildBorder(new Bytescout.Spreadsheet.Border(Bytescout.Spreadsheet.Constants.BorderLineStyle.None)));
		}
		else
		{
			this.WriteBytes(BorderRecord.BuildBorder(null));
		}
		this.WriteBytes(InteriorFormatRecord.BuildDefaultInterior());
		// For the exploded pie and doughnut types, only axis position 25 is written. The series
		// flags and marker records are skipped for them.
		if (a.ChartType == Bytescout.Spreadsheet.Charts.ChartType.DoughnutExploded || a.ChartType == Bytescout.Spreadsheet.Charts.ChartType.PieExploded || a.ChartType == Bytescout.Spreadsheet.Charts.ChartType.PieExploded3D)
		{
			this.WriteBytes(AxisPositionRecord.BuildAxisPositionBytes(25));
		}
		else
		{
			this.WriteBytes(AxisPositionRecord.BuildAxisPositionBytes(0));
			// Series flags are written only for smoothed series or Bubble3DEffect series. The
			// marker, with its second argument set to true, is written only for the line, radar,
			// scatter and stock chart types listed.
			if (b.Smooth || b.ChartType == Bytescout.Spreadsheet.Charts.ChartType.Bubble3DEffect)
			{
				this.WriteBytes(SeriesFlagsRecord.BuildSeriesFlagsBytes(b));
			}
			if (a.ChartType == Bytescout.Spreadsheet.Charts.ChartType.Line || a.ChartType == Bytescout.Spreadsheet.Charts.ChartType.LineStacked || a.ChartType == Bytescout.Spreadsheet.Charts.ChartType.LineStacked100 || a.ChartType == Bytescout.Spreadsheet.Charts.ChartType.Radar || a.ChartType == Bytescout.Spreadsheet.Charts.ChartType.XYScatter || a.ChartType == Bytescout.Spreadsheet.Charts.ChartType.XYScatterSmoothNoMarkers || a.ChartType == Bytescout.Spreadsheet.Charts.ChartType.XYScatterLinesNoMarkers || a.ChartType == Bytescout.Spreadsheet.Charts.ChartType.StockHLC || a.ChartType == Bytescout.Spreadsheet.Charts.ChartType.StockOHLC || a.ChartType == Bytescout.Spreadsheet.Charts.ChartType.StockVHLC || a.ChartType == Bytescout.Spreadsheet.Charts.ChartType.StockVOHLC)
			{
				this.WriteBytes(MarkerRecord.BuildMarkerBytes(b.SeriesMarker, true));
			}
		}
		this.WriteBytes(EmptyMarkerRecord.BuildEmptyMarker());
	}

	/// <summary>
	/// Writes a single-value record of 2, then an object block that includes its index record.
	/// WriteChart calls this twice in a row.
	/// </summary>
	internal void WriteDefaultObject(Bytescout.Spreadsheet.Charts.Chart a)
	{
		byte[] pos = SingleValueRecord.BuildSingleValue(2);
		this.WriteBytes(pos);
		this.WriteObjectBlock(a, true);
	}

	/// <summary>
	/// Writes a fixed object block. The b flag controls whether IndexRecord2 is included. The block
	/// ends with an empty reference slot 0 that has kind 1 and no text.
	/// </summary>
	internal void WriteObjectBlock(Bytescout.Spreadsheet.Charts.Chart a, bool b)
	{
		byte[] pos = ChartAreaRecord.BuildChartArea(null, 0, 0, 0, 0, true, 0);
		this.WriteBytes(pos);
		byte[] d = EmptyRecord.BuildEmpty();
		this.WriteBytes(d);
		byte[] pos2 = AxisRecord.BuildAxis(2, 2, 0, 0, 0, 0);
		this.WriteBytes(pos2);
		if (b)
		{
			byte[] pos3 = IndexRecord2.BuildIndex(0);
			this.WriteBytes(pos3);
		}
		byte[] b2 = new byte[2];
		this.WriteSeriesText(0, 1, b2, null);
		this.WriteBytes(EmptyMarkerRecord.BuildEmptyMarker());
	}

	/// <summary>
	/// Writes a title block. The c argument selects the form: 1 for the chart title, 2 for the
	/// Y-axis title (passed with 90 instead of 0), and 3 for the X-axis title. The same number is
	/// also passed to ShapeRecord.
	/// </summary>
	internal void WriteTitle(Bytescout.Spreadsheet.Charts.Chart a, Bytescout.Spreadsheet.Charts.AbstractTitle b, ushort c)
	{
		int num = SpreadsheetUtils.MeasureTextWidthPixels(b.Text, b.Font.Font);
		// Converts the title's Left into units of 4000 per chart-area width. For example, Left 100
		// on a width of 500 gives 800.
		int num2 = (int)System.Math.Round((double)b.Left / a.ChartArea.Width * 4000.0);
		bool flag = c == 2;
		if (flag)
		{
			this.WriteBytes(ChartAreaRecord.BuildChartArea(a, num2, 77, 611, 280, b.avbd, 90));
		}
		else
		{
			this.WriteBytes(ChartAreaRecord.BuildChartArea(a, num2, 77, 611, 280, b.avbd, 0));
		}
		byte[] d = EmptyRecord.BuildEmpty();
		this.WriteBytes(d);
		// Subtracts the centered offset, also in 4000ths of the width, from num2. Continuing the
		// example with avbe 100: (500 - 100) / 2 / 500 * 4000 = 1600, so pos is 800 - 1600 = -800.
		// The result is cast to short.
		short pos = (short)(num2 - System.Math.Round((a.ChartArea.Width - (double)b.avbe) / 2.0 / a.ChartArea.Width * 4000.0));
		byte[] pos2 = AxisRecord.BuildAxis(2, 2, pos, 0, 93, 29);
		this.WriteBytes(pos2);
		byte[] pos3 = IndexRecord2.BuildIndex(0);
		this.WriteBytes(pos3);
		byte[] b2 = new byte[2];
		// The title text travels in slot 0. Its format block is written only when there is text.
		this.WriteSeriesText(0, 1, b2, b.Text);
		if (b.Text != null && b.Text.Length > 0)
		{
			this.WriteTitleFormat(b);
		}
		byte[] pos4 = ShapeRecord.BuildShapeBytes(c);
		this.WriteBytes(pos4);
		this.WriteBytes(EmptyMarkerRecord.BuildEmptyMarker());
	}

	/// <summary>
	/// Writes one axis group block, where b is the group number. The boolean flag is true only for
	/// group 2. The plot area Layout fractions are scaled by 4000, so a Left of 0.1 becomes 400.
	/// </summary>
	internal void WriteAxis(Bytescout.Spreadsheet.Charts.Chart a, byte b)
	{
		byte[] pos = BooleanFlagRecord.BuildBooleanFlag(b == 2);
		this.WriteBytes(pos);
		byte[] d = EmptyRecord.BuildEmpty();
		this.WriteBytes(d);
		Bytescout.Spreadsheet.Charts.Layout layout = a.PlotArea.Layout;
		byte[] pos2 = AxisRecord.BuildAxis(2, 2, (short)(layout.Left * 4000.0), (short)(layout.Top * 4000.0), (short)(layout.Width * 4000.0), (short)(layout.Height * 4000.0));
		this.WriteBytes(pos2);
		// Pie, doughnut and pie-of-pie charts have no axes, so the axis records are skipped for
		// them.
		switch (Bytescout.Spreadsheet.Charts.Chart.GetChartGroupKind(a.ChartType))
		{
		case ChartGroupKind.Doughnut:
		case ChartGroupKind.Pie:
		case ChartGroupKind.PieOfPie:
			break;
		default:
			this.WriteChartAxes(a);
			break;
		}
		// The first chart-type block comes from the first series. It is written only if that
		// series belongs to this group. Because WriteSeries adds kinds in series order,
		// seriesTypes[0] is the first series' kind, so the loop below starts at index 1.
		if (a.SeriesCollection.Count > 0 && b == a.SeriesCollection[0].GroupIndex)
		{
			this.WriteChartType(a, a.SeriesCollection[0], 0);
		}
		// For each further kind in seriesTypes, the first series of that kind in this group gets a
		// WriteSeriesEntry. The inner break allows at most one entry per kind. A kind with no
		// series in this group writes nothing.
		if (this.seriesTypes.Count > 1)
		{
			int num = 1;
			while (true)
			{
				int num2 = num;
				int typeCount = this.seriesTypes.Count;
				if (num2 >= typeCount)
				{
					break;
				}
				int num3 = 0;
				while (true)
				{
					int num4 = num3;
					int count = a.SeriesCollection.Count;
					if (num4 >= count)
					{
						break;
					}
					if (this.seriesTypes[num] == Bytescout.Spreadsheet.Charts.Chart.GetChartGroupKind(a.SeriesCollection[num3].ChartType) && b == a.SeriesCollection[num3].GroupIndex)
					{
						this.WriteSeriesEntry(this.seriesTypes, (ushort)num, a, a.SeriesCollection[num3]);
						break;
					}
					num3++;
				}
				num++;
			}
		}
		this.WriteBytes(EmptyMarkerRecord.BuildEmptyMarker());
	}

	/// <summary>
	/// Scatter and bubble charts get two value-axis groups, 0 and 1. Every other chart gets the
	/// primary axes, then group 1.
	/// </summary>
	internal void WriteChartAxes(Bytescout.Spreadsheet.Charts.Chart a)
	{
		if (a.ChartType == Bytescout.Spreadsheet.Charts.ChartType.Bubble || a.ChartType == Bytescout.Spreadsheet.Charts.ChartType.Bubble3DEffect || a.ChartType == Bytescout.Spreadsheet.Charts.ChartType.XYScatter || a.ChartType == Bytescout.Spreadsheet.Charts.ChartType.XYScatterLines || a.ChartType == Bytescout.Spreadsheet.Charts.ChartType.XYScatterLinesNoMarkers || a.ChartType == Bytescout.Spreadsheet.Charts.ChartType.XYScatterSmooth || a.ChartType == Bytescout.Spreadsheet.Charts.ChartType.XYScatterSmoothNoMarkers)
		{
			this.WriteAxisGroup(0, a);
			this.WriteAxisGroup(1, a);
		}
		else
		{
			this.WritePrimaryAxes(a);
			this.WriteAxisGroup(1, a);
		}
		// Surface charts add a third axis, 2, and return early, so they skip the zero marker and
		// the plot-area frame.
		if (a.ChartType == Bytescout.Spreadsheet.Charts.ChartType.Surface || a.ChartType == Bytescout.Spreadsheet.Charts.ChartType.SurfaceTopView || a.ChartType == Bytescout.Spreadsheet.Charts.ChartType.SurfaceTopViewWireframe || a.ChartType == Bytescout.Spreadsheet.Charts.ChartType.SurfaceWireframe)
		{
			this.WriteSecondaryAxis(2, a);
			return;
		}
		this.WriteBytes(ZeroMarkerRecord.BuildZeroMarker());
		// The plot area frame takes its border and interior from the chart's PlotArea.
		this.WriteAreaFormat(a.PlotArea.Border, a.PlotArea.Interior);
	}

	/// <summary>
	/// Writes axis group 0 in its non-scatter form. Stock charts get no tick-label records here.
	/// For surface or 3D charts, the chart is passed on so that WriteTickLabels adds its category,
	/// border and interior records. Any other chart passes null and gets only the text format
	/// record.
	/// </summary>
	internal void WritePrimaryAxes(Bytescout.Spreadsheet.Charts.Chart a)
	{
		byte[] pos = SeriesIndexRecord.BuildSeriesIndex(0);
		this.WriteBytes(pos);
		byte[] d = EmptyRecord.BuildEmpty();
		this.WriteBytes(d);
		byte[] d2 = ShortTripleRecord.BuildShortTriple(1, 1, 1);
		this.WriteBytes(d2);
		this.WriteBytes(PlotLayoutRecord.BuildPlotLayout());
		if (a.ChartType != Bytescout.Spreadsheet.Charts.ChartType.StockHLC && a.ChartType != Bytescout.Spreadsheet.Charts.ChartType.StockOHLC && a.ChartType != Bytescout.Spreadsheet.Charts.ChartType.StockVHLC && a.ChartType != Bytescout.Spreadsheet.Charts.ChartType.StockVOHLC)
		{
			if (a.isSurfaceChart() || a.is3DChart())
			{
				this.WriteTickLabels(2, a);
			}
			else
			{
				this.WriteTickLabels(2, null);
			}
		}
		this.WriteBytes(EmptyMarkerRecord.BuildEmptyMarker());
	}

	/// <summary>
	/// Writes a value-axis group with the given number. Axis titles are written after the group's
	/// closing marker, only when the caption is non-empty: group 0 gets the YAxis title (form 2)
	/// and group 1 gets the XAxis title (form 3).
	/// </summary>
	internal void WriteAxisGroup(ushort a, Bytescout.Spreadsheet.Charts.Chart b)
	{
		byte[] pos = SeriesIndexRecord.BuildSeriesIndex(a);
		this.WriteBytes(pos);
		byte[] d = EmptyRecord.BuildEmpty();
		this.WriteBytes(d);
		byte[] d2 = AxisRangeRecord.BuildAxisRange();
		this.WriteBytes(d2);
		// Stock charts get no tick-label records in the group.
		if (b != null && b.ChartType != Bytescout.Spreadsheet.Charts.ChartType.StockHLC && b.ChartType != Bytescout.Spreadsheet.Charts.ChartType.StockOHLC && b.ChartType != Bytescout.Spreadsheet.Charts.ChartType.StockVHLC && b.ChartType != Bytescout.Spreadsheet.Charts.ChartType.StockVOHLC)
		{
			this.WriteTickLabels(a, b);
		}
		this.WriteBytes(EmptyMarkerRecord.BuildEmptyMarker());
		if (a == 0 && b.YAxis.AxisTitle != null && b.YAxis.AxisTitle.Caption != null && b.YAxis.AxisTitle.Caption != "")
		{
			this.WriteTitle(b, b.YAxis.AxisTitle, 2);
		}
		if (a == 1 && b.XAxis.AxisTitle != null && b.XAxis.AxisTitle.Caption != null && b.XAxis.AxisTitle.Caption != "")
		{
			this.WriteTitle(b, b.XAxis.AxisTitle, 3);
		}
	}

	/// <summary>
	/// Writes the extra axis used by surface charts. It differs from WritePrimaryAxes in the first
	/// value of the triple (0 instead of 1), and its tick labels are written without a chart.
	/// </summary>
	internal void WriteSecondaryAxis(ushort a, Bytescout.Spreadsheet.Charts.Chart b)
	{
		byte[] pos = SeriesIndexRecord.BuildSeriesIndex(a);
		this.WriteBytes(pos);
		byte[] d = EmptyRecord.BuildEmpty();
		this.WriteBytes(d);
		byte[] d2 = ShortTripleRecord.BuildShortTriple(0, 1, 1);
		this.WriteBytes(d2);
		this.WriteTickLabels(a, null);
		this.WriteBytes(EmptyMarkerRecord.BuildEmptyMarker());
	}

	/// <summary>
	/// The number-format index record exists only for group 0, read from XAxis, and group 1, read
	/// from YAxis, and only when NumberFormat is non-empty. Group 2 never gets one.
	/// </summary>
	internal void WriteTickLabels(ushort a, Bytescout.Spreadsheet.Charts.Chart b)
	{
		if (b != null)
		{
			switch (a)
			{
			case 0:
				if (b.XAxis.TickLabels.NumberFormat != null && b.XAxis.TickLabels.NumberFormat != string.Empty)
				{
					this.WriteBytes(IndexRecord.BuildIndexBytes(b.XAxis.TickLabels.avbi));
				}
				break;
			case 1:
				if (b.YAxis.TickLabels.NumberFormat != null && b.YAxis.TickLabels.NumberFormat != string.Empty)
				{
					this.WriteBytes(IndexRecord.BuildIndexBytes(b.YAxis.TickLabels.avbi));
				}
				break;
			}
		}
		// The text format record is written in every case. The category index, the null-built
		// border and, for 3D or surface charts, the default interior follow only when a chart is
		// given.
		this.WriteBytes(TextFormatRecord.BuildTextFormat());
		if (b != null)
		{
			this.WriteBytes(CategoryIndexRecord.BuildCategoryIndex(1));
			this.WriteBytes(BorderRecord.BuildBorder(null));
			if (b.isSurfaceChart() || b.is3DChart())
			{
				this.WriteBytes(InteriorFormatRecord.BuildDefaultInterior());
			}
		}
	}

	/// <summary>
	/// Writes the chart-type block for the first series' group, with group number c. The
	/// vary-by-categories flag comes from the first chart group.
	/// </summary>
	internal void WriteChartType(Bytescout.Spreadsheet.Charts.Chart a, Bytescout.Spreadsheet.Charts.Series b, ushort c)
	{
		byte[] pos = FlagRecord.BuildFlag(a.ChartGroups[0].VaryByCategories, c);
		this.WriteBytes(pos);
		byte[] d = EmptyRecord.BuildEmpty();
		this.WriteBytes(d);
		Bytescout.Spreadsheet.Charts.ChartType chartType;
		// A series whose ChartType is the enum's default value inherits the chart's type. The
		// resolved type picks the group kind. The area, column and line records are still built
		// from the chart's own type, while the surface and radar cases use the resolved type.
		if (b.ChartType == default(Bytescout.Spreadsheet.Charts.ChartType))
		{
			chartType = a.ChartType;
		}
		else
		{
			chartType = b.ChartType;
		}
		switch (Bytescout.Spreadsheet.Charts.Chart.GetChartGroupKind(chartType))
		{
		case ChartGroupKind.Area:
			this.WriteBytes(AreaChartTypeRecord.BuildAreaType(a.ChartType));
			break;
		case ChartGroupKind.Column:
		case ChartGroupKind.Bar:
			this.WriteBytes(ChartTypeRecord.BuildChartType(a.ChartType));
			break;
		case ChartGroupKind.Line:
		case ChartGroupKind.Stock:
			this.WriteBytes(LineChartTypeRecord.BuildLineType(a.ChartType));
			break;
		case ChartGroupKind.Doughnut:
			this.WriteBytes(SeriesFormatRecord.BuildSeriesFormat(50));
			break;
		case ChartGroupKind.Pie:
			this.WriteBytes(SeriesFormatRecord.BuildSeriesFormat(0));
			break;
		case ChartGroupKind.PieOfPie:
			this.WriteBytes(ChartRecord.BuildChartBytes(a));
			break;
		case ChartGroupKind.Radar:
			if (chartType == Bytescout.Spreadsheet.Charts.ChartType.RadarFilled)
			{
				this.WriteBytes(PlotAreaRecord.BuildPlotAreaBytes());
			}
			else
			{
				this.WriteBytes(ChartOptionsRecord.BuildChartOptions());
			}
			break;
		case ChartGroupKind.Scatter:
			this.WriteBytes(ChartFlagsRecord.BuildChartFlags(false));
			break;
		case ChartGroupKind.Bubble:
			this.WriteBytes(ChartFlagsRecord.BuildChartFlags(true));
			break;
		case ChartGroupKind.Surface:
			this.WriteBytes(ChartTypeRecord2.BuildChartType(chartType));
			break;
		}
		byte[] pos2 = PlaceholderRecord.BuildPlaceholder();
		this.WriteBytes(pos2);
		// The 3D view record is added only when IsThreeDimensional accepts the chart's type.
		if (Bytescout.Spreadsheet.Charts.Chart.IsThreeDimensional(a.ChartType))
		{
			this.WriteBytes(Chart3DViewRecord.BuildView3DBytes(a, a.ChartType));
		}
		// The layout block follows the type record and the optional 3D view.
		this.WriteChartLayout(a);
		// StockOHLC charts get two identical up/down bar blocks.
		if (a.ChartType == Bytescout.Spreadsheet.Charts.ChartType.StockOHLC)
		{
			this.WriteUpDownBars(a);
			this.WriteUpDownBars(a);
		}
		Bytescout.Spreadsheet.Charts.ChartType chartType2 = a.ChartType;
		switch (chartType2)
		{
		case Bytescout.Spreadsheet.Charts.ChartType.PieOfPie:
		case Bytescout.Spreadsheet.Charts.ChartType.BarOfPie:
		{
			byte[] pos3 = ZoomRecord.BuildZoomBytes(2);
			this.WriteBytes(pos3);
			byte[] b2 = BorderRecord.BuildBorder(null);
			this.WriteBytes(b2);
			break;
		}
		case Bytescout.Spreadsheet.Charts.ChartType.StockHLC:
		case Bytescout.Spreadsheet.Charts.ChartType.StockOHLC:
			// Hi-lo lines for StockHLC and StockOHLC are written only when the first chart group
			// has them, using that group's HiLoLines border.
			if (a.ChartGroups[0].HasHiLoLines)
			{
				byte[] pos4 = ZoomRecord.BuildZoomBytes(1);
				this.WriteBytes(pos4);
				byte[] b3 = BorderRecord.BuildBorder(a.ChartGroups[0].HiLoLines.Border);
				this.WriteBytes(b3);
			}
			break;
		}
		// Covers a pie-of-pie or bar-of-pie series on a chart of another type, so the zoom and
		// border records are written once whether the type comes from the chart or from the
		// series.
		if ((chartType == Bytescout.Spreadsheet.Charts.ChartType.BarOfPie || chartType == Bytescout.Spreadsheet.Charts.ChartType.PieOfPie) && chartType2 != Bytescout.Spreadsheet.Charts.ChartType.BarOfPie && chartType2 != Bytescout.Spreadsheet.Charts.ChartType.PieOfPie)
		{
			this.WriteBytes(ZoomRecord.BuildZoomBytes(2));
			this.WriteBytes(BorderRecord.BuildBorder(null));
		}
		// A series data block is appended only for the chart types listed here. Other types end
		// the block right after the optional records above.
		if (a.ChartType == Bytescout.Spreadsheet.Charts.ChartType.Line || a.ChartType == Bytescout.Spreadsheet.Charts.ChartType.XYScatter || a.ChartType == Bytescout.Spreadsheet.Charts.ChartType.Radar || a.ChartType == Bytescout.Spreadsheet.Charts.ChartType.LineStacked || a.ChartType == Bytescout.Spreadsheet.Charts.ChartType.LineStacked100 || a.ChartType == Bytescout.Spreadsheet.Charts.ChartType.PieExploded || a.ChartType == Bytescout.Spreadsheet.Charts.ChartType.PieExploded3D || a.ChartType == Bytescout.Spreadsheet.Charts.ChartType.XYScatterSmooth || a.ChartType == Bytescout.Spreadsheet.Charts.ChartType.XYScatterSmoothNoMarkers || a.ChartType == Bytescout.Spreadsheet.Charts.ChartType.XYScatterLinesNoMarkers || a.ChartType == Bytescout.Spreadsheet.Charts.ChartType.DoughnutExploded || a.ChartType == Bytescout.Spreadsheet.Charts.ChartType.Bubble3DEffect || a.ChartType == Bytescout.Spreadsheet.Charts.ChartType.StockHLC || a.ChartType == Bytescout.Spreadsheet.Charts.ChartType.StockOHLC)
		{
			this.WriteSeriesData(a, b);
		}
		this.WriteBytes(EmptyMarkerRecord.BuildEmptyMarker());
	}

	/// <summary>
	/// Writes the chart-type block for a further group. b is both the position in the list a and
	/// the group number written to FlagRecord, with vary-by-categories off. Here the type records
	/// are built from the series' type, and radar always uses ChartOptions.
	/// </summary>
	internal void WriteSeriesEntry(SeriesTypeList a, ushort b, Bytescout.Spreadsheet.Charts.Chart c, Bytescout.Spreadsheet.Charts.Series d)
	{
		byte[] pos = FlagRecord.BuildFlag(false, b);
		this.WriteBytes(pos);
		byte[] d2 = EmptyRecord.BuildEmpty();
		this.WriteBytes(d2);
		switch (a[b])
		{
		case ChartGroupKind.Area:
			this.WriteBytes(AreaChartTypeRecord.BuildAreaType(d.ChartType));
			break;
		case ChartGroupKind.Column:
		case ChartGroupKind.Bar:
			this.WriteBytes(ChartTypeRecord.BuildChartType(d.ChartType));
			break;
		case ChartGroupKind.Line:
		case ChartGroupKind.Stock:
			this.WriteBytes(LineChartTypeRecord.BuildLineType(d.ChartType));
			break;
		case ChartGroupKind.Doughnut:
			this.WriteBytes(SeriesFormatRecord.BuildSeriesFormat(50));
			break;
		case ChartGroupKind.Pie:
			this.WriteBytes(SeriesFormatRecord.BuildSeriesFormat(0));
			break;
		case ChartGroupKind.Radar:
			this.WriteBytes(ChartOptionsRecord.BuildChartOptions());
			break;
		case ChartGroupKind.Scatter:
			this.WriteBytes(ChartFlagsRecord.BuildChartFlags(false));
			break;
		case ChartGroupKind.Bubble:
			this.WriteBytes(ChartFlagsRecord.BuildChartFlags(true));
			break;
		case ChartGroupKind.Surface:
			this.WriteBytes(ChartTypeRecord2.BuildChartType(d.ChartType));
			break;
		}
		byte[] pos2 = PlaceholderRecord.BuildPlaceholder();
		this.WriteBytes(pos2);
		// Stock charts with volume get a series list, two up/down bar blocks for StockVOHLC only,
		// and zoom 1 with a null-built border.
		if (c.ChartType == Bytescout.Spreadsheet.Charts.ChartType.StockVHLC || c.ChartType == Bytescout.Spreadsheet.Charts.ChartType.StockVOHLC)
		{
			this.WriteBytes(SeriesListRecord.BuildSeriesList(c));
			if (c.ChartType == Bytescout.Spreadsheet.Charts.ChartType.StockVOHLC)
			{
				this.WriteUpDownBars(c);
				this.WriteUpDownBars(c);
			}
			byte[] pos3 = ZoomRecord.BuildZoomBytes(1);
			this.WriteBytes(pos3);
			byte[] b2 = BorderRecord.BuildBorder(null);
			this.WriteBytes(b2);
		}
		// Surface groups get a 3D view built for the series' type.
		if (a[b] == ChartGroupKind.Surface)
		{
			this.WriteBytes(Chart3DViewRecord.BuildView3DBytes(c, d.ChartType));
		}
		switch (c.ChartType)
		{
		case Bytescout.Spreadsheet.Charts.ChartType.StockVHLC:
		case Bytescout.Spreadsheet.Charts.ChartType.StockVOHLC:
			this.WriteSeriesData(c, d);
			break;
		}
		this.WriteBytes(EmptyMarkerRecord.BuildEmptyMarker());
	}

	/// <summary>
	/// Writes a fixed layout block with position 3610, 1780. The nested object block leaves out its
	/// index record for Pie and Pie3D charts.
	/// </summary>
	internal void WriteChartLayout(Bytescout.Spreadsheet.Charts.Chart a)
	{
		byte[] pos = DefaultPaletteRecord.BuildDefaultPalette();
		this.WriteBytes(pos);
		byte[] d = EmptyRecord.BuildEmpty();
		this.WriteBytes(d);
		byte[] pos2 = AxisRecord.BuildAxis(5, 2, 3610, 1780, 0, 0);
		this.WriteBytes(pos2);
		this.WriteObjectBlock(a, a.ChartType != Bytescout.Spreadsheet.Charts.ChartType.Pie && a.ChartType != Bytescout.Spreadsheet.Charts.ChartType.Pie3D);
		this.WriteBytes(EmptyMarkerRecord.BuildEmptyMarker());
	}

	/// <summary>
	/// Writes a cache of numeric cell values: an envelope sized to the largest point count by the
	/// series count, scale records 2 and 1, one number per point, then scale record 3.
	/// </summary>
	internal void WriteCellValues(Bytescout.Spreadsheet.Charts.Chart a)
	{
		int count = a.SeriesCollection.Count;
		int num = 0;
		for (int i = 0; i < a.SeriesCollection.Count; i++)
		{
			// The cache height is the largest point count, the longer side of each range, over all
			// series.
			Bytescout.Spreadsheet.Range values = a.SeriesCollection[i].Values;
			int points = System.Math.Max(values.BottomRowIndex - values.TopRowIndex + 1, values.RightColumnIndex - values.LeftColumnIndex + 1);
			if (num < points)
			{
				num = points;
			}
		}
		byte[] pos = ChunkRecord.BuildEnvelope(0u, (uint)num, 0, (ushort)count);
		this.WriteBytes(pos);
		byte[] b = ScaleRecord.BuildScale(2);
		this.WriteBytes(b);
		byte[] b2 = ScaleRecord.BuildScale(1);
		this.WriteBytes(b2);
		for (int j = 0; j < a.SeriesCollection.Count; j++)
		{
			// Each series' cached values are read from the left column of its range, or from its
			// top row when the range is wider than tall. They are stored with the row relative to
			// the range top and with the series index as the column. For example, row 7 in a range
			// starting at row 5 is stored as row 2.
			Bytescout.Spreadsheet.Range values = a.SeriesCollection[j].Values;
			// Only a range strictly wider than tall is read along its top row. A square range,
			// such as a single cell, is read down its left column.
			if (values.RightColumnIndex - values.LeftColumnIndex > values.BottomRowIndex - values.TopRowIndex)
			{
				for (int column = values.LeftColumnIndex; column <= values.RightColumnIndex; column++)
					this.WriteBytes(NumberRecord.CreateNumberRecord((ushort)(column - values.LeftColumnIndex), (ushort)j, a.OwnerWorksheet[values.TopRowIndex, column].ValueAsDouble));
			}
			else
			for (int row = a.SeriesCollection[j].Values.TopRowIndex; row <= a.SeriesCollection[j].Values.BottomRowIndex; row++)
			{
				byte[] pos2 = NumberRecord.CreateNumberRecord((ushort)(row - a.SeriesCollection[j].Values.TopRowIndex), (ushort)j, a.OwnerWorksheet[row, a.SeriesCollection[j].Values.LeftColumnIndex].ValueAsDouble);
				this.WriteBytes(pos2);
			}
		}
		b = ScaleRecord.BuildScale(3);
		this.WriteBytes(b);
	}

	internal void WriteUpDownBars(Bytescout.Spreadsheet.Charts.Chart a)
	{
		byte[] pos = SheetPropertiesRecord.BuildSheetPropertiesBytes();
		this.WriteBytes(pos);
		byte[] d = EmptyRecord.BuildEmpty();
		this.WriteBytes(d);
		byte[] d2 = BorderRecord.BuildBorder(null);
		this.WriteBytes(d2);
		this.WriteBytes(InteriorFormatRecord.BuildDefaultInterior());
		this.WriteBytes(EmptyMarkerRecord.BuildEmptyMarker());
	}
}
