/*
 * Holds the settings shared by every kind of chart axis: orientation, visibility, position, tick
 * marks, tick label placement, where it crosses the other axis, and gridlines. Each axis takes an
 * id from the spreadsheet's session state when it is constructed. Building an axis therefore uses
 * up an id even if the axis is later replaced.
 */
using Bytescout.Spreadsheet.MSODrawing;
namespace Bytescout.Spreadsheet.Charts
{
    public class ChartAxis
    {
        /// <summary>
        /// Defaults are MinMax orientation, outside major ticks, no minor ticks, labels next to the
        /// axis and an AutoZero crossing. Position keeps the enum's default value unless a subclass
        /// sets it, as CategoryAxis does with Bottom.
        /// </summary>
        private AxisOrientation orientation = AxisOrientation.MinMax;
        private bool doNotDraw;
        private AxisPosition position;
        private TickMark majorTickMark = TickMark.Outside;
        private TickMark minorTickMark = TickMark.None;
        private TickLabelPosition tickLabelPosition = TickLabelPosition.NextTo;
        private AxisCrossingPoint crossingPoint = AxisCrossingPoint.AutoZero;
        /// <summary>
        /// Only meaningful together with the ExactValue crossing point, which the CrossingValue
        /// setter selects.
        /// </summary>
        private double crossingValue;
        private bool showMajorGridLines;
        private bool showMinorGridLines;
        private uint axisId;

        internal ChartAxis(Spreadsheet spreadsheet)
        {
            // Runs once per axis, so the Chart.ChartType setter, which builds new axes on every
            // assignment, draws new ids each time.
            axisId = spreadsheet.SessionState.NextId();
        }

        public AxisOrientation Orientation
        {
            get
            {
                return orientation;
            }
            set
            {
                orientation = value;
            }
        }

        public bool DoNotDraw
        {
            get
            {
                return doNotDraw;
            }
            set
            {
                doNotDraw = value;
            }
        }

        public AxisPosition Position
        {
            get
            {
                return position;
            }
            set
            {
                position = value;
            }
        }

        public TickMark MajorTickMark
        {
            get
            {
                return majorTickMark;
            }
            set
            {
                majorTickMark = value;
            }
        }

        public TickMark MinorTickMark
        {
            get
            {
                return minorTickMark;
            }
            set
            {
                minorTickMark = value;
            }
        }

        public TickLabelPosition TickLabelPosition
        {
            get
            {
                return tickLabelPosition;
            }
            set
            {
                tickLabelPosition = value;
            }
        }

        public AxisCrossingPoint CrossingPoint
        {
            get
            {
                return crossingPoint;
            }
            set
            {
                crossingPoint = value;
            }
        }

        public double CrossingValue
        {
            get
            {
                return crossingValue;
            }
            set
            {
                // Setting a value also switches CrossingPoint to ExactValue. Assigning
                // CrossingPoint afterwards changes the mode again but keeps the stored value.
                crossingValue = value;
                crossingPoint = AxisCrossingPoint.ExactValue;
            }
        }

        public bool ShowMajorGridLines
        {
            get
            {
                return showMajorGridLines;
            }
            set
            {
                showMajorGridLines = value;
            }
        }

        public bool ShowMinorGridLines
        {
            get
            {
                return showMinorGridLines;
            }
            set
            {
                showMinorGridLines = value;
            }
        }

        /// <summary>
        /// Read-only; fixed when the axis is constructed.
        /// </summary>
        internal uint AxisId
        {
            get
            {
                return axisId;
            }
        }
    }
}
