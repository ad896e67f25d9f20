/*
 * Pairs its own copy of a rendering snapshot with a rendering cell and a PDF cell, plus an index
 * that can point to another group.
 */
using PDFCore.Utils;

namespace PDFCore.Rendering
{
internal class PDFRenderingSnapshotGroup
{
    public PDFRenderingSnapshot Snapshot;

    public CellDimensions RenderingCell;

    public CellDimensions PDFCell;

    public PDFRenderingSnapshotGroup(PDFRenderingSnapshot s, CellDimensions renderingCell,
        CellDimensions pdfcell)
    {
        PDFCell = pdfcell;
        RenderingCell = renderingCell;
        // Stores the result of newCopy, not s itself; s must be non-null here.
        Snapshot = s.newCopy();
        NextGroupIndexInParagraph = -1;
    }

    /// <summary>
    /// -1 stands for no next group.
    /// </summary>
    public int NextGroupIndexInParagraph = -1;

    public override string ToString()
    {
        string s = Snapshot != null ? Snapshot.ToString() : "";
        return string.Format(s + ", RenderingCell: " + RenderingCell.ToString());
    }
}
}
