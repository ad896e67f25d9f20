/*
 * Two plain data holders. CellEntry pairs the grid returned by another grid's GetGrid() with a
 * target band, an anchor band and an index. CellPlacement records a row, column and span, plus an
 * optional band value.
 */
using System;

internal class CellEntry
{
    public Grid Sheet;

    public Band Target;

    public Band Anchor;

    public override string ToString()
    {
        // Sheet may be null and then contributes empty text, but Target.ToString() is called
        // directly, so Target must be non-null here.
        return string.Format((Sheet != null ? Sheet.ToString() : "") + ", RenderingCell: " + Target.ToString());
    }

    public CellEntry(Grid info, Band renderingCell, Band bounds)
    {
        this.Anchor = bounds;
        this.Target = renderingCell;
        // Sheet holds the result of info.GetGrid(), not info itself, so info must be non-null.
        this.Sheet = info.GetGrid();
        this.Index = -1;
    }


    /// <summary>
    /// Index starts at -1 and nothing shown here changes it.
    /// </summary>
    public int Index = -1;
}

internal class CellPlacement
{
    private int row;

    private int column;

    private int span;

    /// <summary>
    /// The constructor doesn't set this, so CellValue stays null until assigned.
    /// </summary>
    private Band cellValue;

    public CellPlacement(int row, int column, int span)
    {
        this.row = row;
        this.column = column;
        this.span = span;
    }

    public int Row
    {
        get { return row; }
        set { row = value; }
    }

    public int Column
    {
        get { return column; }
        set { column = value; }
    }

    public int Span
    {
        get { return span; }
        set { span = value; }
    }

    public Band CellValue
    {
        get { return cellValue; }
        set { cellValue = value; }
    }
}
