/*
 * Orders two Row objects by up to three key cells, each with its own sort order and data option,
 * for any sort that takes a non-generic IComparer. Each key's pair of cells goes to
 * CellComparer.CompareCells, and a later key is checked only when every earlier key compared
 * equal. The same sortHorizontal flag is passed with every key.
 */
using System;
using System.Collections;
using Bytescout.Spreadsheet;
using Bytescout.Spreadsheet.Constants;

internal class RowComparer : IComparer
{
    /// <summary>
    /// An index of -1 marks a key as unused, so the single-key constructor leaves keys two and
    /// three unused.
    /// </summary>
    private int index1 = -1;
    private int index2 = -1;
    private int index3 = -1;
    private SortOrder order1 = SortOrder.Ascending;
    private SortOrder order2 = SortOrder.Ascending;
    private SortOrder order3 = SortOrder.Ascending;
    private SortDataOption option1 = SortDataOption.SortNormal;
    private SortDataOption option2 = SortDataOption.SortNormal;
    private SortDataOption option3 = SortDataOption.SortNormal;
    private bool sortHorizontal = true;

    public RowComparer(
        int index,
        SortOrder o,
        SortDataOption option,
        bool sorthorizontal)
    {
        this.index1 = index;
        this.order1 = o;
        this.option1 = option;
        this.sortHorizontal = sorthorizontal;
    }

    public RowComparer(int index1, SortOrder o1, SortDataOption option1, int index2, SortOrder o2, SortDataOption option2, int index3, SortOrder o3, SortDataOption option3, bool sorthorizontal)
    {
        this.index1 = index1;
        this.order1 = o1;
        this.option1 = option1;
        this.index2 = index2;
        this.order2 = o2;
        this.option2 = option2;
        this.index3 = index3;
        this.order3 = o3;
        this.option3 = option3;
        this.sortHorizontal = sorthorizontal;
    }

    /// <summary>
    /// For example, with keys at indexes 0 and 2, rows whose cells at 0 tie are ordered by their
    /// cells at 2. If all used keys tie, or no index is above -1, the result is 0.
    /// </summary>
    int IComparer.Compare(object x, object y)
    {
        try
        {
            // An argument that is not a Row throws InvalidCastException here, and the catch below
            // rethrows it unchanged.
            Row row = (Row)x;
            Row row2 = (Row)y;
            int result = 0;
            Cell x2;
            Cell y2;
            if (this.index1 > -1)
            {
                x2 = row[this.index1];
                y2 = row2[this.index1];
                result = CellComparer.CompareCells(x2, y2, this.order1, this.option1, this.sortHorizontal);
            }

            if (result == 0 && this.index2 > -1)
            {
                x2 = row[this.index2];
                y2 = row2[this.index2];
                result = CellComparer.CompareCells(x2, y2, this.order2, this.option2, this.sortHorizontal);
            }

            if (result == 0 && this.index3 > -1)
            {
                x2 = row[this.index3];
                y2 = row2[this.index3];
                result = CellComparer.CompareCells(x2, y2, this.order3, this.option3, this.sortHorizontal);
            }

            return result;
        }
        catch (Exception)
        {
            throw;
        }
    }
}
