/*
 * Serializes a Chart model to XML through a supplied XmlWriter, and every element and attribute
 * name comes from StringTable3.GetString. WriteChart is the entry point. It resolves each series'
 * DependsOnChart type to the chart's own type, splits the series collection into runs of
 * neighbouring series that share a type, and passes each run to a per-type writer. That writer
 * emits the group element, its series and references to axis ids. After the groups, WriteChart
 * writes the axis definitions (unless the chart's group kind is Area, Surface or StockOHLC) and
 * then the plot area format. Each method closes every element it opens, so output lands wherever
 * the writer is positioned when WriteChart or a helper is called.
 */
namespace Bytescout.Spreadsheet {
    using Bytescout.Spreadsheet.Charts;
    using System.Xml;
    using System.Drawing;
    using System;
    using System.Globalization;

    /// <summary>
    /// Holds one chart and one writer, set only by the constructors and shared by every method, so
    /// an instance serializes one chart into one writer position.
    /// </summary>
    internal class ChartXmlSerializer {
        /// <summary>
        /// Stays null when the one-argument constructor is used; every group writer and WriteChart
        /// dereference it.
        /// </summary>
        private Chart chart;
        /// <summary>
        /// Protected, so subclasses write through the same writer that the helpers here use.
        /// </summary>
        protected XmlWriter Writer;
        /// <summary>
        /// Leaves chart null. Only helpers that never read chart can be used on such an instance,
        /// for example WriteColor, WriteOutline, WriteAxisId, WriteDataLabels, WriteMarker,
        /// WriteSeriesIndex and WriteValues. WriteChart needs the two-argument form.
        /// </summary>
        public ChartXmlSerializer(XmlWriter writer) {
            this.Writer = writer;
        }
        public ChartXmlSerializer(Chart chart, XmlWriter writer) {
            this.chart = chart;
            this.Writer = writer;
        }
        /// <summary>
        /// Writes all chart groups first, then the axis definitions they reference, then the plot
        /// area format. Serializing also changes the model, because any series left as
        /// DependsOnChart is rewritten to the chart's type.
        /// </summary>
        public void WriteChart() {
            IntList group = new IntList();
            // groupType starts as the chart's type. It switches to the first series' own type when
            // that series has one; otherwise the first series is rewritten in place to the chart's
            // type.
            ChartType groupType = this.chart.ChartType;
            if (this.chart.SeriesCollection.Count > 0) {
                if (this.chart.SeriesCollection[0].ChartType == ChartType.DependsOnChart) this.chart.SeriesCollection[0].ChartType = this.chart.ChartType; else groupType = this.chart.SeriesCollection[0].ChartType;
            }
            // Index 0 is added even when the collection is empty, so at least one group is always
            // written; with no series, the group's type is the chart's own type.
            group.Add(0);
            // Runs split only where neighbouring types differ. Types Line, Line, Bar, Line give
            // the groups {0,1} as Line, {2} as Bar and {3} as Line, so equal types that are not
            // adjacent are written as separate groups.
            for (int i = 1; i < this.chart.SeriesCollection.Count; i++) {
                // The type is resolved before it is compared, so a DependsOnChart series joins a
                // run of the chart's own type.
                if (this.chart.SeriesCollection[i].ChartType == ChartType.DependsOnChart) this.chart.SeriesCollection[i].ChartType = this.chart.ChartType;
                ChartType seriesType = this.chart.SeriesCollection[i].ChartType;
                if (seriesType == groupType) group.Add(i); else {
                    // Flushes the finished run before starting the next one, so groups appear in
                    // series order.
                    this.WriteChartGroup(group, groupType);
                    group = new IntList();
                    group.Add(i);
                    groupType = seriesType;
                }
            }
            // Writes the last run, which the loop itself never flushes.
            if (group.Count > 0) {
                this.WriteChartGroup(group, groupType);
            }
            // The kind is taken from the chart's own type, not from any series type. The group
            // writers still emit their axis id references whether or not the definitions follow.
            ChartGroupKind kind = Chart.GetGroupKind(this.chart.ChartType);
            if (kind != ChartGroupKind.Area && kind != ChartGroupKind.Surface && kind != ChartGroupKind.StockOHLC) {
                this.WritePrimaryAxes(this.chart.PlotArea);
                this.WriteSecondaryAxes(this.chart.PlotArea);
                // The depth axis is optional; when present it is written with FirstAxis as its
                // crossing axis.
                if (this.chart.PlotArea.DepthAxis != null) this.WriteSeriesAxis(this.chart.PlotArea);
                // The secondary pair is written only when both axes exist, because each is written
                // with the other as its crossing axis.
                if (this.chart.PlotArea.SecondaryFirstAxis != null && this.chart.PlotArea.SecondarySecondAxis != null) {
                    this.WriteCategoryAxisPair(this.chart.PlotArea);
                    this.WriteValueAxisPair(this.chart.PlotArea);
                }
            }
            // The plot area format always comes last, after every group and axis.
            this.WritePlotAreaFormat(this.chart.PlotArea);
        }
        /// <summary>
        /// Emits one empty element whose single attribute holds the id in invariant culture. Group
        /// writers call this to reference axes that WriteAxisCommon defines later with the same
        /// AxisId.
        /// </summary>
        protected void WriteAxisId(uint id) {
            this.Writer.WriteStartElement(StringTable3.GetString("РԨ庑夔䰖漘伺䠜缞礠", 62598));
            this.Writer.WriteAttributeString(StringTable3.GetString("疢椤稦", 63272), id.ToString(CultureInfo.InvariantCulture));
            this.Writer.WriteEndElement();
        }
        /// <summary>
        /// Writes an outer element and an inner one, with the colour on the inner element as the
        /// hex text from StyleConverter.ToRgbHex.
        /// </summary>
        protected void WriteColor(Color color) {
            this.Writer.WriteStartElement(StringTable3.GetString("督窬種笰簲稴椶䨺簼", 57991));
            this.Writer.WriteStartElement(StringTable3.GetString("督窬種", 59402));
            this.Writer.WriteAttributeString(StringTable3.GetString("稢猤竦", 62002), StyleConverter.ToRgbHex(color));
            this.Writer.WriteEndElement();
            this.Writer.WriteEndElement();
        }
        /// <summary>
        /// Writes the width (if any), then the colour and a line-style child, all inside one
        /// outline element. The style is the enum member name passed through
        /// StyleConverter.ToCamelCase.
        /// </summary>
        protected void WriteOutline(Outline outline) {
            this.Writer.WriteStartElement(StringTable3.GetString("疪礬礮缰稲稴匶簸缺缼", 61023));
            // The width is written only when positive. It is scaled by 12700 and rounded, so 0.25
            // gives 3175; a zero or negative width leaves the attribute out.
            if (outline.Width > 0) {
                int width = (int)Math.Round(outline.Width * 12700);
                this.Writer.WriteAttributeString(StringTable3.GetString("簢䠤攦怨一", 57455), width.ToString());
            }
            this.WriteColor(outline.Color);
            this.Writer.WriteStartElement(StringTable3.GetString("稧義簫椭翯缱礳节训缷", 61849));
            this.Writer.WriteAttributeString(StringTable3.GetString("", 58541), StyleConverter.ToCamelCase(outline.LineStyle.ToString()));
            this.Writer.WriteEndElement();
            this.Writer.WriteEndElement();
        }
        /// <summary>
        /// FirstAxis is written as a category or value axis, with SecondAxis as its crossing axis.
        /// A null FirstAxis, or any other axis type, fails both is tests and throws
        /// NotSupportedException.
        /// </summary>
        protected void WritePrimaryAxes(PlotArea plotArea) {
            if (plotArea.FirstAxis is CategoryAxis) {
                this.WriteCategoryAxis(plotArea.FirstAxis as CategoryAxis, plotArea.SecondAxis);
                return;
            }
            if (plotArea.FirstAxis is ValueAxis) {
                this.WriteValueAxis(plotArea.FirstAxis as ValueAxis, plotArea.SecondAxis);
                return;
            }
            throw new NotSupportedException();
        }
        /// <summary>
        /// Mirrors WritePrimaryAxes with the roles swapped, so each of the two axes names the other
        /// as its crossing axis; it throws the same way for a null or unsupported axis.
        /// </summary>
        protected void WriteSecondaryAxes(PlotArea plotArea) {
            if (plotArea.SecondAxis is CategoryAxis) {
                this.WriteCategoryAxis(plotArea.SecondAxis as CategoryAxis, plotArea.FirstAxis);
                return;
            }
            if (plotArea.SecondAxis is ValueAxis) {
                this.WriteValueAxis(plotArea.SecondAxis as ValueAxis, plotArea.FirstAxis);
                return;
            }
            throw new NotSupportedException();
        }
        /// <summary>
        /// Only a SeriesAxis depth axis is accepted; anything else throws NotSupportedException.
        /// </summary>
        protected void WriteSeriesAxis(PlotArea plotArea) {
            if (plotArea.DepthAxis is SeriesAxis) {
                this.WriteSeriesAxisElement(plotArea.DepthAxis as SeriesAxis, plotArea.FirstAxis);
                return;
            }
            throw new NotSupportedException();
        }
        /// <summary>
        /// Same dispatch for the secondary pair: SecondaryFirstAxis crosses SecondarySecondAxis
        /// here, and the reverse happens in WriteValueAxisPair, whichever concrete type each axis
        /// has.
        /// </summary>
        protected void WriteCategoryAxisPair(PlotArea plotArea) {
            if (plotArea.SecondaryFirstAxis is CategoryAxis) {
                this.WriteCategoryAxis(plotArea.SecondaryFirstAxis as CategoryAxis, plotArea.SecondarySecondAxis);
                return;
            }
            if (plotArea.SecondaryFirstAxis is ValueAxis) {
                this.WriteValueAxis(plotArea.SecondaryFirstAxis as ValueAxis, plotArea.SecondarySecondAxis);
                return;
            }
            throw new NotSupportedException();
        }
        protected void WriteValueAxisPair(PlotArea plotArea) {
            if (plotArea.SecondarySecondAxis is CategoryAxis) {
                this.WriteCategoryAxis(plotArea.SecondarySecondAxis as CategoryAxis, plotArea.SecondaryFirstAxis);
                return;
            }
            if (plotArea.SecondarySecondAxis is ValueAxis) {
                this.WriteValueAxis(plotArea.SecondarySecondAxis as ValueAxis, plotArea.SecondaryFirstAxis);
                return;
            }
            throw new NotSupportedException();
        }
        /// <summary>
        /// Writes six flag elements in a fixed order, each holding one Show property as converted
        /// by StyleConverter.BoolToXmlFlag.
        /// </summary>
        protected void WriteDataLabels(DataLabels labels) {
            this.Writer.WriteStartElement(StringTable3.GetString("笼翾柀း簂簄缆伈䠊简簌礎䰐簒演猖縘缚䴜缞章缢缤符縨縪礬䀮翰", 62965));
            this.Writer.WriteAttributeString(StringTable3.GetString("簦縨縪", 59636), StyleConverter.BoolToXmlFlag(labels.ShowLegendKey));
            this.Writer.WriteEndElement();
            this.Writer.WriteStartElement(StringTable3.GetString("漦匨縪筬䤮簰竲簴", 62662));
            this.Writer.WriteAttributeString(StringTable3.GetString("", 59636), StyleConverter.BoolToXmlFlag(labels.ShowValue));
            this.Writer.WriteEndElement();
            this.Writer.WriteStartElement(StringTable3.GetString("笺甼簾簀筂缄羆紈头", 58531));
            this.Writer.WriteAttributeString(StringTable3.GetString("", 59636), StyleConverter.BoolToXmlFlag(labels.ShowCategoryName));
            this.Writer.WriteEndElement();
            this.Writer.WriteStartElement(StringTable3.GetString("筨簪匬筮漰漲能", 59747));
            this.Writer.WriteAttributeString(StringTable3.GetString("", 59636), StyleConverter.BoolToXmlFlag(labels.ShowSeriesName));
            this.Writer.WriteEndElement();
            this.Writer.WriteStartElement(StringTable3.GetString("简簌礎簜寀漰竐翤掖", 61087));
            this.Writer.WriteAttributeString(StringTable3.GetString("", 59636), StyleConverter.BoolToXmlFlag(labels.ShowPercent));
            this.Writer.WriteEndElement();
            this.Writer.WriteStartElement(StringTable3.GetString("簄缆怈䰊竌升", 61495));
            this.Writer.WriteAttributeString(StringTable3.GetString("", 59636), StyleConverter.BoolToXmlFlag(labels.ShowBubbleSize));
            this.Writer.WriteEndElement();
            // The seventh element is emitted only when ShowLeaderLines is true, so whenever it is
            // present it carries the true flag.
            if (!labels.ShowLeaderLines) {
                return;
            }
            this.Writer.WriteStartElement(StringTable3.GetString("简簌礎漼䴾簼筒簆縞纀一䬂稄稆伈䬊簌縎缐", 63027));
            this.Writer.WriteAttributeString(StringTable3.GetString("", 59636), StyleConverter.BoolToXmlFlag(labels.ShowLeaderLines));
            this.Writer.WriteEndElement();
        }
        /// <summary>
        /// Writes index and order as two sibling elements. Most series writers pass the collection
        /// index for both. WriteLineSeries passes the position within the group as index and the
        /// collection index as order, so the first series of group {3,4} gets index 0 and order 3.
        /// </summary>
        protected void WriteSeriesIndex(int index, int order) {
            this.Writer.WriteStartElement(StringTable3.GetString("缮休繤缆筨縪竬翮", 63237));
            this.Writer.WriteAttributeString(StringTable3.GetString("", 60010), index.ToString(CultureInfo.InvariantCulture));
            this.Writer.WriteEndElement();
            this.Writer.WriteStartElement(StringTable3.GetString("竆䠈䴊缌税縐", 58902));
            this.Writer.WriteAttributeString(StringTable3.GetString("", 60010), order.ToString(CultureInfo.InvariantCulture));
            this.Writer.WriteEndElement();
        }
        /// <summary>
        /// A null or empty name writes nothing at all, not even an empty element.
        /// </summary>
        protected void WriteSeriesName(string name) {
            if (name == null || name.Length == 0) {
                return;
            }
            this.Writer.WriteStartElement(StringTable3.GetString("簂簄缆伈䠊简簌礎簜", 59825));
            this.Writer.WriteStartElement(StringTable3.GetString("筂缄羆紈头", 59536));
            this.Writer.WriteString(name);
            this.Writer.WriteEndElement();
            this.Writer.WriteEndElement();
        }
        /// <summary>
        /// Writes the range reference text from StyleConverter.FormatSheetRange, followed by a
        /// cached copy of the cell values. Callers open their own element around it to say which
        /// role the range plays.
        /// </summary>
        protected void WriteValues(Bytescout.Spreadsheet.Range range) {
            this.Writer.WriteStartElement(StringTable3.GetString("缦縎簸䬺筼笾簀縂缄䨆缈簌簎䜐䴒一", 63109));
            this.Writer.WriteStartElement(StringTable3.GetString("繠糢点䬨縪", 59372));
            this.Writer.WriteString(StyleConverter.FormatSheetRange(range));
            this.Writer.WriteEndElement();
            this.WriteNumberCache(range);
            this.Writer.WriteEndElement();
        }
        /// <summary>
        /// Writes a fixed format-code child, a count of Max(rows, columns), and then one point per
        /// cell along the longer side of the range.
        /// </summary>
        private void WriteNumberCache(Bytescout.Spreadsheet.Range range) {
            this.Writer.WriteStartElement(StringTable3.GetString("简羍簏䰐簒演䰖优", 58155));
            // The format-code child carries fixed text and does not depend on the cells' own
            // number formats.
            this.Writer.WriteStartElement(StringTable3.GetString("䰦羬笮估䠲漴", 63491));
            this.Writer.WriteString(StringTable3.GetString("䰦羬笮", 60411));
            this.Writer.WriteEndElement();
            // Counts are inclusive: rows 2 to 5 give 4, and a single cell gives 1 row and 1
            // column.
            int rows = range.BottomRowIndex - range.TopRowIndex + 1;
            int columns = range.RightColumnIndex - range.LeftColumnIndex + 1;
            this.Writer.WriteStartElement(StringTable3.GetString("䰦笰䰴筶漸", 57653));
            // For a 4x1 range the count is 4; for a 2x5 range it is 5.
            this.Writer.WriteAttributeString(StringTable3.GetString("竆䠈笾䰼羾翀翂", 58881), Math.Max(rows, columns).ToString(CultureInfo.InvariantCulture));
            this.Writer.WriteEndElement();
            // A taller range reads only its left column, so a 4x2 range yields points 0 to 3 from
            // that column and ignores the second one. Values use the invariant culture, so 1.5 is
            // never written as 1,5.
            if (rows > columns) {
                for (int row = range.TopRowIndex; row <= range.BottomRowIndex; row++) this.WritePoint(row - range.TopRowIndex, range.ParentWorksheet[row, range.LeftColumnIndex].ValueAsDouble.ToString(CultureInfo.InvariantCulture));
            } else if (rows < columns) {
                for (int column = range.LeftColumnIndex; column <= range.RightColumnIndex; column++) this.WritePoint(column - range.LeftColumnIndex, range.ParentWorksheet[range.TopRowIndex, column].ValueAsDouble.ToString(CultureInfo.InvariantCulture));
            } else {
                this.WritePoint(0, range.ParentWorksheet[range.TopRowIndex, range.LeftColumnIndex].ValueAsDouble.ToString(CultureInfo.InvariantCulture));
            }
            this.Writer.WriteEndElement();
        }
        /// <summary>
        /// The index goes in an attribute and the already-formatted value text in a child element.
        /// </summary>
        private void WritePoint(int index, string value) {
            this.Writer.WriteStartElement(StringTable3.GetString("砲簂缮䪈䘊笜一翎", 57784));
            this.Writer.WriteAttributeString(StringTable3.GetString("砲簂一缦", 62987), index.ToString(CultureInfo.InvariantCulture));
            this.Writer.WriteStartElement(StringTable3.GetString("砲簂糲笴䜶甸紺䀼", 59943));
            this.Writer.WriteString(value);
            this.Writer.WriteEndElement();
            this.Writer.WriteEndElement();
        }
        /// <summary>
        /// Writes the common axis children first, then four category-only settings. crossAxis must
        /// not be null, because WriteAxisCommon reads its AxisId.
        /// </summary>
        private void WriteCategoryAxis(CategoryAxis axis, ChartAxis crossAxis) {
            this.Writer.WriteStartElement(StringTable3.GetString("搼䶾簀䨂纄䬆翈", 60139));
            this.WriteAxisCommon(axis, crossAxis);
            this.Writer.WriteStartElement(StringTable3.GetString("筨竪第笮羰䨲䬴简䰶䴸缺", 58180));
            // The automatic-category flag, label alignment, label offset in invariant culture, and
            // flat-text flag follow in that order.
            this.Writer.WriteAttributeString(StringTable3.GetString("缨缪", 60136), StyleConverter.BoolToXmlFlag(axis.AutomaticCategory));
            this.Writer.WriteEndElement();
            this.Writer.WriteStartElement(StringTable3.GetString("䄦縨绪竬簮䬰缲", 58618));
            this.Writer.WriteAttributeString(StringTable3.GetString("", 60136), StyleConverter.LabelAlignmentToString(axis.LabelAlignment));
            this.Writer.WriteEndElement();
            this.Writer.WriteStartElement(StringTable3.GetString("䨦简羪简簬简缮砰簲", 63732));
            this.Writer.WriteAttributeString(StringTable3.GetString("", 60136), axis.LabelOffset.ToString(CultureInfo.InvariantCulture));
            this.Writer.WriteEndElement();
            this.Writer.WriteStartElement(StringTable3.GetString("䜦缨笪宬缮䀰一笴簶筸", 63586));
            this.Writer.WriteAttributeString(StringTable3.GetString("", 60136), StyleConverter.BoolToXmlFlag(axis.ShowLabelAsFlatText));
            this.Writer.WriteEndElement();
            this.Writer.WriteEndElement();
        }
        /// <summary>
        /// After the common children, writes a crosses-between setting and up to two unit elements.
        /// </summary>
        private void WriteValueAxis(ValueAxis axis, ChartAxis crossAxis) {
            this.Writer.WriteStartElement(StringTable3.GetString("䤦䴨䤪第一伮翰簲缴縶䠸缺缼三", 62966));
            this.WriteAxisCommon(axis, crossAxis);
            this.Writer.WriteStartElement(StringTable3.GetString("崦缨缪筬簮羰䠲破簶䰸簺笼䀾", 57385));
            // CrossesBetweenCategories selects one of two fixed values for the same attribute.
            if (axis.CrossesBetweenCategories) this.Writer.WriteAttributeString(StringTable3.GetString("缈缪翬簮纰羲", 58744), StringTable3.GetString("簎䰐竒", 58559)); else this.Writer.WriteAttributeString(StringTable3.GetString("缈缪翬簮纰羲", 58744), StringTable3.GetString("䠎缐簒", 61789));
            this.Writer.WriteEndElement();
            // Units below 1 are not written. A MajorUnit of 0.5 or 0 leaves the element out, while
            // 2 writes "2" in invariant culture; MinorUnit follows the same rule.
            if (axis.MajorUnit >= 1) {
                this.Writer.WriteStartElement(StringTable3.GetString("簢簄䬦䴨䤪纬缮", 61400));
                this.Writer.WriteAttributeString(StringTable3.GetString("缈缪翬簮纰羲", 58744), axis.MajorUnit.ToString(CultureInfo.InvariantCulture));
                this.Writer.WriteEndElement();
            }
            if (axis.MinorUnit >= 1) {
                this.Writer.WriteStartElement(StringTable3.GetString("筨䴪䤬纮缰砲", 58283));
                this.Writer.WriteAttributeString(StringTable3.GetString("缈缪翬簮纰羲", 58744), axis.MinorUnit.ToString(CultureInfo.InvariantCulture));
                this.Writer.WriteEndElement();
            }
            this.Writer.WriteEndElement();
        }
        /// <summary>
        /// Series axes carry only the common children.
        /// </summary>
        private void WriteSeriesAxisElement(SeriesAxis axis, ChartAxis crossAxis) {
            this.Writer.WriteStartElement(StringTable3.GetString("椦縨簪䰬羮匰簲簴笶䨸簺䰼", 58923));
            this.WriteAxisCommon(axis, crossAxis);
            this.Writer.WriteEndElement();
        }
        /// <summary>
        /// Writes the children shared by every axis kind, in this order: own id, orientation nested
        /// one level deep, the DoNotDraw flag, position, optional gridline markers, optional title,
        /// optional number format, major and minor tick marks, tick label position, crossing axis
        /// id, and finally the crossing rule.
        /// </summary>
        private void WriteAxisCommon(ChartAxis axis, ChartAxis crossAxis) {
            this.Writer.WriteStartElement(StringTable3.GetString("䜦簨缪簬簮䰰䀲䀴缶䀸䀺紼䬾", 60392));
            this.Writer.WriteAttributeString(StringTable3.GetString("缈缪翬簮纰羲", 61443), axis.AxisId.ToString(CultureInfo.InvariantCulture));
            this.Writer.WriteEndElement();
            this.Writer.WriteStartElement(StringTable3.GetString("䜦䨨縪筬簮䈰䈲䌴簶䘸笺䬼簾䄂缄碆䘈竊竌一一炎", 61315));
            this.Writer.WriteStartElement(StringTable3.GetString("䨦筨簪簬筮䬰縲䌴羶笸䜺缼笾䀀缈碄竆匈", 60910));
            // Orientation is the enum member name passed through StyleConverter.ToCamelCase,
            // wrapped in an extra parent element.
            this.Writer.WriteAttributeString(StringTable3.GetString("缈缪翬簮纰羲", 61443), StyleConverter.ToCamelCase(axis.Orientation.ToString()));
            this.Writer.WriteEndElement();
            this.Writer.WriteEndElement();
            this.Writer.WriteStartElement(StringTable3.GetString("䘦筨簪砬䨮䌰缲濴䬶缸竺䀼簾䔀縂羄一", 59311));
            // DoNotDraw is written as a flag on every axis, true or false.
            this.Writer.WriteAttributeString(StringTable3.GetString("缈缪翬簮纰羲", 61443), StyleConverter.BoolToXmlFlag(axis.DoNotDraw));
            this.Writer.WriteEndElement();
            this.Writer.WriteStartElement(StringTable3.GetString("䜦䨨縪筬簮䈰䈲䄴䈶碸䈺缼䬾簀怂一一簆碈䨊簌", 59114));
            this.Writer.WriteAttributeString(StringTable3.GetString("缈缪翬簮纰羲", 61443), StyleConverter.AxisPositionToString(axis.Position));
            this.Writer.WriteEndElement();
            // Gridlines are empty marker elements, written only when enabled, with no formatting
            // attached.
            if (axis.ShowMajorGridLines) {
                this.Writer.WriteStartElement(StringTable3.GetString("䨦筨簪簬筮䬰縲댴簶碸簺一紼簾复縀怂", 60862));
                this.Writer.WriteEndElement();
            }
            if (axis.ShowMinorGridLines) {
                this.Writer.WriteStartElement(StringTable3.GetString("䨦筨簪簬筮䬰縲듴簶碸簺䈼簾复緀縂", 62733));
                this.Writer.WriteEndElement();
            }
            // The title is delegated to TitleSectionWriter and needs both HasTitle and a non-null
            // AxisTitle.
            if (axis.HasTitle && axis.AxisTitle != null) {
                TitleSectionWriter.WriteTitleSection(this.Writer, axis.AxisTitle);
            }
            // A null or empty NumberFormat writes nothing. Otherwise the format string is written
            // unchanged, along with a second attribute holding a fixed value.
            if (axis.TickLabels.NumberFormat != null && axis.TickLabels.NumberFormat != string.Empty) {
                this.Writer.WriteStartElement(StringTable3.GetString("䨦笰簲簴笶缸䜺簼簾滀一簂簄縆缈", 61394));
                this.Writer.WriteAttributeString(StringTable3.GetString("簀羂簄簆笈签笊", 58909), axis.TickLabels.NumberFormat);
                this.Writer.WriteAttributeString(StringTable3.GetString("縦缨羪缬", 61582), StringTable3.GetString("筂䰄簆", 62718));
                this.Writer.WriteEndElement();
            }
            this.Writer.WriteStartElement(StringTable3.GetString("䜦䨨笪宬缮䰰䨲䬴簶碸縺", 62723));
            this.Writer.WriteAttributeString(StringTable3.GetString("缈缪翬簮纰羲", 61443), StyleConverter.TickMarkToString(axis.MajorTickMark));
            this.Writer.WriteEndElement();
            this.Writer.WriteStartElement(StringTable3.GetString("䀦䌨缪碬一䴮䴰縲碴筶砸簺翼", 62789));
            this.Writer.WriteAttributeString(StringTable3.GetString("缈缪翬簮纰羲", 61443), StyleConverter.TickMarkToString(axis.MinorTickMark));
            this.Writer.WriteEndElement();
            this.Writer.WriteStartElement(StringTable3.GetString("䜦簨缪簬簮䰰䀲䀴碶竸笺䰼䄾簀䄂缐習", 62341));
            this.Writer.WriteAttributeString(StringTable3.GetString("缈缪翬簮纰羲", 61443), StyleConverter.ToCamelCase(axis.TickLabelPosition.ToString()));
            this.Writer.WriteEndElement();
            this.Writer.WriteStartElement(StringTable3.GetString("䜦簨缪簬簮䰰䀲筴䈶竸䌺削簀䨂簄糆缈", 62746));

            // Reads crossAxis.AxisId, so crossAxis must not be null; this id ties the axis to its
            // partner.
            this.Writer.WriteAttributeString(StringTable3.GetString("缈缪翬簮纰羲", 61443), crossAxis.AxisId.ToString(CultureInfo.InvariantCulture));
            this.Writer.WriteEndElement();
            // ExactValue writes CrossingValue in invariant culture and returns. Every other
            // CrossingPoint writes its enum name through ToCamelCase instead, so exactly one of
            // the two elements appears.
            if (axis.CrossingPoint == AxisCrossingPoint.ExactValue) {
                this.Writer.WriteStartElement(StringTable3.GetString("簢缮笪簬笮簰翲簴一䥶", 58201));
                this.Writer.WriteAttributeString(StringTable3.GetString("缈缪翬簮纰羲", 61443), axis.CrossingValue.ToString(CultureInfo.InvariantCulture));
                this.Writer.WriteEndElement();
                return;
            }
            this.Writer.WriteStartElement(StringTable3.GetString("簢缮笪簬笮䨰一䜴筶砸簺炼簾笀", 58171));
            this.Writer.WriteAttributeString(StringTable3.GetString("缈缪翬簮纰羲", 61443), StyleConverter.ToCamelCase(axis.CrossingPoint.ToString()));
            this.Writer.WriteEndElement();
        }
        /// <summary>
        /// The style is always written; the size is written only when the style is not None, so a
        /// None marker carries no size.
        /// </summary>
        protected void WriteMarker(Marker marker) {
            this.Writer.WriteStartElement(StringTable3.GetString("䄦简簍一䤮簰笲", 58409));
            this.Writer.WriteStartElement(StringTable3.GetString("䨦缮笪宬缮細簲笴䜶躸", 59707));
            this.Writer.WriteAttributeString(StringTable3.GetString("", 58811), StyleConverter.ToCamelCase(marker.Style.ToString()));
            this.Writer.WriteEndElement();
            if (marker.Style != MarkerStyle.None) {
                this.Writer.WriteStartElement(StringTable3.GetString("簢缮簤筦顨簪簬或簰", 62608));
                this.Writer.WriteAttributeString(StringTable3.GetString("", 58811), marker.Size.ToString(CultureInfo.InvariantCulture));
                this.Writer.WriteEndElement();
            }
            this.Writer.WriteEndElement();
        }
        /// <summary>
        /// Writes a fixed three-level nest: the middle element carries a constant attribute value
        /// and the innermost element is empty. It reads no state; bubble series and stock line
        /// series call it right after the series name.
        /// </summary>
        protected void WriteInvertNegativeOff() {
            this.Writer.WriteStartElement(StringTable3.GetString("簌躎祐簒$簠簢笤䬦䨨䬪䀬缮笰", 58525));
            this.Writer.WriteStartElement(StringTable3.GetString("䜦䴨䤪竬笮䬰簲", 59505));
            this.Writer.WriteAttributeString(StringTable3.GetString("", 60369), StringTable3.GetString("簎簐䰒簔簖簘簚", 58195));
            this.Writer.WriteStartElement(StringTable3.GetString("簄簆䌈䌊䀌簎", 58060));
            this.Writer.WriteEndElement();
            this.Writer.WriteEndElement();
            this.Writer.WriteEndElement();
        }
        /// <summary>
        /// Wraps an optional fill colour and a border element inside one outer element.
        /// </summary>
        protected void WritePlotAreaFormat(PlotArea plotArea) {
            this.Writer.WriteStartElement(StringTable3.GetString("笼傾砀层――イ万刈勊倌", 60921));
            // The fill colour is written only for a Solid interior pattern; any other pattern
            // leaves the fill out entirely.
            if (plotArea.Interior.Pattern == Bytescout.Spreadsheet.Constants.PatternStyle.Solid) {
                this.WriteColor(plotArea.Interior.Color);
            }
            this.Writer.WriteStartElement(StringTable3.GetString("笼翾簀笂縄紆一", 59350));
            // The border width comes from one of four fixed strings chosen by BorderWeight; any
            // other weight leaves the attribute off.
            switch (plotArea.Border.Weight) {
                case Bytescout.Spreadsheet.Constants.BorderWeight.Medium:
                    this.Writer.WriteAttributeString(StringTable3.GetString("簆缈䐊簌", 62939), StringTable3.GetString("簎䰐竒純䘖縘簚", 63328));
                    break;
                case Bytescout.Spreadsheet.Constants.BorderWeight.Thick:
                    this.Writer.WriteAttributeString(StringTable3.GetString("簆缈䐊簌", 62939), StringTable3.GetString("簎䰐竒純簖簘䐚簜", 63347));
                    break;
                case Bytescout.Spreadsheet.Constants.BorderWeight.Thin:
                    this.Writer.WriteAttributeString(StringTable3.GetString("簆缈䐊簌", 62939), StringTable3.GetString("簎䰐紒純簖簘簚䰜", 61204));
                    break;
                case Bytescout.Spreadsheet.Constants.BorderWeight.Hairline:
                    this.Writer.WriteAttributeString(StringTable3.GetString("簆缈䐊簌", 62939), StringTable3.GetString("簎䰐紒一簆碈䨊簌", 61241));
                    break;
                default:
                    break;
            }
            // LineStyleNone writes an empty element in place of colour and dash. Any other style
            // writes the border colour and a dash element.
            if (plotArea.Border.LineStyle == Bytescout.Spreadsheet.Constants.BorderLineStyle.LineStyleNone) {
                this.Writer.WriteStartElement(StringTable3.GetString("簜縈簀笂縄紆一", 62717));
                this.Writer.WriteEndElement();
            } else {
                this.WriteColor(plotArea.Border.Color);
                this.Writer.WriteStartElement(StringTable3.GetString("簜簆縈䀌縎簜筂羄纆", 61766));
                // Only Dot, Dash, DashDot, DashDotDot and Continuous set the dash attribute; any
                // other style leaves the dash element bare.
                switch (plotArea.Border.LineStyle) {
                case Bytescout.Spreadsheet.Constants.BorderLineStyle.Dot:
                    this.Writer.WriteAttributeString(StringTable3.GetString("筚簎䰐簒", 62756), StringTable3.GetString("簆缈缊笌", 60333));
                    break;
                case Bytescout.Spreadsheet.Constants.BorderLineStyle.Dash:
                    this.Writer.WriteAttributeString(StringTable3.GetString("筚簎䰐簒", 62756), StringTable3.GetString("簆碈䨊簌简簌礎", 59840));
                    break;
                case Bytescout.Spreadsheet.Constants.BorderLineStyle.DashDot:
                    this.Writer.WriteAttributeString(StringTable3.GetString("筚簎䰐簒", 62756), StringTable3.GetString("缬羮䗰簒簔", 62099));
                    break;
                case Bytescout.Spreadsheet.Constants.BorderLineStyle.DashDotDot:
                    this.Writer.WriteAttributeString(StringTable3.GetString("筚簎䰐簒", 62756), StringTable3.GetString("羨簺体頼", 63327));
                    break;
                case Bytescout.Spreadsheet.Constants.BorderLineStyle.Continuous:
                    this.Writer.WriteAttributeString(StringTable3.GetString("筚簎䰐簒", 62756), StringTable3.GetString("筂䰄细碈䨊簌一", 59340));
                    break;
                default:
                    break;
                }
                this.Writer.WriteEndElement();
            }
            // Closes the border element and then the outer element. Both branches above close
            // their own children, so this pair stays balanced.
            this.Writer.WriteEndElement();
            this.Writer.WriteEndElement();
        }
        /// <summary>
        /// Uses the series' ChartFormat line when format.Line is set: the width is 12700 times
        /// Line.Weight, truncated toward zero (1.5 gives 19050, 0.33 gives 4191). Otherwise the
        /// width is a fixed string chosen by border weight.
        /// </summary>
        protected void WriteLineFormat(Bytescout.Spreadsheet.Border border, ChartFormat format) {
            this.Writer.WriteStartElement(StringTable3.GetString("笼䐾绀縂竄簆須", 58096));
            this.Writer.WriteStartElement(StringTable3.GetString("簜络䄮䔰簒简", 57356));
            if (format.Line != null) {
                int width = (int)(12700 * format.Line.Weight);
                this.Writer.WriteAttributeString(StringTable3.GetString("簆缈一䌊簌", 61128), width.ToString());
            } else {
                switch (border.Weight) {
                case Bytescout.Spreadsheet.Constants.BorderWeight.Medium:
                    this.Writer.WriteAttributeString(StringTable3.GetString("簆缈一䌊簌", 61128), StringTable3.GetString("簎䰐竒純簖簘䨚簜", 58950));
                    break;
                case Bytescout.Spreadsheet.Constants.BorderWeight.Thick:
                    this.Writer.WriteAttributeString(StringTable3.GetString("簆缈一䌊簌", 61128), StringTable3.GetString("簎䰐竒純簖簘簚䀜", 57573));
                    break;
                case Bytescout.Spreadsheet.Constants.BorderWeight.Thin:
                    this.Writer.WriteAttributeString(StringTable3.GetString("簆缈一䌊簌", 61128), StringTable3.GetString("簎䰐简簛級簝一簏", 61249));
                    break;
                case Bytescout.Spreadsheet.Constants.BorderWeight.Hairline:
                    this.Writer.WriteAttributeString(StringTable3.GetString("簆缈一䌊簌", 61128), StringTable3.GetString("", 57952));
                    break;
                default:
                    break;
                }
            }
            // Whether the line is none or dashed, and the dash value, always come from the
            // border's LineStyle, even when format.Line supplies the width and colour.
            if (border.LineStyle == Bytescout.Spreadsheet.Constants.BorderLineStyle.LineStyleNone) {
                this.Writer.WriteStartElement(StringTable3.GetString("簜络䔮䈰竒簔", 59137));
                this.Writer.WriteEndElement();
            } else {
                // The colour follows the same preference as the width: Line.ForeColor when
                // format.Line exists, otherwise the border colour.
                if (format.Line != null) this.WriteColor(format.Line.ForeColor); else this.WriteColor(border.Color);
                this.Writer.WriteStartElement(StringTable3.GetString("簜简䔮缰䀲簴", 59878));
                switch (border.LineStyle) {
                case Bytescout.Spreadsheet.Constants.BorderLineStyle.Dot:
                    this.Writer.WriteAttributeString(StringTable3.GetString("筂䰄䔆簈締紒簖簘", 57775), StringTable3.GetString("简簌礎渐笚笼", 61498));
                    break;
                case Bytescout.Spreadsheet.Constants.BorderLineStyle.Dash:
                    this.Writer.WriteAttributeString(StringTable3.GetString("筂䰄䔆簈締紒簖簘", 57775), StringTable3.GetString("穒竔笖簘詚簜", 58781));
                    break;
                case Bytescout.Spreadsheet.Constants.BorderLineStyle.DashDot:
                    this.Writer.WriteAttributeString(StringTable3.GetString("筂䰄䔆簈締紒簖簘", 57775), StringTable3.GetString("筂䰄䔆簈ݰ簬簮簰簲", 58569));
                    break;
                case Bytescout.Spreadsheet.Constants.BorderLineStyle.DashDotDot:
                    this.Writer.WriteAttributeString(StringTable3.GetString("筂䰄䔆簈締紒簖簘", 57775), StringTable3.GetString("簆縈䀌縎簜筂䰄纆", 61234));
                    break;
                case Bytescout.Spreadsheet.Constants.BorderLineStyle.Continuous:
                    this.Writer.WriteAttributeString(StringTable3.GetString("筂䰄䔆簈締紒簖簘", 57775), StringTable3.GetString("簆碈䨊簌一笴羶", 57531));
                    break;
                default:
                    break;
                }
                this.Writer.WriteEndElement();
            }
            this.Writer.WriteEndElement();
            this.Writer.WriteEndElement();
        }
        /// <summary>
        /// Every caller passes true, and only when ChartGroups[0].VaryByCategories is set, so the
        /// element is otherwise omitted.
        /// </summary>
        protected void WriteVaryColors(bool vary) {
            this.Writer.WriteStartElement(StringTable3.GetString("緾簀广竆䨈躊", 59955));
            this.Writer.WriteAttributeString(StringTable3.GetString("䠈䄊簌躎簐ꤒ憔", 63212), StyleConverter.BoolToXmlFlag(vary));
            this.Writer.WriteEndElement();
        }
        /// <summary>
        /// Sends a run of series to the writer for its family; all types in one case block share
        /// one writer. Several writers then pick their variant from the chart's own ChartType
        /// rather than from groupType. Any type not listed writes nothing for the group.
        /// </summary>
        private void WriteChartGroup(IntList group, ChartType groupType) {
            switch (groupType) {
            case ChartType.Line:
            case ChartType.LineStacked:
            case ChartType.LineStacked100:
            case ChartType.LineMarkers:
            case ChartType.LineMarkersStacked:
            case ChartType.LineMarkersStacked100:
            case ChartType.Line3D:
                this.WriteLineChart(group);
                break;
            case ChartType.Pie:
            case ChartType.PieExploded:
            case ChartType.PieExploded3D:
            case ChartType.Pie3D:
                this.WritePieChart(group);
                break;
            case ChartType.PieOfPie:
            case ChartType.BarOfPie:
                this.WriteOfPieChart(group);
                break;
            case ChartType.Doughnut:
            case ChartType.DoughnutExploded:
                this.WriteDoughnutChart(group);
                break;
            case ChartType.Area:
            case ChartType.AreaStacked:
            case ChartType.AreaStacked100:
            case ChartType.Area3D:
            case ChartType.AreaStacked3D:
            case ChartType.AreaStacked1003D:
                this.WriteAreaChart(group);
                break;
            case ChartType.Bubble:
            case ChartType.Bubble3DEffect:
                this.WriteBubbleChart(group);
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
                this.WriteBarChart(group);
                break;
            case ChartType.StockOHLC:
            case ChartType.StockVOHLC:
            case ChartType.StockHLC:
            case ChartType.StockVHLC:
                this.WriteStockChart(group);
                break;
            case ChartType.Radar:
            case ChartType.RadarMarkers:
            case ChartType.RadarFilled:
                this.WriteRadarChart(group);
                break;
            case ChartType.Surface:
            case ChartType.SurfaceWireframe:
            case ChartType.SurfaceTopView:
            case ChartType.SurfaceTopViewWireframe:
                this.WriteSurfaceChart(group);
                break;
            case ChartType.XYScatter:
            case ChartType.XYScatterSmooth:
            case ChartType.XYScatterSmoothNoMarkers:
            case ChartType.XYScatterLines:
            case ChartType.XYScatterLinesNoMarkers:
                this.WriteScatterChart(group);
                break;
            default:
                break;
            }
        }
        /// <summary>
        /// Both the 3D-or-flat element and the grouping attribute come from the chart's ChartType.
        /// AreaStacked and AreaStacked3D get one grouping value, the two 100 variants another, and
        /// everything else a third.
        /// </summary>
        private void WriteAreaChart(IntList group) {
            if (Chart.Is3DChart(this.chart.ChartType)) {
                this.Writer.WriteStartElement(StringTable3.GetString("簼糾羀簂", 61356));
            } else {
                this.Writer.WriteStartElement(StringTable3.GetString("簼䄾笀䐂簄甆簈", 61505));
            }
            this.Writer.WriteStartElement(StringTable3.GetString("筂组䰆䬈杊碌笎縐簒", 62641));
            switch (this.chart.ChartType) {
                case ChartType.AreaStacked:
                case ChartType.AreaStacked3D:
                    this.Writer.WriteAttributeString(StringTable3.GetString("缈怊一簄簒", 60186), StyleConverter.ToCamelCase(StringTable3.GetString("笂组䰆䬈杊碌笎縐簒", 61547)));
                    break;
                case ChartType.AreaStacked100:
                case ChartType.AreaStacked1003D:
                    this.Writer.WriteAttributeString(StringTable3.GetString("缈怊一簄簒", 60186), StyleConverter.ToCamelCase(StringTable3.GetString("筂组䰆䬈罊死简碎簐簒", 57806)));
                    break;
                default:
                    this.Writer.WriteAttributeString(StringTable3.GetString("缈怊一簄簒", 60186), StyleConverter.ToCamelCase(StringTable3.GetString("筂组䰆䬈簊碌", 59932)));
                    break;
            }
            this.Writer.WriteEndElement();
            // Group-level settings are read from ChartGroups[0] for every run, whichever group is
            // being written; this holds for every chart writer below.
            if (this.chart.ChartGroups[0].VaryByCategories) this.WriteVaryColors(true);
            // Series keep their collection index, so group {2,3} writes indices 2 and 3 as both
            // index and order.
            for (int i = 0; i < group.Count; i++) {
                this.WriteAreaSeries(this.chart.SeriesCollection[group[i]], group[i]);
            }
            // References the X and Y axis ids; WriteChart writes the matching definitions later,
            // when the chart's kind allows them.
            this.WriteAxisId(this.chart.XAxis.AxisId);
            this.WriteAxisId(this.chart.YAxis.AxisId);
            this.Writer.WriteEndElement();
        }
        /// <summary>
        /// A series with null Values is skipped entirely, which leaves a gap in the written
        /// indices.
        /// </summary>
        private void WriteAreaSeries(Series series, int index) {
            if (series.Values != null) {
                this.Writer.WriteStartElement(StringTable3.GetString("笢縤簦縨䰪", 61411));
                this.WriteSeriesIndex(index, index);
                this.WriteSeriesName(series.Name);
                this.Writer.WriteStartElement(StringTable3.GetString("簖䴘簚缜笞簠簢", 58955));
                this.WriteValues(series.Values);
                this.Writer.WriteEndElement();
                this.Writer.WriteEndElement();
            }
        }
        private void WriteBarChart(IntList group) {
            // is3D is computed once because it decides both the element name and whether a third
            // axis id follows.
            bool is3D = Chart.Is3DChart(this.chart.ChartType);
            if (is3D) {
                this.Writer.WriteStartElement(StringTable3.GetString("筨䬪羬笮䀰", 57533));
            } else {
                this.Writer.WriteStartElement(StringTable3.GetString("珤简羪䬬羮䬰", 61477));
            }
            this.Writer.WriteStartElement(StringTable3.GetString("縦簨簪簬簮傰", 58530));
            // The direction comes from the first series of this group, or from the chart's type
            // when there are no series. The six bar types give one direction value; every other
            // type, including all column types, gives the other.
            ChartType directionType = this.chart.SeriesCollection.Count == 0 ? this.chart.ChartType : this.chart.SeriesCollection[group[0]].ChartType;
            switch (directionType) {
            case ChartType.BarClustered:
            case ChartType.BarStacked:
            case ChartType.BarStacked100:
            case ChartType.BarClustered3D:
            case ChartType.BarStacked3D:
            case ChartType.BarStacked1003D:
                this.Writer.WriteAttributeString(StringTable3.GetString("䀦缨一䄪第䌮縰糲紴簶", 63716), StringTable3.GetString("縦缨甪䔬缮䔰簲經簴笶羸簺笼䀾", 59553));
                break;
            default:
                this.Writer.WriteAttributeString(StringTable3.GetString("䀦缨一䄪第䌮縰糲紴簶", 63716), StringTable3.GetString("縦缨甪䔬缮䔰怲翴碶躸緺简䄼䀾", 58272));
                break;
            }
            this.Writer.WriteEndElement();
            this.Writer.WriteStartElement(StringTable3.GetString("筨䬪羬笮贰纲", 59684));
            // The grouping comes from the chart's own type: clustered, stacked-100 and stacked
            // variants each map to one value, and anything else falls to the default.
            switch (this.chart.ChartType) {
                case ChartType.ColumnClustered:
                case ChartType.ColumnClustered3D:
                case ChartType.BarClustered:
                case ChartType.BarClustered3D:
                    this.Writer.WriteAttributeString(StringTable3.GetString("䀦缨一䄪第䌮縰糲紴簶", 63716), StyleConverter.ToCamelCase(StringTable3.GetString("縦羨縪筬一菰簲練簶笸簺", 59092)));
                    break;
                case ChartType.ColumnStacked100:
                case ChartType.ColumnStacked1003D:
                case ChartType.BarStacked100:
                case ChartType.BarStacked1003D:
                    this.Writer.WriteAttributeString(StringTable3.GetString("䀦缨一䄪第䌮縰糲紴簶", 63716), StyleConverter.ToCamelCase(StringTable3.GetString("縦羨縪筬简沰縲簴簶经䰸一簼", 58021)));
                    break;
                case ChartType.ColumnStacked:
                case ChartType.ColumnStacked3D:
                case ChartType.BarStacked:
                case ChartType.BarStacked3D:
                    this.Writer.WriteAttributeString(StringTable3.GetString("䀦缨一䄪第䌮縰糲紴簶", 63716), StyleConverter.ToCamelCase(StringTable3.GetString("縦羨縪筬簎祰簲一簴簷", 63025)));
                    break;
                default:
                    this.Writer.WriteAttributeString(StringTable3.GetString("䀦缨一䄪第䌮縰糲紴簶", 63716), StyleConverter.ToCamelCase(StringTable3.GetString("縦羨縪筬簎縰簲簴筶縸纺漼缾球", 60222)));
                    break;
            }
            this.Writer.WriteEndElement();
            if (this.chart.ChartGroups[0].VaryByCategories) this.WriteVaryColors(true);
            // This check skips the loop for an empty collection, where group still holds index 0
            // but SeriesCollection[0] does not exist.
            if (this.chart.SeriesCollection.Count > 0) {
                for (int i = 0; i < group.Count; i++) {
                    this.WriteBarSeries(this.chart.SeriesCollection[group[i]], group[i]);
                }
            }
            // Gap width is emitted only when it differs from 150; at 150 the element is left out.
            if (this.chart.ChartGroups[0].GapWidth != 150) {
                this.Writer.WriteStartElement(StringTable3.GetString("簪簬笮䨰笲竴简", 62973));
                this.Writer.WriteAttributeString(StringTable3.GetString("䀦缨一䄪第䌮縰糲紴簶", 63716), this.chart.ChartGroups[0].GapWidth.ToString(CultureInfo.InvariantCulture));
                this.Writer.WriteEndElement();
            }
            this.WriteAxisId(this.chart.XAxis.AxisId);
            this.WriteAxisId(this.chart.YAxis.AxisId);
            // 3D bars add a third axis id, which falls back to 0 when ZAxis is null.
            if (is3D) {
                if (this.chart.ZAxis != null) this.WriteAxisId(this.chart.ZAxis.AxisId); else this.WriteAxisId(0);
            }
            this.Writer.WriteEndElement();
        }
        /// <summary>
        /// Skipped when Values is null; the invert element appears only when InvertIfNegative is
        /// true.
        /// </summary>
        private void WriteBarSeries(Series series, int index) {
            if (series.Values != null) {
                this.Writer.WriteStartElement(StringTable3.GetString("簣羥簧簩筫简", 60825));
                this.WriteSeriesIndex(index, index);
                this.WriteSeriesName(series.Name);
                if (series.InvertIfNegative) {
                    this.Writer.WriteStartElement(StringTable3.GetString("简简簍一縰筲䰴", 61337));
                    this.Writer.WriteAttributeString(StringTable3.GetString("荈简竌䜎䘐一", 63173), StringTable3.GetString("簀䨂簄", 58803));
                    this.Writer.WriteEndElement();
                }
                this.Writer.WriteStartElement(StringTable3.GetString("簤羥簧簩簫簭", 58807));
                this.WriteValues(series.Values);
                this.Writer.WriteEndElement();
                this.Writer.WriteEndElement();
            }
        }
        /// <summary>
        /// Writes the series, then the scale, then two optional settings: negative bubbles only
        /// when they are shown, and the size-represents element only when SizeRepresents is not
        /// Area.
        /// </summary>
        private void WriteBubbleChart(IntList group) {
            this.Writer.WriteStartElement(StringTable3.GetString("簼薾簂簄簆一", 60623));
            if (this.chart.ChartGroups[0].VaryByCategories) this.WriteVaryColors(true);
            for (int i = 0; i < group.Count; i++) {
                this.WriteBubbleSeries(this.chart.SeriesCollection[group[i]], group[i]);
            }
            this.Writer.WriteStartElement(StringTable3.GetString("笆䴘砚簜礞简砠简糤一符羨簪", 63155));
            this.Writer.WriteAttributeString(StringTable3.GetString("簎缐笒簔簖簘", 62997), this.chart.ChartGroups[0].BubbleScale.ToString(CultureInfo.InvariantCulture));
            this.Writer.WriteEndElement();
            if (this.chart.ChartGroups[0].ShowNegativeBubbles) {
                this.Writer.WriteStartElement(StringTable3.GetString("笆䴘砚簜纞簠碢簤符羨簪躰", 62320));
                this.Writer.WriteAttributeString(StringTable3.GetString("簎缐笒簔簖簘", 62997), StringTable3.GetString("羂䨄羆", 60036));
                this.Writer.WriteEndElement();
            }
            if (this.chart.ChartGroups[0].SizeRepresents != BubbleSizeType.Area) {
                this.Writer.WriteStartElement(StringTable3.GetString("笖怘簚神简簞簠经", 58848));
                this.Writer.WriteAttributeString(StringTable3.GetString("簎缐笒簔簖簘", 62997), StringTable3.GetString("簖碘簚神簜簞簠经", 57998));
                this.Writer.WriteEndElement();
            }
            this.WriteAxisId(this.chart.XAxis.AxisId);
            this.WriteAxisId(this.chart.YAxis.AxisId);
            this.Writer.WriteEndElement();
        }
        /// <summary>
        /// Skipped only when Values, XValues and BubbleSizes are all null; any one of them is
        /// enough to write the series, and each missing range is simply omitted.
        /// </summary>
        private void WriteBubbleSeries(Series series, int index) {
            if (series.Values == null && series.XValues == null && series.BubbleSizes == null) {
                return;
            }
            this.Writer.WriteStartElement(StringTable3.GetString("笒纔簖簘䰚", 60097));
            this.WriteSeriesIndex(index, index);
            this.WriteSeriesName(series.Name);
            // The fixed nest is written for every bubble series, before the optional invert flag.
            this.WriteInvertNegativeOff();
            if (series.InvertIfNegative) {
                this.Writer.WriteStartElement(StringTable3.GetString("笲笴簶羸簺锼笾", 62252));
                this.Writer.WriteAttributeString(StringTable3.GetString("䬒簔䠖翘", 60452), StringTable3.GetString("䨒䐔板锛", 60428));
                this.Writer.WriteEndElement();
            }
            if (series.XValues != null) {
                this.Writer.WriteStartElement(StringTable3.GetString("笢缤簦訨", 58165));
                this.WriteValues(series.XValues);
                this.Writer.WriteEndElement();
            }
            if (series.Values != null) {
                this.Writer.WriteStartElement(StringTable3.GetString("笿竁一簄筆", 63047));
                this.WriteValues(series.Values);
                this.Writer.WriteEndElement();
            }
            if (series.BubbleSizes != null) {
                this.Writer.WriteStartElement(StringTable3.GetString("筬簮䴰簲简簐䨔簖簘缚䬜笞簠缢简筦", 63609));
                this.WriteValues(series.BubbleSizes);
                this.Writer.WriteEndElement();
            }
            if (series.Has3DEffect) {
                this.Writer.WriteStartElement(StringTable3.GetString("符羨簪簬簮䬰简薲䨔簖簘簚䬜", 61207));
                this.Writer.WriteAttributeString(StringTable3.GetString("䬒簔䠖翘", 60452), StringTable3.GetString("䨒䐔板锛", 60428));
                this.Writer.WriteEndElement();
            }
            this.Writer.WriteEndElement();
        }
        /// <summary>
        /// Writes the series, then a first-slice angle and a hole size, both from ChartGroups[0] in
        /// invariant culture. No axis ids are referenced.
        /// </summary>
        private void WriteDoughnutChart(IntList group) {
            this.Writer.WriteStartElement(StringTable3.GetString("䬦筨纪纬䐮独", 62221));
            if (this.chart.ChartGroups[0].VaryByCategories) this.WriteVaryColors(true);
            // For DoughnutExploded, the last series of the whole collection, not of this group,
            // gets Explosion 25 before writing. The change stays on the model after serialization,
            // and only that series reaches the explosion check in WritePieSeries with a non-zero
            // value unless others were already set.
            if (this.chart.ChartType == ChartType.DoughnutExploded) this.chart.SeriesCollection[this.chart.SeriesCollection.Count - 1].Explosion = 25;
            for (int i = 0; i < group.Count; i++) {
                this.WritePieSeries(this.chart.SeriesCollection[group[i]], group[i]);
            }
            this.Writer.WriteStartElement(StringTable3.GetString("简缮缰簲筶缸簺一", 62398));
            this.Writer.WriteAttributeString(StringTable3.GetString("簄怆䰈筊䠌簎簐", 63561), this.chart.ChartGroups[0].FirstSliceAngle.ToString(CultureInfo.InvariantCulture));
            this.Writer.WriteEndElement();
            this.Writer.WriteStartElement(StringTable3.GetString("笼簾䐀䐂繄纆䠈", 60743));
            this.Writer.WriteAttributeString(StringTable3.GetString("簄怆䰈筊䠌簎簐", 63561), this.chart.ChartGroups[0].DoughnutHoleSize.ToString(CultureInfo.InvariantCulture));
            this.Writer.WriteEndElement();
            this.Writer.WriteEndElement();
        }
        /// <summary>
        /// The 3D choice comes from the chart's type. Unlike most groups, no axis ids are written.
        /// </summary>
        private void WritePieChart(IntList group) {
            if (Chart.Is3DChart(this.chart.ChartType)) {
                this.Writer.WriteStartElement(StringTable3.GetString("緼䀾竀䨂䘄豆䰈簊", 62373));
            } else {
                this.Writer.WriteStartElement(StringTable3.GetString("簼䔾簀筂簄缆簈翊筌缎䘐簒", 60855));
            }
            if (this.chart.ChartGroups[0].VaryByCategories) this.WriteVaryColors(true);
            for (int i = 0; i < group.Count; i++) {
                this.WritePieSeries(this.chart.SeriesCollection[group[i]], group[i]);
            }
            this.Writer.WriteStartElement(StringTable3.GetString("䨦簨纪簭簮簰簲仴簶", 63732));
            this.Writer.WriteAttributeString(StringTable3.GetString("簄怆䰈筊䠌簎簐", 60853), this.chart.ChartGroups[0].FirstSliceAngle.ToString(CultureInfo.InvariantCulture));
            this.Writer.WriteEndElement();
            this.Writer.WriteEndElement();
        }
        /// <summary>
        /// PieOfPie selects one type value, and every other type reaching here (BarOfPie) selects
        /// the other. The two trailing elements carry fixed values that do not depend on the chart.
        /// </summary>
        private void WriteOfPieChart(IntList group) {
            this.Writer.WriteStartElement(StringTable3.GetString("笢经簦缪簬簮", 57390));
            this.Writer.WriteStartElement(StringTable3.GetString("缼䴾缀筂遄簈一三", 62010));
            if (this.chart.ChartType == ChartType.PieOfPie) this.Writer.WriteAttributeString(StringTable3.GetString("䀦简簀碂", 60827), StringTable3.GetString("笆缨簪簬簮", 57686)); else this.Writer.WriteAttributeString(StringTable3.GetString("䀦简簀碂", 60827), StringTable3.GetString("羂䰄簆缈羊噌碎簐簒", 62524));
            this.Writer.WriteEndElement();
            if (this.chart.ChartGroups[0].VaryByCategories) this.WriteVaryColors(true);
            for (int i = 0; i < group.Count; i++) {
                this.WritePieSeries(this.chart.SeriesCollection[group[i]], group[i]);
            }
            this.Writer.WriteStartElement(StringTable3.GetString("䬦簨簪簬簮", 61308));
            this.Writer.WriteAttributeString(StringTable3.GetString("䀦简簀碂", 60827), StringTable3.GetString("縦䰨簲簴", 62356));
            this.Writer.WriteEndElement();
            this.Writer.WriteStartElement(StringTable3.GetString("笂䠄碆簈", 57585));
            this.Writer.WriteAttributeString(StringTable3.GetString("䀦简簀碂", 60827), StringTable3.GetString("羂䰄簆缈羊界绎⌐縒缔", 59511));
            this.Writer.WriteEndElement();
            this.Writer.WriteEndElement();
        }
        /// <summary>
        /// Skipped when Values is null. Explosion is written only for exploded pie or doughnut
        /// series with a non-zero Explosion. series.ChartType can be trusted here because
        /// WriteChart has already replaced DependsOnChart with the chart's type.
        /// </summary>
        private void WritePieSeries(Series series, int index) {
            if (series.Values != null) {
                this.Writer.WriteStartElement(StringTable3.GetString("緔縖纘独", 60469));
                this.WriteSeriesIndex(index, index);
                this.WriteSeriesName(series.Name);
                if ((series.ChartType == ChartType.PieExploded || series.ChartType == ChartType.PieExploded3D || series.ChartType == ChartType.DoughnutExploded) && series.Explosion != 0) {
                    this.Writer.WriteStartElement(StringTable3.GetString("簤纨缪簬簮经簲簴", 63248));
                    this.Writer.WriteAttributeString(StringTable3.GetString("縼䀾縀怂", 62343), series.Explosion.ToString(CultureInfo.InvariantCulture));
                    this.Writer.WriteEndElement();
                }
                this.Writer.WriteStartElement(StringTable3.GetString("一簲羴经簲", 62427));
                this.WriteValues(series.Values);
                this.Writer.WriteEndElement();
                this.Writer.WriteEndElement();
            }
        }
        /// <summary>
        /// The 3D choice and the grouping come from the chart's type: the two stacked types share
        /// one value, the two stacked-100 types another, and all other line types a third.
        /// </summary>
        private void WriteLineChart(IntList group) {
            if (Chart.Is3DChart(this.chart.ChartType)) {
                this.Writer.WriteStartElement(StringTable3.GetString("䔼缾簀躂約簈䨊一", 60943));
            } else {
                this.Writer.WriteStartElement(StringTable3.GetString("䔼缾簀躂約簈禊笌収紐簒", 60972));
            }
            this.Writer.WriteStartElement(StringTable3.GetString("翤䀦羨簪簬窮簰", 62086));
            switch (this.chart.ChartType) {
                case ChartType.LineStacked:
                case ChartType.LineMarkersStacked:
                    this.Writer.WriteAttributeString(StringTable3.GetString("缊配縒簔绖", 61057), StyleConverter.ToCamelCase(StringTable3.GetString("簜簆缈羊研簦簨䰪", 58857)));
                    break;
                case ChartType.LineStacked100:
                case ChartType.LineMarkersStacked100:
                    this.Writer.WriteAttributeString(StringTable3.GetString("缊配缒簖缘纚", 61057), StyleConverter.ToCamelCase(StringTable3.GetString("簜簆缈羊研簦遨簪簬筮缸䬺簼伾", 59471)));
                    break;
                default:
                    this.Writer.WriteAttributeString(StringTable3.GetString("缊配缒簖缘纚", 61057), StyleConverter.ToCamelCase(StringTable3.GetString("簜簆缈羊羊苒缎䈒", 59280)));
                    break;
            }
            this.Writer.WriteEndElement();
            if (this.chart.ChartGroups[0].VaryByCategories) this.WriteVaryColors(true);
            for (int i = 0; i < group.Count; i++) {
                // Passes the position i as index and the collection index as order, unlike the
                // other series writers.
                this.WriteLineSeries(this.chart.SeriesCollection[group[i]], i, group[i], false);
            }
            this.Writer.WriteStartElement(StringTable3.GetString("䨦躨纪簾䴮䨰簲", 63640));
            // After the series, a fixed element with a constant value precedes the X and Y axis
            // ids.
            this.Writer.WriteAttributeString(StringTable3.GetString("缊配缒簖缘纚", 61057), StringTable3.GetString("翤䀦纪简簌俰簴", 62934));
            this.Writer.WriteEndElement();
            this.WriteAxisId(this.chart.XAxis.AxisId);
            this.WriteAxisId(this.chart.YAxis.AxisId);
            this.Writer.WriteEndElement();
        }
        /// <summary>
        /// Shared by line and stock groups. isStock adds the fixed nest, forces a marker, and
        /// writes a fixed element after the values.
        /// </summary>
        private void WriteLineSeries(Series series, int index, int order, bool isStock) {
            if (series.Values != null) {
                this.Writer.WriteStartElement(StringTable3.GetString("簤䴤緦纨簪簬一", 57465));
                this.WriteSeriesIndex(index, order);
                this.WriteSeriesName(series.Name);
                if (isStock) this.WriteInvertNegativeOff();
                // A marker is written for stock series, for any series whose marker style is not
                // None, and for the three plain line types even when their style is None, so those
                // always carry a marker element.
                if (isStock || series.MarkerStyle != MarkerStyle.None || series.ChartType == ChartType.Line || series.ChartType == ChartType.LineStacked || series.ChartType == ChartType.LineStacked100) this.WriteMarker(series.MarkerFormat);
                this.Writer.WriteStartElement(StringTable3.GetString("简簌礎訐䌒怔簜待一簚纜", 59674));
                this.WriteValues(series.Values);
                this.Writer.WriteEndElement();
                // Stock and smooth write the same element with different fixed values. A stock
                // series gets the stock value even when Smooth is set, and a non-stock series
                // without Smooth gets neither.
                if (isStock) {
                    this.Writer.WriteStartElement(StringTable3.GetString("䌤唦縨䀪筬", 59767));
                    this.Writer.WriteAttributeString(StringTable3.GetString("簤休绦䬨竮戰", 63329), StringTable3.GetString("䀤簦筨䜪筬窮宰糲䀴簶", 62537));
                    this.Writer.WriteEndElement();
                } else if (series.Smooth) {
                    this.Writer.WriteStartElement(StringTable3.GetString("䌤唦縨䀪筬", 59767));
                    this.Writer.WriteAttributeString(StringTable3.GetString("簤休绦䬨竮戰", 63329), StringTable3.GetString("䀤筦䜨窪偬筮䘰一簴", 58363));
                    this.Writer.WriteEndElement();
                }
                this.Writer.WriteEndElement();
            }
        }
        /// <summary>
        /// Radar and RadarMarkers share one style value, RadarFilled has its own, and a third value
        /// covers any other type reaching here.
        /// </summary>
        private void WriteRadarChart(IntList group) {
            this.Writer.WriteStartElement(StringTable3.GetString("簬休䄨繪繬䄮䬰䰲䈴簶삸簺一", 60807));
            this.Writer.WriteStartElement(StringTable3.GetString("", 62023));
            if (this.chart.ChartType == ChartType.Radar || this.chart.ChartType == ChartType.RadarMarkers) this.Writer.WriteAttributeString(StringTable3.GetString("罪纬瀮", 63613), StringTable3.GetString("緬縦缨怪䜬", 58817)); else if (this.chart.ChartType == ChartType.RadarFilled) this.Writer.WriteAttributeString(StringTable3.GetString("罪纬瀮", 63613), StringTable3.GetString("簼䴾净筂", 61308)); else this.Writer.WriteAttributeString(StringTable3.GetString("罪纬瀮", 63613), StringTable3.GetString("簼签輀一", 59825));
            this.Writer.WriteEndElement();
            if (this.chart.ChartGroups[0].VaryByCategories) this.WriteVaryColors(true);
            for (int i = 0; i < group.Count; i++) {
                this.WriteRadarSeries(this.chart.SeriesCollection[group[i]], group[i]);
            }
            this.WriteAxisId(this.chart.XAxis.AxisId);
            this.WriteAxisId(this.chart.YAxis.AxisId);
            this.Writer.WriteEndElement();
        }
        private void WriteRadarSeries(Series series, int index) {
            if (series.Values != null) {
                this.Writer.WriteStartElement(StringTable3.GetString("砦簾筸笺似椾", 62497));
                this.WriteSeriesIndex(index, index);
                this.WriteSeriesName(series.Name);
                // Filled radar series get no marker element; all others get one from MarkerFormat.
                if (series.ChartType != ChartType.RadarFilled) this.WriteMarker(series.MarkerFormat);
                this.Writer.WriteStartElement(StringTable3.GetString("簤甤綦羨簪簬䴮", 61839));
                this.WriteValues(series.Values);
                this.Writer.WriteEndElement();
                this.Writer.WriteEndElement();
            }
        }
        /// <summary>
        /// Each of the five scatter types gets its own style value from the chart's type; the
        /// default branch covers anything else reaching here.
        /// </summary>
        private void WriteScatterChart(IntList group) {
            this.Writer.WriteStartElement(StringTable3.GetString("䠦筨簪纬糮䰰独", 57702));
            this.Writer.WriteStartElement(StringTable3.GetString("䬦缨䰪䠬独", 59271));
            switch (this.chart.ChartType) {
                case ChartType.XYScatter:
                    this.Writer.WriteAttributeString(StringTable3.GetString("簶礸示礼", 58387), StyleConverter.ToCamelCase(StringTable3.GetString("简簌礎繺簌一璮", 60131)));
                    break;
                case ChartType.XYScatterLines:
                    this.Writer.WriteAttributeString(StringTable3.GetString("簶礸示礼", 58387), StyleConverter.ToCamelCase(StringTable3.GetString("簜簆缈羊羊古癉", 61017)));
                    break;
                case ChartType.XYScatterLinesNoMarkers:
                    this.Writer.WriteAttributeString(StringTable3.GetString("簶礸示礼", 58387), StyleConverter.ToCamelCase(StringTable3.GetString("簜簆缈羊羊古癉纎羐簒簔莖", 63425)));
                    break;
                case ChartType.XYScatterSmooth:
                    this.Writer.WriteAttributeString(StringTable3.GetString("簶礸示礼", 58387), StyleConverter.ToCamelCase(StringTable3.GetString("簜簆缈羊羊溤揦縨", 58255)));
                    break;
                case ChartType.XYScatterSmoothNoMarkers:
                    this.Writer.WriteAttributeString(StringTable3.GetString("簶礸示礼", 58387), StyleConverter.ToCamelCase(StringTable3.GetString("簜簆缈羊羊溤揦縨䨰簲羲簴簈", 58756)));
                    break;
                default:
                    this.Writer.WriteAttributeString(StringTable3.GetString("簶礸示礼", 58387), StyleConverter.ToCamelCase(StringTable3.GetString("簜簆缈羊羊荔", 61870)));
                    break;
            }
            this.Writer.WriteEndElement();
            if (this.chart.ChartGroups[0].VaryByCategories) this.WriteVaryColors(true);
            for (int i = 0; i < group.Count; i++) {
                this.WriteScatterSeries(this.chart.SeriesCollection[group[i]], group[i]);
            }
            this.WriteAxisId(this.chart.XAxis.AxisId);
            this.WriteAxisId(this.chart.YAxis.AxisId);
            this.Writer.WriteEndElement();
        }
        /// <summary>
        /// Skipped only when both XValues and Values are null. Line format and marker are always
        /// written, ahead of the optional x and y ranges and the smooth flag.
        /// </summary>
        private void WriteScatterSeries(Series series, int index) {
            if (series.XValues == null && series.Values == null) {
                return;
            }
            this.Writer.WriteStartElement(StringTable3.GetString("筤簦簨筬䴮簰简经簴簶", 59400));
            this.WriteSeriesIndex(index, index);
            this.WriteSeriesName(series.Name);
            this.WriteLineFormat(series.LineBorder, series.Format);
            this.WriteMarker(series.MarkerFormat);
            if (series.XValues != null) {
                this.Writer.WriteStartElement(StringTable3.GetString("筨簪''纬繮头", 57400));
                this.WriteValues(series.XValues);
                this.Writer.WriteEndElement();
            }
            if (series.Values != null) {
                this.Writer.WriteStartElement(StringTable3.GetString("編纪締怬", 61743));
                this.WriteValues(series.Values);
                this.Writer.WriteEndElement();
            }
            if (series.Smooth) {
                this.Writer.WriteStartElement(StringTable3.GetString("筨簪簬羮䐰羲籴", 58896));
                this.Writer.WriteAttributeString(StringTable3.GetString("荈缊荌䔎置缐", 60933), StringTable3.GetString("䔈荊碌簎", 57898));
                this.Writer.WriteEndElement();
            }
            this.Writer.WriteEndElement();
        }
        /// <summary>
        /// Writes every series of the group as a stock line series, then the optional hi-lo and
        /// up-down elements, then the axis references.
        /// </summary>
        private void WriteStockChart(IntList group) {
            this.Writer.WriteStartElement(StringTable3.GetString("符䬨䤪䤬䤮䬰", 58089));
            int i = 0;
            while (i < group.Count) {
                Series series = this.chart.SeriesCollection[group[i]];
                // Passes the position in the group as index and the collection index as order, as
                // WriteLineChart does.
                this.WriteLineSeries(series, i, group[i], true);
                i++;
            }
            // The hi-lo element is empty and is written only when ChartGroups[0].HasHiLoLines is
            // set.
            if (this.chart.ChartGroups[0].HasHiLoLines) {
                this.Writer.WriteStartElement(StringTable3.GetString("简簌怎簜定縜簞䨠笢", 59047));
                this.Writer.WriteEndElement();
            }
            // Up-down bars are written only for StockOHLC and StockVOHLC.
            if (this.chart.ChartType == ChartType.StockOHLC || this.chart.ChartType == ChartType.StockVOHLC) {
                this.WriteUpDownBars();
            }
            // StockVHLC and StockVOHLC reference the secondary pair, whose AxisId values are read
            // without a null check, so both secondary axes must be set for those types; the others
            // reference X and Y.
            if (this.chart.ChartType == ChartType.StockVHLC || this.chart.ChartType == ChartType.StockVOHLC) {
                this.WriteAxisId(this.chart.PlotArea.SecondaryFirstAxis.AxisId);
                this.WriteAxisId(this.chart.PlotArea.SecondarySecondAxis.AxisId);
            } else {
                this.WriteAxisId(this.chart.XAxis.AxisId);
                this.WriteAxisId(this.chart.YAxis.AxisId);
            }
            this.Writer.WriteEndElement();
        }
        /// <summary>
        /// Wireframe variants add one fixed element. All three axis ids follow, and ZAxis is read
        /// directly, so it must be set for surface charts, unlike the bar writer's fallback to 0.
        /// </summary>
        private void WriteSurfaceChart(IntList group) {
            this.Writer.WriteStartElement(StringTable3.GetString("簔䜖礘䤚羜独", 62507));
            if (this.chart.ChartType == ChartType.SurfaceWireframe || this.chart.ChartType == ChartType.SurfaceTopViewWireframe) {
                this.Writer.WriteStartElement(StringTable3.GetString("竒答羖䴘竚一", 57940));
                this.Writer.WriteAttributeString(StringTable3.GetString("絲䬮簰缲", 60108), StringTable3.GetString("罤䨦碨缪羬筮", 61016));
                this.Writer.WriteEndElement();
            }
            for (int i = 0; i < group.Count; i++) {
                this.WriteSurfaceSeries(this.chart.SeriesCollection[group[i]], group[i]);
            }
            this.WriteAxisId(this.chart.XAxis.AxisId);
            this.WriteAxisId(this.chart.YAxis.AxisId);
            this.WriteAxisId(this.chart.ZAxis.AxisId);
            this.Writer.WriteEndElement();
        }
        /// <summary>
        /// Writes a fixed gap setting and two bar-style blocks. The first block nests a White fill
        /// inside an extra wrapper; the second uses a Black fill. Nothing here reads the chart.
        /// </summary>
        private void WriteUpDownBars() {
            this.Writer.WriteStartElement(StringTable3.GetString("䰦翨簪簬簮", 61183));
            this.Writer.WriteStartElement(StringTable3.GetString("翼笾䬀筂", 62859));
            this.Writer.WriteAttributeString(StringTable3.GetString("荊紊喎", 62802), StringTable3.GetString("簼简簌美縐芒訔", 57733));
            this.Writer.WriteEndElement();
            this.Writer.WriteStartElement(StringTable3.GetString("简筬簮簰簲簴", 59659));
            this.Writer.WriteStartElement(StringTable3.GetString("簜簆缈䔊簌碎簐簒簔", 60251));
            this.WriteColor(Color.White);
            // A 0.25 Black outline, which WriteOutline writes with width 3175.
            this.WriteOutline(new Outline(0.25d, Color.Black));
            this.Writer.WriteEndElement();
            this.Writer.WriteEndElement();
            this.Writer.WriteStartElement(StringTable3.GetString("簜䔜茞笠笢簤简", 63122));
            this.WriteColor(Color.Black);
            // Same 0.25 Black outline as the first block, so the two blocks differ only in fill
            // colour and wrapping.
            this.WriteOutline(new Outline(0.25d, Color.Black));
            this.Writer.WriteEndElement();
            this.Writer.WriteEndElement();
        }
        /// <summary>
        /// Skipped when Values is null; otherwise writes index, name and values with nothing
        /// surface-specific.
        /// </summary>
        private void WriteSurfaceSeries(Series series, int index) {
            if (series.Values != null) {
                this.Writer.WriteStartElement(StringTable3.GetString("纤簦編缪", 61175));
                this.WriteSeriesIndex(index, index);
                this.WriteSeriesName(series.Name);
                this.Writer.WriteStartElement(StringTable3.GetString("一䬦纪簬簮䰰簲", 62715));
                this.WriteValues(series.Values);
                this.Writer.WriteEndElement();
                this.Writer.WriteEndElement();
            }
        }
    }
}
