/*
 * Stores a chart's placement on its worksheet as anchor cells plus integer offsets. It converts
 * between those and continuous positions by summing the owner worksheet's column widths and row
 * heights. Left and Top set the start anchor. Width and Height are measured from that start to an
 * end anchor held as an absolute position. Offsets are stored multiplied by 12700 and truncated to
 * int.
 */
namespace Bytescout.Spreadsheet.Charts
{
    public class ChartArea
    {
        private Chart chart;
        private int topRow;
        private int bottomRow;
        private int leftColumn;
        private int rightColumn;
        /// <summary>
        /// The four offsets have no setters of their own. They change only through the public Left,
        /// Top, Width and Height setters.
        /// </summary>
        private int topOffset;
        private int bottomOffset;
        private int leftOffset;
        private int rightOffset;

        internal ChartArea(Chart chart)
        {
            this.chart = chart;
        }

        internal int TopRow
        {
            get
            {
                return topRow;
            }
            set
            {
                topRow = value;
            }
        }

        internal int LeftColumn
        {
            get
            {
                return leftColumn;
            }
            set
            {
                leftColumn = value;
            }
        }

        internal int BottomRow
        {
            get
            {
                return bottomRow;
            }
            set
            {
                bottomRow = value;
            }
        }

        internal int RightColumn
        {
            get
            {
                return rightColumn;
            }
            set
            {
                rightColumn = value;
            }
        }

        internal int TopOffset
        {
            get
            {
                return topOffset;
            }
        }

        internal int BottomOffset
        {
            get
            {
                return bottomOffset;
            }
        }

        internal int LeftOffset
        {
            get
            {
                return leftOffset;
            }
        }

        internal int RightOffset
        {
            get
            {
                return rightOffset;
            }
        }

        public double Left
        {
            get
            {
                // Sums the widths of the columns before leftColumn, then adds the offset scaled
                // back down. For example, widths 10 and 15 with leftColumn 2 and leftOffset 63500
                // give 25 + 5 = 30.
                double position = 0.0;
                for (int column = 0; column < leftColumn; column++)
                {
                    position += chart.OwnerWorksheet.Columns[column].Width;
                }
                position += leftOffset / 12700.0;
                return position;
            }
            set
            {
                // Advances while the next whole column still ends before value, so the anchor
                // becomes the column containing value. For example, with widths 10, 15 and 20 and
                // a value of 30, the third column would reach 45, so leftColumn is 2 and
                // leftOffset is 5 × 12700 = 63500. A value exactly on a boundary, such as 25,
                // stays in the earlier column with that column's full width as the offset.
                double position = 0.0;
                int column = 0;
                while (position + chart.OwnerWorksheet.Columns[column].Width < value)
                {
                    position += chart.OwnerWorksheet.Columns[column].Width;
                    column++;
                }
                leftColumn = column;
                // The cast truncates, so any remainder below one part in 12700 is dropped, and
                // reading Left back can give a slightly smaller value.
                leftOffset = (int)((value - position) * 12700.0);
            }
        }

        public double Top
        {
            get
            {
                // Same scheme as Left, but it sums heightTwips of the rows before topRow and then
                // adds the scaled offset.
                double position = 0.0;
                for (int row = 0; row < topRow; row++)
                {
                    position += chart.OwnerWorksheet.Rows[row].heightTwips;
                }
                position += topOffset / 12700.0;
                return position;
            }
            set
            {
                // Row search that mirrors the Left setter. A value that falls exactly on a row
                // boundary stays in the earlier row.
                double position = 0.0;
                int row = 0;
                while (position + chart.OwnerWorksheet.Rows[row].heightTwips < value)
                {
                    position += chart.OwnerWorksheet.Rows[row].heightTwips;
                    row++;
                }
                topRow = row;
                topOffset = (int)((value - position) * 12700.0);
            }
        }

        public double Width
        {
            get
            {
                double right = 0.0;
                for (int column = 0; column < rightColumn; column++)
                {
                    right += chart.OwnerWorksheet.Columns[column].Width;
                }
                right += rightOffset / 12700.0;
                // The right edge is stored as an absolute position, so Width is the distance from
                // the current Left. Moving Left later changes Width while the right edge stays
                // where it was.
                return right - Left;
            }
            set
            {
                // The target right edge is computed from the current Left, so set Left before
                // Width to place both edges as intended.
                double right = Left + value;
                double position = 0.0;
                int column = 0;
                for (; position + chart.OwnerWorksheet.Columns[column].Width < right; column++)
                {
                    position += chart.OwnerWorksheet.Columns[column].Width;
                }
                rightColumn = column;
                rightOffset = (int)((right - position) * 12700.0);
            }
        }

        public double Height
        {
            get
            {
                double bottom = 0.0;
                for (int row = 0; row < bottomRow; row++)
                {
                    bottom += chart.OwnerWorksheet.Rows[row].heightTwips;
                }
                bottom += bottomOffset / 12700.0;
                return bottom - Top;
            }
            set
            {
                // Uses the current Top, so Top should be set first. The row search then works the
                // same way as in the Top setter.
                double bottom = Top + value;
                double position = 0.0;
                int row = 0;
                for (; position + chart.OwnerWorksheet.Rows[row].heightTwips < bottom; row++)
                {
                    position += chart.OwnerWorksheet.Rows[row].heightTwips;
                }
                bottomRow = row;
                bottomOffset = (int)((bottom - position) * 12700.0);
            }
        }
    }
}
