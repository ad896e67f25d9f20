using System;
using System.Collections.Generic;
using System.Drawing;

namespace PDFCore.Utils
{
    /// <summary>
    /// Result of comparing two coordinates with a tolerance. The three "equal" names are one value.
    /// </summary>
    internal enum ComparisionWithToleranceResult
    {
        X1LesserThanX2,
        EqualWithTolerance,
        X1EqualToX2 = EqualWithTolerance,
        X1EqualsX2 = EqualWithTolerance,
        X1GreaterThanX2
    }

    /// <summary>
    /// A rectangle of page content (table cell, column, row) given by its edges; Tag marks it
    /// while the table grouping runs.
    /// </summary>
    internal class CellDimensions
    {
        public double Left;
        public double Top;
        public double Right;
        public double Bottom;
        public object Tag;

        public CellDimensions()
        {
        }

        public CellDimensions(double left, double top, double right, double bottom)
        {
            Left = left;
            Top = top;
            Right = right;
            Bottom = bottom;
        }

        public CellDimensions(double[] ltrb)
            : this(ltrb[0], ltrb[1], ltrb[2], ltrb[3])
        {
        }

        public double Width
        {
            get { return Right - Left; }
        }

        public double Height
        {
            get { return Bottom - Top; }
        }

        public RectangleF AsRectangle
        {
            get { return RectangleF.FromLTRB((float)Left, (float)Top, (float)Right, (float)Bottom); }
        }

        public CellDimensions Clone()
        {
            return new CellDimensions(Left, Top, Right, Bottom) { Tag = Tag };
        }

        /// <summary>
        /// The smallest rectangle holding this one and other.
        /// </summary>
        public CellDimensions InflateToLargest(CellDimensions other)
        {
            return new CellDimensions(Math.Min(Left, other.Left), Math.Min(Top, other.Top), Math.Max(Right, other.Right), Math.Max(Bottom, other.Bottom));
        }

        public bool IntersectsWith(CellDimensions other)
        {
            return Left < other.Right && other.Left < Right && Top < other.Bottom && other.Top < Bottom;
        }

        public bool NearlyEqualLeft(CellDimensions other)
        {
            return PDFUtils.CompareWithTolerance(Left, other.Left, 1.0) == ComparisionWithToleranceResult.EqualWithTolerance;
        }

        public override string ToString()
        {
            return string.Format("{0};{1};{2};{3}", Left, Top, Right, Bottom);
        }
    }

    internal class CellDimensionsXComparer : IComparer<CellDimensions>
    {
        public int Compare(CellDimensions x, CellDimensions y)
        {
            return x.Left.CompareTo(y.Left);
        }
    }

    internal class CellDimensionsWidthComparer : IComparer<CellDimensions>
    {
        public int Compare(CellDimensions x, CellDimensions y)
        {
            return x.Width.CompareTo(y.Width);
        }
    }
}
