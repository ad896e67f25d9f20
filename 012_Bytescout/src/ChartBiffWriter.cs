/*
 * Serializes a Chart into a flat sequence of binary chart records by appending byte arrays through
 * the inherited Append, all driven from the constructor. Most writer methods open a block with
 * MarkerRecord.Create after their leading record and close it with
 * MarkerRecord2.CreateMarkerRecord, so nested calls land inside their caller's block. The
 * _chartGroups list is the only state shared between calls: WriteSeries fills it with each
 * distinct group kind in order of first appearance, and WritePlotAreaLayout later reads it to emit
 * one type block per extra group. The series loop must therefore run before the plot-area layout,
 * and WriteChartBody must run before WriteSeriesData.
 */
using System;
using Bytescout.Spreadsheet;
using Bytescout.Spreadsheet.Charts;
using Border = Bytescout.Spreadsheet.Charts.Border;
using Interior = Bytescout.Spreadsheet.Charts.Interior;

/// <summary>
/// Builds the whole record stream during construction; callers only create the object and then use
/// what RecordWriter exposes.
/// </summary>
internal class ChartBiffWriter : RecordWriter
{
	/// <summary>
	/// Distinct SlotKind values in order of first appearance among the series; a group's position
	/// here is the index written in each series' LinkIndexRecord and in WriteSeriesTypeByIndex.
	/// </summary>
	private RecordCollection _chartGroups = new RecordCollection();

	/// <summary>
	/// Record order is fixed: defaults, view and unit records, chart body, cached series values,
	/// then file header and version.
	/// </summary>
	public ChartBiffWriter(Chart chart)
	{
		WriteDefaultRecords();

		Append(IdRecord2.CreateIdRecord(3));

		Append(ViewSettings.CreateRecord(false, 5));
		Append(ViewSettings.CreateRecord(true, 6));

		Append(ToggleRecord.CreateToggleRecord(false));
		Append(ChartUnitsRecord.SerializeUnits());

		// Runs WriteSeries for every series first, so a series with null Values or more than 32767
		// points throws here before WriteSeriesData reads the same ranges without checks.
		WriteChartBody(chart);
		WriteSeriesData(chart);

		// Appended after all body records; where they end up in the output depends on
		// RecordWriter.
		WriteFileHeader(FlagKind.Chart);
		WriteVersionRecord();
	}

	/// <summary>
	/// Emits fixed records that take no chart data, so their bytes are the same for every chart.
	/// </summary>
	internal void WriteDefaultRecords()
	{
		// Packs two (type, zero) pairs of 16-bit fields into one 8-byte record, one pair for
		// Header and one for Footer.
		byte[] recordData = new byte[8];

		BitConverter.GetBytes((ushort)RecordType.Header).CopyTo(recordData, 0);
		BitConverter.GetBytes((ushort)0).CopyTo(recordData, 2);
		BitConverter.GetBytes((ushort)RecordType.Footer).CopyTo(recordData, 4);
		BitConverter.GetBytes((ushort)0).CopyTo(recordData, 6);

		Append(recordData);

		// Each of the next two buffers is three 16-bit fields: a record type, 2, and 0.
		recordData = new byte[6];
		BitConverter.GetBytes((ushort)131).CopyTo(recordData,0);
		BitConverter.GetBytes((ushort)2).CopyTo(recordData,2);
		BitConverter.GetBytes((ushort)0).CopyTo(recordData,4);

		Append(recordData);

		recordData = new byte[6];
		BitConverter.GetBytes((ushort)132).CopyTo(recordData,0);
		BitConverter.GetBytes((ushort)2).CopyTo(recordData,2);
		BitConverter.GetBytes((ushort)0).CopyTo(recordData,4);

		Append(recordData);

		Append(PageSetupRecord.SerializePageSetup(null));
	}

	internal void WriteChartBody(Chart chart)
	{
		// The chart layout is fixed at 0, 0, 470, 320 whatever the chart's real size.
		byte[] tmpbuf = LayoutRecord.BuildLayoutRecord(0d, 0d, 470d, 320d);
		Append(tmpbuf);

		Append(MarkerRecord.Create());
		Append(ZoomRecord.CreateZoomRecord(100u));
		Append(BoundsRecord.CreateBoundsRecord(1d, 1d));

		WriteChartFrame(chart);

		// Series are written in collection order, and their index becomes the ushort order index;
		// a null series throws in WriteSeries.
		for (int i=0; i< chart.SeriesCollection.Count; i++)
		{
			ushort uint16index = (ushort)i;
			Series serie = chart.SeriesCollection[i];
			WriteSeries(uint16index, serie, chart);
		}

		Append(ObjectRecord2.CreateObjectRecord());

		// Two identical prefix blocks are emitted back to back.
		WriteChartPrefix(chart);
		WriteChartPrefix(chart);

		// Volume stock charts take two axis groups, so the layout block is written once per group
		// with axisGroup 1 and then 2; every other chart type gets a single group.
		if (chart.ChartType == ChartType.StockVHLC || chart.ChartType == ChartType.StockVOHLC)
		{
			Append(IndexRecord.Create(2));
			WritePlotAreaLayout(chart, 1);
			WritePlotAreaLayout(chart, 2);
		}
		else
		{
			Append(IndexRecord.Create(1));
			WritePlotAreaLayout(chart, 1);
		}

		// No title block at all is written when ChartTitle is null.
		if (chart.ChartTitle != null)
			WriteChartTitle(chart);

		Append(MarkerRecord2.CreateMarkerRecord());
	}

	/// <summary>
	/// Same frame as WriteBorderAndInterior but with a null border and the default fill, so it
	/// ignores the chart's own formatting.
	/// </summary>
	internal void WriteChartFrame(Chart chart)
	{
		Append(WindowOptions.CreateRecord(false, false, true));
		Append(MarkerRecord.Create());
		Append(BorderRecord.BuildBorderBytes(null));
		Append(CellFillRecord.CreateDefault());
		Append(MarkerRecord2.CreateMarkerRecord());
	}

	internal void WriteBorderAndInterior(Border border, Interior interior)
	{
		Append(WindowOptions.CreateRecord(false, false, true));
		Append(MarkerRecord.Create());
		Append(BorderRecord.BuildBorderBytes(border));
		Append(CellFillRecord.FromInterior(interior));
		Append(MarkerRecord2.CreateMarkerRecord());
	}

	/// <summary>
	/// Window options carry the title's shadow flag, and the border and fill come from the title
	/// itself.
	/// </summary>
	internal void WriteTitleFrame(ChartTitle title)
	{
		bool shadow = title.Shadow;

		byte[] tmpbuf = WindowOptions.CreateRecord(shadow, true, true);
		Append(tmpbuf);

		Append(MarkerRecord.Create());
		Append( BorderRecord.BuildBorderBytes(title.Border) );
		Append( CellFillRecord.FromFillFormat(title.Fill) );

		Append(MarkerRecord2.CreateMarkerRecord());
	}

	/// <summary>
	/// Write Series Data
	/// </summary>
	internal void WriteSeries(ushort orderIndex, Series serie, Chart chart)
	{
		// Defaults for the four series data records: zero-filled 2-byte payloads with prefixes 1,
		// 2, 0 and 1, replaced below only when a formula is compiled.
		Range valuesRange = null;
		string seriesName = null;

		byte[] seriesNameData = new byte[2];
		byte[] categoriesName = new byte[2];
		byte[] bubbleSizesName = new byte[2];
		byte seriesNamePrefix = 0x01;
		byte valuesRangeNamePrefix = 0x02;
		byte categoriesValuesRangeNamePrefix = 0x00;
		byte bubbleSizesNamePrefix = 0x01;

		if(serie != null) 
		{
			seriesName = serie.Name;
			valuesRange = serie.Values;
		}
	
		// Covers a null series too, since valuesRange is then never assigned.
		if(valuesRange == null) 
			throw new BiffChartSaveException();

		// The point count is the longer side of the values range: rows 2..11 in a single column
		// gives max(10, 1) = 10.
		int topRowCount = valuesRange.BottomRowIndex - valuesRange.TopRowIndex + 1;
		int leftRowCount = valuesRange.RightColumnIndex - valuesRange.LeftColumnIndex + 1;

		int pointsCount = Math.Max(topRowCount, leftRowCount);
		// Keeps the count within what the later ushort casts and 16-bit indexes can hold.
		if (pointsCount > 32767)
			throw new BiffChartSaveException();

		// Bubble series repeat the point count in the third field; other types write 0 there.
		if (serie.ChartType == ChartType.Bubble || 
			serie.ChartType == ChartType.Bubble3DEffect)
			Append( DataFormatRecord.CreateDataFormatRecord((ushort)pointsCount, (ushort)pointsCount, (ushort) pointsCount) );
		else
			Append( DataFormatRecord.CreateDataFormatRecord((ushort)pointsCount, (ushort)pointsCount, 0) );

		Append(MarkerRecord.Create());

		// The values range is compiled into formula bytes using its sheet-qualified text and the
		// owning workbook.
		byte[] valuesRangeName = FormulaCompiler.CompileFormula(valuesRange.FormatWithSheetName(), chart.OwnerWorkbook);

		// Only scatter and bubble series use XValues; for every other type the categories record
		// keeps the zero payload with prefix 0.
		if (serie.ChartType == ChartType.XYScatter ||
			serie.ChartType == ChartType.XYScatterLines ||
			serie.ChartType == ChartType.XYScatterLinesNoMarkers||
			serie.ChartType == ChartType.XYScatterSmooth||
			serie.ChartType == ChartType.XYScatterSmoothNoMarkers)
			//to get Xvalues
		{
			if (serie.XValues != null)
			{
				Range xValuesRange = serie.XValues;
				categoriesName = FormulaCompiler.CompileFormula(xValuesRange.FormatWithSheetName(), chart.OwnerWorkbook);
				categoriesValuesRangeNamePrefix = 0x02;
			}		
		}
		else if (serie.ChartType == ChartType.Bubble || serie.ChartType == ChartType.Bubble3DEffect)
		{
			if (serie.XValues != null)
			{
				Range xValuesRange = serie.XValues;
				categoriesName = FormulaCompiler.CompileFormula(xValuesRange.FormatWithSheetName(), chart.OwnerWorkbook);
				categoriesValuesRangeNamePrefix = 0x02;
			}

			if (serie.BubbleSizes != null)
			{
				Range bubbleSizesRange = serie.BubbleSizes;
				bubbleSizesName = FormulaCompiler.CompileFormula(bubbleSizesRange.FormatWithSheetName(), chart.OwnerWorkbook);
				bubbleSizesNamePrefix = 0x02;
			}
		}	

		// Written with indexes 0..3 in order: name, values, categories, bubble sizes; only the
		// name record can be followed by a NameRecord.
		WriteSeriesDataRecord(0, seriesNamePrefix,
			seriesNameData, seriesName);

		//cell values
		WriteSeriesDataRecord(1, valuesRangeNamePrefix,
			valuesRangeName, null);
	    
		WriteSeriesDataRecord(2, categoriesValuesRangeNamePrefix,
			categoriesName, null);
		
		WriteSeriesDataRecord(3, bubbleSizesNamePrefix,
			bubbleSizesName, null);

		// The third series of a StockHLC chart (index 2) and the fourth of a StockVHLC chart
		// (index 3) get the fuller block with border and marker; every other series gets the plain
		// group block.
		if ( chart.ChartType == ChartType.StockHLC && orderIndex == 2 ||
			chart.ChartType == ChartType.StockVHLC && orderIndex == 3 )
			WriteSeriesMarker(orderIndex, chart, serie);
		else
			WriteChartGroupRecord(orderIndex, chart);

		// Looks the series' group kind up in _chartGroups and appends it when absent; with series
		// of types Column, Line, Column the list becomes [Column, Line] and the link indexes
		// written are 0, 1, 0.
		SlotKind groupKind = Chart.GetChartGroupKind(serie.ChartType);
		int groupIndex = _chartGroups.IndexOf(groupKind);
		if (groupIndex < 0)
		{
			groupIndex = _chartGroups.Count;
			_chartGroups.Add(groupKind);
		}
		
		Append(LinkIndexRecord.CreateLinkIndexRecord((ushort) groupIndex));

		Append(MarkerRecord2.CreateMarkerRecord());
	}

	/// <summary>
	/// Writes the window record with the given payload, then a NameRecord only for a non-null,
	/// non-empty name.
	/// </summary>
	internal void WriteSeriesDataRecord(byte index, byte prefix, byte[] data, string name)
	{
		Append(WindowRecord.BuildWindowRecord(index, prefix, data));

		if (name != null && name.Length > 0)
			Append(NameRecord.CreateNameRecord(name));
	}

	/// <summary>
	/// The chart parameter is not read; only the index reaches the output.
	/// </summary>
	internal void WriteChartGroupRecord(ushort index, Chart chart)
	{
		Append(PositionRecord.BuildPositionRecord(index));
		Append(MarkerRecord.Create());
		Append(BooleanRecord.BuildBooleanRecord());
		Append(MarkerRecord2.CreateMarkerRecord());
	}

	internal void WriteSeriesMarker(ushort index, Chart chart, Series serie)
	{
		Append(PositionRecord.BuildPositionRecord(index));
		Append(MarkerRecord.Create());
		Append(BooleanRecord.BuildBooleanRecord());
		Append(BorderRecord.BuildBorderBytes(serie.SeriesBorder));
		Append(CellFillRecord.CreateDefault());
		Append(SignedValueRecord.CreateSignedValueRecord(0));
		Append(MarkerRecord3.BuildMarkerBytes(serie.SeriesMarker, false));
		Append(MarkerRecord2.CreateMarkerRecord());
	}

	/// <summary>
	/// Per-series format block: the border, the signed value and the marker record all depend on
	/// the series and chart types.
	/// </summary>
	internal void WriteSeriesFormat(Chart chart, Series serie)
	{
		// Position fields are fixed at 0, 0, 65533.
		Append(PositionRecord.BuildPositionRecord(0, 0, 65533));
		Append(MarkerRecord.Create());
		Append(BooleanRecord.BuildBooleanRecord());

		// Scatter series keep their own border, stock charts use a Border built from a fixed line
		// style, and all others get the default from a null border.
		if (serie.ChartType == ChartType.XYScatter)
			Append(BorderRecord.BuildBorderBytes(serie.SeriesBorder));
		else if (chart.ChartType == ChartType.StockHLC ||
			chart.ChartType == ChartType.StockOHLC ||
			chart.ChartType == ChartType.StockVHLC ||
			chart.ChartType == ChartType.StockVOHLC)
			Append(BorderRecord.BuildBorderBytes(new Border((Bytescout.Spreadsheet.Constants.BorderLineStyle)(-4142))));
		else
			Append(BorderRecord.BuildBorderBytes(null));

		Append(CellFillRecord.CreateDefault());

		// Exploded pie and doughnut charts write 25 instead of 0 and then skip both the series
		// record and the marker record.
		if (chart.ChartType == ChartType.DoughnutExploded ||
			chart.ChartType == ChartType.PieExploded ||
			chart.ChartType == ChartType.PieExploded3D)
		{
			Append(SignedValueRecord.CreateSignedValueRecord(25));
		}
		else
		{
			Append(SignedValueRecord.CreateSignedValueRecord(0));

			// A series record appears only for smoothed series or Bubble3DEffect series.
			if (serie.Smooth || serie.ChartType == ChartType.Bubble3DEffect)
				Append(SeriesRecord.CreateSeriesRecord(serie));

			// Marker records are written only for the line, radar, scatter and stock chart types
			// listed; the test uses the chart's type, not the series' type.
			if (chart.ChartType == ChartType.Line ||
				chart.ChartType == ChartType.LineStacked ||
				chart.ChartType == ChartType.LineStacked100 ||
				chart.ChartType == ChartType.Radar ||
				chart.ChartType == ChartType.XYScatter ||
				chart.ChartType == ChartType.XYScatterSmoothNoMarkers ||
				chart.ChartType == ChartType.XYScatterLinesNoMarkers ||
				chart.ChartType == ChartType.StockHLC ||
				chart.ChartType == ChartType.StockOHLC ||
				chart.ChartType == ChartType.StockVHLC ||
				chart.ChartType == ChartType.StockVOHLC)
				Append(MarkerRecord3.BuildMarkerBytes(serie.SeriesMarker, true));
		}

		Append(MarkerRecord2.CreateMarkerRecord());
	}

	/// <summary>
	/// Mode record 2 followed by a flags block that always includes the format record.
	/// </summary>
	internal void WriteChartPrefix(Chart chart)
	{
		Append(ModeRecord.BuildModeRecord(2));
		WriteChartFlags(chart, true);
	}

	/// <summary>
	/// A placeholder block: no chart data is passed, and the series data record carries a zero
	/// 2-byte payload with prefix 1 and no name.
	/// </summary>
	internal void WriteChartFlags(Chart chart, bool writeFormat)
	{
		Append(ChartRecord2.SerializeChart(null, 0, 0, 0, 0, true));
		Append(MarkerRecord.Create());
		Append(ChartMarkerRecord.CreateChartMarkerRecord(2, 2, 0, 0, 0, 0));

		if (writeFormat)
			Append(FormatRecord.CreateRecord(0));

		WriteSeriesDataRecord(0, 1, new byte[2], null);

		Append(MarkerRecord2.CreateMarkerRecord());
	}

	/// <summary>
	/// The title block positions the title in units where the chart area's width maps to 4000.
	/// </summary>
	internal void WriteChartTitle(Chart chart)
	{
		int width = CellConversionHelper.MeasureTextWidth(chart.ChartTitle.Text, chart.ChartTitle.Font.Font);//in font's points;

		// Title left as a fraction of the chart width: Left 120 in a 600-wide area gives round(0.2
		// * 4000) = 800.
		int x = (int) Math.Round( chart.ChartTitle.Left/chart.ChartArea.Width * 4000);
	
		//Record Title.
		byte[] tmpbuf = ChartRecord2.SerializeChart(chart, x, 77, 611, 280, chart.ChartTitle.IsPositionManual);
		Append(tmpbuf);

		Append(MarkerRecord.Create());

		// Offset from the centred position: with width 600 and ScaledWidth 200 the centred left is
		// round(200 / 600 * 4000) = 1333, so x = 800 gives x_1 = -533.
		short x_1 = (short) (x - Math.Round((chart.ChartArea.Width - chart.ChartTitle.ScaledWidth) / 2d / chart.ChartArea.Width * 4000d));

		tmpbuf = ChartMarkerRecord.CreateChartMarkerRecord(2, 2, x_1, 0, 93, 29);
		Append(tmpbuf);

		Append(FormatRecord.CreateRecord(0));
		WriteSeriesDataRecord(0, 1, new byte[2], null);

		// The title text is stored as a NameRecord only when it is non-empty.
		if (chart.ChartTitle.Text != null &&
			chart.ChartTitle.Text.Length > 0)
			Append( NameRecord.CreateNameRecord( chart.ChartTitle.Text ));
		
		// The frame is written when border or fill differ, by their != operator, from newly
		// constructed defaults, or when a shadow is set.
		if (chart.ChartTitle.Border != new Border() ||					
			chart.ChartTitle.Fill != new FillFormat() ||
			chart.ChartTitle.Shadow)
			WriteTitleFrame(chart.ChartTitle);

		Append(ViewSettingsRecord.BuildViewSettingsBytes());

		Append(MarkerRecord2.CreateMarkerRecord());
	}

	/// <summary>
	/// Writes one axis group: its layout, its axes, the type block for the first series, and one
	/// type block for each further chart group in this axis group.
	/// </summary>
	internal void WritePlotAreaLayout(Chart chart, byte axisGroup)
	{
		// The flag is true only for the second axis group.
		Append(BoolRecord.Create(axisGroup == 2));
		Append(MarkerRecord.Create());

		Layout layout = chart.PlotArea.Layout;
		// Layout fractions are scaled by 4000 and truncated to short, so Left 0.1 gives 400.
		Append(ChartMarkerRecord.CreateChartMarkerRecord(2, 2,
			(short)(layout.Left * 4000d), (short)(layout.Top * 4000d),
			(short)(layout.Width * 4000d), (short)(layout.Height * 4000d)));

		SlotKind groupKind = Chart.GetChartGroupKind(chart.ChartType);
		// Pie and pie-of-pie groups have no axes.
		if (groupKind != SlotKind.Pie && groupKind != SlotKind.PieOfPie)
			WriteAxes(chart);

		// The first series' type block uses index 0, which matches _chartGroups[0] because that
		// series registered its group first.
		if (chart.SeriesCollection.Count > 0 && axisGroup == chart.SeriesCollection[0].GroupIndex)
			WriteSeriesTypeRecords(chart, chart.SeriesCollection[0], 0);

		if (_chartGroups.Count > 1)
		{
			// For each group after the first, only the first series in this axis group whose kind
			// matches is used; the break stops duplicate blocks for the same group.
			for (int i = 1; i < _chartGroups.Count; i++)
			{
				for (int j = 0; j < chart.SeriesCollection.Count; j++)
				{
					if (_chartGroups[i] == Chart.GetChartGroupKind(chart.SeriesCollection[j].ChartType) &&
						axisGroup == chart.SeriesCollection[j].GroupIndex)
					{
						WriteSeriesTypeByIndex(_chartGroups, (ushort)i, chart, chart.SeriesCollection[j]);
						break;
					}
				}
			}
		}

		Append(MarkerRecord2.CreateMarkerRecord());
	}

	/// <summary>
	/// Scatter and bubble charts get two value axes (0 without bands, then 1); other types get the
	/// settings block and then axis 1.
	/// </summary>
	internal void WriteAxes(Chart chart)
	{
		if (chart.ChartType == ChartType.Bubble ||
			chart.ChartType == ChartType.Bubble3DEffect ||
			chart.ChartType == ChartType.XYScatter ||
			chart.ChartType == ChartType.XYScatterLines ||
			chart.ChartType == ChartType.XYScatterLinesNoMarkers ||
			chart.ChartType == ChartType.XYScatterSmooth ||
			chart.ChartType == ChartType.XYScatterSmoothNoMarkers)
		{
			WriteAxisLines(0, null);
			WriteAxisLines(1, chart);
		}
		else
		{
			WriteSurfaceSettings(chart);
			WriteAxisLines(1, chart);
		}

		// Surface charts add a third axis and return early, skipping the empty record and the
		// plot-area border and interior.
		if (chart.ChartType == ChartType.Surface ||
			chart.ChartType == ChartType.SurfaceTopView ||
			chart.ChartType == ChartType.SurfaceTopViewWireframe ||
			chart.ChartType == ChartType.SurfaceWireframe)
		{
			WriteSurfaceAxis(2, chart);
			return;
		}

		Append(EmptyMarkerRecord.CreateEmptyRecord());
		WriteBorderAndInterior(chart.PlotArea.Border, chart.PlotArea.Interior);
	}

	/// <summary>
	/// Axis 0 settings with a fixed scale record; band records are left out for stock charts.
	/// </summary>
	internal void WriteSurfaceSettings(Chart chart)
	{
		Append(ValueRecord3.Create(0));
		Append(MarkerRecord.Create());
		Append(ScaleRecord.BuildScaleRecord(1, 1, 1));
		Append(FontSettingsRecord.CreateDefault());

		if (!(chart.ChartType == ChartType.StockHLC ||
			chart.ChartType == ChartType.StockOHLC ||
			chart.ChartType == ChartType.StockVHLC ||
			chart.ChartType == ChartType.StockVOHLC))
		{
			// Non-surface charts pass null, so WriteSurfaceBands writes only the series style
			// record.
			if (chart.ChartType == ChartType.Surface ||
				chart.ChartType == ChartType.SurfaceTopView ||
				chart.ChartType == ChartType.SurfaceTopViewWireframe ||
				chart.ChartType == ChartType.SurfaceWireframe)
				WriteSurfaceBands(chart);
			else
				WriteSurfaceBands(null);
		}

		Append(MarkerRecord2.CreateMarkerRecord());
	}

	/// <summary>
	/// Bands are written only when a chart is given and it is not a stock chart; scatter axis 0
	/// passes null to skip them.
	/// </summary>
	internal void WriteAxisLines(ushort axis, Chart chart)
	{
		Append(ValueRecord3.Create(axis));
		Append(MarkerRecord.Create());
		Append(AxisScaleRecord.SerializeAxisScale());

		if (chart != null &&
			chart.ChartType != ChartType.StockHLC &&
			chart.ChartType != ChartType.StockOHLC &&
			chart.ChartType != ChartType.StockVHLC &&
			chart.ChartType != ChartType.StockVOHLC)
			WriteSurfaceBands(chart);

		Append(MarkerRecord2.CreateMarkerRecord());
	}

	/// <summary>
	/// Third axis for surface charts, with scale fields 0, 1, 1 and no band details.
	/// </summary>
	internal void WriteSurfaceAxis(ushort axis, Chart chart)
	{
		Append(ValueRecord3.Create(axis));
		Append(MarkerRecord.Create());
		Append(ScaleRecord.BuildScaleRecord(0, 1, 1));
		WriteSurfaceBands(null);
		Append(MarkerRecord2.CreateMarkerRecord());
	}

	/// <summary>
	/// With a null chart only the series style record is written; otherwise an item and default
	/// border follow, plus a default fill for surface types.
	/// </summary>
	internal void WriteSurfaceBands(Chart chart)
	{
		Append(SeriesStyleRecord.SerializeSeriesStyle());

		if (chart != null)
		{
			Append(ItemRecord.Create(1));
			Append(BorderRecord.BuildBorderBytes(null));

			if (chart.ChartType == ChartType.Surface ||
				chart.ChartType == ChartType.SurfaceTopView ||
				chart.ChartType == ChartType.SurfaceTopViewWireframe ||
				chart.ChartType == ChartType.SurfaceWireframe)
				Append(CellFillRecord.CreateDefault());
		}
	}

	/// <summary>
	/// Type block for the first chart group, using the first ChartGroup's VaryByCategories flag.
	/// </summary>
	internal void WriteSeriesTypeRecords(Chart chart, Series serie, ushort index)
	{
		Append(LabelRecord.BuildLabelRecord(chart.ChartGroups[0].VaryByCategories, index));
		Append(MarkerRecord.Create());

		// A series type equal to the enum's zero value falls back to the chart's type.
		ChartType charttype = (serie.ChartType != 0) ? serie.ChartType : chart.ChartType;

		// The record for the group kind comes from charttype, but the Area, Column, Bar, Line and
		// Stock cases pass chart.ChartType to the record.
		switch (Chart.GetChartGroupKind(charttype))
		{
			case SlotKind.Area:
				Append(ChartTypeRecord.ToBytes(chart.ChartType));
				break;
			case SlotKind.Column:
				Append(ChartTypeRecord2.Create(chart.ChartType));
				break;
			case SlotKind.Bar:
				Append(ChartTypeRecord2.Create(chart.ChartType));
				break;
			case SlotKind.Line:
			case SlotKind.Stock:
				Append(ChartTypeRecord3.BuildChartTypeBytes(chart.ChartType));
				break;
			case SlotKind.Doughnut:
				Append(FlagsRecord.CreateFlagsRecord(50));
				break;
			case SlotKind.Pie:
				Append(FlagsRecord.CreateFlagsRecord(0));
				break;
			case SlotKind.PieOfPie:
				Append(ChartRecord.BuildChartRecord(chart));
				break;
			case SlotKind.Radar:
				// Filled radar series get a different record from the other radar types.
				if (charttype == ChartType.RadarFilled)
					Append(ProtectionFlagRecord.CreateProtectionFlagRecord());
				else
					Append(LockedRecord.CreateLockedRecord());
				break;
			case SlotKind.Scatter:
				Append(BookOptionsRecord.CreateBookOptionsRecord(false));
				break;
			case SlotKind.Bubble:
				Append(BookOptionsRecord.CreateBookOptionsRecord(true));
				break;
			case SlotKind.Surface:
				Append(ChartTypeRecord4.SerializeChartType(charttype));
				break;
		}

		Append(SpacerRecord.BuildSpacerRecord());

		// The 3D view record depends on the chart's type, not the series' type.
		if (Chart.IsThreeDimensional(chart.ChartType))
			Append(View3DRecord.BuildView3DRecord(chart, chart.ChartType));

		WritePlotArea(chart);

		// OHLC charts get two identical up/down bar blocks.
		if (chart.ChartType == ChartType.StockOHLC)
		{
			WriteUpDownBars(chart);
			WriteUpDownBars(chart);
		}

		switch (chart.ChartType)
		{
			case ChartType.PieOfPie:
			case ChartType.BarOfPie:
				Append(IdentifierRecord.BuildIdentifierRecord(2));
				Append(BorderRecord.BuildBorderBytes(null));
				break;
			case ChartType.StockHLC:
			case ChartType.StockOHLC:
				// High-low lines are written only when the first chart group has them, using that
				// group's border.
				if (chart.ChartGroups[0].HasHiLoLines)
				{
					Append(IdentifierRecord.BuildIdentifierRecord(1));
					Append(BorderRecord.BuildBorderBytes(chart.ChartGroups[0].HiLoLines.Border));
				}
				break;
		}

		// Pie-of-pie and bar-of-pie series reach this line only when the switch above has not
		// already written their identifier and border.
		if ((charttype == ChartType.BarOfPie ||
			charttype == ChartType.PieOfPie) &&
			chart.ChartType != ChartType.BarOfPie &&
			chart.ChartType != ChartType.PieOfPie) 
		{
			Append(IdentifierRecord.BuildIdentifierRecord(2));
			Append(BorderRecord.BuildBorderBytes(null));
		}

		// These chart types also get a series format block inside the type block.
		switch (chart.ChartType)
		{
			case ChartType.XYScatter:
			case ChartType.Radar:
			case ChartType.Line:
			case ChartType.LineStacked:
			case ChartType.LineStacked100:
			case ChartType.PieExploded:
			case ChartType.PieExploded3D:
			case ChartType.XYScatterSmooth:
			case ChartType.XYScatterSmoothNoMarkers:
			case ChartType.XYScatterLinesNoMarkers:
			case ChartType.DoughnutExploded:
			case ChartType.Bubble3DEffect:
			case ChartType.StockHLC:
			case ChartType.StockOHLC:
				WriteSeriesFormat(chart, serie);
				break;
		}

		Append(MarkerRecord2.CreateMarkerRecord());
	}

	/// <summary>
	/// Type block for an extra chart group at the given index; its record comes from the series'
	/// own type, and VaryByCategories is always false.
	/// </summary>
	internal void WriteSeriesTypeByIndex(RecordCollection chartGroups, ushort index, Chart chart, Series serie)
	{
		Append(LabelRecord.BuildLabelRecord(false, index));
		Append(MarkerRecord.Create());

		switch (chartGroups[index])
		{
			case SlotKind.Area:
				Append(ChartTypeRecord.ToBytes(serie.ChartType));
				break;
			case SlotKind.Column:
				Append(ChartTypeRecord2.Create(serie.ChartType));
				break;
			case SlotKind.Bar:
				Append(ChartTypeRecord2.Create(serie.ChartType));
				break;
			case SlotKind.Line:
			case SlotKind.Stock:
				Append(ChartTypeRecord3.BuildChartTypeBytes(serie.ChartType));
				break;
			case SlotKind.Doughnut:
				Append(FlagsRecord.CreateFlagsRecord(50));
				break;
			case SlotKind.Pie:
				Append(FlagsRecord.CreateFlagsRecord(0));
				break;
			case SlotKind.Radar:
				// Radar groups here always get the locked record, with no filled-radar case.
				Append(LockedRecord.CreateLockedRecord());
				break;
			case SlotKind.Scatter:
				Append(BookOptionsRecord.CreateBookOptionsRecord(false));
				break;
			case SlotKind.Bubble:
				Append(BookOptionsRecord.CreateBookOptionsRecord(true));
				break;
			case SlotKind.Surface:
				Append(ChartTypeRecord4.SerializeChartType(serie.ChartType));
				break;
		}

		Append(SpacerRecord.BuildSpacerRecord());

		// Volume stock charts add a series list, up/down bars for VOHLC, and a default-bordered
		// identifier 1 block.
		if (chart.ChartType == ChartType.StockVHLC || chart.ChartType == ChartType.StockVOHLC)
		{
			Append(SeriesListRecord.CreateSeriesListRecord(chart));

			if (chart.ChartType == ChartType.StockVOHLC)
			{
				WriteUpDownBars(chart);
				WriteUpDownBars(chart);
			}

			Append(IdentifierRecord.BuildIdentifierRecord(1));
			Append(BorderRecord.BuildBorderBytes(null));
		}

		// A 3D view record is written only for surface groups.
		if (chartGroups[index] == SlotKind.Surface)
			Append(View3DRecord.BuildView3DRecord(chart, serie.ChartType));

		switch (chart.ChartType)
		{
			case ChartType.StockVHLC:
			case ChartType.StockVOHLC:
				WriteSeriesFormat(chart, serie);
				break;
		}

		Append(MarkerRecord2.CreateMarkerRecord());
	}

	/// <summary>
	/// Plot area block with fixed position values; the flags block omits its format record for Pie
	/// and Pie3D charts.
	/// </summary>
	internal void WritePlotArea(Chart chart)
	{
		Append(ChartInfoRecord.BuildChartInfoBytes());
		Append(MarkerRecord.Create());
		Append(ChartMarkerRecord.CreateChartMarkerRecord(5, 2, 3610, 1780, 0, 0));
		WriteChartFlags(chart, chart.ChartType != ChartType.Pie && chart.ChartType != ChartType.Pie3D);
		Append(MarkerRecord2.CreateMarkerRecord());
	}

	/// <summary>
	/// Writes the cached numeric values of every series after the chart body, framed by a header
	/// giving the largest point count and the series count.
	/// </summary>
	internal void WriteSeriesData(Chart chart)
	{
		int count = chart.SeriesCollection.Count;
		// maxrow counts the longer side (row or column span) of each values range.
		uint maxrow = 0;//Number of points
		for (int j = 0; j < chart.SeriesCollection.Count; j++)
		{
			Range values = chart.SeriesCollection[j].Values;
			uint points = (uint) Math.Max(values.BottomRowIndex - values.TopRowIndex + 1, values.RightColumnIndex - values.LeftColumnIndex + 1);
			if (points > maxrow)
				maxrow = points;
		}
		// maxrow is the largest point count over all series, so series lengths 3 and 7 give 7.
		Append( VersionedRecord.BuildVersionedRecord(0, maxrow, 0, (ushort)count));
		Append( SharedStringRecord2.BuildRecord(2));
		Append( SharedStringRecord2.BuildRecord(1));

		for (int i1 = 0; i1 <= chart.SeriesCollection.Count - 1; i1++)
		{
			// Cached values come from each series' left column, one per row, or from its top row
			// when the column span is longer. Rows 5..9 are stored at point indexes 0..4 under the
			// series index i1.
			Range values = chart.SeriesCollection[i1].Values;
			// A strictly longer column span reads across the top row; a tie, such as a single
			// cell, takes the column branch.
			if (values.RightColumnIndex - values.LeftColumnIndex > values.BottomRowIndex - values.TopRowIndex)
			{
				for (int j = values.LeftColumnIndex; j <= values.RightColumnIndex; j++)
					Append( NumberRecord.CreateRecord((ushort)(j - values.LeftColumnIndex), (ushort)i1, chart.OwnerWorksheet[values.TopRowIndex, j].ValueAsDouble));
			}
			else
			for (int j = chart.SeriesCollection[i1].Values.TopRowIndex; j <= chart.SeriesCollection[i1].Values.BottomRowIndex; j++)
			{
				Append( NumberRecord.CreateRecord((ushort)(j - chart.SeriesCollection[i1].Values.TopRowIndex), (ushort)i1, chart.OwnerWorksheet[j ,chart.SeriesCollection[i1].Values.LeftColumnIndex].ValueAsDouble));
			}
		}
		Append(SharedStringRecord2.BuildRecord(3));
	}

	/// <summary>
	/// Blank header plus default border and fill; the chart parameter is not read.
	/// </summary>
	internal void WriteUpDownBars(Chart chart)
	{
		Append(HeaderRecord.CreateBlankRecord());
		Append(MarkerRecord.Create());
		Append(BorderRecord.BuildBorderBytes(null));
		Append(CellFillRecord.CreateDefault());
		Append(MarkerRecord2.CreateMarkerRecord());
	}
}
