/*
 * Holds the model of one chart: its series, chart groups, plot area with axes, legend, lazily
 * created title, placement rectangle and 3D view settings. Assigning a ChartType rebuilds the plot
 * area with new axes that suit that type. For some types it also changes the first chart group or
 * the view angles, so the type-taking constructor adds a group before assigning the type. Static
 * helpers map a type to its group kind and report whether the type is drawn in three dimensions.
 * The owner worksheet must be assigned before the ChartArea geometry is read or written, because
 * those properties sum that worksheet's column widths and row heights.
 */
namespace Bytescout.Spreadsheet.Charts
{
    public class Chart
    {
        private Spreadsheet spreadsheet;
        private Worksheet ownerWorksheet;
        private Workbook ownerWorkbook;
        private SeriesCollection seriesCollection;
        /// <summary>
        /// Starts empty. Only the ChartType constructor adds a group, and the pie and stock
        /// branches of the ChartType setter then change that group through index 0.
        /// </summary>
        private ChartGroupCollection chartGroups = new ChartGroupCollection();
        private ChartType chartType;
        private Bytescout.Spreadsheet.MSODrawing.Placement placementType;
        private string name;
        private bool roundedCorners;
        /// <summary>
        /// Stored as the inverse of ShowAutoTitle, so the default false means the automatic title
        /// is shown.
        /// </summary>
        private bool hideAutoTitle;
        private DisplayBlanksAs displayBlanksAs;
        private PlotArea plotArea;
        private Legend legend = new Legend();
        private bool plotVisibleOnly = true;
        private bool showDataLabelsOverMax;
        /// <summary>
        /// Defaults for the 3D view. Each one lies inside the range its property setter accepts.
        /// The surface top-view types overwrite them when chosen.
        /// </summary>
        private int elevation = 15;
        private int perspective = 30;
        private int rotation = 20;
        private int heightPercent = 100;
        private int depthPercent = 100;
        private bool rightAngleAxes = true;
        /// <summary>
        /// Left null until the ChartTitle property is first read, which then creates and keeps the
        /// title.
        /// </summary>
        private ChartTitle chartTitle;
        private ChartArea chartArea;
        private Surface backWall = new Surface();
        private Surface floor = new Surface();
        private Surface sideWall = new Surface();

        /// <summary>
        /// Shared setup for both internal constructors: every chart gets a series collection and a
        /// chart area that point back to this chart. The plot area is left for the chaining
        /// constructor to create.
        /// </summary>
        private Chart(Spreadsheet spreadsheet)
        {
            this.spreadsheet = spreadsheet;
            seriesCollection = new SeriesCollection(this);
            chartArea = new ChartArea(this);
        }

        /// <summary>
        /// Builds the chart around axes supplied by the caller. No chart group is added here, so
        /// ChartGroups stays empty and chartType keeps its default value until it is assigned.
        /// </summary>
        internal Chart(Spreadsheet spreadsheet, params ChartAxis[] axes) : this(spreadsheet)
        {
            plotArea = new PlotArea(spreadsheet, axes);
        }

        /// <summary>
        /// The group is added before ChartType is assigned because that setter writes
        /// VaryByCategories or HasHiLoLines on ChartGroups[0] for pie and stock types.
        /// </summary>
        internal Chart(Spreadsheet spreadsheet, ChartType type) : this(spreadsheet)
        {
            chartGroups.AddGroup(new ChartGroup());
            ChartType = type;
        }

        public ChartGroupCollection ChartGroups
        {
            get
            {
                return chartGroups;
            }
        }

        public Bytescout.Spreadsheet.MSODrawing.Placement PlacementType
        {
            get
            {
                return placementType;
            }
            set
            {
                placementType = value;
            }
        }

        public string Name
        {
            get
            {
                return name;
            }
            set
            {
                name = value;
            }
        }

        public bool RoundedCorners
        {
            get
            {
                return roundedCorners;
            }
            set
            {
                roundedCorners = value;
            }
        }

        public bool ShowAutoTitle
        {
            get
            {
                return !hideAutoTitle;
            }
            set
            {
                hideAutoTitle = !value;
            }
        }

        public DisplayBlanksAs DisplayBlanksAs
        {
            get
            {
                return displayBlanksAs;
            }
            set
            {
                displayBlanksAs = value;
            }
        }

        public PlotArea PlotArea
        {
            get
            {
                return plotArea;
            }
        }

        public Legend Legend
        {
            get
            {
                return legend;
            }
        }

        public bool PlotVisibleOnly
        {
            get
            {
                return plotVisibleOnly;
            }
            set
            {
                plotVisibleOnly = value;
            }
        }

        public bool ShowDataLabelsOverMax
        {
            get
            {
                return showDataLabelsOverMax;
            }
            set
            {
                showDataLabelsOverMax = value;
            }
        }

        public int Elevation
        {
            get
            {
                return elevation;
            }
            set
            {
                // Inclusive range from -90 to 90. A value outside it throws and leaves the
                // previous elevation in place.
                if (value < -90 || value > 90)
                {
                    throw new System.ArgumentOutOfRangeException();
                }
                elevation = value;
            }
        }

        public int Perspective
        {
            get
            {
                return perspective;
            }
            set
            {
                // Accepts 0 through 100 inclusive. Other values throw without changing the field.
                if (value < 0 || value > 100)
                {
                    throw new System.ArgumentOutOfRangeException();
                }
                perspective = value;
            }
        }

        public int Rotation
        {
            get
            {
                return rotation;
            }
            set
            {
                // Accepts 0 through 360 inclusive, so both 0 and 360 are valid rotations.
                if (value < 0 || value > 360)
                {
                    throw new System.ArgumentOutOfRangeException();
                }
                rotation = value;
            }
        }

        public int HeightPercent
        {
            get
            {
                return heightPercent;
            }
            set
            {
                // Accepts 5 through 500 inclusive. Other values throw without changing the field.
                if (value < 5 || value > 500)
                {
                    throw new System.ArgumentOutOfRangeException();
                }
                heightPercent = value;
            }
        }

        public int DepthPercent
        {
            get
            {
                return depthPercent;
            }
            set
            {
                // Accepts 20 through 2000 inclusive. Other values throw without changing the
                // field.
                if (value < 20 || value > 2000)
                {
                    throw new System.ArgumentOutOfRangeException();
                }
                depthPercent = value;
            }
        }

        public bool RightAngleAxes
        {
            get
            {
                return rightAngleAxes;
            }
            set
            {
                rightAngleAxes = value;
            }
        }

        public Surface BackWall
        {
            get
            {
                return backWall;
            }
        }

        public Surface Floor
        {
            get
            {
                return floor;
            }
        }

        public Surface SideWall
        {
            get
            {
                return sideWall;
            }
        }

        public ChartType ChartType
        {
            get
            {
                return chartType;
            }
            set
            {
                // Every assignment replaces the plot area with newly built axes, even when the
                // same type is assigned again. Earlier axis settings are therefore lost, and each
                // new axis draws a fresh id from the session state. The chosen type is stored only
                // after the switch has built the plot area.
                switch (value)
                {
                    // For bar and scatter types the value axis is passed first and the category
                    // axis second, the reverse of the default branch.
                    case Bytescout.Spreadsheet.Charts.ChartType.Scatter:
                    case Bytescout.Spreadsheet.Charts.ChartType.BarClustered:
                    case Bytescout.Spreadsheet.Charts.ChartType.BarStacked:
                    case Bytescout.Spreadsheet.Charts.ChartType.BarStacked100:
                        plotArea = new PlotArea(new ValueAxis(spreadsheet), new CategoryAxis(spreadsheet));
                        break;
                    // Bubble charts get two value axes and no category axis.
                    case Bytescout.Spreadsheet.Charts.ChartType.Bubble:
                        plotArea = new PlotArea(new ValueAxis(spreadsheet), new ValueAxis(spreadsheet));
                        break;
                    case Bytescout.Spreadsheet.Charts.ChartType.Pie:
                    case Bytescout.Spreadsheet.Charts.ChartType.Pie3D:
                    case Bytescout.Spreadsheet.Charts.ChartType.Doughnut:
                    case Bytescout.Spreadsheet.Charts.ChartType.PieOfPie:
                    case Bytescout.Spreadsheet.Charts.ChartType.PieExploded:
                    case Bytescout.Spreadsheet.Charts.ChartType.PieExploded3D:
                    case Bytescout.Spreadsheet.Charts.ChartType.BarOfPie:
                    case Bytescout.Spreadsheet.Charts.ChartType.DoughnutExploded:
                        // Pie and doughnut types get an array holding two null axis entries. Group
                        // 0 has VaryByCategories set, which needs the group added by the
                        // type-taking constructor.
                        plotArea = new PlotArea(spreadsheet, new ChartAxis[2]);
                        ChartGroups[0].VaryByCategories = true;
                        break;
                    // Stock types turn on HasHiLoLines for group 0. The volume variants below also
                    // add a second category and value pair, which gives four axes.
                    case Bytescout.Spreadsheet.Charts.ChartType.StockHLC:
                    case Bytescout.Spreadsheet.Charts.ChartType.StockOHLC:
                        plotArea = new PlotArea(new CategoryAxis(spreadsheet), new ValueAxis(spreadsheet));
                        ChartGroups[0].HasHiLoLines = true;
                        break;
                    case Bytescout.Spreadsheet.Charts.ChartType.StockVHLC:
                    case Bytescout.Spreadsheet.Charts.ChartType.StockVOHLC:
                        plotArea = new PlotArea(new CategoryAxis(spreadsheet), new ValueAxis(spreadsheet), new CategoryAxis(spreadsheet), new ValueAxis(spreadsheet));
                        ChartGroups[0].HasHiLoLines = true;
                        break;
                    case Bytescout.Spreadsheet.Charts.ChartType.Column3D:
                    case Bytescout.Spreadsheet.Charts.ChartType.Surface:
                    case Bytescout.Spreadsheet.Charts.ChartType.SurfaceWireframe:
                        // These types get a third axis, a SeriesAxis, which ZAxis exposes. They
                        // also clear rightAngleAxes, and no other branch sets it back to true.
                        rightAngleAxes = false;
                        plotArea = new PlotArea(new CategoryAxis(spreadsheet), new ValueAxis(spreadsheet), new SeriesAxis(spreadsheet));
                        break;
                    case Bytescout.Spreadsheet.Charts.ChartType.SurfaceTopView:
                    case Bytescout.Spreadsheet.Charts.ChartType.SurfaceTopViewWireframe:
                        rightAngleAxes = false;
                        plotArea = new PlotArea(new CategoryAxis(spreadsheet), new ValueAxis(spreadsheet), new SeriesAxis(spreadsheet));
                        // Top view forces the view through the validating property setters. All
                        // five values are within their ranges, so none of them throws. The other
                        // branches leave the view settings as they were.
                        Elevation = 90;
                        HeightPercent = 100;
                        Rotation = 0;
                        DepthPercent = 100;
                        Perspective = 0;
                        break;
                    // Any type not listed above, such as ColumnClustered, Line or Area, gets a
                    // category axis first and a value axis second.
                    default:
                        plotArea = new PlotArea(new CategoryAxis(spreadsheet), new ValueAxis(spreadsheet));
                        break;
                }
                chartType = value;
            }
        }

        public SeriesCollection SeriesCollection
        {
            get
            {
                return seriesCollection;
            }
        }

        public ChartAxis XAxis
        {
            get
            {
                // Nothing is cached: each read asks the current plot area, so after a ChartType
                // change this returns an axis of the newly built plot area.
                return PlotArea.FirstAxis;
            }
        }

        public ChartAxis YAxis
        {
            get
            {
                return PlotArea.SecondAxis;
            }
        }

        public SeriesAxis ZAxis
        {
            get
            {
                // The as cast gives null unless the third axis is a SeriesAxis. In the setter
                // above, only the Column3D and surface branches pass one.
                return PlotArea.ThirdAxis as SeriesAxis;
            }
        }

        public ChartTitle ChartTitle
        {
            get
            {
                // Created on first read and reused afterwards, so all callers share the same title
                // object.
                if (chartTitle == null)
                {
                    chartTitle = new ChartTitle(this);
                }
                return chartTitle;
            }
        }

        public ChartArea ChartArea
        {
            get
            {
                return chartArea;
            }
        }

        /// <summary>
        /// Read by ChartArea for row heights and column widths. It stays null until it is assigned.
        /// </summary>
        internal Worksheet OwnerWorksheet
        {
            get
            {
                return ownerWorksheet;
            }
            set
            {
                ownerWorksheet = value;
            }
        }

        internal Workbook OwnerWorkbook
        {
            get
            {
                return ownerWorkbook;
            }
            set
            {
                ownerWorkbook = value;
            }
        }

        /// <summary>
        /// Maps a chart type to the kind of chart group it belongs to. For example, Column3D
        /// returns Column and BarOfPie returns PieOfPie. Types not listed, such as the cylinder,
        /// cone and pyramid types, fall to the default and return Bar, the same as the bar types.
        /// </summary>
        internal static SlotKind GetChartGroupKind(ChartType type)
        {
            switch (type)
            {
                case Bytescout.Spreadsheet.Charts.ChartType.BarClustered:
                case Bytescout.Spreadsheet.Charts.ChartType.BarStacked:
                case Bytescout.Spreadsheet.Charts.ChartType.BarStacked100:
                case Bytescout.Spreadsheet.Charts.ChartType.BarClustered3D:
                case Bytescout.Spreadsheet.Charts.ChartType.BarStacked3D:
                case Bytescout.Spreadsheet.Charts.ChartType.BarStacked1003D:
                    return SlotKind.Bar;
                case Bytescout.Spreadsheet.Charts.ChartType.Column3D:
                case Bytescout.Spreadsheet.Charts.ChartType.ColumnClustered:
                case Bytescout.Spreadsheet.Charts.ChartType.ColumnStacked:
                case Bytescout.Spreadsheet.Charts.ChartType.ColumnStacked100:
                case Bytescout.Spreadsheet.Charts.ChartType.ColumnClustered3D:
                case Bytescout.Spreadsheet.Charts.ChartType.ColumnStacked3D:
                case Bytescout.Spreadsheet.Charts.ChartType.ColumnStacked1003D:
                    return SlotKind.Column;
                case Bytescout.Spreadsheet.Charts.ChartType.Surface:
                case Bytescout.Spreadsheet.Charts.ChartType.SurfaceWireframe:
                case Bytescout.Spreadsheet.Charts.ChartType.SurfaceTopView:
                case Bytescout.Spreadsheet.Charts.ChartType.SurfaceTopViewWireframe:
                    return SlotKind.Surface;
                case Bytescout.Spreadsheet.Charts.ChartType.Doughnut:
                case Bytescout.Spreadsheet.Charts.ChartType.DoughnutExploded:
                    return SlotKind.Doughnut;
                case Bytescout.Spreadsheet.Charts.ChartType.Line3D:
                case Bytescout.Spreadsheet.Charts.ChartType.Line:
                case Bytescout.Spreadsheet.Charts.ChartType.LineStacked:
                case Bytescout.Spreadsheet.Charts.ChartType.LineStacked100:
                case Bytescout.Spreadsheet.Charts.ChartType.LineMarkers:
                case Bytescout.Spreadsheet.Charts.ChartType.LineMarkersStacked:
                case Bytescout.Spreadsheet.Charts.ChartType.LineMarkersStacked100:
                    return SlotKind.Line;
                case Bytescout.Spreadsheet.Charts.ChartType.Pie3D:
                case Bytescout.Spreadsheet.Charts.ChartType.Pie:
                case Bytescout.Spreadsheet.Charts.ChartType.PieExploded:
                case Bytescout.Spreadsheet.Charts.ChartType.PieExploded3D:
                    return SlotKind.Pie;
                case Bytescout.Spreadsheet.Charts.ChartType.PieOfPie:
                case Bytescout.Spreadsheet.Charts.ChartType.BarOfPie:
                    return SlotKind.PieOfPie;
                case Bytescout.Spreadsheet.Charts.ChartType.Radar:
                case Bytescout.Spreadsheet.Charts.ChartType.RadarMarkers:
                case Bytescout.Spreadsheet.Charts.ChartType.RadarFilled:
                    return SlotKind.Radar;
                case Bytescout.Spreadsheet.Charts.ChartType.Area3D:
                case Bytescout.Spreadsheet.Charts.ChartType.Area:
                case Bytescout.Spreadsheet.Charts.ChartType.AreaStacked:
                case Bytescout.Spreadsheet.Charts.ChartType.AreaStacked100:
                case Bytescout.Spreadsheet.Charts.ChartType.AreaStacked3D:
                case Bytescout.Spreadsheet.Charts.ChartType.AreaStacked1003D:
                    return SlotKind.Area;
                case Bytescout.Spreadsheet.Charts.ChartType.Scatter:
                case Bytescout.Spreadsheet.Charts.ChartType.XYScatterSmooth:
                case Bytescout.Spreadsheet.Charts.ChartType.XYScatterSmoothNoMarkers:
                case Bytescout.Spreadsheet.Charts.ChartType.XYScatterLines:
                case Bytescout.Spreadsheet.Charts.ChartType.XYScatterLinesNoMarkers:
                    return SlotKind.Scatter;
                case Bytescout.Spreadsheet.Charts.ChartType.StockHLC:
                case Bytescout.Spreadsheet.Charts.ChartType.StockOHLC:
                case Bytescout.Spreadsheet.Charts.ChartType.StockVHLC:
                case Bytescout.Spreadsheet.Charts.ChartType.StockVOHLC:
                    return SlotKind.Stock;
                case Bytescout.Spreadsheet.Charts.ChartType.Bubble:
                case Bytescout.Spreadsheet.Charts.ChartType.Bubble3DEffect:
                    return SlotKind.Bubble;
                default:
                    return SlotKind.Bar;
            }
        }

        /// <summary>
        /// Returns true for the listed 3D variants and for every surface, cylinder, cone and
        /// pyramid type. Bubble3DEffect is not in the list, so it returns false, as do the radar,
        /// scatter and stock types.
        /// </summary>
        internal static bool IsThreeDimensional(ChartType type)
        {
            switch (type)
            {
                case Bytescout.Spreadsheet.Charts.ChartType.Pie3D:
                case Bytescout.Spreadsheet.Charts.ChartType.Line3D:
                case Bytescout.Spreadsheet.Charts.ChartType.Column3D:
                case Bytescout.Spreadsheet.Charts.ChartType.ColumnClustered3D:
                case Bytescout.Spreadsheet.Charts.ChartType.ColumnStacked3D:
                case Bytescout.Spreadsheet.Charts.ChartType.ColumnStacked1003D:
                case Bytescout.Spreadsheet.Charts.ChartType.BarClustered3D:
                case Bytescout.Spreadsheet.Charts.ChartType.BarStacked3D:
                case Bytescout.Spreadsheet.Charts.ChartType.BarStacked1003D:
                case Bytescout.Spreadsheet.Charts.ChartType.PieExploded3D:
                case Bytescout.Spreadsheet.Charts.ChartType.Area3D:
                case Bytescout.Spreadsheet.Charts.ChartType.AreaStacked3D:
                case Bytescout.Spreadsheet.Charts.ChartType.AreaStacked1003D:
                case Bytescout.Spreadsheet.Charts.ChartType.Surface:
                case Bytescout.Spreadsheet.Charts.ChartType.SurfaceWireframe:
                case Bytescout.Spreadsheet.Charts.ChartType.SurfaceTopView:
                case Bytescout.Spreadsheet.Charts.ChartType.SurfaceTopViewWireframe:
                case Bytescout.Spreadsheet.Charts.ChartType.CylinderColClustered:
                case Bytescout.Spreadsheet.Charts.ChartType.CylinderColStacked:
                case Bytescout.Spreadsheet.Charts.ChartType.CylinderColStacked100:
                case Bytescout.Spreadsheet.Charts.ChartType.CylinderBarClustered:
                case Bytescout.Spreadsheet.Charts.ChartType.CylinderBarStacked:
                case Bytescout.Spreadsheet.Charts.ChartType.CylinderBarStacked100:
                case Bytescout.Spreadsheet.Charts.ChartType.CylinderCol:
                case Bytescout.Spreadsheet.Charts.ChartType.ConeColClustered:
                case Bytescout.Spreadsheet.Charts.ChartType.ConeColStacked:
                case Bytescout.Spreadsheet.Charts.ChartType.ConeColStacked100:
                case Bytescout.Spreadsheet.Charts.ChartType.ConeBarClustered:
                case Bytescout.Spreadsheet.Charts.ChartType.ConeBarStacked:
                case Bytescout.Spreadsheet.Charts.ChartType.ConeBarStacked100:
                case Bytescout.Spreadsheet.Charts.ChartType.ConeCol:
                case Bytescout.Spreadsheet.Charts.ChartType.PyramidColClustered:
                case Bytescout.Spreadsheet.Charts.ChartType.PyramidColStacked:
                case Bytescout.Spreadsheet.Charts.ChartType.PyramidColStacked100:
                case Bytescout.Spreadsheet.Charts.ChartType.PyramidBarClustered:
                case Bytescout.Spreadsheet.Charts.ChartType.PyramidBarStacked:
                case Bytescout.Spreadsheet.Charts.ChartType.PyramidBarStacked100:
                case Bytescout.Spreadsheet.Charts.ChartType.PyramidCol:
                    return true;
                default:
                    return false;
            }
        }
    }
}
