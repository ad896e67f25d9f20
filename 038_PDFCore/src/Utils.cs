/*
 * Two small data holders: one pairs a cell annotation and its anchor with a context taken from a
 * text run, and one records a cell's column, row and span plus a cell annotation set separately.
 */
using System;
using System.Drawing.Drawing2D;

class CellRenderState
{
    public CellRenderState(TextRun textRun, Annotation cell, Annotation anchor)
    {
        Anchor = anchor;
        Cell = cell;
        // Context is whatever textRun.hwv() returns, and ToString tolerates it being null.
        Context = textRun.hwv();
        Index = -1;
    }

    public override string ToString()
    {
        // Cell must be non-null here; a null Context leaves an empty prefix before ",
        // RenderingCell: ".
        return String.Format((Context != null ? Context.ToString() : "") + ", RenderingCell: " + Cell.ToString());
    }

    public int Index = -1;
    public TextRun Context;
    public Annotation Cell;
    public Annotation Anchor;
}

class CellLayout
{
    private int column;
    private int row;
    private int span;
    /// <summary>
    /// The constructor does not set this, so it stays null until the Cell setter assigns it.
    /// </summary>
    private Annotation cell;

    public CellLayout(int column, int row, int span)
    {
        this.column = column;
        this.row = row;
        this.span = span;
    }

    public int Column
    {
        get { return column; }
        set { column = value; }
    }

    public int Row
    {
        get { return row; }
        set { row = value; }
    }

    public int Span
    {
        get { return span; }
        set { span = value; }
    }

    public Annotation Cell
    {
        get { return cell; }
        set { cell = value; }
    }
}
