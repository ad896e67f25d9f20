/*
 * A rectangular region whose cells are stored as rows of rectangles. The longest row, found by
 * FindLongestRow, drives both the number GetLongestRowIndex returns and the edges GetLeftEdges
 * returns.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;

internal class TextBlock
{
    public RectangleF Bounds
    {
        get
        {
            return bounds;
        }
        set
        {
            bounds = value;
        }
    }
    public RectangleF[][] Cells
    {
        get
        {
            return cells;
        }
        set
        {
            cells = value;
        }
    }
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private RectangleF bounds;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private RectangleF[][] cells;
    public TextBlock(RectangleF bounds, RectangleF[][] cells)
    {
        Bounds = bounds;
        Cells = cells;
    }

    /// <summary>
    /// Returns FindLongestRow's result, which is the row length; the row number is discarded.
    /// </summary>
    public int GetLongestRowIndex()
    {
        int index;
        return FindLongestRow(out index);
    }

    /// <summary>
    /// Returns the longest row's length and sets index to its row number, keeping the earliest row
    /// on ties. Example: row lengths 2, 4, 4 give 4 with index 1. With no rows, both values are -1.
    /// </summary>
    public int FindLongestRow(out int index)
    {
        int maxLength = -1;
        int rowIndex = -1;
        for (int g = 0; g < Cells.Length; g++)
        {
            RectangleF[] row = Cells[g];
            if (row.Length > maxLength)
            {
                maxLength = row.Length;
                rowIndex = g;
            }
        }
        index = rowIndex;
        return maxLength;
    }

    /// <summary>
    /// Returns the left edge of each cell in the longest row, in row order. An empty Cells array
    /// gives an empty result.
    /// </summary>
    public double[] GetLeftEdges()
    {
        List<double> edges = new List<double>();
        int index;
        _ = FindLongestRow(out index);
        bool hasRow = index != -1;
        if (hasRow)
        {
            RectangleF[] row = Cells[index];
            for (int g = 0; g < row.Length; g++)
            {
                RectangleF rectangleF = row[g];
                edges.Add(rectangleF.Left);
            }
        }
        return edges.ToArray();
    }
}
