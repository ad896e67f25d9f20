/*
 * Models chart series and their container: a Series holds its value, X-value and bubble-size
 * ranges plus per-series formatting, and assigning its ChartType applies presets such as
 * explosion, square markers, smoothing or a hidden line, and sets the 3D bubble flag.
 * SeriesCollection.Add fills in a Default series type from the owning chart and, for stock chart
 * types, styles each series by how many were added before it, so the order of Add calls decides
 * each series' look. ShapeProperties, Surface and ValueAxis hold plain settings, and SeriesAxis
 * and ValueAxis build on ChartAxis.
 */
using Bytescout.Spreadsheet.Constants;
using System;
using System.Collections;
using System.Drawing;

namespace Bytescout.Spreadsheet.Charts
{
    /// <summary>
    /// One data series; X-value and bubble-size ranges stay null unless a constructor or setter
    /// supplies them, while border, marker and data labels always start as fresh default objects.
    /// </summary>
    public class Series
    {
        public Series(Range values)
        {
            this.m_values = values;
        }

        public Series(Range values, Range xvalues)
        {
            this.m_values = values;
            this.m_xValues = xvalues;
        }

        public Series(Range values, Range xvalues, Range bubbleSizes)
        {
            this.m_values = values;
            this.m_xValues = xvalues;
            this.m_bubbleSizes = bubbleSizes;
        }

        internal uint Index
        {
            get { return this.m_index; }
            set { this.m_index = value; }
        }

        internal uint Order
        {
            get { return this.m_order; }
            set { this.m_order = value; }
        }

        public Bytescout.Spreadsheet.Charts.ChartType ChartType
        {
            get { return this.m_chartType; }
            set
            {
                // Presets for the new type; they are never undone, so moving from XYScatter to
                // another type keeps the hidden line and square marker.
                switch (value)
                {
                    case ChartType.PieExploded:
                    case ChartType.PieExploded3D:

                        // A nonzero explosion set before the type survives: Explosion = 10 then
                        // PieExploded keeps 10, while an unset 0 becomes 25.
                        if (this.m_explosion == 0)
                        {
                            this.m_explosion = 0x19; // 25
                        }

                        break;

                    case ChartType.XYScatterLines:
                    case ChartType.RadarMarkers:
                        // Replaces the whole marker object, so any MarkerSize or MarkerStyle set
                        // before the type change is lost.
                        this.m_marker = new Marker(Bytescout.Spreadsheet.Charts.MarkerStyle.Square, 7);
                        break;

                    case ChartType.XYScatter:
                        this.m_marker = new Marker(Bytescout.Spreadsheet.Charts.MarkerStyle.Square, 7);
                        // Hides the connecting line so only markers are drawn.
                        this.m_border.LineStyle = Bytescout.Spreadsheet.Constants.BorderLineStyle.LineStyleNone;
                        break;

                    case ChartType.XYScatterSmooth:
                        this.m_marker = new Marker(Bytescout.Spreadsheet.Charts.MarkerStyle.Square, 7);
                        this.Smooth = true;
                        break;

                    // Leaves the current marker untouched and only turns smoothing on.
                    case ChartType.XYScatterSmoothNoMarkers:
                        this.Smooth = true;
                        break;
                }
                // Runs for every type, so choosing anything other than Bubble3DEffect clears the
                // 3D flag, even if it was set earlier.
                switch (value)
                {
                    case ChartType.Bubble3DEffect:
                        this.m_has3DEffect = true;
                        break;

                    default:
                        this.m_has3DEffect = false;
                        break;
                }
                // Stored after the presets; none of them read m_chartType, so the old value is
                // still present while they run.
                this.m_chartType = value;
            }
        }

        public Bytescout.Spreadsheet.Range Values
        {
            get { return this.m_values; }
            set
            {
                // Ranges can be replaced but not cleared through the setters; the same rule holds
                // for XValues and BubbleSizes.
                if (value == null)
                {
                    throw new ArgumentNullException();
                }
                this.m_values = value;
            }
        }

        public Bytescout.Spreadsheet.Range XValues
        {
            get { return this.m_xValues; }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException();
                }
                this.m_xValues = value;
            }
        }

        public Bytescout.Spreadsheet.Range BubbleSizes
        {
            get { return this.m_bubbleSizes; }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException();
                }
                this.m_bubbleSizes = value;
            }
        }

        public Bytescout.Spreadsheet.Charts.ShapeProperties ShapeProperties
        {
            get { return this.m_shapeProperties; }
            set { this.m_shapeProperties = value; }
        }

        public string Name
        {
            get { return this.m_name; }
            set { this.m_name = value; }
        }

        /// <summary>
        /// Exposed internally so SeriesCollection.Add can hide the line for stock-chart series.
        /// </summary>
        internal Bytescout.Spreadsheet.Charts.Border LineBorder
        {
            get { return this.m_border; }
        }

        internal Bytescout.Spreadsheet.Charts.Marker MarkerFormat
        {
            get { return this.m_marker; }
        }

        /// <summary>
        /// Reads and writes the current marker object, which the ChartType setter may replace; set
        /// ChartType first, then size and style.
        /// </summary>
        public int MarkerSize
        {
            get { return this.m_marker.Size; }
            set { this.m_marker.Size = value; }
        }

        public Bytescout.Spreadsheet.Charts.MarkerStyle MarkerStyle
        {
            get { return this.m_marker.Style; }
            set { this.m_marker.Style = value; }
        }

        public Bytescout.Spreadsheet.Charts.DataLabels DataLabels
        {
            get { return this.m_dataLabels; }
        }

        public bool InvertIfNegative
        {
            get { return this.m_invertIfNegative; }
            set { this.m_invertIfNegative = value; }
        }

        public bool Has3DEffect
        {
            get { return this.m_has3DEffect; }
            set
            {
                // The flag only takes effect for bubble types and works by switching the type
                // itself: a Bubble series set to true becomes Bubble3DEffect, and setting false
                // turns it back. For any other type, or a value that matches the current one,
                // nothing changes.
                switch (this.m_chartType)
                {
                    case ChartType.Bubble:
                        if (value)
                        {
                            this.m_chartType = ChartType.Bubble3DEffect;
                            this.m_has3DEffect = value;
                        }
                        break;

                    case ChartType.Bubble3DEffect:
                        if (!value)
                        {
                            this.m_chartType = ChartType.Bubble;
                            this.m_has3DEffect = value;
                        }
                        break;
                }
            }
        }

        public int Explosion
        {
            get { return this.m_explosion; }
            set
            {
                // Negative values are rejected; zero is the value the exploded-pie presets
                // overwrite with 25.
                if (value < 0)
                {
                    throw new ArgumentOutOfRangeException();
                }
                this.m_explosion = value;
            }
        }

        public bool Smooth
        {
            get { return this.m_smooth; }
            set { this.m_smooth = value; }
        }

        /// <summary>
        /// Starts at 1; SeriesCollection.Add moves the price series of volume stock charts to group
        /// 2.
        /// </summary>
        internal byte AxisGroup
        {
            get { return this.m_axisGroup; }
            set { this.m_axisGroup = value; }
        }

        private uint m_index;
        private uint m_order;
        private Bytescout.Spreadsheet.Charts.ChartType m_chartType;
        private Bytescout.Spreadsheet.Range m_values;
        private Bytescout.Spreadsheet.Range m_xValues;
        private Bytescout.Spreadsheet.Range m_bubbleSizes;
        private Bytescout.Spreadsheet.Charts.ShapeProperties m_shapeProperties;
        private string m_name;
        private Bytescout.Spreadsheet.Charts.Border m_border = new Border();
        private Bytescout.Spreadsheet.Charts.Marker m_marker = new Marker();
        private Bytescout.Spreadsheet.Charts.DataLabels m_dataLabels = new DataLabels();
        private bool m_invertIfNegative;
        private bool m_has3DEffect;
        private int m_explosion;
        private bool m_smooth;
        private byte m_axisGroup = 1;
    }

    public class SeriesAxis : ChartAxis
    {
        internal SeriesAxis(Spreadsheet spreadsheet) : base(spreadsheet)
        {
        }
    }

    /// <summary>
    /// Series of one chart in insertion order; Add styles each item against the chart's type before
    /// storing it.
    /// </summary>
    public class SeriesCollection : ICollection, IEnumerable
    {
        internal SeriesCollection(Chart chart)
        {
            this.m_chart = chart;
        }

        public int Count
        {
            get { return this.m_series.Count; }
        }

        public Bytescout.Spreadsheet.Charts.Series this[int index]
        {
            get { return (Bytescout.Spreadsheet.Charts.Series)this.m_series[index]; }
            // Assigning through the indexer skips the type and stock defaults that Add applies.
            set { this.m_series[index] = value; }
        }

        public void Add(Bytescout.Spreadsheet.Charts.Series item)
        {
            // The chart's type is copied once, at add time; changing the chart type later does not
            // update series already added.
            if (item.ChartType == ChartType.Default)
            {
                item.ChartType = this.m_chart.ChartType;
            }
            if (this.m_chart.ChartType == ChartType.StockHLC)
            {
                // In a StockHLC chart only the third series added (count 2 before it) loses its
                // line and gets dot markers.
                if (this.m_series.Count == 2)
                {
                    item.LineBorder.LineStyle = Bytescout.Spreadsheet.Constants.BorderLineStyle.LineStyleNone;
                    item.MarkerFormat.Style = Bytescout.Spreadsheet.Charts.MarkerStyle.Dot;
                }
            }
            else
            {
                // StockOHLC: the first three series added lose both line and marker; the fourth
                // and later keep their defaults.
                if (m_chart.ChartType == ChartType.StockOHLC && this.m_series.Count < 3)
                {
                    item.LineBorder.LineStyle = Bytescout.Spreadsheet.Constants.BorderLineStyle.LineStyleNone;
                    item.MarkerFormat.Style = Bytescout.Spreadsheet.Charts.MarkerStyle.None;
                }
                else if (m_chart.ChartType == ChartType.StockVHLC || m_chart.ChartType == ChartType.StockVOHLC)
                {
                    // For volume stock charts the position decides the role. With StockVHLC and
                    // four series: the first becomes a clustered column, the second and third get
                    // no line on axis group 2, and the fourth gets no line, dot markers and axis
                    // group 2. StockVOHLC does the same but leaves the fourth series' marker as it
                    // was.
                    switch (this.m_series.Count)
                    {
                        case 0:
                            // Overrides whatever type the series had, including one set by the
                            // caller, and leaves it on axis group 1.
                            item.ChartType = ChartType.ColumnClustered;
                            break;

                        case 3:
                            item.LineBorder.LineStyle = Bytescout.Spreadsheet.Constants.BorderLineStyle.LineStyleNone;
                            if (m_chart.ChartType == ChartType.StockVHLC)
                            {
                                item.MarkerFormat.Style = Bytescout.Spreadsheet.Charts.MarkerStyle.Dot;
                            }
                            item.AxisGroup = 2;
                            break;

                        default:
                            item.LineBorder.LineStyle = Bytescout.Spreadsheet.Constants.BorderLineStyle.LineStyleNone;
                            item.AxisGroup = 2;
                            break;
                    }
                }
            }
            // Appended only after styling, so every Count check above counts only the series added
            // earlier.
            this.m_series.Add(item);
        }

        public IEnumerator GetEnumerator()
        {
            return this.m_series.GetEnumerator();
        }

        public bool IsSynchronized
        {
            get { return this.m_series.IsSynchronized; }
        }

        public object SyncRoot
        {
            get { return this.m_series.SyncRoot; }
        }

        public void CopyTo(Array array, int arrayIndex)
        {
            this.m_series.CopyTo(array, arrayIndex);
        }

        private Bytescout.Spreadsheet.Charts.Chart m_chart;
        /// <summary>
        /// Untyped list; the indexer casts entries back to Series, so anything stored here must be
        /// a Series.
        /// </summary>
        protected ArrayList m_series = new ArrayList();
    }

    /// <summary>
    /// Fill and outline for a series; FillColor starts as default(Color), which is Color.Empty, and
    /// Outline is null until set. Series.ShapeProperties itself is null until assigned.
    /// </summary>
    public class ShapeProperties
    {
        public ShapeProperties()
        {
        }


        public System.Drawing.Color FillColor
        {
            get { return this.m_fillColor; }
            set { this.m_fillColor = value; }
        }

        public Bytescout.Spreadsheet.Charts.Outline Outline
        {
            get { return this.m_outline; }
            set { this.m_outline = value; }
        }

        private Color m_fillColor;
        private Bytescout.Spreadsheet.Charts.Outline m_outline;
    }

    public class Surface
    {
        public Surface()
        {
        }

        public int Thickness
        {
            get { return this.m_thickness; }
            set { this.m_thickness = value; }
        }

        private int m_thickness;
    }

    public class ValueAxis : ChartAxis
    {
        internal ValueAxis(Spreadsheet spreadsheet) : base(spreadsheet)
        {
            // Value axes start on the left with major gridlines shown, unlike the base axis
            // defaults.
            this.Position = AxisPosition.Left;
            this.ShowMajorGridLines = true;
        }

        public bool CrossesBetweenCategories
        {
            get { return this.m_crossesBetweenCategories; }
            set { this.m_crossesBetweenCategories = value; }
        }

        public double MajorUnit
        {
            get { return this.m_majorUnit; }
            set { this.m_majorUnit = value; }
        }

        public double MinorUnit
        {
            get { return this.m_minorUnit; }
            set { this.m_minorUnit = value; }
        }

        /// <summary>
        /// Defaults to true; false only if a caller clears it.
        /// </summary>
        private bool m_crossesBetweenCategories = true;
        /// <summary>
        /// Major and minor units start at 0 and are stored without any range check.
        /// </summary>
        private double m_majorUnit;
        private double m_minorUnit;
    }

    /// <summary>
    /// Abstract base for series built from a values range alone; it adds no members of its own.
    /// </summary>
    public abstract class ValuesSeries : Series
    {
        public ValuesSeries(Range values) : base(values)
        {
        }
    }
}
