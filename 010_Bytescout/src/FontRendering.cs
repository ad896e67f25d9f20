/// <summary>
/// Holds plain data for placing text in cells. RenderingCellInfo ties a text run, as returned by
/// its hrr call, to a cell and a template Bounds, with Index starting at -1. CellLocation records a
/// row, column and layer plus an optional owning Bounds.
/// </summary>
internal class RenderingCellInfo
{
    public TextRun2 Source = null;
    public Bounds Cell = null;
    public Bounds Template = null;
    public int Index = -1;

    public RenderingCellInfo(TextRun2 source, Bounds cell, Bounds template)
    {
        this.Template = template;
        this.Cell = cell;
        // hrr is called on source, so source must not be null here, even though ToString allows a
        // null Source.
        this.Source = source.hrr();
        this.Index = -1;
    }

    public override string ToString()
    {
        // A null Source gives an empty prefix, so the result starts with ", RenderingCell: ".
        string text = Source != null ? Source.ToString() : "";
        return string.Format(text + ", RenderingCell: " + Cell.ToString());
    }
}

internal class CellLocation
{
    int row;
    int column;
    int layer;
    /// <summary>
    /// Stays null until Owner is assigned, since the constructor takes no owner.
    /// </summary>
    Bounds owner = null;

    public CellLocation(int row, int column, int layer)
    {
        this.row = row;
        this.column = column;
        this.layer = layer;
    }

    public int Row { get { return row; } set { row = value; } }

    public int Column { get { return column; } set { column = value; } }

    public int Layer { get { return layer; } set { layer = value; } }

    public Bounds Owner { get { return owner; } set { owner = value; } }
}
