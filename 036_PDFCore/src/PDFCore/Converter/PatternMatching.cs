/*
 * Plain data holders: a row's left edge and width, and a detected table's rectangle with its cells
 * as a jagged array.
 */
using System;
using System.Drawing;

namespace PDFCore.Converter
{
    class TableRowInfo
    {
        public double Left;
        public double Width;
    }

    class DetectedTableData
    {
        public DetectedTableData(System.Drawing.RectangleF rectangle, System.Drawing.RectangleF[][] cells)
        {
            Rectangle = rectangle;
            Cells = cells;
        }
        public RectangleF Rectangle { get; set; }
        public RectangleF[][] Cells { get; set; }
    }
}
