/*
 * Holds the outline settings of a drawing shape: colour, dash style, line style, weight and
 * visibility. Each setter stores its value as given, with no range check.
 */
using System.Drawing;

namespace Bytescout.Spreadsheet.MSODrawing
{
    public class LineFormat : ILineFormat
    {
        /// <summary>
        /// Defaults to the system window-text colour until ForeColor is assigned.
        /// </summary>
        private Color foreColor = SystemColors.WindowText;
        private LineDashStyle dashStyle;
        private LineStyle style;
        /// <summary>
        /// Default weight used until Weight is assigned. The setter accepts any double, including
        /// zero or negative values.
        /// </summary>
        private double weight = 0.75;
        /// <summary>
        /// False by default, so the line stays hidden until Visible is set to true.
        /// </summary>
        private bool visible;

        public System.Drawing.Color ForeColor
        {
            get
            {
                return foreColor;
            }
            set
            {
                foreColor = value;
                return;
            }
        }

        public LineDashStyle DashStyle
        {
            get
            {
                return dashStyle;
            }
            set
            {
                dashStyle = value;
                return;
            }
        }

        public LineStyle Style
        {
            get
            {
                return style;
            }
            set
            {
                style = value;
                return;
            }
        }

        public double Weight
        {
            get
            {
                return weight;
            }
            set
            {
                weight = value;
                return;
            }
        }

        public bool Visible
        {
            get
            {
                return visible;
            }
            set
            {
                visible = value;
                return;
            }
        }
    }
}
